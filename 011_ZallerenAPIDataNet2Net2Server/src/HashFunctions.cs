/*
 * Hashing helpers that hex-encode a SHA-1 digest of base64 data, build salted and unsalted hashes
 * through Net2Encryption, check a salted hash, and derive a short numeric ID from the tail of a
 * SHA-1 digest. ToHashWithSalt and VerifyHashedValueWithSalt share one stored layout: the salt,
 * then the hash. DeriveHashId uses UpdateHash to read digest bytes as hex digits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server
{
    public static class HashFunctions
    {
        public static string GetHashFromBase64String(string input)
        {
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            // BitConverter.ToString gives uppercase hex pairs joined by hyphens, such as "0A-1B".
            return BitConverter.ToString(sha1.ComputeHash(Convert.FromBase64String(input)));
        }

        public static string ToHashWithSalt(this string value)
        {
            // Stored as the salt followed by the hash, the form VerifyHashedValueWithSalt reads.
            var salt = Net2Encryption.SHA256CreateSalt();
            return salt + Net2Encryption.SHA256CreatePasswordHash(salt, value);
        }

        public static string ToHash(this string value)
        {
            return Net2Encryption.SHA256CreatePasswordHash(string.Empty, value);
        }

        public static bool VerifyHashedValueWithSalt(string hashedValue, string clearValue)
        {
            var salt = Net2Encryption.SHA256ExtractSalt(hashedValue);
            var hashedClear = Net2Encryption.SHA256CreatePasswordHash(salt,clearValue);

            // The salt is recomputed into the same salt-plus-hash string, so the whole stored
            // value is compared.
            return hashedValue.Equals(salt+hashedClear);
        }

        public static int DeriveHashId(string sourceValue, int digitCount, int truncPoint)
        {
            byte[] bytes;
            var sha1 = new SHA1CryptoServiceProvider();
            bytes = sha1.ComputeHash(Encoding.ASCII.GetBytes(sourceValue));
            sha1.Clear();

            // truncPoint counts hex digits from the end of the 20-byte digest; truncPoint 5 gives
            // 20 - 2 = 18, then 17 because it is odd.
            int startIdx = bytes.Length - (truncPoint / 2);

            bool evens = (truncPoint % 2) == 0;
            if (!evens) --startIdx;

            long hash = 0;
            for (int i = startIdx; i < bytes.Length; ++i)
            {
                // With an odd truncPoint, only the first byte's low nibble is used, so exactly
                // truncPoint digits are read.
                hash = UpdateHash(hash, bytes[i], evens || i > startIdx);
            }

            string hashDigits = hash.ToString();
            // Keeps only the last digitCount decimal digits. For example, hash = 43981 with
            // digitCount 3 gives 981.
            if (hashDigits.Length > digitCount) hashDigits = hashDigits.Remove(0, hashDigits.Length - (digitCount));
            return int.Parse(hashDigits);
        }

        /// <summary>
        /// Appends the byte as two hex digits, or only the low one when evens is false; byte 0xAB
        /// appended to 0 gives 171.
        /// </summary>
        private static long UpdateHash(long oldValue, byte nextHash, bool evens)
        {
            long hash = oldValue;

            int remainder;
            int quotient = Math.DivRem(nextHash, 16, out remainder);

            if (evens)
            {
                hash *= 16;
                hash += quotient;
            }
            hash *= 16;
            hash += remainder;

            return hash;
       }


        public static byte[] HexStringToByteArray(String hex)
        {
            byte[] bytes;
            int numberChars = hex.Length;

            bytes = new byte[numberChars / 2];

            // An odd-length string makes the last two-character Substring throw.
            for (int i = 0; i < numberChars; i += 2)

                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);

            return bytes;
        }
    }
}
