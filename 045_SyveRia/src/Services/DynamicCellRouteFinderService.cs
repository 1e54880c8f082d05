/*
 * Supplies the callbacks an A* search uses to route a pipe through integer grid cells: neighbor
 * generation, heuristic, step cost, time and goal checks, and conversion of the found node path
 * into pipe parts. Each node carries a cell, a travel direction and a normal, and from a node the
 * route either steps straight ahead or makes a right-angle bend. Obstacles are expanded once in
 * the constructor and passed to the cost calculator on every step. Reset must run before each
 * search, since it creates the visited-cell set and starts the clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.AStar;
using SyveRia.Models;
using SyveRia.Models.Collisions;
using SyveRia.Models.Geometry;
using SyveRia.Models.Piping;
using SyveRia.Services.Collisions;
using SyveRia.Services.Geometry;
using SyveRia.Internals.Algorithms.AStar;
using SyveRia.Internals.Algorithms.AStar.Enums;
using SyveRia.Utilities;
using MathNet.Numerics;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using MoreLinq;

namespace SyveRia.Services
{

    /// <summary>
    /// This uses .Net implementation of A* algorithm
    /// </summary>
    internal class DynamicCellRouteFinderService : ICellRouteFinderService<DynamicAStartSearchNode>
    {
        /// <summary>
        /// Length of a straight step in cells; it is also both bend offsets, so a bend advances
        /// this far along the old direction and this far along the new one.
        /// </summary>
        private readonly int _forwardDistance;
        private readonly IDynamicCostCalculator _dynamicCostCalculator;
        private readonly IDynamicPositionChecker _dynamicPositionChecker;
        private readonly Vector3D _startingDirection;
        private readonly double _radiusPerDiameter;
        private readonly List<Point3<int>> _endPoints;
        private readonly AutoRouterSpace _space;
        private readonly McRoutingOptions _options;
        /// <summary>
        /// Obstacles with footprint and vertical range already grown by the pipe clearance, built
        /// once and passed to the cost calculator on every step.
        /// </summary>
        private readonly List<(Obstacle obstacle, Polygon2D obstaclePolygon, double min_z, double max_z)> _obstacles;
        /// <summary>
        /// Cells already offered to the search during the current run, so each cell is offered at
        /// most once; null until Reset.
        /// </summary>
        private HashSet<Point3<int>> _alreadyUsed;


        private DateTime _startTime;

        public DynamicCellRouteFinderService(
            IDynamicCostCalculator dynamicCostCalculator,
            IDynamicPositionChecker dynamicPositionChecker,
            int forwardDistance,
            Vector3D startingDirection,
            List<Point3<int>> endPoints,
            double radiusPerDiameter,
            AutoRouterSpace space,
            McRoutingOptions options
            )
        {
            _startingDirection = startingDirection;
            _forwardDistance = forwardDistance;
            _endPoints = endPoints;
            _radiusPerDiameter = radiusPerDiameter;
            _space = space;
            _dynamicCostCalculator = dynamicCostCalculator;
            _dynamicPositionChecker = dynamicPositionChecker;
            _options = options;

            // Clearance from an obstacle surface to the pipe axis. For example, PipeSize 20 and
            // ObstacleOffset 5 give 15.
            double distFromObstacle = options.PipeSize / 2 + options.ObstacleOffset;
            _obstacles = space.Obstacles.Select(obstacle => {
                var obstaclePolygon = obstacle.GetOffsetPolygon2D(distFromObstacle);
                // The vertical extent grows by the same clearance: Position.Z 100, Size.Z 40 and
                // clearance 15 give 65 to 135.
                double min_z = obstacle.Position.Z - obstacle.Size.Z / 2 - distFromObstacle;
                double max_z = obstacle.Position.Z + obstacle.Size.Z / 2 + distFromObstacle;

                return (obstacle, obstaclePolygon, min_z, max_z);
            }).ToList();
        }

        public void Reset()
        {
            // Without this call NeighborFunction fails on the null set, and CheckFunction has no
            // start time to measure from.
            _alreadyUsed = new HashSet<Point3<int>>();
            _startTime = DateTime.Now;
        }

        public void NeighborFunction(
            DynamicAStartSearchNode currentNode, DynamicAStartSearchNode previousNode,
            AStarSearch.Step<DynamicAStartSearchNode> neighbors, int iter)
        {
            /// Special movements

            (double dX, double dY) = GetBendDimensions(_options.PipeSize, _radiusPerDiameter);

            var currentPos = currentNode.Point.ToPoint3D();

            var dirInfos = new List<(Vector3D direction, Vector3D normal)>();

            var zAxis = new Vector3D(0, 0, 1);
            var dirToNegativeZ = new Vector3D(0, 0, -1);

            // A direction with almost no vertical part counts as horizontal. It may turn left or
            // right about z, keeping an upward normal, or turn up or down, taking the reversed or
            // the current direction as the new normal.
            if (Math.Abs(currentNode.Direction.Z) < 0.01)
            {
                dirInfos.Add((currentNode.Direction.Rotate(zAxis, Angle.FromDegrees(90)), zAxis));
                dirInfos.Add((currentNode.Direction.Rotate(zAxis, Angle.FromDegrees(-90)), zAxis));

                dirInfos.Add((zAxis, currentNode.Direction.Rotate(zAxis, Angle.FromDegrees(180))));
                dirInfos.Add((dirToNegativeZ, currentNode.Direction));
            }
            else {
                // For a vertical direction, the normal is rotated about z by each quarter turn,
                // giving four horizontal exits with an upward normal.
                new int[] { 0, 90, 180, 270}.ForEach((angle) =>
                {
                    dirInfos.Add((currentNode.Normal.Rotate(zAxis, Angle.FromDegrees(angle)), zAxis));
                });
            }

            var specialNeighbors = dirInfos.Select((info) =>
            {
                var inDirection = currentNode.Direction;
                var outDirection = info.direction;

                // The bend cell lies dX along the incoming direction, then dY along the outgoing
                // one. For example, forward distance 10 at (0,0,0), heading +x and turning to +z,
                // gives (10,0,10).
                var dE = currentPos + dX * inDirection;
                dE += dY * outDirection;

                return new DynamicAStartSearchNode
                {
                    Point = dE.ToPoint3Int(),
                    Direction = outDirection,
                    Normal = info.normal
                };
            }).ToList();

            var dirCurrentPos = currentPos + _forwardDistance * currentNode.Direction;
            var neighborSearchNodes = new List<DynamicAStartSearchNode>
            {
                new DynamicAStartSearchNode
                {
                    Point = dirCurrentPos.ToPoint3Int(),
                    Direction = currentNode.Direction,
                    Normal = currentNode.Normal
                },

            }
            .Concat(specialNeighbors);

            // A candidate is offered only if its cell is unvisited and the checker accepts it. It
            // is marked visited before the callback, so duplicate cells among these candidates are
            // dropped too.
            neighborSearchNodes
                .Where((neighborNode) => {
                    return !_alreadyUsed.Contains(neighborNode.Point) && _dynamicPositionChecker.IsPositionPossible(neighborNode.Point, _space);
                })
                .ToList()
                .ForEach((neighborNode) => {
                    _alreadyUsed.Add(neighborNode.Point);
                    neighbors(neighborNode);
                });
        }

        /// <summary>
        /// Distance to the nearest end point; Min throws on an empty list, so at least one end
        /// point is required.
        /// </summary>
        public float HeuristicFunction(DynamicAStartSearchNode currentNode, int iteration)
        {
            // just find the distance to the closest end point
            var distances = _endPoints.Select(endPt => endPt.ToPoint3D().DistanceTo(currentNode.Point.ToPoint3D()));
            return (float)distances.Min();
        }


        public (float, bool) CostFunction(DynamicAStartSearchNode from, DynamicAStartSearchNode to, (int, int, int) previousDir)
        {
            var turningCost = GetTurningCost(to, from, _options.Angle90Cost);
            var (positionCost, costFactor) = _dynamicCostCalculator.GetToPositionCost(to.Point, from.Point, _space, _options, _obstacles);

            (double dX, double dY) bendDimensions = GetBendDimensions(_options.PipeSize, _radiusPerDiameter);

            // A factor above 1.1 marks a turn, which is charged dX + dY (twice the forward
            // distance); otherwise one forward step is charged. For example, with angle90Cost 2,
            // forward distance 10 and both calculator values 1, a turn costs 40 and a straight
            // step costs 10.
            var bendLength = turningCost > 1.1 ? bendDimensions.dX + bendDimensions.dY : _forwardDistance;

            var pathCost = (float)(costFactor * turningCost * positionCost * bendLength);
            return (pathCost, turningCost.AlmostEqual(1));
        }

        public GraphSearchStatus CheckFunction(DynamicAStartSearchNode currentNode)
        {
            var timePassed = DateTime.Now - _startTime;
            // The limit is MaxTimeSeconds, or 600 when unset. It is checked before the goal, so a
            // goal reached too late reports Break.
            if (timePassed > TimeSpan.FromSeconds(_options.MaxTimeSeconds ?? 600))
            {
                return GraphSearchStatus.Break;
            }

            if (GoalFunction(currentNode))
            {
                return GraphSearchStatus.Goal;
            }

            return GraphSearchStatus.Continue;
        }

        public bool GoalFunction(DynamicAStartSearchNode currentNode){
            var minDist = _endPoints.Select(endPt => endPt.ToPoint3D().DistanceTo(currentNode.Point.ToPoint3D())).Min();

            // A node arrives within 1.5 forward steps of any end point, but never less than 15.
            // Forward distance 4 gives 6, which is raised to 15; forward distance 20 gives 30.
            var maxDistance = _forwardDistance * 1.5;

            maxDistance = Math.Max(maxDistance, 15);
            return _endPoints.Any(endPt => endPt.ToPoint3D().DistanceTo(currentNode.Point.ToPoint3D()) <= maxDistance);
        }
        /// <summary>
        /// Both offsets equal the forward distance, whatever arguments are passed.
        /// </summary>
        private (double dX, double dY) GetBendDimensions(double diameter, double radiusPerDiameter, int bendAngle = 90)
        {
            return (_forwardDistance, _forwardDistance);
        }


        public List<IPipeworkPart> GetPipeParts(IEnumerable<DynamicAStartSearchNode> pathNodes, double pipeSize)
        {
            // Consecutive nodes are paired, so n nodes give n - 1 parts, and an empty or
            // single-node path gives none.
            var pairedPathNodes = pathNodes.Pairwise((firstNode, secondNode) => (firstNode, secondNode)).ToList();
            var pipeParts = new List<IPipeworkPart>();
            var (dX, dY) = GetBendDimensions(pipeSize, _radiusPerDiameter);

            pairedPathNodes.ForEach((nodePair) => {
                // Directions are compared with a tolerance of 0.01, so any real right-angle change
                // gives a bend and keeping the direction gives a segment.
                if (!nodePair.firstNode.Direction.Equals(nodePair.secondNode.Direction, 0.01))
                {
                    pipeParts.Add(new PipeBend(nodePair.firstNode.Point.ToPoint3Double(), nodePair.firstNode.Direction, nodePair.secondNode.Point.ToPoint3Double(), nodePair.secondNode.Direction));
                }
                else {
                    pipeParts.Add(new PipeSegment {
                        StartPoint = nodePair.firstNode.Point.ToPoint3Double(),
                        EndPoint = nodePair.secondNode.Point.ToPoint3Double()
                    });
                }
            });

            return pipeParts;
        }

        private int GetTurningAngle(Vector3D vec1, Vector3D vec2)
        {
            // Rounded so the switch in GetTurningCost matches whole degrees; 89.6 becomes 90.
            double value = vec1.AngleTo(vec2).Degrees;
            return (int)Math.Round(value, 0);
        }




        private double GetTurningCost(DynamicAStartSearchNode to, DynamicAStartSearchNode from, double angle90Cost)
        {
            
            var curDir = to.Direction;
            // A null parent, as on the first step, is compared against the starting direction.
            var parentDir = from?.Direction ?? _startingDirection;
            var angle = GetTurningAngle(parentDir, curDir);

            float cost = 1f;
            float turnCost = (float)angle90Cost;
            // Straight costs 1, a reversal costs 180, and every other angle costs angle90Cost.
            switch (angle)
            {
                case 0:
                    cost = 1f;
                    break;
                case 45:
                case 60:
                case 135:
                    cost = turnCost;
                    break;
                case 90:
                    cost = turnCost;
                    break;
                case 180:
                    cost = 180f;
                    break;
                default:
                    cost = turnCost;
                    break;
            }
            return cost;
        }

        /// <summary>
        /// The point one gridLength step from startPt along currentDir.
        /// </summary>
        private Point3<double> GetIntersectionPt(Point3<double> startPt, Vector3D currentDir, double gridLength)
        {
            return (startPt.ToPoint3D() + gridLength * currentDir).ToPoint3();
        }
    }
}
