using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Events;
using System.Globalization;

namespace BelviLix.AutoDesign.Common.Services;

/// <summary>
/// Contains static properties to query runtime environment info.
/// Each application must be initialized with application specific information.
/// </summary>
public class RuntimeService : IRuntimeService
{
    #region Privates
    /// <summary>
    /// Default constructor to instantiate object through IOC
    /// </summary>
    /// <param name="registry"></param>
    /// <param name="hashing"></param>
    public RuntimeService(IRegistryService registry, IHashCalculationService hashing)
    {
        Registry = registry;
        Hashing = hashing;
    }

    //
    // IOC DI Properties
    //

    private IRegistryService Registry { get; }

    private IHashCalculationService Hashing { get; }

    #endregion

    #region Internal Static

    /// <summary>
    /// Initializes the application specific information for the runtime service.
    /// </summary>
    /// <param name="current"></param>
    /// <param name="design"></param>
    /// <param name="platform"></param>
    /// <param name="tempPath"></param>
    internal static void Initialize(IApplicationInfo current, IApplicationInfo design, IApplicationInfo platform, string tempPath)
    {
        // Static state shared by every instance, so whichever instance the container resolves
        // reports the values set here; calling this again replaces them all.
        _CurrentApp = current;
        _DesignApp = design;
        _PlatformApp = platform;

        _TempPath = tempPath;

        // A new session GUID is made on every Initialize call, so calling it twice starts a second
        // session id.
        _SessionGuid = Guid.NewGuid();
        // The design app session starts as Guid.Empty and nothing shown here sets it, so
        // DesignAppSessionGuidStr reads "00000000-0000-0000-0000-000000000000" until it does.
        _DesignAppSessionGuid = Guid.Empty;

        _OperatingSystem = GetOperatingSystem();
    }

    /// <summary>
    /// Replaces the API, design and platform info without touching the session, temp path or
    /// operating system values set by Initialize.
    /// </summary>
    public static void UpdateAppInfos(IApplicationInfo api, IApplicationInfo design, IApplicationInfo platform)
    {
        _MADAPI = api;
        _DesignApp = design;
        _PlatformApp = platform;
    }

    #endregion

    #region Static Read-Only Properties
    private static BuildConfigurationType _BuildConfiguration = BuildConfigurationType.Release;
    /// <summary>
    /// Gets the current build configuration type.
    /// </summary>
    public BuildConfigurationType BuildConfiguration => _BuildConfiguration;

    private static IApplicationInfo _CurrentApp;
    /// <summary>
    /// Gets information about the currently running application.
    /// </summary>
    public IApplicationInfo CurrentApp => _CurrentApp;

    private static IApplicationInfo _MADAPI;
    /// <summary>
    /// Gets MADAPI information when architecture contains it. Can be null.
    /// </summary>
    public IApplicationInfo MADAPI => _MADAPI;

    private static IApplicationInfo _DesignApp;
    /// <summary>
    /// Gets the information about the connected design application when architecture contains it. Can be null.
    /// </summary>
    public IApplicationInfo DesignApp => _DesignApp;

    private static IApplicationInfo _PlatformApp;
    /// <summary>
    /// Gets information about the connected platform when architecture contains it. Can be null.
    /// </summary>
    public IApplicationInfo PlatformApp => _PlatformApp;

    private static IOSInfo _OperatingSystem;
    /// <summary>
    /// Gets information about the operating system where the application is running.
    /// </summary>
    public IOSInfo OperatingSystem => _OperatingSystem;

    /// <summary>
    /// Gets the Windows UI culture that this process is started with.
    /// </summary>
    public CultureInfo WindowsCulture => CultureInfo.InstalledUICulture;

    /// <summary>
    /// Gets the currently active culture.
    /// </summary>
    public CultureInfo CurrentCulture => CultureInfo.CurrentCulture;

    /// <summary>
    /// Gets the currently active region.
    /// </summary>
    public RegionInfo CurrentRegion => RegionInfo.CurrentRegion;

    private static Guid _SessionGuid;
    /// <summary>
    /// Gets the unique GUID of our session. Corresponds to the instance of our application.
    /// </summary>
    public Guid SessionGuid => _SessionGuid;

    /// <summary>
    /// Gets the unique string representation of the <see cref="SessionGuid"/>.
    /// </summary>
    public string SessionGuidStr => SessionGuid.ToString("D");

    private static Guid _DesignAppSessionGuid;
    /// <summary>
    /// Gets the unique Guid of the design application session.
    /// Possible session can be BelviLix session, or empty value.
    /// </summary>
    public Guid DesignAppSessionGuid => _DesignAppSessionGuid;

    /// <summary>
    /// Gets the unique string representation of the <see cref="DesignAppSessionGuid"/>.
    /// </summary>
    public string DesignAppSessionGuidStr => DesignAppSessionGuid.ToString("D");

    /// <summary>
    /// Gets the BelviLix.NET user ID which is "AppData": Name of the user's Microsoft Windows profile without any parts of the user's account definition (domain).
    /// <para/>
    /// The full path to user's AppData folder is "C:\Users\John.Doe\AppData"
    /// <para/>
    /// The BelviLix.NET user ID is "John.Doe"
    /// </summary>
    public string BelviLixUserId => Registry.UserId;

    /// <summary>
    /// Gets the <see cref="BelviLixUserId"/> hashed with SHA256 algorithm.
    /// </summary>
    public string BelviLixUserIdHash => Hashing.CalculateSHA256Hash(BelviLixUserId);

    private static string _TempPath;
    /// <summary>
    /// Gets the temporary directory path to use for this session.
    /// </summary>
    public string TempPath => _TempPath;

    #endregion

    #region Static Methods

    /// <summary>
    /// Only the major version goes into Name, so version 10.0.19045 gives "Microsoft Windows 10".
    /// </summary>
    public static OSInfo GetOperatingSystem()
    {
        return new OSInfo
        {
            Name = $"Microsoft Windows {Environment.OSVersion.Version.Major}",
            PlatformID = Environment.OSVersion.Platform.ToString(),
            Version = Environment.OSVersion.Version,
            ServicePack = Environment.OSVersion.ServicePack,
            Culture = CultureInfo.InstalledUICulture,
        };
    }
    #endregion

    #region Application Closing

    /// <summary>
    /// The closing handlers run before this returns, blocking the caller for up to the timeout
    /// worked out below.
    /// </summary>
    public void AppClosing(object sender, ApplicationClosingArgs args)
    {
        if (args == null)
            throw new ArgumentNullException(nameof(args));

        InvokeAllOnApplicationClosingHandlers(args);
    }

    private void InvokeAllOnApplicationClosingHandlers(ApplicationClosingArgs args)
    {
        //** At least 100 seconds timeout for invoking all closing handlers async.
        var minimumTimeoutSpan = TimeSpan.FromSeconds(100);
        // A host that grants less than 100 seconds still gets the 100-second floor, so the wait
        // can outlast the time the host offered; for example 30 seconds remaining becomes 100
        // seconds.
        var timeoutSpan = args.TimeRemaining;
        timeoutSpan = timeoutSpan < minimumTimeoutSpan ? minimumTimeoutSpan : timeoutSpan;
        //
        var tokenSource = new CancellationTokenSource(timeoutSpan);
        var token = tokenSource.Token;
        //
        InvokeAllOnApplicationClosingHandlersAsync(args, token).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Each registered handler runs on its own thread pool task; one extra task polls every 50 ms
    /// until all handlers have finished or the token is cancelled.
    /// </summary>
    private async Task InvokeAllOnApplicationClosingHandlersAsync(ApplicationClosingArgs args, CancellationToken token)
    {
        var tasks = new List<Task>();
        int doneCount = 0;
        if (_OnApplicationClosing != null)
        {
            // GetInvocationList gives one entry per subscription, so a handler added twice runs
            // twice.
            foreach (var del in _OnApplicationClosing.GetInvocationList())
            {
                var handler = (ApplicationClosingHandler)del;
                tasks.Add(Task.Run(() =>
                {
                    handler(this, args);
                    // The counter is updated from several threads at once, so it is incremented atomically.
                    Interlocked.Increment(ref doneCount);
                }, token));
            }
        }
        // The count is taken before the polling task is added, so that task waits only for the
        // handler tasks.
        int tasksCount = tasks.Count;
        tasks.Add(Task.Run(() =>
        {
            while (doneCount < tasksCount && !token.IsCancellationRequested)
            {
                // **Important to sleep on background thread to wait for other handlers.
                Task.Delay(50).GetAwaiter().GetResult();
            }
        }));
        // When the token is cancelled first, WaitAll throws OperationCanceledException to the
        // AppClosing caller; a handler that throws surfaces as an AggregateException.
        Task.WaitAll(tasks.ToArray(), token);
    }

    /// <summary>
    /// Handlers are held in a private field behind explicit accessors, so only this class can raise
    /// the event.
    /// </summary>
    private event ApplicationClosingHandler _OnApplicationClosing;
    /// <summary>
    /// Register event handler for this event to get notified when the application is closing.
    /// </summary>
    public event ApplicationClosingHandler OnApplicationClosing
    {
        add { _OnApplicationClosing += value; }
        remove { _OnApplicationClosing -= value; }
    }
    #endregion
}
