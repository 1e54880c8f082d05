/*
 * One supply and return route as point lists, with a radiator reference. RouteFound checks only
 * for a non-empty supply route, so a null or empty return route still counts as found.
 */
using System.Collections.Generic;
using System.Linq;

namespace RadiatorConnections.BL.Models.Results
{
    public class SingleRadiatorConnectionRouteResult
    {
        public List<MathNet.Spatial.Euclidean.Point3D> SupplyRoute { get; set; }

        public List<MathNet.Spatial.Euclidean.Point3D> ReturnRoute { get; set; }
        public bool RouteFound => this.SupplyRoute?.Any() == true;

        public string RadiatorReference { get; set; }
    }
}
