using MathNet.Spatial.Euclidean;

using System.Collections.Generic;

using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Branch and bound Hamiltonian fill between given grid points.
    /// </summary>
    public interface IHamiltonianBbAlgorithm
    {
        /// <summary>
        ///      Goes around / between given points.
        /// </summary>
        /// <param name="points">Points to go between.</param>
        /// <param name="nrUsedPoints">How many points to skip from start and end to be considered.</param>
        /// <returns>Hamiltonian route and the areas between the points.</returns>
        List<(double cost, List<Int2> path)> HamiltonianBbCrossAndReturn(
            List<Int2> points,
            int nrUsedPoints = 1,
            bool useDeployedVersion = false);

        /// <summary>
        ///      Goes between the given points.
        /// </summary>
        /// <param name="points">Points to go between.</param>
        /// <param name="nrUsedPoints">How many points to skip from start and end to be considered.</param>
        List<(double cost, List<Int2> path)> HamiltonianBbCross(
          List<Int2> points,
          int nrUsedPoints = 1);
    }
}
