/*
 * Gives handshake and ordinary gRPC requests their encrypted payload and their signature.
 * CryptPayload replaces a request's Json with text encrypted under a payload key from the secret
 * service, chosen by the request's version. SignRequest sets Signature from the request's signed
 * content and the secret stored for its App and Key. Both fail with an exception when the secret
 * they need is missing.
 */
using System;
using System.Text;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.GRPC;
using BelviLix.AutoDesign.GRPC.Extensions;
using BelviLix.AutoDesign.GRPC.Interfaces;

namespace BelviLix.AutoDesign.API.Internal.Services.RPC
{
    /// <summary>
    /// Encrypts a request's JSON with the service's public payload key and signs the request with
    /// the app's secret, both read from the secret service, as the service checks them.
    /// </summary>
    internal class RPCAuthService : IAuthService
    {
        private ISigningService Signing { get; }
        private ISecretService Secrets { get; }
        private IAsymmetricCryptographyService Crypter { get; }

        public RPCAuthService(ISigningService signing, ISecretService secrets, IAsymmetricCryptographyService crypter)
        {
            Signing = signing;
            Secrets = secrets;
            Crypter = crypter;
        }

        public void CryptPayload(MADGRPCHandshakeRequest request) => request.Json = Crypt(request.Json, request.Version);

        public void CryptPayload(MADGRPCRequest request) => request.Json = Crypt(request.Json, request.Version);

        public void SignRequest(MADGRPCHandshakeRequest request) => request.Signature = Signing.Sign(request.GetSignedContent(), GetAppSecret(request.App, request.Key));

        public void SignRequest(MADGRPCRequest request) => request.Signature = Signing.Sign(request.GetSignedContent(), GetAppSecret(request.App, request.Key));

        /// <summary>
        /// Only major version 0 passes: "0.3" has major 0 and goes on, "1.0" throws. The secret
        /// name is built from that major. Its Base64 text is decoded and read as UTF-8, and the
        /// crypter is initialized with it before each encryption. A null json is encrypted as an
        /// empty string.
        /// </summary>
        private string Crypt(string json, string version)
        {
            var major = Version.Parse(version).Major;
            if (major != 0)
                throw new ArgumentOutOfRangeException(nameof(version), $"Not supported client version {version}");

            var keyBase64 = Secrets.GetSecret($"GRPCPAYLOADV{major}", "B9A42E75-5132-4C78-9FB3-A5F0AB5A7716")?.Secret
                ?? throw new InvalidOperationException("The service's payload key is missing.");
            Crypter.Initialize(Encoding.UTF8.GetString(Convert.FromBase64String(keyBase64)));
            return Crypter.Encrypt(json ?? string.Empty);
        }

        /// <summary>
        /// An app with no stored secret makes signing throw, so the Signature is not replaced.
        /// </summary>
        private string GetAppSecret(string appId, string appKey) =>
            Secrets.GetSecret(appId, appKey)?.Secret ?? throw new InvalidOperationException($"No secret for app '{appId}'.");
    }
}
