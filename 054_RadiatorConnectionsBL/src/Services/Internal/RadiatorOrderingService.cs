/*
 * Finds an order in which to connect a set of radiators to a start point, using a best-first
 * branch-and-bound search over partial paths. The start point and any fixed leading radiators are
 * chained first through IRouteToNeighborFinderService. Each dequeued partial path is then extended
 * by the neighbor candidates that INeighborPointService returns, and legs are held in a route
 * cache that is cleared on each call. _startTickCount and _pointCount are per-call state:
 * InferRadiatorOrdering sets them before the search reads them, so one instance should not run two
 * orderings at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using Priority_Queue;
using RadiatorConnections.BL.Enums;
using RadiatorConnections.BL.Exceptions;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal;
using RadiatorConnections.BL.Models.Internal.Results;

namespace RadiatorConnections.BL.Services.Internal
{
    public class RadiatorOrderingService : IRadiatorOrderingService
    {
        /// <summary>
        /// Tick count at the start of the search; the search loop stops once MaxTimeMs plus 50 ms
        /// have passed since this value.
        /// </summary>
        private int _startTickCount;
        /// <summary>
        /// Length of a complete path: the start point plus every radiator, fixed ones included.
        /// </summary>
        private int _pointCount;
        private readonly INeighborPointService _neighborPointPointService;
        private readonly IRouteCacheService _routeCacheService;
        private readonly IRouteToNeighborFinderService _routeToNeighborFinderService;
        private readonly IRouteOptionsProviderService _routeOptionsProviderService;

        public RadiatorOrderingService(INeighborPointService neighborPointService,
            IRouteCacheService routeCacheService,
            IRouteToNeighborFinderService routeToNeighborFinderService,
            IRouteOptionsProviderService routeOptionsProviderService)
        {
            _neighborPointPointService = neighborPointService;
            _routeCacheService = routeCacheService;
            _routeToNeighborFinderService = routeToNeighborFinderService;
            _routeOptionsProviderService = routeOptionsProviderService;
        }

        /// <summary>
        /// Returns the best order found as TrueOrder; ShortestOrder is null on every return path.
        /// The first numberOfFixedRads radiators keep their given order, and the search only orders
        /// the rest. The result is NoResult when no complete path is found, and both items are null
        /// when a TimeOutException escapes the search.
        /// </summary>
        public (RadiatorOrderingResult TrueOrder, RadiatorOrderingResult ShortestOrder) InferRadiatorOrdering(List<Radiator> radiators, RadiatorOrderingData data, int numberOfFixedRads = 0)
        {
            if (radiators == null || !radiators.Any())
            {
                throw new ArgumentException("No radiators given");
            }

            _pointCount = radiators.Count + 1;

            List<IRoutingTarget> startTargets = new List<IRoutingTarget>();
            startTargets.Add(new GenericRoutingTarget(RoutingTargetType.Other, data.StartPoint, data.StartDirection));
            // Every radiator becomes a target at its centre rounded to integer cells, and all of
            // them share the start direction.
            var allTargets =
                radiators.Select(rad => new GenericRoutingTarget(RoutingTargetType.Radiator, new ProxyPoint(rad.CenterPosition.ToInt2()), data.StartDirection)).ToList();

            try
            {
                // Fixed radiators are appended to the start targets so they are routed as one
                // chain ahead of the search; for example, 5 radiators with 2 fixed leave 3 to
                // order.
                startTargets.AddRange(allTargets.Take(numberOfFixedRads));
                var restRadiators = allTargets.Cast<IRoutingTarget>().ToList();
                restRadiators.RemoveRange(0, numberOfFixedRads);
                _startTickCount = Environment.TickCount;
                // Clearing the cache before each run keeps legs from an earlier ordering out of
                // this search.
                _routeCacheService.Clear();
                var normResult = BranchAndBoundOnCostAndCrossPrior(restRadiators, startTargets, data);

                var result = RadiatorOrderingResult.NoResult();
                if (normResult == null) return (result, null);

                result.Cost = normResult.PathCost;
                // Each path point is mapped back to the radiator whose centre matches it, or else
                // to the start target at that cell, so the result holds targets rather than raw
                // cells.
                result.Path = normResult.Path.Select(pt =>
                {
                    var rad = radiators.FirstOrDefault(r => new ProxyPoint(r.CenterPosition).Equals(pt));
                    if (rad == null)
                    {
                        var st = startTargets.First(stPt => stPt.LocationPoint.Int2.Equals(pt));
                        if (st == null) throw new InvalidOperationException("Path2D point not radiator nor start point");

                        return st;
                    }

                    return new RadiatorRoutingTarget(rad, RadiatorPrimaryPoint.SupplyConnection, true);
                }).ToList();

                result.DetailedPath = normResult.DetailedPath;
                result.DetailedPathSegments = normResult.DetailedPathSegments;
                return (result, null);
            }
            catch (TimeOutException)
            {
                return (null, null);
            }
        }

        private PathDetailNode BranchAndBoundOnCostAndCrossPrior(List<IRoutingTarget> radiators, List<IRoutingTarget> startTargets, RadiatorOrderingData data)
        {
            var hasReachedLowerBound = false;
            var numberOfVariables = startTargets.Count;
            var numberOfPoints = radiators.Count;
            var maxQueueSize = 1 + numberOfVariables;
            while (numberOfPoints > 1) maxQueueSize += numberOfPoints * (numberOfPoints -= 1);
            // FastPriorityQueue dequeues the lowest priority first, and its capacity is fixed at
            // maxQueueSize.
            var allPathsQueue = new FastPriorityQueue<PathDetailNode>(maxQueueSize);

            var options = _routeOptionsProviderService.MainRouteOptions(data, -1);

            // Priorities count down from int.MaxValue, so later nodes of the fixed chain, being
            // deeper, leave the queue first.
            var basePriority = int.MaxValue;
            PathDetailNode prevFixedNode = null;
            IRoutingTarget prevTarget = null;
            startTargets.ForEach(sp =>
            {
                PathDetailNode node = null;
                // Each fixed target after the first is reached by a leg routed from the previous
                // node's end that avoids the path so far, flattened to the start point's Z; the
                // new node's cost adds that leg's cost.
                if (prevFixedNode != null)
                {
                    var nRes = _routeToNeighborFinderService.RouteToNeighborAvoidingExistingRoute(prevFixedNode.Path.Select(p =>
                        new Point3<double>(p.X, p.Y, data?.StartPoint?.Point.Z ?? 0)).ToList(),
                        data.Space, sp, null,
                        new Point2D(prevFixedNode.Path.Last().X,
                            prevFixedNode.Path.Last().Y), options, false);
                    var newPath = prevFixedNode.Path.ToList();
                    newPath.Add(nRes.NeighborPoint);
                    node = new PathDetailNode(newPath,
                        prevFixedNode, nRes.PathParts.ToPoint3List()
                            .ToInt2List(), prevFixedNode.PathCost + nRes.PathCost);
                }
                else
                {
                    node = new PathDetailNode(new List<Int2> { sp.LocationPoint.Int2 }, 0);
                }

                allPathsQueue.Enqueue(node, basePriority--);

                prevFixedNode = node;
                prevTarget = sp;
            });
            // Routing biases apply only to the fixed-chain legs; the free search runs without
            // them.
            options.RoutingBiases = null;

            PathDetailNode result = null;
            var minCost = double.MaxValue;
            // Runs while the queue holds at least as many nodes as there are start targets and the
            // time budget of MaxTimeMs + 50 ms lasts.
            while (allPathsQueue.Count >= numberOfVariables &&
                   Environment.TickCount - _startTickCount < data.MaxTimeMs + 50 | hasReachedLowerBound)
            {
                var pathToExplore = allPathsQueue.Dequeue();
                // A node holding every point is complete and is not extended any further.
                if (pathToExplore.Path.Count == _pointCount)
                {
                    var scoredNode = pathToExplore;
                    // With same-direction systems, the complete path is scored with a return leg
                    // to the start point, taken as the first neighbor result toward the Other
                    // target.
                    if (data.SameDirectionSystems)
                    {
                        var otherTargets = startTargets.Where(t => t.Type == RoutingTargetType.Other);
                        var returnLeg = _neighborPointPointService.GetOrderedNeighbors(pathToExplore.Path,
                            pathToExplore.DetailedPath, new HashSet<IRoutingTarget>(1) { otherTargets.First() }, null, data.Space,
                            _routeCacheService, options, data.RoomTypeOrderWeights);
                        scoredNode = CreateNextNode(pathToExplore, returnLeg.OrderedResults.First(), data);
                    }

                    // Ties go to the later complete path because the comparison is <=.
                    if (result == null || scoredNode.PathCost <= minCost)
                    {
                        minCost = scoredNode.PathCost;
                        result = pathToExplore;
                        continue;
                    }
                }

                // Prunes nodes whose cost already reaches that of the best complete path; while no
                // result exists, the lifted comparison with null is false, so every node is
                // expanded.
                if (!(pathToExplore.PathCost >= result?.PathCost))
                {
                    // Candidates are the radiators whose cell this path has not visited yet.
                    var remaining = new HashSet<IRoutingTarget>(radiators.Where(rad =>
                        !pathToExplore.VisitedCells.Contains(rad.LocationPoint.Int2)));
                    var nextResult = _neighborPointPointService.GetOrderedNeighbors(pathToExplore.Path,
                        pathToExplore.DetailedPath, remaining, null, data.Space,
                        _routeCacheService, options, data.RoomTypeOrderWeights);
                    if (nextResult != null && nextResult.OrderedResults != null && nextResult.OrderedResults.Any())
                    {
                        // Deeper paths and larger queues give a bigger offset, so deeper nodes get
                        // lower priorities and are explored first. Decrementing per result gives
                        // the first ordered result the lowest priority of its batch. For example,
                        // a 3-point path, 4 queued nodes and 2 results give offsets 14 and 13.
                        var notInBoundCount = pathToExplore.Path.Count * allPathsQueue.Count + nextResult.OrderedResults.Count;
                        foreach (var nRes in nextResult.OrderedResults)
                        {
                            var nextNode = CreateNextNode(pathToExplore, nRes, data);
                            // Children beyond the queue capacity are dropped rather than enqueued.
                            if (allPathsQueue.Count < maxQueueSize)
                            {
                                var priority = basePriority - notInBoundCount--;
                                // Priorities are clamped at 0 so a large offset cannot make them
                                // negative.
                                allPathsQueue.Enqueue(nextNode, priority >= 0 ? priority : 0);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Extends a path by one neighbor: copies the point list, appends the neighbor point and
        /// stores the leg's route cells on the new node.
        /// </summary>
        private PathDetailNode CreateNextNode(PathDetailNode previous, NeighborPointResult nRes, RadiatorOrderingData data)
        {
            var newPath = previous.Path.ToList();
            newPath.Add(nRes.NeighborPoint);
            var pathCost = previous.PathCost + nRes.PathCost;
            // The penalty multiplies the whole accumulated cost, not only the new leg: a previous
            // cost of 100, a leg of 20 and a factor of 2 give 240.
            if (nRes.CrossesExistingPath) pathCost *= data.CrossingPenaltyFactor; //Just to avoid crossings
            return new PathDetailNode(newPath, previous,
                nRes.PathParts.ToPoint3List().ToInt2List(), pathCost);
        }
    }
}
