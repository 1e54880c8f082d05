/*
 * Public/private key encryption of strings and bytes. Initialize takes the keys, and the private
 * key is optional, defaulting to null.
 */
using System.Security.Cryptography;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography
{
    public interface IAsymmetricCryptographyService
    {
        void Initialize(string publicKey, string privateKey = null);
        string Encrypt(string str);
        byte[] Encrypt(byte[] bytes);
        string Decrypt(string str);
        byte[] Decrypt(byte[] bytes);
    }
}
