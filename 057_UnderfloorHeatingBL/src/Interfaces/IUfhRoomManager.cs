/*
 * Answers questions about a named room inside a space. These are whether it has external walls,
 * the largest external wall width, its enter and return points, and the points near its external
 * walls.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Interfaces;
using SyveRia.Models;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IUfhRoomManager
    {
        bool RoomHasExternalWalls(AutoRouterSpace? space, string roomName);
        double GetMaxExternalWallWidth(AutoRouterSpace? space, string roomName);

        (Point3D roomEnterFeedingPipeSupply, List<Point3D> roomReturnPoints) GetRoomEnterAndReturnPoints(AutoRouterSpace space, string roomName, double distanceBetweenPipes, List<Point3D> feedingPipeRouteSupply);

        List<List<Point3D>> GetRoomPointsNearExternalWalls(
            AutoRouterSpace space,
            string roomName,
            double maxExternalWallDepth,
            double distanceFromWallEdge, IAbsolutePointToAbsoluteCellMidPointConverter pointConverter, double height);

        /// <summary>
        /// Unlike the queries above, this one takes the room object directly rather than a space
        /// and a room name, and it works with 2D points.
        /// </summary>
        List<Point2D> GetRoomReturnPoints(AutoRouterRoom room, double distanceBetweenPipes, List<Point2D> path);

    }
}
