/*
 * Searches a grid of cells for a covering route using branch and bound. HamiltonianBbCross runs a
 * depth-first recursion that prunes on the best cost found so far. HamiltonianBbCrossAndReturn
 * first grows an initial path from the entering cell through target cells with an ExploringTree,
 * then hands the tail of that path, the trunk, to a best-first priority-queue search, either
 * directly or through ExploreBranches and the deployed variant. The queue searches shorten the
 * trunk by one cell whenever their queue runs dry, and each result is later re-prefixed with the
 * cut-off head of the initial path. Both flows keep their running state in _startTickCount,
 * _bestCost, _bestCoverage and _bestResults, which the entry points reset before searching, so
 * these fields belong to one search at a time.
 */
using DeepCopy;
using SyveRia.Enums;
using SyveRia.Exceptions;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Tree;
using MoreLinq.Extensions;
using Priority_Queue;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveRia.Services
{
    public class HamiltonianBbAlgorithm : IHamiltonianBbAlgorithm
    {
        /// <summary>
        /// Tick count at which the current search or branch attempt began; every time check
        /// subtracts it from Environment.TickCount and compares the elapsed milliseconds with a
        /// budget.
        /// </summary>
        private int _startTickCount;
        /// <summary>
        /// Cost bound used for pruning and for comparing results. The recursive search starts it at
        /// null, and a comparison of a double with a null double? is false, so nothing is pruned
        /// until a first leaf is stored. The queue searches start it at Double.MaxValue.
        /// </summary>
        private double? _bestCost;
        /// <summary>
        /// Covered area of the latest stored queue-search result. It starts at Double.MinValue, so
        /// the first qualifying leaf in ExploringUsingPriorityQueue always beats it.
        /// </summary>
        private double? _bestCoverage;
        private bool _allowBranching;
        /// <summary>
        /// Results of the active search as (cost, path) pairs. The queue searches keep at most ten
        /// by dropping the oldest entry after each add.
        /// </summary>
        private List<(double cost, List<Int2> path)> _bestResults;
        private readonly HamiltonianBbAlgorithmData _data;
        private readonly INeighborService _neighborService;
        private readonly ICellService _cellService;
        private readonly IGridGeometryService _gridGeometryService;
        private readonly IBbCostCalculatorService _costCalculatorService;
        private readonly ICoveredAreaCalculatorService _coveredAreaCalculatorService;
        private readonly IPathRoundCheckerService _pathRoundCheckerService;
        private readonly IPathCostCalculatorService _pathCostCalculatorService;
        private readonly bool _useBeautifiedTurnCounting;
        /// <summary>
        /// Trunks for ExploreBranches; HamiltonianBbCrossAndReturn appends one per deployed run.
        /// </summary>
        private List<List<Int2>> _explorableBranches = new List<List<Int2>>();

        public HamiltonianBbAlgorithm(HamiltonianBbAlgorithmData data,
            INeighborService neighborService,
            ICellService cellService,
            IGridGeometryService gridGeometryService,
            IBbCostCalculatorService costCalculatorService,
            ICoveredAreaCalculatorService coveredAreaCalculatorService,
            IPathRoundCheckerService pathRoundCheckerService,
            IPathCostCalculatorService pathCostCalculatorService,
            bool useBeautifiedTurnCounting)
        {
            this._data = data;
            this._neighborService = neighborService;
            this._cellService = cellService;
            this._gridGeometryService = gridGeometryService;
            this._costCalculatorService = costCalculatorService;
            this._coveredAreaCalculatorService = coveredAreaCalculatorService;
            this._pathRoundCheckerService = pathRoundCheckerService;
            this._useBeautifiedTurnCounting = useBeautifiedTurnCounting;
            this._pathCostCalculatorService = pathCostCalculatorService;
        }

        /// <summary>
        /// Needs nrInitialPoints to be exactly 2, with points[0] the entering cell and points[1]
        /// the start cell. The whole list is stored as RoomPoints, the cells a route may use.
        /// Returns the stored results, each rebuilt to begin at the entering cell.
        /// </summary>
        public List<(double cost, List<Int2> path)> HamiltonianBbCrossAndReturn(List<Int2> points, int nrInitialPoints, bool useDeployedVersion = false)
        {
            if (points == null || !points.Any())
            {
                throw new ArgumentException("No points given");
            }

            try
            {
                Int2 enterPoint = (-1, -1);
                Int2 startPoint = (-1, -1);

                if (nrInitialPoints >= 2)
                {
                    enterPoint = points[0];
                    startPoint = points[1];
                }

                // The entry and start cells are read only when at least two initial points are
                // declared, and any count other than two is rejected here, so the (-1, -1)
                // defaults never reach the search.
                if (nrInitialPoints != 2)
                {
                    throw new ArgumentException("Please provide entering and start points...");
                }

                this._data.StartPoint = startPoint;
                this._data.EnterPoint = enterPoint;
                // The edge is looked up from the grid's own EnteringPoint, not from points[0].
                this._data.EnterPointEdgeID = this._data.Grid.GetClosestEdge(this._data.Grid.EnteringPoint);
                this._data.RoomPoints = points;

                var wallNeighborCells = new List<Int2>();
                var validNeighborCells = new List<Int2>();
                // Sorts the eight Moore neighbors of the entering cell. Any neighbor near a wall
                // is a fallback end cell, and those whose closest edge equals the entry's edge are
                // the preferred end cells.
                this._data.Grid.GetNeighbors(this._data.Grid.EnteringPointCell, HamiltonianBbAlgorithmData.NeighbourhoodType.Moore)
                    .ForEach(n =>
                    {
                        var position = _cellService.GetCellPosition(n, new List<Int2>(), this._data);
                        var isNeighborWallCell = position.HasFlag(CellPosition.NearWall) || position.HasFlag(CellPosition.NearExternalWall);
                        var neighborClosestEdgeID = this._data.Grid.GetClosestEdge(n);

                        if (isNeighborWallCell)
                        {
                            wallNeighborCells.Add(n);
                        }

                        if (isNeighborWallCell && neighborClosestEdgeID == this._data.EnterPointEdgeID)
                        {
                            validNeighborCells.Add(n);
                        }
                    });

                // If no wall neighbor shares the entry edge, every wall neighbor is accepted; if
                // none lies near a wall, the list is empty and no cell counts as a valid end in
                // the deployed search.
                this._data.ValidEndNeighbors = validNeighborCells.Count > 0 ? validNeighborCells : wallNeighborCells;

                var targetPoints = GetTargetPathPoints(enterPoint, startPoint);

                // The tree grows from points[0] and must pass the target cells in the order
                // GetTargetPathPoints produced.
                var exploringTree = new ExploringTree(this._data, this._neighborService, points.Take(1).ToList(), targetPoints);

                int index = 0;
                // With no target cells the growing loop does not run at all.
                var keepLooping = targetPoints.Count > 0;
                while (keepLooping)
                {
                    index++;

                    var currentSearchPoints = exploringTree.CurrentSearchPoints;
                    var nodeToExplore = exploringTree.GetNextNodeForExploration();

                    // Free cells next to the node among the current search points that its own
                    // path has not used. The 8 here, unlike the 4 used elsewhere, lets diagonal
                    // cells through, which GetMovesToPoint splits into two orthogonal moves.
                    var neighbors = this._neighborService.GetFreeNeighbors(
                        nodeToExplore.CNode,
                        new HashSet<Int2>(currentSearchPoints.Except(nodeToExplore.CPath)),
                        this._data,
                        8);

                    for (int i = 0; i < neighbors.Count; i++)
                    {
                        var movesToPoint = GetMovesToPoint(nodeToExplore, currentSearchPoints, neighbors[i]);
                        exploringTree.AddNode(nodeToExplore, movesToPoint);
                    }

                    exploringTree.CheckEndCondition();

                    // Besides the tree's own completion flag, the loop stops after as many rounds
                    // as there are room points, or when no node is left to explore.
                    if (exploringTree.IsSearchCompleted || index >= points.Count || exploringTree.GetCurrentExploringNodeNumber() == 0)
                    {
                        keepLooping = false;
                    }
                }

                if (exploringTree.BestTreeNode == null)
                {
                    throw new ArgumentException("No initial path is generated...");
                }

                var path = exploringTree.BestTreeNode.CPath;
                var neighborPath = exploringTree.BestTreeNode.CNeighborPath;
                // Cells on the initial path are withdrawn; the remaining room cells are what the
                // later search fills.
                points = this._data.RoomPoints.Except(path).ToList();

                var indexOfClosestPoint = -1;
                var closestPointNeighbors = new List<Int2>();
                // Finds the first path cell near an external wall. From there on the path is the
                // trunk for the later search, and the cells before it are a fixed head. Example:
                // an 8-cell path whose first wall cell is at index 3 gives a 5-cell trunk (indices
                // 3 to 7) and a 3-cell head.
                if (this._data.Grid.CellsNearExternalWalls.Count > 0)
                {
                    for (int i = 0; i < path.Count && indexOfClosestPoint == -1; i++)
                    {
                        var freeNeighborsOfPathCell = _neighborService.GetFreeNeighbors(path[i], new HashSet<Int2>(points), this._data, 4);

                        closestPointNeighbors = closestPointNeighbors.Union(freeNeighborsOfPathCell).ToList();

                        if (this._data.Grid.CellsNearExternalWalls.Contains(path[i]))
                        {
                            indexOfClosestPoint = i;
                        }
                    }
                }
                else
                {
                    // Without external-wall cells the trunk is only the last cell of the initial
                    // path.
                    indexOfClosestPoint = path.Count - 1;
                    closestPointNeighbors = neighborPath;
                }

                // Timer and bounds are reset right before the queue search, so the time spent
                // growing the tree does not count against MaxTimeMs.
                this._startTickCount = Environment.TickCount;
                this._bestCost = Double.MaxValue;
                this._bestCoverage = Double.MinValue;
                this._bestResults = new List<(double cost, List<Int2> path)>();
                // If no path cell lies near an external wall the index stays -1;
                // TakeLast(path.Count + 1) then yields the whole path and Take(-1) yields nothing,
                // so the whole initial path becomes the trunk.
                if (!useDeployedVersion)
                {
                    ExploringUsingPriorityQueue(points, path.TakeLast(path.Count - indexOfClosestPoint).ToList());
                }
                else
                {
                    var branch = path.TakeLast(path.Count - indexOfClosestPoint).ToList();
                    this._explorableBranches.Add(branch);
                    ExploreBranches(points);
                }

                for (int i = 0; i < this._bestResults.Count; i++)
                {
                    // Each result path begins with the trunk, so putting the head (the cells
                    // before indexOfClosestPoint) in front rebuilds a route that starts at the
                    // entering cell.
                    this._bestResults[i] = (this._bestResults[i].cost, path.Take(indexOfClosestPoint).Concat(this._bestResults[i].path).ToList());
                }

                return this._bestResults.DistinctBy(r => r.path).ToList();
            }
            catch (ResultException e)
            {
                // A ResultException carries a finished result, which is returned alone with a null
                // cost read as 0.
                var result = new List<(double cost, List<Int2> path)>();
                result.Add((e.Result.cost ?? 0, e.Result.path));
                return result;
            }
        }

        /// <summary>
        /// Takes the first nrUsedPoints cells as a fixed starting path and removes them from the
        /// caller's list, so points is changed by the call. Returns one entry from the recursive
        /// search; if no leaf was ever reached, its cost is 0 and its path is null.
        /// </summary>
        public List<(double cost, List<Int2> path)> HamiltonianBbCross(List<Int2> points, int nrUsedPoints = 1)
        {
            if (points == null || !points.Any())
            {
                throw new ArgumentException("No points given");
            }

            try
            {
                var path = points.Take(nrUsedPoints).ToList();
                points.RemoveRange(0, nrUsedPoints);
                var visited = new HashSet<Int2>(path);
                this._startTickCount = Environment.TickCount;
                this._bestCost = null;
                this._bestResults = new List<(double cost, List<Int2> path)>();
                // Path following starts enabled unless FollowAfterOneRound is set; the recursion
                // then overwrites the flag at every call.
                this._data.PathFollowingIsInUse = !this._data.FollowAfterOneRound;
                // The cost list starts with one zero per remaining cell and gains the current
                // cell's value at each level; only the GetPathCost variant reads it.
                var result = ExploreUsingRecursiveImpl(points, 0, path, Enumerable.Repeat((double)0, points.Count).ToList(), visited);
                return new List<(double cost, List<Int2> path)>
                {
                    (result.cost ?? 0, result.grid)
                };
            }
            catch (ResultException e)
            {
                var result = new List<(double cost, List<Int2> path)>();
                result.Add((e.Result.cost ?? 0, e.Result.path));
                return result;
            }
            catch (Exceptions.TimeoutException)
            {
                // On timeout the results stored so far are returned instead of the unfinished
                // answer; the list can be empty.
                return _bestResults.DistinctBy(r => r.path).ToList();
            }
        }

        /// <summary>
        /// For each trunk, tries every two-cell extension n then n2 taken from the ordered
        /// neighbors and runs the deployed queue search from each accepted extension. Each run
        /// restarts the timer and bounds but adds to the shared _bestResults. If no extension is
        /// accepted, the trunk loses its last cell and the attempt repeats until a run happens or
        /// the trunk is empty.
        /// </summary>
        private void ExploreBranches(List<Int2> points)
        {
            _allowBranching = true;

            for (int b = 0; b < _explorableBranches.Count; b++)
            {
                var branch = _explorableBranches[b].ToList();

                Boolean routingDone = false;

                while (!routingDone)
                {

                    var availableCells = new HashSet<Int2>(points.Except(branch));
                    this._neighborService.GetOrderedNeighbors(this._data, branch, availableCells).ForEach(n =>
                        {
                            var branchTmp = branch.ToList();
                            branchTmp.Add(n);

                            // Second-step candidates are ranked with n already treated as part of
                            // the path and removed from the free cells.
                            var nextStepNeighbors = this._neighborService.GetOrderedNeighbors(this._data, branchTmp, new HashSet<Int2>(availableCells.Except(branchTmp)));

                            nextStepNeighbors.ForEach(n2 =>
                            {
                                // Reset per pair so each deployed run gets a full time budget and
                                // does not compete with the bounds of the previous pair.
                                this._startTickCount = Environment.TickCount;
                                this._bestCost = Double.MaxValue;
                                this._bestCoverage = Double.MinValue;

                                var nExtendedCellPosition = this._cellService.GetCellPosition(n, branchTmp, this._data);
                                var n2CellPosition = this._cellService.GetCellPosition(n2, branchTmp, this._data);
                                // Rejects the pair when n lies in the extended external-wall area,
                                // n2 is not near the path, and either n2 or any second-step
                                // candidate also lies in that area. The return leaves only this
                                // lambda call, so the next n2 is tried.
                                if (nExtendedCellPosition.HasFlag(CellPosition.InExtendedExternalWallArea) && !n2CellPosition.HasFlag(CellPosition.NearPath))
                                {
                                    if (n2CellPosition.HasFlag(CellPosition.InExtendedExternalWallArea))
                                    {
                                        return;
                                    }

                                    if (nextStepNeighbors.Any(nTmp => _cellService.GetCellPosition(nTmp, branchTmp, this._data).HasFlag(CellPosition.InExtendedExternalWallArea)))
                                    {
                                        return;
                                    }
                                }

                                var newBranch = branchTmp.ToList();
                                newBranch.Add(n2);

                                var unfilledCells = points.Except(newBranch).ToList();

                                ExploringUsingPriorityQueue_Deployed(unfilledCells, newBranch);
                                // Setting the flag does not stop either ForEach; all remaining
                                // pairs are still tried, and the flag only prevents the trunk from
                                // being shortened.
                                routingDone = true;
                            });
                        }
                    );

                    if (!routingDone)
                    {
                        // An empty trunk has nothing left to remove, so this trunk is given up.
                        if (branch.Count == 0)
                        {
                            break;
                        }
                        branch.RemoveAt(branch.Count - 1);
                    }
                }

                _allowBranching = false;
            }
        }

        /// <summary>
        /// Depth-first branch and bound. path and visitedCells are shared by the whole recursion
        /// and restored after each child, so each level sees exactly its own prefix. Returns the
        /// cheapest leaf found below this node, or (null, null) when the node is pruned or nothing
        /// below it reaches the minimum area.
        /// </summary>
        private (List<Int2> grid, double? cost) ExploreUsingRecursiveImpl(List<Int2> cells, double pathCostWithoutLast, List<Int2> path, List<double> pathCosts, HashSet<Int2> visitedCells)
        {
            // The timer is checked on every call, so running out of time ends the search by
            // exception; HamiltonianBbCross catches it.
            if (Environment.TickCount - this._startTickCount > this._data.MaxTimeMs)
            {
                throw new Exceptions.TimeoutException(this._data.MaxTimeMs);
            }

            if (path == null || !path.Any() || visitedCells == null)
            {
                throw new ArgumentException("Path should contain at least 1 cell and visited should be initialized");
            }

            var availableCells = new HashSet<Int2>(cells.Except(visitedCells));
            var neighbors = this._neighborService.GetOrderedNeighbors(this._data, path, availableCells);

            // Stored on the shared data before the position and cost calls below, which all
            // receive _data.
            this._data.PathFollowingIsInUse = this._pathRoundCheckerService.InferUseOfFollowPath(path, neighbors, this._data);

            var currentPosition = this._cellService.GetCellPosition(path.Last(), path, this._data);
            var currentCellValue = this._cellService.GetCellValueFromPosition(currentPosition, path.Last(), this._data);
            var pathCosts2 = pathCosts.Concat(new[] { currentCellValue }).ToList();
            // Two cost models. One prices the whole path from the collected cell values; the other
            // adds the turn cost and cell value to the parent's cost passed in as
            // pathCostWithoutLast. Example: parent cost 5, turn cost 2 and cell value 1 give 8,
            // which each child then receives as pathCostWithoutLast.
            var currentCost = this._useBeautifiedTurnCounting ?
                this._pathCostCalculatorService.GetPathCost(path, this._data, pathCosts2) :
                this._costCalculatorService.GetTurnCostFromLast(path, this._data) + pathCostWithoutLast + currentCellValue;

            // Prunes any node already as expensive as the best leaf.
            if (currentCost >= this._bestCost)
            {
                return (null, null);
            }

            var currentCoveredArea = this._coveredAreaCalculatorService.CalculatePathCoveredArea(path, this._data);
            var subMinCoveredArea = DoubleExtensions.MeaningfullyGreaterThanOrEqual(currentCoveredArea, this._data.MinCoveredAreaM2, 1);
            // Once the minimum covered area is reached within a tolerance, a copy of the path is
            // returned as a leaf and is not extended further.
            if (subMinCoveredArea)
            {
                return (path.ToList(), currentCost);
            }

            (List<Int2> grid, double? cost) returnCombination = (null, null);

            foreach (var neighbor in neighbors)
            {
                visitedCells.Add(neighbor);
                path.Add(neighbor);
                var result = ExploreUsingRecursiveImpl(cells, currentCost, path, pathCosts2, visitedCells);

                // result.grid is null for pruned or fruitless branches, in which case an empty
                // list is measured instead.
                var greaterThanMinCoveredArea = DoubleExtensions.MeaningfullyGreaterThanOrEqual(
                    this._coveredAreaCalculatorService.CalculatePathCoveredArea(result.grid ?? new List<Int2>(), this._data),
                    this._data.MinCoveredAreaM2,
                    1);

                // The first non-null child result is taken, and a later one replaces it when
                // MeaningfullyLessThanOrEqual with argument 1 accepts it against the current
                // choice.
                if (result.cost != null && (returnCombination.cost == null || DoubleExtensions.MeaningfullyLessThanOrEqual(result.cost.Value, returnCombination.cost.Value, 1)))
                {
                    returnCombination.cost = result.cost;
                    returnCombination.grid = result.grid;

                    // Each improvement of the global bound is also logged, so _bestResults gains
                    // entries in order of non-increasing cost.
                    if (this._bestCost == null || returnCombination.cost <= this._bestCost)
                    {
                        this._bestCost = returnCombination.cost;
                        // The stored grid is the leaf's own copy, which later backtracking leaves as it is.
                        this._bestResults.Add((this._bestCost.Value, returnCombination.grid));

                        // Stops early only when StopOnFirstResult is set and the leaf meets the
                        // minimum area. The exception unwinds every level at once, skipping the
                        // restore steps below.
                        if (this._data.StopOnFirstResult && greaterThanMinCoveredArea)
                        {
                            throw new ResultException(returnCombination.grid, returnCombination.cost, 1);
                        }
                    }
                }

                // Undoes the two adds above so the next neighbor, and the caller, see the path and
                // visited set as they were.
                visitedCells.Remove(neighbor);
                path.RemoveAt(path.Count - 1);
            }

            return returnCombination;
        }

        /// <summary>
        /// Best-first search that grows the trunk over cells. FastPriorityQueue dequeues the lowest
        /// priority number first. A leaf is stored only when it cannot be expanded and ends next to
        /// the entering cell or IsPathDoubleRow is set. When the queue empties, the search restarts
        /// from a shorter trunk.
        /// </summary>
        private void ExploringUsingPriorityQueue(List<Int2> cells, List<Int2> path)
        {
            var deepSearchOn = false;

            // Cells the search may use; shortening the trunk adds the dropped trunk cells back.
            var fullCells = new List<Int2>(cells);

            // size of heap for storing paths
            var heapSize = 4 * (cells.Count + 1);
            var pq = new FastPriorityQueue<PathNode>(heapSize);

            
            // dictionary with cell as key and (path cost, covered area, visit count) as value
            Dictionary<(int x, int y), (double pathCost, double coveredArea, int NumVisited)> cellDic = new Dictionary<(int x, int y), (double pathCost, double coveredArea, int NumVisited)>();

            // Number of trunk cells the current restart starts from.
            var end = path.Count;

            // push EnterPoint. We must traver to "EnterPoint" and then "path[0]" to complete the loop, wich gives us the first iteration here.
            pq.Enqueue(new PathNode(path, 0), 0);

            // now starts equal to _startTickCount, so the first pass always runs.
            var now = _startTickCount;
            // The loop runs 50 ms past MaxTimeMs. In that margin expandNode is false, so dequeued
            // paths are only scored, not extended. deepSearchOn stays false in this method.
            while (pq.Count > 0 &&
                   (now - _startTickCount < this._data.MaxTimeMs + 50 || deepSearchOn)
                   // only break if we exceded time budget and not allocated to a deep search
                   )
            {

                now = Environment.TickCount; // start timer for break above
                PathNode path_to_explore = pq.Dequeue();

                var availableCells = new HashSet<Int2>(fullCells.Except(path_to_explore.VisitedCells));
                var neighbors = this._neighborService.GetOrderedNeighbors(this._data, path_to_explore.Path, availableCells);

                var (neighbor_follow_value, foundPathValue) = this._neighborService.GetReachablilityInfo(neighbors, availableCells, this._data);

                var nextPathCost = CalculateNextPathCost(path_to_explore);
                var lastCell = path_to_explore.Path.Last();
                var nextPathCoveredArea = this._coveredAreaCalculatorService.CalculatePathCoveredArea(path_to_explore.Path, this._data);
                var pathIsDoubleRow = this._data.IsPathDoubleRow || this._data.Grid.GetNeighbors(this._data.Grid.EnteringPointCell, HamiltonianBbAlgorithmData.NeighbourhoodType.VonNeumann).Contains(lastCell);
                // A node is extended only if it has neighbors, GetReachablilityInfo reports a
                // reachable path, and MaxTimeMs has not passed.
                var expandNode = neighbors.Count != 0 && foundPathValue && (Environment.TickCount - _startTickCount < _data.MaxTimeMs || deepSearchOn);

                // remember best results in dictionary
                if (cellDic.ContainsKey(path_to_explore.Path.Last()))
                {
                    var cellValue = cellDic[path_to_explore.Path.Last()];
                    if (cellValue.coveredArea >= nextPathCoveredArea ||
                        (cellValue.coveredArea == nextPathCoveredArea && nextPathCost > cellValue.pathCost))
                    {
                        cellDic[path_to_explore.Path.Last()] = (
                            cellValue.pathCost, cellValue.coveredArea, cellValue.NumVisited + 1);

                    }
                    else
                    {
                        cellDic[path_to_explore.Path.Last()] = (
                            pathCost: nextPathCost,
                            coveredArea: nextPathCoveredArea,
                            NumVisited: Math.Max(0, cellValue.NumVisited - 1));
                    }
                }
                else
                {
                    cellDic.Add(path_to_explore.Path.Last(), (
                        pathCost: nextPathCost,
                        coveredArea: nextPathCoveredArea,
                        NumVisited: 0));
                }

                if (!expandNode)
                {
                    // && binds tighter than ||: stores the leaf when it ends next to the entry (or
                    // IsPathDoubleRow holds) and either covers more area than the best so far or
                    // covers the same area at a lower cost.
                    bool foundCoverageCondition = pathIsDoubleRow && nextPathCoveredArea > _bestCoverage || (
                        pathIsDoubleRow && nextPathCoveredArea == _bestCoverage && nextPathCost < _bestCost);

                    if (foundCoverageCondition)
                    {

                        _bestCost = nextPathCost;
                        _bestCoverage = nextPathCoveredArea;
                        this._bestResults.Add((this._bestCost.Value, path_to_explore.Path.ToList()));
                        if (this._bestResults.Count > 10)
                        {
                            this._bestResults.RemoveAt(0);
                        }

                        // no more branches to be explored, trunk exploring path will restart
                    }

                    // An empty queue restarts the search from a trunk one cell shorter, returning
                    // the dropped cells to the free pool. Example: a 4-cell trunk with end 4
                    // becomes end 3, fullCells gains the last trunk cell, and the search restarts
                    // from the first 3 cells; nothing is enqueued once end is 1, so the loop ends.
                    if (pq.Count == 0)
                    {


                        if (end > 1)
                        {
                            end--;
                            fullCells = cells.Union(path.TakeLast(path.Count - end)).ToList();
                            pq.Enqueue(new PathNode(path.Take(end).ToList(), 0), 0);

                        }
                    }
                    else if (!foundPathValue && path_to_explore.Path.Count > 2)
                    {

                        var freeNeighbors = this._neighborService.GetFreeNeighbors(
                                path_to_explore.Path[path_to_explore.Path.Count - 2],
                                new HashSet<Int2>(fullCells.Except(path_to_explore.Path)),
                                this._data,
                                4);

                        var exploredPathList = path_to_explore.Path.Take(path_to_explore.Path.Count - 1).ToList();
                        foreach (var freeNeighbor in freeNeighbors)
                        {
                            if (pq.Count >= pq.MaxSize)
                            {
                                break;
                            }

                            var backtrackPath = exploredPathList.ToList();
                            backtrackPath.Add(freeNeighbor);
                            pq.Enqueue(new PathNode(backtrackPath, nextPathCost), (2 * pq.MaxSize));
                        }
                    }
                
                }
                else
                {
                    var breakFollowing = false;
                    var turnFollowing = false;

                    // Following checks need at least one move so that a direction exists.
                    if (path_to_explore.Path.Count > 1)
                    {
                        // detect if path is close to following external polygon, 
                        // "terminate" if yes
                        var lastPathDirection = this._gridGeometryService.GetDir(path_to_explore.Path);
                        var pointExtendedByLastMove = new Int2(lastCell.X + lastPathDirection.X, lastCell.Y + lastPathDirection.Y);

                        // force movement around border
                        if (this._data.RoutingControlParams.MinCoveragePercentage >= 0 &&
                            neighbors[0] == pointExtendedByLastMove && // Follow point is first neighbor
                            neighbor_follow_value[0] > _data.RoutingControlParams.MinCoveragePercentage)
                        {
                            breakFollowing = true;
                        }


                        // turnFollowing: straight on is not available and there is a choice, so
                        // the neighbors are queued near the front in their ranked order.
                        if (!neighbors.Contains(pointExtendedByLastMove) && neighbors.Count > 1)
                        {
                            turnFollowing = true;
                        }
                    }

                    // A forced move goes in at priority 0, ahead of the rest, and is not subject
                    // to the visit limit.
                    if (neighbors.Count == 1)
                    {
                        pq.Enqueue(new PathNode(path_to_explore, neighbors[0], nextPathCost), 0);
                        continue;
                    }

                    // Skips end cells reached more than MaxNumCellVisit times without improvement,
                    // unless a following mode applies. A negative limit turns this off. The key
                    // always exists because the dictionary was updated above.
                    if (this._data.RoutingControlParams.MaxNumCellVisit >= 0 && !turnFollowing && !breakFollowing &&
                        cellDic[path_to_explore.Path.Last()].NumVisited > this._data.RoutingControlParams.MaxNumCellVisit)
                    {
                        continue;
                    }

                    // Get solutions and evaluate path length
                    for (int i = 0; i < neighbors.Count; i++)
                    {
                        var newPath = new PathNode(path_to_explore, neighbors[i], nextPathCost);

                        // Example with MaxSize 44, a 5-cell path and 3 neighbors: i = 0, 1, 2 get
                        // 22, 23, 24, so longer paths and higher-ranked neighbors come out first.
                        // Values below 0 are clamped to 0.
                        float priority = pq.MaxSize - 4 * path_to_explore.Path.Count - (neighbors.Count - i - 1);
                        if (priority < 0)
                        {
                            priority = 0;
                        }

                        // Neighbors with a follow value of zero or less are never queued.
                        if (neighbor_follow_value[i] > 0)
                        {

                            if (breakFollowing && !turnFollowing && i > 0)
                            {
                                // Penalty for leaving the straight line, larger for lower follow
                                // values: MaxSize 44 and a value of 0.5 add 88.
                                priority += (pq.MaxSize / neighbor_follow_value[i]);
                            }

                            if (turnFollowing)
                            {
                                priority = i;
                            }

                            if (pq.Count < pq.MaxSize)
                            {
                                pq.Enqueue(newPath, priority);
                            }
                        }

                        // Whenever the queue is full, drops the node its enumeration yields last
                        // so later Enqueue calls have room. This runs for every neighbor, even
                        // when nothing was enqueued.
                        if (pq.Count >= pq.MaxSize)
                        {
                            pq.Remove(pq.Last());
                        }
                        
                    }
                }
            }

            // With no stored leaf, the trunk itself is returned with the current _bestCost.
            if (this._bestResults.Count == 0)
            {
                this._bestResults.Add((this._bestCost.Value, path.ToList()));
            }
        }

        /// <summary>
        /// Deployed form of the queue search. It is limited by UserTimeOutMs and an iteration
        /// budget, takes end cells from ValidEndNeighbors, suppresses results that share a tail
        /// with a stored one, and keeps expanding paths that reach an end cell after scoring them.
        /// </summary>
        private void ExploringUsingPriorityQueue_Deployed(List<Int2> cells, List<Int2> path)
        {
            var deepSearchOn = false;

            // A negative timeout counts as 0, in which case the loop does not start.
            var userTimeOutMs = Math.Max(0, this._data.UserTimeOutMs);
            // 2500 iterations per second of MaxTimeMs (capped at 5 s), scaled before dividing so a
            // budget below one second keeps its share: 3000 gives 7500 iterations and 500 gives
            // 1250.
            var benchmarkMaxTimeIters = Math.Min(this._data.MaxTimeMs, 5000) * 2500 / 1000;

            var fullCells = new List<Int2>(cells);

            // size of heap for storing paths
            var heapSize = 4 * (cells.Count + 1);
            var pq = new FastPriorityQueue<PathNode>(heapSize);


            // dictionary with cell as key and (path cost, covered area, visit count) as value
            Dictionary<(int x, int y), (double pathCost, double coveredArea, int NumVisited)> cellDic = new Dictionary<(int x, int y), (double pathCost, double coveredArea, int NumVisited)>();

            var end = path.Count;

            // push EnterPoint. We must traver to "EnterPoint" and then "path[0]" to complete the loop, wich gives us the first iteration here.
            pq.Enqueue(new PathNode(path, 0), 0);

            var iters = 0;

            // Checked in the loop condition and in expandNode, then refreshed at the bottom of
            // each iteration.
            var withinIterationBudget = true;
            while (pq.Count > 0 && withinIterationBudget &&
                   (Environment.TickCount - _startTickCount < userTimeOutMs ||  // always break if we exceded time budget    
                   deepSearchOn)                                        // only "break" if deep search is on at first loop -> "continue search until time out to search new options 
                   )
            {

                iters++;
                var path_to_explore = pq.Dequeue();
                var lastPathDirection = this._gridGeometryService.GetDir(path_to_explore.Path);
                var availableCells = new HashSet<Int2>(fullCells.Except(path_to_explore.VisitedCells));


                var neighbors = this._neighborService.GetOrderedNeighbors(
                    this._data,
                    path_to_explore.Path,
                    availableCells);

                var (neighbor_follow_value, foundPathValue) = this._neighborService.GetReachablilityInfo(neighbors, availableCells, this._data);


                var nextPathCost = CalculateNextPathCost(path_to_explore);
                var lastCell = path_to_explore.Path.Last();
                var lastCellIsValidEndCell = this._data.ValidEndNeighbors.Contains(lastCell);
                var nextPathCoveredArea = this._coveredAreaCalculatorService.CalculatePathCoveredArea(path_to_explore.Path, this._data);
                // Any path ending on a valid end cell is treated as closing the loop and becomes
                // eligible for storing.
                var pathIsDoubleRow = this._data.IsPathDoubleRow || lastCellIsValidEndCell;
                var expandNode = neighbors.Count != 0 && foundPathValue && withinIterationBudget;


                // remember best results in dictionary
                if (cellDic.ContainsKey(lastCell))
                {
                    var cellValue = cellDic[lastCell];
                    if (cellValue.coveredArea >= nextPathCoveredArea ||
                        (cellValue.coveredArea == nextPathCoveredArea && nextPathCost > cellValue.pathCost))
                    {
                        cellDic[lastCell] = (
                            cellValue.pathCost,
                            cellValue.coveredArea,
                            cellValue.NumVisited + 1);
                    }
                    else
                    {
                        cellDic[lastCell] = (
                            nextPathCost,
                            nextPathCoveredArea,
                            Math.Max(0, cellValue.NumVisited - 1));
                    }
                }
                else
                {
                    cellDic.Add(lastCell, (
                        nextPathCost,
                        nextPathCoveredArea,
                        0));
                }

                // Not an else branch: a path ending on a valid end cell is scored here and, if
                // expandNode holds, still extended in the block below, so routes may pass an end
                // cell and continue.
                if (!expandNode || pathIsDoubleRow)
                {
                    // _bestCoverage is reset to Double.MinValue by the callers, so the ?? 0 only
                    // applies if it were null.
                    if (pathIsDoubleRow && nextPathCoveredArea.MeaningfullyGreaterThan(_bestCoverage ?? 0, 1) ||
                        pathIsDoubleRow && nextPathCoveredArea == _bestCoverage && nextPathCost < _bestCost)
                    {
                        var addResult = true;

                        // Compares the new leaf with each stored result. Taking the first index
                        // where the shorter path differs from the longer one, if the differing
                        // cell reappears later in the longer path and both tails after it match,
                        // the two share a tail. The longer one is kept: either the stored result
                        // is removed or the new one is not added.
                        if (this._bestResults.Any())
                        {
                            for (int r = 0; r < this._bestResults.Count; r++)
                            {
                                var bRes = this._bestResults[r];
                                if (path_to_explore.Path.Count >= bRes.path.Count)
                                {
                                    // Example: stored A B C D, new A X B C D. They first differ at
                                    // index 1 (stored B), B sits at index 2 of the new path, and
                                    // both tails are C D, so the stored result is removed.
                                    var modifiedElement = bRes.path
                                        .Select((item, index) => (Item: item, Index: index))
                                        .FirstOrDefault(tuple => !tuple.Item.Equals(path_to_explore.Path[tuple.Index]));

                                    var intersection = path_to_explore.Path.IndexOf(modifiedElement.Item);
                                    if (intersection != -1 &&
                                        path_to_explore.Path.Skip(intersection + 1).SequenceEqual(bRes.path.Skip(modifiedElement.Index + 1)))
                                    {
                                        this._bestResults.Remove(bRes);
                                        // Steps back after the removal so the next stored result
                                        // is not skipped.
                                        r--;
                                    }
                                }
                                else
                                {
                                    // Example: new A B C D, stored A X B C D. They first differ at
                                    // new B (index 1), B sits at index 2 of the stored path, and
                                    // both tails are C D, so the new leaf is dropped.
                                    var modifiedElement = path_to_explore.Path
                                        .Select((item, index) => (Item: item, Index: index))
                                        .FirstOrDefault(tuple => !tuple.Item.Equals(bRes.path[tuple.Index]));

                                    var intersection = bRes.path.IndexOf(modifiedElement.Item);
                                    if (intersection != -1 && bRes.path.Skip(intersection + 1)
                                            .SequenceEqual(path_to_explore.Path.Skip(modifiedElement.Index + 1)))
                                    {
                                        addResult = false;
                                    }
                                }
                            }
                        }

                        if (addResult)
                        {
                            // Unlike ExploringUsingPriorityQueue, the cost and coverage bounds
                            // move only when the leaf is actually stored.
                            this._bestResults.Add((nextPathCost, path_to_explore.Path.ToList()));
                            this._bestCost = nextPathCost;
                            this._bestCoverage = nextPathCoveredArea;
                            if (this._bestResults.Count > 10)
                            {
                                this._bestResults.RemoveAt(0);
                            }
                        }

                        // no more branches to be explored, trunk exploring path will restart
                    }

                    // Same trunk-shortening restart as in ExploringUsingPriorityQueue.
                    if (pq.Count == 0)
                    {

                        if (end > 1)
                        {
                            end--;
                            fullCells = cells.Union(path.TakeLast(path.Count - end)).ToList();
                            pq.Enqueue(new PathNode(path.Take(end).ToList(), 0), 0);

                        }

                    }
                    else if (!foundPathValue && path_to_explore.Path.Count > 2)
                    {



                        var freeNeighbors = this._neighborService.GetFreeNeighbors(
                            path_to_explore.Path[path_to_explore.Path.Count - 2],
                            new HashSet<Int2>(fullCells.Except(path_to_explore.Path)),
                            this._data,
                            4);

                        var exploredPathList = path_to_explore.Path.Take(path_to_explore.Path.Count - 1).ToList();
                        foreach (var freeNeighbor in freeNeighbors)
                        {
                            if (pq.Count >= pq.MaxSize)
                            {
                                break;
                            }

                            var backtrackPath = exploredPathList.ToList();
                            backtrackPath.Add(freeNeighbor);
                            pq.Enqueue(new PathNode(backtrackPath, nextPathCost), (2 * pq.MaxSize));
                        }
                    }
                }


                if (expandNode)
                {
                    var breakFollowing = false;
                    var turnFollowing = false;

                    if (path_to_explore.Path.Count > 1)
                    {
                        // detect if path is close to following external polygon, 
                        // "terminate" if yes
                        var previousDirection = this._gridGeometryService.GetPreviousDir(path_to_explore.Path, 1);
                        var pointExtendedByLastMove = new Int2(lastCell.X + lastPathDirection.X, lastCell.Y + lastPathDirection.Y);
                        if (previousDirection.Equals(lastPathDirection))
                        {

                            // force movement around border
                            if (this._data.RoutingControlParams.MinCoveragePercentage >= 0 &&
                                neighbors[0] == pointExtendedByLastMove && // Follow point is first neighbor
                                neighbor_follow_value[0] > _data.RoutingControlParams.MinCoveragePercentage)
                            {
                                breakFollowing = true;
                            }


                            if (!neighbors.Contains(pointExtendedByLastMove) && neighbors.Count > 1)
                            {
                                turnFollowing = true;
                            }
                        }
                    }

                    if (neighbors.Count == 1)
                    {
                        pq.Enqueue(new PathNode(path_to_explore, neighbors[0], nextPathCost), 0);
                        continue;
                    }

                    if (this._data.RoutingControlParams.MaxNumCellVisit >= 0 &&
                        !turnFollowing && !breakFollowing &&
                        cellDic[lastCell].NumVisited > this._data.RoutingControlParams.MaxNumCellVisit)
                    {
                        continue;
                    }

                    // Get solutions and evaluate path length
                    var neighborsWithValue = neighbors.Select((c, i) =>
                        new { Cell = c, FollowValue = (int)(neighbor_follow_value[i] * 1000) }).ToList();

                    for (int i = 0; i < neighborsWithValue.Count; i++)
                    {
                        var followPair = neighborsWithValue[i];

                        // The base priority uses 2 per path cell instead of 4: MaxSize 44, a
                        // 5-cell path and 3 neighbors give 32, 33, 34.
                        float priority = pq.MaxSize - 2 * path_to_explore.Path.Count - (neighborsWithValue.Count - i - 1);
                        if (priority < 0)
                        {
                            priority = 0;
                        }


                        // av unknown reason add valueless cell for plotting coverage (temp hack for plotting)
                        var isDoubleRow = this._data.IsPathDoubleRow || this._data.Grid.GetNeighbors(this._data.Grid.EnteringPointCell, HamiltonianBbAlgorithmData.NeighbourhoodType.VonNeumann).Contains(followPair.Cell);

                        if (followPair.FollowValue > 0 || isDoubleRow)
                        {

                            if (breakFollowing && !turnFollowing && i > 0)
                            {
                                // Same penalty as in ExploringUsingPriorityQueue, using the follow
                                // value recovered from its thousandths.
                                priority += (pq.MaxSize / (followPair.FollowValue / 1000f));
                            }

                            if (turnFollowing)
                            {
                                priority = i;
                            }

                            var newPath = new PathNode(path_to_explore, followPair.Cell, nextPathCost);

                            if (pq.Count < pq.MaxSize)
                            {
                                pq.Enqueue(newPath, priority);
                            }
                        }

                        // Keeps the queue below capacity exactly as in
                        // ExploringUsingPriorityQueue.
                        if (pq.Count >= pq.MaxSize)
                        {
                            pq.Remove(pq.Last());
                 
                        }

                    }
                }


                // Iterations that end in continue skip this refresh; the next iteration that
                // reaches here catches up, because iters has still been counting.
                withinIterationBudget = iters < benchmarkMaxTimeIters;
            }

            // With no stored leaf, the trunk itself is returned with the current _bestCost.
            if (this._bestResults.Count == 0)
            {
                this._bestResults.Add((this._bestCost.Value, path.ToList()));
            }
        }

        /// <summary>
        /// Cost of the node's path including its last cell: the node's stored PathCost plus the
        /// turn cost at the last cell plus that cell's value. Example: 10 + 2 + 1 gives 13, which
        /// is passed on as the base cost of every child node.
        /// </summary>
        private double CalculateNextPathCost(PathNode path)
        {
            
            var currentPosition = this._cellService.GetCellPosition(path.Path.Last(), path.Path, this._data);
            var currentCellValue = this._cellService.GetCellValueFromPosition(currentPosition, path.Path.Last(), this._data);
            return path.PathCost + this._costCalculatorService.GetTurnCostFromLast(path.Path, this._data) + currentCellValue;
        }

        /// <summary>
        /// Turns a move from the tree node to a neighbor into one or two cells. An orthogonal move
        /// stays one cell. A diagonal move becomes two orthogonal steps through a free
        /// four-neighbor, or stays diagonal when none fits.
        /// </summary>
        private List<Int2> GetMovesToPoint(TreeNode exploring_node, List<Int2> current_search_points, Int2 neighbor_node)
        {
            var move_vector = new Int2(neighbor_node.X - exploring_node.CNode.X, neighbor_node.Y - exploring_node.CNode.Y);

            var movesToPoint = new List<Int2>
                    {
                        neighbor_node
                    };


            // Both components nonzero means a diagonal step.
            if (move_vector.X != 0 && move_vector.Y != 0)
            {
                var four_neighbors_in_direction_of_movement = this._neighborService.GetFreeNeighbors(
                    exploring_node.CNode,
                    new HashSet<Int2>(current_search_points.Except(exploring_node.CPath)),
                    this._data,
                    4);

                // When no four-neighbor is free among the search points, any unused room cell is
                // accepted as the corner cell.
                if (four_neighbors_in_direction_of_movement.Count == 0)
                {
                    four_neighbors_in_direction_of_movement = this._neighborService.GetFreeNeighbors(
                        exploring_node.CNode,
                        new HashSet<Int2>(this._data.RoomPoints.Except(exploring_node.CPath)),
                        this._data,
                        4);
                }

                if (four_neighbors_in_direction_of_movement.Count > 0)
                {
                    var dir = this._gridGeometryService.GetDir(exploring_node.CPath);
                    var candidates_for_extending_path = new List<Int2>();
                    // Candidate order: keep the current direction if it matches a component of the
                    // move, then the vertical step, then the horizontal one. Example: node (3,3),
                    // target (4,4), direction (1,0) gives (4,3), (3,4), (4,3); if (4,3) is free
                    // the moves are (4,3) then (4,4).
                    if (dir.X == move_vector.X || dir.Y == move_vector.Y)
                    {
                        candidates_for_extending_path.Add(new Int2(exploring_node.CNode.X + dir.X, exploring_node.CNode.Y + dir.Y));
                    }

                    candidates_for_extending_path.Add(new Int2(exploring_node.CNode.X, exploring_node.CNode.Y + move_vector.Y));
                    candidates_for_extending_path.Add(new Int2(exploring_node.CNode.X + move_vector.X, exploring_node.CNode.Y));

                    foreach (var candidate_for_extending_path in candidates_for_extending_path)
                    {
                        // The first free candidate becomes the corner cell, followed by the
                        // original diagonal target.
                        if (four_neighbors_in_direction_of_movement.Contains(candidate_for_extending_path))
                        {
                            movesToPoint[0] = candidate_for_extending_path;
                            movesToPoint.Add(neighbor_node);

                            break;
                        }
                    }
                }
            }

            return movesToPoint;
        }

        /// <summary>
        /// Builds the ordered cells the initial path must pass, ending with the start cell. With
        /// external-wall cells present, IntermediateCellsToPass is ordered greedily: from the
        /// entering point, repeatedly take the cell GetClosestIndex picks relative to the last
        /// chosen one.
        /// </summary>
        private List<Int2> GetTargetPathPoints(Int2 enteringPoint, Int2 startingPoint)
        {
            var targetPoints = new List<Int2>();

            try
            {
                if (this._data.Grid.CellsNearExternalWalls.Count > 0)
                {
                    var intermediatePointsToPass = this._data.Grid.IntermediateCellsToPass.ToList();
                    var current_p = new Int2(enteringPoint.X, enteringPoint.Y);

                    while (intermediatePointsToPass.Count > 0)
                    {
                        var index_closest = CommonTools.GetClosestIndex(intermediatePointsToPass, current_p);
                        var mgn = CommonTools.GetMagnitude(current_p, intermediatePointsToPass[index_closest]);

                        targetPoints.Add(intermediatePointsToPass[index_closest]);
                        current_p = intermediatePointsToPass[index_closest];
                        intermediatePointsToPass.RemoveAt(index_closest);
                    }

                    // The start cell is appended only if the intermediate cells did not already
                    // include it.
                    if (!targetPoints.Any(p => p == startingPoint))
                    {
                        targetPoints.Add(startingPoint);
                    }
                }
                else
                {
                    // Without external-wall cells the only target is the start cell, and none when
                    // it equals the entering cell.
                    if (enteringPoint != startingPoint)
                    {
                        targetPoints.Add(startingPoint);
                    }
                }
            }
            catch (Exception e)
            {
                // On any failure the start cell is still ensured in the list, and the message goes
                // to the console instead of being rethrown.
                if (!targetPoints.Any(p => p == startingPoint))
                {
                    targetPoints.Add(startingPoint);
                }

                Console.WriteLine(e.Message);
            }

            return targetPoints;
        }
    }
}
