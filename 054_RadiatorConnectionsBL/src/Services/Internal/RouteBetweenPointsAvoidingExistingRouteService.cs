/*
 * Finds a pipe route from a 2D start point to a routing target while treating an already laid
 * route as obstacles, then scores the result. With a rough path it uses the optimized router on a
 * cloned space. Without one it reuses a modifiable grid provider cached in a field across calls.
 * It then tests whether the new path crosses the existing route in plan, replaces the cost with
 * the path's length and picks a neighbor point from the target's near field.
 */
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Interfaces.Piping;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Services;
using static SyveRia.Services.SpaceRoutingGridProviderFactory;
using MathNet.Spatial.Euclidean;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models.Internal.Results;
using System.Collections.Generic;
using System.Linq;
using RadiatorConnections.BL.Models;
using MoreLinq.Extensions;
using System;

namespace RadiatorConnections.BL.Services.Internal
{
    public class RouteBetweenPointsAvoidingExistingRouteService : IRouteBetweenPointsAvoidingExistingRouteService
    {
        private readonly IMcAutoRouter _autoRouter;
        private readonly IPathCollideCheckerService _pathCollideCheckerService;
        private readonly IPipeToObstacleMakerService _pipeToObstacleMakerService;
        private readonly IOptimizedAutoRouter _optimizedAutoRouter;
        private readonly IGridBuilder _gridBuilder;
        private readonly IRoomFinderFactory _roomFinderFactory;


        /// <summary>
        /// Created on the first call without a rough path and then kept; later calls only move its
        /// start and target, so the grid stays tied to the space from that first call.
        /// </summary>
        private ModifiableSpaceRoutingGridProvider _modifiableSpaceRoutingGridProvider;

        public RouteBetweenPointsAvoidingExistingRouteService(IMcAutoRouter autoRouter,
        IPathCollideCheckerService pathCollideCheckerService,
        IPipeToObstacleMakerService pipeToObstacleMakerService,
        IOptimizedAutoRouter optimizedAutoRouter,
        IGridBuilder gridBuilder,
        IRoomFinderFactory roomFinderFactory)
        {
            _autoRouter = autoRouter;
            _pathCollideCheckerService = pathCollideCheckerService;
            _pipeToObstacleMakerService = pipeToObstacleMakerService;
            _optimizedAutoRouter = optimizedAutoRouter;
            _gridBuilder = gridBuilder;
            _roomFinderFactory = roomFinderFactory;
        }


        public NeighborPointResult RouteBetweenPointsAvoidingExistingRoute(List<Point3<double>> existingRoute,
        AutoRouterSpace space,
        IRoutingTarget target,
        Point2D startPoint,
        McRoutingOptions options,
        List<Int2> roughPath,
        int rougherGridLength = 200,
        int offset = 100,
        int extraLengthToEnds = 100,
        bool avoidExistingPath = true)
        {
            ShortestRouteResult shortestRouteResults = null;
            Point3<double> startPt = new Point3<double>() { X = startPoint.X, Y = startPoint.Y, Z = 0 };


            IRoomFinder roomFinder = _roomFinderFactory.Create(space.Rooms);
            if (roughPath != null && roughPath.Any())
            {
                // The deep clone keeps the caller's space untouched. The existing route becomes
                // obstacles only when it has at least one segment, with a width of pipe size plus
                // a margin on each side, e.g. 20 + 2·10 = 40.
                var clonedSpace = space.DeepClone();
                clonedSpace.Obstacles = existingRoute.Count > 1
                    ? space.Obstacles.Concat(_pipeToObstacleMakerService.GetRouteAsObstacles(existingRoute.ToList(), 0, options.PipeSize + (2 * options.RoutingMargin), 0, 100,
                        new List<Int2>())).ToList()
                    : space.Obstacles;


                shortestRouteResults = _optimizedAutoRouter.ShortestPathByExistingRoute(clonedSpace, startPt, target,
                    options, rougherGridLength,
                    offset, roughPath.Select(p => new Point3<double>(p.X, p.Y, 0)), true);
            }
            else
            {
                if (_modifiableSpaceRoutingGridProvider == null)
                {
                    _modifiableSpaceRoutingGridProvider =
                    SpaceRoutingGridProviderFactory.CreateModifiableGridProvider(space, startPt, target, options,
                        _gridBuilder);
                }
                else
                {
                    _modifiableSpaceRoutingGridProvider.SetPoints(startPt, target);
                }

                // On the cached grid, the existing route is stamped into the grid cells with a
                // fixed width of 100 rather than the pipe-based width above.
                List<Obstacle> roadMapObstacles = existingRoute.Count > 1
                    ? _pipeToObstacleMakerService.GetRouteAsObstacles(existingRoute.ToList(), 0, 100, 0, 100,
                        new List<Int2>())
                    : new List<Obstacle>();

                _modifiableSpaceRoutingGridProvider.GetGrid().Grid.NodeProvider.UpdateGridCells(roadMapObstacles);

                shortestRouteResults =
                    _autoRouter.GetShortestPath(_modifiableSpaceRoutingGridProvider, space.Rooms, options);
            }

            // Crossing is tested in 2D only, and only when a route was found; otherwise it is
            // reported as false.
            var doPathsCollide = shortestRouteResults.RouteFound
                ? _pathCollideCheckerService.DoPathsCollide2D(existingRoute.ToPoint2List(),
                    shortestRouteResults.Path.ToPoint2List())
                : false;
            // The router's cost is overwritten with the path's summed segment length, or 1000000
            // when there is no path, so missing routes rank last by cost.
            shortestRouteResults.TotalPathCost = (shortestRouteResults?.Path?.Any() == true)
                ? CalculatePathLength(shortestRouteResults.Path.ToList())
                : 1000000;

            // Without path parts the neighbor point is the target location when a route was found,
            // else null; with parts it becomes the near-field point nearest in XY Manhattan
            // distance to the last part's end, e.g. from (100, 200) the point (110, 200) at 10
            // beats (100, 230) at 30.
            Int2 neighborPoint = shortestRouteResults.RouteFound ? target.LocationPoint.Int2 : null;
            if (shortestRouteResults.PathParts?.Any() == true)
            {
                var endPt3 = shortestRouteResults.PathParts.Last().EndPoint;
                neighborPoint = target.GetNearFieldPointSet(space.GridLength, roomFinder).GetAllPoints()
                    .OrderBy(tp => Math.Abs(tp.Point3D.X - endPt3.X) + Math.Abs(tp.Point3D.Y - endPt3.Y)).First().Int2;
            }

            var routeResult = new NeighborPointResult()
            {
                NeighborPoint = neighborPoint,
                PathCost = shortestRouteResults?.TotalPathCost ?? 1000000,
                CrossesExistingPath = doPathsCollide,
                PathParts = shortestRouteResults?.PathParts?.ToList()
            };

            // PathParts is never null in the returned result, so callers can enumerate it
            // directly.
            routeResult.PathParts ??= new List<IPipeworkPart>();

            return routeResult;

        }



        /// <summary>
        /// Sums distances between consecutive points: (0,0,0), (3,4,0), (3,4,12) gives 5 + 12 = 17;
        /// fewer than two points give 0.
        /// </summary>
        private static double CalculatePathLength(List<Point3<double>> pathPoints)
        {
            return pathPoints.Pairwise((pt1, pt2) => pt1.ToPoint3D().DistanceTo(pt2.ToPoint3D())).Sum();
        }

    }

}
