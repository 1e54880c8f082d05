/*
 * Internal message codes whose names form resource keys and info-level error codes when logged.
 */
namespace BelviLix.AutoDesign.Feedback.Enums.Internal
{
    internal enum MessageCode
    {
        NONE = 0,
        GENERIC,
        FEEDBACK_ATTEMPT_SENDING,
        FEEDBACK_DISABLED,
        PARAMETER_FEEDBACK_DISABLED,
        RESULT_FEEDBACK_DISABLED,
        ACTIONS_FEEDBACK_DISABLED,
        FEEDBACK_SEND_SUCCESSFUL
    }
}
