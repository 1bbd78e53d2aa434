/*
 * Exposes HTTP endpoints that issue and revoke API access tokens and run a two-factor
 * authentication flow. Token requests and revocations are passed straight to the authorization
 * service. The two anonymous MFA endpoints first check a signed challenge JWT with
 * VerifyChallengeToken. They then replace it with the raw challenge value taken from the token's
 * claims before calling the MFA service. CreateSignedChallengeToken builds such a token with a
 * ten-minute lifetime.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using Zalleren.Auth.Net2;
using Zalleren.Net2.LocalWebApi.Constants;
using Zalleren.Net2.LocalWebApi.Auth;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;
using Zalleren.Net2.LocalWebApi.Models;
using System.Web.Http.Description;
using Zalleren.Net2.LocalWebApi.Security;

namespace Zalleren.Net2.LocalWebApi.Controllers;

[RoutePrefix("api/v1/authorization")]
public class AuthorizationController : ApiController
{
    private IApiAuthorizationService AuthorizationService { get; }

    private ITokenProvider TokenProvider { get; }

    private IAsymetricKeyProvider SigningKeyProvider { get; }

    private IMfaService MfaService { get; }

    public AuthorizationController()
    {
    }

    public AuthorizationController(
        IApiAuthorizationService authorizationService, ITokenProvider tokenProvider, IMfaService mfaService)
    {
        AuthorizationService = authorizationService;
        TokenProvider = tokenProvider;
        MfaService = mfaService;
        
    }

    [HttpPost]
    [Route("tokens")]
    [ResponseType(typeof(JsonWebToken))]
    public async Task<IHttpActionResult> CreateAccessToken(AccessTokenRequest tokenRequest)
    {
		// Copies the snake_case request fields into the service request unchanged, so password is
		// forwarded as sent into PasswordHash. The response is returned with 200 whatever it
		// contains, so a refused login must be expressed inside AuthorizationResponse.
		AuthorizationResponse response = await AuthorizationService.RequestApiAccessAsync(new AuthorizationRequest { Username = tokenRequest.username, PasswordHash = tokenRequest.password, RefreshToken = tokenRequest.refresh_token, ClientId = tokenRequest.client_id, ChallengeToken = tokenRequest.challenge_token });
        return Ok(response);
    }

    [HttpDelete]
    [Route("tokens")]
    public async Task<IHttpActionResult> RevokeRefreshToken(string refreshToken)
    {
        await AuthorizationService.RevokeApiAccessAsync(refreshToken);
        // Answers 204 with no body once the service call completes.
        return StatusCode(System.Net.HttpStatusCode.NoContent);
    }

    [AllowAnonymous]
    [HttpPost]
    [Route("mfa-request")]
    public async Task<IHttpActionResult> MfaRequest([FromBody] MfaRequest mfaRequest)
    {
        // The challenge token is checked before the MFA service sees the request; any failure
        // becomes a 400 with the invalid-request message.
        var isValid = VerifyChallengeToken(mfaRequest.ChallengeToken, out string rawChallengeToken);

        if (!isValid)
        {
            return BadRequest(OAuthHttpResponse.InvalidRequestHeader);
        }
        
        // Swaps the signed JWT for the raw challenge value, so the MFA service works only with the
        // raw value.
        mfaRequest.ChallengeToken = rawChallengeToken;
        var response = await MfaService.SendTwoFactorCodeAsync(mfaRequest);
        // Replies 202 Accepted with the service's response as the body.
        return Content(HttpStatusCode.Accepted, response);
    }

    [AllowAnonymous]
    [HttpPost]
    [Route("mfa-challenge")]
    public async Task<IHttpActionResult> MfaChallenge([FromBody] MfaChallengeRequest mfaChallengeRequest)
    {
        var isValid = VerifyChallengeToken(mfaChallengeRequest.ChallengeToken, out string rawChallengeToken);

        if (!isValid)
        {
            return BadRequest(OAuthHttpResponse.InvalidRequestHeader);
        }

        mfaChallengeRequest.ChallengeToken = rawChallengeToken;
        await MfaService.ChallengeTwoFactorCodeAsync(mfaChallengeRequest);
        // Replies 200 with no body; errors from the service surface as exceptions rather than a
        // result.
        return Ok();
    }

    private string CreateSignedChallengeToken(string rawChallengeToken)
    {
        // The token carries no real user: id 0, an empty name and no rights, with the tenant set
        // to this machine's name.
        var userData = new UserClaims()
        {
            Id = 0,
            UserName = string.Empty,
            Role = OperatorRights.None,
            Tenant = Environment.MachineName
        };

        var knowUtc = DateTime.UtcNow;
        // For example, a token issued at 12:00 UTC expires at 12:10, after which the lifetime
        // check in VerifyChallengeToken rejects it.
        var expiresOn = knowUtc.AddMinutes(10);

        return TokenProvider.CreateToken(userData, expiresOn, rawChallengeToken);
    }

    private bool VerifyChallengeToken(string secureChallengeToken, out string rawChallengeToken)
    {
        rawChallengeToken = null;
        try
        {
            var tokenHandler = new JwtSecurityTokenHandler();
            // Issuer and audience are not checked by the handler; the origin claim check below
            // covers the issuer instead.
            var tokenParameters = new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                ValidateLifetime = true,
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = TokenProvider.GetValidationParameters().IssuerSigningKey,
            };
            ClaimsPrincipal principle = tokenHandler.ValidateToken(secureChallengeToken, tokenParameters, out SecurityToken _);
            
            if (principle is null)
            {
                return false;
            }

            // The raw challenge value is read from the first Dns claim in the token.
            var rawTokenClaim = principle.Claims.FirstOrDefault(c => c.Type == ClaimTypes.Dns);

            if (rawTokenClaim is null || string.IsNullOrEmpty(rawTokenClaim.Value))
            {
                return false;
            }

            // The lowercased value must match a client registered in ClientStore.
            if(ClientStore.FindClient(rawTokenClaim.Value.ToLower()) is null)
            {
                return false;
            }

            // check that the token's issuer is this server and it hasn't been made externally
            var tokenOriginClaim = principle.Claims.FirstOrDefault(c => c.Type == OAuthValidationConstants.TokenIssuer);
            // A missing issuer claim fails the check as well.
            if (tokenOriginClaim is null || Environment.MachineName.Equals(tokenOriginClaim.Value, StringComparison.OrdinalIgnoreCase) is false)
            {
                return false;
            }

            // The out value is set only here, so every failure path leaves it null.
            rawChallengeToken = rawTokenClaim.Value;
            return true;
        }
        catch (SecurityTokenExpiredException)
        {
            // Expired tokens, bad signatures and any other exception all yield false, so callers
            // cannot tell the causes apart.
            return false;
        }
        catch (SecurityTokenInvalidSignatureException)
        {
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
