/*
 * Derives SpaceGridParams for a space from routing options and a list of obstacles.
 */
using SyveRia.Models;
using SyveRia.Models.AStar.Grid;

using System.Collections.Generic;

namespace SyveRia.Interfaces.AStar
{
    public interface ISpaceGridParamsProvider
    {
        SpaceGridParams GetSpaceGridParams(AutoRouterSpace space, McRoutingOptions options, List<Obstacle> obstacles);
    }
}
