/*
 * Finds a supply route of points that starts at the room's enter point, using branch-and-bound
 * route parameters.
 */
using System.Collections.Generic;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.BL.Interfaces
{
    public interface IRoomEnterPointToPatternStartPointRouter
    {
        List<Point2D> FindSupplyRoute(BranchAndBoundRouteParameters parameters, Point2D roomEnterPoint);
    }
}
