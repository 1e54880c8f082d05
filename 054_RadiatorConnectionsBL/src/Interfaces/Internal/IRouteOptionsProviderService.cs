/*
 * Declares factories for McRoutingOptions: three MainRouteOptions overloads that differ in their
 * input objects, and RadiatorRouteOptions, which needs only a bend factor.
 */
using SyveRia.Models;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal;
using RadiatorConnections.BL.Models.Internal.Parameters;
using RadiatorConnections.BL.Models.Parameters;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IRouteOptionsProviderService
    {
        /// <summary>
        /// Every main-route overload takes an integer followDist; two also take an AutoRouterSpace,
        /// and the RadiatorConnectionOptions overload also takes the radiator list.
        /// </summary>
        McRoutingOptions MainRouteOptions(MainRadiatorRouteFinderParameters parameters, AutoRouterSpace space, int followDist);
        McRoutingOptions MainRouteOptions(RadiatorOrderingData parameters, int followDist);
        McRoutingOptions MainRouteOptions(RadiatorConnectionOptions options, AutoRouterSpace space, List<Radiator> radiators, int followDist);
        McRoutingOptions RadiatorRouteOptions(double bendFactor);
    }
}
