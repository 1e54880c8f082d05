/*
 * Feature telemetry payload: key, mode, result, error code, duration and start time as strings,
 * plus start time in ticks.
 */
namespace BelviLix.AutoDesign.Common.Models.Telemetry
{
    internal class FeatureTelemetryData : TelemetryDataBase
    {
        #region Properties

        public string Key { get; set; }

        public string Mode { get; set; }

        public string Result { get; set; }

        public string ErrorCode { get; set; }

        public string Duration { get; set; }

        public string StartTime { get; set; }

        public long StartTimeTicks { get; set; }

        #endregion
    }
}
