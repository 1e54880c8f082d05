/*
 * Resolves services for the common module by matching the requested type's simple name against a
 * fixed list of class and interface names. Most services are built on first request and kept in a
 * static field. Dependencies come from recursive calls to Resolve, so one request can build a
 * chain of other services first. For example, AppServices pulls in runtime, registry,
 * configuration, logging, error and dialog services. A few types are built anew on every call. The
 * argument-taking overload builds application info from positional values, and the Type-based
 * overloads are not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Factories;
using BelviLix.AutoDesign.Common.Factories.Internal;
using BelviLix.AutoDesign.Common.Factories.Internal.Logging;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Factories.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Interfaces.Services.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services.Settings;
using BelviLix.AutoDesign.Common.Interfaces.Services.Logging;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Models.Configuration;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Auth;
using BelviLix.AutoDesign.Common.Services.Configuration;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using BelviLix.AutoDesign.Common.Services.Dialogs;
using BelviLix.AutoDesign.Common.Services.Internal;
using BelviLix.AutoDesign.Common.Services.Settings;

namespace BelviLix.AutoDesign.Common.Module
{
	internal class DIContainerAccess : IDIContainer
	{
		/// <summary>
		/// Shared entry point. Every cached service lives in static fields, so any
		/// DIContainerAccess object hands out the same instances.
		/// </summary>
		static internal IDIContainer Instance { get; } = new DIContainerAccess();

		//Singleton instances
		static private DIContainer DIContainerInstance { get; set; }
		static private ModuleInfo ModuleInfoInstance { get; set; }
		static private RuntimeService RuntimeServiceInstance { get; set; }
		static private Logger LoggerInstance { get; set; }
		static private ILogFileWriter LogFileWriterInstance { get; set; }
		static private ConfigurationService ConfigurationServiceInstance { get; set; }
		static private FeedbackConfigurationService FeedbackConfigurationServiceInstance { get; set; }
		static private TelemetryConfigurationService TelemetryConfigurationServiceInstance { get; set; }
		static private EndpointConfigurationService EndpointConfigurationServiceInstance { get; set; }
		static private FeatureConfigurationService FeatureConfigurationServiceInstance { get; set; }
		static private UIConfigurationService UIConfigurationServiceInstance { get; set; }
		static private RegistryService RegistryServiceInstance { get; set; }
		static private OnlineConfigurationService OnlineConfigurationServiceInstance { get; set; }
		static private MADEqualityComparer MADEqualityComparerInstance { get; set; }
		static private HashCalculationService HashCalculationServiceInstance { get; set; }
		static private SettingsService SettingsServiceInstance { get; set; }
		static private TelemetryService TelemetryServiceInstance { get; set; }
		static private DialogService DialogServiceInstance { get; set; }
		static private DoNothingService DoNothingService { get; set; }
		static private ErrorHandler ErrorHandlerInstance { get; set; }
		static private MADErrorCodeFactory MADErrorCodeFactoryInstance { get; set; }
		static private MADExceptionFactory MADExceptionFactoryInstance { get; set; }
		static private AppServices AppServicesInstance { get; set; }
		static private RegistryService RegistryServicesInstance { get; set; }
		static private SecretService SecretServiceInstance { get; set; }
		static private ResourceService ResourceServiceInstance { get; set; }

		/// <summary>
		/// Matching uses typeof(T).Name only, so the namespace is ignored and a class and its
		/// interface map to the same cached object. Each cached case checks its field, builds the
		/// service with dependencies resolved through this same method, stores it and returns it.
		/// The field is set only after the constructor call returns, so a dependency that led back
		/// to the type being built would recurse without end. Names that no case lists fall to the
		/// default case and throw.
		/// </summary>
		public T Resolve<T>()
		{
			switch (typeof(T).Name)
			{
				case nameof(DIContainer):
				// Returns a separate DIContainer object rather than this class, so AppServices
				// receives that container.
				case nameof(IDIContainer):
					{
						if (DIContainerInstance is null)
						{
							DIContainerInstance = new DIContainer();
						}

						return (T) (object) DIContainerInstance;
					}

				case nameof(ModuleInfo):
				case nameof(IModuleInfo):
					{
						if (ModuleInfoInstance is null)
						{
							// If the factory result is not a ModuleInfo, the as-cast gives null
							// and nothing is cached, so the next call asks the factory again.
							ModuleInfoInstance = ModuleInfoFactory.Create() as ModuleInfo;
						}

						return (T) (object) ModuleInfoInstance;
					}

				case nameof(RuntimeService):
				case nameof(IRuntimeService):
					{
						if (RuntimeServiceInstance is null)
						{
							// Registry and hash services are resolved, and cached, before the
							// runtime service is built.
							RuntimeServiceInstance = new RuntimeService(Resolve<IRegistryService>(), Resolve<IHashCalculationService>());
						}

						return (T) (object) RuntimeServiceInstance;
					}

				case nameof(TransmissionMonitorService):
				case nameof(ITransmissionMonitorService):
					{
						// Not cached: every request gets a new monitor, so the logger holds its
						// own one.
						var transmissionMonitorServiceInstance = new TransmissionMonitorService();
						return (T) (object) transmissionMonitorServiceInstance;
					}

				case nameof(Logger):
				case nameof(ILogger):
					{
						if (LoggerInstance is null)
						{
							// The handler provider may be null here when no log file is set, as
							// the next case shows.
							LoggerInstance = new Logger(Resolve<ITransmissionMonitorService>(), Resolve<INewLogEntryHandlerProvider>());
						}
						return (T) (object) LoggerInstance;
					}
				case nameof(ILogFileWriter):
				case nameof(INewLogEntryHandlerProvider):
					{
						// When LogFileWriterFactory.LogFile is null or empty, nothing is created
						// and null is returned. The field stays null, so a later call made after
						// the file name is set will create the writer. The one instance from
						// NewLogEntryHandlerFactory serves both interface names.
						if (LogFileWriterInstance is null && !String.IsNullOrEmpty(LogFileWriterFactory.LogFile))
						{
							LogFileWriterInstance = NewLogEntryHandlerFactory.Create() as ILogFileWriter;
						}

						// LogFileWriterInstance is typed as an interface, so a direct cast to T
						// compiles without going through object.
						return (T) LogFileWriterInstance;
					}

				case nameof(ResourceService):
				case nameof(IResourceService):
					{
						if (ResourceServiceInstance is null)
						{
							ResourceServiceInstance = new ResourceService();
						}

						return (T) (object) ResourceServiceInstance;
					}

				case nameof(ConfigurationService):
				case nameof(IConfigurationService):
					{
						if (ConfigurationServiceInstance is null)
						{
							// Resolves seven dependencies in argument order. Each of them is
							// itself cached, so shared services such as the equality comparer are
							// built once and reused here.
							ConfigurationServiceInstance = new ConfigurationService(Resolve<ITelemetryConfigurationService>(), Resolve<IFeedbackConfigurationService>(), Resolve<IEndpointConfigurationService>(), Resolve<IFeatureConfigurationService>(), Resolve<IUIConfigurationService>(), Resolve<IOnlineConfigurationService>(), Resolve<IMADEqualityComparer>());
						}

						return (T) (object) ConfigurationServiceInstance;
					}

				case nameof(FeedbackConfigurationService):
				case nameof(IFeedbackConfigurationService):
					{
						if (FeedbackConfigurationServiceInstance is null)
						{
							// Endpoint configuration comes first, and it resolves the equality
							// comparer, which in turn resolves the hash service.
							FeedbackConfigurationServiceInstance = new FeedbackConfigurationService(Resolve<IEndpointConfigurationService>(), Resolve<IRegistryService>(), Resolve<ISecretService>(), Resolve<IMADEqualityComparer>(), Resolve<IHashCalculationService>());
						}

						return (T) (object) FeedbackConfigurationServiceInstance;
					}

				case nameof(TelemetryConfigurationService):
				case nameof(ITelemetryConfigurationService):
					{
						if (TelemetryConfigurationServiceInstance is null)
						{
							TelemetryConfigurationServiceInstance = new TelemetryConfigurationService(Resolve<IEndpointConfigurationService>(), Resolve<IRegistryService>(), Resolve<ISecretService>(), Resolve<IRuntimeService>(), Resolve<IMADEqualityComparer>(), Resolve<IHashCalculationService>());
						}

						return (T) (object) TelemetryConfigurationServiceInstance;
					}

				case nameof(EndpointConfigurationService):
				case nameof(IEndpointConfigurationService):
					{
						if (EndpointConfigurationServiceInstance is null)
						{
							EndpointConfigurationServiceInstance = new EndpointConfigurationService(Resolve<IMADEqualityComparer>());
						}

						return (T) (object) EndpointConfigurationServiceInstance;
					}

				case nameof(FeatureConfigurationService):
				case nameof(IFeatureConfigurationService):
					{
						if (FeatureConfigurationServiceInstance is null)
						{
							FeatureConfigurationServiceInstance = new FeatureConfigurationService();
						}

						return (T) (object) FeatureConfigurationServiceInstance;
					}

				case nameof(UIConfigurationService):
				case nameof(IUIConfigurationService):
					{
						if (UIConfigurationServiceInstance is null)
						{
							UIConfigurationServiceInstance = new UIConfigurationService();
						}

						return (T) (object) UIConfigurationServiceInstance;
					}

				case nameof(OnlineConfigurationService):
				case nameof(IOnlineConfigurationService):
					{
						if (OnlineConfigurationServiceInstance is null)
						{
							OnlineConfigurationServiceInstance = new OnlineConfigurationService();
						}

						return (T) (object) OnlineConfigurationServiceInstance;
					}

				case nameof(MADEqualityComparer):
				case nameof(IMADEqualityComparer):
					{
						if (MADEqualityComparerInstance is null)
						{
							// Depends on the hash service, so resolving the comparer first also
							// caches HashCalculationService.
							MADEqualityComparerInstance = new MADEqualityComparer(Resolve<IHashCalculationService>());
						}

						return (T) (object) MADEqualityComparerInstance;
					}

				case nameof(HashCalculationService):
				case nameof(IHashCalculationService):
					{
						if (HashCalculationServiceInstance is null)
						{
							HashCalculationServiceInstance = new HashCalculationService();
						}

						return (T) (object) HashCalculationServiceInstance;
					}

				case nameof(SettingsService):
				case nameof(ISettingsService):
					{
						if (SettingsServiceInstance is null)
						{
							SettingsServiceInstance = new SettingsService();
						}

						return (T) (object) SettingsServiceInstance;
					}

				case nameof(TelemetryService):
				case nameof(ITelemetryService):
					{
						if (TelemetryServiceInstance is null)
						{
							TelemetryServiceInstance = new TelemetryService(Resolve<ITelemetryConfigurationService>());
						}

						return (T) (object) TelemetryServiceInstance;
					}

				case nameof(DialogService):
				case nameof(IDialogService):
					{
						if (DialogServiceInstance is null)
						{
							// The dialog request handler provider resolves to the DoNothingService
							// case below.
							DialogServiceInstance = new DialogService(Resolve<IRuntimeService>(), Resolve<IUIConfigurationService>(), Resolve<IDialogRequestHandlerProvider>());
						}

						return (T) (object) DialogServiceInstance;
					}
				case nameof(IDialogRequestHandlerProvider):
				// One DoNothingService object answers requests for both names.
				case nameof(DoNothingService):
					{
						if (DoNothingService is null)
						{
							DoNothingService = new DoNothingService();
						}
						return (T) (object) DoNothingService;
					}

				case nameof(ErrorHandler):
				case nameof(IErrorHandler):
					{
						if (ErrorHandlerInstance is null)
						{
							// Building the error handler first creates the logger, telemetry and
							// dialog services, including the telemetry configuration chain behind
							// them.
							ErrorHandlerInstance = new ErrorHandler(Resolve<ILogger>(), Resolve<ITelemetryService>(), Resolve<IDialogService>());
						}

						return (T) (object) ErrorHandlerInstance;
					}

				case nameof(MADErrorCodeFactory):
				case nameof(IMADErrorCodeFactory):
					{
						if (MADErrorCodeFactoryInstance is null)
						{
							MADErrorCodeFactoryInstance = new MADErrorCodeFactory(Resolve<IRuntimeService>());
						}

						return (T) (object) MADErrorCodeFactoryInstance;
					}

				case nameof(MADExceptionFactory):
				case nameof(IMADExceptionFactory):
					{
						if (MADExceptionFactoryInstance is null)
						{
							MADExceptionFactoryInstance =  new MADExceptionFactory();
						}

						return (T) (object) MADExceptionFactoryInstance;
					}

				case nameof(AppServices):
				case nameof(IAppServices):
					{
						if (AppServicesInstance is null)
						{
							// Resolves twelve dependencies, covering nearly the whole graph.
							// Resolve<IDIContainer> here yields the DIContainer from the first
							// case, not this class.
							AppServicesInstance = new AppServices(Resolve<IDIContainer>(), Resolve<IRuntimeService>(), Resolve<IRegistryService>(), Resolve<IConfigurationService>(), Resolve<ISettingsService>(), Resolve<ILogger>(), Resolve<IResourceService>(), Resolve<IErrorHandler>(), Resolve<IMADErrorCodeFactory>(), Resolve<IMADExceptionFactory>(), Resolve<ITelemetryService>(), Resolve<IDialogService>());
						}

						return (T) (object) AppServicesInstance;
					}

				case nameof(RegistryService):
				case nameof(IRegistryService):
					{
						if (RegistryServicesInstance is null)
						{
							RegistryServicesInstance =  new RegistryService();
						}

						return (T) (object) RegistryServicesInstance;
					}

				case nameof(SecretService):
				case nameof(ISecretService):
					{
						if (SecretServiceInstance is null)
						{
							SecretServiceInstance = new SecretService();
							// The field is assigned before AddSecrets runs, so the service is
							// already cached while its secret is added. Later calls skip both
							// steps, so the secret is added once.
							AddSecrets(SecretServiceInstance);
						}
						return (T) (object) SecretServiceInstance;
					}

				case nameof(DataSharingService):
				case nameof(IDataSharingService):
					{
						// This service and the asymmetric cryptography service below are created
						// fresh on each call and never cached.
						var dataSharingService = new DataSharingService();
						return (T) (object) dataSharingService;
					}

				case nameof(AsymmetricCryptographyService):
				case nameof(IAsymmetricCryptographyService):
					{
						var asymmetricCryptographyService = new AsymmetricCryptographyService();
						return (T) (object) asymmetricCryptographyService;
					}

				default:
					// The exception's parameter name is the literal "T", and the message uses the
					// simple type name.
					throw new ArgumentOutOfRangeException(nameof(T), "Unable to resolve the type '" + typeof(T).Name + "'.");
			}
		}

		/// <summary>
		/// Builds objects from positional arguments: the keys in args are ignored and only the
		/// order of the values matters. ToList materializes the sequence once so the values can be
		/// read by index. A null args throws from ToList.
		/// </summary>
		public T Resolve<T>(IEnumerable<KeyValuePair<string, object>> args)
		{
			var parameters = args.ToList();
			var type = typeof(T);

			switch (typeof(T).Name)
			{
				case nameof(IApplicationInfo):
				case nameof(ApplicationInfo):
				{
					// Expects at least three values, and fewer throws from the list indexer. Index
					// 0 must unbox to AppType, and index 1 is turned into a string by
					// Convert.ChangeType. Index 2 must already be a Version, because
					// Convert.ChangeType cannot convert other types to Version.
					return (T) (object) new ApplicationInfo((AppType) parameters[0].Value, (string) Convert.ChangeType(parameters[1].Value, typeof(string)), (Version) Convert.ChangeType(parameters[2].Value, typeof(Version)));
				}

				case nameof(IMADErrorCodeFactory):
				case nameof(MADErrorCodeFactory):
					{
						// Unlike the parameterless overload, this returns a new, uncached factory
						// on each call and ignores args. Only the runtime service it receives is
						// shared.
						return (T) (object) new MADErrorCodeFactory(Resolve<IRuntimeService>());
					}

				default:
					// Here the message interpolates the Type itself, which prints its full name
					// with namespace, unlike the simple name used by the parameterless overload.
					throw new ArgumentOutOfRangeException(nameof(T), $"Unable to resolve the type '{type}'.");
			}
		}

		/// <summary>
		/// Type-keyed arguments and the Type-based overloads below are not supported and always
		/// throw NotSupportedException.
		/// </summary>
		public T Resolve<T>(IEnumerable<KeyValuePair<Type, object>> args) => throw new NotSupportedException();

		public object Resolve(Type type) => throw new NotSupportedException();

		public object Resolve(Type type, IEnumerable<KeyValuePair<string, object>> args) =>
			throw new NotSupportedException();

		public object Resolve(Type type, IEnumerable<KeyValuePair<Type, object>> args) =>
			throw new NotSupportedException();

		/// <summary>
		/// Registers a single ClientSecret with fixed app id, key and secret values into the given
		/// service. It is called only from the SecretService case, on first creation.
		/// </summary>
		private void AddSecrets(SecretService secretServiceInstance)
		{
			secretServiceInstance.AddSecret(new ClientSecret
			{
				AppId = "APILOGSEC",
				AppKey = "<APP_KEY>",
				Secret =
					"<PUBLIC_KEY_BASE64>"
			});
		}
	}
}
