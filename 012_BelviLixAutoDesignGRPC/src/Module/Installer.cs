/*
 * Registers this assembly's types with Windsor and then registers the module's user-facing texts
 * and developer messages. Classes are picked up by namespace sweeps: services as singletons,
 * factories and models as transient. Types listed as custom-resolved are skipped by the sweeps and
 * registered explicitly or built by factories instead. The MAD service is created by a factory
 * method that runs MADServiceFactory on first resolve, so that factory must be reachable through
 * the Factories sweep. The resource step at the end uses the global DIContainer rather than the
 * container passed in.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.GRPC.Extensions.Internal;
using BelviLix.AutoDesign.GRPC.Enums.Internal;
using BelviLix.AutoDesign.GRPC.Factories.Internal;
using BelviLix.AutoDesign.GRPC.Interfaces;
using BelviLix.AutoDesign.GRPC.Interfaces.Services;
using BelviLix.AutoDesign.GRPC.Interfaces.Services.Internal;
using BelviLix.AutoDesign.GRPC.Services.Adapters;
using BelviLix.AutoDesign.GRPC.Services.Internal;

namespace BelviLix.AutoDesign.GRPC.Module
{
	public class Installer : IWindsorInstaller
	{
		#region Private Properties and Getters

		private const string ModuleRootNamespace = "BelviLix.AutoDesign.GRPC";

		/// <summary>
		/// Currently empty, so CanResolve only filters out the HasCustomResolve list.
		/// </summary>
		private static List<Type> Unresolvable { get; } = new List<Type>();

		/// <summary>
		/// Adapters need a per-client version, MADService and AuthService are assembled by
		/// MADServiceFactory, and MADServer is registered explicitly below; sweeping any of these
		/// in as well would register them a second time.
		/// </summary>
		private static List<Type> HasCustomResolve { get; } = new List<Type>
		{
			typeof(IMADService),
			typeof(MADService),
			typeof(IMADServer),
			typeof(MADServer),
			typeof(IAuthService),
			typeof(AuthService),
			typeof(HandshakeRequestAdapterService),
			typeof(HandshakeReplyAdapterService),
			typeof(RequestAdapterService),
			typeof(ReplyAdapterService)
		};

		/// <summary>
		/// Kept static so other internal code can reach the container after Install has run; it
		/// stays null until then.
		/// </summary>
		internal static IWindsorContainer Container { get; private set; }

		#endregion

		#region Implemented IWindsorInstaller Members

		public void Install(IWindsorContainer container,
												IConfigurationStore store)
		{
			Container = container;

			// The namespace filter uses Contains, so any namespace holding
			// "BelviLix.AutoDesign.GRPC.Services" is swept in, including nested ones such as
			// Services.Adapters and Services.Internal.
			container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
				.Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Services") && CanResolve(c))
				.WithService.DefaultInterfaces()
				.LifestyleSingleton());

			// The lambda runs only when IMADService is first resolved, and the singleton lifestyle
			// keeps that one instance; MADServiceFactory itself is picked up by the Factories
			// sweep below, since "Factories.Internal" contains "Factories".
			container.Register(Component.For(typeof(IMADService),
					typeof(MADService))
				.UsingFactoryMethod(() =>
				{
					return container.Resolve<MADServiceFactory>().Create();
				})
				.LifestyleSingleton());

			container.Register(Component.For(typeof(IMADServer))
				.ImplementedBy(typeof(MADServer))
				.LifestyleSingleton());

			// Transient, so each resolve yields a new factory; the MAD service factory method
			// above still runs only once because its product is a singleton.
			container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
				.Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Factories") && CanResolve(c))
				.WithService.DefaultInterfaces()
				.LifestyleTransient());

			container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
				.Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Models") && CanResolve(c))
				.WithService.DefaultInterfaces()
				.LifestyleTransient());

			// Called last so the texts are in place for log calls made after installation, such as
			// LogException overloads that look up developer messages.
			InitializeModuleResources();
		}

		#endregion

		#region Private Methods

		private bool CanResolve(Type type) => !Unresolvable.Contains(type) &&
																					!HasCustomResolve.Contains(type);

		private void InitializeModuleResources()
		{
			var resourceService = BelviLix.AutoDesign.Common.Services.DIContainer.Instance.Resolve<IResourceService>();

			// Each error code gets user-facing text here and, further down, developer text;
			// LogException without a message reads the developer text.
			resourceService.Register(ErrorCode.GRPC_HANDSHAKE_NOT_DONE,
				() => Resources.HandshakeNotDone);
			resourceService.Register(ErrorCode.GRPC_HANDSHAKE_REQUEST_INVALID,
				() => Resources.HandshakeInvalid);
			resourceService.Register(ErrorCode.GRPC_HANDSHAKE_REJECTED,
				() => Resources.HandshakeRejected);
			resourceService.Register(ErrorCode.GRPC_HANDSHAKE_FAILED,
				() => Resources.HandshakeFailed);

			resourceService.Register(ErrorCode.GRPC_REQUEST_INVALID,
				() => Resources.MethodRequestInvalid);
			resourceService.Register(ErrorCode.GRPC_REQUEST_NOT_SUPPORTED,
				() => Resources.MethodRequestNotSupported);
			resourceService.Register(ErrorCode.GRPC_REQUEST_REJECTED,
				() => Resources.MethodRequestRejected);
			resourceService.Register(ErrorCode.GRPC_REQUEST_FAILED,
				() => Resources.MethodRequestFailed);

			resourceService.Register(ErrorCode.GRPC_REPLY_NO_DATA,
				() => Resources.ReplyDataMissing);

			resourceService.Register(ErrorCode.GRPC_SERVER_LAUNCH_FAILED,
				() => Resources.GRPCServerLaunchFailed);
			resourceService.Register(ErrorCode.GRPC_SERVER_ALREADY_LAUNCHED,
				() => Resources.GRPCServerAlreadyLaunched);

			// These strings are what the logger extensions use when an exception is logged by code
			// alone.
			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_HANDSHAKE_NOT_DONE,
				() => "Handshake for the client application hasn't been done.");
			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_HANDSHAKE_REQUEST_INVALID,
				() => "Handshake request is invalid. Check that all the required fields are filled in.");
			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_HANDSHAKE_REJECTED,
				() => "Handshake is rejected either due to bad request or no such client application is recognized.");
			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_HANDSHAKE_FAILED,
				() => "Handshake failed unexpectedly most likely due to internal error or bad request.");

			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_REQUEST_INVALID,
				() => "The method invocation request is invalid. Check that all the required fields are filled in.");
			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_REQUEST_NOT_SUPPORTED,
				() => "Requested method is not supported.");
			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_REQUEST_REJECTED,
				() => "Method invocation request is rejected most likely due to invalid token.");
			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_REQUEST_FAILED,
				() => "Method invocation request failed unexpectedly most likely due to internal error or bad request.");

			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_REPLY_NO_DATA,
				() => "Reply data is missing, most likely due to some internal error.");

			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_SERVER_LAUNCH_FAILED,
				() => "There was a unexpected error while starting the GRPC server. See the details from the exception.");
			resourceService.RegisterDeveloperMessage(ErrorCode.GRPC_SERVER_ALREADY_LAUNCHED,
				() => "MADServer.StartGRPC() was called after it has already been called.");

			// Message codes receive only user-facing text; LogMessage(code) reads these through
			// the resource service.
			resourceService.Register(MessageCode.GENERIC,
				() => Resources.InfoDefault);

			resourceService.Register(MessageCode.GRPC_INITIALIZATION,
				() => Resources.GRPCInitialization);
			resourceService.Register(MessageCode.GRPC_START,
				() => Resources.GRPCStart);
			resourceService.Register(MessageCode.GRPC_READY,
				() => Resources.GRPCReady);

			resourceService.Register(MessageCode.GRPC_HANDSHAKE_REQUEST,
				() => Resources.GRPCHandshakeRequest);
			resourceService.Register(MessageCode.GRPC_HANDSHAKE_INFO,
				() => Resources.GRPCHandshakeInfo);
			resourceService.Register(MessageCode.GRPC_HANDSHAKE_REPLY,
				() => Resources.GRPCHandshakeReply);

			resourceService.Register(MessageCode.GRPC_METHOD_REQUEST,
				() => Resources.GRPCMethodRequest);
			resourceService.Register(MessageCode.GRPC_METHOD_INFO,
				() => Resources.GRPCMethodInfo);
			resourceService.Register(MessageCode.GRPC_METHOD_REPLY,
				() => Resources.GRPCMethodReply);
		}

		#endregion
	}
}
