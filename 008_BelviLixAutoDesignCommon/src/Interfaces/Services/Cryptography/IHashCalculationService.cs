/*
 * Computes SHA-256 and HMAC-SHA256 hashes, for either a string or bytes. The string forms return
 * strings.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography
{
    public interface IHashCalculationService
    {
        string CalculateHMACSHA256Hash(string str, byte[] key);
        byte[] CalculateHMACSHA256Hash(byte[] bytes, byte[] key);
        string CalculateSHA256Hash(string str);
        byte[] CalculateSHA256Hash(byte[] bytes);
    }
}
