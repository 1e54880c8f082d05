/*
 * Internal error codes whose names, via ToString("G"), become resource keys and error-code text.
 * GENERIC_INFO is fixed at 1, and later members count up from it.
 */
namespace BelviLix.AutoDesign.ServiceApp.Enums.Internal
{
    internal enum ErrorCode
    {
        NONE,
        GENERIC_INFO = 1,
        UNSPECIFIED_WARNING,
        UNSPECIFIED_ERROR,
        UNSPECIFIED_FATAL_ERROR,
        NAVIGATION_FAILED,
        NAVIGATION_NOTIFICATION_FAILED,
        GRPC_INIT_FAILED,
        GRPC_UNKNOWN_METHOD,
        GRPC_METHOD_NOT_SUPPORTED,
        GRPC_OPERATION_FAILED
    }
}
