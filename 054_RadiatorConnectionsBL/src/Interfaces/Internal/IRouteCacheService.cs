/*
 * Declares a store of NeighborPointResult values keyed by a pair of Int2 points, with Clear, a
 * settable HitCounter and a read-only count.
 */
using SyveRia.Models.Geometry;
using RadiatorConnections.BL.Models.Internal.Results;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IRouteCacheService
    {
        int HitCounter { get; set; }

        void Clear();
        NeighborPointResult GetRouteBetweenPoints(Int2 point1, Int2 point);
        void SetRouteBetweenPoints(Int2 point1, Int2 point2, NeighborPointResult routeResult);
        /// <summary>
        /// Read-only, unlike HitCounter, so callers can inspect but not reset it.
        /// </summary>
        int RoutesWithoutDetailPath { get; }
    }
}
