using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;
using Xunit;
using Zalleren.Comms.HttpMessage;
using Zalleren.Comms.HttpMessage.Routes;
using Zalleren.Comms.ServiceBusMessageResponse.Adapters;

namespace Zalleren.Comms.ServiceBusMessageResponse.Tests
{
    public class ServiceBusTests
    {
        public class Notification
        {
            public string Text { get; set; }
        }

        private readonly JsonSerializer _serializer = new JsonSerializer(new Newtonsoft.Json.JsonSerializer());

        // Each test has its own queues on the in-process bus.
        private static string Queue(string name) =>
            "Endpoint=sb://localhost/;SharedAccessKeyName=test;SharedAccessKey=x;EntityPath=" + name + Guid.NewGuid().ToString("N");

        [Fact]
        public async Task PublishedMessageReachesTheQueueProcessor()
        {
            var queue = Queue("notifications");
            var received = new TaskCompletionSource<Notification>();
            var processor = new ServiceBusQueueProcessor<Notification>(_serializer,
                QueueClient.CreateFromConnectionString(queue).AsAdapter(),
                new MessageProcessorAction<Notification>(n => received.TrySetResult(n)));
            var stop = new CancellationTokenSource();
            var run = processor.RunAsync(stop.Token);

            await new ServiceBusQueuePublisher<Notification>(_serializer, QueueClient.CreateFromConnectionString(queue).AsAdapter())
                .SendMessageAsync(new Notification { Text = "door opened" });

            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
            Assert.Equal("door opened", received.Task.Result.Text);
            stop.Cancel();
            await run;
        }

        [Fact]
        public async Task RequestIsAnsweredOnItsReplySession()
        {
            var requests = Queue("requests");
            var responses = Queue("responses");
            var routes = new RouteTable();
            routes.AddRouteFunction<string>(Verb.GET, "doors/:id", m => Task.FromResult<object>("door " + m.UriParams["id"]));
            var server = new ServiceBusMessageResponseServer<HttpRequest, HttpResponse>(_serializer,
                QueueClient.CreateFromConnectionString(requests, ReceiveMode.ReceiveAndDelete).AsAdapter(),
                QueueClient.CreateFromConnectionString(responses).AsAdapter(),
                new RouteTableMessageProcessor(_serializer, routes, new ServiceContext()),
                new FuncCommsExceptionHandler(ex => true));
            var stop = new CancellationTokenSource();
            var run = server.RunAsync(stop.Token);

            var request = new BrokeredMessage(new MemoryStream(Encoding.UTF8.GetBytes(
                _serializer.SerializeObject(new HttpRequest { Verb = Verb.GET, Uri = "doors/3" })))) { ReplyToSessionId = "reply-1" };
            await QueueClient.CreateFromConnectionString(requests).SendAsync(request);

            var session = await QueueClient.CreateFromConnectionString(responses).AcceptMessageSessionAsync("reply-1", TimeSpan.FromSeconds(1));
            var ack = await session.ReceiveAsync(TimeSpan.FromSeconds(10));
            var chunk = await session.ReceiveAsync(TimeSpan.FromSeconds(10));
            stop.Cancel();
            await run;

            Assert.Equal("true", ack.Properties["ack"]);
            Assert.Equal("true", chunk.Properties["lastofsession"]);
            var response = _serializer.DeserializeObject<HttpResponse>(chunk.GetBody<Stream>());
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("\"door 3\"", response.Body);
        }

        [Fact]
        public async Task ClientGetsTheReplyCollectedFromItsSession()
        {
            var requests = Queue("requests");
            var responses = Queue("responses");
            var client = new ServiceBusMessageResponseClient<Notification, Notification>(_serializer,
                QueueClient.CreateFromConnectionString(requests).AsAdapter(),
                QueueClient.CreateFromConnectionString(responses).AsAdapter());

            // The far side, as the server answers: an acknowledgement, then the reply in UTF-8 chunks, the last one marked.
            var responder = Task.Run(async () =>
            {
                var request = await QueueClient.CreateFromConnectionString(requests, ReceiveMode.ReceiveAndDelete).ReceiveAsync(TimeSpan.FromSeconds(10));
                var text = new StreamReader(request.GetBody<Stream>()).ReadToEnd().Replace("hello", "hello back");
                var replies = QueueClient.CreateFromConnectionString(responses);
                var ack = new BrokeredMessage { SessionId = request.ReplyToSessionId };
                ack.Properties["ack"] = "true";
                await replies.SendAsync(ack);
                for (var i = 0; i < text.Length; i += 10)
                {
                    var chunk = new BrokeredMessage(new MemoryStream(Encoding.UTF8.GetBytes(text.Substring(i, Math.Min(10, text.Length - i))))) { SessionId = request.ReplyToSessionId };
                    if (i + 10 >= text.Length) chunk.Properties["lastofsession"] = "true";
                    await replies.SendAsync(chunk);
                }
            });

            var reply = await client.SendMessageAsync(new Notification { Text = "hello" });
            await responder;

            Assert.Equal("hello back", reply.Text);
        }

        [Fact]
        public async Task ClientGetsTheReplyOfTheServer()
        {
            var requests = Queue("requests");
            var responses = Queue("responses");
            var server = new ServiceBusMessageResponseServer<Notification, Notification>(_serializer,
                QueueClient.CreateFromConnectionString(requests, ReceiveMode.ReceiveAndDelete).AsAdapter(),
                QueueClient.CreateFromConnectionString(responses).AsAdapter(),
                new MessageResponseProcessorFunc<Notification, Notification>(n => new Notification { Text = n.Text + " back" }),
                new FuncCommsExceptionHandler(ex => true));
            var stop = new CancellationTokenSource();
            var run = server.RunAsync(stop.Token);
            var client = new ServiceBusMessageResponseClient<Notification, Notification>(_serializer,
                QueueClient.CreateFromConnectionString(requests).AsAdapter(),
                QueueClient.CreateFromConnectionString(responses).AsAdapter());

            var reply = await client.SendMessageAsync(new Notification { Text = "hello" });
            stop.Cancel();
            await run;

            Assert.Equal("hello back", reply.Text);
        }

        [Fact]
        public async Task ClientWithNoServerGetsATransientFailure()
        {
            var client = new ServiceBusMessageResponseClient<Notification, Notification>(_serializer,
                QueueClient.CreateFromConnectionString(Queue("requests")).AsAdapter(),
                QueueClient.CreateFromConnectionString(Queue("responses")).AsAdapter(), serverNotAvailableTimeoutMs: 200);

            await Assert.ThrowsAsync<TransientCommsException>(() => client.SendMessageAsync(new Notification()));
        }

        private sealed class FailingQueue : IQueueClient
        {
            public Exception Failure;
            public ReceiveMode Mode => ReceiveMode.PeekLock;
            public int PrefetchCount { get; set; }
            public Task SendAsync(IBrokeredMessage message) => throw Failure;
            public Task<IMessageSession> AcceptMessageSessionAsync(string sessionId, TimeSpan serverWaitTime) => throw Failure;
            public Task<IEnumerable<IBrokeredMessage>> ReceiveBatchAsync(int messageCount) => throw Failure;
            public Task<IBrokeredMessage> ReceiveAsync() => throw Failure;
            public Task<IBrokeredMessage> ReceiveAsync(TimeSpan serverWaitTime) => throw Failure;
            public void Close() { }
        }

        private sealed class Received : IBrokeredMessage
        {
            public bool Completed;
            public Exception CompleteFailure;
            public string MessageId { get; set; }
            public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
            public string SessionId { get; set; }
            public TimeSpan TimeToLive { get; set; }
            public string ReplyToSessionId { get; set; }
            public T GetBody<T>() => (T)(object)new MemoryStream(Encoding.UTF8.GetBytes("{\"Text\":\"door opened\"}"));
            public void Complete() => Completed = CompleteFailure == null ? true : throw CompleteFailure;
        }

        // A peek-lock queue holding one message; later receives find nothing.
        private sealed class OneMessageQueue : IQueueClient
        {
            public IBrokeredMessage Message;
            public ReceiveMode Mode => ReceiveMode.PeekLock;
            public int PrefetchCount { get; set; }
            public Task SendAsync(IBrokeredMessage message) => throw new NotSupportedException();
            public Task<IMessageSession> AcceptMessageSessionAsync(string sessionId, TimeSpan serverWaitTime) => throw new NotSupportedException();
            public Task<IEnumerable<IBrokeredMessage>> ReceiveBatchAsync(int messageCount) => throw new NotSupportedException();
            public Task<IBrokeredMessage> ReceiveAsync(TimeSpan serverWaitTime) => ReceiveAsync();
            public void Close() { }

            public async Task<IBrokeredMessage> ReceiveAsync()
            {
                var message = Interlocked.Exchange(ref Message, null);
                if (message == null) await Task.Delay(20);
                return message;
            }
        }

        [Fact]
        public async Task MessageWhoseProcessingFailsIsNotCompletedInPeekLockMode()
        {
            var message = new Received();
            var failed = new TaskCompletionSource<CommsException>();
            var processor = new ServiceBusQueueProcessor<Notification>(_serializer, new OneMessageQueue { Message = message },
                new MessageProcessorAction<Notification>((Action<Notification>)(n => throw new InvalidDataException(n.Text))),
                new FuncCommsExceptionHandler(ex => failed.TrySetResult(ex)));
            var stop = new CancellationTokenSource();
            var run = processor.RunAsync(stop.Token);

            Assert.Same(failed.Task, await Task.WhenAny(failed.Task, Task.Delay(10000)));
            stop.Cancel();
            await run;

            Assert.IsType<InvalidDataException>(failed.Task.Result.InnerException);
            Assert.False(message.Completed);
        }

        [Fact]
        public async Task FailedCompletionGoesToTheHandlerAndTheLoopReceivesOn()
        {
            var lockLost = new MessagingException("lock lost");
            var failed = new TaskCompletionSource<CommsException>();
            var second = new TaskCompletionSource<bool>();
            var queue = new OneMessageQueue { Message = new Received { CompleteFailure = lockLost } };
            var processor = new ServiceBusQueueProcessor<Notification>(_serializer, queue,
                new MessageProcessorAction<Notification>(n => { if (failed.Task.IsCompleted) second.TrySetResult(true); }),
                new FuncCommsExceptionHandler(ex => failed.TrySetResult(ex)));
            var stop = new CancellationTokenSource();
            var run = processor.RunAsync(stop.Token);

            Assert.Same(failed.Task, await Task.WhenAny(failed.Task, run, Task.Delay(10000)));
            queue.Message = new Received();
            Assert.Same(second.Task, await Task.WhenAny(second.Task, run, Task.Delay(10000)));
            stop.Cancel();
            await run;

            Assert.Same(lockLost, failed.Task.Result.InnerException);
        }

        public static IEnumerable<object[]> Failures => new[]
        {
            new object[] { new MessagingEntityNotFoundException("q"), typeof(ServiceBusConfigurationException) },
            new object[] { new MessageSizeExceededException("big"), typeof(ServiceBusConfigurationException) },
            new object[] { new ServerBusyException("busy"), typeof(TransientCommsException) },
            new object[] { new MessagingException("other"), typeof(CommsException) }
        };

        [Theory]
        [MemberData(nameof(Failures))]
        public async Task BusFailureBecomesACommsException(Exception failure, Type expected)
        {
            var publisher = new ServiceBusQueuePublisher<Notification>(_serializer, new FailingQueue { Failure = failure });

            var ex = await Assert.ThrowsAnyAsync<CommsException>(() => publisher.SendMessageAsync(new Notification()));

            Assert.IsType(expected, ex);
            Assert.Same(failure, ex.InnerException);
        }
    }
}
