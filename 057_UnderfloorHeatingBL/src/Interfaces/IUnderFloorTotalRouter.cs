/*
 * Takes the same inputs as the solution finder, but asynchronously returns a single router result.
 */
using SyveRia.Models;
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IUnderFloorTotalRouter
    {

        Task<UnderfloorHeatingRouterResult> RouteAsync(
            List<RoutingParameters> routingParams,
            BranchAndBoundRouteParameters parameters,
            Point2D roomEnterPoint);
    }
}
