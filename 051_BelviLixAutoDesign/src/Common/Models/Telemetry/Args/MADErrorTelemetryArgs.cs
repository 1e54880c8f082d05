/*
 * Error telemetry event data: code, level, messages, whether the user saw it, the exception, and a
 * flag to force sending.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Models.Telemetry.Args
{
    internal class MADErrorTelemetryArgs : MADTelemetryArgsBase
    {
        #region Properties

        public string ErrorCode { get; set; }

        public ErrorLevel Level { get; set; }

        public string FriendlyMessage { get; set; }

        public string Message { get; set; }

        public bool WasShownToUser { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// ForceSend is carried as data; nothing here acts on it.
        /// </summary>
        public bool ForceSend { get; set; }

        #endregion

        public string Key { get; set; }
    }
}
