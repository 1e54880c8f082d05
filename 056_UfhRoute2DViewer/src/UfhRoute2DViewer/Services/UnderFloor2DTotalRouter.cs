/*
 * Times one solution search and packs its solutions, the grid and the elapsed time into a single
 * result.
 */
using System.Collections.Generic;
using System.Diagnostics;
using MLUfhRoutingLibrary.Models;
using UfhRoute2DViewer.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UfhRoute2DViewer.Services
{
    public class UnderFloor2DTotalRouter : IUnderFloor2DTotalRouter
    {
        private readonly IUnderFloor2DSolutionFinder _underFloorSolutionFinder;

        public UnderFloor2DTotalRouter(IUnderFloor2DSolutionFinder underFloorSolutionFinder)
        {
            _underFloorSolutionFinder = underFloorSolutionFinder;
        }

        public UnderfloorHeatingRouterResult Route(List<MLSampleOutput> mlSampleParams, BranchAndBoundRouteParameters parameters)
        {
            // The stopwatch starts just before the search, so TotalTimeMs covers only
            // FindSolutions.
            var sw = Stopwatch.StartNew();
            var solutions = _underFloorSolutionFinder.FindSolutions(mlSampleParams, parameters);
            // Grid comes straight from the input parameters, and the elapsed time is read only
            // after FindSolutions returns.
            return new UnderfloorHeatingRouterResult { Solutions = solutions, Grid = parameters.Grid, TotalTimeMs = sw.ElapsedMilliseconds };
        }
    }
}
