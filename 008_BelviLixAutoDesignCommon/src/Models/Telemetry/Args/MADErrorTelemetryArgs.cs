/*
 * Telemetry payload for an error: code, level, messages, whether it was shown, optional exception,
 * key and a force-send flag.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Models.Telemetry.Args
{
    public class MADErrorTelemetryArgs : MADTelemetryArgsBase
    {
        public string ErrorCode { get; set; }

        public ErrorLevel Level { get; set; }

        public string FriendlyMessage { get; set; }

        public string Message { get; set; }

        public bool WasShownToUser { get; set; }

        public Exception? Exception { get; set; }

        public bool ForceSend { get; set; }

        public string Key { get; set; }
    }
}
