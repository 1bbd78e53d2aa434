using System;
using System.Security.Cryptography;

namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// AES engine of the IO board TCP messages: Cipher encrypts a whole message body and InvCipher
    /// decrypts one (CBC, PKCS7 padding) with the session key and IV agreed with the board.
    /// </summary>
    public class Aes
    {
        public enum KeySize
        {
            AES128Size = 16,
            AES192Size = 24,
            AES256Size = 32
        }

        private readonly byte[] _key;
        private readonly byte[] _iv = new byte[16];

        /// <summary>
        /// The first keyMaterialLength bytes of key (at most the key size) form the key, zero-padded
        /// to the key size; the IV is the first 16 bytes of iv.
        /// </summary>
        public Aes(KeySize keySize, byte[] key, byte[] iv, int keyMaterialLength)
        {
            _key = new byte[(int)keySize];
            Array.Copy(key, _key, Math.Min(Math.Min(keyMaterialLength, key.Length), _key.Length));
            Array.Copy(iv, _iv, Math.Min(iv.Length, _iv.Length));
        }

        public byte[] Cipher(byte[] input)
        {
            using (var aes = Create())
            using (var transform = aes.CreateEncryptor())
                return transform.TransformFinalBlock(input, 0, input.Length);
        }

        public byte[] InvCipher(byte[] input)
        {
            using (var aes = Create())
            using (var transform = aes.CreateDecryptor())
                return transform.TransformFinalBlock(input, 0, input.Length);
        }

        private System.Security.Cryptography.Aes Create()
        {
            var aes = System.Security.Cryptography.Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = _key;
            aes.IV = _iv;
            return aes;
        }
    }
}
