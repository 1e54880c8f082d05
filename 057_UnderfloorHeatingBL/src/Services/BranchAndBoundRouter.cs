/*
 * Runs branch-and-bound pipe routing for one room and wraps the found grid routes, timings and
 * method counters in a result. An experimental path hands an area grid straight to a routing
 * algorithm and converts its best solutions. Otherwise a travelling-salesman grid is built if
 * missing and the required route area is taken from its free cell area. A factory-made algorithm
 * then searches either a cross-and-return route or a single cross route. Both paths can remove
 * zig-zag patterns and fix wall distances before returning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Enums;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    public class BranchAndBoundRouter : IBranchAndBoundRouter
    {
        private readonly ITravelingSalesManGridBuilder _gridBuilder;
        private readonly IHamiltonianBbAlgorithmFactory _hamiltonianBbAlgorithmFactory;
        private readonly IMethodPerformanceCounterService _methodPerformanceCounterService;
        private readonly IRoutePostProcessingService _postProcessingService;
        private readonly IRoute2DSimplifier _simplifier;

        public BranchAndBoundRouter(ITravelingSalesManGridBuilder gridBuilder, IHamiltonianBbAlgorithmFactory hamiltonianBbAlgorithmFactory, IMethodPerformanceCounterService methodPerformanceCounterService, IRoutePostProcessingService postProcessingService, IRoute2DSimplifier simplifier)
        {
            _gridBuilder = gridBuilder;
            _hamiltonianBbAlgorithmFactory = hamiltonianBbAlgorithmFactory;
            _methodPerformanceCounterService = methodPerformanceCounterService;
            _postProcessingService = postProcessingService;
            _simplifier = simplifier;
        }

        public BranchAndBoundRouterResult Route(BranchAndBoundRouteParameters parameters, bool flag_debug_show = false)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            _methodPerformanceCounterService.Reset();

            // Read right after resetting the counters, before any grid work.
            long initTimeMs = stopWatch.ElapsedMilliseconds;



            // Stays 0 on the experimental path.
            var length = 0.0;
            //define grid and calculate routes
            List<(double, List<Int2>)> foundRoutes = new List<(double, List<Int2>)>();



            // Both the flag and a non-null area grid are needed; otherwise the grid-based path
            // below runs.
            if (parameters.FlagUseExperimentalVersion && parameters.AreaGrid2D != null) {

                var _retRoutes = new List<GridRoute2DPathWithCost>();

                var algor = new UnderfloorHeating.Common.Models.Routing.RoutingAlgorithm(new UnderfloorHeating.Common.Models.Routing.RoutingInputData(parameters.UserParameters, parameters.RoutingControlParams, parameters.AreaGrid2D));

                if (flag_debug_show) {
                    Console.WriteLine("new version is running...");
                }

                algor.RouteEnvironment();

                // Cold area becomes heat balance and uncovered area is 1 minus covered area; the
                // solution's path is used as the grid path.
                algor.BestSolutions.ForEach(_sol => { _retRoutes.Add(new GridRoute2DPathWithCost(_simplifier) { Cost = _sol.NodeCost, CostFactors = new ScoringTargets{ HeatBalance = _sol.ColdAreaPercentage, TurnCountPercentage = _sol.TurningAreaPercentage, UncoveredAreaPercentage = (1.0 - _sol.CoveredAreaPercentage) }, GridPath = _sol.CPath.ToList() }); });


                // Grid and NeighborCells are null here, unlike in the result of the main path.
                var _ret = new BranchAndBoundRouterResult
                {
                    InitTimeMs = initTimeMs,
                    RouteTimeMs = stopWatch.ElapsedMilliseconds,
                    Grid = null,
                    PathLength = length,
                    GridRoutes = _retRoutes,
                    NeighborCells = null,
                    MethodInvocationSummary = _methodPerformanceCounterService.MethodInvocationSummary
                };

                // remove 45 degree turns
                if (parameters.PostProcessOperations.HasFlag(RoutePostProcessOperations.RemoveZigZagPatterns))
                    _postProcessingService.RemoveZigZagPatterns(_ret);

                // modify routes to be parallel to walls & keep exit empty
                if (parameters.PostProcessOperations.HasFlag(RoutePostProcessOperations.FixWallDistances))
                    _postProcessingService.TryFixWallDistances(parameters, _ret, true);

                return _ret;

            }

            if (parameters.RouterSetting == RouterSetting.TopUnderfloorHeating)
            {
                // Regeneration is requested and the builder set before parameters.Grid is read for
                // the entering point and the start point, which is snapped to a cell near any
                // wall.
                parameters.RequiresGridRegen = true;

                parameters.SetGridBuilder(_gridBuilder);
                parameters.EnteringPoint = parameters.Grid.EnteringPoint;
                parameters.StartPoint = parameters.Grid.GetAbsolutePoint(parameters.Grid.GetCellNearWalls(parameters.StartPoint,
                    WallType.Any, 2));
            }

            // A grid already set, by the caller or above, is reused.
            if (parameters.Grid == null)
            {
                parameters.Grid = _gridBuilder.BuildGrid(parameters.Room, parameters.Obstacles, parameters.StartPoint, parameters.EnteringPoint, parameters.ExternalWalls, parameters.RoutingControlParams, parameters.UserParameters);
            }

            // Restarting means RouteTimeMs covers only the search and result building.
            stopWatch.Restart();

            // The area the grid's free cells can cover: a route covers cell areas, and the cells
            // start at the wall distance, so the room's whole area is never reached.
            var totalFreeArea = parameters.Grid.FreeCellArea;
            // Free area 20 with MaxEmptyAreaPercentage 10 gives 18.
            var requiredRoute = totalFreeArea * (100 - parameters.MaxEmptyAreaPercentage) / 100.0;

            // A percentage above 100 makes this negative, and the sign is flipped: 150 on area 20
            // gives -10, then 10.
            if (requiredRoute < 0.0) requiredRoute = Math.Abs(requiredRoute);

            // The fourth argument is true for every method except pressure balance, and the
            // seventh only for pressure balance.
            var router = _hamiltonianBbAlgorithmFactory.CreateBbAlgorithm(parameters.RoutingControlParams, parameters.UserParameters, parameters.Grid,
                parameters.RoutingMethod != RoutingPattern.PressureBalance,
                parameters.LeftTurnCost, parameters.RightTurnCost, requiredRoute,
                parameters.RoutingMethod == RoutingPattern.PressureBalance, //if Pressure Balance (CPB) algorithm is used, turning on walls are penalized
                parameters.PathFollowAfterOneRound, //if true, take round once, then brute force computation only around walls
                parameters.StopOnFirstResult,
                false
            );

            if (parameters.RouterSetting == RouterSetting.TopUnderfloorHeating)
            {
                (foundRoutes, length) = RouteComplete(parameters, parameters.Grid, router);
            }
            else
            {
                (foundRoutes, length) = RouteSingle(parameters, parameters.Grid, router);
            }



            var ret = new BranchAndBoundRouterResult
            {
                InitTimeMs = initTimeMs,
                RouteTimeMs = stopWatch.ElapsedMilliseconds,
                Grid = parameters.Grid,
                PathLength = length,
                GridRoutes = foundRoutes != null ? foundRoutes.Select(r =>
                    new GridRoute2DPathWithCost(_simplifier) { Cost = r.Item1, CostFactors = new ScoringTargets(), GridPath = r.Item2?.Select(c => new GridCell(parameters.Grid.GetAbsolutePoint(c), parameters.PipeDistance)).ToList() ?? new List<GridCell>() }).ToList() : null,
                NeighborCells = new Dictionary<Int2, int>(),
                MethodInvocationSummary = _methodPerformanceCounterService.MethodInvocationSummary
            };

            // remove 45 degree turns
            if (parameters.PostProcessOperations.HasFlag(RoutePostProcessOperations.RemoveZigZagPatterns))
                _postProcessingService.RemoveZigZagPatterns(ret);

            // modify routes to be parallel to walls & keep exit empty
            if (parameters.PostProcessOperations.HasFlag(RoutePostProcessOperations.FixWallDistances))
                _postProcessingService.TryFixWallDistances(parameters, ret, true);

            return ret;
        }

        /// <summary>
        /// Searches a route that crosses the room and returns, with the entering and start cells
        /// placed first in the core list and their count passed to the algorithm.
        /// </summary>
        private static (List<(double, List<Int2>)> routes, double length) RouteComplete(BranchAndBoundRouteParameters parameters, TravelingSalesManGrid2D grid, IHamiltonianBbAlgorithm router)
        {
            var fixedCells = new List<Int2> { grid.EnteringPointCell, grid.StartPointCell };

            // Except also removes duplicate cells from the list.
            var cores = grid.GetAvailableCells().Except(fixedCells).ToList();

            cores = fixedCells.Concat(cores).ToList();

            var foundRoutes =
                    router.HamiltonianBbCrossAndReturn(cores, fixedCells.Count, !parameters.FlagUseExperimentalVersion);

            // Uses the first route only: 11 cells at pipe distance 0.2 give 2.0. An empty list
            // yields a default tuple with null cells, so the length is 0.
            var length = (foundRoutes?.FirstOrDefault().Item2?.Any() == true ? foundRoutes.First().Item2.Count - 1 : 0) *
                         parameters.PipeDistance;

            return (foundRoutes, length);
        }

        /// <summary>
        /// Searches a single cross route from the start cell.
        /// </summary>
        private static (List<(double, List<Int2>)> routes, double length) RouteSingle(BranchAndBoundRouteParameters parameters, TravelingSalesManGrid2D grid, IHamiltonianBbAlgorithm router)
        {
            var neighbors = grid.GetNeighbors(grid.StartPointCell, 4);

            // The requested neighbour cell is fixed after the start cell only when it is among the
            // start cell's neighbours, as GetNeighbors(…, 4) returns them.
            var hasNeighbor = parameters.NeighborCell != null && neighbors.Contains(parameters.NeighborCell);

            var fixedCells = new List<Int2> { grid.StartPointCell };

            if (hasNeighbor)
            {
                fixedCells.Add(parameters.NeighborCell);
            }

            var cores = grid.GetAvailableCells().Except(fixedCells).ToList();

            cores = fixedCells.Concat(cores).ToList();


            // The fixed-cell count of 1 or 2 tells the algorithm how long the fixed prefix of the
            // core list is.
            var foundRoutes = router.HamiltonianBbCross(cores, fixedCells.Count);
            var length = (foundRoutes?.FirstOrDefault().Item2?.Any() == true ? foundRoutes.First().Item2.Count - 1 : 0) *
                         parameters.PipeDistance;

            return (foundRoutes, length);
        }
    }
}
