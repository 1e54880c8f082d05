/*
 * Holds the measurements of one routing solution and derives normalised ratios from them for
 * scoring. Most derived values are capped at 1.0 or clamped to 0..1, so each can be weighted on a
 * similar scale. Null dictionaries count as zero in the derived totals.
 */
using BelviLix.AutoDesign.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Models
{
    public class RouteInfo
    {
        public double Length { get; set; }

        public double MainLength => MainSupplyLength + MainReturnLength;
        public double MainSupplyLength { get; set; }
        public double MainReturnLength { get; set; }

        /// <summary>
        /// Caps at 1.0 once the route is longer than the room outlines: length 30 against outlines
        /// 60 gives 0.5, and length 80 gives 1.0.
        /// </summary>
        public double LengthToRoomOutlines => Length > SumOfRoomOutlines ? 1.0 : Length / SumOfRoomOutlines;
        public double SumOfRoomOutlines { get; set; }
        public double SumOfRoomAreas { get; set; }

        public double OrderDiff { get; set; }

        public double BendCount { get; set; }
        /// <summary>
        /// Yields 1.0 when the length is zero or not larger than the bend count; otherwise length
        /// 50 with 5 bends gives 0.1.
        /// </summary>
        public double BendsPerDistance => Length == 0.0 || Length <= BendCount ? 1.0 : BendCount / Length;

        public double BendInMainRouteCount { get; set; }
        /// <summary>
        /// Follows the same rule as BendsPerDistance, but uses the supply plus return main length.
        /// </summary>
        public double BendsInMainRoutePerDistance => MainLength == 0.0 || MainLength <= BendInMainRouteCount ? 1.0 : BendInMainRouteCount / MainLength;

        public Dictionary<RouteType, int> ZigZagCount { get; set; }
        /// <summary>
        /// Clamping the summed counts to 0..1 makes this 1 when any zig-zag exists in any route
        /// type and 0 otherwise.
        /// </summary>
        public int TotalZigZagCount => Clamp(ZigZagCount?.Sum(pair => pair.Value) ?? 0, 0, 1);

        public Dictionary<RouteType, double> ZigZagPercentage { get; set; }
        /// <summary>
        /// Only main supply, main return and branch entries count; connection entries are left out.
        /// </summary>
        public double RouteZigZagPercentage => Clamp(
            ZigZagPercentage?.Where(pair => pair.Key == RouteType.MainSupply ||
                                            pair.Key == RouteType.MainReturn ||
                                            pair.Key == RouteType.Branch).Sum(pair => pair.Value) ?? 0.0, 0.0, 1.0);

        [Obsolete("The value cannot be trusted, is calculated by combining all the connection branches to one \"route\" and then checking the zig-zags.")]
        public double ConnectionZigZagPercentage => Clamp(
            ZigZagPercentage?.Where(pair => pair.Key == RouteType.Connection).Sum(pair => pair.Value) ?? 0.0, 0.0,
            1.0);

        public bool PreferWall { get; set; }

        public Dictionary<ObstacleType, double> NearToWallTravelPercentage { get; set; }
        public double TotalNearToWallTravelPercentage => Clamp(
            NearToWallTravelPercentage?.Sum(pair => pair.Value) ?? 0.0, 0.0, 1.0);
        /// <summary>
        /// The complement of the clamped near-wall share, so it also stays within 0..1.
        /// </summary>
        public double TotalFarFromWallTravelPercentage => 1.0 - TotalNearToWallTravelPercentage;

        public Dictionary<ObstacleType, int> WallPenetrationCounts { get; set; }
        public Dictionary<ObstacleType, double> WallPenetrationCountPerDistance { get; set; }

        public double TotalInsideWallTravelPercentage => Clamp(
            InsideWallTravelPercentage?.Sum(pair => pair.Value) ?? 0.0, 0.0,
            1.0);
        public Dictionary<ObstacleType, double> InsideWallTravelPercentage { get; set; }

        public Dictionary<ObstacleType, int> ObstacleCollisionCounts { get; set; }
        public int TotalObstacleCollisionCount { get; set; }
        /// <summary>
        /// Length 100 with 3 collisions gives 0.03, while a length of 3 or less with 3 collisions
        /// gives 1.0.
        /// </summary>
        public double ObstacleCollisionPerDistance => Length == 0.0 || Length <= TotalObstacleCollisionCount ? 1.0 : TotalObstacleCollisionCount / Length;

        public double TotalInsideObstacleTravelPercentage => Clamp(
            InsideObstacleTravelPercentage?.Sum(pair => pair.Value) ?? 0.0, 0.0,
            1.0);
        public Dictionary<ObstacleType, double> InsideObstacleTravelPercentage { get; set; }

        public int RouteCrossingCount { get; set; }
        public int RouteCrossingInMainCount { get; set; }
        public double RouteCrossingsPerDistance => Length == 0.0 || Length <= RouteCrossingCount
            ? 1.0
            : RouteCrossingCount / Length;

        public int BranchCount { get; set; }
        /// <summary>
        /// Divides by the main length rather than the total length, so branches are counted per
        /// unit of main route.
        /// </summary>
        public double BranchesPerDistance => MainLength == 0.0 || MainLength <= BranchCount
            ? 1.0
            : BranchCount / MainLength;

        public double TotalBranchLength { get; set; }

        /// <summary>
        /// Returns 0 instead of dividing by zero when there are no branches.
        /// </summary>
        public double AverageBranchLength => BranchCount > 0 ? TotalBranchLength / BranchCount : 0;

        /// <summary>
        /// The share of the total length spent in branches, and 0.0 when the length is zero.
        /// </summary>
        public double BranchPercentage => Length > 0.0 ? TotalBranchLength / Length : 0.0;

        // net48 has no Math.Clamp.
        private static T Clamp<T>(T value, T min, T max) where T : IComparable<T> => value.CompareTo(min) < 0 ? min : value.CompareTo(max) > 0 ? max : value;
    }
}
