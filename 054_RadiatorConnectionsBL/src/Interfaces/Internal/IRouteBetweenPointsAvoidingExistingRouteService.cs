/*
 * Declares one method that routes from a 2D start point to an IRoutingTarget inside an
 * AutoRouterSpace, given an existing 3D route and McRoutingOptions, and returns a
 * NeighborPointResult.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Models;
using RadiatorConnections.BL.Models.Internal.Results;
using System.Collections.Generic;
using SyveRia.Models.Geometry;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IRouteBetweenPointsAvoidingExistingRouteService
    {
        /// <summary>
        /// Only the first five arguments are required; roughPath defaults to null,
        /// rougherGridLength to 200, offset and extraLengthToEnds to 100 each, and
        /// avoidExistingPath to true.
        /// </summary>
        NeighborPointResult RouteBetweenPointsAvoidingExistingRoute(
           List<Point3<double>> existingRoute,
           AutoRouterSpace space,
           IRoutingTarget target,
           Point2D startPoint,
           McRoutingOptions options,
           List<Int2> roughPath = null,
           int rougherGridLength = 200,
           int offset = 100,
           int extraLengthToEnds = 100,
           bool avoidExistingPath = true);
    }
}
