/*
 * Calls PaPermissionLevel.VerifyRequestMessage on bare messages that hold only a method name and
 * checks what comes back: the same message, a message carrying the ticket, or null for a method
 * outside the login set.
 */
using System;
using System.Collections;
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
            // __MethodName is the only property set on the message.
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

            // The ticket travels on the returned message under PaPermissionBearer, so later sinks
            // can read it.
            Assert.Equal(ticket, verified.Properties["PaPermissionBearer"]);
        }

        [Fact]
        public void TicketRefusesOtherMethodsFromAnUnlistedProgram()
        {
            Assert.Null(PaPermissionLevel.VerifyRequestMessage(Call("OpenDoor"), Guid.NewGuid(), true));
        }
    }
}
