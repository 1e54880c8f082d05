using System;
using System.Globalization;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Utils;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.GRPC.Models;
using BelviLix.AutoDesign.GRPC.Models.Events;
using Xunit;

namespace Service.Tests
{
    [Collection("Service")]
    public class GrpcJobsTests
    {
        private readonly ServiceHost _host;

        public GrpcJobsTests(ServiceHost host) { _host = host; }

        private BelviLix.AutoDesign.GRPC.Interfaces.IClient Client =>
            _host.Clients.GetClient(new RoutingServiceConnectionInfo(_host.Server.ServerHostAddress, _host.Server.ServerPort.Value));

        internal static HandshakeRequestData Handshake()
        {
            var version = new Version(0, 1);
            var payload = new HandshakeRequestPayload
            {
                MADAPI = new MADAPIData { Version = version, BelviLixUserId = "user", SessionId = Guid.NewGuid().ToString(), ProcessId = System.Diagnostics.Process.GetCurrentProcess().Id },
                DesignApp = new DesignAppData { AppId = ServiceHost.AppId, PublicKey = ServiceHost.AppKey, Version = new Version(1, 0), Culture = "en-US", Title = "Tests" },
            };
            return new HandshakeRequestData
            {
                App = ServiceHost.AppId, Key = ServiceHost.AppKey, APIVersion = version, Culture = "en-US", Title = "Tests",
                PayloadJSON = SerializationUtils.SerializeToJSONUsingDataContracts(payload),
            };
        }

        [Fact]
        public void Server_listens_on_loopback_and_a_signed_encrypted_handshake_reaches_the_service()
        {
            Assert.Equal("127.0.0.1", _host.Server.ServerHostAddress);
            MADGRPCHandshakeArgs seen = null;
            EventHandler<MADGRPCHandshakeArgs> handler = (s, a) =>
            {
                seen = a;
                a.Reply = new HandshakeReplyData { Success = true, StatusCode = "OK", ErrorCode = "", FriendlyMessage = "", DeveloperMessage = "", Token = a.Token };
            };
            _host.Server.MADService.OnHandshake += handler;
            try
            {
                var reply = Client.Handshake(Handshake()).GetAwaiter().GetResult();
                Assert.True(reply.Success, reply.DeveloperMessage);
                Assert.NotNull(reply.ServiceVersion);
                Assert.False(string.IsNullOrEmpty(reply.SessionGUID));
                Assert.Equal(System.Diagnostics.Process.GetCurrentProcess().Id, seen.Payload.MADAPI.ProcessId);
                Assert.Equal(CultureInfo.GetCultureInfo("en-US"), seen.Culture);
            }
            finally { _host.Server.MADService.OnHandshake -= handler; }
        }

        [Fact]
        public void A_handshake_signed_with_another_secret_is_refused()
        {
            var data = Handshake();
            data.Key = ServiceHost.OtherAppKey;
            var reply = Client.Handshake(data).GetAwaiter().GetResult();
            Assert.False(reply.Success);
        }
    }
}
