/*
 * Defines the telemetry records that MetricsHandler turns into JSON. MetricBase holds the context
 * every record shares, and ErrorMetric and FeatureMetric add the fields for one error or one
 * feature run. NewFeatureMetricArgs is the typed input for a feature record: it holds TimeSpans,
 * lists and enums, while FeatureMetric stores durations, product lists and formats as strings, so
 * MetricsFactory.NewFeatureMetric must convert between the two. Versions are strings here, unlike
 * the Version objects in ConfigParameter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RenriRix.Enums;

namespace RenriRix.Data.Metrics
{
    /// <summary>The fields every telemetry record carries (filled by MetricsFactory.NewMetric).</summary>
    public abstract class MetricBase
    {
        [JsonProperty("type")]
        public string MetricType => GetType().Name;
        [JsonProperty("timestamp")]
        public DateTime Timestamp { get; set; }
        [JsonProperty("isbelvilixuser")]
        public bool IsBelviLixUser { get; set; }
        [JsonProperty("language")]
        public string Language { get; set; }
        [JsonProperty("region")]
        public string Region { get; set; }
        [JsonProperty("session")]
        public string SessionGuid { get; set; }
        [JsonProperty("modulekey")]
        public string ModuleKey { get; set; }
        [JsonProperty("featurekey")]
        public string FeatureKey { get; set; }
        [JsonProperty("apptype")]
        public string AppType { get; set; }
        [JsonProperty("ctrlversion")]
        public string ControllerVersion { get; set; }
        [JsonProperty("connectversion")]
        public string ConnectVersion { get; set; }
        [JsonProperty("belvilixversion")]
        public string BelviLixVersion { get; set; }
        [JsonProperty("platformversion")]
        public string PlatformVersion { get; set; }
        [JsonProperty("osversion")]
        public string OsVersion { get; set; }
    }

    /// <summary>
    /// Record of one error. MetricsHandler passes the display message, or the log message when the
    /// display message is null, as the text of the record.
    /// </summary>
    public class ErrorMetric : MetricBase
    {
        [JsonProperty("errorcode")]
        public string ErrorCode { get; set; }
        [JsonProperty("errorlevel")]
        public string ErrorLevel { get; set; }
        [JsonProperty("errormessage")]
        public string ErrorMessage { get; set; }
        [JsonProperty("wasshown")]
        public bool WasShownToUser { get; set; }
    }

    /// <summary>
    /// Record of one feature run. Every duration is carried as text, and each product list is
    /// carried as one string.
    /// </summary>
    public class FeatureMetric : MetricBase
    {
        [JsonProperty("featuremode")]
        public string FeatureMode { get; set; }
        /// <summary>
        /// Stays a DateTime, unlike the durations below, so it is written in the JSON date format.
        /// </summary>
        [JsonProperty("starttime")]
        public DateTime StartTime { get; set; }
        [JsonProperty("duration")]
        public string Duration { get; set; }
        [JsonProperty("prestepduration")]
        public string PreStepDuration { get; set; }
        [JsonProperty("mainstepduration")]
        public string MainStepDuration { get; set; }
        [JsonProperty("poststepduration")]
        public string PostStepDuration { get; set; }
        [JsonProperty("conversionduration")]
        public string ConversionDuration { get; set; }
        [JsonProperty("result")]
        public string Result { get; set; }
        [JsonProperty("productrefs")]
        public string ProductRefs { get; set; }
        [JsonProperty("productcodes")]
        public string ProductCodes { get; set; }
        [JsonProperty("productids")]
        public string ProductIds { get; set; }
        [JsonProperty("variantids")]
        public string VariantIds { get; set; }
        [JsonProperty("formatsused")]
        public string FormatsUsed { get; set; }
        [JsonProperty("switchedfrom")]
        public string SwitchedFrom { get; set; }
        [JsonProperty("switchedto")]
        public string SwitchedTo { get; set; }
    }

    /// <summary>
    /// Callers fill only what they know. ControllerFeatureHandler sets just Duration and Result,
    /// which leaves StartTimestamp and the lists null and the other TimeSpans at zero.
    /// </summary>
    public class NewFeatureMetricArgs
    {
        /// <summary>
        /// Nullable, so that a missing start time can be told apart from a real one.
        /// </summary>
        public DateTime? StartTimestamp { get; set; }
        public TimeSpan Duration { get; set; }
        public TimeSpan PreStepDuration { get; set; }
        public TimeSpan MainStepDuration { get; set; }
        public TimeSpan PostStepDuration { get; set; }
        public TimeSpan ConversionDuration { get; set; }
        /// <summary>
        /// Defaults to NotSet when the caller never assigns it.
        /// </summary>
        public FunctionEndStatus Result { get; set; }
        public List<string> ProductRefs { get; set; }
        public List<string> ProductCodes { get; set; }
        public List<string> ProductIds { get; set; }
        public List<string> VariantIds { get; set; }
        public List<ContentType> FormatsUsed { get; set; }
    }
}
