/*
 * Serves the OAuth token endpoint as the first message handler in the chain. Every request other
 * than a POST to the token path is passed on unchanged. For the token path, form fields are read
 * into an AccessTokenRequest, and the grant type chooses which fields go into an
 * AuthorizationRequest for the authorization service. Service exceptions become OAuth error
 * responses or plain status codes. On success the returned claims are signed by the token provider
 * into a 30-minute access token, returned alongside the service's refresh token.
 */
namespace Zalleren.Net2.LocalWebApi
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using log4net;
    using Zalleren.APIData;
    using Zalleren.APIData.Net2;
    using Zalleren.APIData.Net2.Net2Server;
    using Zalleren.APIData.Net2.Services;
    using Zalleren.Auth.Net2;
    using Zalleren.Net2.LocalWebApi.Security;

    /// <summary>
    /// The OAuth token endpoint (POST api/v1/authorization/tokens, form fields of AccessTokenRequest,
    /// as 054's events client sends them): the password or refresh_token grant is checked by the
    /// authorization service, and the operator's claims come back as a JsonWebToken signed by 014's
    /// token provider. It answers before Web API's routes, as the OWIN token endpoint did.
    /// </summary>
    public class TokenEndpointHandler : DelegatingHandler
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This is compared, ignoring case, with AbsolutePath after trailing slashes are trimmed:
        /// "/API/v1/authorization/tokens/" matches, and a query string plays no part.
        /// </summary>
        public const string TokenPath = "/api/v1/authorization/tokens";

        /// <summary>How long an access token lasts.</summary>
        public static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromMinutes(30);

        private readonly IApiAuthorizationService _authorizationService;
        private readonly ITokenProvider _tokenProvider;

        public TokenEndpointHandler(IApiAuthorizationService authorizationService, ITokenProvider tokenProvider)
        {
            _authorizationService = authorizationService;
            _tokenProvider = tokenProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Method != HttpMethod.Post || !string.Equals(request.RequestUri.AbsolutePath.TrimEnd('/'), TokenPath, StringComparison.OrdinalIgnoreCase))
            {
                return await base.SendAsync(request, cancellationToken);
            }

            // A body that is not form data gives an empty collection. Every field is then null, so
            // a null grant_type reaches the default case and gets unsupported_grant_type.
            var form = request.Content.IsFormData() ? await request.Content.ReadAsFormDataAsync(cancellationToken) : new System.Collections.Specialized.NameValueCollection();
            var tokenRequest = new AccessTokenRequest
            {
                grant_type = form["grant_type"],
                username = form["username"],
                password = form["password"],
                refresh_token = form["refresh_token"],
                client_id = form["client_id"],
                challenge_token = form["challenge_token"]
            };

            // A new refresh token is requested on every grant, whether password or refresh_token.
            var authorizationRequest = new AuthorizationRequest { ClientId = tokenRequest.client_id, GenerateRefreshToken = true };
            switch (tokenRequest.grant_type)
            {
                case "password":
                    authorizationRequest.Username = tokenRequest.username;
                    // The form's password value is passed unchanged as PasswordHash; nothing is
                    // hashed here.
                    authorizationRequest.PasswordHash = tokenRequest.password;
                    authorizationRequest.ChallengeToken = tokenRequest.challenge_token;
                    break;
                // The guarded case is tested first, so a refresh_token grant with a missing or
                // empty token falls through to the next case and gets invalid_request.
                case "refresh_token" when !string.IsNullOrEmpty(tokenRequest.refresh_token):
                    authorizationRequest.RefreshToken = tokenRequest.refresh_token;
                    break;
                case "refresh_token":
                    return Error(request, HttpStatusCode.BadRequest, OAuthHttpResponse.InvalidRequestHeader);
                // Any other grant type, including a missing one, is refused.
                default:
                    return Error(request, HttpStatusCode.BadRequest, OAuthHttpResponse.UnsupportedGrantType);
            }

            AuthorizationResponse response;
            try
            {
                response = await _authorizationService.RequestApiAccessAsync(authorizationRequest);
            }
            catch (MfaRequiredException ex)
            {
                // MFA being required gives 403 with the exception's ResponseDetails as the body,
                // not an OAuth error object; the password grant above reads challenge_token for
                // the request that follows.
                return request.CreateResponse(HttpStatusCode.Forbidden, ex.ResponseDetails);
            }
            catch (DataServiceUnauthorizedException)
            {
                // Refused credentials or an unknown refresh token give the OAuth invalid_grant
                // code with 400.
                return Error(request, HttpStatusCode.BadRequest, OAuthHttpResponse.InvalidGrant);
            }
            catch (DataServiceDataValidationException ex)
            {
                // The first message across all validation errors becomes error_description. If
                // there are none, the description is null and the body carries only error.
                return Error(request, HttpStatusCode.BadRequest, OAuthHttpResponse.InvalidRequestHeader, ex.ValidationErrors.SelectMany(e => e.Value).FirstOrDefault());
            }
            catch (Exception ex)
            {
                _logger.Error("Token request failed", ex);
                // Any other failure is logged and gives a bare 500, with no detail sent to the
                // client.
                return request.CreateResponse(HttpStatusCode.InternalServerError);
            }

            // Expiry is worked out once, so the signed token and expiry_datetime agree; expires_in
            // is 30 × 60 = 1800 seconds.
            var expiry = DateTime.UtcNow.Add(AccessTokenLifetime);
            return request.CreateResponse(HttpStatusCode.OK, new JsonWebToken
            {
                access_token = _tokenProvider.CreateToken(response.Claims, expiry, tokenRequest.client_id ?? string.Empty),
                expires_in = (int)AccessTokenLifetime.TotalSeconds,
                expiry_datetime = expiry,
                refresh_token = response.RefreshToken
            });
        }

        private static HttpResponseMessage Error(HttpRequestMessage request, HttpStatusCode status, string error, string description = null)
        {
            // The cast to object lets both anonymous shapes share one conditional; the result is
            // {"error":"invalid_grant"} or, when there is a description, the same object with
            // error_description added.
            return request.CreateResponse(status, description == null ? (object)new { error } : new { error, error_description = description });
        }
    }
}
