using System;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Models.Reporting
{
    /// <summary>
    /// Mail fields for a report message. The lists are null unless assigned, so callers should
    /// check for null before adding.
    /// </summary>
    public class EmailData
    {
        /// <summary>
        /// List of email addresses.
        /// </summary>
        public List<string> To { get; set; }

        /// <summary>
        /// List of email addresses.
        /// </summary>
        public List<string> Cc { get; set; }

        /// <summary>
        /// List of email addresses.
        /// </summary>
        public List<string> Bcc { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string Signature { get; set; }

        /// <summary>
        /// Paths to files to send as attachments.
        /// </summary>
        [Obsolete("Attachments don't seem to work with mailto by design due to security reasons.")]
        public List<string> AttachmentFiles { get; set; }
    }
}
