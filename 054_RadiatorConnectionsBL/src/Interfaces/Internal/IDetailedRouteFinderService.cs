/*
 * Declares a contract that turns a RadiatorOrderingResult, an AutoRouterSpace,
 * MainRadiatorRouteFinderParameters and an integer followDist into a list of DetailedRouteResult
 * values.
 */
using SyveRia.Models;
using RadiatorConnections.BL.Models.Internal.Parameters;
using RadiatorConnections.BL.Models.Internal.Results;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IDetailedRouteFinderService
    {
        List<DetailedRouteResult> GetDetailed2DPath(RadiatorOrderingResult orderResults, AutoRouterSpace space, MainRadiatorRouteFinderParameters parameters, int followDist);
    }
}
