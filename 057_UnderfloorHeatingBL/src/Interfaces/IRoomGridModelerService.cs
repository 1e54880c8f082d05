/*
 * Builds boolean grid models of a room: a single model, or several keyed by string when they are
 * generated for a given obstacle size.
 */
using SyveRia.Models;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRoomGridModelerService
    {
        List<List<bool>> GetRoomGridModel(AutoRouterRoom room);

        public Dictionary<string, List<List<bool>>> GetRoomGridModelsWithGenerate(
            AutoRouterRoom room,
            (int width, int height) obstacleSize);

    }
}
