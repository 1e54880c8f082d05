/*
 * Resolves API-internal services from the simple name of the requested type. Most of them are kept
 * in static properties, so each is built on first request and then shared for the rest of the
 * process. A service's dependencies come from calling the same method recursively against
 * DIContainer.Instance: the auth service pulls in the signing, secret and cryptography services,
 * and signing in turn pulls in the hash service. The router is the one entry that returns a new
 * object on every call.
 */
using System;

using BelviLix.AutoDesign.API.Internal.Factories;
using BelviLix.AutoDesign.API.Internal.Interfaces.Services;
using BelviLix.AutoDesign.API.Internal.Services;
using BelviLix.AutoDesign.API.Internal.Services.RPC;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Auth;
using BelviLix.AutoDesign.Common.Services.Configuration;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using BelviLix.AutoDesign.GRPC.Interfaces;

namespace BelviLix.AutoDesign.API.Internal.Extensions
{
	public static class DIContainerExtensions
	{
		/// <summary>
		/// A null value means the service has not been built yet; the first resolve that succeeds
		/// stores it here.
		/// </summary>
		static IModuleInfo ModuleInfoInstance { get; set; } = null;
		static IAppServices ModuleServicesInstance { get; set; } = null;
		static IAuthService AuthServiceInstance { get; set; } = null;
		static ISecretService SecretServiceInstance { get; set; } = null;
		static ISigningService SigningServiceInstance { get; set; } = null;
		static IHashCalculationService HashCalculationServiceInstance { get; set; } = null;
		static IAsymmetricCryptographyService CryptographyServiceInstance { get; set; } = null;
		static IMADErrorCodeFactory ErrorCodeFactoryInstance { get; set; } = null;
		static IRoutingServiceProcessProvider RoutingServiceProviderInstance { get; set; } = null;
		static IConfigurationArgsProviderService ConfigurationArgsProviderServiceInstance { get; set; } = null;
		static MADResultFactory MADResultFactoryInstance { get; set; } = null;
		static RPCClientProvider RpcClientProviderInstance { get; set; } = null;
		static RoutingServiceSessionProvider SessionProviderInstance { get; set; } = null;

		/// <summary>
		/// Only typeof(T).Name is matched, so the namespace is ignored and an interface and its
		/// implementing class share one cached instance. For example, asking for ISigningService
		/// and then SigningService returns the same object. A name with no case throws
		/// ArgumentOutOfRangeException. The container argument is used only by the MADResultFactory
		/// case.
		/// </summary>
		public static T ResolveInternal<T>(this IDIContainer container)
		{
			var typeName = typeof(T).Name;
			switch(typeName)
			{
				case nameof(IModuleInfo):
				case nameof(ModuleInfo):
					if(ModuleInfoInstance == null)
					{
						ModuleInfoInstance = ModuleInfoFactory.Create();
					}
					return (T)ModuleInfoInstance;
				case nameof(IAuthService):
				case nameof(RPCAuthService):
					if(AuthServiceInstance == null)
					{
						// The three dependencies are built before the constructor runs, in
						// argument order, each through its own cached case.
						AuthServiceInstance = new RPCAuthService(ResolveInternal<ISigningService>(DIContainer.Instance), ResolveInternal<ISecretService>(DIContainer.Instance), ResolveInternal<IAsymmetricCryptographyService>(DIContainer.Instance));
					}
					return (T)AuthServiceInstance;
				case nameof(ISecretService):
				case nameof(SecretService):
					if(SecretServiceInstance == null)
					{
						SecretServiceInstance = new SecretService();
					}
					return (T)SecretServiceInstance;
				case nameof(ISigningService):
				case nameof(SigningService):
					if(SigningServiceInstance == null)
					{
						SigningServiceInstance = new SigningService(ResolveInternal<IHashCalculationService>(DIContainer.Instance));
					}
					return (T)SigningServiceInstance;
				case nameof(IHashCalculationService):
				case nameof(HashCalculationService):
					if(HashCalculationServiceInstance == null)
					{
						HashCalculationServiceInstance = new HashCalculationService();
					}
					return (T)HashCalculationServiceInstance;
				case nameof(IAsymmetricCryptographyService):
				case nameof(AsymmetricCryptographyService):
					if(CryptographyServiceInstance == null)
					{
						CryptographyServiceInstance = new AsymmetricCryptographyService();
					}
					return (T)CryptographyServiceInstance;
				case nameof(IConfigurationArgsProviderService):
					if(ConfigurationArgsProviderServiceInstance == null)
					{
						// The diagnostic provider is tried first, and the default one is used only
						// when that throws FileNotFoundException. Any other exception propagates
						// and leaves the property null, so the next call tries again.
						try
						{
							ConfigurationArgsProviderServiceInstance = ConfigurationArgsProviderServiceFactory.CreateDiagnosticArgsProvider();
						}
						catch(System.IO.FileNotFoundException)
						{
							ConfigurationArgsProviderServiceInstance = ConfigurationArgsProviderServiceFactory.CreateDefaultArgsProvider();
						}
					}
					return (T)ConfigurationArgsProviderServiceInstance;
				case nameof(IRouter):
				case nameof(AutomaticDesignRouterRPC):
					// Not cached, so each call gets a fresh router. The (object) cast is needed
					// because C# does not allow a direct cast from a concrete class to an
					// unconstrained type parameter.
					return (T)(object)new AutomaticDesignRouterRPC();
				case nameof(IIPCClientProvider):
				case nameof(RPCClientProvider):
					if(RpcClientProviderInstance == null)
					{
						RpcClientProviderInstance = new RPCClientProvider(ResolveInternal<IAuthService>(DIContainer.Instance));
					}
					return (T)(object)RpcClientProviderInstance;
				case nameof(IRoutingServiceProcessProvider):
				case nameof(RoutingServiceProcessProvider):
					if(RoutingServiceProviderInstance == null)
					{
						RoutingServiceProviderInstance = new RoutingServiceProcessProvider();
					}
					return (T)RoutingServiceProviderInstance;
				case nameof(RoutingServiceSessionProvider):
					if(SessionProviderInstance == null)
					{
						// The handshake service is created directly for this provider rather than
						// resolved through this method.
						SessionProviderInstance = new RoutingServiceSessionProvider(new RPCHandShakeService());
					}
					return (T)(object)SessionProviderInstance;
				case nameof(MADResultFactory):
					if(MADResultFactoryInstance == null)
					{
						// Unlike the other cases, IAppServices comes from the container passed in,
						// not from DIContainer.Instance.
						MADResultFactoryInstance = new MADResultFactory(container.Resolve<IAppServices>());
					}
					return (T)(object)MADResultFactoryInstance;
				default:
					throw new ArgumentOutOfRangeException(nameof(T), $"Unable to resolve the type '{typeName}'.");
			}
		}
	}
}
