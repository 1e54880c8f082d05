/*
 * Shared base for telemetry event args: timestamp, culture, domain, a handled flag and a feedback
 * link id.
 */
using System;

namespace BelviLix.AutoDesign.Common.Models.Telemetry.Args
{
    internal abstract class MADTelemetryArgsBase : EventArgs
    {
        #region Properties

        /// <summary>
        /// Set to UTC at construction, so it records when the args object was created, not when it
        /// was sent.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
        public string Culture { get; set; }
        public string Domain { get; set; }

        public bool IsHandled { get; set; }

        public string FeedbackLinkId { get; set; }

        #endregion
    }
}
