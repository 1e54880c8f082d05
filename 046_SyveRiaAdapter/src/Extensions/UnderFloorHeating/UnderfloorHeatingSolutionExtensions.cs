using BelviLix.AutoDesign.Models.Data.Result;
using UnderfloorHeating.Common.Models;
using System.Collections.Generic;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Enums;
using UnderfloorHeating.BL.Models;
using SyveRia.Adapter.Extensions.MAD;

namespace SyveRia.Adapter.Extensions.UnderFloorHeating
{
    /// <summary>
    /// Turns one UFH engine solution into a RoutingSolution with a single supply route.
    /// </summary>
    public static class UnderfloorHeatingSolutionExtensions
    {
        /// <summary>
        /// Converts the UnderfloorHeatingSolution (Generation 1) instance into RoutingSolution instance.
        /// </summary>
        /// <param name="legacy">The legacy UnderfloorHeatingSolution instance.</param>
        /// <param name="retPos">The return route position.</param>
        /// <param name="parameters">The branch and bound route parameters.</param>
        public static RoutingSolution ToMADRoutingSolution(this UnderfloorHeatingSolution legacy, ReturnRoutePosition retPos, BranchAndBoundRouteParameters parameters)
        {
            var solution = new RoutingSolution
            {
                MetaData = new RoutingSolutionMetaData
                {
                    Coverage = (float)(1 - legacy.UncoveredAreaPercentage / 100),
                    Score = (float)(legacy.PricingResult.Score / 100), 
                    PreferredMaxRouteLength = parameters.UserParameters.MaxAvailablePipeLength
                },
                Routes = GetMADRoutes(legacy, retPos, parameters),
            };

            // The score is clamped to the range 0 to 1 and then inverted, so a lower engine score
            // ranks higher. For example, 30 becomes 0.3 and then 0.7, and 150 becomes 1 and then
            // 0.
            if (solution.MetaData.Score < 0f)
            {
                solution.MetaData.Score = 0f;
            }
            else if (solution.MetaData.Score > 1f)
            {
                solution.MetaData.Score = 1f;
            }

            solution.MetaData.Score = 1f - solution.MetaData.Score;

            return solution;
        }

        /// <summary>
        /// Gets the MAD route from the legacy result.
        /// </summary>
        /// <param name="legacy">The legacy UFH routing result (Generation 1)</param>
        /// <param name="retPos">The exclusive return route middle point if any.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The output route (UFH).</returns>
        private static List<Route> GetMADRoutes(this UnderfloorHeatingSolution legacy, ReturnRoutePosition retPos, BranchAndBoundRouteParameters parameters)
        {
            var routes = new List<Route>();

            // The solution points depend on the return route position and the pipe distance from
            // the parameters.
            var solutionPoints = legacy.GetSolutionPoints(retPos, parameters.PipeDistance);
            // The whole solution becomes one segment list. The meaning of the true argument is not
            // visible here.
            var routeSegments = solutionPoints.ToMADRouteSegments(true);

            var route = new Route
            {
                Segments = routeSegments,
                RouteType = RouteType.Supply,
                // Others are not relevant to UFH.
            };

            routes.Add(route);

            return routes;
        }
    }
}
