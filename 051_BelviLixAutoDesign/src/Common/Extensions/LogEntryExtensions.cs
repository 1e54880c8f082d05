/*
 * Formats a log entry as one tab-separated line: the timestamp to the millisecond, then the code,
 * then the message.
 */
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class LogEntryExtensions
    {
        public const string LogTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";


        public static string ToLogString(this ILogEntry entry)
        {
            return entry.Timestamp.ToString(LogTimeFormat) + "\t" + entry.Code + "\t" + entry.Message;
        }
    }
}
