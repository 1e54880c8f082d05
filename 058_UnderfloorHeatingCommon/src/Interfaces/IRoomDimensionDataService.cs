/*
 * Builds RoomDimensionData for a room from its external walls, wall distance, pipe distance, start
 * and entering points and the double row flag.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using MathNet.Spatial.Euclidean;
    using SyveRia.Models;
    using UnderfloorHeating.Common.Models;

    public interface IRoomDimensionDataService
    {
        RoomDimensionData GetRoomDimensions(AutoRouterRoom room, List<ExternalWall> externalWalls, double distanceFromWall, double pipeDistance, Point2D startPoint, Point2D enteringPoint, bool isDoubleRow);
    }
}
