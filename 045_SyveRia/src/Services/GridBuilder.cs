/*
 * Builds the routing grid for one request from a space, a start point, a target and routing
 * options. Obstacles are limited to the search area, and obstacles made from the followed
 * reference paths are added unless the pipe follows at the center. The resulting set drives the
 * grid parameters and the SpaceGrid. It then resolves the start node, the target's grid position
 * if reachable, and the grid positions of the target's near-field points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Interfaces.AStar;
using SyveRia.Models;
using SyveRia.Models.AStar.Grid;
using SyveRia.Models.Grid;
using SyveRia.Utils.MathNet;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models.Geometry;

namespace SyveRia.Services
{
    public class GridBuilder : IGridBuilder
    {
        private readonly IReferencePathObstacleMaker _referencePathObstacleMaker;
        private readonly ISpaceGridParamsProvider _spaceGridParamsProvider;
        private readonly IRoomFinderFactory _roomFinderFactory;

        public GridBuilder(IReferencePathObstacleMaker referencePathObstacleMaker, ISpaceGridParamsProvider spaceGridParamsProvider, IRoomFinderFactory roomFinderFactory)
        {
            _referencePathObstacleMaker = referencePathObstacleMaker;
            _spaceGridParamsProvider = spaceGridParamsProvider;
            _roomFinderFactory = roomFinderFactory;
        }

        public SpaceRoutingGrid CreateSpaceGrid(AutoRouterSpace space, Point3<double> start, IRoutingTarget target, McRoutingOptions options)
        {
            try
            {
                var roomFinder = _roomFinderFactory.Create(space.Rooms);
                // Clearance equals half the pipe size plus the obstacle offset, e.g. pipe 100 and
                // offset 20 give 70.
                var offset = options.PipeSize / 2 + options.ObstacleOffset;
                // Every obstacle is kept when the search area is missing or has no vertices;
                // otherwise only those whose 2D polygon intersects it.
                var keptObstacles = space.Obstacles.Where(obstacle => space?.SearchArea?.Vertices?.Any() != true || GeometryHelpers.PolygonsIntersect(space.SearchArea, obstacle.Polygon2D)).ToList();
                // Center following adds no path obstacles, and null path entries are skipped
                // before conversion.
                List<Obstacle> referencePathObstacles = options.FollowPathPosition == FollowPathPosition.Center ? null : _referencePathObstacleMaker.GetAsObstacles(options.PathsToFollow?.Where(p => p != null).Select(p => p.Path), options.PipeSize, offset, options.ObstacleOffset, 10); //safety offset small and const
                if (referencePathObstacles != null)
                {
                    keptObstacles = keptObstacles.Concat(referencePathObstacles).ToList();
                }

                // Grid parameters see the filtered obstacles plus any reference-path obstacles, so
                // both shape the grid.
                var gridParams = _spaceGridParamsProvider.GetSpaceGridParams(space, options, keptObstacles);
                var grid = new SpaceGrid(gridParams);

                var startPtGridPosition = grid.GetNodeAtAbsolutePosition(start);
                var startNode = grid.GetNodeAtPos(startPtGridPosition);
                // An unreachable target leaves this position null, and routing then relies on the
                // end positions below.
                var targetPtGridPosition = target.IsReachable ? grid.GetNodeAtAbsolutePosition(target.LocationPoint.Point.ToPoint3()) : null;

                // End positions are the target's near-field points, generated with the space's
                // grid length and room finder, each mapped to a grid index.
                var endPtGridPos = target.GetNearFieldPointSet(space.GridLength, roomFinder)
                                            .GetAllPoints()
                                            .Select(pos => grid.GetNodeAtAbsolutePosition(pos.Point.ToPoint3())).ToList<IGridIndex>();

                return new SpaceRoutingGrid { Grid = grid, StartNode = startNode, StartPtGridPosition = startPtGridPosition, EndPtGridPositions = endPtGridPos, TargetPtGridPosition = targetPtGridPosition };
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }


    }
}
