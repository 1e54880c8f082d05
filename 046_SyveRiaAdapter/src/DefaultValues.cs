using BelviLix.AutoDesign.Models.Enums;
using MathNet.Spatial.Euclidean;
using SyveRia.Adapter.Extensions.MAD;
using SyveRia.Models.Geometry;
using System;
using System.Collections.Generic;
using UnderfloorHeating.Common.Enums;
using UnderfloorHeating.Common.Models;

namespace SyveRia.Adapter
{
    /// <summary>
    /// Shared mutable defaults. Fields are public static and not readonly, so a change anywhere
    /// affects every later routing in the process.
    /// </summary>
    internal static class DefaultValues
    {
        internal static class RadiatorConnection
        {
            // high level parameters

            // Whether to prefer routing through walls (e.g. for piping under floor, etc.).
            public static bool defaultPreferWalls = true;
            // Pre-defined values for the various preference factors. The user can use these (choose low, medium or high cost) or use the "custom" cost option if he doesn't
            // want any of these values;
            public static double defaultPreferWallsFactorLow = 0.8; // e.g. perhaps LOW preference favours passing through a wall vs passing over a pipe
            public static double defaultPreferWallsFactorMedium = 1.5;
            public static double defaultPreferWallsFactorHigh = 2.0;
            /// <summary>
            /// The medium preset is the default. Custom values can replace it through
            /// OverridableDoubleOption.PreferWallsFactor.
            /// </summary>
            public static double DefaultPreferWallsFactor => defaultPreferWallsFactorMedium;
            // Same for following parameters.
            public static double defaultBendFactorLow = 2.0;
            public static double defaultBendFactorMedium = 5.0;
            public static double defaultBendFactorHigh = 10.0;
            public static double DefaultBendFactor => defaultBendFactorMedium;
            public static double defaultObstacleCostFactorLow = 1.0;
            public static double defaultObstacleCostFactorMedium = 2.0;
            public static double defaultObstacleCostFactorHigh = 5.0;
            public static double DefaultObstacleCostFactor => defaultObstacleCostFactorMedium;

            // Room-specific types
            public static Dictionary<ObstacleType, double> obstacleDifficultyLevels = new Dictionary<ObstacleType, double> {
            { ObstacleType.None, 0.0 },
            { ObstacleType.RESTRICTED_ROUTING, 0.0 },
            { ObstacleType.COLUMN, 0.5 },
            { ObstacleType.CEILING, 1.0 },
            { ObstacleType.BEAM, 1.0 },
            { ObstacleType.RADIATOR, 0.4 },
            { ObstacleType.UNIT_HEATER, 0.6 },
            { ObstacleType.Wall, 1.0 },
            { ObstacleType.ROUTING_AREA, 0.2 }
        }; // the higher value, the bigger "obstacle", the router has the higher cost traveling through the specific cell
            /// <summary>
            /// Only radiators, unit heaters and walls attract routes, which is what makes the
            /// router prefer running along walls.
            /// </summary>
            public static Dictionary<ObstacleType, double> obstacleNearCellPreferWeight = new Dictionary<ObstacleType, double> {
            { ObstacleType.None, 0.0 },
            { ObstacleType.RESTRICTED_ROUTING, 0.0 },
            { ObstacleType.COLUMN, 0.0 },
            { ObstacleType.CEILING, 0.0 },
            { ObstacleType.BEAM, 0.0 },
            { ObstacleType.RADIATOR, 0.4 },
            { ObstacleType.UNIT_HEATER, 0.6 },
            { ObstacleType.Wall, 1.0 },
            { ObstacleType.ROUTING_AREA, 0.0 }
        }; // the higher value, the bigger "attractor", the router has the lower cost traveling through the specific cell
            /// <summary>
            /// All room types have discount 0, so by default no type is favoured in ordering. A
            /// custom discount provider returns a full replacement dictionary.
            /// </summary>
            public static Dictionary<RoomType, int> defaultRoomTypeOrderWeightsAkaDiscount = new Dictionary<RoomType, int> {
            { RoomType.TYPE_A, 0 },
            { RoomType.TYPE_B, 0 },
            { RoomType.TYPE_C, 0 },
            { RoomType.TYPE_D, 0 },
            { RoomType.TYPE_E, 0 },
            { RoomType.TYPE_F, 0 },
            { RoomType.TYPE_G, 0 },
            { RoomType.TYPE_H, 0 },
            { RoomType.TYPE_I, 0 },
            { RoomType.OUTERROOM, 0 }
        };
            /// <summary>
            /// ROUTING_AREA appears here but not in the discount table, so code that looks up both
            /// tables by the same key must cope with that gap.
            /// </summary>
            public static Dictionary<RoomType, double> defaultRoomTypeCosts = new Dictionary<RoomType, double> {
            { RoomType.TYPE_A, 1.5 },
            { RoomType.TYPE_B, 1.5 },
            { RoomType.TYPE_C, 1.5 },
            { RoomType.TYPE_D, 1.5 },
            { RoomType.TYPE_E, 1.5 },
            { RoomType.TYPE_F, 1.5 },
            { RoomType.TYPE_G, 1.5 },
            { RoomType.TYPE_H, 1.5 },
            { RoomType.TYPE_I, 1.5 },
            { RoomType.OUTERROOM, 5.0 },
            { RoomType.ROUTING_AREA, 10.0 }
        };
            // When routing pipes for several stories, this is the height where to route. -1 equals max height allowed in each story.
            public static int defaultPreferredHeightMm = 0;
            // How big size we use for main pipes. This is used if actual main pipe sizes are needed, e.g. we need to avoid collisions.
            public static double defaultMainPipeSizeMm = 25; // mm
                                                             // Whether to include radiator connections in the routing calculations.
            public static bool defaultRouteRadiatorConnections = true;
            /// <summary>
            /// Keys are enum names as strings, unlike the RoomType-keyed tables above.
            /// </summary>
            public static Dictionary<string, int> defaultRoomTypeOrderWeights = EnumExtensions.GetDefaultRoomCostsDictionary(); // < "enumName", realWeight > - relevant for system routing
            public static List<Line2D> defaultGuideLines = new List<Line2D>();
            public static bool defaultAddGuideLinesUnderRadiators = false;
            public static List<Guid> defaultFixedRadiatorOrdering = new List<Guid>();
            public static bool defaultSystemsInverted = false;
            public static bool defaultBiasedRouteFinding = true;
            /// <summary>
            /// The rougher grid is twice the default grid length, 200 against 100.
            /// </summary>
            public static int defaultRougherGridLength = 200;
            public static int defaultGridLength = 100;
            public static double defaultAngleDeg = 0;
            public static Point3<double> defaultLeftBottomPoint = new Point3<double>(0, 0, 0);
            public static double defaultFlow = 1.0;
        }

        internal static class UnderFloorHeating
        {
            /// <summary>
            /// Underfloor heating search settings. A search stops after 2000 ms, and failed results
            /// are ignored by default.
            /// </summary>
            public static bool FlagEvenPipeDistance = false;
            public static bool IsRoutingPointRelocatable = false;
            public static bool IgnoreFailedResults = true;
            public static double MaxEmptyAreaPercentage = 0.0;
            public static bool StopOnFirstResult = false;
            public static bool PathFollowAfterOneRound = false;
            public static int MaxSearchTimeMs = 2000;
            public static bool UseEntryPoint { get; set; } = true;
            public static RouterSetting RouterSetting = RouterSetting.Advanced;
            public static RoutePostProcessOperations PostProcessOperations = RoutePostProcessOperations.Defaults;
        }
    }
}
