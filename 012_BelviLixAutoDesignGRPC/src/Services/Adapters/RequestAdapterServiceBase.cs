/*
 * Decrypts encrypted request payloads for derived adapters with a private key taken from the
 * secret service. GetPayloadJSON gets the key from GetPrivateKeyXML, which Base64-decodes the
 * secret returned by GetPrivateKeyBase64. That secret's module and key depend on the client's
 * major version, and the crypter is initialized again before each decryption.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using System;
using System.Text;

namespace BelviLix.AutoDesign.GRPC.Services.Adapters
{
    internal abstract class RequestAdapterServiceBase : AdapterServiceBase
    {
        internal RequestAdapterServiceBase(
            IAppServices services,
            Version madgrpcClientVersion, 
            IAsymmetricCryptographyService crypter,
            ISecretService secrets
            ) : base(services, madgrpcClientVersion)
        {
            Crypter         = crypter;
            SecretService   = secrets;
        }

        protected IAsymmetricCryptographyService Crypter { get; }
        protected ISecretService SecretService { get; }

        protected string GetPayloadJSON(string encryptedPayload)
        {
            Crypter.Initialize(null, GetPrivateKeyXML());
            return Crypter.Decrypt(encryptedPayload);
        }

        protected string GetPrivateKeyXML()
        {
            var keyBase64 = GetPrivateKeyBase64();

            // A missing secret or an empty Base64 value gives null rather than an exception;
            // otherwise the bytes are read as UTF-8 text.
            return string.IsNullOrEmpty(keyBase64) ? 
                null : 
                Encoding.UTF8.GetString(Convert.FromBase64String(keyBase64));
        }

        protected string GetPrivateKeyBase64()
        {
            // Get Secrets from secret service.
            var module = $"GRPCPAYLOADV{GRPCClientVersion.Major}";
            // Throws for any major version other than 0, so unsupported clients fail before the
            // secret service is queried.
            var key = GetKeyForSecret();
            // Returns null when the service returns no secret entry.
            return SecretService.GetSecret(module, key)?.Secret;
        }

        private string GetKeyForSecret()
        {
            if (GRPCClientVersion.Major == 0)
                return "B9A42E75-5132-4C78-9FB3-A5F0AB5A7716";

            throw new ArgumentOutOfRangeException($"Not supported client version {GRPCClientVersion}");
        }
    }
}
