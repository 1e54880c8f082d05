/*
 * Declares a contract that yields a NeighborPointsResult from two Int2 point lists, path and
 * detailedPath, a set of available IRoutingTarget values and the current target.
 */
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using RadiatorConnections.BL.Models.Internal.Results;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Interfaces.Internal
{
    public interface INeighborPointService
    {
        /// <summary>
        /// The route cache is passed in by the caller rather than held by the service, together
        /// with McRoutingOptions and a string-to-int dictionary.
        /// </summary>
        NeighborPointsResult GetOrderedNeighbors(
            List<Int2> path,
            List<Int2> detailedPath,
            HashSet<IRoutingTarget> availableTargets,
            IRoutingTarget current,
            AutoRouterSpace space,
            IRouteCacheService routeCacheService,
            McRoutingOptions options,
            Dictionary<string, int> roomTypeOrderDiscountPercentanges);
    }
}
