/*
 * Bundles the settings used to configure the runtime: the current app and optional related apps,
 * temp path, log type and file, feedback and telemetry defaults, registry and GUI availability,
 * and dialog technology. Only the three related-app entries are nullable.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Args
{
    public class ConfigurationArgs
    {
        public IApplicationInfo CurrentApp { get; set; }

        public IApplicationInfo? MADAPI { get; set; }

        public IApplicationInfo? DesignApp { get; set; }

        public IApplicationInfo? PlatformApp { get; set; }

        public string TempPath { get; set; }

        public LogType LogType { get; set; }

        public string LogFile { get; set; }

        public bool FeedbackEnabledByDefault { get; set; }

        public bool TelemetryEnabledByDefault { get; set; }

        public bool HasWindowsRegistryAccess { get; set; }

        public bool IsGUIEnabled { get; set; }

        public DialogTechType DialogTechUsed { get; set; }
    }
}
