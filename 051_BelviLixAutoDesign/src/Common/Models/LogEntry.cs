/*
 * Mutable log record pairing a timestamp and error level with a code and message, exposed through
 * ILogEntry.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System;

namespace BelviLix.AutoDesign.Common.Models
{
    internal class LogEntry : ILogEntry
    {
        public DateTime Timestamp { get; set; }
        public ErrorLevel Level { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
