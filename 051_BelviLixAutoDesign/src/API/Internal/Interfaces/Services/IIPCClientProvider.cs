using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.GRPC.Interfaces;

namespace BelviLix.AutoDesign.API.Internal.Interfaces.Services
{
    /// <summary>
    /// Gives the client that talks to a routing service process.
    /// </summary>
    internal interface IIPCClientProvider
    {
        IClient GetClient(RoutingServiceConnectionInfo connectionInfo);
    }
}
