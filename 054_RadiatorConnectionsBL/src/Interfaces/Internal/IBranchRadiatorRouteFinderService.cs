/*
 * Declares the internal service that routes branch connections for a list of radiators against
 * given main supply and return routes, within a routing space and at a grid length, returning
 * supply/return route pairs as a list.
 */
using SyveRia.Models;
using SyveRia.Models.Geometry;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Parameters;
using RadiatorConnections.BL.Models.Results;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IBranchRadiatorRouteFinderService
    {
        List<SingleRadiatorConnectionRouteResult> FindBranchRoutes(AutoRouterSpace space, RadiatorConnectionOptions rcOptions, List<Radiator> radiators, List<Point3<double>> supplyMainRoute, List<Point3<double>> returnMainRoute, int gridLength);
    }
}
