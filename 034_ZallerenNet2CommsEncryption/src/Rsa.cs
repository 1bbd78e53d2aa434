/*
 * Makes a 2048-bit RSA key pair and keeps both halves in memory as XML strings. CreateKeys returns
 * the public half to the caller. Decrypt uses the private half and returns null until CreateKeys
 * has run on this instance. Encrypt takes any XML public key from the caller. Both directions use
 * PKCS#1 v1.5 padding and Base64 ciphertext.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalleren.Net2.Comms.Encryption
{
    [ComVisible(true)]
    [GuidAttribute("A5F43EFF-F98E-4648-9CBE-14EFE2A15FDC")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Rsa: IRsa
    {
        private string _publicKey;
        private string _privateKey;
        
        public string CreateKeys()
        {
            using (var rsa = System.Security.Cryptography.RSA.Create())
            {
                rsa.KeySize = 2048;
                // Passing false exports only the modulus and exponent. Passing true also includes
                // the private parameters.
                _publicKey = rsa.ToXmlString(false);
                _privateKey = rsa.ToXmlString(true);
            }

            return _publicKey;
        }


        public string Decrypt(string data)
        {
            string decrypted = null;

            if (_privateKey == null)
            {
                return null;
            }

            var toDecryptBytes = Convert.FromBase64String(data);

            using (var rsa = System.Security.Cryptography.RSA.Create())
            {
                rsa.KeySize = 2048;
                rsa.FromXmlString(_privateKey);
                decrypted = Encoding.UTF8.GetString(rsa.Decrypt(toDecryptBytes, RSAEncryptionPadding.Pkcs1));  /* Customer Specific = PKCS#1 Encoding */
                
            }

            return decrypted;
        }

        public string Encrypt(string data, string publicKey)
        {
            string encrypted = null;

            var toEncryptBytes = Encoding.UTF8.GetBytes(data);
            using (var rsa = System.Security.Cryptography.RSA.Create())
            {
                rsa.KeySize = 2048;
                rsa.FromXmlString(publicKey);
                // With PKCS#1 v1.5 and a 2048-bit key, plaintext is limited to 256 - 11 = 245
                // bytes. Longer UTF-8 input makes the call throw.
                encrypted = Convert.ToBase64String(rsa.Encrypt(toEncryptBytes, RSAEncryptionPadding.Pkcs1)); /* Customer Specified = PKCS#1 Encoding */
            }

            return encrypted;
        }
 
    }
}
