/*
 * Lets callers look up feature configuration by the FeatureKey enum instead of a string. Both
 * overloads turn the key into its member name with ToString() and forward it to the service's
 * string-based GetFeature. The generic overload requires a configuration type with a parameterless
 * constructor.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class FeatureConfigurationServiceExtensions
    {
        public static IFeatureConfiguration GetFeature(this IFeatureConfigurationService service,
                                                       FeatureKey key)
        {
            return service.GetFeature(key.ToString());
        }

        public static T GetFeature<T>(this IFeatureConfigurationService service, FeatureKey key)
            where T : IFeatureConfiguration, new()
        {
            return service.GetFeature<T>(key.ToString());
        }
    }
}
