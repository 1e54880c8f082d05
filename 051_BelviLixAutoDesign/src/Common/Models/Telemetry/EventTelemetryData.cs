/*
 * Event telemetry payload in which every field, including times and duration, is carried as a
 * string on top of the shared base fields.
 */
namespace BelviLix.AutoDesign.Common.Models.Telemetry
{
    internal class EventTelemetryData : TelemetryDataBase
    {
        #region Properties

        public string Key { get; set; }

        public string FeatureKey { get; set; }

        public string Number { get; set; }

        public string Mode { get; set; }

        public string Argument { get; set; }

        public string Code { get; set; }

        public string Value { get; set; }

        public string Result { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Name kept as spelled; serializers will use this exact property name.
        /// </summary>
        public string Encypted { get; set; }

        public string StartTime { get; set; }

        public string Duration { get; set; }

        #endregion
    }
}
