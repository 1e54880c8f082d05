/*
 * A point on a route, with a position, a direction and a 2D size.
 */
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IRoutePoint
    {
        IVector3 Position { get; }
        IVector3 Direction { get; }
        IVector2 Size { get; }
    }
}
