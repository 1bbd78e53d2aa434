using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Xunit;
using Zalleren.Net2.Net2Server.Events;

namespace Zalleren.Net2.Net2Server.Events.Tests
{
    public class Net2ConnectNotificationServiceTests
    {
        private class FakeHubConnection : IHubConnection
        {
            public int Starts;
            public Task Start() { Starts++; return Task.CompletedTask; }
            public ConnectionState State => ConnectionState.Disconnected;
            public IHubProxy CreateHubProxy(string hubName) => null;
            public IDictionary<string, string> HeaderDictionary { get; } = new Dictionary<string, string>();
            public void Dispose() { }
        }

        [Fact]
        public async Task Start_ExchangesTheRefreshTokenAtTheAuthServer_AndSendsTheHubTheJwtHeader()
        {
            // The identity provider is a plain stand-in on 127.0.0.1, as the Net2AuthenticationUrl setting would point it.
            var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
            var url = $"http://127.0.0.1:{port}/token/";
            var listener = new HttpListener(); listener.Prefixes.Add(url); listener.Start();
            string body = null;
            var served = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                var reply = Encoding.UTF8.GetBytes("{\"access_token\":\"abc\",\"refresh_token\":\"r2\"}");
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            });

            var hub = new FakeHubConnection();
            var proxy = new HubConnection($"http://127.0.0.1:{port}/").CreateHubProxy("eventHub");
            var service = new Net2ConnectNotificationService(hub, proxy, CancellationToken.None, url, "r1", "site");
            await service.Start();
            await served;
            listener.Close();

            Assert.Contains("refresh_token=r1", body);
            Assert.Contains("grant_type=refresh_token", body);
            Assert.Equal("JWT abc", hub.HeaderDictionary["JWTAuthenticationForSignalR_APIKey"]);
            Assert.Equal(1, hub.Starts);
        }

        [Fact]
        public async Task A_service_started_after_another_was_stopped_still_gets_its_access_token()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
            var url = $"http://127.0.0.1:{port}/token/";
            var listener = new HttpListener(); listener.Prefixes.Add(url); listener.Start();
            _ = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                var reply = Encoding.UTF8.GetBytes("{\"access_token\":\"abc\"}");
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            });
            var proxy = new HubConnection($"http://127.0.0.1:{port}/").CreateHubProxy("eventHub");
            await new Net2ConnectNotificationService(new FakeHubConnection(), proxy, CancellationToken.None, url, "r1", "site").Stop();

            var hub = new FakeHubConnection();
            await new Net2ConnectNotificationService(hub, proxy, CancellationToken.None, url, "r1", "site").Start();
            listener.Close();

            Assert.Equal("JWT abc", hub.HeaderDictionary["JWTAuthenticationForSignalR_APIKey"]);
        }
    }
}
