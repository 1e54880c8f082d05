/*
 * A 3D box bounded by Min and Max vectors, plus an IsNill flag.
 */
namespace BelviLix.AutoDesign.Models.Interfaces.Data.Numerics
{
    public interface IBoundingBox3
    {
        IVector3 Min { get; }
        IVector3 Max { get; }
        bool IsNill { get; }
    }
}
