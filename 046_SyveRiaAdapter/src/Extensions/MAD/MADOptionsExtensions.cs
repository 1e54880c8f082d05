/*
 * Builds the legacy radiator connection options from the AutoDesign options. Only the pipe
 * spacing, the start point and the same-direction flag come from the options, and every other
 * setting is a default. The three routing cost factors are set afterwards, from machine learning
 * metadata or from route preferences.
 */
using System.Linq;
using RadiatorConnections.BL.Models.Parameters;
using UnderfloorHeating.Common.Defaults;
using SyveRia.Adapter.Extensions.MAD.Data.Parameter;
using BelviLix.AutoDesign.ML.Common.Models.RadiatorConnections;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace SyveRia.Adapter.Extensions.MAD;

public static class MADOptionsExtensions
{
    public static RadiatorConnectionOptions ToLegacyRadiator(this IOptions options)
    {
        // The pipe spacing is cast to int, which drops any fraction, so 52.9 becomes 52.
        // StartPoint uses the first entry of StartList, and First throws on an empty list.
        // SameDirectionSystems is true only for StraightToTee.
        var radiatorConnectionOptions = new RadiatorConnectionOptions
        {
            AddGuideLinesUnderRadiators = DefaultValues.RadiatorConnection.defaultAddGuideLinesUnderRadiators,
            DistanceBetweenSupplyAndReturnPipesMm = (int)options.RouteOptions.SegmentSpacing,
            FixedRadiatorOrdering = DefaultValues.RadiatorConnection.defaultFixedRadiatorOrdering,
            GridLength = DefaultValues.RadiatorConnection.defaultGridLength,
            GuideLines = DefaultValues.RadiatorConnection.defaultGuideLines,
            MainPipeSizeMm = DefaultValues.RadiatorConnection.defaultMainPipeSizeMm,
            PreferWalls = DefaultValues.RadiatorConnection.defaultPreferWalls,
            PreferredHeightMm = DefaultValues.RadiatorConnection.defaultPreferredHeightMm,
            InvertSystems = DefaultValues.RadiatorConnection.defaultSystemsInverted,
            RoomTypeOrderWeights = DefaultValues.RadiatorConnection.defaultRoomTypeOrderWeights,
            RougherGridLength = DefaultValues.RadiatorConnection.defaultRougherGridLength,
            RouteRadiatorConnections = DefaultValues.RadiatorConnection.defaultRouteRadiatorConnections,
            StartPoint = options.RouteOptions.StartList.First().Position.ToPoint3D(),
            BiasedRouteFinding = DefaultValues.RadiatorConnection.defaultBiasedRouteFinding,
            SameDirectionSystems = options.RouteOptions.RouteConfigurationType ==
                                   BelviLix.AutoDesign.Models.Enums.RouteConfigurationType.StraightToTee
        };

        // Runs after the object is built, because it writes the bend, obstacle and prefer-walls
        // factors onto it.
        options.SetRoutingFactors(radiatorConnectionOptions);

        return radiatorConnectionOptions;
    }

    private static void SetRoutingFactors(this IOptions options, RadiatorConnectionOptions legacyOptions)
    {
        // The metadata branch needs both MLEnabled and MLMeta being RoutingParameters; with ML
        // enabled but other metadata, the code falls through to the preference branch.
        if (options.MLEnabled && options.MLMeta is RoutingParameters metaData)
        {
            legacyOptions.ObstacleCostFactor = metaData.ObstacleCost;
            legacyOptions.BendFactor = metaData.BendCost;
            legacyOptions.PreferWallsFactor = metaData.PreferWallsCost;
        }
        else
        {
            // Each factor falls back to its own default when RoutePreferences is null.
            legacyOptions.BendFactor = options.RoutePreferences?.GetBendFactor() ?? DefaultValues.RadiatorConnection.DefaultBendFactor;
            legacyOptions.ObstacleCostFactor = options.RoutePreferences?.GetObstacleFactor() ?? DefaultValues.RadiatorConnection.DefaultObstacleCostFactor;
            legacyOptions.PreferWallsFactor = options.RoutePreferences?.GetPreferWallFactor() ?? DefaultValues.RadiatorConnection.DefaultPreferWallsFactor;
        }
    }
    
}
