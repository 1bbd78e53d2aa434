using System.Security.Cryptography;

namespace Zalleren.Net2.Utils
{
    public static class ImageFunctions
    {
        /// <summary>
        /// The MD5 of the file's bytes as 32 hex digits (the width of the database's hash columns).
        /// </summary>
        public static string GetFileHash(byte[] fileData)
        {
            using (MD5 md5 = MD5.Create())
            {
                return HexFunctions.ByteArrayToHexEncStr(md5.ComputeHash(fileData));
            }
        }
    }
}
