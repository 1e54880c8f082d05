/*
 * Exposes three double-valued fields of RadiatorConnectionOptions (prefer-walls, bend and
 * obstacle-cost factors) through the OverridableDoubleOption enum, so callers can read and write
 * them by option key instead of by property. Enum-valued options are never supported for this
 * options type. Each getter and setter throws ArgumentOutOfRangeException for an option it does
 * not handle. Callers should therefore ask IsOverridableOptionSupported before calling Get or Set.
 */
using SyveRia.Adapter.Enums;
using RadiatorConnections.BL.Models.Parameters;

namespace SyveRia.Adapter.Extensions.Legacy;

internal static class RadiatorConnectionOptionsExtensions
{
    /// <summary>
    /// The three options returning true here are exactly the ones handled by the getter and setter
    /// below, so this check and those switches must be kept in step when an option is added.
    /// </summary>
    public static bool IsOverridableOptionSupported(this RadiatorConnectionOptions rcOptions, OverridableDoubleOption opt)
    {
        switch (opt)
        {
            case OverridableDoubleOption.PreferWallsFactor:
            case OverridableDoubleOption.BendFactor:
            case OverridableDoubleOption.ObstacleCostFactor:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Always false, whatever option is passed, matching the enum getter and setter below that
    /// always throw.
    /// </summary>
    public static bool IsOverridableOptionSupported(this RadiatorConnectionOptions rcOptions, OverridableEnumOption opt)
    {
        return false;
    }

    public static double GetOverridableOptionValue(this RadiatorConnectionOptions rcOptions, OverridableDoubleOption opt)
    {
        switch (opt)
        {
            case OverridableDoubleOption.PreferWallsFactor:
                return rcOptions.PreferWallsFactor;
            case OverridableDoubleOption.BendFactor:
                return rcOptions.BendFactor;
            case OverridableDoubleOption.ObstacleCostFactor:
                return rcOptions.ObstacleCostFactor;
            default:
                // Any other OverridableDoubleOption value lands here, the same set for which
                // IsOverridableOptionSupported returns false.
                throw new ArgumentOutOfRangeException(nameof(opt), opt, null);
        }
    }
    
    public static TEnum GetOverridableOptionValue<TEnum>(this RadiatorConnectionOptions rcOptions, OverridableEnumOption opt) where TEnum : Enum
    {
        // no overridable enum for modelled type exists
        throw new ArgumentOutOfRangeException(nameof(opt), opt, null);
    }

    /// <summary>
    /// Writes straight into the passed options object, so the change is seen by everyone holding
    /// that instance.
    /// </summary>
    public static void SetOverridableOptionValue(this RadiatorConnectionOptions rcOptions, OverridableDoubleOption opt, double newValue)
    {
        switch (opt)
        {
            case OverridableDoubleOption.PreferWallsFactor:
                rcOptions.PreferWallsFactor = newValue;
                return;
            case OverridableDoubleOption.BendFactor:
                rcOptions.BendFactor = newValue;
                return;
            case OverridableDoubleOption.ObstacleCostFactor:
                rcOptions.ObstacleCostFactor = newValue;
                return;
            default:
                throw new ArgumentOutOfRangeException(nameof(opt), opt, null);
        }
    }
    
    /// <summary>
    /// Throws for every option, so callers must rely on the enum IsOverridableOptionSupported
    /// returning false.
    /// </summary>
    public static void SetOverridableOptionValue<TEnum>(this RadiatorConnectionOptions rcOptions, OverridableEnumOption opt, TEnum newValue) where TEnum : Enum
    {
        // no overridable enum for modelled type exists
        throw new ArgumentOutOfRangeException(nameof(opt), opt, null);
    }
}
