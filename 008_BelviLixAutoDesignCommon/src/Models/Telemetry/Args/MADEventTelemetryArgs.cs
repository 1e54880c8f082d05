/*
 * Telemetry payload for an event identified only by key.
 */
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Models.Telemetry.Args
{
    public class MADEventTelemetryArgs : MADTelemetryArgsBase
    {
        public string Key { get; set; }
    }
}
