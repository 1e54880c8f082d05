/*
 * Supplies the A* callbacks for a search over a DynamicGrid: neighbors, step cost, heuristic, goal
 * test and a time limit. Neighbors are handed out once each through the alreadyUsed set. The step
 * cost multiplies a turning cost, the collision and region costs from the injected calculator, and
 * the step distance. Grid indices are turned into rounded integer world points before the
 * calculator sees them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.AStar;
using SyveRia.Internals.Algorithms.AStar;
using SyveRia.Internals.Algorithms.AStar.Enums;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MoreLinq;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Services.AStar.StaticCells
{
    internal class DynamicRouteFinderServices : ICellRouteFinderService<GridIndex>
    {
        private IDynamicCostCalculator _dynamicCostCalculator { get; }
        private DynamicGrid _dynamicGrid { get; }
        private AutoRouterSpace _space { get; }
        private GridIndex _startPtGridPos { get; }
        private List<GridIndex> _endPtGridPositions { get; }
        private List<(Obstacle, Polygon2D, double, double)> _obstacles { get; }
        private McRoutingOptions options { get; set; }

        /// <summary>
        /// Filled by NeighborFunction and never cleared, so each grid index is offered to the
        /// search once, whichever node reaches it first.
        /// </summary>
        private HashSet<GridIndex> alreadyUsed { get; set; }
        private DateTime startTime { get; }

        public DynamicRouteFinderServices(IDynamicCostCalculator dynamicCostCalculator,
            DynamicGrid dynamicGrid, GridIndex startPtGridPos,
            List<GridIndex> endPtGridPositions, AutoRouterSpace space, List<(Obstacle, Polygon2D, double, double)> obstacles, McRoutingOptions options)
        {
            this._dynamicCostCalculator = dynamicCostCalculator;
            this.options = options;
            this._dynamicGrid = dynamicGrid;
            this._startPtGridPos = startPtGridPos;
            this._endPtGridPositions = endPtGridPositions;
            this._space = space;
            this._obstacles = obstacles;
            alreadyUsed = new HashSet<GridIndex>();
            startTime = DateTime.Now;
        }

        public void NeighborFunction(GridIndex currentNode, GridIndex previousNode,
            AStarSearch.Step<GridIndex> neighbors, int iter)
        {
            _dynamicGrid.Neighbors(currentNode, options.Angles.HasFlag(AllowedAngles.Only45))
                .Where(neighborNode => !alreadyUsed.Contains(neighborNode)
                )
                .ForEach(neighborNode =>
                {
                    alreadyUsed.Add(neighborNode);
                    neighbors(neighborNode);
                });
        }

        public float HeuristicFunction(GridIndex currentNode, int iteration)
        {
            return (float)(_endPtGridPositions.Select(endPtGridPos =>
                                                 endPtGridPos.DistanceTo(_startPtGridPos)).Min() *
                                             _dynamicGrid.GridLength);
        }

        public (float, bool) CostFunction(GridIndex from, GridIndex to, (int, int, int) previousDir)
        {
            var toPos = GetPointIntFromGridPos(to);
            var fromPos = GetPointIntFromGridPos(from);
            var turningCost = (float)GetTurningCost(to, @from, previousDir);
            // Both costs come from the calculator, using the space and obstacles given at
            // construction.
            var (collisionCost, regionGridCost) =
                _dynamicCostCalculator.GetToPositionCost(toPos, fromPos, _space, options, _obstacles);
            var distance = from.DistanceTo(to);
            // Example: region cost 1, turning cost 2.5, collision cost 2 and distance 1 give 5.
            // The flag is true only when the turning cost is 1, that is for straight steps.
            return ((float)(regionGridCost * turningCost * collisionCost * distance), Precision.AlmostEqual(turningCost, 1.0));
        }

        public Point3<int> GetPointIntFromGridPos(GridIndex nodePos)
        {
            Point3<double> absolutePos = _dynamicGrid.GetNodeAbsolutePos(nodePos);
            // Convert.ToInt32 rounds to the nearest integer with halves going to even, e.g. 12.5
            // gives 12 and 13.5 gives 14.
            int x = Convert.ToInt32(absolutePos.X);
            int y = Convert.ToInt32(absolutePos.Y);
            int z = Convert.ToInt32(absolutePos.Z);
            return new Point3<int>(x, y, z);
        }

        public GraphSearchStatus CheckFunction(GridIndex currentNode)
        {
            var ts = DateTime.Now - startTime;
            // Elapsed time counts from construction, with 600 s when MaxTimeSeconds is null; the
            // limit is tested before the goal.
            if (ts > TimeSpan.FromSeconds(options.MaxTimeSeconds ?? 600))
            {
                return GraphSearchStatus.Break;
            }
            if (GoalFunction(currentNode))
                return GraphSearchStatus.Goal;
            return GraphSearchStatus.Continue;
        }

        public bool GoalFunction(GridIndex currentNode)
        {
            // A node is a goal when it matches any end index, a distance below 0.01 meaning equal;
            // an empty end list never matches.
            if (_endPtGridPositions.Any(endPtGridPos => endPtGridPos.DistanceTo(currentNode) < 0.01))
            {
                return true;
            }
            return false;
        }

        private double GetTurningCost(GridIndex to, GridIndex from, (int x, int y, int z) previousDir)
        {
            var dir = to.GetDirection(from);
            // On the first step the zero previous direction falls back to the step direction,
            // which gives angle 0 and cost 1.
            bool isNoPreviousDir = previousDir.x == 0 && previousDir.y == 0 && previousDir.z == 0;
            (int x, int y, int z) realPreviousDir = (isNoPreviousDir)
                ? dir
                : previousDir;
            var angle = GetTurningAngle(realPreviousDir, dir);
            var cost = 1f;
            // Only 0, 45, 60, 90, 135 and 180 degrees are accepted; other angles throw here.
            // Also, 45, 60 and 135 degrees cost more (3) than 90 degrees (2.5).
            switch (angle)
            {
                case 0:
                    cost = 1;
                    break;
                case 45:
                case 60:
                case 135:
                    cost = 3;
                    break;
                case 90:
                    cost = 2.5f;
                    break;
                // A full reversal costs 180, the highest turning cost here.
                case 180:
                    cost = 180;
                    break;
                default:
                    throw new ArgumentException($"Not supported angle {angle}");
            }

            return cost;
        }

        private int GetTurningAngle((int x, int y, int z) dir1, (int x, int y, int z) dir2)
        {
            var v1 = new Vector3D(dir1.x, dir1.y, dir1.z);
            var v2 = new Vector3D(dir2.x, dir2.y, dir2.z);

            // Rounded to whole degrees so the exact switch cases match, e.g. (1,0,0) against
            // (1,1,0) gives 45.
            return (int)Math.Round(v1.AngleTo(v2).Degrees,0);
        }
    }
}
