/*
 * Root configuration holding named endpoints plus telemetry and feedback settings.
 */
using System.Collections.Generic;
using BelviLix.AutoDesign.Common.Models.Configuration.Online;

namespace BelviLix.AutoDesign.Common.Models.Configuration;

public class MADConfiguration
{
    public Dictionary<string, string> Endpoints { get; set; }
    
    public MADTelemetryConfiguration Telemetry { get; set; }
    
    public MADFeedbackConfiguration Feedback { get; set; }
}
