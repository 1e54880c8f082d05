/*
 * Converts an incoming handshake request into handshake arguments for the client's major version.
 * It parses the version, culture and timestamp strings and turns the request's Json field into a
 * typed payload. The signed content is taken from the request and carried with the signature so
 * that authentication can verify them later.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Utils;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.GRPC.Extensions;
using BelviLix.AutoDesign.GRPC.Models.Events;
using System;
using System.Globalization;

namespace BelviLix.AutoDesign.GRPC.Services.Adapters
{
    internal class HandshakeRequestAdapterService : RequestAdapterServiceBase
    {
        internal HandshakeRequestAdapterService(
            IAppServices services,
            Version madgrpcClientVersion,
            IAsymmetricCryptographyService crypter,
            ISecretService secrets) : base(services, madgrpcClientVersion, crypter, secrets)
        { }

        public MADGRPCHandshakeArgs ToArgs(MADGRPCHandshakeRequest request)
        {
            // Any major version other than 0 falls through to the exception.
            if (GRPCClientVersion.Major == 0)
                return ToArgsMajor0(request);

            throw new ArgumentOutOfRangeException("major", $"Not supported by this GRPC version.");
        }

        private MADGRPCHandshakeArgs ToArgsMajor0(MADGRPCHandshakeRequest request)
        {
            var signedContent = request.GetSignedContent();

            // These parses are strict: a null or malformed Version, an unknown culture name or an
            // unparseable Timestamp throws instead of leaving a default, and DateTime.Parse reads
            // the timestamp with the current culture. A null Title becomes a fixed placeholder,
            // which authentication later compares with the payload's title.
            return new MADGRPCHandshakeArgs()
            {
                App = request.App,
                Key = request.Key,
                Version = Version.Parse(request.Version),
                Culture = CultureInfo.GetCultureInfo(request.Culture),
                Title = request.Title ?? "Unknown Design Application",
                Payload = GetPayload(request.Json),
                Timestamp = DateTime.Parse(request.Timestamp),
                Nonce = request.Nonce,
                SignedContent = signedContent,
                Signature = request.Signature
            };
        }

        /// <summary>
        /// Gets the JSON text from the base class helper and deserializes it into the handshake
        /// payload with data-contract serialization.
        /// </summary>
        private HandshakeRequestPayload GetPayload(string encryptedPayload) => 
            SerializationUtils.DeserializeFromJSONUsingDataContracts<HandshakeRequestPayload>(GetPayloadJSON(encryptedPayload));
    }
}
