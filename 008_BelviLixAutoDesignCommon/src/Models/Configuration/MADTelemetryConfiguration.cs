/*
 * Telemetry settings read from JSON. The enum-typed ErrorLevel and Environment are excluded from
 * serialization and exchanged through string wrappers. The flags default to on except
 * EnableTelemetry, which starts false unless set through the constructor.
 */
using BelviLix.AutoDesign.Common.Enums;
using Newtonsoft.Json;
using System;

namespace BelviLix.AutoDesign.Common.Models.Configuration;

public class MADTelemetryConfiguration
{
    public MADTelemetryConfiguration() { }

    public MADTelemetryConfiguration(bool enableTelemetry) : this() { EnableTelemetry = enableTelemetry; }

    #region JSON configurable Telemetry settings

    [JsonIgnore]
    public ErrorLevel ErrorLevel { get; set; } = ErrorLevel.Error;

    [JsonProperty("ErrorLevel")]
    public string ErrorLevelStr
    {
        // "G" writes the enum member name, for example "Error".
        get => ErrorLevel.ToString("G");
        // Enum.Parse is case-sensitive and throws on an unknown name, unlike EnvironmentStr, which
        // falls back silently.
        set => ErrorLevel = (ErrorLevel)Enum.Parse(typeof(ErrorLevel), value);
    }

    [JsonProperty]
    public bool EnableErrorTelemetry { get; set; } = true;

    [JsonProperty]
    public bool EnableFeatureTelemetry { get; set; } = true;

    [JsonProperty]
    public bool EnableEventTelemetry { get; set; } = true;

    #endregion

    [JsonProperty]
    public bool EnableTelemetry { get; set; }

    [JsonProperty]
    public string? EndpointKey { get; set; } = Endpoint.TelemetryAPI.ToString();

    [JsonIgnore]
    public CloudEnvironment Environment { get; set; } = CloudEnvironment.Production;

    [JsonProperty("Environment")]
    public string EnvironmentStr
    {
        get => Environment.ToString();
        // Parsing ignores case, so "staging" matches a Staging member if one exists. Any
        // unparsable value yields Production.
        set => Environment = Enum.TryParse<CloudEnvironment>(value, true, out var environment) ? environment : CloudEnvironment.Production;
    }
}
