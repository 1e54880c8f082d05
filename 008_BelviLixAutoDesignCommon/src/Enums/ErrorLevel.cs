/*
 * Severity used by logs, exceptions and telemetry; values rise from Info to Fatal.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum ErrorLevel
    {
        Info,
        Warning,
        Error,
        Fatal
    }
}
