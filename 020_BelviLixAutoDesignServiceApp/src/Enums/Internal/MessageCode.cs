/*
 * Internal informational message codes whose names, via ToString("G"), become error-code text and
 * resource keys for log entries. Only the first four values are set explicitly. The rest count up
 * from GRPC_OPERATION_START at 3, so inserting a member renumbers every member after it.
 */
namespace BelviLix.AutoDesign.ServiceApp.Enums.Internal
{
    internal enum MessageCode
    {
        NONE,
        GENERIC = 1,
        INITIALIZATION = 2,
        GRPC_OPERATION_START = 3,
        GRPC_OPERATION_FAILED,
        GRPC_OPERATION_SUCCESSFUL,
        GRPC_OPERATION_END,
        GRPC_HANDSHAKE_OK,
        VIEW_ADDED,
        VIEW_SET,
        NAVIGATION_REQUESTED,
        NAVIGATION_START,
        NAVIGATOR_ON_NAVIGATING,
        NAVIGATOR_ON_NAVIGATED,
        ROUTING_VIEWER_ENABLED,
        BACKGROUND_EXITCODE,
        SERVICE_STATUS,
        SET_VIEW_NEW,
        SET_VIEW_REPLACING,
        ROUTING_SUCCESS_RESULT_RETRIEVED,
        ROUTING_COULDNT_NOT_RETRIEVED_RESULT,
    }
}
