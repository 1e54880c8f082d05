/*
 * Groups the routes of one solution: main route, its order, per-radiator routes and branch routes.
 * RouteFound is true only when MainRoute exists and its supply route is non-empty.
 */
using RadiatorConnections.BL.Models.Results;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Models.Internal.Results
{
    public class RadiatorConnectionsRouteResult
    {
        public bool RouteFound => MainRoute?.RouteFound ?? false;

        public SingleRadiatorConnectionRouteResult MainRoute { get; set; }

        public SingleRadiatorConnectionRouteResult MainRouteOrder { get; set; }

        public List<SingleRadiatorConnectionRouteResult> RadiatorRoutes { get; set; }

        public List<SingleRadiatorConnectionRouteResult> BranchRoutes { get; set; }
    }
}
