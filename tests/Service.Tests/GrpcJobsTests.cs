/*
 * Tests the service's gRPC front end through the shared ServiceHost fixture. Every method call
 * first handshakes with the test app's id and key, then invokes the named method with the token
 * that handshake returned. Handshake builds the request header plus a data-contract JSON payload
 * that describes the client session and the design app. Call chains the two steps and stops the
 * test if the handshake is refused. The tests cover the handshake itself, a key whose secret the
 * service does not hold, Status, an unknown method, HandleError and Exit.
 */
using System;
using System.Diagnostics;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Utils;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.GRPC.Interfaces;
using BelviLix.AutoDesign.GRPC.Models;
using Xunit;

namespace Service.Tests
{
    [Collection("Service")]
    public class GrpcJobsTests
    {
        /// <summary>
        /// The same version is sent in the request header, in the payload's MADAPI data and as the
        /// API version of each method call.
        /// </summary>
        private static readonly Version ApiVersion = new Version(0, 1);
        private readonly ServiceHost _host;

        public GrpcJobsTests(ServiceHost host) { _host = host; }

        private IClient Client => _host.Client;

        /// <summary>
        /// The key goes into both the header's Key and the payload's PublicKey, so passing another
        /// key changes the whole handshake's identity, not just one field.
        /// </summary>
        private static HandshakeRequestData Handshake(string key = ServiceHost.AppKey) => new HandshakeRequestData
        {
            App = ServiceHost.AppId, Key = key, APIVersion = ApiVersion, Culture = "en-US", Title = "Tests",
            PayloadJSON = SerializationUtils.SerializeToJSONUsingDataContracts(new HandshakeRequestPayload
            {
                MADAPI = new MADAPIData { Version = ApiVersion, BelviLixUserId = "user", SessionId = Guid.NewGuid().ToString(), ProcessId = Process.GetCurrentProcess().Id },
                DesignApp = new DesignAppData { AppId = ServiceHost.AppId, PublicKey = key, Version = new Version(1, 0), Culture = "en-US", Title = "Tests" },
            }),
        };

        /// <summary>
        /// Other test classes in the collection reuse this helper. It does a fresh handshake on
        /// every call and blocks on both async replies, so each invocation carries a token from its
        /// own handshake.
        /// </summary>
        internal static MethodInvokeReplyData Call(IClient client, string method, string json = "{}")
        {
            var handshake = client.Handshake(Handshake()).GetAwaiter().GetResult();
            // A refused handshake has no usable token, so the test stops here with the service's
            // developer message instead of failing later on an unauthorised call.
            Assert.True(handshake.Success, handshake.DeveloperMessage);
            return client.MethodInvoke(new MethodInvokeRequestData
            {
                App = ServiceHost.AppId, Key = ServiceHost.AppKey, APIVersion = ApiVersion, Culture = "en-US", Title = "Tests",
                Method = method, JSON = json, AuthorizationToken = handshake.Token,
            }).GetAwaiter().GetResult();
        }

        [Fact]
        public void Server_listens_on_loopback_and_the_handshake_gets_session_and_version()
        {
            // The fixture's server must listen on the loopback address only.
            Assert.Equal("127.0.0.1", _host.Server.ServerHostAddress);
            var reply = Client.Handshake(Handshake()).GetAwaiter().GetResult();
            Assert.True(reply.Success, reply.DeveloperMessage);
            Assert.True(Guid.TryParse(reply.SessionGUID, out _));
            Assert.NotNull(reply.ServiceVersion);
            Assert.False(string.IsNullOrEmpty(reply.Token));
        }

        [Fact]
        public void A_handshake_signed_with_another_secret_is_refused()
        {
            // This key belongs to the test app's id, but its secret was generated by the fixture
            // and is not one the service holds, so the handshake must fail.
            var reply = Client.Handshake(Handshake(ServiceHost.OtherAppKey)).GetAwaiter().GetResult();
            Assert.False(reply.Success);
        }

        [Fact]
        public void Status_answers_the_state()
        {
            var reply = Call(Client, "Status");
            Assert.True(reply.Success, reply.DeveloperMessage);
            Assert.Equal("IDLE", reply.StatusCode);
        }

        [Fact]
        public void An_unknown_method_gets_the_error_reply()
        {
            var reply = Call(Client, "Teleport");
            Assert.False(reply.Success);
            // An unknown method comes back as an unsuccessful reply carrying an error code; it
            // does not throw on the client.
            Assert.False(string.IsNullOrEmpty(reply.ErrorCode));
        }

        [Fact]
        public void HandleError_takes_the_clients_error_and_answers()
        {
            // The client's error is sent as the method's JSON body, serialized with data contracts
            // as the service expects.
            var error = new MADExceptionData { ErrorCode = "E_TEST_001", LevelStr = "Warning", FriendlyMessage = "F", Message = "M", DeveloperMessage = "D", AsString = "A" };
            var reply = Call(Client, "HandleError", SerializationUtils.SerializeToJSONUsingDataContracts(error));
            Assert.True(reply.Success, reply.DeveloperMessage);
            Assert.Equal("IDLE", reply.StatusCode);
        }

        [Fact]
        public void Exit_raises_the_exit_request()
        {
            // ExitCodes is shared by every test in the collection, so the test counts before and
            // after; the fixture's handler adds one code for each exit request.
            var before = _host.ExitCodes.Count;
            var reply = Call(Client, "Exit");
            Assert.True(reply.Success, reply.DeveloperMessage);
            Assert.Equal(before + 1, _host.ExitCodes.Count);
        }
    }
}
