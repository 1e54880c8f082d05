/*
 * Conversions between the enums: a resource code to its level and error code, a level to its
 * general resource code, an insert state to "has ended", and a browser console severity to a
 * level. Resource codes are read by member name, not by number, so their names carry meaning.
 */
using System;
using RenriRix.Enums;
using RenriRix.Handlers;

namespace RenriRix.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>The level a resource code stands for, read from its name's prefix.</summary>
        public static ErrorLevel GetErrorLevel(this ResourceCode resCode)
        {
            // The check is case-sensitive and uses only the name, never the number.
            // ErrorZipUnzipFailed gives ERROR, and a name without a known prefix gives INFO.
            string name = resCode.ToString();
            if (name.StartsWith("Fatal", StringComparison.Ordinal))
                return ErrorLevel.FATAL;
            if (name.StartsWith("Error", StringComparison.Ordinal))
                return ErrorLevel.ERROR;
            if (name.StartsWith("Warning", StringComparison.Ordinal))
                return ErrorLevel.WARNING;
            return ErrorLevel.INFO;
        }

        public static string GetErrorCode(this ResourceCode resCode) => ResourceHandler.GetErrorCode(resCode);

        /// <summary>The general resource code of a level, used when a message has no code of its own.</summary>
        public static ResourceCode GetDefaultResourceCode(this ErrorLevel level)
        {
            // This is the inverse of GetErrorLevel for the *Default codes. WARNING gives
            // WarningDefault (200), and GetErrorLevel on that gives WARNING again.
            switch (level)
            {
                case ErrorLevel.FATAL:
                    return ResourceCode.FatalDefault;
                case ErrorLevel.ERROR:
                    return ResourceCode.ErrorDefault;
                case ErrorLevel.WARNING:
                    return ResourceCode.WarningDefault;
                default:
                    return ResourceCode.InfoDefault;
            }
        }

        public static bool IsCompleted(this InsertState state)
        {
            // True only for the four end states. NotStarted and InsertStarted give false, and a
            // state added to InsertState counts as not completed until it is listed here.
            return state == InsertState.InsertFinished || state == InsertState.InsertCancelled
                || state == InsertState.InsertFailed || state == InsertState.InsertServicesMissing;
        }

        public static ErrorLevel ToErrorLevel(this EO.WebBrowser.ConsoleMessageSeverity severity)
        {
            // Only Error and Warning are mapped, and every other severity becomes INFO.
            switch (severity)
            {
                case EO.WebBrowser.ConsoleMessageSeverity.Error:
                    return ErrorLevel.ERROR;
                case EO.WebBrowser.ConsoleMessageSeverity.Warning:
                    return ErrorLevel.WARNING;
                default:
                    return ErrorLevel.INFO;
            }
        }
    }
}
