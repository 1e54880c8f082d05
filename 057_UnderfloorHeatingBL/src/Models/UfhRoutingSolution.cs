/*
 * Routing result: the route as 2D points, MiddleRouteIndex into it, the RoutingParameters list
 * used, and a row-installation flag.
 */
using System.Collections.Generic;
using SyveRia.Models;
using MathNet.Spatial.Euclidean;

namespace UnderfloorHeating.BL.Models
{
    public class UfhRoutingSolution
    {
        public List<Point2D> Route { get; set; }

        public int MiddleRouteIndex { get; set; }

        public List<RoutingParameters> RoutingParameterses { get; set; }

        public bool IsRowInstallation { get; set; }
    }
}
