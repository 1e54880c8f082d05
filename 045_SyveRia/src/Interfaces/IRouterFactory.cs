/*
 * Creates a route finder for a routing type, bound to a grid provider and the rooms.
 */
using System.Collections.Generic;

using SyveRia.Enums;
using SyveRia.Models;

namespace SyveRia.Interfaces
{
    public interface IRouterFactory
    {
        IRouteFinder CreateRouteFinder(
            RoutingType type,
            ISpaceRoutingGridProvider gridProvider,
            IEnumerable<AutoRouterRoom> rooms);
    }
}
