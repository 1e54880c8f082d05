/*
 * Telemetry payload for a feature run: key, mode, outcome, error code and optional timing.
 */
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Models.Telemetry.Args;
using System;

namespace BelviLix.AutoDesign.Common.Models.Telemetry
{
    public class MADFeatureTelemetryArgs : MADTelemetryArgsBase
    {
        public string Key { get; set; }

        public string Mode { get; set; }

        public bool Success { get; set; }

        public string Result { get; set; }

        public string ErrorCode { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Stored on its own and not computed from StartTime and EndTime.
        /// </summary>
        public TimeSpan? Duration { get; set; }
    }
}
