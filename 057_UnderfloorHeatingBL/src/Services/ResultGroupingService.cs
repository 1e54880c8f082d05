/*
 * Turns raw branch-and-bound routes into distinct underfloor heating solutions and hands them to
 * the injected orderer. The router-result overload flattens each route into a tuple of
 * parameter-set name, parameters, grid path and cost. The list overload then merges tuples whose
 * paths `Helper.IsSame` treats as equal and builds one `UnderfloorHeatingSolution` per distinct
 * path. The path-length helpers supply the turn-count percentage used when the experimental flag
 * is off.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models;
using SyveRia.Models.Grid;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using UnderfloorHeatingDemo.Common;

namespace UnderfloorHeating.BL.Services
{
    public class ResultGroupingService : IResultGroupingService
    {
        private readonly IUfhSolutionOrderer _solutionOrderer;
        private readonly IPolyline2DOffsetter _polyline2DOffsetter;

        public ResultGroupingService(IUfhSolutionOrderer solutionOrderer, IPolyline2DOffsetter polyline2DOffsetter)
        {
            _solutionOrderer = solutionOrderer;
            _polyline2DOffsetter = polyline2DOffsetter;
        }

        public List<UnderfloorHeatingSolution> GetOrderedSolutions(List<UnderfloorHeatingSolution> alg_grouped_result, UserParameters user_paramters)
        {
            // A fresh scoring object is created on every call, so no scoring state carries over
            // between orderings.
            var scoring = new UnderfloorHeatingResultScoring();
            return _solutionOrderer.OrderSolutions(alg_grouped_result, scoring, user_paramters);
        }

        public List<UnderfloorHeatingSolution> GetGroupedResults(BranchAndBoundRouterResult alg_result, BranchAndBoundRouteParameters alg_parameters)
        {
            var routingParams = alg_parameters.RoutingControlParams;

            //--- convert BranchAndBoundRouterResult into result format used in process ---
            var paramSetSolutions = new List<(string, BranchAndBoundRouteParameters, List<GridCell>, (double, ScoringTargets))>();
            // A null route list is treated as empty, which yields an empty result.
            foreach (var route in alg_result.GridRoutes ?? new List<GridRoute2DPathWithCost>())
            {
                var score = route.Cost;
                var costFactors = route.CostFactors;

                var gridPath = route.GridPath;
                // A non-null path is kept only if it has cells, so an empty path is always
                // dropped. A null path is kept, replaced by an empty list, only when
                // IgnoreFailedResults is false.
                if (gridPath?.Any() ?? alg_parameters.IgnoreFailedResults == false)
                {
                    paramSetSolutions.Add((routingParams.Name, alg_parameters, gridPath ?? new List<GridCell>(), (score, costFactors)));
                }
            }
            //--- end of conversion ---

            return GetGroupedResults(paramSetSolutions);
        }

        public List<UnderfloorHeatingSolution> GetGroupedResults(List<(string, BranchAndBoundRouteParameters, List<GridCell>, (double, ScoringTargets))> parameterSetSolutions)
        {
            //--- Solutions grouping ---
            var grResults = new List<(List<GridCell> Route, (double AsymetryScore, ScoringTargets CostFactors), List<string> RoutingControlParams, List<BranchAndBoundRouteParameters> AlgParameters)>(); //list of grouped routes
            parameterSetSolutions.ForEach(rt => // iterate over all solutions
            {
                var route = rt.Item3;
                // Linear search, so grouping costs grows with the square of the route count. Only
                // the first tuple for a path keeps its score and cost factors.
                var routeInd = grResults.FindIndex(k => Helper.IsSame(k.Route, route)); //find the index where this same supply route is saved if exists
                if (routeInd == -1) // if the same supply route doesn't exists
                {
                    // The first occurrence fixes the stored route and score; later duplicates only
                    // add names and parameters.
                    grResults.Add((route, rt.Item4, new List<string>() { rt.Item1 }, new List<BranchAndBoundRouteParameters>() { rt.Item2 })); // save new supply route result 
                }
                else // if the same supply line already exists
                {
                    // add new hearting paramter
                    var result = grResults.ElementAt(routeInd);
                    result.RoutingControlParams.Add(rt.Item1);
                    result.AlgParameters.Add(rt.Item2);
                    // The tuple is a value copy, but its two lists are shared references, so the
                    // adds above already reach the stored entry. Writing the copy back keeps the
                    // slot consistent.
                    grResults[routeInd] = result;
                }
            });

            return grResults.Select(rt =>
            {
                string description = string.Join(", ", rt.RoutingControlParams);
                List<Point2D> supplyRoutePath = rt.Item1.Select(_cell => _cell.Point.Value).ToList();
                // Every setting comes from the first parameter set of the group. With the
                // experimental flag off, TurnCountPercentage is turns divided by length in cells.
                // For example, a 6000-unit path at pipe distance 150 is 40 cells, and 4 turns give
                // 0.1. With the flag on, the stored cost factors of the first tuple are used. A
                // return route is required for the meander pattern unless the router setting is
                // the thesis pattern.
                var ufhSolution = new UnderfloorHeatingSolution(_polyline2DOffsetter)
                {
                    Description = description,
                    GridPath = rt.Item1,
                    UseExperimentalVersion = rt.Item4.First().FlagUseExperimentalVersion,
                    CostFactors = rt.Item4.First().FlagUseExperimentalVersion == false
                    ? new ScoringTargets() { TurnCountPercentage = Helper.GetPathTurnCount(supplyRoutePath) / this.GetPathLengthInCells(supplyRoutePath, rt.Item4.First().PipeDistance) }
                    : rt.Item2.Item2,
                    CoveredAreaM2 = rt.Item1.Sum(_c => _c.CoverArea),
                    RoutingParameters = rt.Item4.First().RoutingControlParams,
                    TurnCount = Helper.GetPathTurnCount(supplyRoutePath),
                    Grid = rt.Item4.First().Grid,
                    RequiresReturnRoute = rt.Item4.First().RoutingMethod == SyveRia.Enums.RoutingPattern.Meander && rt.Item4.First().RouterSetting != RouterSetting.Thesis_2021_06_Pattern
                };

                return ufhSolution;
            }).ToList();
        }

        public double GetPathLengthInCells(List<Point2D> path, double pipeDistance)
        {
            return this.GetPathLength(path) / pipeDistance;
        }

        public double GetPathLength(List<Point2D> path)
        {
            // Sums the distances between consecutive points. For example, (0,0),(3,0),(3,4) gives
            // 3+4=7. A null path gives 1, while an empty or single-point path gives 0.
            return path?.Pairwise((p1, p2) =>
            {
                return p1.DistanceTo(p2);
            }).Sum() ?? 1;
        }
    }
}
