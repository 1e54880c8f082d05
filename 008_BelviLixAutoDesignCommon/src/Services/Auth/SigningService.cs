/*
 * Produces HMAC-SHA256 signatures by decoding a Base64 secret into key bytes and handing the
 * content and key to the hash service. CreateKey returns 32 random bytes for a new key.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Auth;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Services.Cryptography;
using System;
using System.Security.Cryptography;

namespace BelviLix.AutoDesign.Common.Services.Auth
{
    public class SigningService : ISigningService
    {
        public SigningService(IHashCalculationService hashProvider)
        {
            HashProvider = hashProvider;
        }

        private IHashCalculationService HashProvider { get; }

        public string Sign(string content, string secret)
        {
            if (string.IsNullOrWhiteSpace(secret)) throw new ArgumentNullException(nameof(secret));

                // Convert.FromBase64String throws FormatException for text that is not valid
                // Base64.
                var keyBytes = Convert.FromBase64String(secret); 
                return HashProvider.CalculateHMACSHA256Hash(content, keyBytes);
        }

        public static byte[] CreateKey()
        {
            return SymmetricCryptographyService.GetRandomBytes(32);
        }
    }
}
