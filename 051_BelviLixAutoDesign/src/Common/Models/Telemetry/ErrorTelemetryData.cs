/*
 * Error telemetry payload extending the shared base with code, level, messages, visibility and an
 * encrypted stack trace.
 */
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Models.Telemetry
{
    internal class ErrorTelemetryData : TelemetryDataBase
    {
        #region Properties

        public string ErrorCode { get; set; }

        public ErrorLevel Level { get; set; }

        public string FriendlyMessage { get; set; }

        public string Message { get; set; }

        public bool WasShownToUser { get; set; }

        /// <summary>
        /// Holds the stack trace in encrypted string form.
        /// </summary>
        public string EncryptedStackTrace { get; set; }

        #endregion
    }
}
