/*
 * Each log call becomes a LogEntry that is passed to OnNewLogEntry subscribers. The provider's
 * handler is subscribed at construction. With no provider or no handler, entries go nowhere until
 * something subscribes. The exception overloads reduce an exception to level, code and message.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Models.Events;

namespace BelviLix.AutoDesign.Common.Services
{
    /// <summary>
    /// Turns log calls into log entries and hands them to the OnNewLogEntry subscribers; the
    /// log-entry handler provider (a log file writer, or nothing) is subscribed at construction.
    /// </summary>
    public class Logger : ILogger
    {
        public Logger(INewLogEntryHandlerProvider handlerProvider)
        {
            if (handlerProvider?.NewLogEntryHandler != null)
            {
                OnNewLogEntry += handlerProvider.NewLogEntryHandler;
            }
        }

        public event NewLogEntryHandler OnNewLogEntry;

        public void LogException(IMADException exception)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));
            // Only DeveloperMessage is logged; any inner exception is not.
            Log(exception.Level, exception.ErrorCode, exception.DeveloperMessage);
        }

        public void LogException(MADException exception)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));
            // The inner exception is appended through its ToString, which carries its type,
            // message and stack trace.
            LogException(exception.Level, exception.ErrorCode, exception.DeveloperMessage, exception.InnerException);
        }

        public void LogException(ErrorLevel level, string code, string message, Exception innerException = null)
        {
            // Example: "Save failed" with an IOException inner gives "Save failed
            // System.IO.IOException: …".
            Log(level, code, innerException == null ? message : $"{message} {innerException}");
        }

        public void Log(ErrorLevel level, string code, string message)
        {
            // Timestamp is local time, not UTC.
            var entry = new LogEntry { Timestamp = DateTime.Now, Level = level, Code = code, Message = message };
            // Subscribers run on the caller's thread, and an exception from one reaches the
            // caller; ErrorHandler then marks the log step Failed.
            OnNewLogEntry?.Invoke(this, new NewLogEntryArgs(entry));
        }
    }
}
