/*
 * Outcome codes with implicit values 0–7; NONE is also default(ResultCode).
 */
namespace BelviLix.AutoDesign.Models.Enums
{
    public enum ResultCode
    {
        NONE,
        VALIDATION_ERROR,
        ERROR,
        REJECTED,
        PARTIALLY_SUCCESSFUL,
        SUCCESSFUL,
        FAILED,
        CANCELLED
    }
}
