/*
 * Classifies a grid cell by what it lies near and turns that classification into a cell value.
 * GetCellPosition sets one CellPosition flag for each condition that holds: near a wall, near the
 * path, near an obstacle, near an external wall, or in the extended external wall area.
 * GetCellValueFromPosition then adds one routing parameter for each set flag. The extended-area
 * flag is the exception: it uses the per-cell value from the data. The helpers also test
 * 4-neighbour adjacency and give a unit step direction.
 */
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Extensions;
using MoreLinq.Extensions;
using SyveRia.Models.Geometry;

namespace SyveRia.Services
{
    public class CellService : ICellService
    {
        public double GetCellValueFromPosition(CellPosition cellPosition, Int2 cell, HamiltonianBbAlgorithmData data)
        {
            var cellValue = 0d;

            // Flags add up independently. A cell that is near both an obstacle and a wall gets
            // both values, and a cell with no flags gets 0.
            if (cellPosition.HasFlag(CellPosition.NearObstacle))
            {
                cellValue += data.RoutingControlParams.ObstacleNeighborCellValue;
            }

            if (cellPosition.HasFlag(CellPosition.NearPath))
            {
                cellValue += data.RoutingControlParams.PathNeighborCellValue;
            }

            if (cellPosition.HasFlag(CellPosition.NearWall))
            {
                cellValue += data.RoutingControlParams.WallCellValue;
            }

            if (cellPosition.HasFlag(CellPosition.NearExternalWall))
            {
                cellValue += data.RoutingControlParams.ExternalWallCellValue;
            }

            if (cellPosition.HasFlag(CellPosition.InExtendedExternalWallArea))
            {
                // This uses the same per-cell value whose positivity sets this flag in
                // IsInExtendedExternalWallArea.
                cellValue += data.GetExtendedExternalWallAreaCellValue(cell);
            }

            return cellValue;
        }

        public CellPosition GetCellPosition(Int2 coordinate, List<Int2> path, HamiltonianBbAlgorithmData data)
        {
            // The result starts as Normal and flags are OR-combined, so a cell can carry several
            // at once.
            var position = CellPosition.Normal;
            if (IsNearWall(coordinate, data))
            {
                position |= CellPosition.NearWall;
            }

            if (IsNearPath(coordinate, path, data))
            {
                position |= CellPosition.NearPath;
            }

            if (IsNearObstacle(coordinate, data))
            {
                position |= CellPosition.NearObstacle;
            }

            if (IsNearExternalWall(coordinate, data))
            {
                position |= CellPosition.NearExternalWall;
            }

            if (IsInExtendedExternalWallArea(coordinate, data))
            {
                position |= CellPosition.InExtendedExternalWallArea;
            }

            return position;
        }

        private bool IsInExtendedExternalWallArea(Int2 coordinate, HamiltonianBbAlgorithmData data)
        {
            return data.GetExtendedExternalWallAreaCellValue(coordinate).MeaningfullyGreaterThan(0);
        }

        private bool IsNearPath(Int2 coordinate, List<Int2> path, HamiltonianBbAlgorithmData data)
        {
            // Nearness to the path counts only when path following is in use and the path has at
            // least two cells.
            if (path.Count < 2) return false;
            if (!data.PathFollowingIsInUse) return false;
            var neighbors = data.Grid.GetNeighbors(coordinate, HamiltonianBbAlgorithmData.NeighbourhoodType.VonNeumann);
            // The path's last cell is removed from the four von Neumann neighbours. Touching only
            // the current path end therefore does not mark the cell; only earlier path cells do.
            var neighbourPathCells = neighbors.Except(path.TakeLast(1)).ToList();
            return neighbourPathCells.Any(_cell => path.Contains(_cell));
        }

        public bool PointIsNearPoint(Int2 p1, Int2 p2)
        {
            // This is true only for orthogonal neighbours at distance 1; diagonal cells and the
            // same cell give false.
            return (System.Math.Abs(p1.X - p2.X) == 1 && p1.Y - p2.Y == 0) || (System.Math.Abs(p1.Y - p2.Y) == 1 && p1.X - p2.X == 0);
        }

        public Int2 GetDirFromPoints(Int2 startPt, Int2 endPt)
        {
            var dirX = endPt.X - startPt.X;
            // Each axis is reduced to its sign, so (2,3) to (5,1) gives (1,-1).
            dirX = dirX != 0 ? dirX / System.Math.Abs(dirX) : 0;
            var dirY = endPt.Y - startPt.Y;
            dirY = dirY != 0 ? dirY / System.Math.Abs(dirY) : 0;
            return new Int2(dirX, dirY);
        }

        private bool IsNearExternalWall(Int2 coordinate, HamiltonianBbAlgorithmData data)
        {
            return data.CellsNearExternalWalls.Contains(coordinate);
        }

        private bool IsNearObstacle(Int2 coordinate, HamiltonianBbAlgorithmData data)
        {
            // Only orthogonally adjacent obstacles count; an obstacle on the cell itself does not.
            return data.Obstacles.Any(o => PointIsNearPoint(coordinate, o));
        }

        private bool IsNearWall(Int2 coordinate, HamiltonianBbAlgorithmData data)
        {
            return data.NearWallCoordinates.Contains(coordinate);
        }
    }
}
