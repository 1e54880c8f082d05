/*
 * Turns method-invocation result data into the generic reply for the client, following the same
 * steps as the handshake reply adapter. Null data produces a failure reply, and major version 0
 * maps the fields one to one, including the JSON result. Null strings are then replaced with empty
 * ones. Unlike the handshake reply, it carries no version, session or token fields.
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
    internal class ReplyAdapterService : AdapterServiceBase
    {
        private static string CurrentModuleAbbreviation => "GRPCSRV";
        
        internal ReplyAdapterService(
            IAppServices services,
            Version madgrpcClientVersion
            )
            : base(services, madgrpcClientVersion)
        { }

        /// <summary>
        /// [AllowNull] marks null data as an expected input, which is answered with the failure
        /// reply rather than an exception.
        /// </summary>
        public MADGRPCReply ToReply(
            [AllowNull] MethodInvokeReplyData data)
        {
            if (data == null)
                return GetDefaultFailReply();

            MADGRPCReply reply;

            // Client major version 0 is the only one supported; any other throws
            // ArgumentOutOfRangeException, but only after the null check has passed.
            if (GRPCClientVersion.Major == 0)
                reply = ToReplyMajor0(data);
            else
                throw new ArgumentOutOfRangeException("major", $"Not supported by this MAD GRPC version.");

            ReplaceNullValuesWithDefault(reply);

            return reply;
        }

        private MADGRPCReply ToReplyMajor0(MethodInvokeReplyData data)
        {
            return new MADGRPCReply()
            {
                Success = data.Success,
                StatusCode = data.StatusCode,
                ErrorCode = data.ErrorCode,
                FriendlyMessage = data.FriendlyMessage,
                DeveloperMessage = data.DeveloperMessage,
                Json = data.JSON
            };
        }

        /// <summary>
        /// Failure reply whose error code is built from the GRPCSRV tag and the GRPC_REPLY_NO_DATA
        /// enum name. Its messages come from that code's text resources, and its Json is empty.
        /// </summary>
        [return: NotNull]
        private MADGRPCReply GetDefaultFailReply()
        {
            return new MADGRPCReply()
            {
                Success = false,
                StatusCode = MADResultCode.ERROR.ToString(),
                ErrorCode = Services.ErrorCodeFactory.Create(
                    ErrorLevel.Error,
                    CurrentModuleAbbreviation,
                    ErrorCode.GRPC_REPLY_NO_DATA.ToString("G")),
                FriendlyMessage = Services.Resources.GetTextResource(ErrorCode.GRPC_REPLY_NO_DATA, true),
                DeveloperMessage = Services.Resources.GetTextResource(ErrorCode.GRPC_REPLY_NO_DATA, false),
                Json = string.Empty
            };
        }

        /// <summary>
        /// Makes every string in a mapped reply non-null; for example, data with a null JSON result
        /// gives a Json equal to an empty string.
        /// </summary>
        private static void ReplaceNullValuesWithDefault(MADGRPCReply reply)
        {
            reply.StatusCode = reply.StatusCode ?? String.Empty;
            reply.ErrorCode = reply.ErrorCode ?? String.Empty;
            reply.FriendlyMessage = reply.FriendlyMessage ?? String.Empty;
            reply.DeveloperMessage = reply.DeveloperMessage ?? String.Empty;
            reply.Json = reply.Json ?? String.Empty;
        }
    }
}
