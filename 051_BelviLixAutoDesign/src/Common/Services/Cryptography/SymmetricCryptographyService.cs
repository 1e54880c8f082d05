/*
 * Encrypts and decrypts bytes or strings with AES in CBC mode, with the library's padding turned
 * off and its own framing used instead. Before encryption, the plaintext is zero-padded to a block
 * multiple plus one extra block. A stopper byte of 1 is written right after the data, and 16
 * random salt bytes are added at each end; trailing zero bytes of the ciphertext are then trimmed.
 * Decryption zero-pads the input to a block multiple, decrypts, drops both salt blocks and cuts at
 * the stopper. Initialize, or the key and IV constructor, must run first, because the transforms
 * come from the AES instance.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BelviLix.AutoDesign.Common.Services.Cryptography
{
    public class SymmetricCryptographyService : ISymmetricCryptographyService
    {
        #region --- Constants ---

        /// <summary>
        /// AES block length in bytes. Every buffer handed to the transforms is a multiple of it,
        /// and each salt is one block long.
        /// </summary>
        private const int BlockSize = 16;

        #endregion

        private static readonly byte EmptyByte = 0;
        /// <summary>
        /// EmptyByte is the zero filler. StopperByte marks where the plaintext ends, so data whose
        /// last bytes are zero survives the trimming after decryption.
        /// </summary>
        private static readonly byte StopperByte = 1;
        private enum TYPE { ENCRYPTION, DECRYPTION }

        #region --- Properties ---

        protected Aes AES { get; set; }
        /// <summary>
        /// Each access creates a new transform from the current key and IV, so every Transform call
        /// starts a fresh CBC chain.
        /// </summary>
        protected ICryptoTransform Encrypter { get { return AES.CreateEncryptor(); } }
        protected ICryptoTransform Decrypter { get { return AES.CreateDecryptor(); } }

        #endregion

        #region --- Fields ---

        private ICryptoTransform Encrypter_m;
        private ICryptoTransform Decrypter_m;

        #endregion

        #region --- Constructor ---

        public SymmetricCryptographyService() { }
        public SymmetricCryptographyService(byte[] iv, byte[] key)
        {
            Initialize(iv, key);
        }
        #endregion

        #region --- Methods ---

        #region --- Public ---

        /// <summary>
        /// Aes throws if the key is not 16, 24 or 32 bytes or the IV is not 16 bytes. Padding can
        /// be off because FixBefore already makes every input a block multiple.
        /// </summary>
        public void Initialize(byte[] iv, byte[] key)
        {
            AES = Aes.Create();
            AES.IV = iv;
            AES.Key = key;
            AES.Mode = CipherMode.CBC;
            // We do not want the transform to fix a multible of block size with PKCS7 padding.
            AES.Padding = PaddingMode.None;
        }

        /// <summary>
        /// Calculates IV and key by the properties of AES. Remember to initialize before and to use when encoding and decoding
        /// </summary>
        public void GenerateIVandKey()
        {
            // Replaces the IV and key set by Initialize with random ones; read them back through
            // AES to be able to decrypt later.
            AES.GenerateIV();
            AES.GenerateKey();
        }

        public string Encrypt(string str)
        {
            // Text is encrypted as UTF-16 little-endian bytes and returned as Base64;
            // Decrypt(string) expects exactly that format.
            byte[] bytes = Transform(Encrypter, Encoding.Unicode.GetBytes(str),
                TYPE.ENCRYPTION);
            return Convert.ToBase64String(bytes);
        }

        public byte[] Encrypt(byte[] bytes)
        {
            return Transform(Encrypter, bytes, TYPE.ENCRYPTION);
        }

        public string Decrypt(string str)
        {
            byte[] bytes = Transform(Decrypter, Convert.FromBase64String(str),
                TYPE.DECRYPTION);
            return Encoding.Unicode.GetString(bytes);
        }

        public byte[] Decrypt(byte[] bytes)
        {
            return Transform(Decrypter, bytes, TYPE.DECRYPTION);
        }
        #endregion

        #region --- Private & Protected ---
        #region --- Encryption Decryption ---
        /// <summary>
        /// If you had better ICryptoTransform than in AES, you can implement here
        /// </summary>
        /// <param name="transform">ICryptoTransform inherited instance</param>
        /// <param name="bytesIn">Input bytes</param>
        /// <param name="type">Just indicator</param>
        private static byte[] Transform(ICryptoTransform transform, byte[] bytesIn, TYPE type)
        {
            // Add rules before transforming
            bytesIn = FixBefore(bytesIn, type);
            BytesToCodeSnipetSring(bytesIn);

            int bytesLength = bytesIn.Length;
            // The input is always a block multiple here. With 10 plaintext bytes, encryption gets
            // 64: blocksMinus1 is 3, blocks 0 to 2 go through TransformBlock into the 48-byte
            // bytesOut, and block 3 goes through TransformFinalBlock.
            int blocksMinus1 = bytesLength / BlockSize - 1;

            byte[] bytesOut = new byte[bytesLength - BlockSize];

            for (int i = 0; i < blocksMinus1; i++)
            {
                int pos = i * BlockSize;
                transform.TransformBlock(bytesIn, pos, BlockSize, bytesOut, pos);
            }

            // Last block
            int lastStart = blocksMinus1 * BlockSize;
            byte[] lastBlockOut = transform.TransformFinalBlock(bytesIn,
                lastStart, BlockSize);

            // Combine bytes and add rules after transforming
            int bytesOutLength = bytesOut.Length;
            // Without padding, the final block comes back as 16 bytes, so totalOut has the input's
            // length.
            byte[] totalOut = new byte[bytesOutLength + lastBlockOut.Length];
            bytesOut.CopyTo(totalOut, 0);
            lastBlockOut.CopyTo(totalOut, bytesOutLength);
            BytesToCodeSnipetSring(totalOut);
            return FixAfter(totalOut, type);
        }

        #endregion

        #region --- String bytes conversion ---

        public static byte[] GetBytes(string str)
        {
            int length = str.Length;
            // Rounds the UTF-16 length up to a block multiple with zero filler: "abc" takes 6
            // bytes and gives a 16-byte array.
            byte[] bytes = new byte[((int)Math.Ceiling(length * 2.0 / BlockSize)) * BlockSize];
            Encoding.Unicode.GetBytes(str, 0, length, bytes, 0);
            return bytes;
        }

        public static string GetString(byte[] bytes)
        {
            int i = bytes.Length - 1;
            // Walks back over whole zero UTF-16 code units. For "abc" in 16 bytes it stops at
            // index 5, beside the non-zero 'c' byte at 4, and keeps 6 bytes; all-zero or empty
            // input gives an empty string.
            for (; i > 0 && (bytes[i] == 0 && bytes[i - 1] == 0); i -= 2) ;
            i++;
            return i == 0 ? string.Empty :
                Encoding.Unicode.GetString(bytes.Take(i).ToArray());
        }
        #endregion

        #region --- Salting and bock fixing ---

        private static byte[] FixBefore(byte[] bytes, TYPE type)
        {
            switch (type)
            {
                case (TYPE.ENCRYPTION):
                    // The stopper goes at the old length, which is always inside the buffer
                    // because FixSizeBefore adds a whole block. With 10 bytes, the buffer is
                    // padded to 32, the stopper sits at index 10, and the salt makes it 64.
                    int stopperPos = bytes.Length;
                    bytes = FixSizeBefore(bytes, type);
                    bytes[stopperPos] = StopperByte;
                    bytes = AddSalt(bytes);
                    return bytes;

                case (TYPE.DECRYPTION):
                    return FixSizeBefore(bytes, type);
                default:
                    throw new NotImplementedException("Not implemented type (" + type + ".");
            }
        }

        private static byte[] FixSizeBefore(byte[] bytes, TYPE type)
        {
            // Rounds the length up to a block multiple with zero filler, e.g. 20 to 32 or 0 to 0;
            // for encryption one more block is added, so 20 becomes 48.
            int length = (int)Math.Ceiling(bytes.Length / (double)BlockSize) * BlockSize;
            if (type == TYPE.ENCRYPTION)
                // TransformBlock does not encrypt last block if PKCS7 padding is 
                // disabled -> ciphertext length would equals to the length of 
                // text (without salt). Let's add at least one block for 
                // the stopper indicator to form .SLS.STP and avoid the same wrong 
                // behaviour.
                length += BlockSize;

            byte[] output = new byte[length];
            bytes.CopyTo(output, 0);
            return output;
        }

        private static byte[] FixAfter(byte[] bytes, TYPE type)
        {
            switch (type)
            {
                case (TYPE.ENCRYPTION):
                    return FixSizeAfter(bytes, type);
                case (TYPE.DECRYPTION):
                    bytes = RemoveSalt(bytes);
                    // Cuts at the stopper: with data 0x41, 0x00 the stopper sits at index 2, so
                    // two bytes are kept, trailing zero included. If the last non-zero byte is not
                    // the stopper, everything up to and including it is kept, and all-zero input
                    // gives an empty array.
                    int lastIndex = LastIndexOfNotEmpty(bytes);
                    if (lastIndex < 0 || bytes[lastIndex] != StopperByte)
                        // Not a multible of blocks -> first byte is not empty anymore
                        lastIndex++;
                    return bytes.Take(lastIndex).ToArray();
                default:
                    throw new NotImplementedException("Not implemented type (" + type + ".");
            }
        }

        private static byte[] FixSizeAfter(byte[] bytes, TYPE type)
        {
            // Called for encryption, this trims trailing zero bytes from the ciphertext;
            // decryption's padding to a block multiple puts zeros back in their place.
            int totalBytes = bytes.Length;
            int lengthWithoutEmpty = totalBytes - 1;

            if (type == TYPE.DECRYPTION)
                //Remove similar salting stopper at the end: .SLS
                lengthWithoutEmpty -= BlockSize;

            while (lengthWithoutEmpty >= 0 && bytes[lengthWithoutEmpty] == EmptyByte)
                    lengthWithoutEmpty--;
            lengthWithoutEmpty++;
            if (lengthWithoutEmpty == totalBytes)
                return bytes;

            return bytes.Take(lengthWithoutEmpty).ToArray();
        }

        #endregion

        #region --- Salting ---

        private static byte[] AddSalt(byte[] bytes)
        {
            int length = bytes.Length;
            // Output is one random block, then the data, then another random block, so 32 bytes
            // become 64.
            byte[] salted = new byte[length + 2 * BlockSize];
            GetRandomBytes(BlockSize).CopyTo(salted, 0);
            bytes.CopyTo(salted, BlockSize);
            GetRandomBytes(BlockSize).CopyTo(salted, length + BlockSize);
            return salted;
        }

        private static byte[] RemoveSalt(byte[] bytes)
        {
            // Decrypted data shorter than the two salt blocks is rejected; otherwise the first and
            // last 16 bytes are dropped.
            if (bytes.Length < 2 * BlockSize)
                throw new ArgumentException("Given bytes don't contain salt");
            int bytesLength = bytes.Length - 2 * BlockSize;
            return bytes.Skip(BlockSize).Take(bytesLength).ToArray();
        }

        #endregion

        #region --- Empty ---

        private static int LastIndexOfNotEmpty(byte[] bytes)
        {
            return LastIndexOfNotEmpty(bytes, bytes.Length - 1);
        }

        private static int LastIndexOfNotEmpty(byte[] bytes, int index)
        {
            // Returns -1 when every byte is zero.
            for (; index >= 0 && bytes[index] == EmptyByte; index--) ;
            return index;
        }

        #endregion

        #region --- Random stuff ---

        private static RandomNumberGenerator RandomGenerator_m;
        /// <summary>
        /// Created on first use and then shared by all instances.
        /// </summary>
        private static RandomNumberGenerator RandomGenerator
        {
            get
            {
                if (RandomGenerator_m == null)
                    RandomGenerator_m = RandomNumberGenerator.Create();
                return RandomGenerator_m;
            }
        }

        public static byte[] GetRandomBytes(int length)
        {
            byte[] bytes = new byte[length];
            RandomGenerator.GetBytes(bytes);
            return bytes;
        }

        public static byte[] GetRandomBytesWithoutControlBytes(int length)
        {
            byte[] bytes = new byte[length];
            // The whole array is redrawn until no UTF-16 code unit is a control character, so
            // longer arrays tend to need more draws.
            do
                RandomGenerator.GetBytes(bytes);
            while (ContainsControlBytes(bytes));
            return bytes;
        }

        public static bool ContainsControlBytes(byte[] bytes)
        {
            int length = bytes.Length;
            int twoByteChars = (length / 2) * 2;
            // Odd lengths are refused because the bytes are read as whole UTF-16 code units.
            if (length != twoByteChars)
                throw new Exception("Is not Unicode!");
            for (int i = 0; i < twoByteChars; i += 2)
            {
                if (IsUnicodeControlByte(bytes[i], bytes[i + 1]))
                    return true;
            }
            return false;
        }

        public static bool IsUnicodeControlByte(byte b1, byte b2)
        {
            // Reads the pair little-endian with b1 as the low byte: 0x85, 0x00 gives 133, which
            // lies in the 127 to 159 range.
            int b = b1 + b2 * 256;
            if (b <= 31)
                return true; // First control block
            if (b >= 127 && b <= 159)
                return true; // Second control block
            return false;
        }

        public static string BytesToCodeSnipetSring(byte[] bytes)
        {
            // Formats the bytes as an array literal, padding each value and its comma to five
            // characters: 5, 200 gives "{ 5,   200 }".
            string codeSnipetStr = "{ ";
            for (int i = 0; i < bytes.Length - 1; i++)
            {
                string byteString = bytes[i] + ", ";
                while (byteString.Length < 5)
                    byteString += " "; // Fill for fewer used characters
                codeSnipetStr += byteString;
            }
            codeSnipetStr += bytes[bytes.Length - 1] + " }";
            return codeSnipetStr;
        }
        #endregion // Random stuff

        #endregion // Private & Protected
        #endregion // Methods
    }
}
