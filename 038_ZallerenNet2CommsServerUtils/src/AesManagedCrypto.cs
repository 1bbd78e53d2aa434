/*
 * Provides a symmetric algorithm that is its own encryptor and decryptor: each output byte is the
 * input byte XORed with a key byte chosen by the IV byte at the same position. Because XOR undoes
 * itself, running the transform twice restores the input, so encryption and decryption share one
 * code path. Key and block sizes are fixed at 128 bits. TransformFinalBlock delegates to
 * TransformBlock with a fresh output buffer.
 */
using System;
using System.Security.Cryptography;

namespace Zalleren.Net2.CommsServerUtils
{
	internal sealed class AesManagedCrypto : SymmetricAlgorithm, ICryptoTransform
	{
		/// <summary>
		/// Source of the random bytes for GenerateKey and GenerateIV; created once in the
		/// constructor.
		/// </summary>
		private readonly RandomNumberGenerator random = null;

		public AesManagedCrypto() : base()
		{
			// Only 128 bits is legal for keys and blocks, so the base Key and IV setters accept
			// only 16-byte arrays.
			LegalKeySizesValue = new KeySizes[] {new KeySizes(128, 128, 0)};
			this.KeySize = 128;
			
			LegalBlockSizesValue = new KeySizes[] {new KeySizes(128, 128, 0)};
			this.BlockSize = 128;

			this.random = RandomNumberGenerator.Create();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="key"></param>
		/// <param name="iv"></param>
		/// <returns></returns>
		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			// Returns this same instance rather than a new transform, so the most recently set Key
			// and IV apply to every transform taken from it.
			this.Key = key;
			this.IV = iv;
			return this;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="key"></param>
		/// <param name="iv"></param>
		/// <returns></returns>
		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			this.Key = key;
			this.IV = iv;
			return this;
		}

		public override void GenerateIV()
		{
			byte[] array = new byte[16];
			this.random.GetBytes(array);
			this.IV = array;
		}

		public override void GenerateKey()
		{
			byte[] array = new byte[16];
			this.random.GetBytes(array);
			this.Key = array;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="inputBuffer"></param>
		/// <param name="inputOffset"></param>
		/// <param name="inputCount"></param>
		/// <param name="outputBuffer"></param>
		/// <param name="outputOffset"></param>
		/// <returns></returns>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int num = base.Key.Length;
			int num2 = base.IV.Length;
			for (int i = 0; i < inputCount; i++)
			{
				// Example: with a 16-byte key, if IV[i % 16] is 200 then the key byte used is
				// Key[200 % 16], which is Key[8].
				byte b = base.IV[i % num2];
				outputBuffer[i + outputOffset] = (byte)((int)inputBuffer[i + inputOffset] ^ (int)base.Key[b % num]);
			}
			return inputCount;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="inputBuffer"></param>
		/// <param name="inputOffset"></param>
		/// <param name="inputCount"></param>
		/// <returns></returns>
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			// The output has exactly inputCount bytes with no padding; zero input gives an empty
			// array.
			byte[] array = new byte[inputCount];
			this.TransformBlock(inputBuffer, inputOffset, inputCount, array, 0);
			return array;
		}

		public bool CanReuseTransform
		{
			get
			{
				return true;
			}
		}

		public bool CanTransformMultipleBlocks
		{
			get
			{
				return true;
			}
		}

		public int InputBlockSize
		{
			get
			{
				return 16;
			}
		}

		public int OutputBlockSize
		{
			get
			{
				return 16;
			}
		}
	}
}
