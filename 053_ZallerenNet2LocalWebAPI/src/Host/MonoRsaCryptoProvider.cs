namespace Zalleren.Net2.LocalWebApi
{
    using System;
    using System.Security.Cryptography;
    using Microsoft.IdentityModel.Tokens;

    /// <summary>
    /// RS256 signing and checking for RSA keys under Mono. IdentityModel 5.6.0 wraps an
    /// RSACryptoServiceProvider key in a proxy that reopens it by key container name, which Mono
    /// can't do for an in-memory key ("Keyset does not exist"). This provider signs and checks with
    /// the key's own RSA object instead: same algorithm, same key, same token.
    /// </summary>
    public class MonoRsaCryptoProvider : ICryptoProvider
    {
        /// <summary>
        /// Puts the provider into IdentityModel's default factory when running on Mono.
        /// </summary>
        public static void UseWhereNeeded()
        {
            if (Type.GetType("Mono.Runtime") != null && !(CryptoProviderFactory.Default.CustomCryptoProvider is MonoRsaCryptoProvider))
            {
                CryptoProviderFactory.Default.CustomCryptoProvider = new MonoRsaCryptoProvider();
            }
        }

        public bool IsSupportedAlgorithm(string algorithm, params object[] args)
        {
            return (algorithm == SecurityAlgorithms.RsaSha256 || algorithm == SecurityAlgorithms.RsaSha256Signature)
                && args.Length > 0 && args[0] is RsaSecurityKey;
        }

        public object Create(string algorithm, params object[] args)
        {
            return new RsaSha256SignatureProvider((RsaSecurityKey)args[0], algorithm);
        }

        public void Release(object cryptoInstance)
        {
            (cryptoInstance as IDisposable)?.Dispose();
        }

        private class RsaSha256SignatureProvider : SignatureProvider
        {
            private readonly RSA _rsa;

            public RsaSha256SignatureProvider(RsaSecurityKey key, string algorithm) : base(key, algorithm)
            {
                if (key.Rsa != null)
                {
                    _rsa = key.Rsa;
                }
                else
                {
                    _rsa = new RSACryptoServiceProvider();
                    _rsa.ImportParameters(key.Parameters);
                }
            }

            public override byte[] Sign(byte[] input)
            {
                return _rsa.SignData(input, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }

            public override bool Verify(byte[] input, byte[] signature)
            {
                return _rsa.VerifyData(input, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }

            protected override void Dispose(bool disposing)
            {
            }
        }
    }
}
