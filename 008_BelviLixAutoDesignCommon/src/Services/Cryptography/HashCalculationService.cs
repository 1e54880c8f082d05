/*
 * Computes SHA-256 and HMAC-SHA256 over byte arrays. The string overloads hash the UTF-8 bytes of
 * the input and return the digest as lowercase hex text.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BelviLix.AutoDesign.Common.Services.Cryptography
{
    public class HashCalculationService : IHashCalculationService
    {
        public string CalculateHMACSHA256Hash(string str, byte[] key)
        {
            var bytes = Encoding.UTF8.GetBytes(str);
            var hash = CalculateHMACSHA256Hash(bytes, key);
            return HashToString(hash);
        }

        public byte[] CalculateHMACSHA256Hash(byte[] bytes, byte[] key)
        {
            // The key is taken as given; HMAC accepts keys of any length.
            var hmac = new HMACSHA256(key);
            return hmac.ComputeHash(bytes, 0, bytes.Length);
        }

        public string CalculateSHA256Hash(string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);
            var hash = CalculateSHA256Hash(bytes);
            return HashToString(hash);
        }

        public byte[] CalculateSHA256Hash(byte[] bytes)
        {
            SHA256 hasher = SHA256.Create();
            return hasher.ComputeHash(bytes);
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte, so a 32-byte SHA-256 digest becomes a
        /// 64-character string.
        /// </summary>
        private string HashToString(byte[] hash)
        {
            var result = new StringBuilder();
            foreach (var byt in hash)
            {
                result.Append(byt.ToString("x2"));
            }

            return result.ToString();
        }
    }
}
