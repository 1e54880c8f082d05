/*
 * Creates telemetry metric objects stamped with session, culture, feature and version details read
 * from ConfigManager when each metric is created. NewMetric fills these shared fields for any
 * MetricBase type, and the error and feature builders call it first and then add their own fields.
 * List values are flattened into single strings joined by the configured separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RenriRix.Data;
using RenriRix.Data.Metrics;
using RenriRix.Enums;

namespace RenriRix.Factories
{
    public static class MetricsFactory
    {
        /// <summary>
        /// Read on each use, so a change in the telemetry configuration applies to the next metric
        /// built.
        /// </summary>
        internal static string ListSeparator => ConfigManager.Telemetry.MetricListValueSeparator;

        public static ErrorMetric NewErrorMetric(string errorCode, ErrorLevel errorLevel, string errorMessage, bool wasShown = true)
        {
            return NewErrorMetric(errorCode, errorLevel, errorMessage, DateTime.UtcNow, wasShown);
        }

        public static ErrorMetric NewErrorMetric(string errorCode, ErrorLevel errorLevel, string errorMessage, DateTime timestamp, bool wasShown = true)
        {
            ErrorMetric metric = NewMetric<ErrorMetric>();

            // Only set what is specific to this type of metric.
            metric.ErrorCode = errorCode;
            metric.ErrorLevel = errorLevel.ToString();
            metric.ErrorMessage = errorMessage;
            // Overwrites the creation time set by NewMetric with the caller's timestamp; the
            // shorter overload passes DateTime.UtcNow.
            metric.Timestamp = timestamp;
            metric.WasShownToUser = wasShown;

            return metric;
        }

        public static FeatureMetric NewFeatureMetric(NewFeatureMetricArgs args)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            FeatureMetaData featureMeta = ConfigManager.Feature.ActiveFeatureMetaData;
            string formatsUsed = FormatsToString(args.FormatsUsed);

            FeatureMetric metric = NewMetric<FeatureMetric>();

            // Only set what is specific to this type of metric.
            metric.FeatureMode = ConfigManager.Feature.ActiveFeature?.Mode.ToString() ?? FeatureMode.Normal.ToString();
            // The start time comes from the arguments, else from the active feature's creation
            // time, else it is derived backwards: with Timestamp 12:00:05 and Duration 5 s it
            // becomes 12:00:00.
            metric.StartTime = args.StartTimestamp ?? featureMeta?.CreatedTimeUtc ?? metric.Timestamp - args.Duration;
            metric.Duration = args.Duration.ToString();
            metric.PreStepDuration = args.PreStepDuration.ToString();
            metric.MainStepDuration = args.MainStepDuration.ToString();
            metric.PostStepDuration = args.PostStepDuration.ToString();
            metric.ConversionDuration = args.ConversionDuration.ToString();
            metric.Result = args.Result.ToString();
            // A null list stays null, while an empty list gives an empty string.
            metric.ProductRefs = args.ProductRefs != null ? string.Join(ListSeparator, args.ProductRefs) : null;
            metric.ProductCodes = args.ProductCodes != null ? string.Join(ListSeparator, args.ProductCodes) : null;
            metric.ProductIds = args.ProductIds != null ? string.Join(ListSeparator, args.ProductIds) : null;
            metric.VariantIds = args.VariantIds != null ? string.Join(ListSeparator, args.VariantIds) : null;
            metric.FormatsUsed = formatsUsed;
            metric.SwitchedFrom = featureMeta?.SwitchedFrom?.FeatureKey;
            metric.SwitchedTo = featureMeta?.SwitchedTo?.FeatureKey;

            return metric;
        }

        public static T NewMetric<T>() where T : MetricBase
        {
            T metric = Activator.CreateInstance<T>();

            metric.Timestamp = DateTime.UtcNow;

            metric.IsBelviLixUser = ConfigManager.Runtime.IsBelviLixUser;

            metric.Language = ConfigManager.Culture.CurrentLanguage;
            metric.Region = ConfigManager.Culture.CurrentAreaCode;

            metric.SessionGuid = ConfigManager.SessionKey;

            metric.ModuleKey = ConfigManager.Feature.ActiveFeature?.ModuleKey ?? "Unknown";
            // The feature key falls back first to the browser's current key, if a BrowserManager
            // instance exists, and only then to "Unknown".
            metric.FeatureKey = ConfigManager.Feature.ActiveFeature?.Key ?? (BrowserManager.HasInstance ? BrowserManager.Instance.CurrentFeatureKey : "Unknown");

            metric.AppType = ConfigManager.Runtime.ControllerType.ToString();
            // Each version is null when its component or that component's version is missing.
            metric.ControllerVersion = ConfigManager.Runtime.Controller?.Version?.ToString();
            metric.ConnectVersion = ConfigManager.Runtime.Connect?.Version?.ToString();
            metric.BelviLixVersion = ConfigManager.Runtime.BelviLix?.Version?.ToString();
            metric.PlatformVersion = ConfigManager.Runtime.Platform?.Version?.ToString();
            metric.OsVersion = ConfigManager.Runtime.OperatingSystem?.Version?.ToString();

            return metric;
        }

        /// <summary>
        /// Counts each format and writes it once, adding the count in brackets when it is above
        /// one, then sorts the texts. Formats A, B, A give A(2) and B joined by the separator. A
        /// null list gives null and an empty list gives an empty string.
        /// </summary>
        private static string FormatsToString(List<ContentType> formats)
        {
            if (formats == null)
                return null;

            // Format with count
            Dictionary<ContentType, int> dict = new Dictionary<ContentType, int>();

            foreach (var format in formats)
            {
                // Count formats.
                if (dict.ContainsKey(format))
                    dict[format]++;
                else
                    dict.Add(format, 1);
            }

            return string.Join(
                ListSeparator,
                dict.ToList()
                    .ConvertAll(kvp => kvp.Value <= 1 ? kvp.Key.ToString() : $"{kvp.Key}({kvp.Value})")
                    .OrderBy(str => str));
        }
    }
}
