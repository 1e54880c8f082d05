/*
 * Entry point for routing. It finds a shortest path over a grid from a provider and the rooms, and
 * returns the point converter that matches a space and routing type.
 */
using System.Collections.Generic;

using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Models;

namespace SyveRia.Interfaces
{
    public interface IMcAutoRouter
    {
        ShortestRouteResult GetShortestPath(ISpaceRoutingGridProvider gridProvider, IEnumerable<AutoRouterRoom> rooms, McRoutingOptions options);
        IAbsolutePointToAbsoluteCellMidPointConverter GetPointConverter(AutoRouterSpace space, RoutingType routingType);
    }
}
