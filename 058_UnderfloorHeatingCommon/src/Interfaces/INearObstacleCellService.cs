/*
 * Finds cells near obstacles from room dimensions, outside cells and the tagged obstacle cells,
 * and returns them together with wall and external wall cell sets of the same types as the inputs.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using SyveRia.Enums;
    using SyveRia.Models.Geometry;
    using UnderfloorHeating.Common.Models;

    public interface INearObstacleCellService
    {
        (HashSet<Int2> cellsNearObstacles, HashSet<Int2> wallCells, HashSet<Int2> externalWallCells) GetNearObstacleCells(RoomDimensionData roomDimensionData, HashSet<Int2> outsideCells, HashSet<Int2> externalWallCells, HashSet<Int2> wallCells, List<(Int2 cell, bool isDiagonal, ObstaclePositioningType obstacleType)> obstacleCells);
    }
}
