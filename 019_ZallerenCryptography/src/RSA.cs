/*
 * Wraps an RSACryptoServiceProvider, 2048-bit by default, and moves its public key in and out as
 * ASCII bytes of a small XML document holding the base64 modulus and exponent. Encrypt and Decrypt
 * pass false, which selects PKCS#1 v1.5 padding rather than OAEP.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Zalleren.Cryptography
{
	public class RSA
	{
		#region Private Class Members

		private RSACryptoServiceProvider _rsa;

		#endregion

		#region Constructors

		public RSA()
			: this(2048)
		{
		}

		public RSA(int keySize)
		{
			// A size of 0 asks for the default key, as .NET Framework reads it; Mono refuses 0 itself.
			_rsa = keySize == 0 ? new RSACryptoServiceProvider() : new RSACryptoServiceProvider(keySize);
		}

		#endregion

		#region Properties

		public byte[] PublicKey
		{
			get
			{
				XmlDocument pk = new XmlDocument();
				pk.LoadXml("<RSAPublicKey><Modulus></Modulus><Exponent></Exponent></RSAPublicKey>");
				// false exports only the public parts, so no private key leaves the provider.
				RSAParameters parameters = _rsa.ExportParameters(false);
				XmlFunctions.SetValue(pk, "RSAPublicKey/Modulus", Convert.ToBase64String(parameters.Modulus));
				XmlFunctions.SetValue(pk, "RSAPublicKey/Exponent", Convert.ToBase64String(parameters.Exponent));
				return Encoding.ASCII.GetBytes(pk.OuterXml);
			}
			set
			{
				RSAParameters parameters = new RSAParameters();
				XmlDocument pk = new XmlDocument();
				pk.LoadXml(Encoding.ASCII.GetString(value));
				parameters.Modulus = Convert.FromBase64String(XmlFunctions.GetValue(pk, "RSAPublicKey/Modulus"));
				parameters.Exponent = Convert.FromBase64String(XmlFunctions.GetValue(pk, "RSAPublicKey/Exponent"));
				// Only Modulus and Exponent are imported, so afterwards the instance can encrypt
				// for that key's holder but cannot Decrypt.
				_rsa.ImportParameters(parameters);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Input length is bounded by the key: a 2048-bit modulus is 256 bytes, and 11 bytes of
		/// padding leave at most 245.
		/// </summary>
		public byte[] Encrypt(byte[] data)
		{
			return _rsa.Encrypt(data, false);
		}

		public byte[] Decrypt(byte[] data)
		{
			return _rsa.Decrypt(data, false);
		}

		#endregion
	}
}
