
/*
 * Names the module's message kinds, from initialization and start through handshake and method
 * requests, info and replies.
 */
namespace BelviLix.AutoDesign.GRPC.Enums.Internal
{
    internal enum MessageCode
    {
        NONE = 0,

        GENERIC = 1,

        GRPC_INITIALIZATION = 2,
        GRPC_START = 3,
        GRPC_READY = 4,
        GRPC_HANDSHAKE_REQUEST = 5,
        GRPC_HANDSHAKE_INFO = 6,
        GRPC_HANDSHAKE_REPLY = 7,
        GRPC_METHOD_REQUEST = 8,
        GRPC_METHOD_INFO = 9,
        GRPC_METHOD_REPLY = 10
    }
}
