/*
 * Sums the per-cell areas along a path. Cells with no area entry add 0, and repeated cells count
 * once for each time they appear.
 */
using SyveRia.Interfaces;
using SyveRia.Models;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Models.Geometry;

namespace SyveRia.Services
{
    public class CoveredAreaCalculatorService : ICoveredAreaCalculatorService
    {
        public double CalculatePathCoveredArea(List<Int2> path, HamiltonianBbAlgorithmData data)
        {
            return path.Sum(p => data.CellAreas.ContainsKey(p) ? data.CellAreas[p] : 0);
        }
    }
}
