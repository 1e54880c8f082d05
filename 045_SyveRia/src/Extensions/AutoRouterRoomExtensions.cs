/*
 * Answers two questions about a room: whether its type reads "restricted" in any letter case, and
 * whether its route-type constraint flags include a given route type.
 */
using System;
using SyveRia.Enums;
using SyveRia.Models;

namespace SyveRia.Extensions
{
    public static class AutoRouterRoomExtensions
    {
        public static bool IsRestrictedRoomType(this AutoRouterRoom room) => string.Equals(room.Type, "restricted", StringComparison.OrdinalIgnoreCase);

        public static bool IsRestrictedRouteType(this AutoRouterRoom room, RouteType rt)
        {
            if (room == null) throw new ArgumentNullException(nameof(room));

            // With no constraint the result is false even when rt is None, for which HasFlag would
            // return true.
            if (room.RouteTypeConstrain == RouteType.None) return false;

            return room.RouteTypeConstrain.HasFlag(rt);
        }
    }
}
