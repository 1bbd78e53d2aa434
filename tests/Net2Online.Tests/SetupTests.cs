/*
 * Runs the Net2 Online server end to end. A class fixture starts a TdsServer on a free port and
 * makes it the Net2 database through DataProvider.ConnectionString. RouteOverTheBus creates fresh
 * request and response queues and starts the server that Setup.CreateNet2OnlineServer builds from
 * those settings. It then sends one serialized HttpRequest carrying a reply session id, and reads
 * an acknowledgement and a final chunk from that session before stopping the server. The tests
 * check the status and body the services return, and that incomplete settings give no server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;
using Net2OnlineLibrary;
using SqlServerStandIn;
using Xunit;
using Zalleren.Comms;
using Zalleren.Comms.HttpMessage;
using Zalleren.Net2.Utils;

namespace Net2Online.Tests
{
    /// <summary>The SQL Server stand-in on a free 127.0.0.1 port (every query: no rows), set as the Net2 database.</summary>
    public sealed class StandInFixture : IDisposable
    {
        public StandInFixture()
        {
            // Port 0 lets the operating system pick a free port, which is read back from
            // Server.Port after Start.
            Server = new TdsServer(0);
            Server.Start();
            // DataProvider.ConnectionString is static, so it applies to the whole test process.
            // Connect Timeout=5 limits a failed connection attempt to five seconds.
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + Server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
        }

        public TdsServer Server { get; }

        public void Dispose() => Server.Dispose();
    }

    public class SetupTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Wraps Newtonsoft's serializer in the Comms JsonSerializer. The same instance encodes the
        /// outgoing request and decodes the reply chunk.
        /// </summary>
        private readonly JsonSerializer _serializer = new JsonSerializer(new Newtonsoft.Json.JsonSerializer());

        // The cloud bus is a host: each test has its own queues on the in-process bus stand-in.
        private static string Queue(string name) =>
            "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=test;SharedAccessKey=x;EntityPath=" + name + Guid.NewGuid().ToString("N");

        private async Task<HttpResponse> RouteOverTheBus(HttpRequest request)
        {
            var requests = Queue("requests");
            var responses = Queue("responses");
            // Both queue connection strings and a site name are given.
            // Registration_without_queue_details_gives_no_server shows that leaving out the
            // response queue yields null instead of a server.
            var settings = new List<Net2OnlineSetting>
            {
                new Net2OnlineSetting { Name = "RequestQueueConnectionString", Value = requests },
                new Net2OnlineSetting { Name = "ResponseQueueConnectionString", Value = responses },
                new Net2OnlineSetting { Name = "SiteName", Value = "Site" }
            };
            var stop = new CancellationTokenSource();
            var server = Setup.CreateNet2OnlineServer(settings, null, stop.Token);
            // RunAsync is started but not awaited yet, so the server is receiving while the
            // request is sent. The same token later stops it.
            var run = server.RunAsync(stop.Token);

            request.Headers["OperatorID"] = "1";
            // The request is serialized to JSON, encoded as UTF-8 and sent as the message body
            // stream. ReplyToSessionId names a new session, so this request's replies can be
            // accepted by that id alone.
            var message = new BrokeredMessage(new MemoryStream(Encoding.UTF8.GetBytes(_serializer.SerializeObject(request))))
                { ReplyToSessionId = "reply-" + Guid.NewGuid().ToString("N") };
            await QueueClient.CreateFromConnectionString(requests).SendAsync(message);

            // Accepting the named session waits at most one second. Both replies are then read
            // only from that session.
            var session = await QueueClient.CreateFromConnectionString(responses).AcceptMessageSessionAsync(message.ReplyToSessionId, TimeSpan.FromSeconds(1));
            // Two messages are expected in order: first an acknowledgement carrying the ack
            // property, then the response chunk marked lastofsession. Each receive waits up to 20
            // seconds.
            var ack = await session.ReceiveAsync(TimeSpan.FromSeconds(20));
            var chunk = await session.ReceiveAsync(TimeSpan.FromSeconds(20));
            // The server is cancelled and awaited before any assertion, so awaiting run rethrows
            // any exception the server task ended with.
            stop.Cancel();
            await run;

            Assert.Equal("true", ack.Properties["ack"]);
            Assert.Equal("true", chunk.Properties["lastofsession"]);
            // The chunk body is read as a stream and deserialized back into an HttpResponse.
            return _serializer.DeserializeObject<HttpResponse>(chunk.GetBody<Stream>());
        }

        [Fact]
        public async Task Request_from_the_bus_is_answered_by_its_service()
        {
            var response = await RouteOverTheBus(new HttpRequest { Verb = Verb.GET, Uri = "doors" });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The database returns no rows, so the door list serializes as an empty JSON array.
            Assert.Equal("[]", response.Body);
        }

        [Fact]
        public async Task Missing_door_is_answered_not_found()
        {
            var response = await RouteOverTheBus(new HttpRequest { Verb = Verb.GET, Uri = "doors/id/5" });

            // doors/id/5 finds no row, and the service answers that with 404.
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Fact]
        public async Task Unknown_refresh_token_is_answered_unauthorised()
        {
            var response = await RouteOverTheBus(new HttpRequest
            {
                Verb = Verb.PUT, Uri = "/api/authorization/request", Body = "{\"RefreshToken\":\"stale\"}"
            });

            // The refresh token "stale" matches no stored token, so the reply is 401.
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }

        [Fact]
        public async Task Validation_failure_is_answered_bad_request_with_its_errors()
        {
            var response = await RouteOverTheBus(new HttpRequest
            {
                Verb = Verb.PUT, Uri = "/api/authorization/request", Body = "{}"
            });

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            // The empty JSON object has no username, so validation fails and its message is
            // returned in the body.
            Assert.Contains("Username is required", response.Body);
        }

        [Fact]
        public void Registration_without_queue_details_gives_no_server()
        {
            var settings = new List<Net2OnlineSetting>
            {
                new Net2OnlineSetting { Name = "RequestQueueConnectionString", Value = Queue("requests") }
            };

            // Without ResponseQueueConnectionString, CreateNet2OnlineServer returns null rather
            // than a server.
            Assert.Null(Setup.CreateNet2OnlineServer(settings, null, CancellationToken.None));
        }
    }
}
