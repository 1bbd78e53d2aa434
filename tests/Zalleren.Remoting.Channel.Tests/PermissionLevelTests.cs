using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using Xunit;
using Zalleren.RemotingLayer.Channel;

namespace Zalleren.Remoting.Channel.Tests
{
    public class PermissionLevelTests
    {
        private class Msg : IMessage
        {
            public IDictionary Properties { get; } = new Hashtable();
        }

        private static IMessage Call(string method)
        {
            var m = new Msg();
            m.Properties["__MethodName"] = method;
            return m;
        }

        [Fact]
        public void NoTicketPassesTheMessageUnchanged()
        {
            IMessage m = Call("OpenDoor");
            Assert.Same(m, PaPermissionLevel.VerifyRequestMessage(m, Guid.Empty, true));
        }

        [Fact]
        public void TicketAllowsLoginMethodsAndCarriesTheBearer()
        {
            Guid ticket = Guid.NewGuid();
            IMessage verified = PaPermissionLevel.VerifyRequestMessage(Call("LoginUser"), ticket, true);

            Assert.Equal(ticket, verified.Properties["PaPermissionBearer"]);
        }

        [Fact]
        public void TicketRefusesOtherMethodsFromAnUnlistedProgram()
        {
            Assert.Null(PaPermissionLevel.VerifyRequestMessage(Call("OpenDoor"), Guid.NewGuid(), true));
        }

        [Fact]
        public void FinalizingAnAbandonedFormatterSinkKeepsTheChannelLoggedIn()
        {
            var channel = new PaxClientChannel(new Dictionary<string, object> { ["ChannelGuid"] = Guid.NewGuid() }, null);
            var login = new PaPermissionLevel { UserTicket = Guid.NewGuid(), HasAuthenticatedOk = true };
            ((PaxChannelData)channel.ChannelData).ClientPermissions = login;

            // What the garbage collector runs for a sink whose proxy was dropped, while other sinks share the login.
            var abandoned = new PaxClientFormatterSink(null, channel);
            typeof(PaxClientFormatterSink).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(abandoned, null);

            Assert.True(login.HasAuthenticatedOk);
            Assert.NotEqual(Guid.Empty, login.UserTicket);
        }
    }
}
