/*
 * Builds identifiers from fresh GUIDs and SHA-256 digests for COM callers; calls share no state.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.Comms.Encryption
{
    [ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("70C8B042-C8E3-4160-A43A-20B60DBF9704")]
    public class Utils : IUtils
    {
        public string GenerateGuid()
        {
            return String.Format(EmbeddedResources.LookupString(24469), Guid.NewGuid());
        }

        public string GenerateKey(string salt, string enc_str)
        {
            using (var hash = SHA256.Create())
            {
                var saltedText = salt + enc_str;
                // Base64 of the first 16 digest bytes is always 24 characters.
                return Convert.ToBase64String(
                hash.ComputeHash(Encoding.UTF8.GetBytes(saltedText)).Take(16).ToArray());
            }
        }

        public string GetFileName(string seed)
        {
			byte[] bytes = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(seed + Environment.UserName));
			// XORs digest byte i with byte i+16, folding 32 bytes into the 16 a Guid needs;
			// appending the user name makes names differ per account.
			for (int i = 0; i < 16; i++)
				bytes[i] = (byte)(bytes[i] ^ bytes[i + 16]);

			var reqFileGuid = new Guid(bytes.Take(16).ToArray());
            return reqFileGuid.ToString();
        }
    }
}
