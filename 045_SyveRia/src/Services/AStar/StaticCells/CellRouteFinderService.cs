/*
 * Supplies the callbacks of an A* search over a static SpaceGrid: neighbor expansion, step cost,
 * heuristic, goal test and a time limit. The constructor checks that an end exists, builds a room
 * finder from the rooms and blocks the cell behind the start along the starting direction.
 * NeighborFunction shares the alreadyUsed set with the constructor, so each node is handed to the
 * search at most once. HeuristicFunction may update the per-bias state, so the bias part of an
 * estimate depends on which nodes were scored before it. CostFunction combines turning angle, a
 * margin penalty, node cost and a reference factor from the injected calculator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;

using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Extensions.MathNet;
using SyveRia.Interfaces;
using SyveRia.Interfaces.AStar;
using SyveRia.Interfaces.Factories;
using SyveRia.Internals.Algorithms.AStar;
using SyveRia.Internals.Algorithms.AStar.Enums;
using SyveRia.Models;
using MoreLinq;

namespace SyveRia.Services.AStar.StaticCells
{
    public class CellRouteFinderService : ICellRouteFinderService<SpaceGridNode>
    {
        private readonly McRoutingOptions options;
        private readonly SpaceGrid _grid;
        private readonly IGridIndex _endPtGridPosition;
        private readonly List<IGridIndex> _endPtGridSecPositions;
        private readonly IReferenceFactorCalculator _referenceFactorCalculator;
        private readonly IRoomFinder _roomFinder;

        /// <summary>
        /// Nodes already offered to the search; it is never cleared, so a node is offered only on
        /// its first discovery.
        /// </summary>
        private readonly HashSet<SpaceGridNode> alreadyUsed;
        private readonly DateTime startTime;
        /// <summary>
        /// Exponent for the summed bias funnels; it is static, so every instance shares it.
        /// </summary>
        private static double biasMultiplier = 1.3;
        /// <summary>
        /// Per bias: the point with the lowest weighted distance so far, its raw distance, and that
        /// lowest value (Funnel); null when no biases are given.
        /// </summary>
        private Dictionary<IRoutingBias, (Point3D LocationPt, double DistanceUsed, double Funnel)> biases;

        public CellRouteFinderService(SpaceGrid grid, IGridIndex startPosition, IGridIndex endPtGridPosition,
            List<IGridIndex> endPtGridSecPositions, List<IRoutingBias> routingBiases,
            IReferenceFactorCalculator referenceFactorCalculator, List<AutoRouterRoom> rooms, McRoutingOptions options)
        {
            // At least one end must exist: a main end position or a non-empty list of secondary
            // ones.
            if (endPtGridPosition == null)
            {
                if (endPtGridSecPositions == null || !endPtGridSecPositions.Any())
                {
                    throw new ArgumentException("If endPtGridPosition is not given, then endPtGridSecPositions must have items.");
                }
            }

            this.options = options;
            _grid = grid;
            _endPtGridPosition = endPtGridPosition;
            _endPtGridSecPositions = endPtGridSecPositions;
            _referenceFactorCalculator = referenceFactorCalculator;
            var roomFinderFactory = SyveRiaModule.Container.Resolve<IRoomFinderFactory>();
            _roomFinder = roomFinderFactory.Create(rooms);
            alreadyUsed = new HashSet<SpaceGridNode>();
            startTime = DateTime.Now;
            if (options != null)
            {
                // A zero or near-zero starting direction skips the blocking.
                if (options.StartingDirection.Length > 0.001)
                {
                    var startPointNode = grid.GetNodeAbsolutePos(startPosition);
                    var point = startPointNode.ToPoint3D();
                    var startDirection = options.StartingDirection;
                    startDirection = startDirection.Normalize().ToVector3D();
                    startDirection = startDirection.ScaleBy(grid.GridLength);
                    // Steps one grid length back from the start. For example, direction (2,0,0)
                    // with grid length 50 normalizes to (1,0,0), scales to (50,0,0) and moves the
                    // point 50 units toward -X.
                    point = point.Move(startDirection.Negate());
                    var backCellIndex = grid.GetNodeAtAbsolutePosition(point.ToPoint3());
                    // Near the grid border the back cell may lie outside the grid and is then not
                    // blocked.
                    if (grid.IsIndexInsideGrid(backCellIndex))
                    {
                        alreadyUsed.Add(grid.GetNodeAtPos(backCellIndex));
                    }
                }
            }
            InitBiases(routingBiases);
        }

        private void InitBiases(List<IRoutingBias> routingBiases)
        {
            if (routingBiases != null && routingBiases.Count > 0)
            {
                biases = new Dictionary<IRoutingBias, (Point3D LocationPt, double DistanceUsed, double Funnel)>();
                foreach (var routingBias in routingBiases)
                {
                    // Distance and funnel start at infinity so the first scored point always
                    // replaces them.
                    biases.Add(routingBias, (routingBias.LocationPoint.Point3D, double.PositiveInfinity, double.PositiveInfinity));
                }
            }
        }
        
        /// <summary>
        /// Returns the summed funnels raised to biasMultiplier, or 0 without biases. Each bias
        /// scores the point as Manhattan distance times Factor, divided by an alignment factor, and
        /// keeps the lowest score seen. Example with Factor 1, distance 200 and InlineFactor 0.5:
        /// an unaligned point gives 200/0.5 = 400, and a point aligned in X and Y gives 200/(2*0.5)
        /// = 200.
        /// </summary>
        private double UpdateBiasesAndGetCurrentBiasDistance(Point3D point)
        {
            if (biases == null) return 0;
            double cost = 0;
            // Keys are copied with ToList because entries are replaced inside the loop.
            foreach (IRoutingBias rb in biases.Keys.ToList())
            {
                var curr = biases[rb];
                var target = rb.LocationPoint.Point3D;
                var diff = point - target;
                var distance = (float)(Math.Abs(diff.X) + Math.Abs(diff.Y) + Math.Abs(diff.Z));
                var newF = rb.Factor * distance;
                double inStreamFactor = 1;
                // The third argument is an absolute tolerance: X and Y both within 100.01 of the
                // bias location count as in line, whatever Z is.
                if (Precision.AlmostEqual(diff.X, 0, 100.01) &&
                    Precision.AlmostEqual(diff.Y, 0, 100.01))
                {
                    inStreamFactor = 2;
                }
                else if (rb.Directions != null && rb.Directions.Count > 0)
                {

                    // A direction counts when the offset lies within 10 degrees of it or of its
                    // opposite; inStreamFactor then runs from 1 (no direction matches) to 2 (every
                    // direction matches).
                    var inlineRoutes = rb.Directions.Count(dir =>
                    {
                        var angleDegrees = diff.AngleTo(dir).Degrees;
                        return Math.Abs(angleDegrees - Math.Round(angleDegrees / 180) * 180) < 10;
                    });
                    inStreamFactor = 1 + ((double)inlineRoutes / rb.Directions.Count);
                }

                inStreamFactor *= rb.InlineFactor;
                newF /= (float)inStreamFactor;
                // Only a better point replaces the stored entry; a worse point still adds the best
                // funnel stored so far.
                if (newF < curr.Funnel)
                {
                    curr = (point, distance, newF);
                    biases[rb] = curr;
                }

                cost += curr.Funnel;
            }
            return Math.Pow(cost, biasMultiplier);
        }

        private double GetManhattanDistance(Point3D point1, Point3D point2)
        {
            var pd = point2 - point1;
            return pd.ManhattanDistance();
        }

        public void AddNodeFunction(SpaceGridNode currentNode, bool makesTurn)
        {
            // Absolute point of the node, or default when it has no position.
            var currentPointSet = (currentNode?.Position != null) ? _grid.GetNodeAbsolutePos(currentNode.Position).ToPoint3D() : default;
            if (currentNode?.Position != null)
            {
                // Requires options.PathsToFollow to hold at least one path, since Last throws on
                // an empty list.
                var lastPath = options.PathsToFollow.Last();
                // Appends the point only if the path is empty or its last point is more than 1
                // unit away, so a spot already at the path's end is not added again.
                if (!lastPath.Path.Any() || lastPath.Path.Last().DistanceTo(currentPointSet) > 1)
                {
                    options.PathsToFollow.Last().Path.Add(_grid.GetNodeAbsolutePos(currentNode.Position).ToPoint3D());
                }
            }
        }

        public void NeighborFunction(SpaceGridNode currentNode, SpaceGridNode previousNode,
            AStarSearch.Step<SpaceGridNode> neighbors, int iteration)
        {
            _grid.GetNeighboringNodes(currentNode.Position, options.Angles.HasFlag(AllowedAngles.Only45))
                .Where(neighborNode => !alreadyUsed.Contains(neighborNode) &&
                                       !(neighborNode.Position.Equals(previousNode?.Position)))
                .ForEach(neighborNode =>
                {
                    alreadyUsed.Add(neighborNode);
                    neighbors(neighborNode);
                });
        }

        public float HeuristicFunction(SpaceGridNode currentNode, int iteration)
        {
            // A value already stored on the node is returned as is, and such a call does not
            // update the biases.
            if (currentNode.HeuristicValue != null) return currentNode.HeuristicValue.Value;
            var distanceInt = int.MaxValue;
            if (_endPtGridPosition != null)
            {
                distanceInt = _endPtGridPosition.DistanceTo(currentNode.Position);
            }
            else
            {
                // Without a main end, the nearest secondary end gives the distance.
                distanceInt = _endPtGridSecPositions.Select(endPtGridPos => endPtGridPos.DistanceTo(currentNode.Position)).Min();
            }
            // Grid distance becomes length units, e.g. 4 cells at grid length 50 give 200.
            var distance = (float)(distanceInt * _grid.GridLength);
            var currentNodePointOriginal = _grid.GetNodeAbsolutePos(currentNode.Position).ToPoint3D();
            // A custom heuristic replaces the bias term, so the biases are then not updated.
            if (options.CustomHeuristicFunction != null)
            {
                distance = options.CustomHeuristicFunction(distance, currentNodePointOriginal);
            }
            else
            {
                double biasAvg = UpdateBiasesAndGetCurrentBiasDistance(currentNodePointOriginal);
                distance += (float)biasAvg;
            }
            
            return distance;
        }

        public (float, bool) CostFunction(SpaceGridNode from, SpaceGridNode to, (int x, int y, int z) previousDir)
        {
            var dir = to.Position.GetDirection(from.Position);
            // A zero previous direction marks the first step. The code then uses the starting
            // direction cast to ints, or, without a starting direction, the step direction itself,
            // so the first step counts as straight.
            bool isNoPreviousDir = previousDir.x == 0 && previousDir.y == 0 && previousDir.z == 0;
            bool isNoStartingDirection =
                Precision.AlmostEqual(options.StartingDirection.X, 0) &&
                Precision.AlmostEqual(options.StartingDirection.Y, 0) &&
                Precision.AlmostEqual(options.StartingDirection.Z, 0);
            (int x, int y, int z) realPreviousDir =
                (isNoPreviousDir)
                    ? (isNoStartingDirection
                        ? dir
                        : ((int)options.StartingDirection.X, (int)options.StartingDirection.Y,
                            (int)options.StartingDirection.Z))
                    : previousDir;
            var angle = GetTurningAngle(realPreviousDir, dir);
            var cost = (float) 1;
            var mustBeEvaluated = true;
            bool mustBeConsideredTurn;

            // 0 degrees costs 1. 45, 60 and 90 degrees cost Angle90Cost and count as a turn. 135
            // and 180 degrees cost 1000000. Any other angle throws.
            switch (angle)
            {
                case 0:
                    cost = 1;
                    mustBeEvaluated = false;
                    mustBeConsideredTurn = false;
                    break;
                case 45:
                case 60:
                    cost = (float) options.Angle90Cost;
                    mustBeConsideredTurn = true;
                    break;
                case 90:
                    cost = (float) options.Angle90Cost;
                    mustBeConsideredTurn = true;
                    break;
                case 135:
                case 180:
                    cost = 1000000;
                    mustBeEvaluated = false;
                    mustBeConsideredTurn = false;
                    break;
                default:
                    throw new ArgumentException($"Not supported angle {angle}");
            }

            // Only turns are checked. If half a cell plus 0.01 is below RoutingMargin and half the
            // previous step's length plus 0.01 is below it too, the cost is multiplied by
            // ObstacleCostFactor. Example with grid length 50, margin 40 and an axis-aligned
            // previous step: 25.005 < 40 and 25.01 < 40, so the factor applies.
            if (mustBeEvaluated && (_grid.GridLength + 0.01) / 2 < options.RoutingMargin &&
                Math.Sqrt(Math.Pow(previousDir.z, 2) + Math.Pow(previousDir.y, 2) + Math.Pow(previousDir.x, 2)) *
                _grid.GridLength / 2 +
                0.01 <
                options.RoutingMargin)
            {
                cost = cost * (float)options.ObstacleCostFactor;
            }

            // Distance in cells to the nearest end, taking the smaller of secondary and main; the
            // constructor check ensures int.MaxValue is always replaced.
            var distance = (_endPtGridSecPositions != null && _endPtGridSecPositions.Any())
                ? _endPtGridSecPositions.Select(endPtGridPos => endPtGridPos.DistanceTo(to.Position)).Min()
                : int.MaxValue;
            if (_endPtGridPosition != null)
            {
                distance = Math.Min(distance, _endPtGridPosition.DistanceTo(to.Position));
            }
            var distanceToGoal = distance * _grid.GridLength;
            var referenceFactor = _referenceFactorCalculator.GetReferencePathFactor(options,
                _grid.GetNodeAbsolutePos(to.Position).ToPoint3Int(), _grid.GridLength / 2, _roomFinder, distanceToGoal);
            // The calculator's value is scaled by 1/100, so 100 leaves the cost unchanged.
            referenceFactor /= 100;

            // Impassable nodes get a flat 100000. Example: a straight one-cell step with node cost
            // 1, grid length 50 and reference 100 gives 1*1*50*1*1 = 50.
            return ((to.IsPassable)
                ? (float) (cost * to.Cost * _grid.GridLength * from.Position.DistanceTo(to.Position) * referenceFactor)
                : 100000, mustBeConsideredTurn);
        }

        public GraphSearchStatus CheckFunction(SpaceGridNode currentNode)
        {
            var ts = DateTime.Now - startTime;
            // Elapsed time counts from construction, with 600 s when MaxTimeSeconds is null; once
            // the limit passes, Break is returned before the goal is tested.
            if (ts > TimeSpan.FromSeconds(options.MaxTimeSeconds ?? 600))
            {
                return GraphSearchStatus.Break;
            }
            if (GoalFunction(currentNode))
                return GraphSearchStatus.Goal;
            return GraphSearchStatus.Continue;
        }

        public bool GoalFunction(SpaceGridNode currentNode)
        {
            // A stored IsEndNode flag overrides the position comparison.
            if (currentNode.IsEndNode != null)
            {
                return currentNode.IsEndNode.Value;
            }
            // A distance below 0.01 means the same grid index as an end.
            if ((_endPtGridPosition != null && _endPtGridPosition.DistanceTo(currentNode.Position) < 0.01) ||
             (_endPtGridSecPositions != null &&
              _endPtGridSecPositions.Any(endPtGridPos => endPtGridPos.DistanceTo(currentNode.Position) < 0.01)))
            {
                return true;
            }
            return false;
        }

        private int GetTurningAngle((int x, int y, int z) dir1, (int x, int y, int z) dir2)
        {
            var v1 = new Vector3D(dir1.x, dir1.y, dir1.z);
            var v2 = new Vector3D(dir2.x, dir2.y, dir2.z);

            // Rounded to whole degrees so the exact cases in CostFunction's switch can match.
            return (int) Math.Round(v1.AngleTo(v2).Degrees,0);
        }
    }
}
