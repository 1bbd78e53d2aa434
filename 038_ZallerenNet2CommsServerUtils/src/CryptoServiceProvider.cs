/*
 * Reads a framed payload from a stream and returns its plain contents as a MemoryStream rewound to
 * zero. The frame starts with a length-prefixed header XORed with a mask; the unmasked header
 * gives flags, an algorithm code and key bytes, which are either inline or taken from the
 * executing assembly's public key. GetProvider maps the code to a SymmetricAlgorithm, the mask
 * becomes the IV, flag bit 2 selects decryption and bit 1 selects deflate decompression. Copy
 * moves bytes between streams in 4 KB chunks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Zalleren.Net2.CommsServerUtils
{
	internal class CryptoServiceProvider
	{
		/// <summary>
		/// Static constructor.
		/// </summary>
		static CryptoServiceProvider()
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public static Stream DecryptAndDecompressFromStream(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			// The header length is unsigned 16-bit, up to 65535 bytes; the mask length is a single
			// byte, up to 255.
			int headerLength = reader.ReadUInt16();
			byte[] header = new byte[headerLength];
			reader.Read(header, 0, headerLength);
			int maskLength = reader.ReadByte();
			byte[] mask = new byte[maskLength];
			reader.Read(mask, 0, mask.Length);
			// Unmask the header cyclically: with a 4-byte mask, header byte 5 uses mask[1]. If the
			// mask is empty and the header is not, the modulo throws DivideByZeroException.
			for (int i = 0; i < headerLength; i++)
			{
				header[i] = (byte)(header[i] ^ mask[i % maskLength]);
			}

			byte num = 0;
			SymmetricAlgorithm symmetricAlgorithm = null;
			BinaryReader binaryReader = new BinaryReader(new MemoryStream(header, false));
			try
			{
				// The leading string is read only to move past it.
				binaryReader.ReadString();
				num = binaryReader.ReadByte();
				byte type = binaryReader.ReadByte();
				byte key = binaryReader.ReadByte();
				int keyLen = binaryReader.ReadByte();
				byte[] array3 = new byte[keyLen];
				// Key codes below 64 mean the key bytes follow inline; otherwise keyLen bytes are
				// copied from the public key at offset key + 12, so code 64 starts at byte 76.
				if (key < 64)
				{
					binaryReader.Read(array3, 0, keyLen);
				}
				else
				{
					byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
					if (publicKey == null)
					{
						throw new InvalidOperationException();
					}
					Buffer.BlockCopy(publicKey, key + 12, array3, 0, keyLen);
				}

				// Code values outside 1 to 6 give null, so the IV assignment below throws. The
				// mask doubles as the IV, so its length must match the chosen algorithm's block
				// size.
				symmetricAlgorithm = CryptoServiceProvider.GetProvider(type);
				symmetricAlgorithm.IV = mask;
				symmetricAlgorithm.Key = array3;
			}
			finally
			{
				if (binaryReader != null)
				{
					((IDisposable)binaryReader).Dispose();
				}
			}

			MemoryStream tempStream = new MemoryStream();
			// With bit 2 set, the rest of the stream is decrypted, then inflated if bit 1 is also
			// set.
			if ((num & 2) != 0)
			{
				CryptoStream cryptoStream = new CryptoStream(reader.BaseStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Read);
				try
				{
					CryptoServiceProvider.Copy(cryptoStream, tempStream);
				}
				finally
				{
					if (cryptoStream != null)
					{
						((IDisposable)cryptoStream).Dispose();
					}
				}
				if ((num & 1) != 0)
				{
					// Rewind the decrypted buffer before inflating, since copying left it at the
					// end.
					tempStream.Position = 0L;
					MemoryStream destination = new MemoryStream();
					StreamCompressDeCompress.DeFlateXMLFromN2Stream(tempStream, destination);
					tempStream = destination;
				}
			}
			else
			{
				// Without bit 2, only the exact value 1 inflates; flags 5 have bit 1 set yet are
				// copied raw.
				if (num == 1)
				{
					StreamCompressDeCompress.DeFlateXMLFromN2Stream(reader.BaseStream, tempStream);
				}
				else
				{
					CryptoServiceProvider.Copy(reader.BaseStream, tempStream);
				}
			}
			// Rewind so callers start reading at the first plain byte.
			tempStream.Position = 0L;
			return tempStream;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="typeCode"></param>
		/// <returns></returns>
		public static SymmetricAlgorithm GetProvider(byte typeCode)
		{
			return CryptoServiceProvider.GetType(typeCode);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="typeCode"></param>
		/// <returns></returns>
		private static SymmetricAlgorithm GetType(byte typeCode)
		{
			SymmetricAlgorithm result;
			switch (typeCode)
			{
				case 1:
					result = DES.Create();
					break;
				case 2:
					result = Aes.Create();
					break;
				case 3:
					result = TripleDES.Create();
					break;
				case 4:
					result = Rijndael.Create();
					break;
				case 5:
					result = RC2.Create();
					break;
				case 6:
					// Code 6 is the XOR transform, which accepts only 16-byte keys and IVs.
					result = new AesManagedCrypto();
					break;
				default:
					result = null;
					break;
			}
			return result;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="source"></param>
		/// <param name="dest"></param>
		public static void Copy(Stream source, Stream dest)
		{
			byte[] buffer = new byte[4096];
			while (true)
			{
				int num = source.Read(buffer, 0, buffer.Length);
				// A zero-byte read marks the end of the source; dest is neither flushed nor
				// rewound here.
				if (num <= 0)
				{
					return;
				}
				dest.Write(buffer, 0, num);
			}
		}
	}
}
