/*
 * Runs the Local Web API end to end. HostFixture starts an in-process TDS server that gives empty
 * answers, points DataProvider at it and hosts LocalWebApiServer on a free localhost port. All
 * tests in LocalWebApiServerTests share that host. They post to the token endpoint, or call data
 * routes with bearer tokens minted with the host's own signing key. They check refused logins,
 * OAuth-style error codes, empty results, validation errors mapped to 422 and missing records
 * mapped to 404.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using SqlServerStandIn;
using Xunit;
using Zalleren.APIData.Net2;
using Zalleren.Auth.Net2;
using Zalleren.Net2.LocalWebApi;
using Zalleren.Net2.LocalWebApi.Dependencies;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.LocalWebApi.Tests
{
    /// <summary>The host on a free localhost port, its SQL on the in-process stand-in (empty answers).</summary>
    public sealed class HostFixture : IDisposable
    {
        private readonly TdsServer _sql = new TdsServer(0);
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public HostFixture()
        {
            _sql.Start();
            // ConnectionString is static, and it is set from _sql.Port before the host starts, so
            // the host's data access reaches the in-process server.
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + _sql.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
            // Binding a listener to port 0 and stopping it yields a port that was free a moment
            // ago. The host then binds that port through BaseUrl.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new LocalWebApiServer(BaseUrl);
            // The token passed here is cancelled in Dispose, after Server.Stop and before the SQL
            // server is disposed.
            Server.Start(null, _stop.Token);
            Client = new HttpClient { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromSeconds(30) };
        }

        public string BaseUrl { get; }
        public LocalWebApiServer Server { get; }
        public HttpClient Client { get; }

        public void Dispose()
        {
            Server.Stop();
            _stop.Cancel();
            _sql.Dispose();
        }
    }

    /// <summary>
    /// xUnit builds one HostFixture for all tests in this class and disposes it after the last one,
    /// so every test uses the same server and ports.
    /// </summary>
    public class LocalWebApiServerTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture _host;

        public LocalWebApiServerTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Takes field names and values in turns: Form("a", "1", "b", "2") gives a=1&amp;b=2. An
        /// odd count throws IndexOutOfRangeException at pairs[i + 1].
        /// </summary>
        private static FormUrlEncodedContent Form(params string[] pairs)
        {
            var fields = new List<KeyValuePair<string, string>>();
            for (var i = 0; i < pairs.Length; i += 2) fields.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            return new FormUrlEncodedContent(fields);
        }

        // A token signed by the host's own key (the machine's key container) and issuer.
        private static string OperatorToken()
        {
            // Uses the same issuer and CspSigningKeyProvider as the host, so the host accepts the
            // result. Each call mints a new token that gives full rights and expires five minutes
            // from local time.
            var provider = new JwtTokenProvider(UnityConfig.TokenIssuer, new[] { UnityConfig.TokenIssuer }, Environment.MachineName, new CspSigningKeyProvider());
            return provider.CreateToken(new UserClaims { Id = 7, UserName = "op", Role = OperatorRights.OperatorRightsFullRights, Tenant = Environment.MachineName }, DateTime.Now.AddMinutes(5), "client1");
        }

        [Fact]
        public void Host_reports_running()
        {
            Assert.True(_host.Server.IsRunning());
        }

        [Fact]
        public void Token_request_for_an_unknown_operator_is_refused()
        {
            // The empty answers mean operator "nobody" is never found, so the grant fails with
            // invalid_grant.
            var response = _host.Client.PostAsync("api/v1/authorization/tokens", Form("grant_type", "password", "username", "nobody", "password", "x", "client_id", "c")).Result;

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("invalid_grant", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Token_request_without_a_grant_type_is_a_bad_request()
        {
            // Without grant_type the endpoint answers unsupported_grant_type rather than
            // invalid_grant.
            var response = _host.Client.PostAsync("api/v1/authorization/tokens", Form("username", "op")).Result;

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("unsupported_grant_type", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Read_without_a_token_is_refused_with_401()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client.GetAsync("api/v1/doors").Result.StatusCode);
        }

        [Fact]
        public void Read_with_a_token_of_another_key_is_refused_with_401()
        {
            // This provider signs with a secret string instead of the host's key, so the signature
            // check fails even though the issuer matches.
            var foreign = new JwtTokenProvider(UnityConfig.TokenIssuer, new[] { UnityConfig.TokenIssuer }, "a secret that is long enough for HMAC-SHA256")
                .CreateToken(new UserClaims { Id = 7, UserName = "op", Tenant = "x" }, DateTime.Now.AddMinutes(5), "c");
            var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/doors");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", foreign);

            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client.SendAsync(request).Result.StatusCode);
        }

        [Fact]
        public void Authorised_read_reaches_the_data_service()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/doors");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", OperatorToken());
            var response = _host.Client.SendAsync(request).Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // An empty JSON array: the request passed authentication and the doors query found no
            // rows.
            Assert.Equal("[]", response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Mints a fresh operator token for each call. The body is optional and stays null for
        /// GETs.
        /// </summary>
        private HttpResponseMessage Send(HttpMethod method, string path, HttpContent body = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = body };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", OperatorToken());
            return _host.Client.SendAsync(request).Result;
        }

        [Fact]
        public void Authorised_users_read_reaches_the_users_service()
        {
            var response = Send(HttpMethod.Get, "api/v1/users");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("[]", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Users_service_validation_error_is_mapped_to_422_by_the_exception_filter()
        {
            // A PIN that is not of the configured length (4 with no setting) fails the users service's check.
            var response = Send(HttpMethod.Post, "api/v1/users", new StringContent("{\"FirstName\":\"Ann\",\"PIN\":\"1\"}", System.Text.Encoding.UTF8, "application/json"));

            Assert.Equal(422, (int)response.StatusCode);
        }

        [Fact]
        public void Missing_record_from_the_data_service_gives_404()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/timezones/days/5");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", OperatorToken());

            // Day 5 has no row, so the data service's not-found outcome surfaces as 404.
            Assert.Equal(HttpStatusCode.NotFound, _host.Client.SendAsync(request).Result.StatusCode);
        }
    }
}
