/*
 * Declares one method that, given an AutoRouterSpace, the radiators and an existing
 * RadiatorConnectionsRouteResult, returns a list of SingleRadiatorConnectionRouteResult.
 */
using System.Collections.Generic;
using SyveRia.Models;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Internal.Results;
using RadiatorConnections.BL.Models.Results;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IRadiatorToMainPipeRouteFinderService
    {
        /// <summary>
        /// Two integer grid lengths are passed, gridLength and rougherGridLength, alongside a
        /// double bendFactor and the main route's height mainRouteZ.
        /// </summary>
        List<SingleRadiatorConnectionRouteResult> FindRadiatorRoutes(AutoRouterSpace space,
            List<Radiator> radiators,
            RadiatorConnectionsRouteResult routes,
            int gridLength,
            int rougherGridLength,
            double bendFactor,
            double mainRouteZ);
    }
}
