/*
 * Sends a report by email, optionally falling back to copying it to the clipboard.
 */
using BelviLix.AutoDesign.Common.Models.Reporting;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Reporting
{
    public interface IReportingService
    {
        void SendReportViaEmail(Report report, bool asFallbackCopyToClipboard);
    }
}
