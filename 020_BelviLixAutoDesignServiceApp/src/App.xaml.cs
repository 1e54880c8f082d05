/*
 * Starts and stops the service app in one of several run modes: background service, console help,
 * event-log window, or legacy viewer. OnStartup parses the command line into a mode and flags,
 * builds the services from the DI container, sets up the event log view and gRPC server for the
 * mode, then runs the mode's start step. The status service's AppState follows the work:
 * INITIALIZING while services start, IDLE afterwards, BUSY or USERINTERACTION during routing or
 * console use, and CLOSING on exit. Order matters: HandleArgs must finish before Initialize,
 * because StartupOptions reads Mode and the defaults flags, and Initialize must run before
 * anything touches Services or Logger. On exit the runtime gets up to three seconds to do its
 * closing work.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Events;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Utils;
using BelviLix.AutoDesign.GRPC.Interfaces;
using BelviLix.AutoDesign.GRPC.Models.Events;
using BelviLix.AutoDesign.Logic.Interfaces.Services;
using BelviLix.AutoDesign.Logic.Services;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Utils;
using BelviLix.AutoDesign.ServiceApp.Enums;
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using BelviLix.AutoDesign.ServiceApp.Extensions;
using BelviLix.AutoDesign.ServiceApp.Extensions.Internal;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Models;
using BelviLix.AutoDesign.ServiceApp.Module;
using BelviLix.AutoDesign.ServiceApp.Services;
using BelviLix.AutoDesign.ServiceApp.Utils;
using BelviLix.AutoDesign.ServiceApp.Views;
using MADModels = BelviLix.AutoDesign.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using BelviLix.AutoDesign.ServiceApp.Models.Events;

using System.Windows.Threading;

namespace BelviLix.AutoDesign.ServiceApp
{
    public partial class App : Application
    {
        /// <summary>
        /// The mode on which the app should run when no calling arguments for the type are given.
        /// </summary>
        const AppRunMode DefaultMode = AppRunMode.WPF;

        /// <summary>
        /// Set only through InitRunMode. StartServices and Start both switch on it.
        /// </summary>
        private AppRunMode Mode { get; set; }

        /// <summary>
        /// All settings argument given as parameter.
        /// </summary>
        private MADModels.MADParameter parameter;

        /// <summary>
        /// Set by --help. Only StartConsole reads it.
        /// </summary>
        private bool showHelp;
        private bool useDebugConsole = false;
        /// <summary>
        /// Set to true only when InitRunMode picks WPF. It becomes the event logger's
        /// EnableEventLogView.
        /// </summary>
        private bool useEventLogger;
        /// <summary>
        /// Cleared by --grpcoff, and read only in Background mode. WPF mode starts gRPC regardless.
        /// </summary>
        private bool launchGRPC = true;
        /// <summary>
        /// Both defaults flags can be turned off with "--defaults fb0 tl0" and are passed to
        /// StartupOptions in Initialize.
        /// </summary>
        private bool feedbackEnabledByDefault = true;
        private bool telemetryEnabledByDefault = true;
        /// <summary>
        /// After HandleArgs this is an absolute path. SaveResult also uses its directory as the
        /// base for a relative result path.
        /// </summary>
        private string parameterFile = null;
        /// <summary>
        /// Null when --result was not given. TrySaveResult then reports save failures at Info level
        /// rather than Fatal.
        /// </summary>
        private string resultFile = null;

        /// <summary>
        /// Every resolve in this class goes through this single container instance.
        /// </summary>
        private IDIContainer Container => DIContainer.Instance;
        /// <summary>
        /// Both properties are resolved from IAppServices in Initialize. AppServices is read only
        /// for Runtime during shutdown, and Services for everything else.
        /// </summary>
        private IAppServices AppServices { get; set; }
        private IAppServices Services { get; set; }
        /// <summary>
        /// Dereferences Services, so it can be used only after Initialize has run.
        /// </summary>
        private ILogger Logger => Services.Logger;
        private IViewService ViewService { get; set; }
        private IDataSharingService dataShare = null;

        protected override void OnStartup(StartupEventArgs args)
        {
            base.OnStartup(args);

            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

            // HandleArgs returns false on an unknown or conflicting argument, and the app then
            // shuts down. A missing parameter file instead throws out of OnStartup.
            if (HandleArgs(args.Args))
            {
                // --debug with no mode flag picks Background instead of the WPF default. For
                // example, "-d" alone gives a background app with a debug console.
                if (useDebugConsole && Mode == AppRunMode.Unknown)
                {
                    InitRunMode(AppRunMode.Background);
                }
                else if (Mode == AppRunMode.Unknown)
                {
                    InitRunMode(DefaultMode);
                }

                // Must come before the status calls below, since Services is null until Initialize
                // resolves it.
                Initialize();

                Services.GetStatusService().AppState = MADAppState.INITIALIZING;

                StartServices();

                Services.GetStatusService().AppState = MADAppState.IDLE;

                Start();
            }
            else
            {
                // Services is still null here, so ExitApp skips the status update and only shuts
                // down.
                ExitApp();
            }
        }

        protected override void OnExit(ExitEventArgs args)
        {
            // The null-conditional is needed because OnExit also runs after a failed argument
            // parse, when no services exist.
            var statusService = Services?.GetStatusService();
            if (statusService != null && statusService.AppState != MADAppState.CLOSING)
            {
                statusService.AppState = MADAppState.CLOSING;
            }
            base.OnExit(args);

            if (AppServices?.Runtime != null)
            {
                // Give the runtime a few seconds to finish its closing work before the app is closed.
                DateTime timelimit = DateTime.UtcNow + TimeSpan.FromSeconds(3);
                // The deadline goes into the args so the runtime can see how much time it has.
                // WaitAny gives up at that deadline, and then OnExit returns while the closing
                // task may still be running.
                ApplicationClosingArgs closingArgs = new ApplicationClosingArgs(args.ApplicationExitCode, timelimit);
                Task.WaitAny(new[] { TryCallRuntimeAppClosingAsAsync(closingArgs) }, timelimit - DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Calls the runtime app closing using a new sync context to ensure future timeout detection.
        /// </summary>
        /// <param name="closingArgs">The closing arguments.</param>
        /// <returns>An awaitable task.</returns>
        private async Task TryCallRuntimeAppClosingAsAsync(ApplicationClosingArgs closingArgs)
        {
            // An await captures the current context. Clearing it first makes the continuation run
            // on the thread pool instead of needing the UI thread, which is blocked in
            // Task.WaitAny inside OnExit.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null); // remove sync context so no dead lock at waiting methods

            // Exceptions from the runtime's AppClosing are swallowed, so a failing runtime cannot
            // stop the app from closing.
            try
            { 
                // making the asynchronous dispatcher call so it wont blocks the current one.
                await Task.Run(() => AppServices?.Runtime?.AppClosing(this, closingArgs));
            }
            catch (Exception) { }
            finally
            {
                // set the context back to original.
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }
        /// <summary>
        /// Startups the needed services based on the run mode.
        /// </summary>
        private void StartServices()
        {
            // Console and LegacyWPF start neither the event log viewer nor gRPC. Unknown cannot
            // reach here after a successful parse, because OnStartup always picks a mode.
            switch (Mode)
            {
                case AppRunMode.Background:
                    {
                        if (useDebugConsole)
                        {
                            InitializeEventLogViewer();
                        }
                        if (launchGRPC)
                        {
                            StartGRPC();
                        }
                    }
                    break;
                case AppRunMode.WPF:
                    {
                        // WPF always gets the event log view and the gRPC server, whatever --debug
                        // or --grpcoff say.
                        InitializeEventLogViewer();
                        StartGRPC();
                    }
                    break;
                case AppRunMode.Unknown:
                    throw new ArgumentException("Unknown app run mode!");
            }
        }
        /// <summary>
        /// Initializes the event log viewer.
        /// </summary>
        private void InitializeEventLogViewer()
        {
            ViewService = Container.Resolve<IViewService>();
            EventLogView view = Container.Resolve<EventLogView>();
            // Registered under the enum's "G" name. StartWPF looks it up with the parameterless
            // ToString(), which gives the same string for an enum value.
            ViewService.AddView(AppView.EventLogs.ToString("G"), view);
            IEventLogger logger = DIContainer.Instance.Resolve<IEventLogger>();
            logger.EnableDebugConsole = useDebugConsole;
            logger.EnableEventLogView = useEventLogger;

            // Every entry from the app logger is forwarded to the event logger. Its two Enable
            // flags, set just above, decide whether each entry goes to the debug console, the
            // view, or both.
            Logger.OnNewLogEntry += logger.NewLogEntryHandler;
        }
        /// <summary>
        /// Starts the application according to the run mode.
        /// </summary>
        private void Start()
        {
            switch (Mode)
            {
                case AppRunMode.Background:
                    {
                        // With a parameter file, routing runs right here inside OnStartup. Without
                        // one, OnExplicitShutdown keeps the windowless app alive until ExitApp is
                        // called, for example by a client exit request or the client process
                        // guard.
                        if (parameter != null)
                        {
                            StartRouting();
                        }
                        else
                        {
                            ShutdownMode = ShutdownMode.OnExplicitShutdown;
                        }
                    }
                    break;
                case AppRunMode.Console:
                    StartConsole();
                    break;
                case AppRunMode.WPF:
                    StartWPF();
                    break;
                case AppRunMode.LegacyWPF:
                    StartLegacyWPF();
                    break;
            }
        }
        /// <summary>
        /// Handles the startup arguments.
        /// </summary>
        /// <param name="args">The args.</param>
        public bool HandleArgs(string[] args)
        {
            // A null array gives false. An empty array selects the default mode, so a bare launch
            // opens the WPF event log window.
            if (args is not null)
            {
                if (args.Length == 0)
                {
                    return InitRunMode(DefaultMode);
                }
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--parameter":
                        case "-p":
                            // The option takes the next argument as the path, and ++i skips it in
                            // the loop. A relative path is resolved against the current directory.
                            if (args.Length > i + 1)
                            {
                                parameterFile = args[++i];
                                if (!Path.IsPathRooted(parameterFile))
                                {
                                    parameterFile = Path.Combine(Directory.GetCurrentDirectory(), parameterFile);
                                }
                                if (string.IsNullOrEmpty(parameterFile) || !File.Exists(parameterFile))
                                {
                                    throw new ArgumentException($"Parameter '{parameterFile}', json file doesn't exist.");
                                }
                                this.parameter = File.ReadAllText(parameterFile).DeserializeFromJSONUsingDataContracts<MADModels.MADParameter>();
                                // -p alone implies LegacyWPF, so order matters. "-b -p x.json"
                                // stays in Background, but "-p x.json -b" fails, because -b finds
                                // a mode already set and HandleArgs returns false.
                                if (Mode == AppRunMode.Unknown)
                                {
                                    if (!InitRunMode(AppRunMode.LegacyWPF)) return false;
                                }
                                break;
                            }
                            else
                            {
                                throw new ArgumentNullException("Parameter json path is missing.");
                            }

                        case "--defaults":
                            if (args.Length <= i + 1) throw new ArgumentNullException("Argument option missing for \"defaults\"");

                            // Reads following arguments for as long as they start with fb or tl.
                            // The third character is parsed as a digit, and a failed parse leaves
                            // v at 0. For example, "fb1" turns feedback on, while "fbx" and "fb0"
                            // turn it off.
                            while (args.Length > i + 1)
                            {
                                var defaultsOption = args[++i];
                                // fb(%%Int 0/1):
                                // 1 - feedback enabled by default
                                // 0 - fedback disabled by default
                                if (defaultsOption.StartsWith("fb", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    var _ = int.TryParse(defaultsOption.Substring(2, 1), out int v);
                                    feedbackEnabledByDefault = v != 0;
                                }
                                // tl(%%Int 0/1):
                                // 1 - telemetry enabled by default
                                // 0 - telemetry disabled by default
                                else if (defaultsOption.StartsWith("tl", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    var _ = int.TryParse(defaultsOption.Substring(2, 1), out int v);
                                    telemetryEnabledByDefault = v != 0;
                                }
                                else
                                {
                                    // The first argument that is not a defaults option is pushed
                                    // back with --i. The for loop's i++ then returns to it, so
                                    // "--defaults tl0 -b" still handles -b.
                                    --i;
                                    break;
                                }
                            }
                            continue;
                        case "--result":
                        case "-r":
                            // Takes the next argument as written. The extension and relative-path
                            // handling happen later, in SaveResult.
                            resultFile = args[++i];
                            break;

                        case "--help":
                        case "-h":
                            // Help selects Console mode, whose Start step opens a console and
                            // prints the help text.
                            showHelp = true;
                            if (!InitRunMode(AppRunMode.Console)) return false;
                            break;
                        case "--background":
                        case "-b":
                            if (!InitRunMode(AppRunMode.Background)) return false;
                            break;
                        case "--grpcoff":
                            launchGRPC = false;
                            break;
                        case "--debug":
                        case "-d":
                            useDebugConsole = true;
                            break;
                        case "--gui":
                        case "-g":
                            if (!InitRunMode(AppRunMode.WPF)) return false;
                            break;
                        case "--legacyui":
                        case "-l":
                            if (!InitRunMode(AppRunMode.LegacyWPF)) return false;
                            break;
                        default:
                            // Any unknown argument aborts the whole parse, and OnStartup then
                            // exits the app.
                            return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Inits the run mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private bool InitRunMode(AppRunMode mode)
        {
            // Only the first mode request wins. Once Mode is no longer undefined, later requests
            // return false, and HandleArgs passes that on as a failed parse.
            if (!Mode.IsUndefined()) return false;
            Mode = mode;
            switch (mode)
            {
                case AppRunMode.WPF:
                    useEventLogger = true;
                    break;
            }
            return true;
        }
        /// <summary>
        /// Starts the WPF.
        /// </summary>
        private void StartWPF()
        {
            // ShowDialog blocks until the event log window closes. The app then exits with code 0.
            MainWindow = ViewService.MainView as MainWindowView;
            ViewService.ShowDialog(AppView.EventLogs.ToString());
            ExitApp();
        }
        /// <summary>
        /// Starts the legacy WPF.
        /// </summary>
        private void StartLegacyWPF()
        {
            // This is called only when the mode is LegacyWPF. -p sets that mode itself, but "-l"
            // without -p leaves parameter null and the next line throws.
            Services.GetStatusService().AppState = MADAppState.BUSY;
            if (parameter is null) throw new InvalidOperationException("Viewer parameter is missing.");

            // Cast to the concrete router to reach LegacyRoutingService. The cast must succeed, or
            // the call below throws.
            var service = Services.Container.Resolve<IAutomaticDesignRouter>() as AutomaticDesignRouter;

            Services.GetStatusService().AppState = MADAppState.USERINTERACTION;
            var invoker = new SyveRia.Viewer.ViewerInvoker();
            // The viewer is wired to the legacy routing service before RunRouting, so it is ready
            // when routing starts.
            invoker.Initialize(service.LegacyRoutingService);

            IMADResult result = service.RunRouting(parameter);
            // A save failure is reported through the error handler, not thrown, so the app still
            // exits right after.
            _ = TrySaveResult(result);
            ExitApp();
        }

        private void StartConsole()
        {
            // Without --help, this mode only sets the state and opens nothing.
            this.Services.GetStatusService().AppState = MADAppState.USERINTERACTION;

            if (showHelp)
            {
                ConsoleUtils.CreateConsole();
                PrintHelp();
            }
        }
        /// <summary>
        /// Starts the g RPC. Starting point of the service.
        /// </summary>
        /// <returns></returns>
        private void StartGRPC()
        {
            IMADServer grpcServer = Container.Resolve<IMADServer>();
            // When the server is missing or fails to start, a Fatal error goes to the error
            // handler and the method returns. Nothing is shared and no handlers are attached.
            if (grpcServer is null || !grpcServer.StartGRPC())
            {
                MADException exception = this.Services.ExceptionFactory.Create(ErrorLevel.Fatal, ErrorCode.GRPC_INIT_FAILED, "Starting gRPC FAILED!");
                this.Services.ErrorHandler.HandleException(exception);
                return;
            }

            string path = grpcServer.ServerFullAddress;
            if (string.IsNullOrEmpty(path))
            {
                MADException exception = this.Services.ExceptionFactory.Create(ErrorLevel.Fatal, ErrorCode.GRPC_INIT_FAILED, "Couldn't get the server address.");
                this.Services.ErrorHandler.HandleException(exception);
                return;
            }

            Logger.LogMessage(MessageCode.INITIALIZATION, $"Sharing GRPC service connection: {path}");
            this.dataShare = Container.Resolve<IDataSharingService>();
            // The id is built from this process's id, so a client that knows this process can look
            // up the host address and port shared below.
            DataShareId dataShareId = DataShareId.CreateFromProcessId(Process.GetCurrentProcess().Id, DataShareContext.ConnectionInfo);
            dataShare.ShareProperty(dataShareId, RoutingServiceConnectionInfo.SharedProperties.HostAddress, grpcServer.ServerHostAddress);
            dataShare.ShareProperty(dataShareId, RoutingServiceConnectionInfo.SharedProperties.Port, grpcServer.ServerPort.Value.ToString());

            var serviceProvider = Container.Resolve<IMADServiceProvider>();
            // Each handshake is passed to the service provider and also starts watching the
            // client's process, so the app shuts down when that client goes away.
            grpcServer.MADService.OnHandshake += delegate (object sender, MADGRPCHandshakeArgs args)
            {
                serviceProvider.HandshakeHandler(args);

                CreateClientProcessGuard(args.Payload.MADAPI.ProcessId);
            };
            grpcServer.MADService.OnMethodInvoke += (object sender, MADGRPCMethodInvokeArgs args) =>
            {
                serviceProvider.MethodInvokeHandler(args);
            };
        }

        /// <summary>
        /// Starts the routing.
        /// </summary>
        private void StartRouting()
        {
            Services.GetStatusService().AppState = MADAppState.BUSY;

            if (this.parameter is null) throw new InvalidOperationException("Routing parameter is missing.");

            // Runs synchronously with the same concrete-router cast as the legacy path. The state
            // returns to IDLE only if routing does not throw.
            var result = (Services.Container.Resolve<IAutomaticDesignRouter>() as AutomaticDesignRouter)
                .RunRouting(parameter);

            _ = TrySaveResult(result);

            Services.GetStatusService().AppState = MADAppState.IDLE;
        }

        private bool TrySaveResult(IMADResult result)
        {
            try
            {
                SaveResult(result);
                return true;
            }
            catch (Exception ex)
            {
                // Fatal is used only when the caller asked for a result file. Without --result,
                // SaveResult's missing-path exception is reported at Info. A MADException passes
                // through with its own level.
                ErrorLevel level = (resultFile is null) ? ErrorLevel.Info : ErrorLevel.Fatal;
                ErrorCode defaultCode = level.GetDefaultErrorCode();
                var exception = (ex as MADException)
                  ?? Services.ExceptionFactory.Create(level, defaultCode, $"Unable to save the result to path '{resultFile}'.", ex);
                Services.ErrorHandler.HandleException(exception);
                return false;
            }
        }

        /// <summary>
        /// Saves the result to the existing .json file, and creates a new file if it doesn't exist.
        /// </summary>
        /// <param name="result">The result.</param>
        private void SaveResult(IMADResult result)
        {
            // A null result throws before the path check, so it is reported at the level
            // TrySaveResult picked.
            if (result is null)
            {
                throw new ArgumentNullException(nameof(result), "No result.json path has been given.");
            }

            if (string.IsNullOrEmpty(resultFile) == true)
            {
                throw new ArgumentNullException(nameof(resultFile), "No result.json path has been given.");
            }

            // A path without an extension gets ".json" added, so "out\res" becomes "out\res.json".
            if (Path.HasExtension(resultFile) is false)
            {
                resultFile += ".json";
            }

            if (Path.IsPathRooted(resultFile) is false)
            {
                // A relative result path is anchored to the directory GetDirectory returns for the
                // parameter file, not to the current directory. The resolved path is written back
                // into the field.
                var parentDirectory = this.parameterFile.GetDirectory(true);
                resultFile = Path.Combine(parentDirectory, resultFile);
                resultFile = Path.GetFullPath(resultFile);    // Normalize the relative paths
            }
            // EnsurePath runs on the target directory before the write, so a result path in a
            // folder that does not exist yet can still be written.
            resultFile.GetDirectory(true).EnsurePath();

            string serialized = result.SerializeToJSONUsingDataContracts();
            File.WriteAllText(resultFile, serialized);
        }
        /// <summary>
        /// Exits the application.
        /// </summary>
        public void ExitApp(int exitCode = 0)
        {
            // this is a soft exit, MAD will always try their best to offer some kind of "exit code" 
            // shutdown option https://learn.microsoft.com/en-us/dotnet/api/system.windows.application.shutdown?view=windowsdesktop-7.0#system-windows-application-shutdown(system-int32)
            var statusService = Services?.GetStatusService();
            // Setting CLOSING before Shutdown means the same check in OnExit finds it already set
            // and does not set it again.
            if (statusService != null && statusService.AppState != MADAppState.CLOSING)
            {
                statusService.AppState = MADAppState.CLOSING;
            }
            // Goes through the dispatcher because ExitApp is also called from event handlers, such
            // as the exit request and the process guard, that may run off the UI thread.
            Dispatcher.Invoke(() => this.Shutdown(exitCode));
        }

        /// <summary>
        /// Creates the client process quard.
        /// guards that main app process don't clean exit will ensure that AD process will be shutted down within few seconds.
        /// </summary>
        /// <param name="processId">The process identifier of the client.</param>
        private void CreateClientProcessGuard(int processId = default)
        {
            // A handshake without a process id (the default 0) gets no guard.
            if (processId == default) return;

            // Looks for the client among the running processes. If it has already exited, no guard
            // is created.
            var process = Process.GetProcesses().FirstOrDefault(pr => pr.Id == processId);
            if (process is not null)
            {
                var clientProcess = new ClientProcess(process);
                var guard = new IsAliveGuard(clientProcess, 5000);
                // When the guard reports the client gone, the app shuts down with exit code 0.
                guard.Deceased += (object sender, EventArgs args) =>
                {
                    ExitApp();
                };
            }
        }

        /// <summary>
        /// Prints the help.
        /// </summary>
        private void PrintHelp()
        {
            Console.WriteLine("Use of this module in other than the original context is illegal and against the EULA.");
            Console.WriteLine("Press any key to continue...");
            // Blocks until a key is pressed, then exits the app.
            _ = Console.ReadKey();
            ExitApp();
        }


        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // The installer gets the final mode and the defaults flags, so all argument parsing
            // must be done first.
            AppInstaller.Initialize(new StartupOptions(Mode, feedbackEnabledByDefault, telemetryEnabledByDefault));
            AppServices = DIContainer.Instance.Resolve<IAppServices>();
            Services = DIContainer.Instance.Resolve<IAppServices>();
            // Exit requests from the service provider end the app with the exit code they carry.
            MADServiceProvider.OnExitRequested += (object o, ExitRequestedEventArgs e) =>
            {
                ExitApp(e.ExitCode);
            };
        }
    }
}
