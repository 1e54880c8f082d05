/*
 * Base for module services objects, holding the shared services as read-only properties assigned
 * once in the constructor. The short constructor unpacks an IAppServices into the full one, taking
 * every service from it except the error code factory and module info, which come from the caller.
 * The full constructor only stores each argument. Subclasses such as ModuleServices can rely on
 * these properties being set before their own constructor body runs.
 */
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Interfaces.Services.Settings;

namespace BelviLix.AutoDesign.Common.Services
{
    internal abstract class ModuleServicesBase : IModuleServicesCommon
    {
        #region Public constructors

        /// <summary>
        /// appServices must not be null, because its members are read while the chained
        /// constructor's arguments are built; a null throws NullReferenceException before any
        /// property is set.
        /// </summary>
        public ModuleServicesBase(IAppServices appServices,IModuleInfo info, IMADErrorCodeFactory errorCodeFactory) :
            this(appServices.Container, appServices.Runtime, appServices.Configuration, appServices.Settings, appServices.Logger, appServices.Resources, appServices.ErrorHandler, appServices.Telemetry, appServices.ExceptionFactory, errorCodeFactory, appServices.Dialogs, info)
        {
        }

        public ModuleServicesBase(IDIContainer container, IRuntimeService runtime, IConfigurationService configuration,
            ISettingsService settings, ILogger logger, IResourceService resources, IErrorHandler errorHandler,
            ITelemetryService telemetry, IMADExceptionFactory exceptionFactory, IMADErrorCodeFactory errorCodeFactory,
            IDialogService dialogs, IModuleInfo info)
        {
            // No argument is checked here, so a null service is stored as given.
            this.Container = container;
            this.Runtime = runtime;
            this.Configuration = configuration;
            this.Settings = settings;
            this.Logger = logger;
            this.Resources = resources;
            this.ErrorHandler = errorHandler;
            this.Telemetry = telemetry;
            this.ExceptionFactory = exceptionFactory;
            this.ErrorCodeFactory = errorCodeFactory;
            this.Dialogs = dialogs;
            this.Info = info;
        }

        #endregion Public constructors

        #region Properties

        public IDIContainer Container { get; }
        public IRuntimeService Runtime { get; }
        public IConfigurationService Configuration { get; }
        public ISettingsService Settings { get; }
        public ILogger Logger { get; }
        public IResourceService Resources { get; }

        public IMADErrorCodeFactory ErrorCodeFactory { get; }
        public IMADExceptionFactory ExceptionFactory { get; }
        public IErrorHandler ErrorHandler { get; }
        public ITelemetryService Telemetry { get; }
        public IDialogService Dialogs { get; }
        public IModuleInfo Info { get; }

        #endregion Properties
    }
}
