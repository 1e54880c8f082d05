/*
 * Maps the AutoDesign model enums onto the legacy enums and looks up per-type weights in the
 * radiator connection default tables. Wall variants are folded into the single Wall value before
 * each obstacle mapping or table lookup, so they share one legacy type and one table entry. A
 * value with no mapping or table entry raises ArgumentOutOfRangeException instead of falling back
 * to a default.
 */
using UnderfloorHeating.Common.Defaults;
using SyveRia.Enums;
using BelviLix.AutoDesign.Models.Enums;
using System;
using System.Collections.Generic;
using ObstacleType = SyveRia.Enums.ObstacleType;
using RouteType = SyveRia.Enums.RouteType;

namespace SyveRia.Adapter.Extensions.MAD;

public static class EnumExtensions
{
    #region RadiatorConnection

    /// <summary>
    /// Returns the room type's cost from the default room cost table; a room type missing from that
    /// table throws.
    /// </summary>
    public static double ToCost(this RoomType type)
    {
        if(DefaultValues.RadiatorConnection.defaultRoomTypeCosts.ContainsKey(type))
            return DefaultValues.RadiatorConnection.defaultRoomTypeCosts[type];
        throw new ArgumentOutOfRangeException(nameof(type), type, null);
    }

    /// <summary>
    /// Copies the default room type order weights into a new dictionary keyed by each key's string
    /// form, so changing the result leaves the defaults untouched.
    /// </summary>
    public static Dictionary<string, int> GetDefaultRoomCostsDictionary()
    {
        var roomTypeCosts = new Dictionary<string, int>();
        foreach (var keyValues in DefaultValues.RadiatorConnection.defaultRoomTypeOrderWeightsAkaDiscount)
        {
            roomTypeCosts.Add(keyValues.Key.ToString(), keyValues.Value);
        }
        return roomTypeCosts;
    }

    /// <summary>
    /// The wall kinds that 018 weighs are walls, to the engine and in the cost tables.
    /// </summary>
    private static BelviLix.AutoDesign.Models.Enums.ObstacleType AsWall(this BelviLix.AutoDesign.Models.Enums.ObstacleType type) =>
        type is BelviLix.AutoDesign.Models.Enums.ObstacleType.WallExternal or BelviLix.AutoDesign.Models.Enums.ObstacleType.WallInternal
            or BelviLix.AutoDesign.Models.Enums.ObstacleType.WallHeated or BelviLix.AutoDesign.Models.Enums.ObstacleType.Partition
            ? BelviLix.AutoDesign.Models.Enums.ObstacleType.Wall
            : type;

    /// <summary>
    /// Wall variants are folded first, so Partition, for example, becomes Wall and maps to the
    /// legacy Wall. The cases below decide every other member, and any member not listed throws.
    /// </summary>
    public static ObstacleType ToLegacy(this BelviLix.AutoDesign.Models.Enums.ObstacleType type)
    {
        switch (type.AsWall())
        {
            // Each of these members, including the building elements under the table-key note,
            // becomes the legacy GenericObstacle.
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.Default:
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.GenericObstacle:
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.Space:
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.Terminal:
            // The members the default difficulty table is keyed by (see DefaultValues.RadiatorConnection).
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.COLUMN:
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.CEILING:
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.BEAM:
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.RADIATOR:
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.UNIT_HEATER: return ObstacleType.GenericObstacle;
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.PipingElement: return ObstacleType.PipingElement;
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.Wall: return ObstacleType.Wall;
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.Outline:
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.BoundaryObstacle: return ObstacleType.BoundaryObstacle;
            // A flexible pipe becomes a legacy GuideLine, not a PipingElement.
            case BelviLix.AutoDesign.Models.Enums.ObstacleType.FlexiblePipe: return ObstacleType.GuideLine;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }

    /// <summary>
    /// Rebuilds the flag set one flag at a time, starting from None: Rigid | Hose gives legacy
    /// Rigid | Hose, and any bits other than these three are dropped.
    /// </summary>
    public static RouteType ToLegacy(this BelviLix.AutoDesign.Models.Enums.RouteType type)
    {
        var legacyType = RouteType.None;
        if (type.HasFlag(BelviLix.AutoDesign.Models.Enums.RouteType.Rigid)) legacyType |= RouteType.Rigid;
        if (type.HasFlag(BelviLix.AutoDesign.Models.Enums.RouteType.Flexible)) legacyType |= RouteType.Flexible;
        if (type.HasFlag(BelviLix.AutoDesign.Models.Enums.RouteType.Hose)) legacyType |= RouteType.Hose;
        return legacyType;
    }

    /// <summary>
    /// Returns the weight for preferring cells near this obstacle type; wall variants read the
    /// shared Wall entry, and a type with no entry throws.
    /// </summary>
    public static double GetNearCellPreferFactor(this BelviLix.AutoDesign.Models.Enums.ObstacleType type)
    {
        type = type.AsWall();
        if(DefaultValues.RadiatorConnection.obstacleNearCellPreferWeight.ContainsKey(type))
            return DefaultValues.RadiatorConnection.obstacleNearCellPreferWeight[type];
        throw new ArgumentOutOfRangeException(nameof(type), type, null);
    }

    /// <summary>
    /// Returns the obstacle's difficulty level from the default table, with the same wall folding
    /// and the same exception for a missing entry.
    /// </summary>
    public static double GetDifficultyLevel(this BelviLix.AutoDesign.Models.Enums.ObstacleType type)
    {
        type = type.AsWall();
        if(DefaultValues.RadiatorConnection.obstacleDifficultyLevels.ContainsKey(type))
            return DefaultValues.RadiatorConnection.obstacleDifficultyLevels[type];
        throw new ArgumentOutOfRangeException(nameof(type), type, null);
    }

    #endregion RadiatorConnection

    #region UnderFloorHeating
    /// <summary>
    /// Maps the three supported route configurations onto routing patterns, where an outward spiral
    /// becomes Spiral; any other configuration throws.
    /// </summary>
    public static RoutingPattern ToLegacyUFH(this RouteConfigurationType rct)
    {
        switch(rct)
        {
            case RouteConfigurationType.Meander: 
                return RoutingPattern.Meander;
            case RouteConfigurationType.SpiralOutward:
                return RoutingPattern.Spiral;
            case RouteConfigurationType.SpiralInward:
                return RoutingPattern.InwardSpiral;
            default: throw new  ArgumentOutOfRangeException(nameof(rct), rct, null);
        }
    }
    #endregion UnderFloorHeating
}
