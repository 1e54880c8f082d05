/*
 * Builds a new TelemetryConfigurationService on every Create, from six services resolved from the
 * DIContainer instance at call time, including IRuntimeService. The parameterless overload reads
 * the static TelemetryEnabledByDefault, initially true, when called, so changing it affects only
 * later calls.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Configuration;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    public class TelemetryConfigurationServiceFactory
    {
        private static IDIContainer Container => DIContainer.Instance;

        public static bool TelemetryEnabledByDefault { get; set; } = true;

        public static ITelemetryConfigurationService Create() => Create(TelemetryEnabledByDefault);

        public static ITelemetryConfigurationService Create(bool telemetryEnabledByDefault)
        {
            return new TelemetryConfigurationService(Container.Resolve<IEndpointConfigurationService>(),
                                                     Container.Resolve<IRegistryService>(),
                                                     Container.Resolve<ISecretService>(),
                                                     Container.Resolve<IRuntimeService>(),
                                                     Container.Resolve<IMADEqualityComparer>(),
                                                     Container.Resolve<IHashCalculationService>())
            {
                IsTelemetryEnabledByDefault = telemetryEnabledByDefault,
            };
        }
    }
}
