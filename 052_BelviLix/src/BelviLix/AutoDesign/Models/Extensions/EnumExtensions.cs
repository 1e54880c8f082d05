/*
 * Classifies connection, obstacle and result enum values, mostly by the text of the member names.
 * Any member whose name starts with Supply or Return, or contains Wall, is sorted without listing
 * it here.
 */
using BelviLix.AutoDesign.Models.Enums;
using System;

namespace BelviLix.AutoDesign.Models.Extensions
{
    public static class EnumExtensions
    {
        public static bool IsSupply(this ConnectionType type)
        {
            return type.SimplifyReturnVsSupply() == ConnectionType.Supply;
        }

        public static bool IsReturn(this ConnectionType type)
        {
            return type.SimplifyReturnVsSupply() == ConnectionType.Return;
        }

        public static ConnectionType SimplifyReturnVsSupply(this ConnectionType type)
        {
            // The prefix match ignores case, and any member starting with neither word, None
            // included, maps to None.
            var typeStr = type.ToString().ToUpper();
            if (typeStr.StartsWith("SUPPLY"))
            {
                return ConnectionType.Supply;
            }
            if (typeStr.StartsWith("RETURN"))
            {
                return ConnectionType.Return;
            }

            return ConnectionType.None;
        }

        public static bool IsWall(this ObstacleType type)
        {
            // The Contains test is case-sensitive, so only the exact text Wall matches.
            var name = type.ToString("G");
            return name.Contains("Wall");
        }

        /// <summary>
        /// None and Visual are never obstacles. Every other member counts as one unless its name
        /// contains Wall, the reverse of IsWall.
        /// </summary>
        public static bool IsObstacle(this ObstacleType type)
        {
            switch (type)
            {
                case ObstacleType.None:
                case ObstacleType.Visual:
                    return false;
            }
            var name = type.ToString("G");
            return !name.Contains("Wall");
        }

        public static bool IsSuccess(this ResultCode result)
        {
            // Partial success counts as success as well.
            return result == ResultCode.SUCCESSFUL || result == ResultCode.PARTIALLY_SUCCESSFUL;
        }
    }
}
