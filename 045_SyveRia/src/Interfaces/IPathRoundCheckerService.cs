using System.Collections.Generic;
using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    /// <summary>
    /// Decides whether the fill should switch to following the path it already laid.
    /// </summary>
    public interface IPathRoundCheckerService
    {
        /// <summary>
        /// Check if the path left (no pipe space for full reference path) to follow.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="neighbors"></param>
        /// <param name="data">Used data for according values.</param>
        /// <returns>(round bool)</returns>
        bool InferUseOfFollowPath(List<Int2> path, List<Int2> neighbors, HamiltonianBbAlgorithmData data);
    }
}
