/*
 * Collects the grid coordinates of cells whose point lies outside the room's inner polygon. It
 * walks all Width × Height cells and gets each cell's point at the given pipe spacing, passing
 * true as the last argument. Every (x, y) whose point InsidePolygon does not enclose goes into the
 * returned set.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using System.Collections.Generic;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    public class OutsideCellService : IOutsideCellService
    {
        public HashSet<Int2> GetOutsideCells(RoomDimensionData roomDimensionData, double pipeDistance)
        {
            var insidePolygon = roomDimensionData.InsidePolygon;
            var outsideCells = new HashSet<Int2>();

            for (int x = 0; x < roomDimensionData.Width; x++)
            {
                for (int y = 0; y < roomDimensionData.Height; y++)
                {
                    var cellPt = roomDimensionData.GetCellPtAt(x, y, pipeDistance, true);
                    if (!insidePolygon.EnclosesPoint(cellPt))
                        outsideCells.Add((x, y));
                }
            }

            return outsideCells;
        }
    }
}
