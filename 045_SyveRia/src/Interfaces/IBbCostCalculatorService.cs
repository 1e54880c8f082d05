using System.Collections.Generic;

using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Turn cost for the branch and bound area fill.
    /// </summary>
    public interface IBbCostCalculatorService
    {
        /// <summary>
        /// Gets turn cost from last location in the grid.
        /// </summary>
        /// <param name="path">Path with grid locations</param>
        /// <param name="data">Data object for this BB calculation</param>
        /// <returns>Turn counter</returns>
        double GetTurnCostFromLast(List<Int2> path, HamiltonianBbAlgorithmData data);
    }
}
