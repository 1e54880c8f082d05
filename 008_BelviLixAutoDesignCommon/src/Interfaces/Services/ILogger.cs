/*
 * Writes log entries from an exception, or from a level, code and message, and raises an event for
 * each new entry. One overload takes these parts along with an optional inner exception.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Models.Events;
using System;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    /// <summary>
    /// Log writers expose a handler of this type through INewLogEntryHandlerProvider.
    /// </summary>
    public delegate void NewLogEntryHandler(object sender, NewLogEntryArgs args);

    public interface ILogger
    {
        void LogException(IMADException exception);
        void LogException(MADException exception);
        void LogException(ErrorLevel level, string code, string message, Exception innerException = null);
        void Log(ErrorLevel level, string code, string message);
        event NewLogEntryHandler OnNewLogEntry;
    }
}
