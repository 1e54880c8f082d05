using System.IO;
using System.Reflection;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Auth;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Configuration;
using BelviLix.AutoDesign.ServiceApp.Enums;
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using BelviLix.AutoDesign.ServiceApp.Extensions.Internal;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Services;
using BelviLix.AutoDesign.ServiceApp.Views;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Newtonsoft.Json.Linq;

namespace BelviLix.AutoDesign.ServiceApp.Module
{
    /// <summary>
    /// The service app's composition root: configures Common for the chosen run mode, then installs
    /// Common, the GRPC server and the routing logic (with its engines) and the app's own services
    /// and views into one container.
    /// </summary>
    public class AppInstaller : IWindsorInstaller
    {
        public const string DevelopmentSettingsFile = "DevelopmentSettings.json";

        public static IWindsorContainer Container { get; private set; }

        public static void Initialize(StartupOptions options)
        {
            InitializeServices(options, new WindsorContainer());
            RegisterViews(Container);
        }

        /// <summary>
        /// Everything but the window and its pages: configuration and the services, into the given container,
        /// and the secrets and claims of DevelopmentSettings.json.
        /// </summary>
        public static void InitializeServices(StartupOptions options, IWindsorContainer container)
        {
            var app = new ApplicationInfo(AppType.AutomaticDesign, AppType.AutomaticDesign.ToTittle(), Assembly.GetExecutingAssembly().GetName().Version);
            var tempPath = Path.Combine(Path.GetTempPath(), "BelviLix.AutoDesign");
            ConfigurationService.Initialize(new ConfigurationArgs
            {
                CurrentApp = app,
                MADAPI = app,
                DesignApp = app,
                PlatformApp = app,
                TempPath = tempPath,
                LogType = LogType.TxtFile,
                LogFile = Path.Combine(tempPath, "Logs", "ServiceApp.log"),
                FeedbackEnabledByDefault = options.FeedbackEnabledByDefault,
                TelemetryEnabledByDefault = options.TelemetryEnabledByDefault,
                IsGUIEnabled = options.Mode == AppRunMode.WPF || options.Mode == AppRunMode.LegacyWPF,
                DialogTechUsed = options.Mode == AppRunMode.WPF || options.Mode == AppRunMode.LegacyWPF ? DialogTechType.Wpf : DialogTechType.None,
            });

            // The routing engines ask for typed factories.
            container.AddFacility<TypedFactoryFacility>();
            container.Install(new BelviLix.AutoDesign.Common.Module.Installer());
            container.Install(new BelviLix.AutoDesign.GRPC.Module.Installer());
            container.Install(new BelviLix.AutoDesign.Logic.Module.Installer());
            container.Install(new BelviLix.AutoDesign.Logic.Module.DependencyInstaller(ModuleInstallOptions.None));
            container.Install(new AppInstaller());

            // The handshake's secrets and the apps' claims, from the development configuration beside the program.
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DevelopmentSettingsFile)));
            var secrets = DIContainer.Instance.Resolve<ISecretService>();
            settings["Secrets"].ToObject<List<ClientSecret>>().ForEach(secrets.AddSecret);
            var claims = DIContainer.Instance.Resolve<IClaimsService>();
            foreach (var appClaims in settings["Claims"].ToObject<Dictionary<AppType, HashSet<ClaimType>>>())
                claims.AddAppClaims(appClaims.Key, appClaims.Value);
            claims.FreezeClaims();
        }

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            Container = container;

            // Named one by one: a scan of this assembly would load its WPF types too. The view
            // service, which holds the window, is registered with the views.
            container.Register(
                Component.For<IMADServiceProvider>().ImplementedBy<MADServiceProvider>().LifestyleSingleton(),
                Component.For<IEventLogger>().ImplementedBy<EventLogger>().LifestyleSingleton(),
                Component.For<IDebugConsoleService>().ImplementedBy<DebugConsoleService>().LifestyleSingleton(),
                Component.For<IFileConverterService>().ImplementedBy<FileConverterService>().LifestyleSingleton());

            InitializeModuleResources();
        }

        /// <summary>
        /// The window (one), its pages (made anew each time) and the view service over them.
        /// </summary>
        private static void RegisterViews(IWindsorContainer container)
        {
            container.Register(
                Component.For<IViewService>().ImplementedBy<ViewService>().LifestyleSingleton(),
                Component.For<MainWindowView>().LifestyleSingleton(),
                Component.For<EventLogView>().LifestyleTransient());
        }

        private static void InitializeModuleResources()
        {
            var resources = DIContainer.Instance.Resolve<IResourceService>();

            resources.Register(ErrorCode.GRPC_INIT_FAILED, () => Resources.ErrorGRPCInitFailed);
            resources.Register(ErrorCode.GRPC_METHOD_NOT_SUPPORTED, () => Resources.ErrorGRPCMethodNotSupported);
            resources.Register(ErrorCode.GRPC_UNKNOWN_METHOD, () => Resources.ErrorGRPCMethodUnknown);
            resources.Register(ErrorCode.GRPC_OPERATION_FAILED, () => Resources.ErrorGRPCOperationFailed);
            resources.Register(ErrorCode.NAVIGATION_FAILED, () => Resources.ErrorNavigationFailed);
            resources.Register(ErrorCode.NAVIGATION_NOTIFICATION_FAILED, () => Resources.ErrorNavigationNotifyFailed);

            resources.Register(MessageCode.INITIALIZATION, () => Resources.InfoAppInitializing);
            resources.Register(MessageCode.BACKGROUND_EXITCODE, () => Resources.InfoExitCode);
            resources.Register(MessageCode.GRPC_HANDSHAKE_OK, () => Resources.InfoGRPCHandshakeOK);
            resources.Register(MessageCode.GRPC_OPERATION_END, () => Resources.InfoGRPCOperationEnded);
            resources.Register(MessageCode.GRPC_OPERATION_START, () => Resources.InfoGRPCOperationStart);
            resources.Register(MessageCode.GRPC_OPERATION_SUCCESSFUL, () => Resources.InfoGRPCOperationSuccessful);
            resources.Register(MessageCode.NAVIGATOR_ON_NAVIGATING, () => Resources.InfoNavigating);
            resources.Register(MessageCode.NAVIGATOR_ON_NAVIGATED, () => Resources.InfoNavigationEnd);
            resources.Register(MessageCode.NAVIGATION_REQUESTED, () => Resources.InfoNavigationRequested);
            resources.Register(MessageCode.NAVIGATION_START, () => Resources.InfoNavigationStart);
            resources.Register(MessageCode.SERVICE_STATUS, () => Resources.InfoStatus);
            resources.Register(MessageCode.VIEW_ADDED, () => Resources.InfoViewAdded);
            resources.Register(MessageCode.ROUTING_VIEWER_ENABLED, () => Resources.InfoViewerEnabled);
            resources.Register(MessageCode.VIEW_SET, () => Resources.InfoViewSet);
        }
    }
}
