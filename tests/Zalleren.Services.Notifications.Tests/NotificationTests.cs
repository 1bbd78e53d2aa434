using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Xunit;
using Zalleren.Services.Notifications.Classes;
using Zalleren.Services.Notifications.Config;
using Zalleren.Services.Notifications.Exceptions;
using Zalleren.Services.Notifications.Interfaces;
using Zalleren.Services.Notifications.Services;

namespace Zalleren.Services.Notifications.Tests
{
    public class NotificationTests
    {
        /// <summary>
        /// The gateway, in process: answers each request with the next status of the script (the
        /// last one repeats) and keeps what it was sent.
        /// </summary>
        private sealed class Gateway : HttpMessageHandler
        {
            private readonly Queue<HttpStatusCode> _answers;
            public readonly List<(HttpRequestMessage request, string body)> Received = new List<(HttpRequestMessage, string)>();

            public readonly ManualResetEventSlim Open = new ManualResetEventSlim(true);
            public readonly ManualResetEventSlim Entered = new ManualResetEventSlim(false);

            public Gateway(params HttpStatusCode[] answers) { _answers = new Queue<HttpStatusCode>(answers); }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var body = await request.Content.ReadAsStringAsync();
                Entered.Set();
                await Task.Run(() => Open.Wait(TimeSpan.FromSeconds(10)));
                lock (Received)
                    Received.Add((request, body));
                var status = _answers.Count > 1 ? _answers.Dequeue() : _answers.Peek();
                return new HttpResponseMessage(status);
            }
        }

        private readonly TaskCompletionSource<(bool success, string message, HttpStatusCode status, INotification notification)> _outcome =
            new TaskCompletionSource<(bool, string, HttpStatusCode, INotification)>();

        private static IConfiguration Config(params (string key, string value)[] extra)
        {
            var settings = new Dictionary<string, string>
            {
                { "ServiceGatewayEndpoint", "http://127.0.0.1:5100/" },
                { "EmailServiceEndpoint", "email" },
                { "SMSServiceEndpoint", "sms" },
                { ConfigurationKeys.DefaultWorkerSleepMilliseconds, "10" },
                { ConfigurationKeys.WorkerSleepTimerBackOffMultiplier, "2" },
                { ConfigurationKeys.MaxWorkerSleepTimerMilliseconds, "40" }
            };
            foreach (var (key, value) in extra)
                settings[key] = value;
            return new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
        }

        /// <summary>
        /// Wires the pipeline as 036's EmailHandler does.
        /// </summary>
        private static NotificationService Service(Gateway gateway, IConfiguration config)
        {
            var authentication = new ServiceAuthentication();
            authentication.SetCredentials("test-key");
            var http = new NotificationHttpService(config, new HttpClient(gateway), authentication);
            var queue = new NotificationQueue<INotification>(config);
            var worker = new NotificationWorker(queue, config, http);
            return new NotificationService(config, queue, worker, CancellationToken.None);
        }

        private static NotificationDataDictionary Data()
        {
            var data = new NotificationDataDictionary();
            data.Add("UserName", "Jo");
            return data;
        }

        private IBuilder Email(NotificationService service, params string[] recipients)
        {
            return service.EmailNotification
                .WithCustomerIdentifier("customer-1")
                .WithLanguageIso("en")
                .WithTemplate("door-forced")
                .WithRecipients(recipients)
                .WithData(Data())
                .WithOnSuccess((n, ok, message, status) => _outcome.TrySetResult((ok, message, status, n)))
                .WithOnFail((n, ok, message, status) => _outcome.TrySetResult((ok, message, status, n)));
        }

        private (bool success, string message, HttpStatusCode status, INotification notification) Outcome()
        {
            Assert.True(_outcome.Task.Wait(TimeSpan.FromSeconds(10)), "no callback from the worker");
            return _outcome.Task.Result;
        }

        [Fact]
        public async Task Email_IsQueuedAndPostedToTheGateway()
        {
            var gateway = new Gateway(HttpStatusCode.Accepted);
            var service = Service(gateway, Config());

            Assert.True(await Email(service, "jo@example.com").SendAsync());

            var outcome = Outcome();
            Assert.True(outcome.success);
            Assert.Equal(NotificationStatusEnum.SentToProvider, outcome.notification.Status);
            var (request, body) = gateway.Received.Single();
            Assert.Equal("http://127.0.0.1:5100/email", request.RequestUri.ToString());
            Assert.Equal("test-key", request.Headers.GetValues("Authorization").Single());
            Assert.Equal("customer-1", request.Headers.GetValues("X-Zalleren-CustomerId").Single());
            Assert.Contains("\"to\":[\"jo@example.com\"]", body);
            Assert.Contains("\"template\":\"door-forced\"", body);
            Assert.Contains("\"username\":\"Jo\"", body);
        }

        [Fact]
        public async Task Sms_GoesToTheSmsEndpointWithItsCountryCode()
        {
            var gateway = new Gateway(HttpStatusCode.OK);
            var service = Service(gateway, Config());

            await ((ISmsBuilder)service.SMSNotification.WithCountryCode("44"))
                .WithCustomerIdentifier("customer-1").WithLanguageIso("en").WithTemplate("alarm")
                .WithRecipients(new[] { "+447700900123" }).WithData(Data())
                .WithOnSuccess((n, ok, m, s) => _outcome.TrySetResult((ok, m, s, n)))
                .SendAsync();

            Assert.True(Outcome().success);
            var (request, body) = gateway.Received.Single();
            Assert.Equal("http://127.0.0.1:5100/sms", request.RequestUri.ToString());
            Assert.Contains("\"ToCountryCode\":\"44\"", body);
        }

        [Fact]
        public async Task RetryableAnswer_IsSentAgainUntilTheGatewayTakesIt()
        {
            var gateway = new Gateway(HttpStatusCode.BadGateway, (HttpStatusCode)429, HttpStatusCode.OK);
            var service = Service(gateway, Config());

            await Email(service, "jo@example.com").SendAsync();

            Assert.True(Outcome().success);
            Assert.Equal(3, gateway.Received.Count);
        }

        [Fact]
        public async Task RefusedAnswer_IsReportedAsFailedWithoutRetry()
        {
            var gateway = new Gateway(HttpStatusCode.BadRequest);
            var service = Service(gateway, Config());

            await Email(service, "jo@example.com").SendAsync();

            var outcome = Outcome();
            Assert.False(outcome.success);
            Assert.Equal("Bad Request", outcome.message);
            Assert.Equal(NotificationStatusEnum.Failed, outcome.notification.Status);
            Assert.Single(gateway.Received);
        }

        [Fact]
        public async Task SameNotificationTwiceWithinTheDebounceTime_IsRefused()
        {
            // The gateway holds the first message, so the second stays queued.
            var gateway = new Gateway(HttpStatusCode.OK);
            gateway.Open.Reset();
            var service = Service(gateway, Config(("ProcessingSettings:DebounceTimeThreshold", "60000")));
            await Email(service, "first@example.com").SendAsync();
            Assert.True(gateway.Entered.Wait(TimeSpan.FromSeconds(10)));
            await Email(service, "a@example.com", "b@example.com").SendAsync();

            await Assert.ThrowsAsync<InvalidOperationException>(() => Email(service, "b@example.com", "a@example.com").SendAsync());
            gateway.Open.Set();
        }

        [Fact]
        public void FullQueue_RefusesMore()
        {
            var queue = new NotificationQueue<INotification>(Config(("Notification:Queue:Capacity", "1")));
            queue.Enqueue(new Dtos.EmailNotificationDto());

            Assert.Throws<QueueCapacityReachedException>(() => queue.Enqueue(new Dtos.EmailNotificationDto()));
        }

        public static IEnumerable<object[]> IncompleteMessages()
        {
            yield return new object[] { (Func<IBuilder, IBuilder>)(b => b.WithCustomerIdentifier(" ")), typeof(MissingCustomerIdentifierException) };
            yield return new object[] { (Func<IBuilder, IBuilder>)(b => b.WithTemplate(null)), typeof(MissingTemplateException) };
            yield return new object[] { (Func<IBuilder, IBuilder>)(b => b.WithLanguageIso("")), typeof(MissingLanguageConfigurationException) };
            yield return new object[] { (Func<IBuilder, IBuilder>)(b => b.WithData(null)), typeof(MissingDataException) };
            yield return new object[] { (Func<IBuilder, IBuilder>)(b => b.WithRecipients(new string[0])), typeof(MissingRecipientsException) };
            yield return new object[] { (Func<IBuilder, IBuilder>)(b => b.WithRecipients(new[] { "Jo <jo@example.com>" })), typeof(InvalidRecipientException) };
            yield return new object[] { (Func<IBuilder, IBuilder>)(b => b.WithRecipients(new[] { "a@example.com", "b@example.com", "c@example.com" })), typeof(TooManyRecipientsException) };
        }

        [Theory]
        [MemberData(nameof(IncompleteMessages))]
        public async Task Email_MissingOrWrongParts_IsRefusedBeforeQueueing(Func<IBuilder, IBuilder> spoil, Type expected)
        {
            var gateway = new Gateway(HttpStatusCode.OK);
            var service = Service(gateway, Config((ConfigurationKeys.MaxRecipients, "2")));

            var error = await Record.ExceptionAsync(() => spoil(Email(service, "jo@example.com")).SendAsync());

            Assert.IsType(expected, error);
            Assert.Empty(gateway.Received);
        }

        [Fact]
        public void Data_KeysOfAnyValueAreLowercased_AndAMissingKeyIsNotFound()
        {
            var data = Data();
            data.Add("DoorId", 7);

            Assert.True(data.ContainsKey("doorid"));
            Assert.Equal(7, data["DOORID"]);
            Assert.Equal(false, data.TryGetValue("Missing", out var value));
            Assert.Null(value);
        }

        [Fact]
        public void EqualNotifications_CountOnceInAHashSet()
        {
            Dtos.EmailNotificationDto Dto(params string[] to) =>
                new Dtos.EmailNotificationDto { To = to, Body = new Dtos.BaseNotificationBodyDto { Template = "door-forced", Data = Data() } };

            Assert.Single(new HashSet<INotification> { Dto("a@example.com", "b@example.com"), Dto("b@example.com", "a@example.com") });
        }

        [Theory]
        [InlineData("447700900123", typeof(MissingCountryCodeException))]
        [InlineData("+44+7700900123", typeof(MissingCountryCodeException))]
        [InlineData("+44 7700 900123", typeof(InvalidRecipientException))]
        public async Task Sms_NumberWithoutExactlyOneLeadingCountryCode_IsRefused(string number, Type expected)
        {
            var service = Service(new Gateway(HttpStatusCode.OK), Config());

            var error = await Record.ExceptionAsync(() => service.SMSNotification
                .WithCustomerIdentifier("customer-1").WithLanguageIso("en").WithTemplate("alarm")
                .WithRecipients(new[] { number }).WithData(Data()).SendAsync());

            Assert.IsType(expected, error);
        }
    }
}
