using System.Linq;
using System.Collections.Generic;
using SyveRia.Extensions;
using SyveRia.Interfaces.AStar;
using SyveRia.Interfaces.AStar.Services;
using SyveRia.Internals.Algorithms.AStar.Data;
using SyveRia.Internals.Algorithms.AStar.Enums;

namespace SyveRia.Internals.Algorithms.AStar
{
    /// <summary>
    /// Generic A* over grid positions where cost, heuristic, neighbors and goal test come from an
    /// ICellRouteFinderService.
    /// </summary>
    public class AStarSearch
    {
        #region QUEUE INITIAL CAPACITY

        /// <summary>
        /// The initial capacity of the <see cref="Priority_Queue.FastPriorityQueue{T}"/>.
        /// </summary>
        public static int InitialQueueCapacity => 1000000;

        #endregion

        #region DELEGATES

        /// <summary>
        /// A delegate to call when any node is added (but before calculating any additional nodes
        /// from the current one).
        /// </summary>
        /// <typeparam name="TNode">The type of node.</typeparam>
        /// <param name="current">The added node.</param>
        /// <param name="makesTurn">If the added node made a turn.</param>
        public delegate void NodeAdded<TNode>(TNode current, bool makesTurn);

        /// <summary>
        /// A delegate to call when any node is picked.
        /// </summary>
        /// <typeparam name="TNode">The type of node.</typeparam>
        /// <param name="picked">The picked node.</param>
        /// <param name="makesTurn">If the picked node made a turn.</param>
        public delegate void NodePicked<TNode>(TNode picked, bool makesTurn);

        /// <summary>
        /// A delegate for when we take a step in the <see cref="Search{TNode}"/> function.
        /// </summary>
        /// <typeparam name="T">The type of node.</typeparam>
        /// <param name="current">The added node.</param>
        public delegate void Step<T>(T current);

        #endregion


        /// <summary>
        /// Searches a grid or a graph with an A* search algorithm.
        /// </summary>
        /// <typeparam name="TNode">The type of the nodes.</typeparam>
        /// <param name="start">The first node.</param>
        /// <param name="cellRouteFinder">The function to call to get the neighbors of a node.</param>
        /// <param name="totalCost">The total cost for the route</param>
        /// <param name="secondNodes">The second nodes.</param>
        /// <returns>A list of nodes.</returns>
        public static List<TNode> Search<TNode>(TNode start,
            ICellRouteFinderService<TNode> cellRouteFinder,
            out float totalCost,
            List<TNode> secondNodes = null, NodeAdded<TNode> nodeAdded = null,
            NodePicked<TNode> nodePicked = null)
            where TNode : class, ISpaceGridPosition
        {
            // Create a queue containing all nodes that are to be checked.
            var pQueue = new Priority_Queue.FastPriorityQueue<AStarNode<TNode>>(InitialQueueCapacity);

            // Start and second nodes are all enqueued with priority 0 so they are dequeued before
            // any expanded neighbor with positive priority.
            int prio = 0;

            // Add the start.
            var startNode = new AStarNode<TNode>(0, start, null, prio, false, 0);
            // prev chains the forced second nodes; prevInLine marks the last node where the chain
            // turned, used to derive direction.
            AStarNode<TNode> prev = startNode;
            AStarNode<TNode> prevInLine = startNode;
            AddNode(pQueue, startNode, prio, nodeAdded);
            // Second nodes form a fixed prefix of the path, each linked to the one before it, so
            // BuildPath returns them in order.
            if (secondNodes?.Any() ?? false)
            {
                secondNodes.ForEach(secondNode =>
                {
                    // Direction from the last turning node to this node feeds the cost function's
                    // turn detection.
                    var dir = secondNode.Position.GetDirection(prevInLine.Value.Position);
                    var (secondNodeCost, secondMakesTurn) = cellRouteFinder.CostFunction(prev.Value, secondNode, dir);
                    var secondActualCost = prev.Cost + secondNodeCost;
                    var secondHeuristicValue = cellRouteFinder.HeuristicFunction(secondNode, prev.Iteration + 1) + secondActualCost;
                    // Cost argument is 0, so the prefix's accumulated cost is not carried into
                    // later nodes; secondActualCost only affects the discarded heuristic.
                    var secondNodeToAdd = new AStarNode<TNode>(0, secondNode, prev, secondHeuristicValue, false,
                        prev.Iteration + 1);

                    AddNode(pQueue, secondNodeToAdd, prio, nodeAdded);

                    prev = secondNodeToAdd;
                    if (secondMakesTurn) prevInLine = prev;
                });
            }

            // The start and every second node are dequeued without being goal-checked or expanded;
            // once all of them are dequeued, only the last node of the prefix is expanded.
            int nodesLeftInThisInteration = pQueue.Count;
            // for each iteration we need to look at the nodes that existed at that iteration
            while (pQueue.Count != 0)
            {
                // Get the first node in the queue (this will be the node with the lowest cost achieved so far.)
                var current = pQueue.Dequeue();
                nodePicked?.Invoke(current.Value, current.MakesTurn);
                // Ties at equal priority come out in any order, so continue from the prefix end.
                if (nodesLeftInThisInteration == 1) current = prev;

                // After the counter reaches zero it stays at or below zero, so every later
                // dequeued node is expanded.
                if (--nodesLeftInThisInteration <= 0)
                {
                    // check for goal
                    var status = cellRouteFinder.CheckFunction(current.Value);
                    // Break ends the search with no path; totalCost is then 0 and null is
                    // returned.
                    if (status == GraphSearchStatus.Break) break;
                    if (status == GraphSearchStatus.Goal)
                    {
                        totalCost = current.Cost;
                        return BuildPath(current);
                    }


                    // The direction of the current straight run lets the cost function decide
                    // whether a neighbor makes a turn.
                    var straightDir = GetStraightDir(current);

                    // Nodes are not deduplicated, so a cell can be enqueued many times along
                    // different paths.
                    cellRouteFinder.NeighborFunction(current.Value, current.Previous?.Value,
                        (neighbor) =>
                        {
                            var (nodeCost, makesTurn) = cellRouteFinder.CostFunction(current.Value, neighbor, straightDir);
                            var actualCost = current.Cost + nodeCost;
                            var heuristicValue =
                                cellRouteFinder.HeuristicFunction(neighbor, current.Iteration + 1) + actualCost;
                            var neighborNode =
                                new AStarNode<TNode>(actualCost, neighbor, current, heuristicValue, makesTurn,
                                    current.Iteration + 1);
                            AddNode(pQueue, neighborNode, heuristicValue, nodeAdded);
                        }, current.Iteration);
                }
            }

            // Reached when the queue empties or the check function asks to break.
            totalCost = 0;
            return null;
        }

        /// <summary>
        /// Adds a node to the queue and calls <paramref name="nodeAdded"/>.
        /// </summary>
        /// <typeparam name="TNode">The type of node.</typeparam>
        /// <param name="pQueue">The queue to add to.</param>
        /// <param name="node">The node to add.</param>
        /// <param name="priority">The prio to give it in the queue.</param>
        /// <param name="nodeAdded">The <see cref="NodeAdded{TNode}"/> delegate to call if not <see langword="null"/>.</param>
        private static void AddNode<TNode>(Priority_Queue.FastPriorityQueue<AStarNode<TNode>> pQueue, AStarNode<TNode> node,
            float priority, NodeAdded<TNode> nodeAdded = null)
            where TNode : class, ISpaceGridPosition
        {
            // FastPriorityQueue has fixed capacity; enqueuing past InitialQueueCapacity nodes is
            // not handled here.
            pQueue.Enqueue(node, priority);
            nodeAdded?.Invoke(node.Value, node.MakesTurn);
        }

        /// <summary>
        /// Backtraces a node to construct a list of nodes.
        /// </summary>
        /// <typeparam name="TNode">The type of node.</typeparam>
        /// <param name="node">The node to backtrace.</param>
        /// <returns>A list of nodes.</returns>
        private static List<TNode> BuildPath<TNode>(AStarNode<TNode> node)
            where TNode : class, ISpaceGridPosition
        {
            var nodes = new List<TNode>();
            for (; node != null; node = node.Previous)
            {
                // Inserting at the front reverses the backtrace so the path runs start to goal.
                nodes.Insert(0, node.Value);
            }

            return nodes;
        }

        /// <summary>
        /// Gets the dimension that the line is currently going
        /// </summary>
        private static (int dx, int dy, int dz) GetStraightDir<TNode>(AStarNode<TNode> node)
            where TNode : class, ISpaceGridPosition
        {
            // we start at the first position in the line.
            var startPosition = node.Value.Position;
            var firstInLine = node;
            // Walks back to the first node of the current straight run: the last node that made a
            // turn, or the start.
            while (!firstInLine.MakesTurn && firstInLine.Previous != null)
            {
                firstInLine = firstInLine.Previous;
            }

            // With no node before the run start, the position is compared with itself, giving the
            // direction for a fresh line.
            return startPosition.GetDirection(firstInLine.Previous?.Value?.Position ?? firstInLine.Value.Position);
        }
    }
}
