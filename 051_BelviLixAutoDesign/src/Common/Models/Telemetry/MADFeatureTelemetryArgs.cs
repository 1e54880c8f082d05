/*
 * Feature telemetry arguments; the start, end and duration fields are nullable, so each may be
 * left unset independently.
 */
using System;
using BelviLix.AutoDesign.Common.Models.Telemetry.Args;

namespace BelviLix.AutoDesign.Common.Models.Telemetry
{
    internal class MADFeatureTelemetryArgs : MADTelemetryArgsBase
    {
        #region Properties

        public string Key { get; set; }
        public string Mode { get; set; }
        public bool Success { get; set; }
        public string Result { get; set; }
        public string ErrorCode { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// Duration is stored separately and is not computed from StartTime and EndTime here.
        /// </summary>
        public TimeSpan? Duration { get; set; }

        #endregion
    }
}
