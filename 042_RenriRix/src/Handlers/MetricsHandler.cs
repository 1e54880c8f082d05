/*
 * Sends telemetry records. The two public entry points check the enabler, build a record through
 * MetricsFactory and call Send. Send looks up the Telemetry URL, serializes the record and posts
 * it, either on a thread-pool task or on the calling thread. A background send returns true once
 * it is queued, so true means delivered only for a synchronous send. Failures while building are
 * logged through ErrorHandler. Failures while posting go only to Trace.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenriRix.Data.Metrics;
using RenriRix.Enums;
using RenriRix.Factories;

namespace RenriRix.Handlers
{
    /// <summary>
    /// Sends telemetry records (JSON) to the configured Telemetry endpoint while telemetry is
    /// enabled (GALSARENTelemetryEnabler). Sending never throws; failures are logged.
    /// </summary>
    public static class MetricsHandler
    {
        /// <summary>
        /// A single enabler instance serves every call.
        /// </summary>
        private static readonly GALSARENTelemetryEnabler Enabler = new GALSARENTelemetryEnabler();

        public static bool TrySendErrorMetric(ErrorLevel level, string errorCode, string displayMessage, string logMessage, DateTime timestamp, bool wasShown, bool sendInBackground)
        {
            try
            {
                if (!Enabler.IsEnabled())
                    return false;
                // The display text is preferred, so the record carries what the user saw. A null
                // display text falls back to the log text.
                var metric = MetricsFactory.NewErrorMetric(errorCode, level, displayMessage ?? logMessage, timestamp, wasShown);
                return Send(metric, sendInBackground);
            }
            catch (Exception ex)
            {
                ErrorHandler.LogError($"Sending the error metric failed. {ex.Message}", ErrorLevel.INFO);
                return false;
            }
        }

        public static bool TrySendFeatureMetric(NewFeatureMetricArgs args, bool sendInBackground)
        {
            try
            {
                if (!Enabler.IsEnabled())
                    return false;
                return Send(MetricsFactory.NewFeatureMetric(args), sendInBackground);
            }
            catch (Exception ex)
            {
                ErrorHandler.LogError($"Sending the feature metric failed. {ex.Message}", ErrorLevel.INFO);
                return false;
            }
        }

        private static bool Send(MetricBase metric, bool sendInBackground)
        {
            string url = ConfigManager.Endpoint.GetUrl(DalneNexUrl.Telemetry);
            // A missing or empty URL returns false before anything is serialized.
            if (string.IsNullOrEmpty(url))
                return false;
            string json = JsonConvert.SerializeObject(metric);
            if (sendInBackground)
            {
                // Fire and forget: the task's result is discarded, and the method returns true
                // even if the later post fails. Post catches its own exceptions, so the task does
                // not fault.
                Task.Run(() => Post(url, json));
                return true;
            }
            return Post(url, json);
        }

        private static bool Post(string url, string json)
        {
            try
            {
                // Each post uses a new client with the proxy active at that moment. UTF-8 encodes
                // non-ASCII text in the messages, and the client is disposed after the upload.
                using (var client = new WebClient { Proxy = ConfigManager.Proxy.ActiveWebProxy, Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // UploadString without a method argument sends a POST.
                    client.UploadString(url, json);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Logged only to the trace: an error metric for this would loop.
                System.Diagnostics.Trace.WriteLine($"Sending a metric to '{url}' failed. {ex.Message}");
                return false;
            }
        }
    }
}
