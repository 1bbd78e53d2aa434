namespace Zalleren.Net2.LocalWebApi
{
    using System.IdentityModel.Tokens.Jwt;
    using System.Net.Http;
    using System.Reflection;
    using System.Security.Claims;
    using System.Security.Principal;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;
    using log4net;
    using Microsoft.IdentityModel.Tokens;
    using Zalleren.Auth.Net2;

    /// <summary>
    /// Reads an "Authorization: Bearer" token made by 014's token provider and, when it validates,
    /// makes the request's principal from it with the "client" and "user" claims the Local API's
    /// CurrentPrincipalService reads. A request without a valid token goes on unauthenticated, and
    /// LocalWebApiAuthorize refuses it with 401.
    /// </summary>
    public class BearerTokenHandler : DelegatingHandler
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string ClientIdClaim = "http://zalleren.info/ws/2017/13/identity/clientId";

        private readonly ITokenProvider _tokenProvider;

        public BearerTokenHandler(ITokenProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Each request starts anonymous: a principal left on a pool thread by an earlier request
            // must not stand in for this one.
            IPrincipal anonymous = new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
            request.GetRequestContext().Principal = anonymous;
            Thread.CurrentPrincipal = anonymous;

            var authorization = request.Headers.Authorization;
            if (authorization != null && "Bearer".Equals(authorization.Scheme, System.StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(authorization.Parameter))
            {
                try
                {
                    var principal = new JwtSecurityTokenHandler().ValidateToken(authorization.Parameter, _tokenProvider.GetValidationParameters(), out _);
                    var identity = (ClaimsIdentity)principal.Identity;
                    identity.AddClaim(new Claim("client", principal.FindFirst(ClientIdClaim)?.Value ?? string.Empty));
                    identity.AddClaim(new Claim("user", principal.FindFirst(ClaimTypes.NameIdentifier)?.Value ?? string.Empty));

                    request.GetRequestContext().Principal = principal;
                    Thread.CurrentPrincipal = principal;
                }
                catch (SecurityTokenException ex)
                {
                    _logger.Info("Bearer token refused: " + ex.Message);
                }
                catch (System.ArgumentException ex)
                {
                    _logger.Info("Bearer token unreadable: " + ex.Message);
                }
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
