/*
 * Builds the routing grid for a room from its obstacles, start and entering points, external
 * walls, routing control parameters and user parameters.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using MathNet.Spatial.Euclidean;
    using SyveRia.Extensions;
    using SyveRia.Models;
    using UnderfloorHeating.Common.Models;

    public interface ITravelingSalesManGridBuilder
    {
        TravelingSalesManGrid2D BuildGrid(AutoRouterRoom room, List<Obstacle> obstacles, Point2D startPoint, Point2D enteringPoint, List<ExternalWall> externalWalls, RoutingParameters routingControlParams, UserParameters userParameters);
    }
}
