/*
 * Creates telemetry metric objects. NewMetric<T> makes the instance and stamps the shared context
 * read from ConfigManager: time, user type, language, region, session, module and feature keys,
 * app type and component versions. The error and feature builders then fill in their own fields.
 * List values are joined into single strings with the configured separator.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RenriRix.Data;
using RenriRix.Data.Metrics;
using RenriRix.Enums;

namespace RenriRix.Factories
{
    public static class MetricsFactory
    {
        /// <summary>
        /// Read from configuration on every access, so a changed separator applies to the next
        /// metric.
        /// </summary>
        internal static string ListSeparator => ConfigManager.Telemetry.MetricListValueSeparator;

        #region ErrorMetric
        public static ErrorMetric NewErrorMetric(string errorCode, ErrorLevel errorLevel, string errorMessage, bool wasShown = true)
            => NewErrorMetric(errorCode, errorLevel, errorMessage, DateTime.UtcNow, wasShown);
        public static ErrorMetric NewErrorMetric(string errorCode, ErrorLevel errorLevel, string errorMessage, DateTime timestamp, bool wasShown = true)
        {
            var metric = NewMetric<ErrorMetric>();
            metric.ErrorCode = errorCode;
            metric.ErrorLevel = errorLevel.ToString();
            metric.ErrorMessage = errorMessage;
            // Replaces the UtcNow stamp that NewMetric set with the caller's timestamp.
            metric.Timestamp = timestamp;
            metric.WasShownToUser = wasShown;
            return metric;
        }
        #endregion

        #region FeatureMetric
        public static FeatureMetric NewFeatureMetric(NewFeatureMetricArgs args)
        {
            if (args == null) throw new ArgumentNullException(nameof(args));

            // May be null when no feature is active, and the switch fields below then stay null.
            var featureMetaData = ConfigManager.Feature.ActiveFeatureMetaData;
            var formatsUsedLine = FormatsToString(args.FormatsUsed);

            var metric = NewMetric<FeatureMetric>();
            metric.FeatureMode = (ConfigManager.Feature.ActiveFeature?.Mode ?? FeatureMode.Normal).ToString();
            // Start time falls back in order: the explicit start, then the active feature's
            // creation time, then the metric timestamp minus the duration, e.g. 12:00:10 minus 10
            // s gives 12:00:00.
            metric.StartTime = args.StartTimestamp ?? featureMetaData?.CreatedTimeUtc ?? (metric.Timestamp - args.Duration);
            // Durations are stored as TimeSpan text, so 10 seconds becomes "00:00:10".
            metric.Duration = args.Duration.ToString();
            metric.PreStepDuration = args.PreStepDuration.ToString();
            metric.MainStepDuration = args.MainStepDuration.ToString();
            metric.PostStepDuration = args.PostStepDuration.ToString();
            metric.ConversionDuration = args.ConversionDuration.ToString();
            metric.Result = args.Result.ToString();
            // A null list stays null, while an empty list becomes "".
            metric.ProductRefs = args.ProductRefs != null ? string.Join(ListSeparator, args.ProductRefs) : null;
            metric.ProductCodes = args.ProductCodes != null ? string.Join(ListSeparator, args.ProductCodes) : null;
            metric.ProductIds = args.ProductIds != null ? string.Join(ListSeparator, args.ProductIds) : null;
            metric.VariantIds = args.VariantIds != null ? string.Join(ListSeparator, args.VariantIds) : null;
            metric.FormatsUsed = formatsUsedLine;
            metric.SwitchedFrom = featureMetaData?.SwitchedFrom?.FeatureKey;
            metric.SwitchedTo = featureMetaData?.SwitchedTo?.FeatureKey;
            return metric;
        }
        #endregion

        public static T NewMetric<T>() where T : MetricBase
        {
            // Needs T to have a public parameterless constructor.
            var metric = Activator.CreateInstance<T>();
            metric.Timestamp = DateTime.UtcNow;
            metric.IsBelviLixUser = ConfigManager.Runtime.IsBelviLixUser;
            metric.Language = ConfigManager.Culture.CurrentLanguage;
            metric.Region = ConfigManager.Culture.CurrentAreaCode;
            metric.SessionGuid = ConfigManager.SessionKey;
            metric.ModuleKey = ConfigManager.Feature.ActiveFeature?.ModuleKey ?? "Unknown";
            // Uses the browser's current feature key only when no feature is active and a browser
            // instance exists; otherwise it uses "Unknown".
            metric.FeatureKey = ConfigManager.Feature.ActiveFeature?.Key ?? (BrowserManager.HasInstance ? BrowserManager.Instance.CurrentFeatureKey : "Unknown");
            metric.AppType = ConfigManager.Runtime.ControllerType.ToString();
            // Each version string is null when the component or its version is missing.
            metric.ControllerVersion = ConfigManager.Runtime.Controller?.Version?.ToString();
            metric.ConnectVersion = ConfigManager.Runtime.Connect?.Version?.ToString();
            metric.BelviLixVersion = ConfigManager.Runtime.BelviLix?.Version?.ToString();
            metric.PlatformVersion = ConfigManager.Runtime.Platform?.Version?.ToString();
            metric.OsVersion = ConfigManager.Runtime.OperatingSystem?.Version?.ToString();
            return metric;
        }

        /// <summary>
        /// Returns null for a null list and "" for an empty one.
        /// </summary>
        private static string FormatsToString(List<ContentType> formats)
        {
            if (formats == null)
                return null;

            var dict = new Dictionary<ContentType, int>();
            foreach (var format in formats)
            {
                if (dict.ContainsKey(format))
                    dict[format]++;
                else
                    dict.Add(format, 1);
            }

            // Each format appears once, with a count in parentheses when it occurs more than once,
            // and the entries are sorted by that text, so X, Y, X gives "X(2)" then "Y" joined by
            // the separator.
            var str = string.Join(ListSeparator, dict.ToList().ConvertAll(kvp => kvp.Value <= 1 ? kvp.Key.ToString() : $"{kvp.Key}({kvp.Value})").OrderBy(text => text));
            return str;
        }
    }
}
