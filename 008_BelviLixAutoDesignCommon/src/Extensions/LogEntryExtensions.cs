/*
 * Formats a log entry as one tab-separated line of timestamp, code and message. The timestamp is
 * 24-hour with milliseconds, and its ':' separators follow the current culture's time separator.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class LogEntryExtensions
    {
        public const string LogTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static string ToLogString(this ILogEntry entry)
        {
            return $"{entry.Timestamp.ToString(LogTimeFormat)}\t{entry.Code}\t{entry.Message}";
        }
    }
}
