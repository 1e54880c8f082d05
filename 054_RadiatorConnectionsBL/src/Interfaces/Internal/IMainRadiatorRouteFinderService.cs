/*
 * Declares one method that maps MainRadiatorRouteFinderParameters to a
 * MainRadiatorRouteFinderResults object.
 */
using RadiatorConnections.BL.Models.Internal.Parameters;
using RadiatorConnections.BL.Models.Internal.Results;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface IMainRadiatorRouteFinderService
    {
        MainRadiatorRouteFinderResults FindMainRoutes(MainRadiatorRouteFinderParameters parameters);
    }
}
