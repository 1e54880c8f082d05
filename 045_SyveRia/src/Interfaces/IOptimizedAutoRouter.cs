using System.Collections.Generic;

using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Routes first on a coarser grid, then refines.
    /// </summary>
    public interface IOptimizedAutoRouter
    {
        /// <summary>
        /// Finds shortest path to target area with optimized memory usage.
        /// </summary>
        /// <param name="space">Space used for routing.</param>
        /// <param name="start">Originating location</param>
        /// <param name="target">Destination location</param>
        /// <param name="options">Params object of routing options</param>
        /// <param name="rougherGridLength">Grid with larger grid size for initial rounding</param>
        /// <param name="offset">Offset between the route and any possible wall that is closer than 1.2m.</param>
        /// <returns>Shortest route result</returns>
        ShortestRouteResult GetShortestPath(AutoRouterSpace space, Point3<double> start, IRoutingTarget target, McRoutingOptions options, double rougherGridLength, double offset);

        /// <summary>
        /// Routes along an existing path; the bounding box option limits the search to the rough
        /// route's extent.
        /// </summary>
        ShortestRouteResult ShortestPathByExistingRoute(
            AutoRouterSpace space,
            Point3<double> start,
            IRoutingTarget target,
            McRoutingOptions options,
            double rougherGridLength,
            double offset,
            IEnumerable<Point3<double>> existingPath,
            bool useBoundingBoxOfRougherRoute = false);
    }
}
