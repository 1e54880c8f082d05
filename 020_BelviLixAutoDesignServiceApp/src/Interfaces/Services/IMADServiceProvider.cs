using BelviLix.AutoDesign.GRPC.Models.Events;

namespace BelviLix.AutoDesign.ServiceApp.Interfaces.Services
{
    /// <summary>
    /// Answers the GRPC server's handshakes and method calls.
    /// </summary>
    public interface IMADServiceProvider
    {
        void HandshakeHandler(MADGRPCHandshakeArgs args);

        void MethodInvokeHandler(MADGRPCMethodInvokeArgs args);
    }
}
