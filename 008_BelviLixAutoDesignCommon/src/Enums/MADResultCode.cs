/*
 * Result codes for an operation, covering acceptance, rejection, success, failure and error.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum MADResultCode
    {
        NONE,
        ERROR,
        ACCEPTED,
        REJECTED,
        SUCCESSFUL,
        FAILED,
    }
}
