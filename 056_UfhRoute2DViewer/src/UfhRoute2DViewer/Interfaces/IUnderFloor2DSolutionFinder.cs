/*
 * Contract that takes a list of sample outputs plus one shared set of branch-and-bound parameters
 * and returns the heating solutions found.
 */
namespace UfhRoute2DViewer.Interfaces
{
    using System.Collections.Generic;
    using MLUfhRoutingLibrary.Models;
    using UnderfloorHeating.Common.Models;

    public interface IUnderFloor2DSolutionFinder
    {
        List<UnderfloorHeatingSolution>
            FindSolutions(
                List<MLSampleOutput> routingParams,
                BranchAndBoundRouteParameters parameters);
    }
}
