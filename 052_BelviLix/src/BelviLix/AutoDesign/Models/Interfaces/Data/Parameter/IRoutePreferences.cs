/*
 * Preference weights for bends, obstacles and walls as PreferenceImpact levels, plus a boolean for
 * space boundaries.
 */
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface IRoutePreferences
    {
        PreferenceImpact AvoidBends { get; }
        PreferenceImpact AvoidObstacles { get; }
        PreferenceImpact PreferWalls { get; }
        bool PreferSpaceBoundaries { get; }
    }
}
