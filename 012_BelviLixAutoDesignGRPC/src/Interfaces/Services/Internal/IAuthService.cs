/*
 * Declares authentication of a handshake, which yields a token, and authorization checks for
 * handshakes and method invocations.
 */
using BelviLix.AutoDesign.GRPC.Models.Events;

namespace BelviLix.AutoDesign.GRPC.Interfaces.Services.Internal
{
    internal interface IAuthService
    {
        bool TryAuthenticate(MADGRPCHandshakeArgs handshake, out string token);

        string Authenticate(MADGRPCHandshakeArgs handshake);

        bool IsAuthorized(MADGRPCHandshakeArgs handshake);

        bool IsAuthorized(MADGRPCMethodInvokeArgs methodInvoke);
    }
}
