/*
 * Encrypts and decrypts UTF-8 strings with AES in CBC mode with PKCS7 padding, through a
 * COM-visible class. InitialiseAes must run first, because Encrypt and Decrypt both use the single
 * _aes instance it creates. Encrypt puts the IV in front of the ciphertext before Base64 encoding,
 * and Decrypt reads it back from there. Each call overwrites the shared instance's IV.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.Comms.Encryption
{
    [ComVisible(true)]
    [GuidAttribute("911874D3-D826-417D-BCA2-9E19866509EF")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Aes : IAes
    {
        private System.Security.Cryptography.Aes _aes;

        public void InitialiseAes(string key_b64)
        {
            var key = Convert.FromBase64String(key_b64);
            _aes = new AesCryptoServiceProvider();
            _aes.Mode = CipherMode.CBC;
            _aes.Padding = PaddingMode.PKCS7;
            _aes.BlockSize = 128;
            // A 32-byte key gives 256 bits, and AES accepts only 16, 24 or 32 bytes.
            _aes.KeySize = key.Length * 8; //Size in bits is Length * 8
            _aes.Key = key;
        }

        public string Encrypt(string data)
        {
            byte[] encryptedBytes;

            // A fresh IV on each call means equal plaintexts give different outputs.
            _aes.GenerateIV();

            var plainBytes = Encoding.UTF8.GetBytes(data);

            using (var cryptoTransform = _aes.CreateEncryptor(_aes.Key, _aes.IV))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                        // Closing flushes the final padded block into the memory stream, so it
                        // must happen before ToArray.
                        cryptoStream.Close();

                        encryptedBytes = memoryStream.ToArray();
                    }
                }
            }

            // Combining IV and Encrypted Text
            var combinedIvCt = _aes.IV.Concat(encryptedBytes).ToArray();

            // A 5-byte plaintext pads to 16 bytes, so the 16-byte IV plus ciphertext makes 32
            // bytes, or 44 Base64 characters.
            return Convert.ToBase64String(combinedIvCt);
        }

        public string Decrypt(string data)
        {
            string plainText;

            var decoded = Convert.FromBase64String(data);
            // 128 / 8 gives the first 16 bytes.
            _aes.IV = decoded.Take(_aes.BlockSize / 8).ToArray();

            using (var cryptoTransform = _aes.CreateDecryptor(_aes.Key, _aes.IV))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                    {
                        // IV is first block of cipher text so skip that
                        cryptoStream.Write(decoded, _aes.BlockSize / 8, decoded.Length - (_aes.BlockSize / 8));
                        // Closing finishes the final block and removes its padding, so a wrong key
                        // or altered data can throw here.
                        cryptoStream.Close();

                        plainText = Encoding.UTF8.GetString(memoryStream.ToArray());
                    }
                }
            }

            return plainText;
        }
    }
}
