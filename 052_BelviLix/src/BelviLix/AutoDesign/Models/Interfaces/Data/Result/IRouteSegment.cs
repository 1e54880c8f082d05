/*
 * A segment between two route points, with its own Length value that the interface does not tie to
 * the endpoints' distance.
 */
using System.Runtime.InteropServices.ComTypes;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IRouteSegment
    {
        IRoutePoint Start { get; }
        IRoutePoint End { get; }
        double Length { get; }
    }
}
