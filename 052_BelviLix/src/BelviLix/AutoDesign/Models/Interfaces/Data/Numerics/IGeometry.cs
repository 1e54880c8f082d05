/*
 * Pairs a GeometryType tag with the geometry data it describes.
 */
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Numerics
{
    public interface IGeometry
    {
        GeometryType Type { get; }
        IGeometryData Data { get; }
    }
}
