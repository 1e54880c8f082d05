/*
 * Enumerates two options, Order and DetailedRoute, with no explicit values, so they are 0 and 1.
 */
using Castle.Core;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MoreLinq;
using RadiatorConnections.BL.Models.Internal;

namespace RadiatorConnections.BL.Models.Internal.Parameters
{
    public enum MainRadiatorRoutePresentation
    {
        Order,
        DetailedRoute
    }
}
