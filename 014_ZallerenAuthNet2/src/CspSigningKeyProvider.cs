namespace Zalleren.Auth.Net2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml.Linq;
    using Microsoft.IdentityModel.Tokens;
    using Newtonsoft.Json;
    /// <summary>
    /// Gets or creates a 2048-bit RSA key in a named machine-wide key container and produces the
    /// JWK set for its public half.
    /// </summary>
    public class CspSigningKeyProvider : IAsymetricKeyProvider
    {
        private string _rsaPublicKey;

        public RsaKeyGenerationResult GetOrCreateKey(string containerName)
        {
            // UseMachineKeyStore keeps the key in the machine store rather than the current user's
            // profile, so every process on the machine that opens this container name shares the
            // same key.
            var rsaParams = new CspParameters
                            {
                                Flags = CspProviderFlags.UseMachineKeyStore,
                                KeyContainerName = containerName
                            };

            // Opens the container if it exists, otherwise generates a new 2048-bit key and
            // persists it under that name.
            var rsa = new RSACryptoServiceProvider(2048, rsaParams);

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
        /// Removes the persisted key by opening the container and clearing it with persistence
        /// turned off.
        /// </summary>
        public void DeleteKey(string containerName)
        {
            var rsaParams = new CspParameters
            {
                Flags = CspProviderFlags.UseMachineKeyStore,
                KeyContainerName = containerName
            };

            // PersistKeyInCsp = false makes Clear delete the container from the store instead of
            // only releasing the handle.
            var rsa = new RSACryptoServiceProvider(2048, rsaParams){PersistKeyInCsp = false};

            rsa.Clear();
            rsa.Dispose();
        }

        /// <summary>
        /// Returns a new JWK for use with signature verification. This JWK is mean to be made available publicly.
        /// </summary>
        /// <returns>JWK containing only public key components.</returns>
        public JsonWebKeySet GetJsonWebKeySet(string containerName)
        {
            return GetJsonWebKeySetOf(_rsaPublicKey);
        }

        /// <summary>
        /// The JWK set of an RSA public key in its XML form; X509CertSigningKeyProvider builds its set here too.
        /// </summary>
        internal static JsonWebKeySet GetJsonWebKeySetOf(string rsaPublicKey)
        { 
            // The XML key form holds the exponent and modulus as standard Base64 text, and that
            // text is what gets Base64Url-encoded here.
            var exponent = XDocument.Parse(rsaPublicKey).Descendants().FirstOrDefault(n => n.Name == "Exponent")?.Value;
            var exponentEncoded = Base64UrlEncoder.Encode(exponent);
            var modulus = XDocument.Parse(rsaPublicKey).Descendants().FirstOrDefault(n => n.Name == "Modulus")?.Value;
            var modulusEncoded = Base64UrlEncoder.Encode(modulus);
            

            // The members are listed in alphabetical order (e, kty, n) so the serialized JSON, and
            // with it the hash, depends only on the key values.
            var payload = new Dictionary<string, string>{
                {"e", exponentEncoded},
                {"kty","RSA"},
                {"n",modulusEncoded}
            }; 
            // The key id is the SHA-256 of that JSON, so the same key always gets the same kid.
            var kid =SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(payload)));

            JsonWebKey jwk = new JsonWebKey { Kid = Base64UrlEncoder.Encode(kid), Kty = "RSA", E = exponentEncoded, N = modulusEncoded };

            return new JsonWebKeySet() { Keys = { jwk } };
        }
    }
}
