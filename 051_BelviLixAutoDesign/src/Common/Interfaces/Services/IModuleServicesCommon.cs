/*
 * Declares the read-only set of shared services that a module's services object exposes, such as
 * the container, runtime, configuration, logging and dialogs, together with the exception and
 * error code factories. ModuleServicesBase implements it, fixing each property at construction.
 */
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Interfaces.Services.Settings;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    internal interface IModuleServicesCommon
    {
        IDIContainer Container { get; }
        IRuntimeService Runtime { get; }
        IConfigurationService Configuration { get; }
        ISettingsService Settings { get; }
        IModuleInfo Info { get; }
        IResourceService Resources { get; }
        IDialogService Dialogs { get; }
        ILogger Logger { get; }
        ITelemetryService Telemetry { get; }
        IErrorHandler ErrorHandler { get; }

        IMADExceptionFactory ExceptionFactory { get; }
        IMADErrorCodeFactory ErrorCodeFactory { get; }
    }
}
