/*
 * Spreads obstacle cells into their neighbourhoods. For each obstacle cell, the surrounding cells,
 * up to eight and clipped to the grid, go into wallCells for edge and encroachment obstacles, or
 * into a new near-obstacle set for center obstacles. Neighbours that are already outside, external
 * wall, wall or obstacle cells are skipped. The wallCells and externalWallCells sets passed in are
 * changed in place and returned, with obstacle cells removed.
 */
using SyveRia.Enums;
using SyveRia.Models.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    public class NearObstacleCellService : INearObstacleCellService
    {
        public (HashSet<Int2> cellsNearObstacles, HashSet<Int2> wallCells, HashSet<Int2> externalWallCells) GetNearObstacleCells(
            RoomDimensionData roomDimensionData, HashSet<Int2> outsideCells, HashSet<Int2> externalWallCells, HashSet<Int2> wallCells, List<(Int2 cell, bool isDiagonal, ObstaclePositioningType obstacleType)> obstacleCells)
        {
            var cellsNearObstacles = new HashSet<Int2>();

            obstacleCells.ForEach((obstacleInfo) =>
            {
                var obstacleCell = obstacleInfo.cell;
                // Clamping keeps the 3x3 window inside the grid. An obstacle at (0,0) only visits
                // (0,0), (0,1), (1,0) and (1,1).
                int left = Math.Max(obstacleCell.X - 1, 0);
                int right = Math.Min(obstacleCell.X + 1, roomDimensionData.Width - 1);
                int bottom = Math.Max(obstacleCell.Y - 1 , 0);
                int top = Math.Min(obstacleCell.Y + 1, roomDimensionData.Height - 1);
                
                for (int x = left; x <= right; x++)
                {
                    for (int y = bottom; y <= top; y++)
                    {
                        var neighborCell = (x, y);

                        // wallCells grows during the loop, so a cell added for an earlier obstacle
                        // is skipped by later ones. It is then never placed in cellsNearObstacles
                        // as well.
                        if (neighborCell == obstacleCell || outsideCells.Contains(neighborCell) || externalWallCells.Contains(neighborCell) || wallCells.Contains(neighborCell) ||
                            obstacleCells.Any(cInfo => cInfo.cell.Equals(neighborCell)))
                            continue;

                        switch (obstacleInfo.obstacleType)
                        {
                            case ObstaclePositioningType.Edge:
                                wallCells.Add(neighborCell);
                                break;
                            case ObstaclePositioningType.Encroachment:
                                wallCells.Add(neighborCell);
                                break;
                            case ObstaclePositioningType.Center:
                                cellsNearObstacles.Add(neighborCell);
                                break;
                            default:
                                // An unknown positioning type throws, and any cells already added
                                // to wallCells stay there.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            });

            // The loop never adds obstacle cells itself, so these removals only clear obstacle
            // cells that were in the sets passed in.
            wallCells.ExceptWith(obstacleCells.Select(o => o.cell)); // Remove obstacle cells from wall cells
            externalWallCells.ExceptWith(obstacleCells.Select(o => o.cell)); // Remove obstacle cells from external wall cells
            return (cellsNearObstacles, wallCells, externalWallCells);
        }
    }
}
