/*
 * Produces HMAC-SHA256 signatures through the injected hash service, taking the secret as Base64
 * text.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using System;

namespace BelviLix.AutoDesign.Common.Services.Auth
{
    internal class SigningService : ISigningService
    {
        public SigningService(IHashCalculationService hashProvider)
        {
            HashProvider = hashProvider;
        }

        private IHashCalculationService HashProvider { get; }

        public string Sign(string content, string secret)
        {
            if (string.IsNullOrWhiteSpace(secret))
                throw new ArgumentNullException(nameof(secret));

            // Non-Base64 secret text makes Convert.FromBase64String throw FormatException.
            var byteSecret = Convert.FromBase64String(secret);

            return HashProvider.CalculateHMACSHA256Hash(content, byteSecret);
        }

        public static byte[] CreateKey()
        {
            // Returns 32 random bytes (256 bits); Sign expects the key as Base64 text, so it must
            // be encoded before use.
            return SymmetricCryptographyService.GetRandomBytes(32);
        }
    }
}
