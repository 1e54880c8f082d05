using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using SyveRia.Adapter.Extensions.MAD;

namespace SyveRia.Adapter.Services
{
    /// <summary>
    /// Converts a MAD parameter to the generation-1 engines' own files: the route parameters of its
    /// design domain, and for underfloor heating the user parameters.
    /// </summary>
    public static class MADParameterToLegacyConverter
    {
        /// <summary>
        /// The radiator or underfloor heating route parameters; null for a domain with no
        /// generation-1 engine.
        /// </summary>
        public static object GetLegacyRouteParameters(IMADParameter parameter)
        {
            switch (parameter?.Options?.DesignDomain)
            {
                case DesignDomain.RadiatorHeating:
                    return parameter.ToLegacyRadiator();
                case DesignDomain.UnderfloorHeating:
                    return parameter.ToLegacyUFH();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The underfloor heating user parameters; null for other domains, which have none.
        /// </summary>
        public static object GetLegacyUserParameters(IMADParameter parameter) =>
            parameter?.Options?.DesignDomain == DesignDomain.UnderfloorHeating ? parameter.ToLegacyUserParameters() : null;
    }
}
