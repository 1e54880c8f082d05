/*
 * Answers neighbor queries for a grid path search: which cells next to a cell are free, in what
 * order to try the next cells from a path's end, and how much free space stays reachable if a
 * candidate cell is taken. GetOrderedNeighbors runs a fixed pipeline on the path's last cell. It
 * takes the free VonNeumann neighbors, optionally forces a straight move until a minimum run
 * length is met, and sorts by cell value plus a forward bonus. It then optionally reorders cells
 * flagged NearPath by their distance along the path. Cell positions and values come from the cell
 * service, and path geometry comes from the grid calculation service. In its single-row branch,
 * GetReachablilityInfo removes each candidate from the caller's free set in turn and puts it back,
 * so that set changes during the call.
 */
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Utils.MathNet;
using MoreLinq.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Services
{
    public class NeighborService : INeighborService
    {
        private readonly ICellService _cellService;
        private readonly IGridCalculationService _gridCalculationService;

        public NeighborService(ICellService cellService,
            IGridCalculationService gridCalculationService)
        {
            _cellService = cellService;
            _gridCalculationService = gridCalculationService;
        }

        /// <summary>
        /// Get node neighbors skipping diagonals
        /// </summary>
        /// <param name="node"></param>
        /// <param name="available"></param>
        /// <param name="data"></param>
        /// <param name="n_neighbors"></param>
        /// <returns>List<Int2> of free neighbors</returns>
        public List<Int2> GetFreeNeighbors(Int2 node, HashSet<Int2> available, HamiltonianBbAlgorithmData data, int n_neighbors = 4)
        {
            // Output keeps the grid's neighbor order, which GetFreeNeighbor's FirstOrDefault
            // depends on; n_neighbors is passed to the grid unchanged.
            return data.Grid.GetNeighbors(node, n_neighbors).Where(available.Contains).ToList();
        }

        /// <summary>
        /// Get the first free neighbor lying on the axis of the given direction
        /// </summary>
        /// <param name="node"></param>
        /// <param name="dir"></param>
        /// <param name="available"></param>
        /// <param name="data"></param>
        /// <returns>free neighbor or null</returns>
        public Int2 GetFreeNeighbor(Int2 node, Int2 dir, HashSet<Int2> available, HamiltonianBbAlgorithmData data)
        {
            // Returns the first free neighbor whose offset has a zero component where dir has one.
            // For dir (1,0), only offsets with Y = 0, namely (1,0) and (-1,0), match, so the
            // result lies on dir's axis. If nothing matches, FirstOrDefault returns null.
            return GetFreeNeighbors(node, available, data, 8)
                                        .FirstOrDefault(n =>
                                        {
                                            var offset = n - node;
                                            if (offset.X == 0 && dir.X == 0)
                                                return true;
                                            if (offset.Y == 0 && dir.Y == 0)
                                                return true;
                                            return false;
                                        });
        }

        /// <summary>
        /// Retrieve the neighboring cells for the last point in the path.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="path"></param>
        /// <param name="available"></param>
        /// <returns>List<Int2> list of neighbor coordinates</returns>
        public List<Int2> GetOrderedNeighbors(HamiltonianBbAlgorithmData data, List<Int2> path, HashSet<Int2> available)
        {
            var neighbors = new List<Int2>();

            // An empty path has no last cell, so an empty list is returned.
            if (path.Count == 0)
                return neighbors;

            neighbors = GetNeighbors(path.Last(), available, data);

            // This step may shrink the candidates to the single straight-ahead cell; the sorts
            // below then act on that one cell.
            if (data.RoutingControlParams.MinCellsBeforeTurning > 0)
                neighbors = FilterNeighborsByMinCellsByTurn(path, neighbors, data);

            // The preference reorder below keeps this value order for the cells it does not move.
            neighbors = OrderNeighborsByCellAndForwardValues(path, neighbors, data);

            if (data.RoutingControlParams.PathFollowCellPreference != PathFollowCellPreference.Equal)
                neighbors = OrderPathNeighborsByPreference(path, neighbors, data);

            return neighbors;
        }

        /// <summary>
        /// Returns 
        /// List<float> reachabilityValues
        /// bool allInPathLoop
        /// </summary>
        /// <param name="neighbors"></param>
        /// <param name="freeCells"></param>
        /// <param name="data"></param>
        public (List<float> ReachabilityValues, bool AllInPathLoop) GetReachablilityInfo(List<Int2> neighbors, HashSet<Int2> freeCells, HamiltonianBbAlgorithmData data)
        {
            var allInPathLoop = false;
            var values = new List<float>();
            // BFS seeds are the valid end neighbors that are still free; they are computed once,
            // before any candidate is removed.
            var init = data.ValidEndNeighbors.Where(n => freeCells.Contains(n)).ToList();

            if (!data.IsPathDoubleRow)
            {
                var reachable = GetReachableCells(init, freeCells, data);
                for (var i = 0; i < neighbors.Count; i++)
                {
                    // allInPathLoop becomes true if any candidate is already reachable from the
                    // seeds with every candidate still free.
                    if (reachable.Contains(neighbors[i]))
                        allInPathLoop = true;

                    // Each candidate is removed, scored, then re-added, so freeCells is restored
                    // by the end. The score is reachable count over remaining free count. Example:
                    // 9 cells left and 6 reachable gives 6/9 ≈ 0.67. float.Epsilon keeps the
                    // division defined when the set is empty.
                    freeCells.Remove(neighbors[i]);
                    var reach = GetReachableCells(init, freeCells, data);
                    values.Add(reach.Count / (freeCells.Count + float.Epsilon));
                    freeCells.Add(neighbors[i]);
                }
            }
            else
            {
                // Double-row paths skip the search: every candidate scores 1.0 and the flag is
                // set.
                allInPathLoop = true;
                for (int i = 0; i < neighbors.Count; i++)
                {
                    values.Add(1.0f);
                }
            }
            return (values, allInPathLoop);
        }

        /// <summary>
        /// Get a cell's adjacent neighbors that are available
        /// </summary>
        /// <param name="coordinate"></param>
        /// <param name="available"></param>
        /// <param name="data">Grid</param>
        /// <returns>List<Int2></returns>
        public List<Int2> GetNeighbors(Int2 coordinate, HashSet<Int2> available, HamiltonianBbAlgorithmData data)
        {
            // Same filtering as GetFreeNeighbors, but membership is found by scanning every
            // available cell with Equals, not by a hash lookup.
            return data.Grid.GetNeighbors(coordinate, HamiltonianBbAlgorithmData.NeighbourhoodType.VonNeumann).Where(np => available.Any(p => np.Equals(p))).ToList();
        }

        /// <summary>
        /// Breadth-first flood over 4-neighbors restricted to availableCells. Seed cells count as
        /// reachable even when they are not in availableCells.
        /// </summary>
        private HashSet<Int2> GetReachableCells(List<Int2> init_cells, HashSet<Int2> availableCells, HamiltonianBbAlgorithmData data)
        {
            var queue = init_cells.ToList();
            var reachable = new HashSet<Int2>(init_cells);
            while (queue.Count > 0)
            {
                var curr = queue[0];
                // RemoveAt(0) makes the List act as a FIFO queue, which keeps the traversal
                // breadth-first.
                queue.RemoveAt(0);
                var neighbors = GetFreeNeighbors(curr, availableCells, data, 4);
                for (var i = 0; i < neighbors.Count; i++)
                {
                    if (!reachable.Contains(neighbors[i]))
                    {
                        reachable.Add(neighbors[i]);
                        queue.Add(neighbors[i]);
                    }
                }
            }
            return reachable;
        }

        private List<Int2> FilterNeighborsByMinCellsByTurn(List<Int2> path, List<Int2> neighbors, HamiltonianBbAlgorithmData data)
        {
            // With fewer than two cells there is no segment direction, so nothing is filtered.
            if (path.Count < 2)
                return neighbors;

            var last = path.Last();
            var dir = _gridCalculationService.GetLastPathSegmentDirection(path);
            var dir_neighbor = new Int2(last.X + dir.X, last.Y + dir.Y);
            // Walking the path from its end, Pairwise yields the relative coordinate of each step,
            // most recent step first.
            var relativeCoords = path.AsEnumerable()
                .Reverse()
                .Pairwise((end, start) => _gridCalculationService.GetRelativeCoordinatesForPoint(start, end))
                .ToList();
            // Counts the trailing steps that equal dir. Example: steps up, right, right with dir
            // right gives 2; with MinCellsBeforeTurning 3, only the straight cell is kept if it is
            // free.
            var actualCount = relativeCoords.TakeWhile(cellDir => dir.X == cellDir.X && dir.Y == cellDir.Y).Count();

            // If the straight-ahead cell is not free, the full list is returned, so a turn is
            // still possible.
            if (neighbors.Contains(dir_neighbor) && relativeCoords.Any()
                && data.RoutingControlParams.MinCellsBeforeTurning > 0
                && actualCount < data.RoutingControlParams.MinCellsBeforeTurning)
            {
                return new List<Int2>() { dir_neighbor };
            }

            return neighbors;
        }

        private List<Int2> OrderNeighborsByCellAndForwardValues(List<Int2> path, List<Int2> neighbors, HamiltonianBbAlgorithmData data)
        {
            var forwardCell = _gridCalculationService.GetForwardPreferredCellForLastPathSegment(path, neighbors);
            // Example: PreferForwardValue 4 adds 2 to the forward cell's value.
            var forwardValueMultiplier = data.RoutingControlParams.PreferForwardValue / 2f;
            var neighborsAndValues = new List<(Int2, double)>(neighbors.Count);
            for (int i=0; i<neighbors.Count; i++)
            {
                var n = neighbors[i];
                // forwardCell may be null; the comparison is by X and Y.
                var isForwardCell = forwardCell != null && forwardCell.X == n.X && forwardCell.Y == n.Y;
                var pos = _cellService.GetCellPosition(n, path, data);
                double val = _cellService.GetCellValueFromPosition(pos, n, data);
                // `&` here is a non-short-circuit logical AND on two bools, so the bonus applies
                // only when the flag is on and the cell is the forward cell.
                val += data.RoutingControlParams.PreferForwardNeighbor & isForwardCell
                    ? forwardValueMultiplier : 0;
                neighborsAndValues.Add((n, val));

            }
            // OrderByDescending is stable, so cells with equal values keep their neighbor order.
            return neighborsAndValues.OrderByDescending(n => n.Item2).Select(n => n.Item1).ToList();
        }

        private double GetRatioDistance(int cellDistance, int pathLength, HamiltonianBbAlgorithmData data)
        {
            if (pathLength == 0 || cellDistance == 0)
                return 1.0;

            switch (data.RoutingControlParams.PathFollowCellPreference)
            {
                case PathFollowCellPreference.Equal:
                    return 1.0;

                case PathFollowCellPreference.PreferFarthest:
                    return cellDistance / (pathLength + float.Epsilon);

                case PathFollowCellPreference.PreferNearest:
                    return 1.0 / (cellDistance + float.Epsilon);

                default:
                    return 1.0;
            }
        }

        private List<Int2> OrderPathNeighborsByPreference(List<Int2> path, List<Int2> neighbors, HamiltonianBbAlgorithmData data)
        {
            // Pairs each candidate with its CellPosition flags, which decide below whether and how
            // it is moved.
            var pathNeighbors = neighbors.Select(n => (n, _cellService.GetCellPosition(n, path, data))).ToList();
            var nearestPathNeighbors = pathNeighbors.Where(_elem => _elem.Item2.HasFlag(CellPosition.NearPath)).ToList();
            if (nearestPathNeighbors.Count > 0)
            {
                // Reordering happens only if some candidate is NearPath and none is
                // InExtendedExternalWallArea; otherwise the input order is returned.
                if (!pathNeighbors.Any(pn => pn.Item2.HasFlag(CellPosition.InExtendedExternalWallArea)))
                {
                    var remainingNeighbors = pathNeighbors.Where(_elem => !_elem.Item2.HasFlag(CellPosition.NearPath)).Select(_elem => _elem.Item1).ToList();
                    // Each near-path cell is keyed by the distance along the path of its adjacent
                    // path cell, found by GetFilterdPathNeighbor; that cell may be null.
                    var filteredNearest = nearestPathNeighbors.Select(_elem => (_gridCalculationService.DistanceAlongPath(path, GetFilterdPathNeighbor(_elem.Item1, path, data)), _elem.Item1, _elem.Item2)).ToList();
                    var orderedNearest = data.RoutingControlParams.PathFollowCellPreference == PathFollowCellPreference.PreferFarthest
                        ? filteredNearest.OrderByDescending(_elem => _elem.Item1).ToList()
                        : filteredNearest.OrderBy(_elem => _elem.Item1).ToList();

                    // PreferFarthest appends the near-path cells after the others, farthest first;
                    // other preferences insert them at the front, nearest first. Example: others
                    // [a,b] and ordered [x,y] give [a,b,x,y] or [x,y,a,b].
                    for (int i=0; i < orderedNearest.Count; i++)
                    {
                        if (data.RoutingControlParams.PathFollowCellPreference == PathFollowCellPreference.PreferFarthest)
                        {
                            remainingNeighbors.Insert(remainingNeighbors.Count, orderedNearest[i].Item2);
                        }
                        else
                        {
                            remainingNeighbors.Insert(i, orderedNearest[i].Item2);
                        }
                    }
                    return remainingNeighbors.ToList();
                }
            }

            return neighbors;
        }

        private Int2 GetFilterdPathNeighbor(Int2 coordinate, List<Int2> path, HamiltonianBbAlgorithmData data)
        {
            // Needs at least two path cells so there is a path cell other than the last.
            if (path.Count < 2) return null;
            // Returns the first VonNeumann neighbor of coordinate that lies on the path, excluding
            // the path's last cell, or null if there is none.
            return data.Grid.GetNeighbors(coordinate, HamiltonianBbAlgorithmData.NeighbourhoodType.VonNeumann).Except(path.TakeLast(1)).ToList().Where(_cell => path.Contains(_cell)).FirstOrDefault();
        }

        private Int2 GetPathNeighbor(Int2 coordinate, List<Int2> path, HamiltonianBbAlgorithmData data)
        {
            Int2 pathNeighbor = null;
            if (path.Count >= 4)
            {
                var cellNeighbors = data.Grid.GetNeighbors(coordinate, HamiltonianBbAlgorithmData.NeighbourhoodType.VonNeumann);
                try
                {
                            pathNeighbor = path.First(p =>
                            {
                                if (cellNeighbors.Any())
                                {
                                    if (cellNeighbors.Contains(p) || _cellService.PointIsNearPoint(p, coordinate))
                                    {
                                        return p != path.Last();
                                    }
                                }
                                return false;
                            });
                        
                }
                catch { pathNeighbor = null; }
            }

            return pathNeighbor;
        }

        private List<int> GetPathNeighborDistance(List<Int2> neighbors, List<Int2> path, HamiltonianBbAlgorithmData data)
        {
            return neighbors.Select(n => _gridCalculationService.DistanceAlongPath(path, GetPathNeighbor(n, path, data))).ToList();
        }

    }
}
