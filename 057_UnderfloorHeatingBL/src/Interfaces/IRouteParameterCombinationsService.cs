using SyveRia.Models;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRouteParameterCombinationsService
    {
        /// <summary>
        /// Lists every routing parameter combination within the cell value limit, each paired with
        /// a flag.
        /// </summary>
        List<(RoutingParameters Parameters, bool IsForRowInstallation)> GetAllCombinations(
            int maxValueForCellValues,
            bool isForRowInstallation,
            bool useObstacleValues,
            bool hasExternalWalls);
    }
}
