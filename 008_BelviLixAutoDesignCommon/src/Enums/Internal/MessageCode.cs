/*
 * Internal identifiers for informational messages, such as initialization progress and state
 * changes.
 */
namespace BelviLix.AutoDesign.Common.Enums.Internal
{
    internal enum MessageCode
    {
        NONE,
        GENERIC,
        INITIALIZING,
        INITIALIZING_MODULE,
        APP_STATE_CHANGED,
        TELEMETRY_SEND_STATUS,
    }
}
