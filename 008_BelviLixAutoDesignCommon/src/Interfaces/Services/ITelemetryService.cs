/*
 * Sends error, event and feature telemetry. Each kind comes in four forms: synchronous, a
 * synchronous try that returns success, async, and an async try that returns success as a bool
 * task. Error telemetry can be sent either straight from an exception or from prepared arguments.
 */
using System.Threading.Tasks;
using BelviLix.AutoDesign.Common.Models.Telemetry.Args;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Models.Telemetry;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface ITelemetryService
    {
        void SendErrorTelemetry(IMADException args);
        bool TrySendErrorTelemetry(IMADException args);
        Task SendErrorTelemetryAsync(IMADException args);
        Task<bool> TrySendErrorTelemetryAsync(IMADException args);

        void SendErrorTelemetry(MADErrorTelemetryArgs args);
        bool TrySendErrorTelemetry(MADErrorTelemetryArgs args);
        Task SendErrorTelemetryAsync(MADErrorTelemetryArgs args);
        Task<bool> TrySendErrorTelemetryAsync(MADErrorTelemetryArgs args);

        /// <summary>
        /// Event and feature telemetry take only prepared argument objects.
        /// </summary>
        void SendEventTelemetry(MADEventTelemetryArgs args);
        bool TrySendEventTelemetry(MADEventTelemetryArgs args);
        Task SendEventTelemetryAsync(MADEventTelemetryArgs args);
        Task<bool> TrySendEventTelemetryAsync(MADEventTelemetryArgs args);

        void SendFeatureTelemetry(MADFeatureTelemetryArgs args);
        bool TrySendFeatureTelemetry(MADFeatureTelemetryArgs args);
        Task SendFeatureTelemetryAsync(MADFeatureTelemetryArgs args);
        Task<bool> TrySendFeatureTelemetryAsync(MADFeatureTelemetryArgs args);
    }
}
