/*
 * Gathers the application's shared services, from the DI container and runtime through settings,
 * logging, telemetry and dialogs, into one read-only object. It also implements IAppBasicServices,
 * so it can be passed wherever only the basic set is expected. The constructor stores every
 * argument as given and then checks one startup condition: when configuration reports registry
 * access, the registry must already hold a user ID.
 */
using System.CodeDom.Compiler;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Interfaces.Services.Settings;
using BelviLix.AutoDesign.Common.Utils;
using System;

namespace BelviLix.AutoDesign.Common.Services {
    public class AppServices : IAppServices, IAppBasicServices {
        public AppServices(
            IDIContainer container, IRuntimeService runtime,
            IRegistryService registry, IConfigurationService configuration, ISettingsService settings,
            ILogger logger, IResourceService resources, IErrorHandler errorHandler,
            IMADErrorCodeFactory errorCodeFactory,
            IMADExceptionFactory exceptionFactory,
            ITelemetryService telemetry,
            IDialogService dialogs
        ) {
            // All the assignments come before the check below, because that check reads
            // Configuration, Registry and ExceptionFactory through these properties.
            Container = container;
            Runtime = runtime;
            Registry = registry;
            Configuration = configuration;
            Settings = settings;
            Logger = logger;
            Resources = resources;
            ErrorCodeFactory = errorCodeFactory;
            ExceptionFactory = exceptionFactory;
            ErrorHandler = errorHandler;
            Telemetry = telemetry;
            Dialogs = dialogs;

            // Raise initialization exception if registry failed to record a used ID (it should)
            if (Configuration.HasRegistryAccess && String.IsNullOrEmpty(Registry.UserId)) {
                throw ExceptionFactory.Create(
                    ErrorLevel.Error,
                    ErrorCode.INITIALIZATION_FAILED,
                    "Failed to ensure BelviLix UserId at Windows' registry.",
                    null
                );
            }
        }

        public IDIContainer Container { get; }
        public IRuntimeService Runtime { get; }
        public IConfigurationService Configuration { get; }
        public IRegistryService Registry { get; }
        public ISettingsService Settings { get; }
        public ILogger Logger { get; }
        public IResourceService Resources { get; }
        public IMADErrorCodeFactory ErrorCodeFactory { get; }
        public IMADExceptionFactory ExceptionFactory { get; }
        public IErrorHandler ErrorHandler { get; }
        public ITelemetryService Telemetry { get; }
        public IDialogService Dialogs { get; }
    }
}
