using System.Collections.Generic;

using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Sums the area a candidate path covers so a fill can be compared with the minimum coverage.
    /// </summary>
    public interface ICoveredAreaCalculatorService
    {
        /// <summary>
        /// Calculates the total covered area of the path.
        /// </summary> 
        /// <param name="path">Path coordinates</param>
        /// <param name="data">Shared data relevant to Hamiltrian BB Algorithm.</param>
        /// <returns></returns>
        double CalculatePathCoveredArea(List<Int2> path, HamiltonianBbAlgorithmData data);
    }
}
