/*
 * Plans one route over a grid of cells in two phases that share and rewrite the grid held in the
 * input data. A first tree search walks from the entering cell through the external-wall corners
 * to the start cell. It then removes that path from the free cells and widens the near-wall set
 * around it. A time-bounded best-first search extends that path one four-direction step at a time,
 * ranking candidates by configurable cell weights, straight-run rules and how much free area stays
 * reachable from the entering cell. It keeps up to ten finished routes whose last cell sits beside
 * the entering cell, and helpers turn diagonal steps into two orthogonal steps and reject turns
 * sharper than 100 degrees.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Models.Grid;
using Priority_Queue;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Helpers;
using UnderfloorHeating.Common.Models.Tree;
using static MoreLinq.Extensions.PairwiseExtension;
using static MoreLinq.Extensions.TakeLastExtension;
using static MoreLinq.Extensions.TakeUntilExtension;

namespace UnderfloorHeating.Common.Models.Routing
{
    /// <summary>
    /// Call RouteEnvironment once after construction; it overwrites FreeAreaCells and NearWallCells
    /// of the input grid, so the grid differs afterwards.
    /// </summary>
    public class RoutingAlgorithm
    {
        /// <summary>
        /// Finished routes from the second phase, oldest first and capped at ten; holds only the
        /// first-phase path when no finished route was found.
        /// </summary>
        public List<TreeNode> BestSolutions { get; private set; }

        /// <summary>
        /// Built by the first phase; the second phase seeds its queue with this tree's best node,
        /// so the first phase must run before it.
        /// </summary>
        private ExploringTree exploring_tree_path;

        private readonly RoutingInputData routingInputData;

        public RoutingAlgorithm(RoutingInputData _inputData)
        {
            routingInputData = _inputData;
            // Initial capacity matches the cap of ten applied when results are recorded.
            BestSolutions = new List<TreeNode>(10);
        }
        public void RouteEnvironment()
        {
            // Order matters: the first phase builds exploring_tree_path and edits the free and
            // near-wall cell sets that the second phase reads.
            FillRouteNearExternalWall();
            ExploringUsingPriorityQueue();
         }

        /// <summary>
        /// ExploringTree picks the next node to expand and decides when the search is complete,
        /// while this method supplies each node's candidate moves.
        /// </summary>
        private void FillRouteNearExternalWall()
        {
            var _intermediate_targets = this.GetIntermediateTargetPoints();
            exploring_tree_path = new ExploringTree(routingInputData.AreaGrid2D, _intermediate_targets);
            // The root node holds only the entering cell.
            exploring_tree_path.AddNode(null, new List<GridCell>() { routingInputData.AreaGrid2D.EnteringPointCell });
            int explo_iter = 0;
            while (!exploring_tree_path.IsSearchCompleted)
            {
                explo_iter++;
                // A null node means the tree has nothing left to expand.
                TreeNode _p_node = exploring_tree_path.GetNextNodeForExploration();
                if (_p_node is null)
                {
                    break;
                }

                // Candidates are the tree's current search points minus cells already on this
                // node's path, so a path never revisits a cell.
                List<GridCell> _current_search_points = exploring_tree_path.CurrentSearchPoints.ToList().Except(_p_node.CPath).ToList();

                // Only eight-direction neighbours that are still search points are tried;
                // GetMovesToCell may expand one neighbour into several cells or reject it with an
                // empty list.
                _p_node.CNode.GetEightDirectionNeighborCells().ToList().Where(_cell => _current_search_points.Contains(_cell)).ToList().ForEach(_neighbor =>
                {
                    List<GridCell> _moves = this.GetMovesToCell(_p_node, _current_search_points, _neighbor);
                    if (_moves.Count > 0)
                    {
                        exploring_tree_path.AddNode(_p_node, _moves);
                    }
                }); // _p_node.CNode.GetEightDirectionNeighborCells().ToList().ForEach(_neighbor =>

                // The cap of eight iterations per free cell bounds the search, e.g. 120 free cells
                // allow at most 960 expansions; an empty frontier also stops it.
                if (exploring_tree_path.IsSearchCompleted || explo_iter >= 8 * routingInputData.AreaGrid2D.FreeAreaCells.Count || exploring_tree_path.GetCurrentExploringNodeNumber() == 0)
                {
                    break;
                }

            } // while(!exploring_tree_path.IsSearchCompleted)

            // Without a best node there is no path for the second phase to continue from, so the
            // caller gets an exception.
            if (exploring_tree_path.BestTreeNode is null)
            {
                throw new ArgumentException("No initial path is generated...");
            }

            var _best_path = exploring_tree_path.BestTreeNode.CPath;

            var _best_neighbors = exploring_tree_path.BestTreeNode.CNeighborPath;

            // cut_index marks the first path cell next to the external wall; circumference_cells
            // collects the four-direction neighbours of every path cell up to and including it.
            int cut_index = -1;
            var circumference_cells = new List<GridCell>();
            if (routingInputData.AreaGrid2D.NearExternalWallCells.Count > 0)
            {
                // Example: if path cells 0 to 4 are not near the external wall and cell 5 is, the
                // loop stops with cut_index 5 after adding the neighbours of cells 0 to 5.
                for (int b_p = 0; b_p < _best_path.Count && cut_index == -1; b_p++)
                {
                    var path_neighbors = _best_path[b_p].GetFourDirectionNeighborCells().ToList();
                    circumference_cells = circumference_cells.Union(path_neighbors).ToList();

                    if (routingInputData.AreaGrid2D.NearExternalWallCells.Contains(_best_path[b_p]))
                    {
                        cut_index = b_p;
                    }
                }
            }
            else
            {
                // With no external wall the whole path counts, and the tree's neighbour set of the
                // best node is used instead.
                cut_index = _best_path.Count - 1;
                circumference_cells = _best_neighbors;
            }

            // Path cells leave the free set so the second phase cannot step on them again.
            routingInputData.AreaGrid2D.FreeAreaCells = routingInputData.AreaGrid2D.FreeAreaCells.Except(_best_path).ToList();
            // The near-wall set grows by the circumference minus the path cells before cut_index;
            // the cut cell and later path cells stay if present, and a cut_index still at -1
            // removes nothing.
            routingInputData.AreaGrid2D.NearWallCells = routingInputData.AreaGrid2D.NearWallCells.Union(circumference_cells).Except(_best_path.Take(cut_index)).ToList();
        }




        /// <summary>
        /// explore using priority queue!
        /// </summary>

        private void ExploringUsingPriorityQueue()
        {
            // Best-first search in which FastPriorityQueue dequeues the lowest priority first, so
            // lower numbers are explored sooner. Capacity is four slots per free cell plus four,
            // e.g. 99 free cells give 400.
            int maxQueueSize = 4 * (routingInputData.AreaGrid2D.FreeAreaCells.Count + 1); // assuming that path is passing all cells.
            FastPriorityQueue<TreeNode> priorityQueue = new FastPriorityQueue<TreeNode>(maxQueueSize);

            // Seeded with the first-phase best node at the most urgent priority.
            priorityQueue.Enqueue(exploring_tree_path.BestTreeNode, 0);
            bool searchFoundTarget = false;
            bool continueSearch = false;
            var start_time = Environment.TickCount;
            double minPathLengthToTarget = double.MaxValue;
            // Per grid point: the cost stored with the best coverage, that coverage, and a visit
            // counter used to prune branch points that keep being revisited.
            var visitedNode = new Dictionary<Point2D, (double, double, int)>();
            // Lower bound on path length for backtracking; starts at the first-phase path length
            // and only shrinks.
            var minPathSize = exploring_tree_path.BestTreeNode.CPath.Count;

            // The loop runs 50 ms past MaxSearchTimeMS while expansion stops at the plain limit
            // (see canExpand), so the extra time only drains queued nodes and records solutions.
            while (priorityQueue.Count > 0 && ((Environment.TickCount - start_time) < routingInputData.UserParameters.MaxSearchTimeMS + 50 || continueSearch))
            {
                var explored_node = priorityQueue.Dequeue();
                // Candidates arrive ordered best first, and the coverage shares below line up with
                // them by index.
                var neighborCells = ApplyControlParamsOnNeighbors(explored_node);
                var (neighborsCover, canReachStart) = this.GetReachablilityInfo(explored_node, neighborCells);
                var coverPercentage = explored_node.CoveredAreaPercentage;
                // With a target pattern set, every dead end counts as a target; otherwise a route
                // counts only when its last cell touches the entering cell in four directions, so
                // it ends next to where it began.
                bool isTarget = routingInputData.UserParameters.TargetRoutingPattern != default(RoutingPattern) ||
                            routingInputData.AreaGrid2D.EnteringPointCell.GetFourDirectionNeighborCells().Contains(explored_node.CPath.Last());

                // A node is a dead end when it has no candidate, when no candidate is a near-wall
                // cell reachable from the entering cell, or when the time limit has passed.
                var canExpand = neighborCells.Count != 0 && canReachStart && ((Environment.TickCount - start_time) < routingInputData.UserParameters.MaxSearchTimeMS || continueSearch);

                // If the stored coverage is at least the current one, the visit counter grows; a
                // better coverage replaces the record and lowers the counter by one, not below
                // zero. Example: stored 0.6 with count 2 and a new coverage of 0.7 give (new cost,
                // 0.7, 1).
                if (visitedNode.ContainsKey(explored_node.CNode.Point.Value))
                {
                    var (minCost, lastCoverPercentage, visitedCount) = visitedNode[explored_node.CNode.Point.Value];
                    if (lastCoverPercentage >= coverPercentage || (Math.Abs(lastCoverPercentage - coverPercentage) == 0 && explored_node.NodeCost > minCost))
                    {
                        visitedNode[explored_node.CNode.Point.Value] = (minCost, lastCoverPercentage, visitedCount + 1);
                    }
                    else
                    {
                        visitedNode[explored_node.CNode.Point.Value] = (explored_node.NodeCost, coverPercentage, Math.Max(0, visitedCount - 1));
                    }
                }//if (visitedNode.ContainsKey(explored_node.grid.Point.Value))
                else
                {
                    visitedNode.Add(explored_node.CNode.Point.Value, (explored_node.NodeCost, coverPercentage, 0));
                } // else
                
                if (!canExpand)
                {
                    // Dead-end targets are recorded; only the ten most recent are kept, dropping
                    // the oldest at index 0.
                    if (isTarget && explored_node.NodeCost < minPathLengthToTarget)
                    {
                        if (isTarget && !searchFoundTarget)
                        {
                            BestSolutions.Clear();
                        }
                        searchFoundTarget = isTarget;
                        BestSolutions.Add(explored_node);
                        if (BestSolutions.Count > 10)
                        {
                            BestSolutions.RemoveAt(0);
                        }
                    }//if (isTarget && explored_node.path_cost < min_path_length) {

                    // When the queue is exhausted, the search backtracks: it shortens the
                    // protected prefix by one cell, returns the cells beyond it to the free set
                    // and retries from the parent. Example: minPathSize 20 becomes 19, and a
                    // 30-cell path returns its last 11 cells.
                    if (priorityQueue.Count == 0)
                    {
                        if (minPathSize > 1)
                        {
                            minPathSize--;
                            routingInputData.AreaGrid2D.FreeAreaCells = routingInputData.AreaGrid2D.FreeAreaCells.Union
                            (
                                explored_node.CPath.TakeLast(explored_node.CPath.Count - minPathSize)
                            ).ToList();

                            if (explored_node.Parent != null)
                            {
                                priorityQueue.Enqueue(explored_node.Parent, 0);
                            }
                        }
                    }
                    else if (!canReachStart && explored_node.CPath.Count > 2)
                    {
                        // Sideways retry: branches from the parent into free four-direction cells
                        // this path has not used. These are queued at twice the capacity, so they
                        // wait behind nodes with base priorities.
                        var p_node = explored_node.Parent;
                        if (p_node != null)
                        {
                            var p_node_neighbors = p_node.CNode.GetFourDirectionNeighborCells().ToList().Where(_c => routingInputData.AreaGrid2D.FreeAreaCells.Contains(_c) && !explored_node.CPath.Contains(_c));
                            foreach (var _neighbor in p_node_neighbors)
                            {
                                // FastPriorityQueue must not be filled past MaxSize.
                                if (priorityQueue.Count < priorityQueue.MaxSize)
                                {
                                    var n_node = GetNewNodeToExplore(p_node, _neighbor);
                                    if (n_node != null)
                                    {
                                        priorityQueue.Enqueue(n_node, 2 * priorityQueue.MaxSize);
                                    }

                                }
                            }
                        } // if(p_node != null)
                    }
                } // if(!canExpand)
                else
                {
                    // forwardCoversEnough holds when the top-ranked candidate lies straight ahead
                    // and keeps more than MinCoveragePercentage of free cells reachable.
                    // unavoidable holds when nothing straight ahead is a candidate yet several
                    // candidates remain, which is a forced turn with a choice.
                    bool forwardCoversEnough = false;
                    bool unavoidable = false;
                    if (explored_node.CPath.Count > 1)
                    {
                        var dirToNext = GetMoveDirection(explored_node.Parent.CNode, explored_node.CNode);
                        // The last step's direction is snapped to the closest key neighbour;
                        // NeighborCells at that index is the group of cells straight ahead and may
                        // be null.
                        var idxToNext = explored_node.CNode.GetClosestKeyNeighborTo(CommonFunctions.GetAngleOfUnitVector(dirToNext));
                        var goForward = explored_node.CNode.NeighborCells[idxToNext];
                        if (routingInputData.RoutingParameters.MinCoveragePercentage >= 0 && goForward != null && goForward.Contains(neighborCells[0]) && neighborsCover[0] > routingInputData.RoutingParameters.MinCoveragePercentage)
                        {
                            forwardCoversEnough = true;
                        }

                        if (goForward is null || goForward.Any(_c => neighborCells.Contains(_c)) == false)
                        {
                            if (neighborCells.Count > 1)
                            {
                                unavoidable = true;
                            }
                        }
                    }

                    // A single candidate is followed at once with priority 0, so corridors are
                    // walked without competing with other branches.
                    if (neighborCells.Count == 1)
                    {
                        TreeNode n_node = GetNewNodeToExplore(explored_node, neighborCells[0]);
                        if (n_node != null)
                        {
                            priorityQueue.Enqueue(n_node, 0);
                        }
                    }
                    else
                    {
                        // At a branch point visited more than MaxNumCellVisit times without better
                        // coverage, the node is dropped unless a forced turn or a good forward
                        // move applies; a negative setting disables this.
                        if (routingInputData.RoutingParameters.MaxNumCellVisit >= 0 && unavoidable == false && forwardCoversEnough == false)
                        {
                            if (visitedNode[explored_node.CNode.Point.Value].Item3 > routingInputData.RoutingParameters.MaxNumCellVisit)
                            {
                                continue;
                            }
                        }
                        for (int n = 0; n < neighborCells.Count; n++)
                        {
                            var n_node = GetNewNodeToExplore(explored_node, neighborCells[n]);

                            if (n_node != null)
                            {

                                // The base priority favours longer paths (4 per cell) and
                                // earlier-ranked candidates. Example: MaxSize 400, a 10-cell path
                                // and 3 candidates give 358, 359 and 360 for n = 0, 1, 2, and
                                // values below zero clamp to 0. Candidates with zero coverage
                                // share are not queued.
                                float neighborPriority = priorityQueue.MaxSize - (4 * explored_node.CPath.Count) - (neighborCells.Count - n - 1);
                                if (neighborPriority < 0) neighborPriority = 0;

                                //here we decide based on rules to enter new node in queue.
                                if (neighborsCover[n] > 0)
                                {
                                    // When going forward is good enough, the other candidates are
                                    // pushed back by MaxSize divided by their coverage, so lower
                                    // coverage waits longer; e.g. 400 / 0.5 adds 800.
                                    if (forwardCoversEnough && unavoidable == false && n > 0)
                                    {
                                        neighborPriority += (priorityQueue.MaxSize / neighborsCover[n]);
                                    }
                                    if (unavoidable)
                                    {
                                        // A forced turn overrides the computed value with priority
                                        // n, putting the choices among the most urgent entries in
                                        // rank order.
                                        neighborPriority = n;
                                    }
                                    if (priorityQueue.Count < priorityQueue.MaxSize)
                                    {
                                        priorityQueue.Enqueue(n_node, neighborPriority);
                                    }
                                }

                                // When the queue is full, the element returned last by its
                                // enumeration is removed so a slot stays free.
                                if (priorityQueue.Count >= priorityQueue.MaxSize)
                                {
                                    priorityQueue.Remove(priorityQueue.Last());
                                }

                            }//if (n_node != null) {
                        } // for(int _n = 0; _n < neighborCells.Count; _n++) {
                    } // else
                } // else // // compute the neighbor of current exploring node
            } // while (priorityQueue.Count > 0 && ((Environment.TickCount - start_time) <

            // Without any finished route, the first-phase path becomes the only result.
            if (!BestSolutions.Any())
            {
                BestSolutions.Add(exploring_tree_path.BestTreeNode);

            }

        }//private void ExploringUsingPriorityQueue()


        /// <summary>
        /// Candidates pass through four steps: unvisited four-direction neighbours, the
        /// straight-run filter, ordering by weighted value, then a reordering that moves only cells
        /// touching the path. LINQ ordering is stable, so ties keep their earlier order.
        /// </summary>
        private List<GridCell> ApplyControlParamsOnNeighbors(TreeNode exploringNode)
        {
            List<GridCell> current_path = exploringNode.CPath;
            var allNeighbors = exploringNode.CNode.GetFourDirectionNeighborCells().ToList();
            
            var neighborCells = allNeighbors.Except(current_path).ToList();

            neighborCells = FilterNeighbors(exploringNode, neighborCells);
           
            neighborCells = OrderNeighborsByValue(current_path, neighborCells);

            neighborCells = OrderNeighborsByDistance(current_path, neighborCells);

            return neighborCells;
        }

        /// <summary>
        /// For each candidate in order, returns the share of free cells still reachable from the
        /// entering cell if that candidate is taken. Also returns whether any candidate is a
        /// near-wall cell reachable from the entering cell. With a target pattern no check is made:
        /// every share is 1 and reachability is true.
        /// </summary>
        public (List<float>, bool) GetReachablilityInfo(TreeNode exploringNode, List<GridCell> neighbors)
        {
            bool reachStart = false;
            List<float> neighborsReach = new List<float>();
            // Free cells exclude the current path; each candidate is removed and then restored, so
            // every share is measured on its own.
            var freeCopy = new HashSet<GridCell>(routingInputData.AreaGrid2D.FreeAreaCells.ToList().Except(exploringNode.CPath));
            if (routingInputData.UserParameters.TargetRoutingPattern == default(RoutingPattern))
            {
                var reachables = GetReachableCells(routingInputData.AreaGrid2D.EnteringPointCell, freeCopy);
                reachables = reachables.Where(c => IsNearWall(c)).ToHashSet();
                for (int n = 0; n < neighbors.Count; n++)
                {
                    if (reachables.Contains(neighbors[n]))
                    {
                        reachStart = true;
                    }
                    freeCopy.Remove(neighbors[n]);
                    var reachableInfo = GetReachableCells(routingInputData.AreaGrid2D.EnteringPointCell, freeCopy);
                    // The denominator excludes the candidate, and epsilon avoids division by zero.
                    // Example: 50 free cells including the candidate, with 40 reachable without
                    // it, give 40 / 49 ≈ 0.82.
                    neighborsReach.Add(reachableInfo.Count / (freeCopy.Count + float.Epsilon));
                    freeCopy.Add(neighbors[n]);
                }
            }
            else
            {
                reachStart = true;
                for (int n = 0; n < neighbors.Count; n++)
                {
                    neighborsReach.Add(1);
                }
            }
            return (neighborsReach, reachStart);
        }

        /// <summary>
        /// Builds the ordered targets for the first phase: the external-wall corners walked from
        /// one end of the corner list, then the start cell. The bool of each pair is always false
        /// here.
        /// </summary>
        private List<(GridCell, bool)> GetIntermediateTargetPoints()
        {
            var _intermediates = new List<(GridCell, bool)>();

            try
            {
                if (routingInputData.AreaGrid2D.NearExternalWallCells.Count() > 0)
                {
                    if (routingInputData.AreaGrid2D.ExternalWallCornerCells.Count < 2)
                    {
                        throw new ArgumentException("GetExternalWallCorners: There should be at least two corners on external wall! ...");
                    }



                    //distance is computed between entering point and the corners; the walk along the corners starts from the end of the list that holds the closest one.
                    int _idx1 = routingInputData.AreaGrid2D.ExternalWallCornerCells.First().Equals(routingInputData.AreaGrid2D.ExternalWallCornerCells.OrderBy(_elem => _elem.Point.Value.DistanceTo(routingInputData.AreaGrid2D.EnteringPointCell.Point.Value)).First()) ? 0 : routingInputData.AreaGrid2D.ExternalWallCornerCells.Count - 1;
                    // The walk starts at index 0 when the first corner is the closest one to the
                    // entering cell, and otherwise at the last index, then steps toward the other
                    // end. Example: with 4 corners and the first not closest, it visits 3, 2, 1,
                    // 0.
                    int _idx2 = _idx1 == 0 ? routingInputData.AreaGrid2D.ExternalWallCornerCells.Count - 1 : 0;

                    for (int i = 0; i < routingInputData.AreaGrid2D.ExternalWallCornerCells.Count; i++)
                    {
                        GridCell _n = routingInputData.AreaGrid2D.EnteringPointCell;
                        if (_intermediates.Count > 0)
                        {
                            _n = _intermediates[_intermediates.Count - 1].Item1;
                        }

                        // Skips a corner equal to the previous target, or to the entering cell for
                        // the first one, so consecutive targets differ.
                        if (!routingInputData.AreaGrid2D.ExternalWallCornerCells[_idx1].Equals(_n))
                        {
                            _intermediates.Add((routingInputData.AreaGrid2D.ExternalWallCornerCells[_idx1], false));
                        }
                        _idx1 = _idx1 + Math.Sign(_idx2 - _idx1);
                    }

                    // The start cell closes the list unless it is already the last corner.
                    if (!_intermediates[_intermediates.Count - 1].Item1.Equals(routingInputData.AreaGrid2D.StartPointCell))
                    {
                        _intermediates.Add((routingInputData.AreaGrid2D.StartPointCell, false));
                    }
                }//if (routingInputData.AreaGrid2D.NearExternalWallCells.Count() > 0)
                else if (!routingInputData.AreaGrid2D.EnteringPointCell.Equals(routingInputData.AreaGrid2D.StartPointCell))
                {
                    // Without external walls the only target is the start cell, and there is none
                    // when it equals the entering cell.
                    _intermediates.Add((routingInputData.AreaGrid2D.StartPointCell, false));
                }
            } // try{
            catch (Exception ex)
            {
                // The message is printed and the same exception is rethrown.
                Console.WriteLine(ex.Message);
                throw;
            }

            return _intermediates;
        }

        /// <summary>
        /// Turns a step from the node's cell to neighbor_node into cells to append. Returns empty
        /// when the straight line crosses the node's own path. Returns the crossed cells plus the
        /// target when the line passes other cells. Otherwise a diagonal step may be routed through
        /// an intermediate orthogonal cell, and any cell turning more than 100 degrees from the
        /// previous direction is dropped.
        /// </summary>
        private List<GridCell> GetMovesToCell(TreeNode _node, List<GridCell> _current_free_search_points, GridCell neighbor_node)
        {
            //list of cells which should pass for reaching to neighbor
            var crossing_movements = this.GetCrossingCells(_node.CNode, neighbor_node);

            //check if newly added node is on a cell which the path has passed from
            if (crossing_movements.Any(_c => _node.CPath.Contains(_c)))
            {
                return new List<GridCell>();
            }

            //add neighbor cell to list of crossing cells
            crossing_movements.Add(neighbor_node);

            // More than one cell means the line crossed other cells; these are returned as they
            // are, without the turn checks below.
            if (crossing_movements.Count > 1)
            {
                return crossing_movements;
            }

            List<GridCell> all_moves_to_neighbor = new List<GridCell>();
            // Working copy of the path; appending to it lets each turn check below measure against
            // the step just taken.
            List<GridCell> cPath = _node.CPath.ToList();
            crossing_movements.ForEach(_m =>
            {
                var _prev_dir = GetMoveDirection(cPath.Last(), _m);
                var _added_move = new List<GridCell> { _m }; //the cells that should be added to _exploring_queue. It can be the same as _m or a jump (checkerboard move)

                // Both components non-zero means a diagonal move; the code looks for a cell c
                // adjacent to both the last path cell and the target, so the step becomes last,
                // then c, then target.
                if (_prev_dir.X != 0 && _prev_dir.Y != 0) //this is a zigzag path
                {
                    List<GridCell> free_neighbors = cPath.Last().GetFourDirectionNeighborCells().ToList();
                    List<GridCell> _from_freeSearchPoints_ = null;
                    if (_current_free_search_points != null)
                    {
                        _from_freeSearchPoints_ = free_neighbors
                                                    .Where(_c => _current_free_search_points.Contains(_c)
                                                         && !cPath.Contains(_c)
                                                         && !crossing_movements.Contains(_c)).ToList();
                    }

                    // Falls back to all free area cells when no search points were given
                    // (GetNewNodeToExplore passes null) or none qualify.
                    if (_from_freeSearchPoints_ is null || _from_freeSearchPoints_.Count == 0)
                    {
                        _from_freeSearchPoints_ = free_neighbors
                                                       .Where(_c => routingInputData.AreaGrid2D.FreeAreaCells.Contains(_c)
                                                           && !cPath.Contains(_c)
                                                           && !crossing_movements.Contains(_c)).ToList();
                    }



                    Vector2D prev_dir = new Vector2D(0, 0);
                    if (cPath.Count > 2)
                    {
                        prev_dir = GetMoveDirection(cPath[cPath.Count - 2], cPath.Last());
                    } // if(cPath.Count > 2){

                    foreach (GridCell _c in _from_freeSearchPoints_)
                    {
                        // The first qualifying c is used: the turn into c and the turn from c to
                        // the target must each be at most 100 degrees, and paths of two cells or
                        // fewer skip the first check.
                        if (cPath.Count <= 2 || CommonFunctions.GetAbsAngleBetweenTwoVectors(GetMoveDirection(cPath.Last(), _c), prev_dir) <= 100)
                        {
                            if (_c.GetFourDirectionNeighborCells().Contains(_m) &&
                                CommonFunctions.GetAbsAngleBetweenTwoVectors(GetMoveDirection(_c, _m), GetMoveDirection(cPath.Last(), _c)) <= 100)
                            {
                                _added_move[0] = _c;
                                _added_move.Add(_m);
                                break;
                            }
                        }
                    } // foreach(GridCell _c in _from_freeSearchPoints_){
                } // if (_prev_dir.X != 0 && _prev_dir.Y != 0) //this is a zigzag path

                // Each cell is appended only if its turn against the latest segment is at most 100
                // degrees; a rejected cell is skipped and the next is checked against the
                // unchanged segment, so the result can be empty.
                for (int a_m_indx = 0; a_m_indx < _added_move.Count; a_m_indx++)
                {
                    if (cPath.Count > 2)
                    {
                        var _prev_dir_ = GetMoveDirection(cPath[cPath.Count - 2], cPath.Last());
                        if (CommonFunctions.GetAbsAngleBetweenTwoVectors(GetMoveDirection(cPath.Last(), _added_move[a_m_indx]), _prev_dir_) > 100)
                        {
                            continue;
                        }
                    }
                    cPath.Add(_added_move[a_m_indx]);
                    all_moves_to_neighbor.Add(_added_move[a_m_indx]);
                }
            });// crossing_movements.ForEach(_m =>

            return all_moves_to_neighbor;
        }
        /// <summary>
        /// Returns the cells in the source cell's radius neighbourhood whose box is crossed by the
        /// straight segment between the two cell centres, nearest first.
        /// </summary>
        private List<GridCell> GetCrossingCells(GridCell _from, GridCell _to)
        {
            var near_cells = _from.RadiusNeighborCells.ToList();
            var line_to_neighbor = new Line2D(_from.Point.Value, _to.Point.Value);

            return near_cells
                    .ToList()
                    .Where(_c =>
                    {
                        if (CommonFunctions.IsLinePassesPolygon(_c.CellBox, line_to_neighbor))
                        {
                            return true;
                        }
                        return false;
                    })
                    .OrderBy(_c => _c.Point.Value.DistanceTo(_from.Point.Value)).ToList();
        }

        /// <summary>
        /// Unit vector between cell centres; a diagonal move gives both components non-zero.
        /// </summary>
        private Vector2D GetMoveDirection(GridCell _from, GridCell _to)
        {
            return _from.Point.Value.VectorTo(_to.Point.Value).Normalize();
        }

        /// <summary>
        /// compute the distance along the path between a cell (can be a neighbor which is not part of path yet) and the last cell of the path which is its parent.
        /// </summary>
        /// <param name="_path"></param>
        /// <param name="_cell"></param>
        /// <returns></returns>
        public int GetDistanceAlongPath(List<GridCell> _path, GridCell _cell)
        {
            // Example: path a, b, c, d and cell b give reversed d, c, b, so 3, because TakeUntil
            // includes the matching cell; a null or absent cell gives the full path length.
            if (_cell is null) return _path.Count;
            if (_path.Contains(_cell) == false) return _path.Count;
            return _path.AsEnumerable().Reverse().TakeUntil(_c => _c.Point.Value.Equals(_cell.Point.Value)).Count();
        } // public int GetDistanceAlongPath(List<GridCell> _path, GridCell _cell) {


        /// <summary>
        /// Creates a child node whose path is the parent path plus the moves to toNeighbor. No
        /// search points are passed, so GetMovesToCell uses the free area cells, and null is
        /// returned when no move is possible.
        /// </summary>
        private TreeNode GetNewNodeToExplore(TreeNode cNode, GridCell toNeighbor)
        {
            List<GridCell> nPath = cNode.CPath.ToList();
            List<GridCell> moves = GetMovesToCell(cNode, null, toNeighbor);
            if (moves.Count == 0) { return null; }
            moves.ForEach(_m => nPath.Add(_m));
            return new TreeNode(cNode, nPath);
        }
        /// <summary>
        /// Enforces a minimum straight run: while the current run is shorter than
        /// MinCellsBeforeTurning, only candidates straight ahead are kept, if there are any.
        /// </summary>
        private List<GridCell> FilterNeighbors(TreeNode cNode, List<GridCell> cNeighbors)
        {
            if (routingInputData.RoutingParameters.MinCellsBeforeTurning <= 0)
            {
                return cNeighbors;
            }
            var cPath = cNode.CPath;
            if (cPath.Count < 2)
            {
                return cNeighbors;
            }
            var cCell = cPath.Last();
            var pathDir = GetMoveDirection(cPath[cPath.Count - 2], cPath[cPath.Count - 1]);
            var pathIdx = cCell.GetClosestKeyNeighborTo(CommonFunctions.GetAngleOfUnitVector(pathDir));
            var pathNeighbors = cCell.NeighborCells[pathIdx];
            if (pathNeighbors is null || pathNeighbors.Count == 0)
            {
                return cNeighbors;
            }
            var forward = pathNeighbors.ToList().Where(_cell => cNeighbors.Contains(_cell)).ToList();

            // Segment directions come newest first, and moveLen counts how many of the latest
            // segments match the current direction exactly. Example: MinCellsBeforeTurning 3 with
            // segments east, east, north gives moveLen 2, so only forward cells are returned.
            var moveDirections = cPath.AsEnumerable().Reverse().Pairwise((end, start) => GetMoveDirection(start, end)).ToList();
            var moveLen = moveDirections.TakeWhile(cellDir => pathDir.X == cellDir.X && pathDir.Y == cellDir.Y).Count();
            if (forward.Count > 0 && moveDirections.Any() && (routingInputData.RoutingParameters.MinCellsBeforeTurning > 0) && moveLen < routingInputData.RoutingParameters.MinCellsBeforeTurning)
            {
                return forward;
            }
            return cNeighbors;
        }

        /// <summary>
        /// Scores each candidate as the sum of the configured values for its position flags, with
        /// half of PreferForwardValue for a straight-ahead cell, then sorts high to low.
        /// </summary>
        private List<GridCell> OrderNeighborsByValue(List<GridCell> cPath, List<GridCell> cNeighbors)
        {
            List<(GridCell, double)> neighborScores = new List<(GridCell, double)>(cNeighbors.Count);

            for (int neighNum = 0; neighNum < cNeighbors.Count; neighNum++)
            {
                GridCell _n = cNeighbors[neighNum];
                CellPosition _cp = GetCellPosition(_n, cPath);

                double _score = 0;

                if (_cp.HasFlag(CellPosition.NEAR_OBSTACLE))
                {
                    _score += routingInputData.RoutingParameters.ObstacleNeighborCellValue;
                }
                if (_cp.HasFlag(CellPosition.ON_PATH))
                {
                    _score += routingInputData.RoutingParameters.PathNeighborCellValue;
                }
                if (_cp.HasFlag(CellPosition.NEAR_WALL))
                {
                    _score += routingInputData.RoutingParameters.WallCellValue;
                }
                if (_cp.HasFlag(CellPosition.NEAR_EXTERNALWALL) || _cp.HasFlag(CellPosition.IS_IN_EXTENDED_EXTERNALWALL))
                {
                    _score += routingInputData.RoutingParameters.ExternalWallCellValue;
                }
                if (_cp.HasFlag(CellPosition.ALONG_PATH))
                {
                    _score += routingInputData.RoutingParameters.PreferForwardValue / 2;
                }

                neighborScores.Add((_n, _score));

            }//for (int _n = 0; _n < cNeighbors.Count; _n++) {
            return neighborScores.OrderByDescending(n => n.Item2).Select(n => n.Item1).ToList();
        }

        /// <summary>
        /// Reorders only the candidates touching the path (other than at its last cell), by how far
        /// back along the path they touch; the other candidates keep their order.
        /// </summary>
        private List<GridCell> OrderNeighborsByDistance(List<GridCell> cPath, List<GridCell> cNeighbors)
        {
            
            if(routingInputData.RoutingParameters.PathFollowCellPreference == PathFollowCellPreference.NONE)
            {
                return cNeighbors;
            }

            var neighborPositions = cNeighbors.Select(n => ( n, GetCellPosition(n, cPath)  ) ).ToList();

            // separate path neighbors
            var pathNeighbors = neighborPositions.Where(_elem => _elem.Item2.HasFlag(CellPosition.ON_PATH)).ToList();

            if(pathNeighbors.Count > 0)
            {
                List<GridCell> otherNeighbors = neighborPositions
                                                                .Where(_elem => !_elem.Item2.HasFlag(CellPosition.ON_PATH))
                                                                .Select(_elem => _elem.Item1)
                                                                .ToList();

                List<(int, GridCell, CellPosition)> pathNeighborLen = pathNeighbors
                                                                            .Select(_elem => 
                                                                                        (GetDistanceAlongPath(cPath, GetPathNeighbor(_elem.Item1, cPath)), _elem.Item1, _elem.Item2)
                                                                                    )
                                                                            .ToList();

                // FAR sorts far-back touches first and appends them after the other candidates;
                // any other preference sorts near touches first and puts them in front. Example:
                // touch distances 7 and 3 give others then 7, 3 for FAR, and 3, 7 then others
                // otherwise.
                List<(int, GridCell, CellPosition)> sortedPathNeighbors = routingInputData.RoutingParameters.PathFollowCellPreference == PathFollowCellPreference.FAR ?
                                                                            pathNeighborLen.OrderByDescending(_elem => _elem.Item1).ToList() :
                                                                            pathNeighborLen.OrderBy(_elem => _elem.Item1).ToList();


                for (int n = 0; n < sortedPathNeighbors.Count; n++)
                {
                    if(routingInputData.RoutingParameters.PathFollowCellPreference == PathFollowCellPreference.FAR)
                    {
                        otherNeighbors.Insert(otherNeighbors.Count, sortedPathNeighbors[n].Item2);
                    }
                    else
                    {
                        otherNeighbors.Insert(n, sortedPathNeighbors[n].Item2);
                    }
                }

                return otherNeighbors.ToList();
            }

            
            return cNeighbors;
        }

        /// <summary>
        /// Returns the first four-direction neighbour of _cell that lies on the path, ignoring the
        /// path's last cell; returns null for paths shorter than two.
        /// </summary>
        private GridCell GetPathNeighbor(GridCell _cell, List<GridCell> _path)
        {
            //find the first cell in path
           if(_path.Count < 2)
            {
                return null;
            }
            return _cell.GetFourDirectionNeighborCells().ToList().Except(_path.TakeLast(1)).ToList().Where(_c => _path.Contains(_c)).FirstOrDefault();
        }

        /// <summary>
        /// Breadth-first flood from _cell through freeCells only; the start cell is in the result
        /// only if it is itself free and reached again from a neighbour.
        /// </summary>
        private HashSet<GridCell> GetReachableCells(GridCell _cell, HashSet<GridCell> freeCells)
        {
            var _queue = new List<GridCell> { _cell };
            var _reached = new HashSet<GridCell>();
            while (_queue.Count > 0)
            {
                GridCell _qn = _queue[0];
                _queue.RemoveAt(0);
                var _nbr = _qn.GetFourDirectionNeighborCells().ToList().Where(_c => freeCells.Contains(_c)).ToList();

                for (int i = 0; i < _nbr.Count; i++)
                {
                    if (!_reached.Contains(_nbr[i]))
                    {
                        _reached.Add(_nbr[i]);
                        _queue.Add(_nbr[i]);
                    }
                }
            }

            return _reached;
        }


        /// <summary>
        /// Combines flags from the grid's cell sets and from the cell's relation to the path; a
        /// cell can carry several flags.
        /// </summary>
        private CellPosition GetCellPosition(GridCell _cell, List<GridCell> path)
        {
            CellPosition _cp = CellPosition.FREE;
            if (this.IsNearWall(_cell))
            {
                _cp = _cp | CellPosition.NEAR_WALL;
            }
            if (this.IsNearObstacle(_cell))
            {
                _cp = _cp | CellPosition.NEAR_OBSTACLE;
            }
            if (this.IsNearExternalWall(_cell))
            {
                _cp = _cp | CellPosition.NEAR_EXTERNALWALL;
            }
            if (this.IsInExtendedExternalWallArea(_cell))
            {
                _cp = _cp | CellPosition.IS_IN_EXTENDED_EXTERNALWALL;
            }
            if (this.IsNearPath(_cell, path))
            {
                _cp = _cp | CellPosition.ON_PATH;
            }
            if (this.IsAlongPath(_cell, path))
            {
                _cp = _cp | CellPosition.ALONG_PATH;
            }
            return _cp;
        }

        /// <summary>
        /// The first phase enlarges NearWallCells, so checks made later see the grown set.
        /// </summary>
        private bool IsNearWall(GridCell _cell)
        {
            return routingInputData.AreaGrid2D.NearWallCells.Contains(_cell);
        }

        private bool IsNearObstacle(GridCell _cell)
        {
            return this.routingInputData.AreaGrid2D.NearObstacleAreaCells.Contains(_cell);
        }

        private bool IsNearExternalWall(GridCell _cell)
        {
            return this.routingInputData.AreaGrid2D.NearExternalWallCells.Contains(_cell);
        }

        private bool IsInExtendedExternalWallArea(GridCell _cell)
        {
            // The extended external-wall area is read from the cell's IsInColdArea flag.
            return _cell.IsInColdArea;
        }

        /// <summary>
        /// Path cells other than the last one count; the last cell is excluded because every
        /// candidate touches it.
        /// </summary>
        private bool IsNearPath(GridCell _cell, List<GridCell> _path)
        {
            //find the first cell in path
            if (_path.Count < 2)
            {
                return false;
            }
            return _cell.GetFourDirectionNeighborCells().ToList().Except(_path.TakeLast(1)).ToList().Any((_c => _path.Contains(_c)));
        }
        /// <summary>
        /// True when stepping to _cell keeps the previous step's key direction; any cell counts
        /// when the path has fewer than two cells.
        /// </summary>
        private bool IsAlongPath(GridCell _cell, List<GridCell> _path)
        {
            if (_path.Count < 2)
            {
                return true;
            }

            var _prev_dir = this.GetMoveDirection(_path[_path.Count - 2], _path[_path.Count - 1]);
            var _new_dir = this.GetMoveDirection(_path[_path.Count - 1], _cell);
            return _path[_path.Count - 2].GetClosestKeyNeighborTo(CommonFunctions.GetAngleOfUnitVector(_prev_dir))
                == _path[_path.Count - 1].GetClosestKeyNeighborTo(CommonFunctions.GetAngleOfUnitVector(_new_dir));
        }
    }//public class RoutingAlgorithm
}
