/*
 * An application exception that carries its own handling plan. Four Should flags say which steps
 * to take, four matching statuses record each step's outcome, and IsHandled marks the whole
 * exception as done. The read-only members give the code, severity, three messages and a
 * timestamp.
 */
using System;

namespace BelviLix.AutoDesign.Common.Interfaces.Exceptions
{
    public interface IMADException
    {
        bool IsHandled { get; set; }
        bool ShouldLogException { get; set; }
        bool ShouldReportException { get; set; }
        bool ShouldShowException { get; set; }
        bool ShouldSendTelemetryException { get; set; }

        Enums.HandleErrorStatus LogExceptionStatus { get; set; }
        Enums.HandleErrorStatus ReportExceptionStatus { get; set; }
        Enums.HandleErrorStatus ShowExceptionStatus { get; set; }
        Enums.HandleErrorStatus SendTelemetryExceptionStatus { get; set; }

        string ErrorCode { get; }
        Enums.ErrorLevel Level { get; }
        string FriendlyMessage { get; }
        string Message { get; }
        string DeveloperMessage { get; }
        DateTime Timestamp { get; }
    }
}
