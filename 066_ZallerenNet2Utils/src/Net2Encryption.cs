using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Encryption of stored settings and hashing of passwords.
    /// Rijndael text is the hex of a 16-byte IV followed by the 256-bit CBC (ISO10126 padded)
    /// cipher of the UTF-16 text, the scheme Net2ServerApiAuthorizationService (part 011) reads.
    /// A salted hash is stored as the salt followed by SHA256CreatePasswordHash(salt, password).
    /// </summary>
    public static class Net2Encryption
    {
        /// <summary>
        /// The product's own Rijndael key is not in the source. This build derives its key from
        /// this label, so values encrypted by another installation cannot be read by it.
        /// </summary>
        private const string KeyLabel = "Zalleren.Net2.Utils.Net2Encryption";

        /// <summary>
        /// Characters of salt at the front of a salted hash: as many as the hash itself (the Base64
        /// of a SHA-256 is 44), since the password lookups split a stored value at its midpoint.
        /// </summary>
        private const int SaltLength = 44;

        private static byte[] Key
        {
            get
            {
                using (SHA256 sha = SHA256.Create())
                {
                    return sha.ComputeHash(Encoding.UTF8.GetBytes(KeyLabel));
                }
            }
        }

        public static string RijndaelEncrypt(string plainText)
        {
            using (RijndaelManaged rijndael = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.ISO10126, KeySize = 256 })
            {
                rijndael.GenerateIV();
                using (ICryptoTransform encryptor = rijndael.CreateEncryptor(Key, rijndael.IV))
                {
                    byte[] plain = Encoding.Unicode.GetBytes(plainText);
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] combined = new byte[rijndael.IV.Length + cipher.Length];
                    rijndael.IV.CopyTo(combined, 0);
                    cipher.CopyTo(combined, rijndael.IV.Length);
                    return HexFunctions.ByteArrayToHexEncStr(combined);
                }
            }
        }

        public static string RijndaelDecrypt(string encryptedText)
        {
            byte[] combined = HexFunctions.HexEncStrToByteArray(encryptedText);
            byte[] iv = new byte[16];
            Array.Copy(combined, iv, iv.Length);
            using (RijndaelManaged rijndael = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.ISO10126, KeySize = 256 })
            using (ICryptoTransform decryptor = rijndael.CreateDecryptor(Key, iv))
            {
                byte[] plain = decryptor.TransformFinalBlock(combined, iv.Length, combined.Length - iv.Length);
                return Encoding.Unicode.GetString(plain);
            }
        }

        /// <summary>
        /// A new random salt of SaltLength characters.
        /// </summary>
        public static string SHA256CreateSalt()
        {
            byte[] salt = new byte[SaltLength * 3 / 4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            return Convert.ToBase64String(salt);
        }

        /// <summary>
        /// Base64 of the SHA-256 of salt followed by password (UTF-8).
        /// </summary>
        public static string SHA256CreatePasswordHash(string salt, string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)));
            }
        }

        /// <summary>
        /// The salt at the front of a salted hash; a shorter value is returned whole.
        /// </summary>
        public static string SHA256ExtractSalt(string saltedHash)
        {
            return saltedHash.Length <= SaltLength ? saltedHash : saltedHash.Substring(0, SaltLength);
        }

        /// <summary>
        /// Undoes the old masking of stored passwords (hex text), the same scheme as the operator
        /// rights decrypt of part 011.
        /// </summary>
        public static string LegacyDecryptPassword(string encryptedPassword)
        {
            byte[] numberList = HexFunctions.HexEncStrToByteArray(encryptedPassword);
            int counter = (numberList.Length * numberList.Length) % 13;
            byte[] mask = new byte[numberList.Length];
            for (int i = 0; i < numberList.Length; i++)
            {
                byte value = (byte)(numberList[i] ^ counter);
                if (i != numberList.Length - 1)
                {
                    value ^= numberList[i + 1];
                    value ^= (byte)i;
                }
                value ^= (byte)numberList.Length;
                mask[i] = value;
            }
            byte[] decrypted = new byte[mask.Length];
            for (int i = mask.Length - 1; i >= 0; i--)
            {
                byte value = mask[i];
                if (i == 0)
                {
                    value ^= (byte)counter;
                }
                else
                {
                    value ^= mask[i - 1];
                    value ^= (byte)i;
                }
                value ^= (byte)mask.Length;
                decrypted[i] = value;
            }
            return Encoding.ASCII.GetString(decrypted).Trim();
        }
    }
}
