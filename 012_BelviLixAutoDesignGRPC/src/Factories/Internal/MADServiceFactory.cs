/*
 * Assembles the MAD service by hand from container-resolved parts. It creates the adapter factory
 * and the auth service itself and passes both into the MAD service. The installer registers
 * IMADService with a factory method that calls Create, which is why MADService and AuthService are
 * excluded from the automatic registration sweeps.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.GRPC.Interfaces.Services.Internal;
using BelviLix.AutoDesign.GRPC.Services.Internal;

namespace BelviLix.AutoDesign.GRPC.Factories.Internal
{
	public class MADServiceFactory
	{
		public MADServiceFactory(IDIContainer container)
		{
			Container = container;
		}

		private IDIContainer Container { get; }

		/// <summary>
		/// Delegates to the static overload using the container supplied at construction.
		/// </summary>
		public MADService Create() =>
			Create(Container);

		internal static MADService Create(IDIContainer container)
		{
			var services = container.Resolve<IAppServices>();
			var adapterFactory = new AdapterServiceFactory(container);
			var authNService = container.Resolve<IAuthenticationService>();
			var authZService = container.Resolve<IAuthorizationService>();
			var hashService = container.Resolve<IHashCalculationService>();
			// AuthService is built here rather than resolved because the installer lists it among
			// the custom-resolved types it never registers by convention.
			var authService = new AuthService(services,
				authNService, authZService, hashService);

			return new MADService(services, adapterFactory, authService);
		}
	}
}
