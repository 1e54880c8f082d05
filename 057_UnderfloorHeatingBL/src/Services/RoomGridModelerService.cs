/*
 * Produces boolean occupancy matrices of a room grid, where true marks a cell that is inside the
 * room and free of obstacles. Grids come from the injected builder with zero spacing parameters
 * and the room's holes as obstacles. Extra obstacle cells are then added to each grid. The
 * generating method returns a baseline model plus one model for each placement of a rectangular
 * obstacle block.
 */
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public class RoomGridModelerService : IRoomGridModelerService
    {
        private readonly ITravelingSalesManGridBuilder _gridBuilder;

        public RoomGridModelerService(ITravelingSalesManGridBuilder gridBuilder)
        {
            _gridBuilder = gridBuilder;
        }
        public Dictionary<string, List<List<bool>>> GetRoomGridModelsWithGenerate(AutoRouterRoom room, (int width, int height) obstacleSize)
        {
            // Sizes of zero or less throw an ArgumentException with no message.
            if (obstacleSize.height <= 0 || obstacleSize.width <= 0) { throw new ArgumentException(); }
            var rtModels = new Dictionary<string, List<List<bool>>>();

            // Generate grid model with no obstacles
            var gridNoObstacles = this.CreateRoomGrid(room, new List<Int2>());
            var gridNoObstaclesModel = GetRoomGridModel(gridNoObstacles);
            rtModels["No_obstacles"] = gridNoObstaclesModel;

            // Generate grid model with 1 obstacle
            // placed at all possible positions

            for (int height = 0; height < gridNoObstacles.Height; height++)
            {
                for (int width = 0; width < gridNoObstacles.Width; width++)
                {
                    // The block covers width..width+w-1 and height..height+h-1. For example, size
                    // (2,1) at (3,0) gives (3,0) and (4,0). Cells already blocked or outside the
                    // region are filtered out, so blocks near edges are clipped.
                    var obstaclePositions = Enumerable.Range(0, obstacleSize.width).SelectMany(cx =>
                            Enumerable.Range(0, obstacleSize.height).Select(cy =>
                                new Int2(width + cx, height + cy)))
                        .Where(c => gridNoObstacles.HasObstacle(c) == false && gridNoObstacles.IsInsideRegion(c))
                        .ToList();
                    // Placements that cover no free inside cell are skipped, so not every cell
                    // gets a dictionary entry.
                    if (obstaclePositions.Any())
                    {
                        // Each placement rebuilds the grid from the room so that obstacles never
                        // accumulate between placements.
                        var gridModel = GetRoomGridModel(this.CreateRoomGrid(room, obstaclePositions));
                        rtModels[$"Obstacle_at_{width}_{height}"] = gridModel;
                    }
                }
            }
            return rtModels;
        }

        public List<List<bool>> GetRoomGridModel(AutoRouterRoom room)
        {
            return GetRoomGridModel(
                this.CreateRoomGrid(room, new List<Int2>()) );
        }

        private List<List<bool>> GetRoomGridModel(TravelingSalesManGrid2D grid)
        {
            // The matrix has Height+2 rows, with all-false rows at the top and bottom. It has
            // Width+1 columns, including a false first column but no right padding column. For
            // example, a 3×2 grid gives 4 rows of 4 values.
            var rows = new List<List<bool>>();

            // Add outside zero row
            rows.Add(Enumerable.Repeat(false, grid.Width + 1).ToList());
            // Rows run from the highest y down to 0, so the first data row is the top of the room.
            for (var height = grid.Height - 1; height >= 0; height--)
            {
                var row = Enumerable.Range(0, grid.Width)
                    .Select(width => grid.HasObstacle(new Int2(width, height)) == false
                                && grid.IsInsideRegion(new Int2(width, height))
                    ).ToList();
                row.Insert(0, false);
                rows.Add(row);
            }
            // Add outside zero row
            rows.Add(Enumerable.Repeat(false, grid.Width  +1).ToList());
            return rows;
        }

        private TravelingSalesManGrid2D CreateRoomGrid(AutoRouterRoom room, List<Int2> obstacleCells)
        {
            var holesObstacles = room.Holes?.Select(hole =>
            {
                // Each hole becomes an INNER obstacle built with fixed numeric arguments.
                return Obstacle.FromPolygon(hole, SyveRia.Enums.ObstacleType.INNER, 500, -500, 100);
            })?.ToList() ?? new List<Obstacle>();

            // Spacing values are zero so that the grid reflects only the room shape, holes and
            // added cells.
            var pipe_dist = 0;
            var cold_area_dist = 0;
            var disatanceFromWall = 0;
            var leftBottomRelativeZero = MathNet.Spatial.Euclidean.Point2D.Origin;
            var absoluteZero = MathNet.Spatial.Euclidean.Point2D.Origin;
            var gridBuilder = this._gridBuilder;

            var userParams = new UserParameters()
            {
                DistanceFromWall = disatanceFromWall,
                PipeDistance = pipe_dist,
                ColdAreaDistance = cold_area_dist,
                ThickerPipingNearExternalWall = false,
            };
            var grid = gridBuilder.BuildGrid(room, holesObstacles, leftBottomRelativeZero, absoluteZero, new List<Common.Models.ExternalWall>(), new SyveRia.Models.RoutingParameters(), userParams);
            // Extra obstacle cells are added after the build, on top of any that the builder
            // placed.
            obstacleCells.ForEach(cell => grid.CellsWithObstacles.Add(cell));
            return grid;
        }
    }
}
