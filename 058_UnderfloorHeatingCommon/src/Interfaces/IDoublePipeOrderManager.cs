/*
 * Picks a ReturnRoutePosition for the return pipe from a route's points and the branch-and-bound
 * routing parameters.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using MathNet.Spatial.Euclidean;
    using UnderfloorHeating.Common.Models;

    public interface IDoublePipeOrderManager
    {
        ReturnRoutePosition ResolveReturnPipePosition(List<Point2D> route, BranchAndBoundRouteParameters parameters);
    }
}
