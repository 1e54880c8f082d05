/*
 * One access point for all app-wide services: container, runtime, configuration, registry,
 * settings, resources, dialogs, logging, telemetry, error handling and both factories. It repeats
 * every member of the basic bundle but does not inherit that interface.
 */
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Interfaces.Services.Settings;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IAppServices
    {
        IDIContainer Container { get; }
        IRuntimeService Runtime { get; }
        IConfigurationService Configuration { get; }
        IRegistryService Registry { get; }
        ISettingsService Settings { get; }
        IResourceService Resources { get; }
        IDialogService Dialogs { get; }
        ILogger Logger { get; }
        ITelemetryService Telemetry { get; }
        IErrorHandler ErrorHandler { get; }
        IMADErrorCodeFactory ErrorCodeFactory { get; }
        IMADExceptionFactory ExceptionFactory { get; }
    }
}
