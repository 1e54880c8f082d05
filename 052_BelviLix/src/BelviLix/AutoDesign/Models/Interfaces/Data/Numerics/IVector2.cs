/*
 * Read-only two-component vector of doubles, X and Y.
 */
namespace BelviLix.AutoDesign.Models.Interfaces.Data.Numerics
{
    public interface IVector2
    {
        double X { get; }
        double Y { get; }
    }
}
