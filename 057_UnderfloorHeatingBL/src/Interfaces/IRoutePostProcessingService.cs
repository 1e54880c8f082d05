/*
 * Changes the router result it is given: it removes zig-zag patterns and corrects wall distances.
 */
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRoutePostProcessingService
    {
        void RemoveZigZagPatterns(BranchAndBoundRouterResult result);

        /// <summary>
        /// The Try variant reports success as a bool; both variants back up the original by
        /// default.
        /// </summary>
        public bool TryFixWallDistances(BranchAndBoundRouteParameters parameters, BranchAndBoundRouterResult result, bool backupOriginal = true);

        public void FixWallDistances(BranchAndBoundRouteParameters parameters, BranchAndBoundRouterResult result, bool backupOriginal = true);

    }
}
