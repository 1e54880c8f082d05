/*
 * Builds the authentication and authorization services by resolving each dependency from the
 * DIContainer singleton on every call. Both services receive the same kinds of dependencies: app
 * services, secrets, signing, nonce, brute-force protection and asymmetric cryptography.
 * Authorization also gets claims and an authentication service. That authentication service is
 * resolved from the container, not taken from CreateAuthenticationService, so whether the two
 * share an instance depends on how the container registers it.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Auth;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    internal static class AuthFactory
    {
        #region Properties

        /// <summary>
        /// Read on each access rather than cached, so a container swapped in later is picked up.
        /// </summary>
        private static IDIContainer Container => DIContainer.Instance;

        /// <summary>
        /// Yields null when the container instance is null; the other Resolve calls have no such
        /// guard.
        /// </summary>
        private static IAppServices Services => Container?.Resolve<IAppServices>();

        #endregion


        #region Factory Methods

        public static IAuthenticationService CreateAuthenticationService() =>
            new AuthenticationService(
                appServices: Services,
                secrets: Container.Resolve<ISecretService>(),
                signing: Container.Resolve<ISigningService>(),
                nonce: Container.Resolve<INonceService>(),
                bruteForce: Container.Resolve<IBruteForceProtectionService>(),
                asymmetricCryptography: Container.Resolve<IAsymmetricCryptographyService>()
            );

        /// <summary>
        /// Resolution order follows the argument list, so a failing Resolve stops construction at
        /// that dependency.
        /// </summary>
        public static IAuthorizationService CreateAuthorizationService() =>
            new AuthorizationService(
                appServices: Services,
                secrets: Container.Resolve<ISecretService>(),
                signing: Container.Resolve<ISigningService>(),
                nonce: Container.Resolve<INonceService>(),
                bruteForce: Container.Resolve<IBruteForceProtectionService>(),
                asymmetricCryptography: Container.Resolve<IAsymmetricCryptographyService>(),
                authentication: Container.Resolve<IAuthenticationService>(),
                claims: Container.Resolve<IClaimsService>()
            );

        #endregion

    }
}
