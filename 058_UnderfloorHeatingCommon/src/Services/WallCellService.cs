/*
 * Collects the grid cells of a room that lie along its walls, skipping cells already listed as
 * outside or external wall. A cell counts in any of three cases: its box touches a room edge, it
 * sits in row 0 or column 0, or a 4-neighbour outside cell's box touches a room edge. Each room
 * edge is turned into a polygon before it is tested against a cell box.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models.Geometry;
using SyveRia.Utils.MathNet;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    public class WallCellService : IWallCellService
    {
        public HashSet<Int2> GetWallCells(RoomDimensionData roomDimensionData, double pipeDistance, HashSet<Int2> outsideCells, HashSet<Int2> externalWallCells)
        {
            var wallCells = new HashSet<Int2>();
            for (var x = 0; x < roomDimensionData.Width; x++)
            {
                for (var y = 0; y < roomDimensionData.Height; y++)
                {
                    var cell = ((x, y));
                    var isOutsideCell = outsideCells.Contains(cell);
                    var isExternalWallCell = externalWallCells.Contains(cell);
                    var cellBox = roomDimensionData.GetCellBox(x, y, pipeDistance, 0);
                    // The direct geometry test runs first; the row and neighbour checks below run
                    // only when it fails.
                    var isWallCell = !isOutsideCell && !isExternalWallCell && RoomLineIntersectsWithCell(cellBox, roomDimensionData);

                    if (!isOutsideCell && !isExternalWallCell && !isWallCell)
                    {
                        // Cells in row 0 or column 0 are marked without any geometry test.
                        if (y == 0 || x == 0)
                        {
                            isWallCell = true;
                        }
                        else
                        {
                            var neighborCells = new List<Int2> { (x + 1, y), (x, y + 1), (x - 1, y), (x, y - 1) };
                            // An outside neighbour whose box meets a room edge makes this inside
                            // cell a wall cell.
                            var adjacentOutsideCells = neighborCells.Where(nextCell => outsideCells.Contains(nextCell));
                            isWallCell = adjacentOutsideCells.Any(nextCell => RoomLineIntersectsWithCell(roomDimensionData.GetCellBox(nextCell.X, nextCell.Y, pipeDistance, 0), roomDimensionData));
                        }
                    }

                    if (isWallCell)
                    {
                        wallCells.Add(cell);
                    }
                }
            }

            return wallCells;
        }

        /// <summary>
        /// Builds a polygon from each room edge with GetPipeSegmentAsPolygon (arguments 20 and 1)
        /// and returns true at the first one that overlaps the cell box. A room with no edges gives
        /// false.
        /// </summary>
        private static bool RoomLineIntersectsWithCell(Polygon2D cellBox, RoomDimensionData roomDimensionData)
        {
            return roomDimensionData.RoomArea.Edges.Select(roomLine =>
            {
                return GeometryHelpers.GetPipeSegmentAsPolygon(new Point3D(roomLine.StartPoint.X, roomLine.StartPoint.Y, 0), new Point3D(roomLine.EndPoint.X, roomLine.EndPoint.Y, 0), 20, 1).Item1;
            }).Any(roomLinePolygon => GeometryHelpers.PolygonsIntersect(cellBox, roomLinePolygon));
        }
    }
}
