/*
 * Converts strings to hex-encoded ciphertext and back using the Xceed encryption COM library. Each
 * call creates new COM objects from class IDs and sets up a Rijndael method with chained blocks,
 * FIPS 81 padding, a SHA hash of size 384 and a 256-bit key from a pass phrase, and then encrypts
 * or decrypts. The hex helpers convert between the library's byte arrays and text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using XceedEncryptionLib;

namespace Zalleren.Net2.Net2SvrComms
{
    internal static class Encryption
    {
        private const string ENCRYPTION_KEY = "<encryption-key>";

        /// <summary>
        /// Builds the string by appending two uppercase hex digits per byte, so {0x0A, 0xFF} gives
        /// "0AFF" and an empty array gives an empty string.
        /// </summary>
        static string BinaryToHex(byte[] bytes)
        {
            string hex = string.Empty;
            for (int index = 0; index < bytes.Length; ++index)
            {
                byte currentByte = bytes[index];
                hex += string.Format("{0:X2}", currentByte);
            }
            return hex;
        }

        static byte[] HexToBinary(string text)
        {
            List<byte> byteList = new List<byte>();
            // Takes two characters per pass while at least two remain, so "0AF" yields {0x0A} and
            // the odd last digit is dropped. A pair that is not hex makes byte.Parse throw.
            for (; text.Length > 1; text = text.Substring(2))
                byteList.Add(byte.Parse(text.Substring(0, 2), System.Globalization.NumberStyles.HexNumber));
            return byteList.ToArray();
        }


        internal static string DecryptFromText2(string text)
        {           
            XceedEncryption xceedEncryption = (XceedEncryption)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new System.Guid("6B7F67CB-E584-40BE-9159-EC11E09F1A17")));
            xceedEncryption.License("<xceed-license-key>");
            XceedRijndaelEncryptionMethod encryptionMethod = (XceedRijndaelEncryptionMethod)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new System.Guid("9D5999FF-9817-4441-9ADA-5D5AD7202F91")));
            encryptionMethod.HashingMethod = (XceedSHAHashingMethod)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new System.Guid("33F4F1F8-E6D8-4D31-A8F7-F2A9A3006F9D")));
            // The hash size, mode, padding, pass phrase and key length must match those in
            // EncryptToText2, or text produced there will not decrypt here.
            encryptionMethod.HashingMethod.HashSize = 384;
            encryptionMethod.EncryptionMode = EXEEncryptionMode.emoChainedBlocks;
            encryptionMethod.PaddingMethod = EXEPaddingMethod.epmFIPS81;
            encryptionMethod.SetSecretKeyFromPassPhrase("<encryption-passphrase>", 256);
            encryptionMethod.SetRandomInitVector();
            xceedEncryption.EncryptionMethod = encryptionMethod;
            object encryptedData = HexToBinary(text);
            dynamic decryptedData = xceedEncryption.Decrypt(ref encryptedData, true);
            // The decrypted bytes are read as UTF-16 little-endian text.
            return Encoding.Unicode.GetString(decryptedData);
        }

        internal static string EncryptToText2(string text)
        {
            XceedEncryption xceedEncryption = (XceedEncryption)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6B7F67CB-E584-40BE-9159-EC11E09F1A17")));
            xceedEncryption.License("<xceed-license-key>");
            XceedRijndaelEncryptionMethod encryptionMethod = (XceedRijndaelEncryptionMethod)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("9D5999FF-9817-4441-9ADA-5D5AD7202F91")));
            encryptionMethod.HashingMethod = (XceedSHAHashingMethod)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("33F4F1F8-E6D8-4D31-A8F7-F2A9A3006F9D")));
            encryptionMethod.HashingMethod.HashSize = 384;
            encryptionMethod.EncryptionMode = EXEEncryptionMode.emoChainedBlocks;
            encryptionMethod.PaddingMethod = EXEPaddingMethod.epmFIPS81;
            encryptionMethod.SetSecretKeyFromPassPhrase("<encryption-passphrase>", 256);
            encryptionMethod.SetRandomInitVector();
            xceedEncryption.EncryptionMethod = encryptionMethod;
            object plainData = text;
            // Hex-encoding the ciphertext lets it travel as plain text, and DecryptFromText2
            // reverses this with HexToBinary.
            dynamic hexText = BinaryToHex(xceedEncryption.Encrypt(ref plainData, true));
            return hexText;
        }
    }
}
