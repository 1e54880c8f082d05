/*
 * Feedback settings. The three sub-flags default to true, EnableFeedback defaults to false, and
 * the endpoint key defaults to the FeedbackAPI name.
 */
using BelviLix.AutoDesign.Common.Enums;
using Newtonsoft.Json;
using System;

namespace BelviLix.AutoDesign.Common.Models.Configuration.Online;

public class MADFeedbackConfiguration
{
    public MADFeedbackConfiguration() { }

    public MADFeedbackConfiguration(bool enableFeedback) : this() { EnableFeedback = enableFeedback; }

    public bool EnableParameterFeedback { get; set; } = true;

    public bool EnableResultFeedback { get; set; } = true;

    public bool EnableActionsFeedback { get; set; } = true;

    public bool EnableFeedback { get; set; }

    public string EndpointKey { get; set; } = Endpoint.FeedbackAPI.ToString();

    [JsonIgnore]
    public CloudEnvironment Environment { get; set; } = CloudEnvironment.Production;

    [JsonProperty("Environment")]
    public string EnvironmentStr
    {
        get => Environment.ToString();
        // Matching ignores case. An unparsable value yields Development, whereas the initial value
        // is Production.
        set => Environment = Enum.TryParse<CloudEnvironment>(value, true, out var environment) ? environment : CloudEnvironment.Development;
    }
}
