using System;
using System.Collections.Generic;
using System.Reflection;
using SqlServerStandIn;
using Xunit;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using Zalleren.Remoting.Engine;

namespace Zalleren.Net2.OemClientLibrary.Tests
{
    /// <summary>
    /// The status the engine writes for a ticket holding one event of a monitored ACU
    /// (EngineStatus, as RemotingLayer.ViewServerStatus returns it), read by the client's heartbeat
    /// callback. The remoting layer is TypedSetTests' stand-in: a logged-on client's calls don't
    /// reach the published RemotingLayer in this build (the channel refuses ticketed calls from
    /// an AppDomain not on its list of names).
    /// </summary>
    public class MonitoredEventTests
    {
        private const BindingFlags Member = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void AnEventOfAMonitoredAcuInTheEnginesStatusIsRaisedAsNet2AccessEvent()
        {
            using var sql = new TdsServer(0);
            sql.Start();
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + sql.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
            var evt = new Net2DbEvent { Addrs = 1234567, EventType = Net2EventTypes.AccessEvent, CardNumber = 4242, EventId = 77 };
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["RegisterDeviceInterest"] = true,
                ["ViewServerStatus"] = EngineStatus.GetStatus(DateTime.Now, "host1", new List<INet2Notify> { evt })
            });
            // What the constructor sets up, which ServerReplies.Client skips.
            typeof(OemClient).GetField("_monitoredAcus", Member).SetValue(client, new Dictionary<uint, Guid>());
            typeof(OemClient).GetField("_monitoredStatusAcus", Member).SetValue(client, new Dictionary<uint, Guid>());
            typeof(OemClient).GetField("_deviceInterests", Member).SetValue(client, new EventDrivenList<Guid>());
            IEventView seen = null;
            client.Net2AccessEvent += (sender, e) => seen = e;

            Assert.True(client.MonitorAcu(1234567));
            // The call ClientHeartBeat makes for a logged-on client.
            typeof(OemClient).GetMethod("GetServerInfo", Member).Invoke(client, null);

            Assert.Equal("host1", client.ServerHostName);
            Assert.NotNull(seen);
            Assert.Equal(1234567, seen.Address);
            Assert.Equal(evt.EventTypeAsInt, seen.EventType);
            Assert.Equal(4242, seen.CardNumber);
            Assert.Equal(77, seen.EventId);
        }
    }
}
