/*
 * One log record: time, severity, code and message, all of them settable.
 */
using BelviLix.AutoDesign.Common.Enums;
using System;

namespace BelviLix.AutoDesign.Common.Interfaces.Models
{
    public interface ILogEntry
    {
        DateTime Timestamp { get; set; }
        ErrorLevel Level { get; set; }
        string Code { get; set; }
        string Message { get; set; }
    }
}
