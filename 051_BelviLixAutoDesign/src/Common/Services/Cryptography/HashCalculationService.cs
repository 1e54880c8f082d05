using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using System.Security.Cryptography;
using System.Text;

namespace BelviLix.AutoDesign.Common.Services.Cryptography
{
    /// <summary>
    /// Stateless: each call creates its own hash object, so one instance can serve callers on
    /// several threads.
    /// </summary>
    internal class HashCalculationService : IHashCalculationService
    {
        #region --- Methods ---

        #region --- Public ---

        /// <summary>
        /// Calculates HMAC-SHA256 hash from input string
        /// </summary>
        /// <param name="str">Input string</param>
        /// <param name="key">A secret key</param>
        /// <returns>Hash as hex string</returns>
        public string CalculateHMACSHA256Hash(string str, byte[] key)
        {
            // UTF-8 is fixed here, so the same text always hashes to the same value whatever the
            // platform's default encoding is.
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            byte[] hash = CalculateHMACSHA256Hash(bytes, key);

            return HashToString(hash);
        }

        /// <summary>
        /// Calculates HMAC-SHA256 hash from input bytes
        /// </summary>
        /// <param name="bytes">Input bytes</param>
        /// <param name="key">A secret key</param>
        /// <returns>Hash bytes</returns>
        public byte[] CalculateHMACSHA256Hash(byte[] bytes, byte[] key)
        {
            // HMAC accepts a key of any length; keys longer than the SHA-256 block are hashed down
            // first by the algorithm itself.
            HMACSHA256 hmac = new HMACSHA256(key);
            return hmac.ComputeHash(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Calculates SHA256 hash from input string
        /// </summary>
        /// <param name="str">Input string</param>
        /// <returns>Hashed string</returns>
        public string CalculateSHA256Hash(string str)
        {
            byte[] hashInBytes = Encoding.UTF8.GetBytes(str);
            byte[] hash = CalculateSHA256Hash(hashInBytes);

            return HashToString(hash);
        }

        /// <summary>
        /// Calculates SHA256 hash from input bytes
        /// </summary>
        /// <param name="bytes">Input bytes</param>
        /// <returns>Hashed bytes</returns>
        public byte[] CalculateSHA256Hash(byte[] bytes)
        {
            // A new SHA256 instance is made per call rather than shared, because one instance is
            // not meant for concurrent ComputeHash calls.
            SHA256 sha = SHA256.Create();

            byte[] hash = sha.ComputeHash(bytes);

            return hash;
        }

        #endregion

        #region --- Private ---

        /// <summary>
        /// Lowercase hex, two characters per byte, so a 32-byte SHA-256 result gives a 64-character
        /// string.
        /// </summary>
        private string HashToString(byte[] hash)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                stringBuilder.Append(hash[i].ToString("x2"));
            }
            return stringBuilder.ToString();
        }

        #endregion

        #endregion
    }
}
