/*
 * Event telemetry arguments that add only a key to the shared base fields.
 */
namespace BelviLix.AutoDesign.Common.Models.Telemetry.Args
{
    internal class MADEventTelemetryArgs : MADTelemetryArgsBase
    {
        #region Properties

        public string Key { get; set; }

        #endregion
    }
}
