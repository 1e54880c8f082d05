/*
 * Builds the four adapter services for a given client version, pulling their dependencies from the
 * DI container it is handed. Every dependency is resolved again on each access, so whether callers
 * get shared or fresh instances depends on how the container registered them. Request-side
 * adapters also receive the asymmetric cryptography and secret services, while reply-side adapters
 * get only the app services and version. The installer keeps these adapter types out of its
 * automatic sweeps, which leaves this factory as their source.
 */
using System;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.GRPC.Extensions.Internal;
using BelviLix.AutoDesign.GRPC.Services.Adapters;

namespace BelviLix.AutoDesign.GRPC.Factories.Internal
{
	internal class AdapterServiceFactory
	{
		internal AdapterServiceFactory(IDIContainer container)
		{
			Container = container;
		}

		private IDIContainer Container { get; }

		#region GRPC Injectors

		private IAppServices Services => Container.Resolve<IAppServices>();
		private IAsymmetricCryptographyService NewAsymmetricCryptographyService => Container.Resolve<IAsymmetricCryptographyService>();
		private ISecretService NewSecretService => Container.Resolve<ISecretService>();

		#endregion

		#region Sub-Factory Methods

		/// <summary>
		/// The client version is a per-call argument the container could not supply, which is why
		/// the adapters are constructed here instead of resolved.
		/// </summary>
		internal ReplyAdapterService CreateReplyAdapterService(Version madgrpcClientVersion) =>
			new ReplyAdapterService(Services, madgrpcClientVersion);

		/// <summary>
		/// Request adapters take the crypto and secret services in addition to the common
		/// arguments, unlike the reply adapter above.
		/// </summary>
		internal RequestAdapterService CreateRequestAdapterService(Version madgrpcClientVersion) =>
			new RequestAdapterService(Services, madgrpcClientVersion, 
				NewAsymmetricCryptographyService, NewSecretService);

		internal HandshakeReplyAdapterService CreateHandshakeReplyAdapterService(Version madgrpcClientVersion) =>
			new HandshakeReplyAdapterService(Services, madgrpcClientVersion);

		internal HandshakeRequestAdapterService CreateHandshakeRequestAdapterService(Version madgrpcClientVersion) =>
			new HandshakeRequestAdapterService(Services, madgrpcClientVersion,
				NewAsymmetricCryptographyService, NewSecretService);

		#endregion
	}
}
