/*
 * Maps each of the three route preferences (avoid obstacles, avoid bends, prefer walls) from a
 * PreferenceImpact level to a numeric cost factor taken from the default-value constants.
 */
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using DefaultValues = SyveRia.Adapter.DefaultValues;

namespace SyveRia.Adapter.Extensions.MAD.Data.Parameter;

static class RoutePreferencesExtensions
{
    /// <summary>
    /// None yields the base default and Low, Medium and High yield their own constants. Any value
    /// outside these four, such as an undefined cast integer, throws ArgumentOutOfRangeException.
    /// </summary>
    public static double GetObstacleFactor(this IRoutePreferences routePref)
    {
        return routePref.AvoidObstacles switch
        {
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.None => DefaultValues.RadiatorConnection.DefaultObstacleCostFactor,
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.Low => DefaultValues.RadiatorConnection.defaultObstacleCostFactorLow,
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.Medium => DefaultValues.RadiatorConnection.defaultObstacleCostFactorMedium,
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.High => DefaultValues.RadiatorConnection.defaultObstacleCostFactorHigh,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Same four-level mapping as the obstacle factor, reading AvoidBends and using the bend-factor
    /// constants.
    /// </summary>
    public static double GetBendFactor(this IRoutePreferences routePref)
    {
        return routePref.AvoidBends switch
        {
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.None => DefaultValues.RadiatorConnection.DefaultBendFactor,
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.Low => DefaultValues.RadiatorConnection.defaultBendFactorLow,
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.Medium => DefaultValues.RadiatorConnection.defaultBendFactorMedium,
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.High => DefaultValues.RadiatorConnection.defaultBendFactorHigh,
            _ => throw new ArgumentOutOfRangeException()
        };
    }
        
    /// <summary>
    /// Same four-level mapping, reading PreferWalls and using the prefer-walls constants.
    /// </summary>
    public static double GetPreferWallFactor(this IRoutePreferences routePref)
    {
        return routePref.PreferWalls switch
        {
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.None => DefaultValues.RadiatorConnection.DefaultPreferWallsFactor,
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.Low => DefaultValues.RadiatorConnection.defaultPreferWallsFactorLow,
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.Medium => DefaultValues.RadiatorConnection.defaultPreferWallsFactorMedium,
            BelviLix.AutoDesign.Models.Enums.PreferenceImpact.High => DefaultValues.RadiatorConnection.defaultPreferWallsFactorHigh,
            _ => throw new ArgumentOutOfRangeException()
        };
    }
}
