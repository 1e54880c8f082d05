/*
 * Turns error, feature and event argument objects into telemetry events and sends them through a
 * client created on first use. Each kind has a blocking wrapper and a Try method that checks the
 * enable flag (and, for errors, the level) and turns any exception into false. It also has a Send
 * method that skips handled args, builds the event and marks the args handled. Event data is
 * layered: GetData() adds context, the base-args overload adds timestamp, domain and culture, and
 * each typed overload adds its own fields. Every send is bracketed by Transmissions.Start and End.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models.Telemetry;
using BelviLix.AutoDesign.Common.Models.Telemetry.Args;
using BelviLix.Telemetry.Client;
using System.Globalization;

namespace BelviLix.AutoDesign.Common.Services;

/// <summary>
/// Thread safe service to send telemetry. Defines BelviLix.NET environment type, telemetry settings, and implements specific
/// telemetry events of BelviLix.NET.
/// </summary>
public class TelemetryService : ITelemetryService
{
    // ** IMPORTANT: Datetime format must be the same as in: Server > packages > BelviLix.Telemetry.Server > EventFormatter.cs
    /// <value><inheritdoc cref="ITelemetryService.DateTimeFormat" path="*"/></value>
    public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.ffff";
    /// <summary>
    /// Upper bound for the encrypted Exception field built in GetData(MADErrorTelemetryArgs). The
    /// fallback text in EncryptException writes 4000 literally rather than reading this constant.
    /// </summary>
    public const int NewRelicFieldMaxLength = 4000;

    /// <summary>
    /// Null unless a client is passed to the constructor; the Client property fills it on first
    /// use.
    /// </summary>
    private ITelemetryClient _Client;

    /// <summary>
    /// Construct telemetry service and initializes the client internally.
    /// </summary>
    /// <param name="configuration"></param>
    /// <param name="runtime"></param>
    /// <param name="crypter"></param>
    /// <param name="transmissions"></param>
    /// <param name="client">Optional telemetry client for unit testing.</param>
    public TelemetryService(
        ITelemetryConfigurationService configuration,
        IRuntimeService runtime,
        IAsymmetricCryptographyService crypter,
        ITransmissionMonitorService transmissions,
        ITelemetryClient client = null)
    {
        Configuration = configuration;
        Runtime = runtime;
        Crypter = crypter;
        Transmissions = transmissions;
        // An injected client means CreateClient never runs. Each instance constructed adds the
        // transmission monitor's closing handler to the runtime event again.
        _Client = client; // For unit testing only.
        // Attach cleanup for the application closing event
        Runtime.OnApplicationClosing += Transmissions.OnApplicationClosing;
    }

    //
    // IOC DI Properties
    //

    private ITelemetryConfigurationService Configuration { get; set; }

    private IRuntimeService Runtime { get; set; }

    private IAsymmetricCryptographyService Crypter { get; }

    private ITransmissionMonitorService Transmissions { get; }

    /// <summary>
    /// These context values are read from Configuration and Runtime on every access, so each event
    /// reflects the state at send time. The ?. members yield null when that application is absent,
    /// and SetIfHasValue then drops them.
    /// </summary>
    private ErrorLevel ErrorTelemetryLevelRequirement => Configuration.ErrorTelemetryLevelRequirement;

    private string Timestamp => DateTime.UtcNow.ToString(DateTimeFormat);

    private string Environment => Configuration.Environment.ToString("G");

    private string BuildConfiguration => Runtime.BuildConfiguration.ToString("G");

    private string BelviLixUserIdHash => Configuration.BelviLixUserIdHash;

    private string SessionId => Runtime.SessionGuidStr;

    private string Culture => Runtime.CurrentCulture.Name;

    private string OSVersion => Runtime.OperatingSystem.Version.ToString();

    private string OSCulture => Runtime.OperatingSystem.Culture.Name;
    /// <summary>
    /// AppType, AppVersion, OSVersion and OSCulture dereference Runtime members without ?., so
    /// CurrentApp and OperatingSystem must be set before any data is gathered.
    /// </summary>
    private string AppType => Runtime.CurrentApp.Type.ToString("G");

    private string AppVersion => Runtime.CurrentApp.VersionStr;

    private string ApiVersion => Runtime.MADAPI?.VersionStr;

    private string DesignAppType => Runtime.DesignApp?.Type.ToString("G");

    private string DesignAppVersion => Runtime.DesignApp?.VersionStr;

    private string DesignAppSession => Runtime.DesignAppSessionGuidStr;

    private string PlatformType => Runtime.PlatformApp?.Type.ToString("G");

    private string PlatformVersion => Runtime.PlatformApp?.VersionStr;


    /// <summary>
    /// Lazy creation means environment, credentials and buffer settings are read at the first send,
    /// not at construction, and an Unknown environment throws only then.
    /// </summary>
    private ITelemetryClient Client
    {
        get
        {
            if (_Client is null)
            {
                _Client = CreateClient();
            }
            return _Client;
        }
    }

    private TelemetryClient CreateClient()
    {
        var settings = GetTelemetrySettings(Configuration.Environment);
        return new TelemetryClient(
            Configuration.ClientId,
            Configuration.ClientSecret,
            settings,
            Configuration.TelemetryEventBufferSize,
            Configuration.TelemetryBufferTimeoutSeconds);
    }

    /// <summary>
    /// Unknown throws NullReferenceException and an undefined enum value throws
    /// ArgumentOutOfRangeException. Either surfaces through SendTelemetryAsync and is logged and
    /// swallowed by TrySendTelemetryAsync.
    /// </summary>
    private TelemetrySettings GetTelemetrySettings(Enums.CloudEnvironment environment)
    {
        // Unknown
        // Local (localhost)
        // Development
        // QA
        // Production
        // AzureChina

        switch (environment)
        {
            case Enums.CloudEnvironment.Unknown:
                throw new NullReferenceException("No telemetry settings have been defined for the client.");
            case Enums.CloudEnvironment.Local:
                return TelemetrySettings.Local;
            case Enums.CloudEnvironment.Development:
                return TelemetrySettings.Development;
            case Enums.CloudEnvironment.QA:
                return TelemetrySettings.Qa;
            case Enums.CloudEnvironment.Production:
                return TelemetrySettings.Production;
            case Enums.CloudEnvironment.AzureChina:
                return TelemetrySettings.AzureChina;
            default:
                throw new ArgumentOutOfRangeException(nameof(environment), environment, null);
        }
    }

    /// <summary>
    /// Runs before every encryption, so the crypter is re-initialized with the current
    /// CrypterSecret each time an exception is encrypted.
    /// </summary>
    private void InitializeCrypter()
    {
        Crypter.Initialize(Configuration.CrypterSecret);
    }

    /// <summary>
    /// Blocks the caller until the async send finishes; exceptions from it, including the
    /// ArgumentNullException for null, propagate.
    /// </summary>
    public void SendErrorTelemetry(IMADException args)
    {
        SendErrorTelemetryAsync(args).GetAwaiter().GetResult();
    }

    public bool TrySendErrorTelemetry(IMADException args)
    {
        return TrySendErrorTelemetryAsync(args).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Any exception, including one from a null argument, becomes false. True only means nothing
    /// threw: a failed network send is swallowed further down, and nothing is sent when
    /// LogExceptionStatus asks for no action.
    /// </summary>
    public async Task<bool> TrySendErrorTelemetryAsync(IMADException exception)
    {
        try
        {
            if (!Configuration.IsErrorTelemetryEnabled)
                return false;

            // Levels compare by enum order; anything below the configured requirement is not sent.
            if (exception.Level < ErrorTelemetryLevelRequirement)
                return false;

            await SendErrorTelemetryAsync(exception).ConfigureAwait(false);
            return true;
        }
        catch (Exception)
        {
            // Do not throw, just report that it failed and then return false.
            return false;
        }
    }

    /// <summary>
    /// Converts the exception into MADErrorTelemetryArgs and sends through the args overload, which
    /// checks the enable flag and level again, so this direct path is filtered too. The outcome is
    /// written back to SendTelemetryExceptionStatus.
    /// </summary>
    public async Task SendErrorTelemetryAsync(IMADException exception)
    {
        if (exception == null)
            throw new ArgumentNullException(nameof(exception));

        // Nothing is sent, and the status is left untouched, unless the exception's log status
        // asks for an action.
        if (!exception.LogExceptionStatus.IsActionRequired())
            return;

        try
        {
            // WasShownToUser is true when showing is pending or already done. The as cast leaves
            // Exception null for an IMADException that is not an Exception, and GetData then omits
            // the Exception field.
            var args = new MADErrorTelemetryArgs()
            {
                Timestamp = exception.Timestamp,
                Culture = CultureInfo.CurrentUICulture.Name,
                Level = exception.Level,
                ErrorCode = exception.ErrorCode,
                FriendlyMessage = exception.FriendlyMessage,
                Message = exception.Message,
                WasShownToUser = exception.ShowExceptionStatus.IsActionRequired() || exception.ShowExceptionStatus.IsActionPerformed(),
                Exception = exception as Exception,
                ForceSend = false
            };
            await SendErrorTelemetryAsync(args).ConfigureAwait(false);
            // Recorded once the inner call returns. A failed network send is logged inside
            // TrySendTelemetryAsync and never reaches the catch below, so only failures while
            // gating or building data mark Failed.
            exception.SendTelemetryExceptionStatus = HandleErrorStatus.Successful;
        }
        catch (Exception)
        {
            exception.SendTelemetryExceptionStatus = HandleErrorStatus.Failed;
            throw;
        }
    }


    // MADAPI

    public void SendErrorTelemetry(MADErrorTelemetryArgs args)
    {
        SendErrorTelemetryAsync(args).GetAwaiter().GetResult();
    }

    public bool TrySendErrorTelemetry(MADErrorTelemetryArgs args)
    {
        return TrySendErrorTelemetryAsync(args).GetAwaiter().GetResult();
    }

    public async Task<bool> TrySendErrorTelemetryAsync(MADErrorTelemetryArgs args)
    {
        try
        {
            // Honor the user decision to not sent any telemetry.
            if (!Configuration.IsErrorTelemetryEnabled)
                return false;

            // Honor the agreement with customer and only send error telemetry that the customer has agreed to be sent.
            if (args.Level < ErrorTelemetryLevelRequirement)
                return false;

            await SendErrorTelemetryAsync(args).ConfigureAwait(false);
            return true;
        }
        catch (Exception)
        {
            // Do not throw, just report that it failed and return false.
            return false;
        }
    }

    /// <summary>
    /// Returns silently when disabled, already handled or below the level requirement; a handled
    /// args object is not sent again.
    /// </summary>
    public async Task SendErrorTelemetryAsync(MADErrorTelemetryArgs args)
    {
        // Honor the user decision to not send any telemetry.
        if (!Configuration.IsErrorTelemetryEnabled || args.IsHandled)
            return;

        // Honor the agreement with customer and only send error telemetry that the customer has agreed to be sent.
        if (args.Level < ErrorTelemetryLevelRequirement)
            return;

        var telemetry = new TelemetryEvent()
        {
            Id = "MADERROR",
            UserId = Configuration.BelviLixUserIdHash,
            Data = GetData(args),
            IpAddress = null
        };

        await TrySendTelemetryAsync(telemetry).ConfigureAwait(false);
        // Set even when TrySendTelemetryAsync returned false, since its result is not checked, so
        // a failed send is not retried with the same args.
        args.IsHandled = true;
    }

    /// <summary>
    /// Send MADFeature telemetry.
    /// </summary>
    /// <param name="args"></param>
    public void SendFeatureTelemetry(MADFeatureTelemetryArgs args)
    {
        SendFeatureTelemetryAsync(args).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Try to send MADFeature telemetry.
    /// </summary>
    /// <inheritdoc cref="ITelemetryService.TrySendFeatureTelemetry" path="*"/>
    public bool TrySendFeatureTelemetry(MADFeatureTelemetryArgs args)
    {
        return TrySendFeatureTelemetryAsync(args).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Try to send MADFeature telemetry.
    /// </summary>
    /// <inheritdoc cref="ITelemetryService.TrySendFeatureTelemetry" path="*"/>
    public async Task<bool> TrySendFeatureTelemetryAsync(MADFeatureTelemetryArgs args)
    {
        try
        {
            // Feature telemetry has only the enable flag; there is no level filter as for errors.
            if (!Configuration.IsFeatureTelemetryEnabled)
                return false;

            await SendFeatureTelemetryAsync(args).ConfigureAwait(false);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Send MADFeature telemetry.
    /// </summary>
    /// <inheritdoc cref="ITelemetryService.TrySendFeatureTelemetry" path="*"/>
    public async Task SendFeatureTelemetryAsync(MADFeatureTelemetryArgs args)
    {
        if (!Configuration.IsFeatureTelemetryEnabled || args.IsHandled)
            return;

        var telemetry = new TelemetryEvent()
        {
            Id = "MADFEATURE",
            UserId = Configuration.BelviLixUserIdHash,
            Data = GetData(args),
            IpAddress = null
        };

        await TrySendTelemetryAsync(telemetry).ConfigureAwait(false);
        args.IsHandled = true;
    }

    /// <summary>
    /// Send MADEvent telemetry.
    /// </summary>
    /// <param name="args"></param>
    public void SendEventTelemetry(MADEventTelemetryArgs args)
    {
        SendEventTelemetryAsync(args).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Try to send MADEvent telemetry.
    /// </summary>
    /// <inheritdoc cref="ITelemetryService.TrySendEventTelemetry" path="*"/>
    public bool TrySendEventTelemetry(MADEventTelemetryArgs args)
    {
        return TrySendEventTelemetryAsync(args).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Try to send MADEvent telemetry.
    /// </summary>
    /// <inheritdoc cref="ITelemetryService.TrySendEventTelemetry" path="*"/>
    public async Task<bool> TrySendEventTelemetryAsync(MADEventTelemetryArgs args)
    {
        try
        {
            if (!Configuration.IsEventTelemetryEnabled)
                return false;

            await SendEventTelemetryAsync(args).ConfigureAwait(false);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Send MADEvent telemetry.
    /// </summary>
    /// <inheritdoc cref="ITelemetryService.TrySendEventTelemetry" path="*"/>
    public async Task SendEventTelemetryAsync(MADEventTelemetryArgs args)
    {
        if (!Configuration.IsEventTelemetryEnabled || args.IsHandled)
            return;

        var telemetry = new TelemetryEvent()
        {
            Id = "MADEVENT",
            UserId = Configuration.BelviLixUserIdHash,
            Data = GetData(args),
            IpAddress = null
        };

        await TrySendTelemetryAsync(telemetry).ConfigureAwait(false);
        args.IsHandled = true;
    }

    /// <summary>
    /// Failures are logged through the container's ILogger and reported as false instead of thrown;
    /// the Send methods in this class ignore the result.
    /// </summary>
    private async Task<bool> TrySendTelemetryAsync(TelemetryEvent telemetry)
    {
        try
        {
            await SendTelemetryAsync(telemetry).ConfigureAwait(false);
            return true;
        }
        catch (Exception ex)
        {
            DIContainer.Instance.Resolve<ILogger>().LogMessage(MessageCode.TELEMETRY_SEND_STATUS, $"Sending telemetry failed. {ex}");
            return false;
        }
    }

    /// <summary>
    /// The current SynchronizationContext is cleared before awaiting, so continuations inside the
    /// client do not post back to the caller's context. The blocking wrappers wait on the calling
    /// thread, and a captured single-threaded context would deadlock them. The previous context is
    /// set back in finally.
    /// </summary>
    private async Task SendTelemetryAsync(TelemetryEvent telemetry)
    {
        var previousContext = System.Threading.SynchronizationContext.Current;
        System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        Guid guid = Guid.Empty;

        try
        {
            // If Start throws, guid stays Guid.Empty and the finally block still passes it to End.
            guid = Transmissions.Start();

            var status = await Client.SendEvents(new TelemetryEvent[] { telemetry }).ConfigureAwait(false);
            DIContainer.Instance.Resolve<ILogger>().LogMessage(MessageCode.TELEMETRY_SEND_STATUS, $"Telemetry send with status HTTP {status.ToString("D")}: {status.ToString("G")}");
        }
        finally
        {
            Transmissions.End(guid);
            System.Threading.SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }

    /// <summary>
    /// Error fields go on top of the common layers. Level is written by name, WasShownToUser as a
    /// bool, and the exception only when present.
    /// </summary>
    private Dictionary<string, object> GetData(MADErrorTelemetryArgs args)
    {
        var data = GetData(args as MADTelemetryArgsBase);
        data[nameof(args.Level)] = args.Level.ToString("G");
        data[nameof(args.ErrorCode)] = args.ErrorCode;
        data[nameof(args.FriendlyMessage)] = args.FriendlyMessage;
        data[nameof(args.Message)] = args.Message;
        data[nameof(args.WasShownToUser)] = args.WasShownToUser;

        if (args.Exception != null)
        {
            // The encrypted text is kept within NewRelicFieldMaxLength; if encryption throws, a
            // fixed plain-text note is sent instead.
            var isSucceed = TryEncryptException(args.Exception, NewRelicFieldMaxLength, out var encrypted);
            data[nameof(args.Exception)] = (isSucceed ? encrypted : "Encrypting the exception failed.");
        }

        return data;
    }

    private Dictionary<string, object> GetData(MADFeatureTelemetryArgs args)
    {
        var data = GetData(args as MADTelemetryArgsBase);
        // Optional string fields are added only when non-empty; Success is always present.
        SetIfHasValue(data, nameof(args.Key), args.Key);
        SetIfHasValue(data, nameof(args.FeedbackLinkId), args.FeedbackLinkId);
        SetIfHasValue(data, nameof(args.Mode), args.Mode);
        data[nameof(args.Success)] = args.Success;
        SetIfHasValue(data, nameof(args.Result), args.Result);
        // Start and end times use the same DateTimeFormat as Timestamp; a null value gives null
        // and the field is left out.
        SetIfHasValue(data, nameof(args.StartTime), args.StartTime?.ToString(DateTimeFormat));
        SetIfHasValue(data, nameof(args.EndTime), args.EndTime?.ToString(DateTimeFormat));
        SetIfHasValue(data, nameof(args.Duration), args.Duration?.ToString());
        SetIfHasValue(data, nameof(args.ErrorCode), args.ErrorCode);

        return data;
    }

    private Dictionary<string, object> GetData(MADEventTelemetryArgs args)
    {
        var data = GetData(args as MADTelemetryArgsBase);
        // Key is set directly, so it is present even when null or empty, unlike in the feature
        // overload.
        data[nameof(args.Key)] = args.Key;
        return data;
    }

    /// <summary>
    /// Gets the common data to be included into the telemetry data.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    private Dictionary<string, object> GetData(MADTelemetryArgsBase args)
    {
        // Runs after GetData(), so the args Timestamp replaces the send-time Timestamp under the
        // same key. A non-empty args Culture replaces the runtime Culture, while an empty one
        // keeps it: args.Culture empty with runtime culture de-DE gives Culture = de-DE.
        var data = GetData();
        data[nameof(args.Timestamp)] = args.Timestamp.ToString(DateTimeFormat);
        SetIfHasValue(data, nameof(args.Domain), args.Domain);
        SetIfHasValue(data, nameof(args.Culture), args.Culture);
        return data;
    }

    // Timestamp, Environment, BuildConfiguration, AppType, AppVersion, SessionId, DesignAppType, DesignAppVersion, ...
    private Dictionary<string, object> GetData()
    {
        // Common context for every event. Timestamp, Environment and BuildConfiguration are always
        // present; the rest only when non-empty.
        var data = new Dictionary<string, object>();
        data[nameof(Timestamp)] = Timestamp;
        data[nameof(Environment)] = Environment;
        data[nameof(BuildConfiguration)] = BuildConfiguration;
        SetIfHasValue(data, nameof(BelviLixUserIdHash), BelviLixUserIdHash);
        SetIfHasValue(data, nameof(AppType), AppType);
        SetIfHasValue(data, nameof(AppVersion), AppVersion);
        SetIfHasValue(data, nameof(SessionId), SessionId);
        SetIfHasValue(data, nameof(DesignAppType), DesignAppType);
        SetIfHasValue(data, nameof(DesignAppVersion), DesignAppVersion);
        SetIfHasValue(data, nameof(DesignAppSession), DesignAppSession);
        SetIfHasValue(data, nameof(PlatformType), PlatformType);
        SetIfHasValue(data, nameof(PlatformVersion), PlatformVersion);
        SetIfHasValue(data, nameof(Culture), Culture);
        SetIfHasValue(data, nameof(OSCulture), OSCulture);
        SetIfHasValue(data, nameof(OSVersion), OSVersion);
        // The hash of the crypter secret travels with each event, including those without an
        // encrypted field. It is omitted when Configuration or the hash is null or empty.
        SetIfHasValue(data, "EncryptionKeyHash", this?.Configuration?.CrypterSecretHash); // See also Server (BelviLix.Telemetry.Server) dependencies for the decryption configuration.
        return data;
    }

    /// <summary>
    /// Skips null or empty values without touching the key, so an earlier value under the same name
    /// survives.
    /// </summary>
    private void SetIfHasValue(Dictionary<string, object> dictionary, string name, string value)
    {
        if (string.IsNullOrEmpty(value))
            return;

        dictionary[name] = value;
    }

    #region Sending

    /// <summary>
    /// Any exception during encryption gives false with encrypted set to null; GetData then writes
    /// its fallback text.
    /// </summary>
    protected bool TryEncryptException(object exception, int maxLength, out string encrypted)
    {
        try
        {
            encrypted = EncryptException(exception, maxLength);
            return true;
        }
        catch (Exception)
        {
            encrypted = null;
            return false;
        }
    }

    // Enrypt the exception and make sure the encrypted content does not exceed max length.
    protected string EncryptException(object exception, int maxLength)
    {
        if (maxLength <= 0)
            throw new ArgumentException(nameof(maxLength));

        string msg = exception?.ToString();
        string encrypted = EncryptException(exception);
        // Try to recreate the exception content to fit the max length when encrypted.
        if (!string.IsNullOrEmpty(encrypted) && encrypted.Length > maxLength)
        {
            // The plain text is first cut to half the limit, e.g. 2000 characters for 4000, before
            // the clipping loop.
            if (msg.Length > (maxLength / 2))
                msg = msg.Substring(0, (maxLength / 2));
            int attempts = 10;
            // With 4000, clipLength is 80; each round removes 83 characters and appends three
            // dots, a net cut of 80.
            int clipLength = (maxLength / 50); // Attempt to make a gap between attempts.
            // Each round encrypts before clipping, so with 4000 the attempts encrypt 2000, 1920,
            // 1840 ... down to 1280 characters, stopping early once the result fits.
            for (int i = attempts; encrypted.Length > maxLength && i > 0; i--)
            {
                encrypted = EncryptException(msg);
                msg = msg.Substring(0, msg.Length - (clipLength + 3)) + "..."; // Clip.
            }
            // If the result is still too long after ten rounds, a fixed text replaces the
            // ciphertext; that text is not encrypted.
            if (encrypted.Length > maxLength)
                encrypted = $"New Relic fields max length (4000 characters) exceeded. Unable to shorten the message after {attempts} attemps.";
        }

        // Check that all succeeded.
        if (encrypted.Length > maxLength)
            encrypted = String.Empty; // Better to send empty error rather than nothing at all.

        // The result is at most maxLength long: ciphertext, the fixed text, or an empty string
        // when even the fixed text exceeds a small maxLength.
        return encrypted;
    }

    // Encrypt the exception.
    protected string EncryptException(object exception)
    {
        // A null or empty text is returned as is, without initializing or calling the crypter.
        var msg = exception?.ToString();
        if (string.IsNullOrEmpty(msg))
            return msg;

        InitializeCrypter();

        return Crypter.Encrypt(exception.ToString());
    }

    #endregion
}
