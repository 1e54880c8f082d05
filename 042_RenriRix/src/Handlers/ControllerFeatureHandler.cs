/*
 * Makes a feature the active one on ConfigManager.Feature for the life of the handler, typically
 * within a using block. The constructor saves the current active feature and its metadata, then
 * sets the new ones. Dispose stamps the end time, sends the feature metric in the background and
 * puts the saved pair back. Nested handlers restore correctly only when they are disposed in
 * reverse order of creation. The caller sets Status before disposing.
 */
using System;
using RenriRix.Data;
using RenriRix.Data.Metrics;
using RenriRix.Enums;

namespace RenriRix.Handlers
{
    /// <summary>
    /// Runs a controller feature: makes it the active feature while it runs and, when disposed,
    /// ends its timing and sends its feature metric with the status the caller set.
    /// </summary>
    public class ControllerFeatureHandler : IDisposable
    {
        /// <summary>
        /// A single shared instance that describes the controller's own Help feature. Its Mode is
        /// left at Normal.
        /// </summary>
        public static FeatureData ControllerHelpFeature { get; } = new FeatureData
        {
            Key = "ControllerHelp",
            ModuleKey = "Controller",
            FeatureName = "Help",
            IsEnabled = true,
            IsVisible = true
        };

        private readonly FeatureData previousFeature;
        private readonly FeatureMetaData previousMetaData;
        private readonly FeatureMetaData metaData;
        /// <summary>
        /// Guards Dispose, so a second call neither sends another metric nor puts back a pair that
        /// may be stale by then.
        /// </summary>
        private bool disposed;

        public FunctionEndStatus Status { get; set; } = FunctionEndStatus.NotSet;

        public ControllerFeatureHandler(FeatureData feature)
        {
            previousFeature = ConfigManager.Feature.ActiveFeature;
            previousMetaData = ConfigManager.Feature.ActiveFeatureMetaData;
            metaData = new FeatureMetaData(feature);
            ConfigManager.Feature.ActiveFeature = feature;
            ConfigManager.Feature.ActiveFeatureMetaData = metaData;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            // Set just before Duration is read, which is on the next line.
            metaData.EndTimeUtc = DateTime.UtcNow;
            // The metric is sent before the previous feature is restored, so this feature is still
            // the active one while the record is built.
            MetricsHandler.TrySendFeatureMetric(new NewFeatureMetricArgs { Duration = metaData.Duration, Result = Status }, true);
            ConfigManager.Feature.ActiveFeature = previousFeature;
            ConfigManager.Feature.ActiveFeatureMetaData = previousMetaData;
        }
    }
}
