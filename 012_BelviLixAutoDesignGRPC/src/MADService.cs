/*
 * Serves the two gRPC calls, handshake and method invoke. Each protobuf request is turned into
 * event arguments by a version-specific adapter and checked with the auth service. An event is
 * then raised whose handlers act on the reply, and the result is converted back with the adapter
 * for the same version. Both calls run their work on the thread pool and catch every exception, so
 * failures become an error reply rather than a gRPC fault. Exceptions whose codes match none of
 * the allowed names are re-wrapped as a generic failure before they reach the reply.
 */
using Google.Protobuf.Collections;
using Grpc.Core;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Feedback.Extensions.Internal;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.GRPC.Enums.Internal;
using BelviLix.AutoDesign.GRPC.Extensions.Internal;
using BelviLix.AutoDesign.GRPC.Factories.Internal;
using BelviLix.AutoDesign.GRPC.Interfaces.Services;
using BelviLix.AutoDesign.GRPC.Interfaces.Services.Internal;
using BelviLix.AutoDesign.GRPC.Models.Events;
using System;
using System.Threading.Tasks;
using ErrorLevel = BelviLix.AutoDesign.Common.Enums.ErrorLevel;
using MADAppState = BelviLix.AutoDesign.Common.Enums.MADAppState;

namespace BelviLix.AutoDesign.GRPC
{
    /// <summary>
    /// A <see cref="IMADService"/> implementation.
    /// </summary>
    public partial class MADService : MADGRPCService.MADGRPCServiceBase, IMADService
    {
        #region Constructors

        /// <summary>
        /// Gets a new <see cref="MADService"/> instance.
        /// </summary>
        /// <param name="services"></param>
        /// <param name="adapterFactory"></param>
        /// <param name="auth"></param>
        internal MADService(IAppServices services, AdapterServiceFactory adapterFactory, IAuthService auth)
        {
            Services = services;
            AdapterFactory = adapterFactory;
            Auth = auth;
        }

        #endregion

        #region Events

        /// <inheritdoc/>
        public event EventHandler<MADGRPCHandshakeArgs>? OnHandshake;
        /// <inheritdoc/>
        public event EventHandler<MADGRPCMethodInvokeArgs>? OnMethodInvoke;

        #endregion

        #region Members

        /// <inheritdoc/>
        public override Task<MADGRPCHandshakeReply> Handshake(MADGRPCHandshakeRequest request, ServerCallContext context)
        {
            Services.Logger.LogMessage(MessageCode.GRPC_HANDSHAKE_REQUEST, "Handshake request received.");

            // Task.Run moves the synchronous handler off the call thread. The handler catches
            // everything, so the task completes with a reply, which is null only if the error
            // reply itself could not be built.
            return Task.Run(() => HandleRequest(request));
        }

        private MADGRPCHandshakeReply HandleRequest(MADGRPCHandshakeRequest request)
        {
            try
            {
                // The version string selects the adapters, so a version that does not parse as
                // major.minor[.build[.revision]] is rejected before any conversion.
                if (!System.Version.TryParse(request.Version, out var version) || version is null)
                {
                    throw Services.ExceptionFactory.Create(
                        ErrorLevel.Fatal,
                        ErrorCode.GRPC_HANDSHAKE_REQUEST_INVALID,
                        "The given MAD API version number " + request.Version + " is invalid.");
                }

                var args = AdapterFactory.CreateHandshakeRequestAdapterService(version)
                    .ToArgs(request);
                // The token is stored on the args before the authorization check, so IsAuthorized
                // and the handshake handlers both see it.
                var token = Auth.Authenticate(args);
                args.Token = token;
                if (!Auth.IsAuthorized(args))
                {
                    throw Services.ExceptionFactory.Create(
                        ErrorLevel.Fatal,
                        ErrorCode.GRPC_HANDSHAKE_REJECTED);
                }

                //invoke the handshake
                Services.Logger.LogMessage(
                    MessageCode.GRPC_HANDSHAKE_INFO,
                    $"Processing handshake request for app={args.App} version={args.Version}.");
                // args.Reply is read after this, so what the handlers leave there decides the
                // result. The log line below reads it with null checks, so a missing reply is
                // logged as failed with an empty status.
                OnHandshake?.Invoke(this, args);
                Services.Logger.LogMessage(
                    MessageCode.GRPC_HANDSHAKE_INFO,
                    $"Handshake request for app={args.App} version={args.Version} {(args.Reply?.Success == true ? "finished successfully" : "failed")} with status={args.Reply?.StatusCode}{(string.IsNullOrEmpty(args.Reply?.ErrorCode) ? string.Empty : $" (errorcode={args.Reply.ErrorCode})")}.");

                // The reply adapter is created for the same parsed version as the request adapter,
                // so request and reply use one API version.
                var reply = AdapterFactory.CreateHandshakeReplyAdapterService(version).ToReply(args.Reply);

                Services.Logger.LogMessage(MessageCode.GRPC_HANDSHAKE_REPLY, "Replying to handshake request.");
                return reply;
            }
            catch (Exception ex)
            {
                // MADExceptions, including the validation and rejection errors thrown above, keep
                // their code. Any other failure, such as one from an adapter or a handler, is
                // wrapped as GRPC_HANDSHAKE_FAILED.
                var exception = ex as MADException ??
                    Services.ExceptionFactory.Create(ErrorLevel.Fatal, ErrorCode.GRPC_HANDSHAKE_FAILED, ex);
                Services.ErrorHandler.HandleException(exception);

                // The error is reported to the error handler first and then turned into a reply,
                // so the client gets a failed reply instead of a call error.
                return ToHandshakeReply(exception);
            }
        }

        /// <summary>
        /// Converts the <paramref name="madEx"/> to a <see cref="MADGRPCHandshakeReply"/>.
        /// </summary>
        /// <param name="madEx"></param>
        private MADGRPCHandshakeReply? ToHandshakeReply(MADException madEx)
        {
            try
            {
                // The allowed list holds enum names, and the test is a substring match on the
                // exception's code, so any code containing one of those names passes unchanged.
                // Every other code is wrapped as GRPC_HANDSHAKE_FAILED before it reaches the
                // client.
                if (!ValidHandshakeErrorCodes.Exists(code => madEx.ErrorCode.Contains(code)))
                {
                    madEx = Services.ExceptionFactory.Create(ErrorLevel.Fatal, ErrorCode.GRPC_HANDSHAKE_FAILED, madEx);
                }

                // Session and version are read through null-conditional access. The session GUID
                // uses the hyphenated "D" format of 8-4-4-4-12 hex digits.
                MADGRPCHandshakeReply reply = new()
                {
                    SessionGuid = Services?.Runtime?.SessionGuid.ToString("D"),
                    Version = Services?.Runtime?.CurrentApp?.VersionStr,
                    DeveloperMessage = "Error occurred while processing the handshake request. " + madEx.ToString(),
                    FriendlyMessage = madEx.FriendlyMessage,
                    ErrorCode = madEx.ErrorCode,
                    StatusCode = MADAppState.ERROR.ToString(),
                    Success = false
                };
                return reply;
            }
            catch (Exception)
            {
                // If building the reply throws, null is returned so no second exception escapes
                // the request handler.
                return null;
            }
        }

        /// <inheritdoc/>
        public override Task<MADGRPCReply> SendMessage(MADGRPCRequest request, ServerCallContext context)
        {
            Services.Logger.LogMessage(MessageCode.GRPC_METHOD_REQUEST, "Method request received.");

            // Runs on the thread pool like Handshake. The result is null only when the error reply
            // cannot be built.
            return Task.Run(() => HandleRequest(request));
        }

        private MADGRPCReply HandleRequest(MADGRPCRequest request)
        {
            try
            {
                // Same version check as the handshake, using the handshake's invalid-request code.
                if (!System.Version.TryParse(request.Version, out var version) || version is null)
                {
                    throw Services.ExceptionFactory.Create(
                        ErrorLevel.Fatal,
                        ErrorCode.GRPC_HANDSHAKE_REQUEST_INVALID,
                        "The given MAD API version number " + request.Version + " is invalid.");
                }

                var args = AdapterFactory.CreateRequestAdapterService(version).ToArgs(request);
                // No Authenticate call happens here. Authorization works only on the args
                // converted from the request.
                if (!Auth.IsAuthorized(args))
                {
                    throw Services.ExceptionFactory.Create(
                        ErrorLevel.Fatal,
                        ErrorCode.GRPC_HANDSHAKE_REJECTED);
                }

                //invoke the method call
                Services.Logger.LogMessage(MessageCode.GRPC_METHOD_INFO, "Processing method invoke request.");
                // The method result is whatever the OnMethodInvoke handlers leave in args.Reply.
                // It is logged and converted below.
                OnMethodInvoke?.Invoke(this, args);
                Services.Logger.LogMessage(
                    MessageCode.GRPC_METHOD_INFO,
                    $"Method invoke request {(args.Reply?.Success == true ? "finished successfully" : "failed")} with status={args.Reply?.StatusCode}{(string.IsNullOrEmpty(args.Reply?.ErrorCode) ? string.Empty : $" (errorcode={args.Reply.ErrorCode})")}.");

                var reply = AdapterFactory.CreateReplyAdapterService(version).ToReply(args.Reply);

                Services.Logger.LogMessage(MessageCode.GRPC_METHOD_REPLY, "Replying to method invoke request.");
                return reply;
            }
            catch (Exception ex)
            {
                // Non-MAD failures here are wrapped with GRPC_HANDSHAKE_REJECTED.
                // ToSendMessageReply then re-wraps the exception unless its code contains one of
                // the method-invoke names.
                var exception = ex as MADException ??
                    Services.ExceptionFactory.Create(ErrorLevel.Fatal, ErrorCode.GRPC_HANDSHAKE_REJECTED, ex);
                Services.ErrorHandler.HandleException(exception);

                return ToSendMessageReply(exception);
            }
        }

        /// <summary>
        /// Converts the <paramref name="madEx"/> to a <see cref="MADGRPCReply"/>.
        /// </summary>
        /// <param name="madEx"></param>
        private MADGRPCReply? ToSendMessageReply(MADException madEx)
        {
            try
            {
                // Same substring rule as the handshake, but against the method-invoke names. For
                // example, a code containing GRPC_REPLY_NO_DATA passes through, while others are
                // wrapped in a new GRPC_REQUEST_FAILED exception.
                if (!ValidMethodInvokeErrorCodes.Exists(code => madEx.ErrorCode.Contains(code)))
                {
                    madEx = Services.ExceptionFactory.Create(ErrorLevel.Fatal, ErrorCode.GRPC_REQUEST_FAILED, madEx);
                }

                // Unlike the handshake error reply, this one carries no session GUID or version.
                MADGRPCReply reply = new()
                {
                    DeveloperMessage = "Error occurred while processing the send message aka method invoke request. " + madEx.ToString(),
                    FriendlyMessage = madEx.FriendlyMessage,
                    ErrorCode = madEx.ErrorCode,
                    StatusCode = MADAppState.ERROR.ToString(),
                    Success = false
                };
                return reply;
            }
            catch (Exception)
            {
                // Returns null instead of throwing, as the handshake path does.
                return null;
            }
        }

        #endregion
    }
}
