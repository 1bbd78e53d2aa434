namespace Zalleren.Auth.Net2
{
    using System;
    using Microsoft.IdentityModel.Tokens;
    using Zalleren.APIData.Net2;

    /// <summary>
    /// Issues signed tokens for an operator and gives the parameters that validate them.
    /// </summary>
    public interface ITokenProvider
    {
        string CreateToken(UserClaims user, DateTime expiry, string clientId);
        TokenValidationParameters GetValidationParameters();
    }
}
