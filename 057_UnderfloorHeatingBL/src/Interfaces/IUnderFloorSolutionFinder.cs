/*
 * Finds heating solutions asynchronously from a list of routing parameter sets, the route
 * parameters and the room's enter point.
 */
using SyveRia.Models;
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IUnderFloorSolutionFinder
    {
        Task<List<UnderfloorHeatingSolution>> FindSolutionsAsync(
            List<RoutingParameters> routingParams,
            BranchAndBoundRouteParameters parameters,
            Point2D roomEnterPoint);
    }
}
