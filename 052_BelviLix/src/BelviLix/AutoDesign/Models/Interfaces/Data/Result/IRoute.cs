/*
 * A route: its connection kind, its route kind (which may combine flags), a total Length and its
 * segments.
 */
using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IRoute
    {
        ConnectionType ConnectionType { get; }
        RouteType RouteType { get; }
        double Length { get; }
        IEnumerable<IRouteSegment> Segments { get; }
    }
}
