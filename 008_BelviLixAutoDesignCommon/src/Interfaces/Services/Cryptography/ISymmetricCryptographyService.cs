/*
 * Encrypts and decrypts strings or bytes; no key setup is exposed here.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography
{
    public interface ISymmetricCryptographyService
    {
        string Encrypt(string str);
        byte[] Encrypt(byte[] bytes);
        string Decrypt(string str);
        byte[] Decrypt(byte[] bytes);
    }
}
