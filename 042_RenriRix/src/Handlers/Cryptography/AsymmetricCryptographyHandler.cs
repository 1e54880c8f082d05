/*
 * Encrypts text with an RSA public key and decrypts it with the matching private key, both given
 * as RSA XML key strings. Encrypt cuts the UTF-8 bytes into 100-byte blocks and encrypts each with
 * PKCS#1 v1.5 padding. It base64-encodes every block, joins them with ':' and base64-encodes that
 * whole string again. Decrypt undoes these layers in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RenriRix.Handlers.Cryptography
{
    // Partisn tarvitaan saman avainparin sek kryptaamiseen ett dekryptaamiseen,
    // Mutta kyttmme vain jompaa kumpaa riippuen mill puolella ty teet
    internal class AsymmetricCryptographyHandler
    {
        private string PrivateKey { get; set; }
        private string PublicKey { get; set; }

        public AsymmetricCryptographyHandler(string publicKey, string privateKey = null)
        {
            PrivateKey = privateKey;
            // An XML private key also carries the public parameters, so an instance built only
            // from a private key can encrypt as well as decrypt.
            PublicKey = publicKey ?? privateKey;
        }

        public string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(PublicKey))
            {
                throw new NullReferenceException($"Cannot encrypt 'text', because PublicKey is missing.");
            }

            var textAsBytes = Encoding.UTF8.GetBytes(text);
            List<byte[]> encryptedBlocks;

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(PublicKey);    // Encrypt with the public key

                encryptedBlocks = new List<byte[]>();

                int bytesLeft = textAsBytes.Length;
                int blockSize = 100;
                int index = 0;
                // One more pass than there are full blocks: 250 bytes gives three passes of 100,
                // 100 and 50 bytes. For an exact multiple such as 200, the third pass gets a block
                // of length 0.
                int loops = (textAsBytes.Length + blockSize) / blockSize;
                for (int i = 0; i < loops; i++)
                {
                    // bytesLeft holds the total length and never shrinks, so this compares the end
                    // of the next block with the end of the text and trims only the last block.
                    if (bytesLeft < index + blockSize)
                    {
                        blockSize = bytesLeft - index;
                    }

                    var bytes = textAsBytes.Skip(index).Take(blockSize).ToArray();
                    var encryptedBytes = rsa.Encrypt(bytes, false);

                    encryptedBlocks.Add(encryptedBytes);

                    index += blockSize;
                }

                // ':' is not a base64 character, so it separates the blocks without ambiguity for
                // Decrypt's Split.
                var encryptedBlocksAsBytes = Encoding.UTF8.GetBytes(string.Join(":", encryptedBlocks.ConvertAll(block => Convert.ToBase64String(block))));

                return Convert.ToBase64String(encryptedBlocksAsBytes);
            }
        }

        public string Decrypt(string base64str)
        {
            if (string.IsNullOrEmpty(PrivateKey))
            {
                throw new NullReferenceException($"Cannot decrypt 'base64str', because PrivateKey is missing.");
            }

            var encryptedBlocks = Encoding.UTF8.GetString(Convert.FromBase64String(base64str))
                .Split(':')
                .ToList()
                .ConvertAll(base64Block => Convert.FromBase64String(base64Block))
                .ToList();

            List<byte[]> decryptedBlocks;

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(PrivateKey);    // Decrypt with the private key

                decryptedBlocks = encryptedBlocks.ConvertAll(encryptedBlock => rsa.Decrypt(encryptedBlock, false));

                int totalLength = 0;
                foreach (var block in decryptedBlocks)
                {
                    totalLength += block.Length;
                }

                int index = 0;
                byte[] buffer = new byte[totalLength];

                // Bytes are joined before UTF-8 decoding because Encrypt split on byte boundaries,
                // which can cut a multi-byte character across two blocks.
                foreach (var block in decryptedBlocks)
                {
                    var length = block.Length;
                    Buffer.BlockCopy(block, 0, buffer, index, length);
                    index += length;
                }

                return Encoding.UTF8.GetString(buffer);
            }
        }
    }
}
