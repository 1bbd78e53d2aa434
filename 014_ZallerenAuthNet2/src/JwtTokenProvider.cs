/*
 * Issues signed JWTs and the validation parameters that accept them. Each constructor picks one
 * key: HMAC-SHA256 over the UTF-8 bytes of a shared secret, or RSA-SHA256 over the key pair
 * returned by an IAsymetricKeyProvider. CreateToken and GetValidationParameters read the same
 * _key, _issuer and _audiences, so tokens from one instance validate against that same instance's
 * parameters.
 */
namespace Zalleren.Auth.Net2
{
    using System;
    using System.Linq;
    using System.Security.Claims;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.Text;
    using Microsoft.IdentityModel.Tokens;
    using Zalleren.APIData.Net2;
    using System.IdentityModel.Tokens.Jwt;

    public class JwtTokenProvider : ITokenProvider
    {
        private SecurityKey _key;
        private string _algorithm;
        private string _issuer;
        private string[] _audiences;

        /// <summary>
        /// Initializes a token provider using a symmetric key.
        /// </summary>
        public JwtTokenProvider(string issuer, string[] audiences, string hmacSecretKey)
        {
            _issuer = issuer;
            UseHmac(hmacSecretKey);
            _audiences = audiences;
        }

        /// <summary>
        /// Initializes a token provider using an RSA key.
        /// </summary>
        public JwtTokenProvider(string issuer, string[] audiences, string containerKey, IAsymetricKeyProvider signingKeyProvider)
        {
           
            _issuer = issuer;
            UseRsa(signingKeyProvider, containerKey);
            _audiences = audiences;
        }

        private void UseRsa(IAsymetricKeyProvider signingKeyProvider, string containerKey)
        {
            var keyPair = signingKeyProvider.GetOrCreateKey(containerKey);
            // The provider returns XML that includes the private part, which signing requires; the
            // same key object later serves as IssuerSigningKey for validation.
            var rsa = new RSACryptoServiceProvider();

            rsa.FromXmlString(keyPair.PublicAndPrivateKey);
            _key = new RsaSecurityKey(rsa);

            _algorithm = SecurityAlgorithms.RsaSha256Signature;
        }

        private void UseHmac(string secretKey)
        { 
            // Whoever validates these tokens must derive the key from the same secret with the
            // same UTF-8 encoding.
            _key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(secretKey)); 
            _algorithm = SecurityAlgorithms.HmacSha256; 
        }

        public string CreateToken(UserClaims user, DateTime expiry, string clientId)
        {
            var tokenHandler = new JwtSecurityTokenHandler();

            var identity = new ClaimsIdentity(new GenericIdentity(user.UserName, "Zalleren.Auth.Net2"));
            identity.AddClaim(new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", user.Id.ToString(), ClaimValueTypes.Integer32));
            // If user.Role is not a named OperatorRights value, Enum.GetName returns null and the
            // Claim constructor throws.
            identity.AddClaim(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role",Enum.GetName(typeof(OperatorRights),user.Role)));
            // The claim is written only when viewing is denied, so its absence means the user may
            // view events.
            if (!user.CanViewEvents)
            {
                identity.AddClaim(new Claim("http://zalleren.info/ws/2017/13/identity/cannotViewEvents", "true"));
            }
            identity.AddClaim(new Claim("http://zalleren.info/ws/2017/13/identity/clientId", clientId));
            identity.AddClaim(new Claim("http://zalleren.info/ws/2019/05/identity/tenant", user.Tenant));          
             // Each audience becomes its own aud claim; two audiences give the token an
             // array-valued aud, and an empty array gives none.
             identity.AddClaims(_audiences.Select(aud => new Claim("aud", aud)));
             // A fresh GUID in hyphenated form gives every token a distinct jti.
             identity.AddClaim(new Claim("jti", Guid.NewGuid().ToString("D")));
            // ToUniversalTime treats an expiry of Unspecified kind as local time before
            // converting.
            var token = tokenHandler.CreateJwtSecurityToken(new SecurityTokenDescriptor
            {
                Issuer = _issuer,
                NotBefore = DateTime.UtcNow,
              
                SigningCredentials = new SigningCredentials(_key, _algorithm),
                Expires = expiry.ToUniversalTime(),
                Subject = identity
            });
            return tokenHandler.WriteToken(token);
            
        }

        /// <summary>
        /// With 30 seconds of skew, a token expiring at 12:00:00 still passes at 12:00:25 but fails
        /// at 12:00:31.
        /// </summary>
        public TokenValidationParameters GetValidationParameters()
        {
            return new TokenValidationParameters()
            {
                ValidateIssuer = true,
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = _key,
                ValidAudiences = _audiences,
                ValidIssuer = _issuer,
                ValidateLifetime = true,
                ClockSkew = TimeSpan.FromSeconds(30)
            };
        }
    }
}
