using System.Security.Cryptography;
using System.Text;

namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Image helpers for the images stored in the database.
    /// </summary>
    public static class ImageFunctions
    {
        /// <summary>
        /// The MD5 of the data as 32 hex digits, the key an image is stored under (ImageHash,
        /// NVarChar 32).
        /// </summary>
        public static string GetFileHash(byte[] fileData)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder hash = new StringBuilder(32);
                foreach (byte b in md5.ComputeHash(fileData))
                {
                    hash.Append(b.ToString("x2"));
                }
                return hash.ToString();
            }
        }
    }
}
