/*
 * Contract that routes from a list of sample outputs and shared parameters and returns one
 * combined router result.
 */
namespace UfhRoute2DViewer.Interfaces
{
    using System.Collections.Generic;
    using MLUfhRoutingLibrary.Models;
    using UnderfloorHeating.Common.Models;

    public interface IUnderFloor2DTotalRouter
    {
        UnderfloorHeatingRouterResult Route(
            List<MLSampleOutput> routingParams, BranchAndBoundRouteParameters parameters);
    }
}
