/*
 * Finds the parts of a grid heating route that should be stretched, and the direction of each
 * stretch. The injected segmentifier splits the route into segments. One-cell segments that touch
 * the return route become U-turn entries, which point along the next route step. Longer segments
 * that share more than one cell with the return route become along-wall entries, which point away
 * from an outside edge or an obstacle. The class holds only the segmentifier, so calls share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;
using MoreLinq;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;

namespace UnderfloorHeating.BL.Services
{
    public class StretchInwardDemandService : IStretchDemandService
    {
        private readonly IGridRouteSegmentifier _gridRouteSegmentifier;

        public StretchInwardDemandService(IGridRouteSegmentifier gridRouteSegmentifier)
        {
            _gridRouteSegmentifier = gridRouteSegmentifier;
        }

        /// <summary>
        /// returnRoute is only tested for membership, so its order does not matter. route must be
        /// the ordered node list that the segments' node indices refer to.
        /// </summary>
        public List<SegmentDemandingStretch> GetSegmentsDemandingStretch(List<Int2> route,
            List<Int2> returnRoute,
            TravelingSalesManGrid2D grid, Polygon2D roomShape)
        {

            var routeSegments = _gridRouteSegmentifier.Segmentify(route);
            // A segment counts as a U-turn only if it is one cell long, has an end on the return
            // route and ends before the last route node. That last condition keeps EndSegmentNode
            // + 1 below a valid index.
            var uTurnSegments = routeSegments.Where(seg => seg.Length == 1 &&
                                                           (returnRoute.Contains(seg.Start) ||
                                                            returnRoute.Contains(seg.End)) &&
                                                           seg.StartSegmentNode >= 0 &&
                                                           seg.EndSegmentNode < route.Count - 1)
                .ToList()
                .Select(uTurnSegment =>
                {
                    var uTurnNodes = (route.ElementAt(uTurnSegment.EndSegmentNode),
                        route.ElementAt(uTurnSegment.EndSegmentNode + 1));

                    var (dx, dy) = (uTurnNodes.Item2.X - uTurnNodes.Item1.X,
                        uTurnNodes.Item2.Y - uTurnNodes.Item1.Y);

                    // Each step component is reduced to its sign. For example, a step from (3,5)
                    // to (3,2) gives dx 0 and dy -3, so the direction is (0, -1).
                    var direction = (dx != 0 ? dx / Math.Abs(dx) : 0,
                        dy != 0 ? dy / Math.Abs(dy) : 0);

                    return new SegmentDemandingStretch
                    {
                        StartCell = uTurnSegment.Start,
                        EndCell = uTurnSegment.End,
                        FullCellStretch = true,
                        Type = StretchSegmentType.UTurn,
                        StretchDirection = direction
                    };
                })
                .ToList();

            // Every return-route cell inside the segment is counted, not just its ends, so a long
            // segment needs at least two shared cells to qualify.
            var longSegments = routeSegments
                .Where(seg => seg.Length > 1 &&
                              returnRoute.Count(returnRouteCell => seg.RouteCells.Contains(returnRouteCell)) > 1)
                .ToList();
            // Holds the cells of all segments, so the code below can test whether a stretched cell
            // would land on the route.
            var allRouteCells = routeSegments.SelectMany(seg => seg.RouteCells).Distinct().ToList();
            var parallelSegments = longSegments.Select(longSegment =>
                {
                    var stretchDirection = (0, 0);
                    // calculate the direction that we need to stretch the longSegment
                    if (longSegment.RouteCells.Skip(1)
                        .SkipLast(1)
                        .Any(c => (grid.CellsNearWalls.Contains(c) || grid.CellsNearExternalWalls.Contains(c)) &&
                                  CellHasOutsideNeighbor(c, grid)))
                    {
                        var wallCell = longSegment.RouteCells.Skip(1)
                            .SkipLast(1)
                            .First(c => (grid.CellsNearWalls.Contains(c) || grid.CellsNearExternalWalls.Contains(c)) &&
                                        CellHasOutsideNeighbor(c, grid));

                        // The offsets are tried in the fixed order left, right, up, down, and the
                        // first one that leaves the region is taken. The Any test above guarantees
                        // that such an offset exists, so First cannot fail here.
                        var openingDirection = new[]
                            {
                                (-1, 0),
                                (1, 0),
                                (0, 1),
                                (0, -1)
                            }.Select(dir => (new Int2(wallCell.X + dir.Item1, wallCell.Y + dir.Item2), dir))
                            .First(c => !grid.IsInsideRegion(c.Item1));
                        // Negating the offset makes the stretch point inward. For example, an
                        // outside neighbour at (-1,0) gives a stretch of (1,0).
                        stretchDirection = (openingDirection.dir.Item1 * -1, openingDirection.dir.Item2 * -1);
                    }
                    else if (longSegment.RouteCells.Skip(1)
                        .SkipLast(1)
                        .Any(c => grid.CellsNearObstacles.Contains(c) &&
                                  CellHasObstacleNeighbor(c, grid)))
                    {
                        var nearObstacleCell = longSegment.RouteCells.Skip(1)
                            .SkipLast(1)
                            .First(c => grid.CellsNearObstacles.Contains(c) &&
                                        CellHasObstacleNeighbor(c, grid));
                        // The Any test above guarantees that some neighbour is an obstacle cell,
                        // so First finds one.
                        var obstacleDirection = new[]
                            {
                                (-1, 0),
                                (1, 0),
                                (0, 1),
                                (0, -1)
                            }.Select(dir => (new Int2(nearObstacleCell.X + dir.Item1, nearObstacleCell.Y + dir.Item2),
                                dir))
                            .First(c => grid.CellsWithObstacles.Contains(c.Item1));
                        // The same negation makes the stretch point away from the obstacle. If
                        // neither check matched, the direction stays (0,0).
                        stretchDirection = (obstacleDirection.dir.Item1 * -1, obstacleDirection.dir.Item2 * -1);
                    }

                    // A full-cell stretch needs every shifted cell to be free of route cells. With
                    // direction (0,0), each cell maps to itself, which is already in
                    // allRouteCells, so the result is false.
                    var fullCellStretch = longSegment.RouteCells.All(longSegmentCell =>
                    {
                        var stretchedCell = (longSegmentCell.X + stretchDirection.Item1,
                            longSegmentCell.Y + stretchDirection.Item2);
                        return !allRouteCells.Contains(stretchedCell);
                    });

                    return new SegmentDemandingStretch
                    {
                        StartCell = longSegment.Start,
                        EndCell = longSegment.End,
                        FullCellStretch = fullCellStretch,
                        Type = StretchSegmentType.AlongWall,
                        StretchDirection = stretchDirection
                    };
                }
            ).ToList();

            // U-turn entries come before along-wall entries in the returned list.
            return uTurnSegments.Concat(parallelSegments).ToList();
        }

        /// <summary>
        /// Returns true when any of the four edge-sharing neighbours lies outside the grid region.
        /// </summary>
        private bool CellHasOutsideNeighbor(Int2 wallCell, TravelingSalesManGrid2D grid)
        {
            var wallCellNeighbours = new[]
                {
                    (-1, 0),
                    (1, 0),
                    (0, 1),
                    (0, -1)
                }.Select(dir => (new Int2(wallCell.X + dir.Item1, wallCell.Y + dir.Item2), dir))
                .Any(c => !grid.IsInsideRegion(c.Item1));
            return wallCellNeighbours;
        }

        /// <summary>
        /// Returns true when any of the four edge-sharing neighbours is in the grid's obstacle cell
        /// set.
        /// </summary>
        private bool CellHasObstacleNeighbor(Int2 nearObstacleCell, TravelingSalesManGrid2D grid)
        {
            var obstacleCellNeighbours = new[]
                {
                    (-1, 0),
                    (1, 0),
                    (0, 1),
                    (0, -1)
                }.Select(dir => (new Int2(nearObstacleCell.X + dir.Item1, nearObstacleCell.Y + dir.Item2), dir))
                .Any(c => grid.CellsWithObstacles.Contains(c.Item1));
            return obstacleCellNeighbours;
        }
    }
}
