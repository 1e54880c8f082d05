/*
 * Wraps the MADGRPCService gRPC client with two calls, a handshake and a method invoke. Each
 * builds a protobuf request from a request-data object, passes it through the auth service, sends
 * it with a one-hour deadline and maps the reply to a plain reply-data object. The handshake
 * stores the session GUID returned by the service, and every later invoke copies that GUID into
 * its request, so Handshake must finish before MethodInvoke if the session field is to be filled.
 * Only the invoke path turns RpcExceptions into failure replies.
 */
namespace BelviLix.AutoDesign.GRPC
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Google.Protobuf;
    using Grpc.Core;
    using BelviLix.AutoDesign.GRPC.Common.Models;
    using BelviLix.AutoDesign.GRPC.Interfaces;
    using BelviLix.AutoDesign.Common.Models;
    using BelviLix.AutoDesign.GRPC.Models;

    internal class MADClient : MADGRPCService.MADGRPCServiceClient, IClient
    {
        private IAuthService _authService;
        /// <summary>
        /// Empty until a handshake reply arrives; each handshake overwrites it with the latest
        /// reply's value.
        /// </summary>
        private string serviceSessionGUID = string.Empty;

        private MADClient(RoutingServiceConnectionInfo connectionInfo)
            : base(new Channel(connectionInfo.HostAddress, connectionInfo.Port, ChannelCredentials.Insecure))
        {
        }

        public MADClient(RoutingServiceConnectionInfo connectionInfo, IAuthService authService)
            : this(connectionInfo)
        {
            _authService = authService;
        }

        public async Task<HandshakeReplyData> Handshake(HandshakeRequestData data)
        {
            return await Handshake(data, CancellationToken.None);
        }

        public async Task<HandshakeReplyData> Handshake(HandshakeRequestData data, CancellationToken token)
        {
            var request = GetRequest(data);
            var options = GetCallOptions(token);
            var reply = await HandshakeAsync(request, options);
            // The GUID is stored before mapping, so it is kept even if Version.Parse in
            // GetReplyData throws.
            serviceSessionGUID = reply.SessionGuid;
            return GetReplyData(reply);
        }

        private MADGRPCHandshakeRequest GetRequest(HandshakeRequestData data)
        {
            var request = new MADGRPCHandshakeRequest()
            {
                App = data.App,
                Key = data.Key,
                Version = data.APIVersion.ToString(),
                Culture = data.Culture,
                Title = data.Title,
                Json = data.PayloadJSON,
                Nonce = GetNonce(),
                Timestamp = DateTime.UtcNow.ToString()
            };
            // CryptPayload runs first, so SignRequest is handed the request after CryptPayload has
            // run on it; swapping the two calls changes what SignRequest sees.
            _authService.CryptPayload(request);
            _authService.SignRequest(request);
            return request;
        }

        /// <summary>
        /// Version.Parse throws for a null, empty or badly formed version string, so a reply needs
        /// a version such as "1.2" to be mapped.
        /// </summary>
        private HandshakeReplyData GetReplyData(MADGRPCHandshakeReply reply)
        {
            return new HandshakeReplyData()
            {
                Success = reply.Success,
                StatusCode = reply.StatusCode,
                ErrorCode = reply.ErrorCode,
                FriendlyMessage = reply.FriendlyMessage,
                DeveloperMessage = reply.DeveloperMessage,
                SessionGUID = reply.SessionGuid,
                ServiceVersion = Version.Parse(reply.Version),
                Token = reply.Token
            };
        }

        public async Task<MethodInvokeReplyData> MethodInvoke(MethodInvokeRequestData data)
        {
            return await MethodInvoke(data, CancellationToken.None);
        }

        public async Task<MethodInvokeReplyData> MethodInvoke(MethodInvokeRequestData data, CancellationToken token)
        {
            var request = GetRequest(data);
            var options = GetCallOptions(token);
            try
            {
                var reply = await SendMessageAsync(request, options);
                return GetReplyData(reply);
            }
            catch (RpcException ex)
            {
                // A cancelled token arrives as status Cancelled and becomes a failure reply; every
                // other status, an expired deadline included, falls through to the generic reply
                // that keeps the exception message.
                if (ex.StatusCode == StatusCode.Cancelled)
                {
                    return new MethodInvokeReplyData()
                    {
                        Success = false,
                        StatusCode = "Cancelled",
                        ErrorCode = string.Empty,
                        FriendlyMessage = "Method cancelled",
                        DeveloperMessage = "Method cancelled",
                        JSON = "{}"
                    };
                }
                else
                {
                    return new MethodInvokeReplyData()
                    {
                        Success = false,
                        StatusCode = "Unknown Error",
                        ErrorCode = string.Empty,
                        FriendlyMessage = "Unknown error during method invoke.",
                        DeveloperMessage = ex.Message,
                        JSON = "{}"
                    };
                }
            }
        }

        /// <summary>
        /// Unlike the handshake request, this adds the method name, the stored session GUID and the
        /// caller's authorization token.
        /// </summary>
        private MADGRPCRequest GetRequest(MethodInvokeRequestData data)
        {
            var request = new MADGRPCRequest()
            {
                Method = data.Method,
                SessionGuid = serviceSessionGUID,
                Nonce = GetNonce(),
                Json = data.JSON,
                Version = data.APIVersion.ToString(),
                Title = data.Title,
                Culture = data.Culture,
                App = data.App,
                Key = data.Key,
                Timestamp = DateTime.UtcNow.ToString(),
                Token = data.AuthorizationToken
            };
            _authService.CryptPayload(request);
            _authService.SignRequest(request);
            return request;
        }

        private MethodInvokeReplyData GetReplyData(MADGRPCReply reply)
        {
            return new MethodInvokeReplyData()
            {
                Success = reply.Success,
                StatusCode = reply.StatusCode,
                ErrorCode = reply.ErrorCode,
                FriendlyMessage = reply.FriendlyMessage,
                DeveloperMessage = reply.DeveloperMessage,
                JSON = reply.Json
            };
        }

        /// <summary>
        /// The deadline is one hour from now in UTC; a call that runs past it ends with
        /// DeadlineExceeded.
        /// </summary>
        private CallOptions GetCallOptions(CancellationToken token)
        {
            return new CallOptions(Metadata.Empty, DateTime.UtcNow.AddHours(1), token);
        }

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each request carries a fresh
        /// nonce.
        /// </summary>
        private static string GetNonce()
        {
            var guid = Guid.NewGuid();
            return guid.ToString("N");
        }
    }
}
