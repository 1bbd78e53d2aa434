namespace Zalleren.Auth.Net2
{
    using Microsoft.IdentityModel.Tokens;

    /// <summary>
    /// Source of the RSA signing key named by containerName, and of the JWK set for its public half.
    /// </summary>
    public interface IAsymetricKeyProvider
    {
        RsaKeyGenerationResult GetOrCreateKey(string containerName);
        JsonWebKeySet GetJsonWebKeySet(string containerName);
    }
}
