/*
 * Declares two methods that each take an AutoRouterSpace and an integer grid length and return an
 * AutoRouterSpace.
 */
using System.Collections.Generic;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;
using RadiatorConnections.BL.Models;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IRadiatorConnectionsSpaceMaker
    {
        AutoRouterSpace CreateMainRoutingSpace(AutoRouterSpace space, int gridLength, List<Point2D> limitAreaPoints);
        /// <summary>
        /// Unlike the main-space method, this one takes a single Radiator and the main route's Z as
        /// a double instead of a list of limit points.
        /// </summary>
        AutoRouterSpace CreateRadiatorsRoutingSpace(AutoRouterSpace space, Radiator rad, int gridLength, double mainRouteZ);
    }
}
