/*
 * Decides whether error metrics are reported: a constant user switch gates everything, connected
 * runtimes follow only the telemetry config flag, and otherwise both that flag and a current-user
 * registry value must be on.
 */
using MagiTelemetry.Lib.Classes;

namespace RenriRix.Data.Metrics
{
    public class GALSARENTelemetryEnabler : MagiTelemetryEnabler
    {
        private static string RegistryKey => @"HKEY_CURRENT_USER\Software\Welvidor Oy";
        private static string RegistryValueName => "TelemetryEnabled";
        private static bool EnableMeticsByUser => true;
        
        public override bool IsEnabled()
        {
            if (!EnableMeticsByUser)
            {
                return false;
            }
            
            // When connected, the registry value is never consulted.
            if (ConfigManager.Runtime.IsConnect)
            {
                return ConfigManager.Telemetry.EnableErrorMetrics;
            }

            // The && short-circuits, so the registry is only read when the config flag is true.
            return ConfigManager.Telemetry.EnableErrorMetrics && EnablerRegistry.IsEnabled();
        }

        private MagiTelemetryEnabler EnablerRegistry { get; } =
            MagiTelemetryEnabler.FromRegistry(RegistryKey, RegistryValueName, true);
    }
}
