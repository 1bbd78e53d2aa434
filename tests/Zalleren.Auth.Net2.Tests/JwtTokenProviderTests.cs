/*
 * Checks the HMAC tokens of JwtTokenProvider and the key store of CspSigningKeyProvider. Tokens
 * are created by the provider and validated through JwtSecurityTokenHandler with the parameters
 * the provider returns. A changed claim, a different secret and a past expiry must each fail
 * validation. The key test works on a container named for a single run and deletes it at the end.
 * It checks that keys persist, that public exports omit the private part and that the published
 * JSON Web Key matches the stored public key.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;
using Xunit;
using Zalleren.APIData.Net2;

namespace Zalleren.Auth.Net2.Tests
{
    public class JwtTokenProviderTests
    {
        /// <summary>
        /// Any change to this value, even one extra character, gives a key that cannot validate
        /// these tokens, as TamperedTokenIsRejected shows.
        /// </summary>
        private const string Secret = "a test secret that is long enough for HMAC-SHA256";
        private static readonly string[] Audiences = { "net2-local" };

        /// <summary>
        /// CanViewEvents false is issued as a cannotViewEvents claim of "true", and the role is
        /// written as the name of the OperatorRights value.
        /// </summary>
        private static readonly UserClaims Operator = new UserClaims
        {
            Id = 42, UserName = "operator", Role = OperatorRights.OperatorRightsReadOnly, CanViewEvents = false, Tenant = "site1"
        };

        /// <summary>
        /// Throws when any check fails; the validated token itself is discarded.
        /// </summary>
        private static ClaimsPrincipal Validate(string token, TokenValidationParameters parameters) =>
            new JwtSecurityTokenHandler().ValidateToken(token, parameters, out _);

        [Fact]
        public void IssuedTokenValidatesWithItsClaims()
        {
            var provider = new JwtTokenProvider("Net2", Audiences, Secret);

            // Ten minutes of lifetime lets the token validate well before it expires.
            var principal = Validate(provider.CreateToken(Operator, DateTime.Now.AddMinutes(10), "client1"), provider.GetValidationParameters());

            Assert.Equal("operator", principal.Identity.Name);
            // The numeric id is issued as the NameIdentifier claim in text form.
            Assert.Equal("42", principal.FindFirst(ClaimTypes.NameIdentifier).Value);
            Assert.True(principal.IsInRole("OperatorRightsReadOnly"));
            Assert.Equal("true", principal.FindFirst("http://zalleren.info/ws/2017/13/identity/cannotViewEvents").Value);
            Assert.Equal("client1", principal.FindFirst("http://zalleren.info/ws/2017/13/identity/clientId").Value);
        }

        [Fact]
        public void TamperedTokenIsRejected()
        {
            var provider = new JwtTokenProvider("Net2", Audiences, Secret);
            var parts = provider.CreateToken(Operator, DateTime.Now.AddMinutes(10), "client1").Split('.');
            // Edits the role in the decoded payload but keeps the original header and signature,
            // so only the signature check can notice the change.
            var payload = Base64UrlEncoder.Decode(parts[1]).Replace("OperatorRightsReadOnly", "OperatorRightsFullRights");
            var tampered = parts[0] + "." + Base64UrlEncoder.Encode(payload) + "." + parts[2];

            Assert.Throws<SecurityTokenInvalidSignatureException>(() => Validate(tampered, provider.GetValidationParameters()));
            // A token signed with the right key but checked against a key one character longer
            // fails the same way.
            Assert.Throws<SecurityTokenInvalidSignatureException>(() =>
                Validate(provider.CreateToken(Operator, DateTime.Now.AddMinutes(10), "c"), new JwtTokenProvider("Net2", Audiences, Secret + "!").GetValidationParameters()));
        }

        [Fact]
        public void ExpiredTokenIsRejected()
        {
            var provider = new JwtTokenProvider("Net2", Audiences, Secret);
            var parameters = provider.GetValidationParameters();
            // Signed with the provider's own key, but an hour past its expiry (beyond the 30 s skew).
            var stale = new JwtSecurityTokenHandler().CreateEncodedJwt("Net2", Audiences[0], new ClaimsIdentity(),
                DateTime.UtcNow.AddHours(-2), DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(-2),
                new SigningCredentials(parameters.IssuerSigningKey, SecurityAlgorithms.HmacSha256));

            Assert.Throws<SecurityTokenExpiredException>(() => Validate(stale, parameters));
        }

        // RSA signing itself (JwtTokenProvider's RSA constructor) stops under Mono: IdentityModel's
        // RSACryptoServiceProviderProxy reopens the in-memory key as a persisted container
        // ("Keyset does not exist"). The key store and the published key set are tested here.
        [Fact]
        public void CspKeyIsKeptInItsContainerAndPublishedAsJwk()
        {
            var keys = new CspSigningKeyProvider();
            // A fresh GUID keeps this container apart from any existing key container and from
            // other runs.
            var container = "Zalleren.Auth.Net2.Tests." + Guid.NewGuid().ToString("N");
            try
            {
                var first = keys.GetOrCreateKey(container);
                // A second call with the same name returns the stored key, not a new one.
                Assert.Equal(first.PublicAndPrivateKey, keys.GetOrCreateKey(container).PublicAndPrivateKey);
                // <D> is the private exponent element of the RSA XML format, so its absence shows
                // the public export holds no private part.
                Assert.DoesNotContain("<D>", first.PublicKeyOnly);

                var jwk = keys.GetJsonWebKeySet(container).Keys[0];
                var rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(first.PublicKeyOnly);
                // The modulus in the published key must equal the one in the public XML key.
                Assert.Equal(rsa.ExportParameters(false).Modulus, Convert.FromBase64String(Base64UrlEncoder.Decode(jwk.N)));
                // The key id stays the same across repeated publications of the same key.
                Assert.Equal(jwk.Kid, keys.GetJsonWebKeySet(container).Keys[0].Kid);

                keys.DeleteKey(container);
                // After deletion, the same name yields a new key pair.
                Assert.NotEqual(first.PublicKeyOnly, keys.GetOrCreateKey(container).PublicKeyOnly);
            }
            finally
            {
                // Deletes the container again so none is left behind if an assertion fails.
                keys.DeleteKey(container);
            }
        }
    }
}
