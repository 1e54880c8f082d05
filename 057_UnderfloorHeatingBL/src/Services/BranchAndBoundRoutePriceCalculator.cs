/*
 * Scores a heating pipe route on a grid by combining turn ratio, uncovered area, heat balance and,
 * for pressure-balance routing, a pattern penalty. It then passes the raw targets through the
 * scoring targets unifier. The first overload only unifies targets it is given. The second queries
 * the turn, covered-area and heat-balance services in turn and records runs of one-cell sections
 * as corner pairs. It builds the pattern penalty from section lengths grouped into runs along one
 * axis. The result carries the unified score, user weights, single-turn points, uncovered cell
 * rectangles and corner pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Services
{
    public class BranchAndBoundRoutePriceCalculator : IBranchAndBoundRoutePriceCalculator
    {
        private readonly IRouteTurnPercentageCalculatorService _routeTurnPercentageCalculatorService;
        private readonly ICoveredAreaPercentageCalculatorService _coveredAreaPercentageCalculatorService;
        private readonly IHeatBalanceCalculatorService _heatBalanceCalculatorService;
        private readonly IScoringTargetsUnifier _scoringTargetsUnifier;

        public BranchAndBoundRoutePriceCalculator(IRouteTurnPercentageCalculatorService routeTurnPercentageCalculatorService, ICoveredAreaPercentageCalculatorService coveredAreaPercentageCalculatorService, IHeatBalanceCalculatorService heatBalanceCalculatorService, IScoringTargetsUnifier scoringTargetsUnifier)
        {
            _routeTurnPercentageCalculatorService = routeTurnPercentageCalculatorService;
            _coveredAreaPercentageCalculatorService = coveredAreaPercentageCalculatorService;
            _heatBalanceCalculatorService = heatBalanceCalculatorService;
            _scoringTargetsUnifier = scoringTargetsUnifier;
        }

        public BranchAndBoundRoutePriceResult GetRouteScore(UnderfloorHeatingResultScoring userScoringWeights, ScoringTargets routeVariables)
        {
            ScoringTargets unifiedScoringVariables = _scoringTargetsUnifier.UnifyScoringTargets(routeVariables);

            // This overload passes the unified TurnCountPercentage as the first result argument,
            // where the other overload passes BendCellRatio; points and rectangles are null and
            // the pair list is empty.
            return new BranchAndBoundRoutePriceResult(unifiedScoringVariables.TurnCountPercentage,  unifiedScoringVariables, true, userScoringWeights, null, null, new List<(int, int)>());
        }

        public BranchAndBoundRoutePriceResult GetRouteScore(List<Point2D> route, UnderfloorHeatingResultScoring scoring, TravelingSalesManGrid2D grid, UserParameters userParameters)
        {
            // get turn info
            var turnResult = _routeTurnPercentageCalculatorService.CalculateRouteTurnCountPercentage(route, grid, 2.0);

            // get uncovered / overheated area percentages
            var uncoveredAreaInfo = _coveredAreaPercentageCalculatorService.CalculateCoveredAreaPercentage(route, grid, scoring);
            // Item1 is scaled by 1/100 further down before it enters the scoring targets.
            double uncoveredArea = uncoveredAreaInfo.Item1;
            List<Polygon2D> uncoveredCellRectangles = uncoveredAreaInfo.Item2;

            // Each pair holds the route indices of the start cell of the first and the end cell of
            // the last one-cell section in a run of two or more.
            List<(int, int)> cornerPairIndices = new List<(int, int)>();

            var indexes = new List<int>();

            // Example with section lengths [3,1,1,4]: indexes collects 1 and 2, and at i=3 the run
            // closes with two entries, so a pair from section 1's start to section 2's end is
            // added. A lone one-cell section is dropped, and the last section also closes a run.
            for (var i = 0; i < turnResult.TurnInfo.RouteInfo.Count; i++)
            {
                var section = turnResult.TurnInfo.RouteInfo[i];

                if (section.Length == 1)
                {
                    indexes.Add(i);
                }


                if (section.Length > 1 || i == turnResult.TurnInfo.RouteInfo.Count - 1)
                {
                    if (indexes.Count > 1)
                    {
                        //cross pair found
                        var startN = turnResult.TurnInfo.RouteInfo[indexes.First()];
                        var endN = turnResult.TurnInfo.RouteInfo[indexes.Last()];

                        // IndexOf gives -1 when the grid cell's absolute point is not in the
                        // route.
                        var startIndex = route.IndexOf(grid.GetAbsolutePoint(startN.StartCell));
                        var endIndex = route.IndexOf(grid.GetAbsolutePoint(endN.EndCell));

                        cornerPairIndices.Add((startIndex, endIndex));
                    }

                    // Any section longer than one cell resets the run.
                    indexes = new List<int>();
                }
            }

            uncoveredArea /= 100.0;


            // get heat balance percentage
            var heatBalance = _heatBalanceCalculatorService.CalculateHeatBalance(route, grid, userParameters.UseEntryPoint);

            var penaltySum = 0.0;
            // Starts with one zero bucket so the first counted section has a run to add to; if
            // nothing is counted, the pattern penalty works out to 0.
            var penalties = new List<double> { 0 };
            var penaltyLengthFull = 0.0;

            if (userParameters.TargetRoutingPattern == RoutingPattern.PressureBalance) {
                int lastTurnIndex = -1;
                // This is a lazy concatenation, enumerated again by each Contains call in the
                // loop.
                IEnumerable<Int2> wallCells = grid.CellsNearExternalWalls.Concat(grid.CellsNearWalls);

                for (var k = 0; k < turnResult.TurnInfo.RouteInfo.Count; k++) {
                    var section = turnResult.TurnInfo.RouteInfo[k];

                    // Sections in inner cells, or on grids with no inner cells, use the full pipe
                    // distance, and other sections use half; length 4 at 0.2 gives 0.8 or 0.4.
                    double pipeDist = section.Length * (section.IsInInnerCells || grid.InnerCells.Count == 0 ? userParameters.PipeDistance : userParameters.PipeDistance / 2.0);

                    // Every section adds to the full length, including skipped ones, and this
                    // total is the penalty's denominator.
                    penaltyLengthFull += pipeDist;
                    // check if currently observed section should receive penalty
                    var wallCellCount = section.ContainedCells.Where(c => wallCells.Contains(c)).Count();

                    // move to next section
                    if (wallCellCount > section.Length / 2.0 || section.Length <= 1) {
                        // Sections with mostly wall cells or at most one cell are skipped without
                        // moving lastTurnIndex, so the next section is compared with the last
                        // counted one.
                        continue;
                    }

                    if (lastTurnIndex != -1) {
                        var turnBefore = turnResult.TurnInfo.RouteInfo[lastTurnIndex];
                        // Absolute components are compared, so reversing along one axis, such as
                        // (1,0) then (-1,0), continues the run, while switching axis starts a new
                        // one.
                        if (Math.Abs(turnBefore.Direction.X) != Math.Abs(section.Direction.X) || Math.Abs(turnBefore.Direction.Y) != Math.Abs(section.Direction.Y)) {
                            // Use * 2 in inner cells so the length is the same as in wall cells
                            penalties.Add(pipeDist);
                            penaltySum += pipeDist;
                        }
                        else {
                            // Same-axis sections merge into the current run.
                            penalties[penalties.Count - 1] += pipeDist;
                        }
                    }
                    else {
                        penalties[penalties.Count - 1] = penalties[penalties.Count - 1] + pipeDist; // Increase approaching pipe distance, which is in different direction
                    }

                    lastTurnIndex = k;
                }
            }

            // After sorting, the largest runs are at the end. Below, the largest one is always
            // skipped and the next takeTop-2 are damped.
            penalties.Sort();

            // takeTop is 1, plus 1 when RoomClusterID is 1, plus 3 when any cell holds an
            // obstacle, so it ranges from 1 to 5.
            var takeTop = 1;
            if (grid.RoomClusterID == 1) {
                takeTop++;
            }
            if (grid.CellsWithObstacles.Count > 0) takeTop += 3;

            var newPatternPenaltyPercentage = 0.0;
            if (takeTop > 1) {
                // Trace with takeTop 5 and penalties [1,2,3,4,5,6]: 6 is skipped, 5, 4 and 3 are
                // divided by 4, 3 and 2, and 2 and 1 are added in full, about 7.08 in total.
                for (int k = penalties.Count - 2; k >= 0; k--) {
                    if (k >= penalties.Count - takeTop) {
                        int indexMaker = takeTop - 1 - (penalties.Count - 2 - k);
                        if (indexMaker > 1) {
                            newPatternPenaltyPercentage += penalties[k] * (1 / (indexMaker + float.Epsilon));
                        }
                        else {
                            newPatternPenaltyPercentage += penalties[k];
                        }
                    }
                    else {
                        newPatternPenaltyPercentage += penalties[k];
                    }
                }
            }
            else {
                // With takeTop 1 this sums all runs except the largest, so [0,2,5] gives 2.
                newPatternPenaltyPercentage = penalties.Take(Math.Max(0, penalties.Count - takeTop)).Sum();
            }

            // unified target scores
            var nonUnifiedTargets = new ScoringTargets
                                        {
                                            HeatBalance = heatBalance,
                                            TurnCountPercentage = turnResult.SingleTurnCellRatio,
                                            UncoveredAreaPercentage = uncoveredArea,
                                            PatternPenaltyPercentage = newPatternPenaltyPercentage / (penaltyLengthFull + float.Epsilon)
            };

            // PatternPenaltyPercentage above is the penalty divided by the full section length;
            // float.Epsilon keeps the division defined when that length is 0.
            var unifiedScore = _scoringTargetsUnifier.UnifyScoringTargets(nonUnifiedTargets);

            return new BranchAndBoundRoutePriceResult(turnResult.BendCellRatio, unifiedScore, true, scoring, turnResult.SingleTurnPoints, uncoveredCellRectangles, cornerPairIndices);
        }
    }
}
