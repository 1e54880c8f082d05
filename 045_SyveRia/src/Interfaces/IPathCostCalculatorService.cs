using System.Collections.Generic;

using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Total path cost; per-cell costs are appended to pathCellCosts as a side output.
    /// </summary>
    public interface IPathCostCalculatorService
    {
        /// <summary>
        /// Calculates path cost.
        /// </summary>
        /// <param name="path">Path of locations.</param>
        /// <param name="data">BB data.</param>
        /// <param name="pathCellCosts">Captured path cell costs.</param>
        /// <returns>Cost of the path.</returns>
        double GetPathCost(List<Int2> path, HamiltonianBbAlgorithmData data, List<double> pathCellCosts);
    }
}
