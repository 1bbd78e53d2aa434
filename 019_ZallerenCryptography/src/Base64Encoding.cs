/*
 * Converts between raw bytes and base64 text by streaming through ToBase64Transform and
 * FromBase64Transform. Both methods rewind the source stream and use a 1024-byte buffer when
 * bufferSize is zero or negative. They close both streams when done.
 */
using System.IO;
using System.Security.Cryptography;

namespace Zalleren.Cryptography
{
	public static class Base64Encoding
	{
		public static void EncodeStream(Stream clearData, Stream base64Data, int bufferSize)
		{
			CryptoStream cs = new CryptoStream(base64Data, new ToBase64Transform(), CryptoStreamMode.Write);
			byte[] buffer = new byte[bufferSize <= 0 ? 1024 : bufferSize];
			clearData.Position = 0;

			int read;
			while ((read = clearData.Read(buffer, 0, buffer.Length)) > 0)
			{
				cs.Write(buffer, 0, read);
			}

			// Closing writes the final group with '=' padding and also closes base64Data.
			cs.Close();
			clearData.Close();
		}

		public static void DecodeStream(Stream base64Data, Stream clearData, int bufferSize)
		{
			CryptoStream cs = new CryptoStream(base64Data, new FromBase64Transform(), CryptoStreamMode.Read);
			byte[] buffer = new byte[bufferSize <= 0 ? 1024 : bufferSize];
			base64Data.Position = 0;

			int read;
			while ((read = cs.Read(buffer, 0, buffer.Length)) > 0)
			{
				clearData.Write(buffer, 0, read);
			}

			clearData.Close();
			cs.Close();
		}
	}
}
