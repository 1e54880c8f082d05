/*
 * Routing inputs: a pattern choice, a 2D coordinate system, start and end points, spacing and
 * clearance distances, a maximum route length and two switches.
 */
using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface IRouteOptions
    {
        RouteConfigurationType RouteConfigurationType { get; }
        ICoordinateSystem2D CoordinateSystem2D { get; }
        /// <summary>
        /// StartList and EndList are plain enumerables, so enumerating them more than once may
        /// re-run a deferred query.
        /// </summary>
        IEnumerable<IRoutePoint> StartList { get; }
        IEnumerable<IRoutePoint> EndList { get; }
        double WallClearance { get; }
        double SegmentSpacing { get; }
        double DenserPatternSegmentSpacing { get; }
        double MaxRouteLength { get; }
        bool AllowSegmentSpacingOverride { get; }
        bool FixRoomOutlines { get; }
    }
}
