/*
 * Builds a cell-based router through the factory, runs its shortest-route search and can simplify
 * the resulting pipework parts. It times router construction and the search separately using
 * wall-clock DateTime.Now. Any failure other than running out of memory is written to the console
 * and reported as a not-found result. It also maps a routing type to the matching point converter.
 */
using System;
using System.Collections.Generic;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;

namespace SyveRia.Services
{
    public class McAutoRouter : IMcAutoRouter
    {
        private IPipeworkRouteSimplifier RouteSimplifier { get; }
        private IRouterFactory RouterFactory { get; }

        public McAutoRouter(IPipeworkRouteSimplifier routeSimplifier, IRouterFactory routerFactory)
        {
            RouteSimplifier = routeSimplifier;
            RouterFactory = routerFactory;
        }

        public ShortestRouteResult GetShortestPath(ISpaceRoutingGridProvider gridProvider, IEnumerable<AutoRouterRoom> rooms, McRoutingOptions options)
        {
            try
            {
                var initRouterStartTime = DateTime.Now;
                // Always requests DivideToCells here, whatever the options say.
                var router = RouterFactory.CreateRouteFinder(RoutingType.DivideToCells, gridProvider, rooms);
                // Covers only router construction, kept apart from the search time below.
                var initTime = (DateTime.Now - initRouterStartTime).TotalMilliseconds;

                var searchStartTime = DateTime.Now;
                (bool routeFound, double routeCost, List<IPipeworkPart> parts) = 
                    router.FindShortestRoute(options);
                var searchTimeMs = (DateTime.Now - searchStartTime).TotalMilliseconds;

                // Simplification runs after searchTimeMs is taken, so its cost appears in neither
                // timing.
                if (options.SimplifyRoute)
                {
                    parts = RouteSimplifier.SimplifyRoute(parts);
                }

                return new ShortestRouteResult
                {
                    RouteFound = routeFound,
                    TotalPathCost = routeCost,
                    SearchTimeMs = searchTimeMs,
                    InitTimeMs = initTime,
                    PathParts = parts
                };
            }
            catch (OutOfMemoryException)
            {
                // Rethrown so memory exhaustion reaches the caller instead of looking like an
                // ordinary "no route".
                throw;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // On failure, cost and both timings keep their defaults, and PathParts is null
                // rather than an empty list.
                return new ShortestRouteResult
                {
                    RouteFound = false,
                    PathParts = null
                };
            }
        }

        public IAbsolutePointToAbsoluteCellMidPointConverter GetPointConverter(AutoRouterSpace space,
            RoutingType routingType)
        {
            // Both cell-based types share a converter bound to the space, while DynamicPositions
            // ignores the space. Any other value throws.
            return routingType switch
            {
                RoutingType.DivideToCells => new CellRouterPointConverter(space),
                RoutingType.DynamicPositions => new DynamicRouterPointConverter(),
                RoutingType.DivideToCellsDynamic => new CellRouterPointConverter(space),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }


}
