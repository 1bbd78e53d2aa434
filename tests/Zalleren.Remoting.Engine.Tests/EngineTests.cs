using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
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
        public void EngineStartThroughRemotingLayerIsStoppedByTheObjectSink()
        {
            // The engine authenticates as user -1 and calls StartEngine on RemotingLayer. The call
            // enters RemotingLayer's VerifyPermissions context carrying no ClientUserKey (the
            // engine's permissions are an argument), so the object sink refuses StartEngine and
            // replies with a MessageWrapper, which the proxy cannot read as a return message.
            var perms = (PaPermissionLevel)new Permissions().AuthenticateUser(Permissions.EngineUserId, typeof(EngineSingleton).FullName);
            var layer = new RemotingLayer();

            Assert.True(perms.AllowableMethods.ContainsKey("StartEngine"));
            Assert.Throws<InvalidCastException>(() => layer.StartEngine(perms));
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
