/*
 * Finds a pipe route by running A* over a prebuilt grid, from one start index toward one or more
 * end indices. The constructor inflates every obstacle once into a 2D footprint and a Z range,
 * each grown by half the pipe size plus the obstacle offset. FindShortestRoute bundles the cost
 * calculator, grid, space, inflated obstacles and options into a services object for the search.
 * It then maps the returned grid indices to absolute points and turns each pair of consecutive
 * points into a straight segment or a bend. A failed search yields an empty part list and isValid
 * false.
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Internals.Algorithms.AStar;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Piping;
using SyveRia.Services.AStar.StaticCells;
using MoreLinq;

// ReSharper disable RedundantTypeArgumentsOfMethod

namespace SyveRia.Services
{
    public class DynamicCellRouteFinder : IRouteFinder
    {
        private readonly AutoRouterSpace _space;
        private readonly IDynamicCostCalculator _dynamicCostCalculator;
        private readonly List<(Obstacle obstacle, Polygon2D polygon2D, double minZ, double maxZ)> _obstacles;
        private readonly DynamicGrid _dynamicGrid;
        private readonly GridIndex _startPtGridPos;
        private readonly List<GridIndex> _endPtGridPositions;

        public DynamicCellRouteFinder(IDynamicCostCalculator dynamicCostCalculator, DynamicGrid dynamicGrid, GridIndex startPtGridPos, List<GridIndex> endPtGridPositions, AutoRouterSpace space, McRoutingOptions options)
        {
            _dynamicCostCalculator = dynamicCostCalculator;
            _dynamicGrid = dynamicGrid;
            _startPtGridPos = startPtGridPos;
            _endPtGridPositions = endPtGridPositions;
            _space = space;
            // Clearance from an obstacle's surface to the pipe centre. For example, PipeSize 100
            // and ObstacleOffset 50 give 100.
            var distFromObstacle = options.PipeSize / 2 + options.ObstacleOffset;
            // Position is treated as the obstacle's centre. For example, Z 1000, Size.Z 400 and
            // clearance 100 give minZ 700 and maxZ 1300.
            _obstacles = space.Obstacles.Select(obstacle => (obstacle: obstacle, polygon2D: obstacle.GetOffsetPolygon2D(distFromObstacle), minZ: obstacle.Position.Z - obstacle.Size.Z / 2 - distFromObstacle, maxZ: obstacle.Position.Z + obstacle.Size.Z / 2 + distFromObstacle)).ToList();
        }

        public (bool isValid, double pathLength, List<IPipeworkPart> path) FindShortestRoute(McRoutingOptions options)
        {
            var services = GetDynamicRouteFinderServices(_dynamicCostCalculator, _dynamicGrid, _startPtGridPos, _endPtGridPositions, _space, _obstacles, options);
            // A null path means no route was found. actualCost is returned as is in either case.
            var path = AStarSearch.Search(_startPtGridPos, services, out float actualCost);

            // A null path becomes an empty point sequence, so GetPipeParts returns an empty list
            // and no special case is needed here.
            var pathPoints = path?.Select(gridPos => _dynamicGrid.GetNodeAbsolutePos(gridPos)) ?? Enumerable.Empty<Point3<double>>();
            var pipeParts = GetPipeParts(pathPoints, _dynamicGrid.GridLength);
            return (path != null, actualCost, pipeParts);
        }

        private DynamicRouteFinderServices GetDynamicRouteFinderServices(
            IDynamicCostCalculator dynamicCostCalculator,
            DynamicGrid dynamicGrid,
            GridIndex startPtGridPos,
            List<GridIndex> endPtGridPositions,
            AutoRouterSpace space,
            List<(Obstacle obstacle, Polygon2D polygon2D, double minZ, double maxZ)> obstacles,
            McRoutingOptions options)
        {
            return new DynamicRouteFinderServices(dynamicCostCalculator, dynamicGrid, startPtGridPos, endPtGridPositions, space, obstacles, options);
        }

        private List<IPipeworkPart> GetPipeParts(IEnumerable<Point3<double>> pathPts, double gridLength)
        {
            // Pairwise turns n points into n-1 consecutive pairs, so a path with fewer than two
            // points gives no pairs.
            var pathPairwise = pathPts.Pairwise((firstPt, secondPt) => (firstPt: firstPt, secondPt: secondPt)).ToList();
            if (!pathPairwise.Any())
                return new List<IPipeworkPart>();

            // The first pair is always a straight segment, and its direction becomes the reference
            // for detecting turns.
            var pipeParts = new List<IPipeworkPart> { new PipeSegment { StartPoint = pathPairwise.First().firstPt, EndPoint = pathPairwise.First().secondPt } };
            var currentEndPt = pathPairwise.First().secondPt.ToPoint3D();
            var currentDir = currentEndPt - pathPairwise.First().firstPt.ToPoint3D();

            pathPairwise.Skip(1).ForEach(lineSegment =>
            {
                var segmentDir = lineSegment.secondPt.ToPoint3D() - lineSegment.firstPt.ToPoint3D();
                // When the direction changes, a PipeBend spans the whole segment instead of a
                // PipeSegment, and the new direction becomes the reference. For example, steps
                // along (1,0,0), (1,0,0) and then (0,1,0) give segment, segment, bend.
                if (!segmentDir.IsParallelTo(currentDir, 0.0000000001))
                {
                    pipeParts.Add(new PipeBend(lineSegment.firstPt, currentDir, lineSegment.secondPt, segmentDir));
                    currentDir = segmentDir;
                }
                else
                {
                    pipeParts.Add(new PipeSegment { StartPoint = lineSegment.firstPt, EndPoint = lineSegment.secondPt });
                }

                currentEndPt = lineSegment.secondPt.ToPoint3D();
            });
            return pipeParts;
        }

        /// <summary>
        /// Steps gridLength times currentDir from startPt. Unit lengths therefore come only from
        /// currentDir's magnitude.
        /// </summary>
        private Point3<double> GetIntersectionPt(Point3<double> startPt, Vector3D currentDir, double gridLength)
        {
            return (startPt.ToPoint3D() + gridLength * currentDir).ToPoint3();
        }
    }
}
