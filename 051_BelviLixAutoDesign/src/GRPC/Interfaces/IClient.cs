using System.Threading;
using System.Threading.Tasks;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.GRPC.Models;

namespace BelviLix.AutoDesign.GRPC.Interfaces
{
    /// <summary>
    /// A client of the routing service: the handshake, then method calls.
    /// </summary>
    internal interface IClient
    {
        Task<HandshakeReplyData> Handshake(HandshakeRequestData data);
        Task<HandshakeReplyData> Handshake(HandshakeRequestData data, CancellationToken token);
        Task<MethodInvokeReplyData> MethodInvoke(MethodInvokeRequestData data);
        Task<MethodInvokeReplyData> MethodInvoke(MethodInvokeRequestData data, CancellationToken token);
    }
}
