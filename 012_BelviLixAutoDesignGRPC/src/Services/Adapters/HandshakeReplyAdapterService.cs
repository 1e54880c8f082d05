/*
 * Turns handshake result data into the handshake reply sent to the client, with the mapping chosen
 * by the client's major version. Null data gives a prebuilt failure reply. Otherwise the version-0
 * mapping copies the result fields and adds the version and session strings from the base class.
 * Every null string in that mapped reply is then replaced with an empty one.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.GRPC.Enums.Internal;
using BelviLix.AutoDesign.GRPC.Extensions.Internal;
using System;
using System.Diagnostics.CodeAnalysis;

namespace BelviLix.AutoDesign.GRPC.Services.Adapters
{
    internal class HandshakeReplyAdapterService : AdapterServiceBase
    {
        /// <summary>
        /// Module tag passed to the error code factory when the failure reply is built.
        /// </summary>
        private static string CurrentModuleAbbreviation => "GRPCSRV";
        
        internal HandshakeReplyAdapterService(
            IAppServices services,
            Version madgrpcClientVersion)
            : base(services, madgrpcClientVersion) { }

        public MADGRPCHandshakeReply ToReply(HandshakeReplyData data)
        {
            // This check runs before the version check, so null data gives a failure reply instead
            // of an exception, even for an unsupported client major version.
            if (data == null)
                return GetDefaultFailReply();

            MADGRPCHandshakeReply reply;

            // Only major version 0 has a mapping; a client reporting for example 1.2 makes this
            // method throw.
            if (GRPCClientVersion.Major == 0)
                reply = ToReplyMajor0(data);
            else
                throw new ArgumentOutOfRangeException("major", $"Not supported by this GRPC version.");

            // Runs only on mapped replies; afterwards every string field is non-null, so a null
            // Token in the data becomes an empty string.
            ReplaceNullValuesWithDefault(reply);
            return reply;
        }

        private MADGRPCHandshakeReply ToReplyMajor0(HandshakeReplyData data)
        {
            return new MADGRPCHandshakeReply()
            {
                Success = data.Success,
                StatusCode = data.StatusCode,
                ErrorCode = data.ErrorCode,
                FriendlyMessage = data.FriendlyMessage,
                DeveloperMessage = data.DeveloperMessage,
                Version = VersionStr,
                SessionGuid = SessionGuidStr,
                Token = data.Token
            };
        }

        /// <summary>
        /// Failure reply for missing data. The error code is built from the module tag and the enum
        /// name of GRPC_REPLY_NO_DATA (the "G" format). The two messages are that code's text
        /// resources, with the flag choosing friendly or developer text.
        /// </summary>
        [return: NotNull]
        private MADGRPCHandshakeReply GetDefaultFailReply()
        {
            return new MADGRPCHandshakeReply()
            {
                Success = false,
                StatusCode = MADResultCode.ERROR.ToString(),
                ErrorCode = Services.ErrorCodeFactory.Create(
                    ErrorLevel.Error,
                    CurrentModuleAbbreviation,
                    ErrorCode.GRPC_REPLY_NO_DATA.ToString("G")),
                FriendlyMessage = Services.Resources.GetTextResource(ErrorCode.GRPC_REPLY_NO_DATA, true),
                DeveloperMessage = Services.Resources.GetTextResource(ErrorCode.GRPC_REPLY_NO_DATA, false),
                SessionGuid = SessionGuidStr,
                Token = string.Empty,
                Version = VersionStr
            };
        }

        private static void ReplaceNullValuesWithDefault(
            MADGRPCHandshakeReply reply)
        {
            reply.StatusCode            ??= String.Empty;
            reply.ErrorCode             ??= String.Empty;
            reply.FriendlyMessage        ??= String.Empty;
            reply.DeveloperMessage      ??= String.Empty;
            reply.Version               ??= String.Empty;
            reply.SessionGuid           ??= String.Empty;
            reply.Token                 ??= String.Empty;
        }
    }
}
