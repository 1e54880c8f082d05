/*
 * Declares the public entry point that turns a space, radiators and options into a set of
 * alternative route results.
 */
using RadiatorConnections.BL.Models.Parameters;
using RadiatorConnections.BL.Models.Results;

namespace RadiatorConnections.BL.Interfaces
{
    public interface IRadiatorConnectionsRouteFinderService
    {
        RadiatorConnectionsRouteResults FindRoutes(RadiatorConnectionsRouteParameters parameters);
    }
}
