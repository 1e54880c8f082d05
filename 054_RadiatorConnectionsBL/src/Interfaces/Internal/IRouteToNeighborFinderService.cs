/*
 * Declares one method that, given an existing 3D route, an AutoRouterSpace, neighbor and current
 * routing targets, a 2D start point and McRoutingOptions, returns a NeighborPointResult.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Models;
using RadiatorConnections.BL.Models.Internal.Results;
using System.Collections.Generic;
using SyveRia.Models.Geometry;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IRouteToNeighborFinderService
    {
        /// <summary>
        /// Only avoidExistingPath is optional, and it defaults to true.
        /// </summary>
        NeighborPointResult RouteToNeighborAvoidingExistingRoute(
                List<Point3<double>> existingRoute,
                AutoRouterSpace space,
                IRoutingTarget neighbor,
                IRoutingTarget current,
                Point2D startPoint,
                McRoutingOptions options,
                bool avoidExistingPath = true);
    }
}
