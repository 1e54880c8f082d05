/*
 * Internal error codes whose names become module-scoped error codes and resource keys.
 */
namespace BelviLix.AutoDesign.Feedback.Enums.Internal
{
    internal enum ErrorCode
    {
        NONE = 0,
        GENERIC_INFO,
        UNSPECIFIED_WARNING,
        UNSPECIFIED_ERROR,
        UNSPECIFIED_FATAL_ERROR,
        FEEDBACK_SEND_FAILED
    }
}
