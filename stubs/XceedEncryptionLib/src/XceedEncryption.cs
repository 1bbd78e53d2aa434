// Stands in for Xceed Encryption Library's COM types (XceedEncryptionLib): a small working
// replacement on System.Security.Cryptography with only the members part 055 calls. The chained
// (CBC) Rijndael output starts with the init vector, so Decrypt needs no vector of its own.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace XceedEncryptionLib
{
    public enum EXEEncryptionMode { emoFreeBlocks = 0, emoChainedBlocks = 1 }

    public enum EXEPaddingMethod { epmFIPS81 = 0, epmRandom = 1 }

    public interface XceedSHAHashingMethod
    {
        short HashSize { get; set; }
    }

    public interface XceedRijndaelEncryptionMethod
    {
        XceedSHAHashingMethod HashingMethod { get; set; }
        EXEEncryptionMode EncryptionMode { get; set; }
        EXEPaddingMethod PaddingMethod { get; set; }
        void SetSecretKeyFromPassPhrase(string passPhrase, short keySize);
        void SetRandomInitVector();
    }

    public interface XceedEncryption
    {
        XceedRijndaelEncryptionMethod EncryptionMethod { get; set; }
        void License(string licenseKey);
        dynamic Encrypt(ref object source, bool endOfData);
        dynamic Decrypt(ref object source, bool endOfData);
    }

    public class XceedSHAHashingMethodClass : XceedSHAHashingMethod
    {
        public short HashSize { get; set; } = 256;

        internal byte[] Hash(byte[] data)
        {
            using (HashAlgorithm sha = HashSize == 512 ? SHA512.Create() : HashSize == 384 ? SHA384.Create() : HashSize == 160 ? (HashAlgorithm)SHA1.Create() : SHA256.Create())
            {
                return sha.ComputeHash(data);
            }
        }
    }

    public class XceedRijndaelEncryptionMethodClass : XceedRijndaelEncryptionMethod
    {
        internal byte[] Key;
        internal byte[] InitVector = new byte[16];

        public XceedSHAHashingMethod HashingMethod { get; set; } = new XceedSHAHashingMethodClass();
        public EXEEncryptionMode EncryptionMode { get; set; } = EXEEncryptionMode.emoChainedBlocks;
        public EXEPaddingMethod PaddingMethod { get; set; }

        public void SetSecretKeyFromPassPhrase(string passPhrase, short keySize)
        {
            byte[] hash = ((XceedSHAHashingMethodClass)HashingMethod).Hash(Encoding.Unicode.GetBytes(passPhrase));
            Key = new byte[keySize / 8];
            Array.Copy(hash, Key, Math.Min(hash.Length, Key.Length));
        }

        public void SetRandomInitVector()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(InitVector);
            }
        }

        internal SymmetricAlgorithm Create(byte[] initVector)
        {
            var rijndael = Rijndael.Create();
            rijndael.Mode = EncryptionMode == EXEEncryptionMode.emoChainedBlocks ? CipherMode.CBC : CipherMode.ECB;
            // Padding is always PKCS7, whatever PaddingMethod says, while the Xceed library pads
            // by the chosen method, so the bytes need not match the library's.
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.Key = Key;
            rijndael.IV = initVector;
            return rijndael;
        }
    }

    public class XceedEncryptionClass : XceedEncryption
    {
        public XceedRijndaelEncryptionMethod EncryptionMethod { get; set; }

        public void License(string licenseKey)
        {
        }

        /// <summary>
        /// endOfData is ignored: each call encrypts source as one whole message, whereas the Xceed
        /// library can take data in pieces and finish only when endOfData is true.
        /// </summary>
        public dynamic Encrypt(ref object source, bool endOfData)
        {
            var method = (XceedRijndaelEncryptionMethodClass)EncryptionMethod;
            byte[] plain = source as byte[] ?? Encoding.Unicode.GetBytes((string)source);
            using (var algorithm = method.Create(method.InitVector))
            using (var output = new MemoryStream())
            {
                output.Write(method.InitVector, 0, method.InitVector.Length);
                using (var crypto = new CryptoStream(output, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(plain, 0, plain.Length);
                }
                return output.ToArray();
            }
        }

        public dynamic Decrypt(ref object source, bool endOfData)
        {
            var method = (XceedRijndaelEncryptionMethodClass)EncryptionMethod;
            var data = (byte[])source;
            var initVector = new byte[16];
            Array.Copy(data, initVector, initVector.Length);
            using (var algorithm = method.Create(initVector))
            using (var decryptor = algorithm.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(data, initVector.Length, data.Length - initVector.Length);
            }
        }
    }
}
