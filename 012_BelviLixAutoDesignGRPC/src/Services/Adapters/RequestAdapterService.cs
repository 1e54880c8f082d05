/*
 * Converts an incoming method-call request into invocation arguments for the client's major
 * version. Unlike the handshake adapter, it tolerates a missing or bad version and an empty
 * culture by mapping them to null. The timestamp must still parse.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.GRPC.Extensions;
using BelviLix.AutoDesign.GRPC.Models.Events;
using System;
using System.Globalization;

namespace BelviLix.AutoDesign.GRPC.Services.Adapters
{
    internal class RequestAdapterService : RequestAdapterServiceBase
    {
        internal RequestAdapterService(
            IAppServices services,
            Version madgrpcClientVersion,
            IAsymmetricCryptographyService crypter,
            ISecretService secrets)
            : base(services, madgrpcClientVersion, crypter, secrets) 
        { 
            Crypter = crypter;
        }

        private IAsymmetricCryptographyService Crypter { get; }

        public MADGRPCMethodInvokeArgs ToArgs(MADGRPCRequest request)
        {
            // Major version 0 is the only one accepted; anything else throws.
            if (GRPCClientVersion.Major == 0)
                return ToArgsMajor0(request);

            throw new ArgumentOutOfRangeException("major", $"Not supported by this GRPC version.");
        }

        private MADGRPCMethodInvokeArgs ToArgsMajor0(MADGRPCRequest request)
        {
            // The signed content is extracted first and stored with the signature for the
            // signature check during authorization.
            var signedContent = request.GetSignedContent();

            // A version such as "1.0" becomes a Version, but an unparseable one becomes null,
            // which then differs from the version cached at handshake and fails authorization. An
            // empty Culture becomes null, while a nonempty unknown name throws from the
            // CultureInfo constructor.
            return new MADGRPCMethodInvokeArgs()
            {
                AppId = request.App,
                AppKey = request.Key,
                ApiVersion = Version.TryParse(request.Version, out var version) ? version : null,
                Title = request.Title,
                Culture = string.IsNullOrEmpty(request.Culture) ? null : new CultureInfo(request.Culture),

                Method = request.Method,
                JSON = GetPayloadJSON(request.Json),
                Timestamp = DateTime.Parse(request.Timestamp),
                Nonce = request.Nonce,
                SignedContent = signedContent,
                Signature = request.Signature,

                Token = request.Token
            };
        }
    }
}
