/*
 * Encrypts and decrypts strings and byte arrays with RSA. The data is split into blocks of up to
 * 100 bytes, and each block is encrypted on its own. Each encrypted block is Base64-encoded, the
 * blocks are joined with ':', and the text is returned as UTF-8 bytes. Decryption splits on ':',
 * decodes and decrypts each block with the private key, and concatenates the results in order.
 * Keys are RSA XML strings set through a constructor or Initialize, and must be set before Encrypt
 * or Decrypt is called. CreateKeys hands them out Base64-encoded, and Initialize() decodes them
 * back before storing.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace BelviLix.AutoDesign.Common.Services.Cryptography
{
    public class AsymmetricCryptographyService : IAsymmetricCryptographyService
    {
        private string PrivateKey { get; set; }
        private string PublicKey { get; set; }

        /// <summary>
        /// Block size for plaintext chunks. With PKCS#1 v1.5 padding, a 1024-bit key allows at most
        /// 117 bytes per block, so 100 stays under that limit.
        /// </summary>
        private readonly int defaultBlockLength = 100;

        public AsymmetricCryptographyService() { }

        public AsymmetricCryptographyService(string publicKey, string privateKey = null)
        {
            Initialize(publicKey, privateKey);
        }

        public void Initialize(string publicKey, string privateKey = null)
        {
            PrivateKey = privateKey;
            // Falling back to the private key works for encryption, because private-key XML also
            // carries the public modulus and exponent.
            PublicKey = publicKey ?? privateKey;
        }


        public (string, string) Initialize()
        {
            var keys = CreateKeys();
            // CreateKeys returns Base64 of the XML, but FromXmlString needs the raw XML, so both
            // keys are decoded before they are stored. The caller still receives the encoded pair.
            Initialize(Encoding.UTF8.GetString(Convert.FromBase64String(keys.Item1)), Encoding.UTF8.GetString(Convert.FromBase64String(keys.Item2)));
            return keys;
        }

        public string Encrypt(string str)
        {
            if(string.IsNullOrEmpty(PublicKey))
            {
                throw new NullReferenceException("Cannot encrypt 'str', because PublicKey is missing.");
            }

            byte[] bytes = Encoding.UTF8.GetBytes(str);
            // The outer Base64 turns the UTF-8 block list into the text that Decrypt(string)
            // expects.
            return Convert.ToBase64String(Encrypt(bytes));
        }

        public byte[] Encrypt(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new NullReferenceException("Cannot encrypt 'bytes', because PublicKey is missing.");
            }

            var encoded = default(byte[]);
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(PublicKey);

                var encryptedBlocks = new List<byte[]>();

                var length = bytes.Length;
                int blockLength = defaultBlockLength;

                int offset = 0;
                // The loop count is length/100 rounded down, plus one. For 250 bytes this gives 3
                // passes with blocks of 100, 100 and 50. For 200 bytes it also gives 3 passes, and
                // the last block is shortened to 0 bytes. Empty input gets a single empty block.
                var maxIterator = (bytes.Length + blockLength) / blockLength;
                for (var i = 0; i < maxIterator; i++)
                {
                    if (length < offset + blockLength)
                    {
                        blockLength = length - offset;
                    }

                    var currentBlock = bytes.Skip(offset).Take(blockLength).ToArray();
                    // Passing false selects PKCS#1 v1.5 padding instead of OAEP. The private
                    // Decrypt must use the same setting.
                    var encryptedBlock = rsa.Encrypt(currentBlock, false);
                    encryptedBlocks.Add(encryptedBlock);

                    offset += blockLength;
                }

                // ':' is not in the Base64 alphabet, so it can separate blocks without ambiguity.
                encoded = Encoding.UTF8.GetBytes(string.Join(":", encryptedBlocks.ConvertAll(block => Convert.ToBase64String(block)).ToArray()));
            }

            return encoded;
        }

        public string Decrypt(string str)
        {
            if(string.IsNullOrEmpty(PrivateKey))
            {
                throw new NullReferenceException("Cannot decrypt 'str', because PrivateKey is missing.");
            }

            // This reverses Encrypt(string). First the outer Base64 is removed, then the text is
            // split into per-block Base64 strings.
            var joinedBlocks = Encoding.UTF8.GetString(Convert.FromBase64String(str)).Split(':').ToList();
            var localEncryptedBlocks = joinedBlocks.ConvertAll(base64Block => Convert.FromBase64String(base64Block)).ToList();
            var decryptedBytes = Decrypt(localEncryptedBlocks);
            return Encoding.UTF8.GetString(decryptedBytes);
        }

        public byte[] Decrypt(byte[] bytes)
        {
            if(bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes));
            }

            var byteCount = bytes.Length;

            // Input must hold at least one encoded block.
            if (byteCount == 0)
            {
                throw new ArgumentException("Length of the given 'bytes' doesn't match expected.", nameof(bytes));
            }

            if (string.IsNullOrEmpty(PrivateKey))
            {
                throw new NullReferenceException("Cannot decrypt 'bytes', because PrivateKey is missing.");
            }


            // Input is the UTF-8 text of ':'-joined Base64 blocks, as produced by Encrypt(byte[]).
            var encryptedBlocks = Encoding.UTF8.GetString(bytes).Split(':').ToList().ConvertAll(base64Block => Convert.FromBase64String(base64Block));

            return this.Decrypt(encryptedBlocks);
        }

        private byte[] Decrypt(List<byte[]> encryptedBlocks)
        {
            var decodedBytes = default(byte[]);
            // Each block is decrypted separately. The total size is summed first so that the
            // output array is allocated once, then the blocks are copied in their original order.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(PrivateKey);

                var decryptedBlocks = encryptedBlocks.ConvertAll(encryptedBlock => rsa.Decrypt(encryptedBlock, false));

                int size = 0;
                foreach (var block in decryptedBlocks)
                {
                    size += block.Length;
                }

                int offset = 0;
                decodedBytes = new byte[size];
                foreach (var block in decryptedBlocks)
                {
                    int blockSize = block.Length;
                    Buffer.BlockCopy(block, 0, decodedBytes, offset, blockSize);
                    offset += blockSize;
                }
            }

            return decodedBytes;
        }

        /// <summary>
        /// A new provider generates a fresh key pair. The public XML holds only modulus and
        /// exponent, while the private XML holds every RSA parameter.
        /// </summary>
        public static (string, string) CreateKeys()
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            string publicKey = rsa.ToXmlString(false);
            string privateKey = rsa.ToXmlString(true);

            var encodedPublic = Convert.ToBase64String(Encoding.UTF8.GetBytes(publicKey));
            var encodedPrivate = Convert.ToBase64String(Encoding.UTF8.GetBytes(privateKey));
            return (encodedPublic, encodedPrivate);
        }
    }
}
