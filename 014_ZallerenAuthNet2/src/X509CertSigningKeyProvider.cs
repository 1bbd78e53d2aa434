namespace Zalleren.Auth.Net2
{
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using Microsoft.IdentityModel.Tokens;

    /// <summary>
    /// Takes the signing key from a certificate in the LocalMachine personal store, matched by
    /// subject name.
    /// </summary>
    public class X509CertSigningKeyProvider : IAsymetricKeyProvider
    {
        private string _rsaPublicKey;

        public RsaKeyGenerationResult GetOrCreateKey(string containerName)
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);

            // FindBySubjectName matches a substring of the subject, and validOnly false also
            // accepts expired or untrusted certificates.
            var collection = store.Certificates.Find(X509FindType.FindBySubjectName, containerName, false);

            // The first match is used, which throws when nothing matches.
            var cert = collection[0];

            // This cast needs a certificate whose private key is accessible and backed by a CSP.
            var rsa = (RSACryptoServiceProvider)cert.PrivateKey;

            // We need public key material for signing token validation.
            _rsaPublicKey = rsa.ToXmlString(false);

            // We need public/private key material for signing.
           
            return new RsaKeyGenerationResult
                         {
                             PublicAndPrivateKey = rsa.ToXmlString(true),
                             PublicKeyOnly = rsa.ToXmlString(false)
                         };

        }

        /// <summary>
        /// The JWK set of the certificate key's public half; GetOrCreateKey must have run first.
        /// </summary>
        public JsonWebKeySet GetJsonWebKeySet(string containerName)
        {
            return CspSigningKeyProvider.GetJsonWebKeySetOf(_rsaPublicKey);
        }
    }
}
