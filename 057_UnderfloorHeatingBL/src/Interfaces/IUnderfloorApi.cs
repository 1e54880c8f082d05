/*
 * Asynchronous API over rooms that lists the available room shapes and returns a shape string for
 * a room and its obstacles. It also finds the routing parameters that match a room, optionally
 * limited to a count.
 */
using SyveRia.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IUnderfloorApi
    {

        Task<List<RoomShapeInfo>> GetAvailableRoomShapes();

        Task<string> GetRoomShapeAsync(
            AutoRouterRoom room,
            List<Obstacle> obstacles,
            string testRoomShape = null);

        Task<List<RoutingParameters>> GetMatchingParametersAsync(
            bool isRowInstallation,
            AutoRouterRoom room,
            List<Obstacle> obstacles,
            int? maxCount);
    }
}
