/*
 * Analyses the turns of a grid route. The route is simplified and split into segments, and a
 * segment's length is halved when its start cell is one of the grid's inner cells. Single-cell
 * segments bounded by two long, opposite legs are found as U-turns. Their cells are removed from
 * the interior turn points, and each remaining turn point gets a weight that depends on whether
 * the next turn point is adjacent.
 */
using System;
using System.Collections.Generic;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using System.Linq;
using SyveRia.Models.Geometry;
using MoreLinq;

namespace SyveRia.Services
{
    public class TurnCounterService : ITurnCounterService
    {
        private readonly IGridRouteSegmentifier _gridRouteSegmentifier;
        private readonly IGridPathSimplifier _gridPathSimplifier;

        public TurnCounterService(IGridRouteSegmentifier gridRouteSegmentifier,
            IGridPathSimplifier gridPathSimplifier)
        {
            _gridRouteSegmentifier = gridRouteSegmentifier;
            _gridPathSimplifier = gridPathSimplifier;
        }

        public TurnCountInfo CountTurns(double factorForAdjacentTurns, List<Int2> routeInGridCells, TravelingSalesManGrid2D grid)
        {
            var simplifiedRouteInGridCells = _gridPathSimplifier.SimplifyRoute(routeInGridCells);

            // The segment tuple maps as item 1 start cell, 2 end cell, 3 length, 4 start index, 5
            // end index, 6 direction and 7 contained cells. A null grid or an empty inner-cell set
            // always gives the unhalved branch.
            var routeSegments = _gridRouteSegmentifier.Segmentify(simplifiedRouteInGridCells)
                .Select(seg => grid != null && grid.InnerCells.Count > 0 && grid.InnerCells.Contains(seg.Item1)
                    ? new RouteTurnPointInfo
                    {
                        ContainedCells = seg.Item7,
                        Direction = seg.Item6,
                        EndCell = seg.Item2,
                        EndIndex = seg.Item5,
                        Length = seg.Item3/2,
                        StartCell = seg.Item1,
                        StartIndex = seg.Item4,
                        IsInInnerCells = true
                    }
                    : new RouteTurnPointInfo
                    {
                        ContainedCells = seg.Item7,
                        Direction = seg.Item6,
                        EndCell = seg.Item2,
                        EndIndex = seg.Item5,
                        Length = seg.Item3,
                        StartCell = seg.Item1,
                        StartIndex = seg.Item4,
                        IsInInnerCells = false
                    }).ToList();

            // Candidate U-turn middles are segments of length 1 that neither start at index 0 nor
            // end at the route's last index.
            var singleCells = routeSegments
                .Where(seg => seg.Length == 1 && seg.StartIndex > 0 && seg.EndIndex < routeInGridCells.Count - 1).ToList();

            //This value is used to see if a "U-Turn" use more space than a threshold of 2 squares
            var acceptableLength = 2;
            // This check keeps a cell before StartIndex and after EndIndex in the simplified
            // route, so the ElementAt lookups in AnalyzeUTurn stay in range.
            var uTurns = singleCells.Where(uTurnSegment => uTurnSegment.EndIndex + 1 < simplifiedRouteInGridCells.Count && uTurnSegment.StartIndex > 0)
                .Select(uTurnSegment => AnalyzeUTurn(simplifiedRouteInGridCells, uTurnSegment, acceptableLength))
                .Where(uTurnInfo => uTurnInfo.isUTurn)
                .ToList();

            // These are the simplified route's interior cells, without the first and last, minus
            // both cells of every detected U-turn. Except also drops repeated cells.
            var singleTurnCells = simplifiedRouteInGridCells.Skip(1).SkipLast(1).Except(uTurns.SelectMany(uTurn => uTurn.cells)).ToList();
            // This list is built by the same query as singleTurnCells and is the one weighted for
            // adjacency below.
            var turnPointCells = simplifiedRouteInGridCells.Skip(1).SkipLast(1).Except(uTurns.SelectMany(uTurn => uTurn.cells)).ToList();

            // A turn point is adjacent when the next turn point is exactly one cell away on one
            // axis and level on the other, which rules out diagonal steps. Adjacent turns are weighted by
            // factorForAdjacentTurns, all others by 1, and the last turn point is never adjacent.
            var turnPointInfos = turnPointCells.Select((turnPointCell, index) => (turnPointCell, isAdjacent: (index < turnPointCells.Count - 1
                                                                                                                && Math.Abs(turnPointCells[index + 1].X - turnPointCell.X) + Math.Abs(turnPointCells[index + 1].Y - turnPointCell.Y) == 1))).
                                                                                                                Select(i => (i.turnPointCell, turnCostFactor: (i.isAdjacent ? factorForAdjacentTurns : 1d))).ToList();

            return new TurnCountInfo
            {
                RouteInfo = routeSegments,
                SingleTurnCells = singleTurnCells,
                TurnPointInfos = turnPointInfos
            };
        }
        
        /// <summary>
        /// The step entering the segment start and the step leaving its end must each span at least
        /// acceptableLength and point in opposite directions. For example, on route
        /// (0,0),(0,3),(1,3),(1,0), segment (0,3)-(1,3) has entry step (0,3) and exit step (0,-3).
        /// Both have length 3 and their units (0,1) and (0,-1) are opposite, so it is a U-turn.
        /// </summary>
        private (bool isUTurn, Int2[] cells) AnalyzeUTurn(List<Int2> simplifiedRouteInGridCells, RouteTurnPointInfo uTurnSegment, int acceptableLength)
        {
            var endRouteSegment = (endCell: simplifiedRouteInGridCells.ElementAt(uTurnSegment.EndIndex),
                newEndCellCandidate: simplifiedRouteInGridCells.ElementAt(uTurnSegment.EndIndex + 1));
            var endDir = (x: endRouteSegment.newEndCellCandidate.X - endRouteSegment.endCell.X, y: endRouteSegment.newEndCellCandidate.Y - endRouteSegment.endCell.Y);
            // For an axis-aligned step, |dx + dy| equals the step length in cells.
            var absEndDir = Math.Abs(endDir.x + endDir.y);
            var endUnitDir = (x: endDir.x == 0 ? 0 : endDir.x / Math.Abs(endDir.x), y: endDir.y == 0 ? 0 : endDir.y / Math.Abs(endDir.y));

            var startRouteSegment = (newStartCellCandidate: simplifiedRouteInGridCells.ElementAt(uTurnSegment.StartIndex - 1), startCell: simplifiedRouteInGridCells.ElementAt(uTurnSegment.StartIndex));
            var startDir = (x: startRouteSegment.startCell.X - startRouteSegment.newStartCellCandidate.X, y: startRouteSegment.startCell.Y - startRouteSegment.newStartCellCandidate.Y);
            var absStartDir = Math.Abs(startDir.x + startDir.y);
            var startUnitDir = (x: startDir.x == 0 ? 0 : startDir.x / Math.Abs(startDir.x), y: startDir.y == 0 ? 0 : startDir.y / Math.Abs(startDir.y));

            var isUTurn = absEndDir >= acceptableLength && absStartDir >= acceptableLength && endUnitDir.x == -startUnitDir.x && endUnitDir.y == -startUnitDir.y;
            // The segment's two cells are returned whatever the outcome; the caller keeps only
            // results with isUTurn set.
            return (isUTurn: isUTurn, cells: new[] {uTurnSegment.StartCell, uTurnSegment.EndCell});
        }
    }
}
