using MathNet.Spatial.Euclidean;

using SyveRia.Models.Geometry;
using SyveRia.Enums;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Destination for a route, possibly made of nested targets.
    /// </summary>
    public interface IRoutingTarget
    {
        RoutingTargetType Type { get; }
        /// <summary>
        ///      Returns is this target reachable with the previously given space.
        ///      This variable meant to be written by the routing processor from outside.
        /// </summary>
        bool IsReachable { get; set; }
        /// <summary>
        ///      The point where the route-determining aspects of the device are "located".
        ///      Example: When to a device should a pipe lead into.
        /// </summary>
        ProxyPoint LocationPoint { get; }
        /// <summary>
        ///      Direction point. Point where direction of the target is calculated from.
        ///      This point does not exist always, but when needed, can be given.
        /// </summary>
        Vector3D? Direction { get; }

        /// <summary>
        ///      Gets the near field point set.
        /// </summary>
        /// <param name="gridCellSize">Grid cell size will be used to create area around the device.</param>
        /// <param name="roomFinder">Room finder is needed for locating the room. If it is not needed, it can stay empty.</param>
        /// <returns></returns>
        PointSet GetNearFieldPointSet(double gridCellSize, IRoomFinder roomFinder = null);

        /// <summary>
        /// Flattens all nested multiple targets into one multiTarget.
        /// </summary>
        /// <returns>Flattened target.</returns>
        IRoutingTarget Flatten();
    }
}
