using System.Collections.Generic;
using System.Linq;
using SyveRia.Models.Geometry;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models.Internal.Results;

namespace RadiatorConnections.BL.Services.Internal
{
    /// <summary>
    /// Keeps the routes found between two grid points, keyed by the pair in the order given, so a
    /// route from one point to another is looked up rather than searched again.
    /// </summary>
    public class RouteCacheService : IRouteCacheService
    {
        private readonly Dictionary<(int, int, int, int), NeighborPointResult> _routes = new Dictionary<(int, int, int, int), NeighborPointResult>();

        public int HitCounter { get; set; }

        public int RoutesWithoutDetailPath => _routes.Values.Count(route => route?.PathParts == null || !route.PathParts.Any());

        public void Clear()
        {
            _routes.Clear();
        }

        /// <summary>
        /// Returns null when no route between the two points is stored.
        /// </summary>
        public NeighborPointResult GetRouteBetweenPoints(Int2 point1, Int2 point)
        {
            if (!_routes.TryGetValue((point1.X, point1.Y, point.X, point.Y), out var routeResult))
                return null;
            HitCounter++;
            return routeResult;
        }

        public void SetRouteBetweenPoints(Int2 point1, Int2 point2, NeighborPointResult routeResult)
        {
            _routes[(point1.X, point1.Y, point2.X, point2.Y)] = routeResult;
        }
    }
}
