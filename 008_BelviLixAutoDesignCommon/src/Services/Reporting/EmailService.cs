/*
 * Builds a mailto URI from EmailData and hands it to the operating system's default mail handler.
 */
using BelviLix.AutoDesign.Common.Models.Reporting;
using BelviLix.AutoDesign.Common.Services.Internal;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace BelviLix.AutoDesign.Common.Services.Reporting
{
    public class EmailService
    {
        /// <summary>
        /// Get the separator defined for email addresses.
        /// </summary>
        private const string EmailSeparator = ";";

        /// <summary>
        /// Opens the default email client with the given email data.
        /// </summary>
        /// <param name="email"></param>
        /// <param name="asFallbackCopyToClipboard"></param>
        public void SendEmail(EmailData email, bool asFallbackCopyToClipboard = false)
        {
            var acceptableKeys = new List<string>()
            {
                "attachments"
            };

            // With attachments, the value is every path joined with ',', wrapped in double quotes
            // and percent-escaped, then emitted as attachments=<value> with a leading '&'.
            var attachmentsPart = (email.AttachmentFiles != null && email.AttachmentFiles.Count > 0)
                ? "&" + string.Format(string.Join("&", acceptableKeys.ConvertAll(key => key += "={0}")), Uri.EscapeDataString("\"" + string.Join(",", email.AttachmentFiles) + "\""))
                : null;

            // If either the body or the signature is set, the two are joined with a blank line
            // between them, and a missing one counts as empty.
            var bodyWithSignature = (!string.IsNullOrEmpty(email.Body) || !string.IsNullOrEmpty(email.Signature))
                ? (email.Body ?? string.Empty) + "\n\n" + (email.Signature ?? string.Empty) 
                : null;

            // Recipients are joined with ';' as they are, while subject and body are
            // percent-escaped.
            var parts = new List<string>()
            {
                $"mailto:{string.Join(EmailSeparator, email.To)}",
                email.Cc != null && email.Cc.Count > 0 ? "cc=" + string.Join(EmailSeparator, email.Cc) : null,
                email.Bcc != null && email.Bcc.Count > 0 ? "bcc=" + string.Join(EmailSeparator, email.Bcc) : null,
                !string.IsNullOrEmpty(email.Subject) ? "subject=" + Uri.EscapeDataString(email.Subject) : null,
                !string.IsNullOrEmpty(bodyWithSignature) ? "body=" + Uri.EscapeDataString(bodyWithSignature) : null,
                attachmentsPart,
            };

            // Removes the parameters that were not set, so that only present ones are joined.
            parts.RemoveAll(val => string.IsNullOrEmpty(val));

            // Sad but true.
            if (parts.Count > 1)
            {
                // The first parameter after the address must follow '?' and the rest follow '&'.
                // For example, recipient a@x with subject "Hi" gives "mailto:a@x?subject=Hi".
                parts[0] += "?" + parts[1];
                parts.RemoveAt(1);
            }

            var link = string.Join("&", parts);

            Process process = null;
            try
            {

                // With UseShellExecute set, the URI goes to the registered mailto handler. Any
                // launch exception is swallowed, which leaves process null.
                process = Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }

            // The clipboard fallback runs only when no process object came back and the caller
            // asked for the fallback.
            if (process == null && asFallbackCopyToClipboard)
            {
                TryCopyToClipboard(email);
            }
        }

        private static bool TryCopyToClipboard(EmailData email)
        {
            return false;
        }
    }
}
