/*
 * Routes to a neighboring target while avoiding an existing route by passing the request to the
 * route-between-points service, optionally biasing the search toward the current target.
 */
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Piping;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models.Internal.Results;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Services.Internal
{
    public class RouteToNeighborFinderService : IRouteToNeighborFinderService
    {
        private readonly IRouteBetweenPointsAvoidingExistingRouteService _routeService;



        public RouteToNeighborFinderService(IRouteBetweenPointsAvoidingExistingRouteService routeService)
        {
            _routeService = routeService;
        }


        public NeighborPointResult RouteToNeighborAvoidingExistingRoute(List<Point3<double>> existingRoute, AutoRouterSpace space,
        IRoutingTarget neighbor, IRoutingTarget current, Point2D startPoint, McRoutingOptions options,  bool avoidExistingPath = true)
        {
            // When current is given, the caller's options object is changed: its RoutingBiases
            // become a single bias toward current with weight 1.0; with null the existing biases
            // stay.
            if(current != null)
            {
                options.RoutingBiases = new List<IRoutingBias>() { current.ToRoutingBias(1.0f) };
            }
            // A null rough path always takes the branch that reuses the cached grid provider; 200,
            // 100 and 100 repeat the callee's default grid length, offset and end extension.
            var routeResult = _routeService.RouteBetweenPointsAvoidingExistingRoute(existingRoute,
            space,
            neighbor,
            startPoint,
            options,
            null,
            200,
            100,
            100,
            avoidExistingPath);

            return routeResult;
        }



    }
}
