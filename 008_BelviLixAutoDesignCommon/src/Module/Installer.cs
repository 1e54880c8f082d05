/*
 * Registers the Common module's services, factories and models in a Windsor container, then
 * registers the module's default message texts. Install records each container in a static set and
 * makes it the static Container that DIContainerAccess resolves from, so a second install into the
 * same container throws. Hand-picked types are registered explicitly, several as fallbacks built
 * by factories, and CanResolve keeps them and the Unresolvable types out of the namespace scans.
 * The Initialize overloads set up RuntimeService and install into a fresh container for unit
 * tests.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Factories;
using BelviLix.AutoDesign.Common.Factories.Internal;
using BelviLix.AutoDesign.Common.Factories.Internal.Logging;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Interfaces.Services.Logging;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Resources = BelviLix.AutoDesign.Common.Resources;
using MessageCode = BelviLix.AutoDesign.Common.Enums.Internal.MessageCode;
using ErrorCode = BelviLix.AutoDesign.Common.Enums.Internal.ErrorCode;

namespace BelviLix.AutoDesign.Common.Module
{
    public class Installer : IWindsorInstaller
    {
        /// <summary>
        /// Namespace fragment matched with Contains in the scans, so "Common.Services" also picks
        /// up sub-namespaces such as Common.Services.Auth.
        /// </summary>
        private const string ModuleRootNamespace = "Common";

        /// <summary>
        /// Every container ever installed into, kept static so the duplicate check spans all
        /// Installer instances.
        /// </summary>
        private static HashSet<IWindsorContainer> InstalledToContainers { get; } = new ();

        /// <summary>
        /// The latest installed container; each successful Install replaces it.
        /// </summary>
        internal static IWindsorContainer Container { get; private set; }

        internal static void Initialize()
        {
            // Uses the name of the assembly that called Initialize as the title, with version
            // 1.0.0 and the UnitTest type.
            Initialize(new ApplicationInfo(AppType.UnitTest, Assembly.GetCallingAssembly().GetName().Name, new Version(1, 0, 0)));
        }

        internal static void Initialize(IApplicationInfo unitTestInfo)
        {
            // The same info object fills RuntimeService's first three parameters; afterwards the
            // new container is reachable only through Container, which Install sets.
            RuntimeService.Initialize(unitTestInfo, unitTestInfo, unitTestInfo, null);
            new WindsorContainer().Install(new Installer());
        }

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // Throws before any registration, so a repeated install adds no registrations.
            if (InstalledToContainers.Contains(container)) {
                throw new InvalidOperationException($"{ModuleRootNamespace} module dependencies cannot be installed twice to the same container!");
            }
            InstalledToContainers.Add(container);

            if(Container == container) {
                throw new InvalidOperationException($"{ModuleRootNamespace} module dependencies cannot be installed twice in the same runtime!");
            }

            Container = container;

            // Registered by hand; IDIContainer and DIContainer are in HasCustomResolve, so the
            // Services scan below does not register them a second time.
            container.Register(Component.For<IDIContainer>().ImplementedBy<DIContainer>().LifestyleSingleton());

            // Each matching class is registered as a singleton under its default interfaces, those
            // whose names match the class name, such as IClaimsService for ClaimsService.
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                                .Where(c => c.Namespace.Contains(ModuleRootNamespace + ".Services") && CanResolve(c))
                                .WithService.DefaultInterfaces()
                                .LifestyleSingleton());

            // Registered under its own class type, so it resolves as DoNothingService rather than
            // through an interface.
            container.Register(Component.For<DoNothingService>().LifestyleSingleton());

            // IsFallback lets any other registration for the same service win, so a host can
            // replace these; because the lifestyle is singleton, each factory runs once, on first
            // resolve.
            container.Register(Component.For<INewLogEntryHandlerProvider>().UsingFactoryMethod(() => NewLogEntryHandlerFactory.Create()).LifestyleSingleton().IsFallback());
            container.Register(Component.For<ILogFileWriter>().UsingFactoryMethod(() => LogFileWriterFactory.Create(true)).LifestyleSingleton().IsFallback());
            container.Register(Component.For<IDialogRequestHandlerProvider>().UsingFactoryMethod(() => DialogRequestHandlerFactory.Create()).LifestyleSingleton().IsFallback());

            container.Register(Component.For<IAuthenticationService>().UsingFactoryMethod(() => AuthFactory.CreateAuthenticationService()).LifestyleSingleton().IsFallback());
            container.Register(Component.For<IAuthorizationService>().UsingFactoryMethod(() => AuthFactory.CreateAuthorizationService()).LifestyleSingleton().IsFallback());

            // Unlike the entries above, these two are not marked as fallbacks.
            container.Register(Component.For<IFeedbackConfigurationService>().UsingFactoryMethod(() => FeedbackConfigurationServiceFactory.Create()).LifestyleSingleton());
            container.Register(Component.For<ITelemetryConfigurationService>().UsingFactoryMethod(() => TelemetryConfigurationServiceFactory.Create()).LifestyleSingleton());
            // Transient: every resolve builds a new TransmissionMonitorService.
            container.Register(Component.For<ITransmissionMonitorService>().ImplementedBy<TransmissionMonitorService>().LifestyleTransient());

            // Factories here and models below are transient, so each resolve yields a fresh
            // object.
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                                .Where(c => c.Namespace.Contains(ModuleRootNamespace + ".Factories") && CanResolve(c))
                                .WithService.DefaultInterfaces()
                                .LifestyleTransient());

            // Unresolvable keeps IModuleInfo and ModuleInfo out of this scan, so the container
            // does not build module info objects from it.
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                                .Where(c => c.Namespace.Contains(ModuleRootNamespace + ".Models") && CanResolve(c))
                                .WithService.DefaultInterfaces()
                                .LifestyleTransient());

            // Singleton with an explicit factory, so DIContainerAccess.Instance gets one shared
            // object.
            container.Register(Component.For<Module.DIContainerAccess>().UsingFactoryMethod(() => new Module.DIContainerAccess()).LifestyleSingleton());

            // Must follow the registrations, since it resolves IResourceService through
            // DIContainer.Instance.
            InitializeModuleResources();
        }

        /// <summary>
        /// Types that the container scans never register.
        /// </summary>
        private static List<Type> Unresolvable { get; } = new List<Type>() {
            typeof(IModuleInfo),
            typeof(ModuleInfo)
        };
        /// <summary>
        /// Types registered explicitly in Install; listing both the interface and the class keeps
        /// the scans from adding a second registration.
        /// </summary>
        private static List<Type> HasCustomResolve { get; } = new List<Type>() 
        {
            typeof(INewLogEntryHandlerProvider),
            typeof(ILogFileWriter),
            typeof(Services.LogFileWriter),
            typeof(IDialogRequestHandlerProvider),
            typeof(IAuthenticationService),
            typeof(Services.Auth.AuthenticationService),
            typeof(IAuthorizationService),
            typeof(Services.Auth.AuthorizationService),
            typeof(IFeedbackConfigurationService),
            typeof(Services.Configuration.FeedbackConfigurationService),
            typeof(ITelemetryConfigurationService),
            typeof(Services.Configuration.TelemetryConfigurationService),
            typeof(IDIContainer),
            typeof(Services.DIContainer),
            typeof(ITransmissionMonitorService),
            typeof(Services.TransmissionMonitorService)
        };

        /// <summary>
        /// Both lists are searched linearly for each scanned class; returning false removes the
        /// class from that scan.
        /// </summary>
        private bool CanResolve(Type type)
        {
            if (Unresolvable.Contains(type)) return false;
            if (HasCustomResolve.Contains(type)) return false;

            return true;
        }

        /// <summary>
        /// Each text is passed as a delegate, so the Resources property is read only when the
        /// resource service invokes it, not during install.
        /// </summary>
        private void InitializeModuleResources()
        {
            // The globalScope entries are registered without the module prefix, as the fallback texts for each code family; the other
            // entries carry specific texts.
            var resourceService = DIContainer.Instance.Resolve<IResourceService>();

            // NONE maps to a fixed literal instead of a resource, so it needs no resource entry.
            resourceService.Register(ErrorCode.NONE, () => "CODE MISSING", globalScope: true);
            resourceService.Register(ErrorCode.GENERIC_INFO, () => Resources.InfoDefault, globalScope: true);
            resourceService.Register(ErrorCode.UNSPECIFIED_WARNING, () => Resources.WarningDefault, globalScope: true);
            resourceService.Register(ErrorCode.UNSPECIFIED_ERROR, () => Resources.ErrorDefault, globalScope: true);
            resourceService.Register(ErrorCode.UNSPECIFIED_FATAL_ERROR, () => Resources.FatalErrorDefault, globalScope: true);
            resourceService.Register(ErrorCode.AUTHENTICATION_FAILED_BAD_REQUEST, () => Resources.ErrorAuthenticationFailedBadReuqest);
            resourceService.Register(ErrorCode.AUTHENTICATION_FAILED_INVALID, () => Resources.ErrorAuthenticationFailedInvalidRequest);
            resourceService.Register(ErrorCode.AUTHENTICATION_FAILED_INTERNAL, () => Resources.ErrorAuthenticationFailedInternalError);
            resourceService.Register(ErrorCode.AUTHORIZATION_FAILED_BAD_REQUEST, () => Resources.ErrorAuthorizationFailedBadReuqest);
            resourceService.Register(ErrorCode.AUTHORIZATION_FAILED_INVALID, () => Resources.ErrorAuthorizationFailedInvalidRequest);
            resourceService.Register(ErrorCode.AUTHORIZATION_FAILED_INTERNAL, () => Resources.ErrorAuthorizationFailedInternalError);
            resourceService.Register(ErrorCode.ONLINE_CONFIG_LOAD_FAILED, () => Resources.ErrorConfigOnline);
            resourceService.Register(ErrorCode.TEMP_FOLDER_CREATION_FAILED, () => Resources.ErrorTempFolderCreate);
            resourceService.Register(ErrorCode.INITIALIZATION_FAILED, () => Resources.ErrorInitialization);

            resourceService.Register(ErrorCode.REGISTRY_IO_FAILED, () => Resources.ErrorRegistryIO);
            resourceService.Register(ErrorCode.REGISTRY_READ_FAILED, () => Resources.ErrorRegistryRead);
            resourceService.Register(ErrorCode.REGISTRY_WRITE_FAILED, () => Resources.ErrorRegistryWrite);
            resourceService.Register(ErrorCode.REGISTRY_NO_ACCESS, () => Resources.ErrorRegistryNoAccess);

            // MessageCode follows the same pattern: NONE and the generic and initializing texts
            // are global fallbacks, and the others are specific.
            resourceService.Register(MessageCode.NONE, () => "CODE MISSING", globalScope: true);
            resourceService.Register(MessageCode.GENERIC, () => Resources.InfoDefault, globalScope: true);
            resourceService.Register(MessageCode.INITIALIZING, () => Resources.InfoInitializing, globalScope: true);
            resourceService.Register(MessageCode.INITIALIZING_MODULE, () => Resources.InfoInitializingModule, globalScope: true);
            resourceService.Register(MessageCode.APP_STATE_CHANGED, () => Resources.InfoAppState);
            resourceService.Register(MessageCode.TELEMETRY_SEND_STATUS, () => Resources.InfoTelemetryStatus);
        }
    }
}
