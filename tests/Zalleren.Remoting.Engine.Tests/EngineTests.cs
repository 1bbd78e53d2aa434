using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using log4net;
using log4net.Appender;
using log4net.Config;
using System.Runtime.Remoting.Messaging;
using System.Reflection;
using System.Timers;
using Net2OnlineLibrary;
using Xunit;
using Zalleren.Net2.CommsServerUtils;
using Constants = Zalleren.Remoting.UserManagement.Constants;
using Zalleren.Remoting.Engine;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.Remoting.UserManagement;
using Zalleren.RemotingLayer.Channel;

namespace Zalleren.Remoting.Engine.Tests
{
    public class EngineTests
    {
        private class Msg : IMessage
        {
            public IDictionary Properties { get; } = new Hashtable();
        }

        private class Next : IMessageSink
        {
            public IMessage Received;
            public IMessage SyncProcessMessage(IMessage msg) { Received = msg; return msg; }
            public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink) { Received = msg; return null; }
            public IMessageSink NextSink => null;
        }

        private static Msg Call(string method, IPermissionLevel user = null)
        {
            var m = new Msg();
            m.Properties[Constants.Message.MethodNameKey] = method;
            if (user != null) m.Properties[Constants.Message.ClientUserKey] = user;
            return m;
        }

        [Fact]
        public void EngineStartThroughRemotingLayerRunsUntilTheSqlServiceCheck()
        {
            // As EngineSingleton.Start: the engine authenticates as user -1 through Permissions and
            // calls StartEngine with its permissions over the IPC channel into RemotingLayer's
            // VerifyPermissions context. The engine manager starts and stops at the SQL service
            // check: Mono's ServiceController is not implemented.
            var log = new MemoryAppender();
            BasicConfigurator.Configure(log);
            var ipc = new IpcChannel(new Dictionary<string, object> { ["portName"] = "PabChannelTest", ["name"] = "NCPabChannelTest" }, null, new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
            ChannelServices.RegisterChannel(ipc, false);
            try
            {
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(Permissions), "NCPabPermissions", WellKnownObjectMode.Singleton);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemotingLayer), "NCPabRemotingLayer", WellKnownObjectMode.Singleton);
                var layer = (RemotingLayer)Activator.GetObject(typeof(RemotingLayer), "ipc://PabChannelTest/NCPabRemotingLayer");
                var permissions = (Permissions)Activator.GetObject(typeof(Permissions), "ipc://PabChannelTest/NCPabPermissions");
                var perms = (PaPermissionLevel)permissions.AuthenticateUser(Permissions.EngineUserId, typeof(EngineSingleton).FullName);

                Assert.False(layer.StartEngine(perms));
                Assert.Equal(new[] { "Starting Net2 Remoting Engine", "Attempting to start Net2 SQL Server", "Waiting for MSSQL$Net2 service" },
                    log.GetEvents().Where(e => e.LoggerName == typeof(EngineManager).FullName).Select(e => e.RenderedMessage));
                Assert.Contains(log.GetEvents(), e => e.LoggerName == typeof(RemotingLayer).FullName && e.ExceptionObject is NotImplementedException);
            }
            finally
            {
                ChannelServices.UnregisterChannel(ipc);
                LogManager.ResetConfiguration();
            }
        }

        private class Echo : MarshalByRefObject
        {
            public string TypeOf(object argument) => argument.GetType().Name;
        }

        [Fact]
        public void EnginesIpcChannelTakesItsPermissionsButNoDelegate()
        {
            typeof(EngineSingleton).GetMethod("ConnectToIpcChannel", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            try
            {
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(Echo), "EchoTest", WellKnownObjectMode.Singleton);
                var echo = (Echo)Activator.GetObject(typeof(Echo), "ipc://PabChannel/EchoTest");

                // What the engine passes to StartEngine and Dispose over this channel is read as before.
                Assert.Equal(nameof(PaPermissionLevel), echo.TypeOf(new PaPermissionLevel { AllowableMethods = new Dictionary<string, int> { ["StartEngine"] = 1 } }));
                Assert.Throws<System.Security.SecurityException>(() => echo.TypeOf(new Action(() => { })));
            }
            finally
            {
                typeof(EngineSingleton).GetMethod("DisconnectIpcChannel", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
        }

        [Fact]
        public void PermissionsPassedAsArgumentCountOnlyWhenPermissionsIssuedThem()
        {
            var forged = new PaPermissionLevel { UserTicket = Guid.NewGuid(), HasAuthenticatedOk = true, AllowableMethods = new Dictionary<string, int> { ["StartEngine"] = 1 } };
            var issued = (PaPermissionLevel)new Permissions().AuthenticateUser(Permissions.EngineUserId, typeof(EngineSingleton).FullName);
            var layer = new RemotingLayer();

            // Refused by the object sink: its reply is no return message, so the proxy can't read it.
            Assert.Throws<InvalidCastException>(() => layer.StartEngine(forged));
            // Let through: the start then stops at the SQL service check (not implemented under Mono).
            Assert.False(layer.StartEngine(issued));
        }

        [Fact]
        public void OnlyTheEngineAuthenticatesAsUserMinusOne()
        {
            var permissions = new Permissions();

            var engine = permissions.AuthenticateUser(Permissions.EngineUserId, typeof(EngineSingleton).FullName);
            var other = permissions.AuthenticateUser(Permissions.EngineUserId, "SomeOtherCaller");

            Assert.True(engine.HasAuthenticatedOk);
            Assert.True(engine.AllowableMethods.ContainsKey("StartEngine"));
            Assert.NotEqual(Guid.Empty, engine.UserTicket);
            Assert.False(other.HasAuthenticatedOk);
            Assert.Empty(other.AllowableMethods);
        }

        [Theory]
        [InlineData("GetAllUsers", false, true)]
        [InlineData("OpenDoor", false, false)]
        [InlineData("OpenDoor", true, true)]
        public void ObjectSinkPassesOnlyPermittedCalls(string method, bool permitted, bool passes)
        {
            var user = new PaPermissionLevel { UserDisplayName = "op", AllowableMethods = new Dictionary<string, int>() };
            if (permitted) user.AllowableMethods[method] = 1;
            var next = new Next();

            IMessage reply = new VerifyPermsObjectContextSink(next).SyncProcessMessage(Call(method, user));

            Assert.Equal(passes, next.Received != null);
            Assert.Equal(!passes, reply.Properties.Contains(Constants.Message.InsufficientPermMsgKey));
        }

        [Fact]
        public void ServerSinkRefusesAnUnknownTicket()
        {
            var next = new Next();
            var msg = Call("OpenDoor");
            msg.Properties[Constants.Message.ClientGuidKey] = Guid.NewGuid();

            new VerifyPermsServerContextSink(new Dictionary<Guid, IPermissionLevel>(), next).SyncProcessMessage(msg);

            Assert.Null(next.Received);
            Assert.Equal(Constants.Message.NotLoggedInMsgValue, msg.Properties[Constants.Message.NotLoggedInMsgKey]);
        }

        [Fact]
        public void ServerSinkPassesACallWithoutTicket()
        {
            var next = new Next();

            new VerifyPermsServerContextSink(new Dictionary<Guid, IPermissionLevel>(), next).SyncProcessMessage(Call("GetAllUsers"));

            Assert.NotNull(next.Received);
        }

        [Fact]
        public void ACallWithANullArgumentConvertsToAMethodCall()
        {
            var call = new MethodCall(new[]
            {
                new Header("__Uri", "/NCPabRemotingLayer"),
                new Header("__MethodName", "UpdateStaffCategories"),
                new Header("__TypeName", typeof(RemotingLayer).AssemblyQualifiedName),
                new Header("__MethodSignature", new[] { typeof(string) }),
                new Header("__Args", new object[] { null }),
            });

            MethodCall converted = new MessageWrapper(call).ConvertMessagePropertiesToMethodCall();

            Assert.Equal("UpdateStaffCategories", converted.MethodName);
            Assert.Null(converted.Args[0]);
        }

        [Fact]
        public void EachObjectAndEachCallerKeepTheirOwnObjectSink()
        {
            var property = new VerifyPermsProperty("VerifyPermissions");
            var op1 = new PaPermissionLevel { UserDisplayName = "op1", AllowableMethods = new Dictionary<string, int> { ["OpenDoor"] = 1 } };
            var op2 = new PaPermissionLevel { UserDisplayName = "op2", AllowableMethods = new Dictionary<string, int> { ["OpenDoor"] = 1 } };
            IPermissionLevel seenByOp1 = null;
            IMessageSink firstSink = null;
            firstSink = property.GetObjectSink(null, new Inside(msg =>
            {
                if (msg.Properties[Constants.Message.ClientUserKey] != op1) return;
                // op2's call is checked on another thread while op1's call runs.
                var other = new System.Threading.Thread(() => firstSink.SyncProcessMessage(Call("OpenDoor", op2)));
                other.Start();
                other.Join();
                seenByOp1 = property.GetPermLevelForCurrentUser();
            }));
            var second = new Next();

            property.GetObjectSink(null, second).SyncProcessMessage(Call("OpenDoor", op1));
            firstSink.SyncProcessMessage(Call("OpenDoor", op1));

            Assert.NotNull(second.Received);
            Assert.Same(op1, seenByOp1);
        }

        private class Inside : IMessageSink
        {
            private readonly Action<IMessage> _run;
            public Inside(Action<IMessage> run) { _run = run; }
            public IMessage SyncProcessMessage(IMessage msg) { _run(msg); return msg; }
            public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink) => null;
            public IMessageSink NextSink => null;
        }

        [Fact]
        public void AStatusPollForAnUnknownTicketReleasesTheLock()
        {
            // The object itself, not a proxy: ViewServerStatus is not open to a call without a user.
            var layer = (RemotingLayer)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(RemotingLayer));
            typeof(RemotingLayer).GetConstructor(Type.EmptyTypes).Invoke(layer, null);
            var rwLock = (System.Threading.ReaderWriterLock)typeof(RemotingLayer).GetField("_rwLock", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            Assert.Equal(string.Empty, layer.ViewServerStatus(Guid.NewGuid()));

            // Another caller (a registration or an event) can still take the lock.
            System.Threading.Tasks.Task.Run(() => { rwLock.AcquireWriterLock(100); rwLock.ReleaseLock(); }).Wait();
        }

        private static readonly Type Manager = typeof(EngineManager);
        private static object Field(string name) => Manager.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// Runs with a stored registration id too long for a URI, so fetching its settings fails
        /// at once (no network); afterwards the retry timer is disarmed and its handler removed.
        /// </summary>
        private static void WithFailingRegistration(Action run)
        {
            Manager.GetField("_net2OnlineRegistrationId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new string('r', 70000));
            var timer = (Timer)Field("_net2OnlineRetryTimer");
            var retry = (ElapsedEventHandler)Delegate.CreateDelegate(typeof(ElapsedEventHandler), Manager.GetMethod("OnNet2OnlineRetryTimerElapsedEvent", BindingFlags.NonPublic | BindingFlags.Static));
            try
            {
                run();
            }
            finally
            {
                timer.Stop();
                for (int i = 0; i < 5; i++) timer.Elapsed -= retry;
            }
        }

        [Fact]
        public void AFailedNet2OnlineRetryLeavesTheRetryTimerArmed()
        {
            WithFailingRegistration(() =>
            {
                var timer = (Timer)Field("_net2OnlineRetryTimer");
                timer.Interval = 15000;

                Manager.GetMethod("OnNet2OnlineRetryTimerElapsedEvent", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, null });

                Assert.True(timer.Enabled);
                Assert.Equal(15000, timer.Interval);
            });
        }

        [Theory]
        [InlineData(NotificationType.RegistrationSuccessful, "Creating Net2Online services...")]
        [InlineData(NotificationType.NET2_ONLINE_REGISTRATION_CANCELLED, "Stopping Net2Online services...")]
        public void RegistrationEventsReachTheEnginesNet2OnlineServers(NotificationType type, string logged)
        {
            var log = new MemoryAppender();
            BasicConfigurator.Configure(log);
            var handler = (Net2OnlineRegistrationEventHandler)Delegate.CreateDelegate(typeof(Net2OnlineRegistrationEventHandler),
                Manager.GetMethod("_net2Online_Net2OnlineNotification", BindingFlags.NonPublic | BindingFlags.Static));
            Net2OnlineFunctions.Net2OnlineRegistrationEvent += handler;
            try
            {
                WithFailingRegistration(() => Net2OnlineFunctions.OnNet2OnlineRegistrationEvent(new Net2OnlineRegistrationEventArgs(type, new string('r', 70000))));

                Assert.Contains(log.GetEvents(), e => e.RenderedMessage == logged);
            }
            finally
            {
                Net2OnlineFunctions.Net2OnlineRegistrationEvent -= handler;
                LogManager.ResetConfiguration();
            }
        }

        private class Runnable : Zalleren.Comms.IRunnable
        {
            public System.Threading.CancellationToken Token;
            public System.Threading.Tasks.Task RunAsync(System.Threading.CancellationToken token) { Token = token; return System.Threading.Tasks.Task.CompletedTask; }
        }

        private static void SetField(string name, object value) => Manager.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

        [Fact]
        public void Net2OnlineServersStartedAgainAfterADisconnectRunOnALiveToken()
        {
            // The settings can't be fetched here, so the Network notification restarts the server that exists.
            var server = new Runnable();
            var notify = Manager.GetMethod("_net2Online_Net2OnlineNotification", BindingFlags.NonPublic | BindingFlags.Static);
            SetField("_net2OnlineServer", server);
            try
            {
                WithFailingRegistration(() =>
                {
                    notify.Invoke(null, new object[] { new Net2OnlineRegistrationEventArgs(NotificationType.Disconnect, new string('r', 70000)) });
                    notify.Invoke(null, new object[] { new Net2OnlineRegistrationEventArgs(NotificationType.Network, new string('r', 70000)) });
                });

                Assert.False(server.Token.IsCancellationRequested);
            }
            finally
            {
                SetField("_net2OnlineServer", null);
            }
        }

        [Fact]
        public void StoppingTheServersWithoutNet2OnlineEndsTheLocalEventsServer()
        {
            // Roll Call's local events server runs until the token it was started with is cancelled.
            var token = ((System.Threading.CancellationTokenSource)Field("_cancellationTokenApi")).Token;
            SetField("_localWebAPIServer", new Zalleren.Net2.LocalWebApi.LocalWebApiServer("http://localhost:1"));
            SetField("_localEventsServer", new Zalleren.Net2.Net2Server.Events.EventsProxyServer(null));
            SetField("_runningLocalEventsServer", System.Threading.Tasks.Task.Delay(-1, token).ContinueWith(t => { }));
            try
            {
                var stop = System.Threading.Tasks.Task.Run(() => Manager.GetMethod("StopServers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));

                Assert.True(stop.Wait(5000));
            }
            finally
            {
                SetField("_localEventsServer", null);
                SetField("_runningLocalEventsServer", null);
            }
        }

        [Fact]
        public void StatusReportListsEachNotification()
        {
            var started = new DateTime(2020, 1, 2, 3, 4, 5);

            string empty = EngineStatus.GetStatus(started, "host1");
            string withEvents = EngineStatus.GetStatus(started, "host1", new List<INet2Notify>());

            Assert.Contains("<Net2AppHost>host1</Net2AppHost>", empty);
            Assert.Contains("<StartTime type=\"date\">01/02/2020 03:04:05</StartTime>", empty);
            Assert.Contains("<EventArray notes=\"Array of Net2EventValues\"><EngineQueue></EngineQueue></EventArray>", withEvents);
        }
    }
}
