/*
 * Sets up process-wide configuration through the static Initialize, which passes app names and the
 * temp path to RuntimeService, sets factory defaults for text file logging and dialogs, and stores
 * registry access and a loaded flag in static state that every instance reports. Each instance
 * holds the injected sub-services and relays online updates. The online service's update event
 * reaches this class, updates the comparer finds unchanged are dropped, and the rest are raised
 * again to the endpoint, telemetry and feedback services.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using System;
using BelviLix.AutoDesign.Common.Models.Configuration.Args;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Factories.Internal.Logging;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Factories;
using BelviLix.AutoDesign.Common.Factories.Internal;

namespace BelviLix.AutoDesign.Common.Services.Configuration
{
    public class ConfigurationService : IConfigurationService
    {
        #region --- Properties ---

        /// <summary>
        /// Static, so every instance shares them; only Initialize sets them, and both stay false
        /// until it has run.
        /// </summary>
        private static bool _IsLoaded { get; set; } = false;
        private static bool _HasRegistryAccess { get; set; } = false;

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Runs RuntimeService, logging and dialog setup in that order and stores the flags
        /// afterwards. _IsLoaded is set last, so if LoggingInitialize throws for a missing log file
        /// on a first call, IsInitialized stays false.
        /// </summary>
        public static void Initialize(ConfigurationArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            RuntimeService.Initialize(args.CurrentApp, args.DesignApp,
                args.PlatformApp, args.TempPath);

            LoggingInitialize(args);
            DialogsInitialize(args);

            _HasRegistryAccess = args.HasWindowsRegistryAccess;

            _IsLoaded = true;
        }

        private static void LoggingInitialize(ConfigurationArgs args)
        {
            // Only the two text file log types touch the factories; any other log type leaves the
            // default log type and log file as they were. A null or empty LogFile is rejected
            // before either factory value changes.
            if (args.LogType == LogType.TxtFile || args.LogType == LogType.EncryptedTxtFile)
            {
                if (string.IsNullOrEmpty(args.LogFile))
                {
                    throw new ArgumentNullException("args.LogFile");
                }

                NewLogEntryHandlerFactory.DefaultLogType = args.LogType;
                LogFileWriterFactory.LogFile = args.LogFile;
            }
        }

        private static void DialogsInitialize(ConfigurationArgs args)
        {
            // Writes into a static field of UIConfigurationService and a static default of the
            // dialog factory rather than into any instance.
            UIConfigurationService._IsGUIEnabled = args.IsGUIEnabled;
            DialogRequestHandlerFactory.DefaultDialogTechUsed = args.DialogTechUsed;
        }

        #endregion

        #region --- Interface implementations ---

        // Interface implementations
        #region --- Constructors ---

        public ConfigurationService(ITelemetryConfigurationService telemetry, 
            IFeedbackConfigurationService feedback, 
            IEndpointConfigurationService endpoint, 
            IFeatureConfigurationService features, 
            IUIConfigurationService ui,
            IOnlineConfigurationService online,
            IMADEqualityComparer comparer)
        {
            Telemetry = telemetry;
            Feedback = feedback;
            Endpoints = endpoint;
            Features = features;
            UI = ui;
            Online = online;
            Comparer = comparer;

            // Wiring comes before the update attempt below, so an update the online service
            // reports is relayed to the endpoint, telemetry and feedback services.
            Online.OnOnlineConfigurationUpdated += OnOnlineConfigurationUpdated;
            OnConfigurationUpdated += Endpoints.OnOnlineConfigurationUpdated;
            OnConfigurationUpdated += Telemetry.OnOnlineConfigurationUpdated;
            OnConfigurationUpdated += Feedback.OnOnlineConfigurationUpdated;

            // Try to fetch updated cofiguration
            Online.TryUpdateConfigurationAsync();
        }

        #endregion

        #region --- Properties ---

        public bool IsInitialized => _IsLoaded;
        public bool HasRegistryAccess => _HasRegistryAccess;
        public ITelemetryConfigurationService Telemetry { get; }
        public IFeedbackConfigurationService Feedback { get; }
        public IEndpointConfigurationService Endpoints { get; }
        public IFeatureConfigurationService Features { get; }
        public IUIConfigurationService UI { get; set; }
        public IOnlineConfigurationService Online { get; }
        private IMADEqualityComparer Comparer { get; }

        #endregion

        private void OnOnlineConfigurationUpdated(object sender, ConfigurationUpdatedArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // An update whose old and new configuration the comparer finds equal stops here, so
            // subscribers only see real changes.
            if (Comparer.Equals(args.OldConfiguration, args.NewConfiguration))
            {
                return;
            }

            InvokeOnConfigurationUpdated(args);
        }


        private void InvokeOnConfigurationUpdated(ConfigurationUpdatedArgs args)
        {
            if(_OnConfigurationUpdated != null)
            {
                // Handlers are called one by one in subscription order, with this instance as
                // sender; an exception from one ends the loop, and later handlers are not called.
                foreach(ConfigurationUpdatedHandler handler in _OnConfigurationUpdated.GetInvocationList())
                {
                    handler(this, args);
                }
            }
        }

        private event ConfigurationUpdatedHandler _OnConfigurationUpdated;
        /// <summary>
        /// Explicit accessors over the private backing event, which InvokeOnConfigurationUpdated
        /// reads to raise it.
        /// </summary>
        public event ConfigurationUpdatedHandler OnConfigurationUpdated
        {
            add
            {
                _OnConfigurationUpdated += value;
            }
            remove
            {
                _OnConfigurationUpdated -= value;
            }
        }

        #endregion
    }
}
