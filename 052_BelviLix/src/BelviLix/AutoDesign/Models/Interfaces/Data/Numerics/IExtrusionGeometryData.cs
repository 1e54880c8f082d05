/*
 * Geometry data extended with a ZOffset and a Height beyond its Outline.
 */
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Numerics
{
    public interface IExtrusionGeometryData : IGeometryData
    {
        double ZOffset { get; }
        double Height { get; }
    }
}
