using System.Collections.Generic;
using BelviLix.AutoDesign.API.Internal.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.GRPC;
using BelviLix.AutoDesign.GRPC.Interfaces;

namespace BelviLix.AutoDesign.API.Internal.Services.RPC
{
    /// <summary>
    /// Creates the gRPC client for a routing service address and keeps one per address, so its
    /// session from the handshake is reused by the method calls.
    /// </summary>
    internal class RPCClientProvider : IIPCClientProvider
    {
        private readonly IAuthService _authService;
        private readonly Dictionary<string, IClient> _clients = new Dictionary<string, IClient>();

        public RPCClientProvider(IAuthService authService)
        {
            _authService = authService;
        }

        public IClient GetClient(RoutingServiceConnectionInfo connectionInfo)
        {
            var address = $"{connectionInfo.HostAddress}:{connectionInfo.Port}";
            lock (_clients)
            {
                if (!_clients.TryGetValue(address, out var client))
                {
                    client = new MADClient(connectionInfo, _authService);
                    _clients[address] = client;
                }
                return client;
            }
        }
    }
}
