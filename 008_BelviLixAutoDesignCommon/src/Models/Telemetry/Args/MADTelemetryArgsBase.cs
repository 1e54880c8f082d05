/*
 * Common telemetry fields: culture, domain, handled flag, creation timestamp and feedback link id.
 */
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System;

namespace BelviLix.AutoDesign.Common.Models.Telemetry.Args
{
    public abstract class MADTelemetryArgsBase : EventArgs
    {
        public string Culture { get; set; }

        public string Domain { get; set; }

        public bool IsHandled { get; set; }

        /// <summary>
        /// Set once to UTC when the instance is created.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;

        public string FeedbackLinkId { get; set; }
    }
}
