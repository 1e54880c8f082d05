/*
 * Turns obstacles into grid cells, each tagged with a diagonal flag and a positioning type, using
 * room dimensions, pipe distance and the outside, external wall and wall cell sets.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using SyveRia.Enums;
    using SyveRia.Models;
    using SyveRia.Models.Geometry;
    using UnderfloorHeating.Common.Models;

    public interface IObstacleCellService
    {
        List<(Int2 cell, bool isDiagonal, ObstaclePositioningType obstacleType)> GetObstacleCells(RoomDimensionData roomDimensionData, double pipeDistance, HashSet<Int2> outsideCells, HashSet<Int2> externalWallCells, HashSet<Int2> wallCells, List<Obstacle> obstacles);
    }
}
