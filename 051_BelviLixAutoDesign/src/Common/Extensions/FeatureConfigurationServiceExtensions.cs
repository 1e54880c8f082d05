/*
 * Adds overloads that take a FeatureKey enum and pass its member name as the string key to the
 * service's own lookups.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class FeatureConfigurationServiceExtensions
    {
        public static IFeatureConfiguration GetFeature(this IFeatureConfigurationService service, FeatureKey key)
        {
            return service.GetFeature(key.ToString());
        }

        /// <summary>
        /// T keeps the same constraints, a parameterless constructor and IFeatureConfiguration, so
        /// it can be passed straight to the service's generic lookup.
        /// </summary>
        public static T GetFeature<T>(this IFeatureConfigurationService service, FeatureKey key) 
            where T : IFeatureConfiguration, new()
        {
            return service.GetFeature<T>(key.ToString());
        }
    }
}
