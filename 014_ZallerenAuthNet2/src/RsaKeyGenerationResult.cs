/*
 * Carries one RSA key in two text forms: public only, and public with private.
 */
namespace Zalleren.Auth.Net2
{
    using System.Security.Cryptography;
    using Microsoft.IdentityModel.Tokens;

    public class RsaKeyGenerationResult
    {
        public string PublicKeyOnly { get; set; }
        public string PublicAndPrivateKey { get; set; }

    }
}
