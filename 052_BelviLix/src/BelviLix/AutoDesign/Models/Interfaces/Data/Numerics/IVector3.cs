/*
 * Read-only three-component vector of doubles, X, Y and Z.
 */
namespace BelviLix.AutoDesign.Models.Interfaces.Data.Numerics
{
    public interface IVector3
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }
}
