using System.Security.Cryptography;
using System.Text;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// SHA-1 hashing of a text (as Zalleren.APIData.Net2.Net2Server.HashFunctions.DeriveHashId: the
    /// ASCII bytes of the text), and the hash as lower-case hex.
    /// </summary>
    internal static class HashFunctions
    {
        public static byte[] GetHashBytes(string value)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(Encoding.ASCII.GetBytes(value));
            }
        }

        public static string HashToHex(byte[] hash)
        {
            StringBuilder hex = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                hex.Append(b.ToString("x2"));
            }

            return hex.ToString();
        }
    }
}
