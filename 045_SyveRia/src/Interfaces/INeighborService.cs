using System.Collections.Generic;

using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Neighbor lookup over the free cell set for the fill.
    /// </summary>
    public interface INeighborService
    {
        /// <summary>
        /// Gets all the reachable neighbors.
        /// </summary>
        /// <param name="path">Current path list.</param>
        /// <param name="available">Free cells</param>
        /// <param name="data">BB object in use</param>
        /// <returns>Neighbors</returns>
        List<Int2> GetOrderedNeighbors(HamiltonianBbAlgorithmData data, List<Int2> path, HashSet<Int2> available);

        /// <summary>
        /// Gets free neighbors.
        /// </summary>
        /// <param name="node">Node</param>        
        /// <param name="available">Available cells</param>
        /// <param name="data">Hamiltonian BB data</param>
        /// <param name="n_neighbors">Number of neighbors</param>
        /// <returns></returns>
        List<Int2> GetFreeNeighbors(Int2 node, HashSet<Int2> available, HamiltonianBbAlgorithmData data, int n_neighbors = 4);

        /// <summary>
        /// Gets the neighbor on desired location, if free.
        /// </summary>
        /// <param name="node">Source node</param>
        /// <param name="dir">Direction for adjacent cell.</param>
        /// <param name="available">Free cells</param>
        /// <param name="data">Hamiltonian BB data</param>
        /// <returns></returns>
        Int2 GetFreeNeighbor(Int2 node, Int2 dir, HashSet<Int2> available, HamiltonianBbAlgorithmData data);

        /// <summary>
        /// Gets reachability info for given items
        /// </summary>
        /// <param name="neighbors">Neighbors</param>
        /// <param name="freeCells">Free cells</param>
        /// <param name="data">BB data</param>
        /// <returns></returns>
        (List<float> ReachabilityValues, bool AllInPathLoop) GetReachablilityInfo(List<Int2> neighbors, HashSet<Int2> freeCells, HamiltonianBbAlgorithmData data);
    }
}
