/*
 * Builds the authentication and authorization services by resolving their dependencies from the
 * shared DI container singleton and passing them to each constructor. Both methods resolve the
 * same five security services. The authorization path also resolves an authentication service and
 * a claims service from the container.
 */
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;

namespace BelviLix.AutoDesign.Common.Factories.Internal;

internal static class AuthFactory
{
    private static IDIContainer Container => DIContainer.Instance;
    /// <summary>
    /// Re-evaluated on every access and yields null when DIContainer.Instance is null, whereas the
    /// create methods dereference Container directly.
    /// </summary>
    private static IAppServices Services => Container?.Resolve<IAppServices>();

    public static IAuthenticationService CreateAuthenticationService()
    {
        var secretService = Container.Resolve<ISecretService>();
        var signingService = Container.Resolve<ISigningService>();
        var nonceService = Container.Resolve<INonceService>();
        var bruteForceProtectionService = Container.Resolve<IBruteForceProtectionService>();
        var cryptographyService = Container.Resolve<IAsymmetricCryptographyService>();

        return new AuthenticationService(Services,
            secretService, signingService, nonceService,
            bruteForceProtectionService, cryptographyService);
    }

    public static IAuthorizationService CreateAuthorizationService()
    {
        var secretService = Container.Resolve<ISecretService>();
        var signingService = Container.Resolve<ISigningService>();
        var nonceService = Container.Resolve<INonceService>();
        var bruteForceProtectionService = Container.Resolve<IBruteForceProtectionService>();
        var cryptographyService = Container.Resolve<IAsymmetricCryptographyService>();
        // The authorization service gets whatever IAuthenticationService the container returns,
        // not an instance built by CreateAuthenticationService.
        var authenticationService = Container.Resolve<IAuthenticationService>();
        var claimsService = Container.Resolve<IClaimsService>();

        return new AuthorizationService(Services,
            secretService, signingService, nonceService,
            bruteForceProtectionService, cryptographyService,
            authenticationService, claimsService);
    }
}
