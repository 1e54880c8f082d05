/*
 * Converts one radiator-connection routing result into a routing solution. The main supply and
 * return routes, then each found radiator route, then each found branch route become separate
 * routes. Each route is tagged with the caller's supply or return connection type and with a route
 * type that depends on its source. Each point list becomes 3D segments, built the same way as in
 * the 2D polyline conversion.
 */
namespace SyveRia.Adapter.Extensions.RadiatorConnections;

using System.Collections.Generic;
using System.Linq;
using global::RadiatorConnections.BL.Models.Internal.Results;
using global::RadiatorConnections.BL.Models.Results;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using MathNet.Spatial.Euclidean;
using SyveRia.Adapter.Extensions.MathNetNumerics;

public static class RadiatorConnectionsRouteResultExtensions
{
    public static IRoutingSolution ToMAD(this RadiatorConnectionsRouteResult legacy, ConnectionType supplyType, ConnectionType returnType)
    {
        // Coverage and Score are fixed at 0 and 0.5 for every converted solution; only the routes
        // depend on the input.
        return new RoutingSolution { MetaData = new RoutingSolutionMetaData { Coverage = 0, Score = 0.5f }, Routes = legacy.GetMADRoutes(supplyType, returnType) };
    }
    /// <summary>
    /// The list keeps the order of the sources: main supply, main return, then radiator routes and
    /// branch routes in their input order, with supply before return in each.
    /// </summary>
    private static List<Route> GetMADRoutes(this RadiatorConnectionsRouteResult legacy, ConnectionType supplyType, ConnectionType returnType)
    {
        List<Route> routes = new List<Route>();
        // A missing main route, or a missing side of it, is skipped rather than reported as an
        // error.
        if (legacy.MainRoute?.SupplyRoute != null)
        {
            routes.Add(new Route { ConnectionType = supplyType, RouteType = RouteType.InstallationNetwork, Segments = ToMADRouteSegments(legacy.MainRoute.SupplyRoute) });
        }
        if (legacy.MainRoute?.ReturnRoute != null)
        {
            routes.Add(new Route { ConnectionType = returnType, RouteType = RouteType.InstallationNetwork, Segments = ToMADRouteSegments(legacy.MainRoute.ReturnRoute) });
        }

        if (legacy.RadiatorRoutes != null)
        {
            foreach (SingleRadiatorConnectionRouteResult legacyRoute in legacy.RadiatorRoutes)
            {
                // A radiator entry whose RouteFound is false adds nothing, even if it holds point
                // lists.
                if (legacyRoute.RouteFound)
                {
                    if (legacyRoute.SupplyRoute != null)
                    {
                        routes.Add(new Route { ConnectionType = supplyType, RouteType = RouteType.Radiator, Segments = ToMADRouteSegments(legacyRoute.SupplyRoute) });
                    }
                    if (legacyRoute.ReturnRoute != null)
                    {
                        routes.Add(new Route { ConnectionType = returnType, RouteType = RouteType.Radiator, Segments = ToMADRouteSegments(legacyRoute.ReturnRoute) });
                    }
                }
            }
        }

        // Branch routes use the same found and non-null filtering as radiator routes, but are
        // tagged InstallationNetworkBranch.
        if (legacy.BranchRoutes is not null && legacy.BranchRoutes.Any())
        {
            legacy.BranchRoutes.ForEach((SingleRadiatorConnectionRouteResult route) =>
            {
                if (route.RouteFound)
                {
                    if (route.SupplyRoute != null)
                    {
                        routes.Add(new Route { ConnectionType = supplyType, RouteType = RouteType.InstallationNetworkBranch, Segments = ToMADRouteSegments(route.SupplyRoute) });
                    }
                    if (route.ReturnRoute != null)
                    {
                        routes.Add(new Route { ConnectionType = returnType, RouteType = RouteType.InstallationNetworkBranch, Segments = ToMADRouteSegments(route.ReturnRoute) });
                    }
                }
            });
        }

        return routes;
    }

    /// <summary>
    /// Builds one segment for each point. Each segment runs from its point to the next. Its start
    /// direction comes from the incoming edge, or from the outgoing edge at the first point. Its
    /// end direction comes from the edge after the next point. The last point gives a segment that
    /// starts and ends at itself.
    /// </summary>
    private static List<RouteSegment> ToMADRouteSegments(List<Point3D> routePoints)
    {
        List<RouteSegment> routeSegments = new();

        for (int i = 0; i < routePoints.Count; i++)
        {
            Point3D? previousPoint = i > 0 ? routePoints[i - 1] : null;
            var currentPoint = routePoints[i];
            Point3D? nextPoint = i < routePoints.Count - 1 ? routePoints[i + 1] : null;
            Point3D? nextNextPoint = i < routePoints.Count - 2 ? routePoints[i + 2] : null;

            var madStartPoint = currentPoint.ToMAD();

            var startDirection = previousPoint is not null ? (currentPoint - previousPoint.Value).ToMAD() : nextPoint is not null ? (nextPoint.Value - currentPoint).ToMAD() : new Vector3(0);
            var startPoint = new RoutePoint(madStartPoint, startDirection);

            var endLocation = nextPoint is not null ? nextPoint.Value.ToMAD() : madStartPoint;
            // Example with 3D points P0 and P1: segment 0 runs from P0 to P1 with direction P1-P0
            // at both ends, and segment 1 stays at P1 with direction P1-P0 at both ends.
            var endDirectionStart = nextNextPoint is not null && nextPoint is not null ? (nextNextPoint.Value - nextPoint.Value).ToMAD() : nextPoint is not null ? (nextPoint.Value - currentPoint).ToMAD() : startDirection;
            var endPoint = new RoutePoint(endLocation, endDirectionStart);

            var segment = new RouteSegment(startPoint, endPoint);

            routeSegments.Add(segment);
        }

        return routeSegments;
    }
}
