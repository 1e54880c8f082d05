/*
 * Configuration container holding a string-keyed endpoint map plus telemetry and feedback
 * sections, with no logic of its own.
 */
using BelviLix.AutoDesign.Common.Models.Configuration.Online;
using System.Collections.Generic;


namespace BelviLix.AutoDesign.Common.Models.Configuration
{
    internal class MADConfiguration
    {
        public Dictionary<string, string> Endpoints { get; set; }
        public MADTelemetryConfiguration Telemetry { get; set; }
        public MADFeedbackConfiguration Feedback { get; set; }
    }
}
