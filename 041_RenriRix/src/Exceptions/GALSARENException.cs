using System;
using RenriRix.Enums;

namespace RenriRix.Exceptions
{
    /// <summary>
    /// An error with its code and level, a text for the user and a fuller text for the log
    /// (the exception's Message).
    /// </summary>
    public class GALSARENException : Exception
    {
        public string ErrorCode { get; }
        public string FriendlyMessage { get; }
        public ErrorLevel Level { get; }

        /// <summary>Whether a report should be offered; null leaves it to the caller.</summary>
        public bool? ReportException { get; set; }

        /// <summary>Set once ErrorHandler has handled the exception, so it is not handled twice.</summary>
        public bool IsHandled { get; set; }

        public GALSARENException(string errorCode, string friendlyMessage, string logMessage, ErrorLevel level)
            : base(logMessage)
        {
            ErrorCode = errorCode;
            FriendlyMessage = friendlyMessage;
            Level = level;
        }

        public GALSARENException(string errorCode, string friendlyMessage, string logMessage, ErrorLevel level, Exception innerException)
            : base(logMessage, innerException)
        {
            ErrorCode = errorCode;
            FriendlyMessage = friendlyMessage;
            Level = level;
        }

        public override string ToString() => $"[{ErrorCode}] {base.ToString()}";
    }
}
