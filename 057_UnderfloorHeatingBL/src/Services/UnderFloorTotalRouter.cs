/*
 * Runs the solution search for the given routing parameters and room entry point, then wraps the
 * solutions, the grid taken unchanged from the parameters and the elapsed time in one result.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Models;
using SyveRia.Models;
using MathNet.Spatial.Euclidean;

namespace UnderfloorHeating.BL.Services
{
    public class UnderFloorTotalRouter : IUnderFloorTotalRouter
    {
        private readonly IUnderFloorSolutionFinder _underFloorSolutionFinder;

        public UnderFloorTotalRouter(IUnderFloorSolutionFinder underFloorSolutionFinder)
        {
            _underFloorSolutionFinder = underFloorSolutionFinder;
        }

        public async Task<UnderfloorHeatingRouterResult> RouteAsync(
            List<RoutingParameters> routingParams,
            BranchAndBoundRouteParameters parameters,
            Point2D roomEnterPoint)
        {
            Stopwatch totalStopwatch = Stopwatch.StartNew();

            List<UnderfloorHeatingSolution> solutions = await _underFloorSolutionFinder.FindSolutionsAsync(routingParams, parameters, roomEnterPoint);

            // TotalTimeMs is read after the await completes, so it covers the whole solution
            // search.
            UnderfloorHeatingRouterResult result = new UnderfloorHeatingRouterResult
            {
                Solutions = solutions,
                Grid = parameters.Grid,
                TotalTimeMs = totalStopwatch.ElapsedMilliseconds
            };

            return result;
        }
    }
}
