/*
 * Wraps the routing steps for outside callers. GetAllRoutingVariables turns environment, algorithm
 * and user parameters into router input with a built area grid, and RunRoutingAlgorithm routes
 * that input. GetGroupedResults merges identical routes from several parameter sets into
 * solutions, and GetOrderedSolutions ranks them. The call order follows the data: the first
 * method's parameters feed the router, and the router's cell paths with their scoring feed the
 * grouping and then the ordering. All collaborators come in through the constructor, and the class
 * keeps no other state.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Models.Grid;
using MLUfhRoutingLibrary.Interfaces;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Models.Grid;
using UnderfloorHeatingDemo.Common;
using SyveRia.Models;

namespace MLUfhRoutingLibrary.Services
{
    public class DLLService : IDLLService
    {
        private readonly IRouterManagerFactory _routerManagerFactory;
        private readonly IBranchAndBoundParameterConverter _converter;
        private readonly IUfhSolutionOrderer _solutionOrderer;
        private readonly IRoomGeometryService _roomGeometryService;
        private readonly ICellAreaAndInterConnectionsService _cellAreaAndInterConnectionsService;
        private readonly IPolyline2DOffsetter _polyline2DOffsetter;

        public DLLService(IRouterManagerFactory routerManagerFactory,
            IBranchAndBoundParameterConverter converter,
            IUfhSolutionOrderer solutionOrderer,
            IRoomGeometryService roomGeometryService,
            ICellAreaAndInterConnectionsService cellAreaAndInterConnectionsService,
            IPolyline2DOffsetter polyline2DOffsetter)
        {
            _routerManagerFactory = routerManagerFactory;
            _converter = converter;
            _solutionOrderer = solutionOrderer;
            _roomGeometryService = roomGeometryService;
            _cellAreaAndInterConnectionsService = cellAreaAndInterConnectionsService;
            _polyline2DOffsetter = polyline2DOffsetter;
        }

        public BranchAndBoundRouteParameters GetAllRoutingVariables(Ufh2DEnvParameters env_params, RoutingParameters alg_parameters, UserParameters user_paramters, bool flag_debug_show)
        {
            if (env_params == null)
            {
                // Only env_params is checked here; the other arguments go straight to the
                // converter.
                throw new ArgumentException();
            }
            else
            {
                BranchAndBoundRouteParameters _inputParams = _converter.GetAllRoutingVariables(env_params, alg_parameters, user_paramters);

                // bugfix for branch and bound router, regadless of user input we will only use branch & bound routing 
                _inputParams.RouterSetting = RouterSetting.BranchAndBoundRouter;

                // The grid is built from values the converter has just filled in, so it must come
                // after that call.
                _inputParams.AreaGrid2D = new AreaGrid2D(_roomGeometryService, _cellAreaAndInterConnectionsService);
                _inputParams.AreaGrid2D.BuildGrid(_inputParams.Room, _inputParams.Obstacles,
                    _inputParams.ExternalWalls, _inputParams.StartPoint, _inputParams.EnteringPoint, _inputParams.UserParameters, _inputParams.RoutingControlParams);

                return _inputParams;
            }
        }

        public BranchAndBoundRouterResult RunRoutingAlgorithm(BranchAndBoundRouteParameters alg_params, bool flag_debug_show)
        {
            // The router manager is chosen by RouterSetting, which GetAllRoutingVariables always
            // sets to the branch and bound router.
            return _routerManagerFactory.CreateRouterManager(alg_params.RouterSetting).Route(alg_params, flag_debug_show);
        }

        public List<UnderfloorHeatingSolution> GetOrderedSolutions(List<UnderfloorHeatingSolution> alg_grouped_result, UserParameters user_paramters)
        {
            var scoring = new UnderfloorHeatingResultScoring();
            return _solutionOrderer.OrderSolutions(alg_grouped_result, scoring, user_paramters);
        }

        public List<UnderfloorHeatingSolution> GetGroupedResults(List<(string, BranchAndBoundRouteParameters, List<GridCell>, (double, ScoringTargets))> parameterSetSolutions)
        {
            // Each entry holds one distinct route, the scoring of its first occurrence, and the
            // descriptions and parameters of every set that produced it.
            var grResults = new List<(List<GridCell>, (double, ScoringTargets) ScoringTargets, List<string> ParameterSetDescriptions, List<BranchAndBoundRouteParameters>)>();
            parameterSetSolutions.ForEach(rt =>
            {
                List<GridCell> route = rt.Item3;
                // Routes that Helper.IsSame treats as the same path join one group; the first
                // matching group wins.
                var foundIndex = grResults.FindIndex(k => Helper.IsSame(k.Item1, route));
                if (foundIndex == -1) 
                {
                    grResults.Add((route, rt.Item4, new List<string> { rt.Item1 }, new List<BranchAndBoundRouteParameters> { rt.Item2 }));
                }
                else 
                { 
                    // The tuple is a copy, but its two lists are shared references, so the added
                    // items reach the stored group either way.
                    var group = grResults.ElementAt(foundIndex);
                    group.Item3.Add(rt.Item1);
                    group.Item4.Add(rt.Item2);
                    grResults[foundIndex] = group;
                }
            });
            return grResults.Select(rt =>
            {
                // If three sets produce one route, their descriptions are joined into a single
                // string such as "A, B, C".
                string _describedVariants = string.Join(", ", rt.Item3);
                UnderfloorHeatingSolution sol = new UnderfloorHeatingSolution(_polyline2DOffsetter) {
                    Description = _describedVariants,
                    GridPath = rt.Item1,
                    UseExperimentalVersion = rt.Item4.First().FlagUseExperimentalVersion
                };
                // The group's first parameter set decides the cost factors. Without its
                // experimental flag, the turn share is recomputed from the path; with the flag,
                // the router's own scoring targets are kept.
                if (!rt.Item4.First().FlagUseExperimentalVersion)
                {
                    List<Point2D> points = rt.Item1.Select(_cell => _cell.Point.Value).ToList();
                    sol.CostFactors = new ScoringTargets
                    {
                        TurnCountPercentage = Helper.GetPathTurnCount(points) / GetPathLengthInCells(points, rt.Item4.First().PipeDistance)
                    };
                }
                else
                {
                    sol.CostFactors = rt.Item2.Item2;
                }
                sol.CoveredAreaM2 = rt.Item1.Sum(_c => _c.CoverArea);
                sol.RoutingParameters = rt.Item4.First().RoutingControlParams;
                sol.TurnCount = Helper.GetPathTurnCount(rt.Item1.Select(_cell => _cell.Point.Value).ToList());
                sol.Grid = rt.Item4.First().Grid;
                // For parameters from GetAllRoutingVariables, the router setting is branch and
                // bound, so this is false even for spiral-in routing.
                sol.RequiresReturnRoute = rt.Item4.First().RoutingMethod == SyveRia.Enums.RoutingPattern.SPIRAL_IN && rt.Item4.First().RouterSetting != RouterSetting.BranchAndBoundRouter;

                return sol;
            }).ToList();
        }

        /// <summary>
        /// Expresses the path length in pipe-distance steps; for example, a length of 3.0 / 0.15 =
        /// 20 cells.
        /// </summary>
        public double GetPathLengthInCells(List<Point2D> path, double pipeDistance)
        {
            return GetPathLength(path) / pipeDistance;
        }

        public double GetPathLength(List<Point2D> path)
        {
            if (path == null)
            {
                // A null path counts as length 1, so GetPathLengthInCells then returns 1 /
                // pipeDistance.
                return 1;
            }
            // Sums the distances between consecutive points; an empty or single-point path gives
            // 0.
            return path.Pairwise((p1, p2) => p1.DistanceTo(p2)).Sum();
        }
    }
}
