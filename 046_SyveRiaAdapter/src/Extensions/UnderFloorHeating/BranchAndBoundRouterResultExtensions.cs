using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using SyveRia.Adapter.Extensions.MathNetNumerics;
using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Enums;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Interfaces.Routing;
using UnderfloorHeating.Common.Models;

namespace SyveRia.Adapter.Extensions.UnderFloorHeating
{
    public static class BranchAndBoundRouterResultExtensions
    {
        /// <summary>
        /// Converts Generation 1 BranchAndBoundRouterResult instance into MAD format IMADResult instance.
        /// </summary>
        /// <param name="legacy">The generation 1 result.</param>
        /// <returns>Converted result.</returns>
        public static IMADResult ToMAD(this BranchAndBoundRouterResult legacy)
        {
            // The engine result always becomes exactly one solution. If the cast to
            // RoutingSolution fails, the list holds null.
            var routingSolution = ToMADRoutingSolution(legacy) as RoutingSolution;

            return new MADResult
            {
                Solutions = new List<RoutingSolution> { routingSolution },
                MetaData = new ResultMetaData
                {
                    PerformanceMetrics = new RoutingPerformanceMetrics
                    {
                        MethodInvocationTotalTimes = legacy.MethodInvocationSummary.MethodInvocationTotalTimes
                    }
                }
            };
        }

        /// <summary>
        /// Converts the legacy branch and bound router result into MAD routing solution.
        /// </summary>
        /// <param name="legacy">The result to be converted.</param>
        /// <returns>The converted result.</returns>
        private static IRoutingSolution ToMADRoutingSolution(this BranchAndBoundRouterResult legacy)
        {
            return new RoutingSolution
            {
                MetaData = new RoutingSolutionMetaData
                {
                    Coverage = (float) (1 - legacy.UncoveredAreaPercentage / 100), 
                    Score = 0.5f
                }, 
                Routes = GetMADRoutes(legacy)
            };
        }

        /// <summary>
        /// Gets the list of MAD routes.
        /// </summary>
        /// <param name="legacy">The legacy branch and bound router result.</param>
        private static List<Route> GetMADRoutes(this BranchAndBoundRouterResult legacy)
        {
            List<Route> routes = new List<Route>();

            // Each engine route becomes one supply route. The order of the engine routes is kept.
            legacy.Routes.ForEach(r =>
            {
                var routeSegments = r.Path.ToMADRouteSegments();

                var route = new Route
                {
                    Segments = routeSegments,
                    RouteType = RouteType.Supply,
                    // Others are not relevant to UFH.
                };

                routes.Add(route);
            });

            return routes;
        }
    }
}
