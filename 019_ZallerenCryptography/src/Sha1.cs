/*
 * Computes SHA-1 hashes of strings or byte arrays, returned either as raw bytes or as lowercase
 * hex.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Zalleren.Cryptography
{
	public static class Sha1
	{
		public static byte[] GetHash(string str)
		{
			// ASCII encoding turns any non-ASCII character into '?', so such strings hash the same
			// as their '?' forms.
			return GetHash(Encoding.ASCII.GetBytes(str));
		}

		public static byte[] GetHash(byte[] bytes)
		{
			SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
			return sha1.ComputeHash(bytes);
		}

		public static string GetHashString(string str)
		{
			return GetHashString(Encoding.ASCII.GetBytes(str));
		}

		public static string GetHashString(byte[] bytes)
		{
			byte[] dataHash = GetHash(bytes);
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < dataHash.Length; i++)
			{
				byte b = dataHash[i];

				// Each byte becomes two hex digits, so 10 gives "0a" and the 20 hash bytes make 40
				// characters.
				sb.Append(b.ToString("x02", CultureInfo.InvariantCulture));
			}

			return sb.ToString();
		}
	}
}
