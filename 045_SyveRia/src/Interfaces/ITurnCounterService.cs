using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;

using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Counts route turns with a cost for adjacent turns.
    /// </summary>
    public interface ITurnCounterService
    {
        /// <summary>
        /// Count number of turns.
        /// </summary>
        /// <param name="factorForAdjacentTurns">Cost of 90 degree turn</param>
        /// <param name="routeInGridCells">Route with grid cells</param>
        /// <param name="grid">Traveling salesman grid with 2d grid info</param>
        /// <returns>Information about route turns.</returns>
        TurnCountInfo CountTurns(double factorForAdjacentTurns, List<Int2> routeInGridCells, TravelingSalesManGrid2D grid);
    }
}
