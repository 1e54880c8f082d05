using BelviLix.AutoDesign.ServiceApp.Enums;

namespace BelviLix.AutoDesign.ServiceApp.Module
{
    /// <summary>
    /// What the app's start chose from its arguments, handed to the installer.
    /// </summary>
    public class StartupOptions
    {
        public StartupOptions(AppRunMode mode, bool feedbackEnabledByDefault, bool telemetryEnabledByDefault)
        {
            Mode = mode;
            FeedbackEnabledByDefault = feedbackEnabledByDefault;
            TelemetryEnabledByDefault = telemetryEnabledByDefault;
        }

        public AppRunMode Mode { get; }

        public bool FeedbackEnabledByDefault { get; }

        public bool TelemetryEnabledByDefault { get; }
    }
}
