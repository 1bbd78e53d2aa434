/*
 * Guards SignalR hubs with a JWT taken from the access_token query value or the Authorization
 * header, checked against the first RSA key of the configured site's key set. The connection check
 * runs first: it validates the token and stores the principal and its tenant_name claim in the
 * request environment under "user" and "tenantName". Each hub method call then reads those two
 * entries back and refuses the call if either is missing or unauthenticated. SetParameters has to
 * run before connections arrive, because validation reads the static key provider and site name,
 * and any failure there refuses the connection.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Owin;
using Microsoft.IdentityModel.Tokens;
using Zalleren.Auth.Net2;
using Zalleren.Net2.LocalWebApi.Dependencies;
using Zalleren.Net2.LocalWebApi.Models;

namespace Zalleren.Net2.LocalWebApi.Events
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class EventHubAuthorizeAttribute : AuthorizeAttribute
    {
        /// <summary>
        /// Static, so one key provider and site name serve every hub marked with this attribute.
        /// </summary>
        private static IAsymetricKeyProvider _signingKeyProvider;
        private static string _siteName;

        public static void SetParameters(IAsymetricKeyProvider signingKeyProvider, string siteName)
        {
            _siteName = siteName;
            _signingKeyProvider = signingKeyProvider;
        }

        public override bool AuthorizeHubConnection(HubDescriptor hubDescriptor, IRequest request)
        {
            // When both are present, the query value wins and the header is ignored.
            var accessToken = request.QueryString.Get("access_token") ?? request.Headers.Get("Authorization");

            if (string.IsNullOrEmpty(accessToken))
            {
                return false;
            }

            // Removes every occurrence of "Bearer", not just a prefix, so "Bearer abc" becomes
            // "abc".
            accessToken = accessToken.Replace("Bearer", string.Empty).Trim();

            try
            {
                // Blocks on the task; a validation failure comes out of Result as an
                // AggregateException, which the catch below swallows so the connection is refused.
                var principle = ValidateToken(accessToken).Result;

                if (principle == null ||
                    principle.Identity == null ||
                    !principle.Identity.IsAuthenticated)
                    return false;

                request.Environment["user"] = principle;
                // Throws when the token has no tenant_name claim, which also lands in the catch
                // and refuses the connection.
                request.Environment["tenantName"] = GetTenantName(accessToken);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public override bool AuthorizeHubMethodInvocation(IHubIncomingInvokerContext hubIncomingInvokerContext, bool appliesToMethod)
        {
            var hubRequestDictionary = hubIncomingInvokerContext.Hub.Context.Request.Environment;

            var user = hubRequestDictionary["user"] as ClaimsPrincipal;
            var tenantName = hubRequestDictionary["tenantName"] as string;

            if (user == null ||
                user.Identity == null ||
                !user.Identity.IsAuthenticated ||
                string.IsNullOrEmpty(tenantName))
                return false;


            //clear out the incoming request environment and replace it with one that can be Json serialized.
            var connectionId = hubIncomingInvokerContext.Hub.Context.ConnectionId;
            hubIncomingInvokerContext.Hub.Context = new HubCallerContext(new ServerRequest(hubRequestDictionary), connectionId);

            return true;
        }

        public string GetTenantName(string token)
        {
            var claims = new JwtSecurityToken(token).Claims;

            // First throws InvalidOperationException when no tenant_name claim exists; there is no
            // default.
            return claims.First(claim => claim.Type == "tenant_name").Value;
        }

        public Task<ClaimsPrincipal> ValidateToken(string token)
        {
            var source = new TaskCompletionSource<ClaimsPrincipal>();
            try
            {
                var securityToken = new JwtSecurityToken(token);

                // The 2048-bit key generated here is replaced by the imported modulus and exponent
                // below.
                RSACryptoServiceProvider rSACryptoServiceProvider = new RSACryptoServiceProvider(2048);

                // Only the first key of the set is used, so a token signed with any other key
                // fails validation.
                var jwk = _signingKeyProvider.GetJsonWebKeySet(_siteName).Keys[0];
                rSACryptoServiceProvider.ImportParameters(new RSAParameters()
                {
                    Modulus = Convert.FromBase64String(Base64UrlEncoder.Decode(jwk.N)),
                    Exponent = Convert.FromBase64String(Base64UrlEncoder.Decode(jwk.E))
                });

                // Issuer and audience must both equal the same configured token issuer value.
                TokenValidationParameters validationParameters = new TokenValidationParameters
                {
                    ValidateLifetime = true,
                    ValidateIssuerSigningKey = true,
                    ValidateAudience = true,
                    ValidAudience = UnityConfig.TokenIssuer,
                    ValidIssuer = UnityConfig.TokenIssuer,
                    IssuerSigningKey = new RsaSecurityKey(rSACryptoServiceProvider)
                };
                var handler = new JwtSecurityTokenHandler();
                handler.ReadToken(token);
                SecurityToken validatedToken;
                // Throws on a bad signature, expired lifetime, or wrong issuer or audience.
                var principle = handler.ValidateToken(token, validationParameters, out validatedToken);

                // The task is already complete when returned; a failure is carried as a faulted
                // task rather than thrown.
                source.SetResult(principle);
            }
            catch (Exception ex)
            {
                source.SetException(ex);
            }
            return source.Task;
        }
    }
}
