/*
 * Builds a new FeedbackConfigurationService on every Create, from five services resolved from the
 * DIContainer instance at call time. The parameterless overload reads the static
 * FeedbackEnabledByDefault, initially true, when it is called.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Configuration;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    public class FeedbackConfigurationServiceFactory
    {
        private static IDIContainer Container => DIContainer.Instance;

        public static bool FeedbackEnabledByDefault { get; set; } = true;

        public static IFeedbackConfigurationService Create() => Create(FeedbackEnabledByDefault);

        public static IFeedbackConfigurationService Create(bool feedbackEnabledByDefault)
        {
            return new FeedbackConfigurationService(Container.Resolve<IEndpointConfigurationService>(),
                Container.Resolve<IRegistryService>(),
                Container.Resolve<ISecretService>(),
                Container.Resolve<IMADEqualityComparer>(),
                Container.Resolve<IHashCalculationService>())
            {
                IsFeedbackEnabledByDefault = feedbackEnabledByDefault,
            };
        }
    }
}
