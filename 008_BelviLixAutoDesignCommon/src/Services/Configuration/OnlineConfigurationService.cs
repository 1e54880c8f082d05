/*
 * Fetches the application configuration from the configuration API at the registry-stored URL, and
 * keeps the latest result together with its load status. Each successful load is announced through
 * the OnOnlineConfigurationUpdated event, carrying both the old and new configurations.
 * UpdateConfiguration does the work and throws on failure. TryUpdateConfiguration and its async
 * wrapper turn any failure into a handled warning-level exception and a false result.
 */
using System;
using System.Threading.Tasks;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Models.Configuration;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Models.Configuration.Online.WebClient;
using BelviLix.AutoDesign.Common.Services.Configuration.WebClient;

namespace BelviLix.AutoDesign.Common.Services.Configuration;

public class OnlineConfigurationService : IOnlineConfigurationService
{
    public OnlineConfigurationService(
        IRegistryService registry,
        IRuntimeService runtime,
        IMADExceptionFactory exceptionFactory,
        IErrorHandler errorHandler) 
    {
        Registry = registry;
        Runtime = runtime;
        ExceptionFactory = exceptionFactory;
        ErrorHandler = errorHandler;
    }

    private IRegistryService Registry { get; }
    private IRuntimeService Runtime { get; }
    private IMADExceptionFactory ExceptionFactory { get; }
    private IErrorHandler ErrorHandler { get; }

    public ConfigLoadStatus LoadedStatus { get; private set; }
    private MADConfiguration Configuration { get; set; }

    #region Online configuration updating

    /// <summary>
    /// Runs the synchronous update on a thread-pool thread. The bool result is awaited but
    /// discarded, so callers learn of a failure only through the error handler.
    /// </summary>
    public async Task TryUpdateConfigurationAsync() => 
        await Task.Run<bool>(TryUpdateConfiguration);

    public bool TryUpdateConfiguration()
    {
        try
        {
            UpdateConfiguration();
            return true;
        }
        catch (Exception ex)
        {
            // Exceptions already of the application's exception type pass through as they are, and
            // anything else is wrapped as a warning with the online-config-load-failed code.
            // Handlers run inside UpdateConfiguration, so a throwing subscriber also lands here
            // and returns false, even though Configuration and LoadedStatus have already been
            // replaced.
            IMADException exception = ex as IMADException ?? ExceptionFactory.Create(ErrorLevel.Warning, ErrorCode.ONLINE_CONFIG_LOAD_FAILED, ex);
            ErrorHandler.HandleException(exception);
            return false;
        }
    }

    public void UpdateConfiguration()
    {
        // A new client is built on each call, reading ConfigUrl and the running app's version
        // every time. RegistryService.ConfigUrl throws when the machine-level value is missing or
        // empty.
        ConfigurationAPIClient configurationApi = new(new ClientArgs
        {
            Endpoint = Registry.ConfigUrl,
            Version = Runtime.CurrentApp.Version
        });

        MADConfiguration configuration = configurationApi.Get();
        // FillMissing tolerates a null configuration, so it can run before the null check below.
        FillMissing(configuration);

        if(configuration == null) { throw new NullReferenceException("No online configuration received from the API."); }

        // Store old configuration
        MADConfiguration oldConfiguration = Configuration;

        // Update configuration
        Configuration = configuration;
        // Status and configuration are set before the handlers run, so the args carry the new
        // state.
        LoadedStatus = ConfigLoadStatus.Online;

        InvokeOnOnlineConfigurationUpdated(oldConfiguration);
    }

    // Copies the telemetry environment to the feedback configuration
    private void FillMissing(MADConfiguration configuration)
    {
        if (configuration?.Feedback is not null && configuration?.Telemetry is not null)
        {
            configuration.Feedback.Environment = configuration.Telemetry.Environment;
        }
    }
    #endregion Online configuration updating

    #region OnOnlineConfigurationUpdated handler
    public event ConfigurationUpdatedHandler OnOnlineConfigurationUpdated;

    private void InvokeOnOnlineConfigurationUpdated(MADConfiguration oldConfiguration)
    {
        // Create args
        ConfigurationUpdatedArgs args = new(LoadedStatus, oldConfiguration, Configuration);
        InvokeOnOnlineConfigurationUpdated(args);
    }
    private void InvokeOnOnlineConfigurationUpdated(ConfigurationUpdatedArgs args)
    {
        if (OnOnlineConfigurationUpdated != null)
        {
            // Handlers are called one by one in subscription order, and the first one that throws
            // stops the rest.
            foreach (Delegate eventDelegate in OnOnlineConfigurationUpdated.GetInvocationList())
            { ((ConfigurationUpdatedHandler)eventDelegate)(this, args); }
        }
    }
    #endregion OnOnlineConfigurationUpdated handler
}
