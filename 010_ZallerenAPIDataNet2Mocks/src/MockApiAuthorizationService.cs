/*
 * Simulates API sign-in against an in-memory MockDataStore, with each lookup first waiting the
 * store's configured latency. A first credential request with the matching client id records an
 * MFA session and throws an MFA-required exception carrying a challenge token. A later request can
 * present that challenge token, a refresh token or credentials to get the user's claims. Refresh
 * tokens are kept per user id in the store's token map, so RequestApiAccessAsync,
 * GenerateRefreshToken and RevokeApiAccessAsync all read and change that shared map.
 */
using Zalleren.APIData.Net2.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Mocks
{
    /// <summary>
    /// Mock implementation of <see cref="IApiAuthorizationService"/>
    /// </summary>
    public class MockApiAuthorizationService : MockService, IApiAuthorizationService
    {
        /// <summary>
        /// Initializes a new instance of <see cref="MockApiAuthorizationService"/>
        /// </summary>
        /// <param name="datastore"></param>
        public MockApiAuthorizationService(MockDataStore datastore) : base(datastore) { }

        /// <summary>
        /// Returns the matched user's claims, plus a new refresh token when asked, or throws
        /// DataServiceUnauthorizedException when no user matches.
        /// </summary>
        public async Task<AuthorizationResponse> RequestApiAccessAsync(AuthorizationRequest accessRequest)
        {
            UserClaims user;

            // The comparison lowercases ClientId, so ClientId must not be null. The MFA step only
            // runs when no challenge token is sent, so the second leg of the flow skips this
            // block.
            if (accessRequest.ClientId.ToLower() == "your-client-id" && string.IsNullOrEmpty(accessRequest.ChallengeToken))
            {
                user = await GetUserClaimsByCredentials(accessRequest.Username, accessRequest.PasswordHash).ConfigureAwait(false);

                var mfaSession = user == null
                    ? null
                    : new MockDataStore.MfaSession
                    {
                        UserId = user.Id,
                        ChallengeToken = Guid.NewGuid().ToString(),
                        CreatedAt = DateTime.UtcNow,
                        Code = user.UserName // no real validation takes place on password here so just store username as the code for "OTP" verif.
                    };

                // When the credentials match no user, no session is stored and no exception is
                // thrown here. The request falls through to the credential lookup below, which
                // also finds nothing and ends in the unauthorized exception.
                if (mfaSession != null)
                {
                    Datastore.MfaSessions.Add(mfaSession);

                    // The exception offers every ChallengeType name and the new token. The caller
                    // must repeat the request with ChallengeToken set to get past this branch.
                    throw new Zalleren.APIData.MfaRequiredException(new Zalleren.APIData.MfaRequiredExceptionResponse(
                        Enum.GetNames(typeof(ChallengeType)),
                        mfaSession.ChallengeToken));
                }
            }

            // The order of precedence is challenge token, then refresh token, then username and
            // password.
            if (!string.IsNullOrEmpty(accessRequest.ChallengeToken))
                user = await GetUserClaimsByChallengeToken(accessRequest.ChallengeToken).ConfigureAwait(false);
            else if (!string.IsNullOrEmpty(accessRequest.RefreshToken))
                user = await GetUserClaimsByToken(accessRequest.RefreshToken).ConfigureAwait(false);
            else
                user = await GetUserClaimsByCredentials(accessRequest.Username, accessRequest.PasswordHash).ConfigureAwait(false);
            

            if (user == null)
                throw new DataServiceUnauthorizedException();

            var response = new AuthorizationResponse();
            // The claims are returned whether or not a refresh token is generated.
            if (accessRequest.GenerateRefreshToken)
                response.RefreshToken = await GenerateRefreshToken(user.Id).ConfigureAwait(false);
            response.Claims = user;

            return response;
        }

        private async Task<UserClaims> GetUserClaimsByCredentials(string username, string passwordHash)
        {
            await Task.Delay(Datastore.Latency).ConfigureAwait(false);
            // Matches on exact, case-sensitive username only. SingleOrDefault throws if two stored
            // users share a name.
            return Task.FromResult(Datastore.authorizedUsers.SingleOrDefault(u => u.UserName.Equals(username))).Result;
        }
        private async Task<UserClaims> GetUserClaimsByChallengeToken(string challengeToken)
        {
            await Task.Delay(Datastore.Latency).ConfigureAwait(false);
            // Returns the user of the first session whose token matches, or null when no session
            // matches.
            return Datastore.MfaSessions
                .Where(session => session.ChallengeToken.Equals(challengeToken))
                .Select(session => Datastore.authorizedUsers.SingleOrDefault(u => u.Id.Equals(session.UserId)))
                .FirstOrDefault();
        }
        private async Task<UserClaims> GetUserClaimsByToken(string refreshToken)
        {
            await Task.Delay(Datastore.Latency).ConfigureAwait(false);
            // Flattens each user id with every token in its list, so a token found under key 7
            // resolves to the user whose Id is 7.
            return Datastore.RefreshTokenHashStore
                .SelectMany(item => item.Value, (item, token) => new { item, token })
                .Where(a => a.token.Equals(refreshToken))
                .Select(a => Datastore.authorizedUsers.SingleOrDefault(u => u.Id.Equals(a.item.Key)))
                .FirstOrDefault();
        }

        private async Task<string> GenerateRefreshToken(int userId)
        {
            await Task.Delay(Datastore.Latency).ConfigureAwait(false);
            string refreshToken = Guid.NewGuid().ToString();

            // Because an existing list is cleared before the new token is added, each call leaves
            // the user with exactly one refresh token, and earlier ones stop resolving.
            if (Datastore.RefreshTokenHashStore.ContainsKey(userId))
            {
                Datastore.RefreshTokenHashStore.TryGetValue(userId, out var tokens);

                if (tokens != null)
                {
                    tokens.Clear();  // destroy anything stored prior for this user id
                    tokens.Add(refreshToken);
                }
            }
            else
            {
                Datastore.RefreshTokenHashStore.Add(userId, new List<string> { refreshToken });
            }

            return Task.FromResult(refreshToken).Result;
        }


        /// <summary>
        /// Should immedialtely invalidate the current refreshToken and RevokeToken.
        /// </summary>
        /// <param name="refreshToken"></param>
        /// <returns></returns>
        public async Task RevokeApiAccessAsync(string refreshToken)
        {
            await Task.Delay(Datastore.Latency).ConfigureAwait(false);
            // clear the stored refreshTokens by finding the token in the session store and removing
            foreach (KeyValuePair<int, List<string>> item in Datastore.RefreshTokenHashStore)
            {
                // Remove takes out only the first occurrence in each user's list, but every user's
                // list is checked.
                if (item.Value.Contains(refreshToken)) // because relies on only containment of 1 item..
                    item.Value.Remove(refreshToken);
            }
        }
    }
};
