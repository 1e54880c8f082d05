using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Models;
// ReSharper disable PossibleMultipleEnumeration

namespace SyveRia.Services
{
    /// <inheritdoc />
    public class RoomFinder : IRoomFinder
    {
        private IEnumerable<AutoRouterRoom> _rooms;

        /// <summary>
        /// Room finder. Needs list of rooms
        /// </summary>
        /// <param name="rooms"></param>
        public RoomFinder(IEnumerable<AutoRouterRoom> rooms)
        {
            _rooms = rooms;
        }

        /// <inheritdoc />
        public AutoRouterRoom FindRoomInPt(Point2D point, double? allowedOutsideDistance = null)
        {
            // Interior containment and lying within 0.1 of an edge are tested room by room; the
            // first room in list order that matches wins, so overlapping rooms resolve by order.
            var foundRoom = _rooms?.FirstOrDefault(room => PtInsideRoom(room, point) || PtInEdgeOfRoom(room, point, tolerance: 0.1));
     
            // Only when no room holds the point and a tolerance is given, the first room with any
            // edge within allowedOutsideDistance is accepted; otherwise the result is null.
            return foundRoom ?? (!allowedOutsideDistance.HasValue ? null : _rooms?.FirstOrDefault(room => room.Area.Edges.Any(line => line.ClosestPointTo(point).DistanceTo(point) <= allowedOutsideDistance)));
        }

        /// <summary>
        /// Method checks if point P is in any of the room's edge.
        /// </summary>
        /// <param name="room">Room to check.</param>
        /// <param name="point">Point to check.</param>
        /// <param name="tolerance">Allowed distance for point from room edge.</param>
        private bool PtInEdgeOfRoom(AutoRouterRoom room, Point2D point, double tolerance = 0.1)
        {
            // A null room counts as not matching instead of throwing.
            return room?.Area.Edges.Any(e => e.ClosestPointTo(point).DistanceTo(point) < tolerance) == true;
        }

        /// <summary>
        /// Method checks if predefined point is located inside the provided room.
        /// </summary>
        /// <param name="room">Room to check</param>
        /// <param name="point">Point to check</param>
        private bool PtInsideRoom(AutoRouterRoom room, Point2D point)
        {
		    return room?.Area.EnclosesPoint(point) == true;
        }
    }
}
