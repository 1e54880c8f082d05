using SyveRia.Models;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRouteParameterCombinationsService
    {
        /// <summary>
        /// Lists every routing parameter combination within the cell value limit, each paired with
        /// its path-follow-after-one-round flag (always false for a row installation).
        /// </summary>
        List<(RoutingParameters Parameters, bool PathFollowAfterOneRound)> GetAllCombinations(
            int maxValueForCellValues,
            bool isForRowInstallation,
            bool useObstacleValues,
            bool hasExternalWalls);
    }
}
