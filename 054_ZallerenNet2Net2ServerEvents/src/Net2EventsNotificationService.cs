/*
 * Gets bearer access tokens for the Net2 event notification hub by exchanging the stored refresh
 * token at the token endpoint. The constructor passes the hub objects and credentials to the base
 * class and keeps the abort token for the HTTP call. GetAccessToken delegates to a private method
 * that posts a refresh_token grant, prefixes the returned access token with "Bearer ", and stores
 * any new refresh token so the next exchange uses it.
 */
using System;
using System.Net.Http;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.CommsServerUtils;
using Newtonsoft.Json;
using Zalleren.Auth.Net2;

namespace Zalleren.Net2.Net2Server.Events
{
    public class Net2EventsNotificationService : Net2EventNotificationServiceBase
    {
        private IApiAuthorizationService _authService = null;

        private static HttpClient _httpClient;

        /// <summary>
        /// the cancellation token for use in all the async functions so we don't have to pass it around
        /// </summary>
        private CancellationToken _abortToken;

        
        public Net2EventsNotificationService(IHubConnection hubConnection, IHubProxy hubProxy, CancellationToken abortToken, string authRefreshToken, string registeredName, string clientId, IApiAuthorizationService authService) : base(hubConnection, hubProxy, abortToken, authRefreshToken, registeredName, clientId)
        {
            _authService = authService;
            // The client is static, so each new instance replaces the one shared by every
            // instance; requests give up after 60 seconds.
            _httpClient = new HttpClient();
            _httpClient.Timeout = TimeSpan.FromSeconds(60);
            _abortToken = abortToken;
        }
        private async Task<string> GetAccessTokenLocal()
        {
            // Stays null on any failure, so callers must handle a null token instead of an
            // exception.
            string sRetVal = null;
            try
            {
                AccessTokenRequest tokenRequest = new AccessTokenRequest();
                tokenRequest.refresh_token= _authRefreshToken;
                tokenRequest.client_id = _clientId;
                tokenRequest.grant_type = "refresh_token";
                var content = new System.Net.Http.FormUrlEncodedContent(tokenRequest.ToNonEmptyStringKeyValuePairs());
                var response = await _httpClient.PostAsync(Zalleren.Net2.OemClientLibrary.CommsMultiServerCommunication.TOKEN_URI, content, _abortToken);
                // A non-success status throws here and is caught below, which makes the method
                // return null.
                response.EnsureSuccessStatusCode();
                string jsonMessage = await response.Content.ReadAsStringAsync();
                JsonWebToken jwt = JsonConvert.DeserializeObject<JsonWebToken>(jsonMessage);
                sRetVal = $@"Bearer {jwt.access_token}";
                // The current refresh token is kept when the response carries no replacement.
                if (!string.IsNullOrEmpty(jwt.refresh_token))
                {
                    SetAuthRefreshToken(jwt.refresh_token);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception in GetAccessTokenLocal: " + ex.Message);
            }
            return sRetVal;
        }
        public override async Task<string> GetAccessToken()
        {
            return await GetAccessTokenLocal();
        }
    }
}
