/*
 * Returns a room's wall cells, given the pipe distance and the outside and external wall cells
 * already found.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using SyveRia.Models.Geometry;
    using UnderfloorHeating.Common.Models;

    public interface IWallCellService
    {
        HashSet<Int2> GetWallCells(RoomDimensionData roomDimensionData, double pipeDistance, HashSet<Int2> outsideCells, HashSet<Int2> externalWallCells);
    }
}
