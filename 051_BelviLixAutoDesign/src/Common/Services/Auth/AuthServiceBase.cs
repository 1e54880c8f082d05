/*
 * Shared base for the auth services. It holds the injected secret, signing, nonce, brute-force and
 * asymmetric crypto services, and offers signing, signature checking, encryption and decryption
 * keyed by secrets that each subclass supplies. Each crypto call locks the service instance it
 * uses, so callers sharing that instance run one at a time.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Utils;
using System;
using System.Security.Cryptography;

namespace BelviLix.AutoDesign.Common.Services.Auth
{
    internal abstract class AuthServiceBase
    {
        /// <summary>
        /// Token lifetime; AuthorizationService adds it to the issue time to set Expires.
        /// </summary>
        protected readonly TimeSpan expiration = TimeSpan.FromDays(30);

        protected IAppServices Services { get; }
        protected ISecretService Secrets { get; }
        protected ISigningService Signing { get; }
        protected INonceService Nonces { get; }
        protected IBruteForceProtectionService Brutes { get; }
        protected IAsymmetricCryptographyService Asymmetric { get; }

        /// <summary>
        /// Read on every Sign or Encrypt call, so a secret registered later is picked up without
        /// rebuilding the service.
        /// </summary>
        protected abstract string SigningSecret { get; }
        protected abstract string CrypterSecret { get; }

        internal AuthServiceBase(IAppServices services, ISecretService secrets, ISigningService signing, INonceService nonces, IBruteForceProtectionService brutes, IAsymmetricCryptographyService asymmetric)
        {
            Services = services;
            Secrets = secrets;
            Signing = signing;
            Nonces = nonces;
            Brutes = brutes;
            Asymmetric = asymmetric;
        }

        protected string Sign(string content)
        {
            lock (Signing)
               return Signing.Sign(content, SigningSecret);
        }

        protected bool IsSignatureValid(string content, string signature)
        {
            lock (Signing)
            {
                string generated = Signing.Sign(content, SigningSecret);
                // Recomputes the signature over the same content and compares the text exactly, so
                // any change to the content or the signature gives false.
                return signature == generated;
            }
        }

        protected string Encrypt(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            // Strings are encrypted as they are and other objects as their JSON, so "abc" is
            // encrypted as abc rather than as a quoted JSON string.
            var content = obj.GetType() == typeof(string) ? (string)obj : SerializationUtils.SerializeToJSON(obj);
            return Encrypt(content);
        }

        protected string Encrypt(string str)
        {
            lock (Asymmetric)
            {
                // Initialize and Encrypt share one lock, so another caller cannot re-initialize
                // the service with a different secret between the two steps.
                Asymmetric.Initialize(null, CrypterSecret);
                return Asymmetric.Encrypt(str);
            }
        }

        protected T Decrypt<T>(string str)
            where T : class
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str));

            return SerializationUtils.DeserializeFromJSON<T>(Decrypt(str));
        }

        protected string Decrypt(string str)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str));

            lock (Asymmetric)
            {
                Asymmetric.Initialize(null, CrypterSecret);
                return Asymmetric.Decrypt(str);
            }
        }
    }
}
