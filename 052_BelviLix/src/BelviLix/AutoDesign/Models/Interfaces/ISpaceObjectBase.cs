/*
 * Base for objects placed in space through an IGeometry.
 */
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Interfaces
{
    public interface ISpaceObjectBase
    {
        IGeometry Geometry { get; }
    }
}
