/*
 * Telemetry settings with string-backed wrappers for the error level and cloud environment enums.
 * ErrorLevel is excluded from JSON, so it round-trips only through ErrorLevelStr. Unknown
 * environment strings fall back to Production, while unknown error level strings throw.
 */
using System;
using System.Text.Json.Serialization;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Models.Configuration
{
    internal class MADTelemetryConfiguration
    {
        #region Properties

        public string ErrorLevelStr
        {
            get => this.ErrorLevel.ToString("G");
            // Enum.Parse here is case-sensitive and throws on null or unknown names, unlike the
            // lenient environment setter.
            set => ErrorLevel = (ErrorLevel) Enum.Parse(typeof(ErrorLevel), value);
        }

        public bool EnableTelemetry { get; set; }

        public string EnvironmentStr
        {
            get => Environment.ToString();
            // Case-insensitive; any unparsable value, including null, becomes Production.
            set => Environment = Enum.TryParse(value, ignoreCase: true, out CloudEnvironment env) ? env : Enums.CloudEnvironment.Production;
        }

        #endregion


        #region Auto-Properties

        /// <summary>
        /// Hidden from System.Text.Json so the level is written and read only as its name via
        /// ErrorLevelStr.
        /// </summary>
        [JsonIgnore]
        public ErrorLevel ErrorLevel { get; set; } = ErrorLevel.Error;
        public bool EnableErrorTelemetry { get; set; } = true;
        public bool EnableFeatureTelemetry { get; set; } = true;
        public bool EnableEventTelemetry { get; set; } = true;
        public CloudEnvironment Environment { get; set; } = CloudEnvironment.Production;
        public string EndpointKey { get; set; } = Endpoint.TelemetryAPI.ToString();

        #endregion
    }
}
