/*
 * Outcome of each handling step an exception tracks: log, report, show and telemetry.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum HandleErrorStatus
    {
        None,
        NoAction,
        ActionRequired,
        Successful,
        Failed
    }
}
