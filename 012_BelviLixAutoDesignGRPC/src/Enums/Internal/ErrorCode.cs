
/*
 * Lists the module's numbered error conditions: generic severities, handshake faults, request
 * faults, an empty reply, and server launch failures.
 */
namespace BelviLix.AutoDesign.GRPC.Enums.Internal
{
    internal enum ErrorCode
    {
        /// <summary>
        /// The member names, taken with ToString("G"), become resource keys and error ids, so
        /// renaming a member changes both.
        /// </summary>
        NONE = 0,

        GENERIC_INFO= 1,
        UNSPECIFIED_WARNING = 2,
        UNSPECIFIED_ERROR = 3,
        UNSPECIFIED_FATAL_ERROR = 4,

        GRPC_HANDSHAKE_NOT_DONE = 5,
        GRPC_HANDSHAKE_REQUEST_INVALID = 6,
        GRPC_HANDSHAKE_FAILED = 7,
        GRPC_HANDSHAKE_REJECTED = 8,

        GRPC_REQUEST_INVALID = 9,
        GRPC_REQUEST_FAILED = 10,
        GRPC_REQUEST_REJECTED = 11,
        GRPC_REQUEST_NOT_SUPPORTED = 12,

        GRPC_REPLY_NO_DATA = 13,

        GRPC_SERVER_LAUNCH_FAILED = 14,
        GRPC_SERVER_ALREADY_LAUNCHED = 15,
    }
}
