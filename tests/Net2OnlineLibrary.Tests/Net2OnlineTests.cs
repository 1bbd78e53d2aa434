using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.ServiceBus.Messaging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Net2OnlineLibrary.Tests
{
    public class Net2OnlineTests
    {
        private static XmlDocument Command(string messageType, string registrationId = null)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Net2><CommsServer><FunctionCode>MANAGENET2ONLINE</FunctionCode></CommsServer><Net2Online>" +
                        $"<MessageType>{messageType}</MessageType><SiteName>site1</SiteName><Net2ServerUrl>https://net2.local</Net2ServerUrl>" +
                        "<Description>d</Description><RegistrationKey>key1</RegistrationKey>" +
                        (registrationId == null ? "" : $"<RegistrationId>{registrationId}</RegistrationId>") +
                        "</Net2Online></Net2>");
            return doc;
        }

        private static string Status(string text) => string.Format(Net2OnlineRegistrationXmlTags.XML_STATUS, text);

        /// <summary>Runs the command with a handler attached and returns the reply and the events raised.</summary>
        private static (string Reply, List<Net2OnlineRegistrationEventArgs> Events) Run(XmlDocument command)
        {
            var events = new List<Net2OnlineRegistrationEventArgs>();
            Net2OnlineRegistrationEventHandler handler = e => events.Add(e);
            Net2OnlineFunctions.Net2OnlineRegistrationEvent += handler;
            try
            {
                return (Net2OnlineFunctions.HandleCommand(command), events);
            }
            finally
            {
                Net2OnlineFunctions.Net2OnlineRegistrationEvent -= handler;
            }
        }

        [Fact]
        public void Register_PostsTheSiteStoresTheIdAndRaisesStarted()
        {
            const string body = "{\"Id\":\"reg-42\",\"SiteName\":\"site1\"}";
            RestStandIn.Reset(r => (200, body));

            var (reply, events) = Run(Command(Net2OnlineMessageType.REGISTER_NET2ONLINE));

            Assert.Equal(Status(body), reply);
            var request = RestStandIn.Requests.Single();
            Assert.Equal("POST /api/registrations/", request.Method + " " + request.Path);
            Assert.Contains("\"siteName\":\"site1\"", request.Body);
            Assert.Contains("\"registrationKey\":\"key1\"", request.Body);
            var e = Assert.Single(events);
            Assert.Equal(NotificationType.NET2_ONLINE_REGISTRATION_STARTED, e.NotificationType);
            Assert.Equal("reg-42", e.RegistrationId);
            Assert.Equal("reg-42", Net2OnlineFunctions.GetRegistrationId());
        }

        [Fact]
        public void Unregister_DeletesClearsTheIdAndRaisesCancelled()
        {
            RestStandIn.Reset(r => (200, "{\"Id\":\"reg-7\"}"));
            Run(Command(Net2OnlineMessageType.REGISTER_NET2ONLINE));
            RestStandIn.Reset(r => (200, "deleted"));

            var (reply, events) = Run(Command(Net2OnlineMessageType.UNREGISTER_NET2ONLINE, "reg-7"));

            Assert.Equal(Status("deleted"), reply);
            Assert.Equal("DELETE /api/registrations/reg-7", RestStandIn.Requests.Single().Method + " " + RestStandIn.Requests.Single().Path);
            var e = Assert.Single(events);
            Assert.Equal(NotificationType.NET2_ONLINE_REGISTRATION_CANCELLED, e.NotificationType);
            Assert.Equal("reg-7", e.RegistrationId);
            Assert.Equal("", Net2OnlineFunctions.GetRegistrationId());
        }

        [Theory]
        [InlineData(500, "{}", 3)]        // server error: retried up to the limit, then ERROR
        [InlineData(200, "not json", 1)]  // accepted but unreadable: ERROR, nothing stored
        public void Register_FailureRepliesErrorWithoutEventOrStoredId(int status, string body, int attempts)
        {
            RestStandIn.Reset(r => (200, "gone"));
            Run(Command(Net2OnlineMessageType.UNREGISTER_NET2ONLINE, "x"));
            RestStandIn.Reset(r => (status, body));

            var (reply, events) = Run(Command(Net2OnlineMessageType.REGISTER_NET2ONLINE));

            Assert.Equal(Status("ERROR"), reply);
            Assert.Empty(events);
            Assert.Equal(attempts, RestStandIn.Requests.Count);
            Assert.All(RestStandIn.Requests, r => Assert.Contains("site1", r.Body));
            Assert.Equal("", Net2OnlineFunctions.GetRegistrationId());
        }

        [Theory]
        [InlineData("Good", "")]
        [InlineData("Pending", "reg-9")]
        public void Status_Good_ClearsTheStoredId(string state, string idAfter)
        {
            RestStandIn.Reset(r => (200, "{\"Id\":\"reg-9\"}"));
            Run(Command(Net2OnlineMessageType.REGISTER_NET2ONLINE));
            var body = "{\"State\":\"" + state + "\",\"DateTime\":\"2024-01-01\"}";
            RestStandIn.Reset(r => (200, body));

            var (reply, _) = Run(Command(Net2OnlineMessageType.GET_NET2ONLINE_STATUS, "reg-9"));

            Assert.Equal(Status(body), reply);
            Assert.Equal("/api/registrations/reg-9/status", RestStandIn.Requests.Single().Path);
            Assert.Equal(idAfter, Net2OnlineFunctions.GetRegistrationId());
        }

        [Theory]
        [InlineData("true", "<Net2><Net2Online><Status>True</Status></Net2Online></Net2>")]
        [InlineData("maybe", "An error occurred while processing your request.")]
        public void SiteNameAvailable_RepliesTheParsedAnswerOrTheErrorText(string body, string expected)
        {
            RestStandIn.Reset(r => (200, body));

            var (reply, _) = Run(Command(Net2OnlineMessageType.IS_SITE_NAME_AVAILABLE));

            Assert.Equal(expected, reply);
            Assert.Equal("/api/sites/site1/available", RestStandIn.Requests.Single().Path);
        }

        [Fact]
        public void SiteNameTaken_RedirectRepliesError()
        {
            RestStandIn.Reset(r => (302, ""));

            var (reply, _) = Run(Command(Net2OnlineMessageType.IS_SITE_NAME_AVAILABLE));

            Assert.Equal(Status("ERROR"), reply);
            Assert.Single(RestStandIn.Requests);
        }

        [Fact]
        public void UnknownMessageType_RepliesEmptyWithoutRequest()
        {
            RestStandIn.Reset(r => (200, "{}"));

            Assert.Equal("", Run(Command("SOMETHING_ELSE")).Reply);
            Assert.Empty(RestStandIn.Requests);
        }

        [Theory]
        [InlineData("email", NotificationType.RegistrationSent)]
        [InlineData("completed", NotificationType.RegistrationSuccessful)]
        public void QueueNotification_SyncCompleteRaisesItsRegistrationEvent(string value, NotificationType expected)
        {
            var connection = "Endpoint=sb://standin/;EntityPath=notifications-" + value;
            RestStandIn.Reset(r => (200, "[{\"Name\":\"" + Constants.Net2OnlineQueueKey + "\",\"Value\":\"" + connection + "\"}]"));
            var raised = new TaskCompletionSource<Net2OnlineRegistrationEventArgs>();
            Net2OnlineRegistrationEventHandler handler = e => raised.TrySetResult(e);
            Net2OnlineFunctions.Net2OnlineRegistrationEvent += handler;
            var cts = new CancellationTokenSource();
            try
            {
                var processor = Net2OnlineQueueHandlers.CreateNotificationQueueProcessor("reg-5", cts.Token);
                Assert.Equal("/api/registrations/reg-5/settings", RestStandIn.Requests.Single().Path);
                var sender = QueueClient.CreateFromConnectionString(connection);
                sender.SendAsync(new BrokeredMessage(new MemoryStream(Encoding.UTF8.GetBytes(
                    "{\"NotificationCode\":\"SyncComplete\",\"Value\":\"" + value + "\"}")))).Wait();
                processor.RunAsync(cts.Token);

                Assert.True(raised.Task.Wait(10000));
                Assert.Equal(expected, raised.Task.Result.NotificationType);
                Assert.Equal("reg-5", raised.Task.Result.RegistrationId);
            }
            finally
            {
                cts.Cancel();
                Net2OnlineFunctions.Net2OnlineRegistrationEvent -= handler;
            }
        }

        [Fact]
        public void QueueProcessor_IsNullWithoutQueueSetting()
        {
            RestStandIn.Reset(r => (200, "[{\"Name\":\"SiteName\",\"Value\":\"site1\"}]"));

            Assert.Null(Net2OnlineQueueHandlers.CreateNotificationQueueProcessor("reg-6", CancellationToken.None));
        }
    }
}
