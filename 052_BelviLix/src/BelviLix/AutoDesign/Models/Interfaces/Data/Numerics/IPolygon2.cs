/*
 * A 2D polygon read as a sequence of IVector2 vertices.
 */
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Numerics
{
    public interface IPolygon2
    {
        IEnumerable<IVector2> Vertices { get; }
    }
}
