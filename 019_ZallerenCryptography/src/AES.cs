/*
 * Encrypts and decrypts byte arrays and files with Rijndael, using one key and IV held per
 * instance. Data encrypted by one instance decrypts only with the same Key, IV, KeySize,
 * CipherMode and PaddingMode. The constructor generates a random 128-bit key and an IV once, and
 * every call then builds a fresh Rijndael object from these fields. The byte-array methods collect
 * the whole result in memory, while the file methods stream through a 1024-byte buffer.
 */
using System.Security.Cryptography;
using System.IO;

namespace Zalleren.Cryptography
{
	public class AES
	{
		#region Private Class Members

		/// <summary>
		/// Defaults applied by the constructor. CBC uses the IV, and ISO10126 fills the last block
		/// with random bytes, so 20 bytes of input encrypt to 32 bytes.
		/// </summary>
		private const CipherMode DEFAULT_CIPHER_MODE = CipherMode.CBC;
		private const PaddingMode DEFAULT_PADDING_MODE = PaddingMode.ISO10126;
		/// <summary>
		/// The KeySize setter only stores the value and does not regenerate _key, so a Key of
		/// matching length has to be assigned along with it.
		/// </summary>
		private int _keySize;
		private byte[] _key;
		private byte[] _iv;
		private CipherMode _cipherMode;
		private PaddingMode _paddingMode;

		#endregion

		#region Constructors

		public AES()
		{
			// The size must be set before GenerateKeys, which reads it.
			_keySize = 128;
			GenerateKeys();
			_cipherMode = DEFAULT_CIPHER_MODE;
			_paddingMode = DEFAULT_PADDING_MODE;
		}

		#endregion

		#region Public Methods

		public byte[] Encrypt(byte[] clearData)
		{
			MemoryStream ms = new MemoryStream();

			Rijndael rijndael = Rijndael.Create();
			rijndael.Mode = _cipherMode;
			rijndael.Padding = _paddingMode;
			rijndael.KeySize = _keySize;
			rijndael.Key = _key;
			rijndael.IV = _iv;

			using (CryptoStream cs = new CryptoStream(ms, rijndael.CreateEncryptor(), CryptoStreamMode.Write))
			{
				cs.Write(clearData, 0, clearData.Length);
				// Closing the CryptoStream writes the final padded block, so ms is complete only
				// after this; MemoryStream.ToArray still works on a closed stream.
				cs.Close();

				return ms.ToArray();
			}
		}

		public byte[] Decrypt(byte[] cipherData)
		{
			MemoryStream ms = new MemoryStream();

			Rijndael rijndael = Rijndael.Create();
			rijndael.Mode = _cipherMode;
			rijndael.Padding = _paddingMode;
			rijndael.KeySize = _keySize;
			rijndael.Key = _key;
			rijndael.IV = _iv;

			using (CryptoStream cs = new CryptoStream(ms, rijndael.CreateDecryptor(), CryptoStreamMode.Write))
			{
				cs.Write(cipherData, 0, cipherData.Length);
				// Padding is checked and stripped when the stream is closed, so a wrong key or IV
				// usually surfaces here as a CryptographicException.
				cs.Close();

				return ms.ToArray();
			}
		}

		public void EncryptFile(string clearFilePath, string secretFilePath)
		{
			FileStream clearFile = null, secretFile = null;
			CryptoStream cs = null;
			byte[] buffer;

			Rijndael rijndael = Rijndael.Create();

			clearFile = new FileStream(clearFilePath, FileMode.Open, FileAccess.Read);
			secretFile = new FileStream(secretFilePath, FileMode.Create, FileAccess.Write);

			try
			{
				rijndael.Mode = _cipherMode;
				rijndael.KeySize = _keySize;
				rijndael.Key = _key;
				rijndael.IV = _iv;
				rijndael.Padding = _paddingMode;
				// Plaintext is pushed through a write-mode CryptoStream straight into the output
				// file.
				cs = new CryptoStream(secretFile, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
				buffer = new byte[1024];

				int read;
				while ((read = clearFile.Read(buffer, 0, buffer.Length)) > 0)
				{
					cs.Write(buffer, 0, read);
				}
			}
			finally
			{
				// cs is closed before secretFile so that its final padded block reaches the file;
				// Clear releases the key material held by rijndael.
				if (cs != null) cs.Close();
				clearFile.Close();
				secretFile.Close();
				rijndael.Clear();
			}
		}

		public void DecryptFile(string secretFilePath, string clearFilePath)
		{
			FileStream secretFile = null, clearFile = null;
			CryptoStream cs = null;
			byte[] buffer;

			Rijndael rijndael = Rijndael.Create();

			secretFile = new FileStream(secretFilePath, FileMode.Open, FileAccess.Read);
			clearFile = new FileStream(clearFilePath, FileMode.Create, FileAccess.Write);

			try
			{
				rijndael.Mode = _cipherMode;
				rijndael.KeySize = _keySize;
				rijndael.Key = _key;
				rijndael.IV = _iv;
				rijndael.Padding = _paddingMode;
				// The CryptoStream here reads and decrypts from the input file, the reverse
				// direction from EncryptFile.
				cs = new CryptoStream(secretFile, rijndael.CreateDecryptor(), CryptoStreamMode.Read);
				buffer = new byte[1024];

				int read;
				while ((read = cs.Read(buffer, 0, buffer.Length)) > 0)
				{
					clearFile.Write(buffer, 0, read);
				}
			}
			finally
			{
				if (cs != null) cs.Close();
				secretFile.Close();
				clearFile.Close();
				rijndael.Clear();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A temporary Rijndael is used only to produce a random key of _keySize bits and an IV;
		/// the IV length follows the block size, not the key size.
		/// </summary>
		private void GenerateKeys()
		{
			Rijndael rijndael = Rijndael.Create();
			rijndael.KeySize = _keySize;
			rijndael.GenerateKey();
			_key = rijndael.Key;
			rijndael.GenerateIV();
			_iv = rijndael.IV;
		}

		#endregion

		#region Properties

		public int KeySize
		{
			get { return _keySize; }
			set { _keySize = value; }
		}

		public byte[] Key
		{
			get { return _key; }
			set { _key = value; }
		}

		public byte[] IV
		{
			get { return _iv; }
			set { _iv = value; }
		}

		public CipherMode CipherMode
		{
			get { return _cipherMode; }
			set { _cipherMode = value; }
		}

		public PaddingMode PaddingMode
		{
			get { return _paddingMode; }
			set { _paddingMode = value; }
		}

		#endregion
	}
}
