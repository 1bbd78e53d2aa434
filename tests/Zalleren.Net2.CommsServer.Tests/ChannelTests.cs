/*
 * ChannelDouble is a RealProxy that poses as ICommsChannel. It answers the ID, the associated
 * ACUs, the pending messages and the firmware flag, and it records very urgent messages. Any other
 * call gets a default value. CommsChannelsTests add doubles to a CommsChannels and check the
 * message pump's event and the ACU scan. OccupancyManagementTests fill private fields of the
 * singleton by reflection and raise an ACU-online refresh. They then read the lock messages handed
 * to the double. Both classes share the "server" collection, so xUnit never runs them in parallel
 * with each other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Xunit;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer.Tests
{
    /// <summary>A channel of the set that holds given ACUs and records the very urgent messages it is handed.</summary>
    internal sealed class ChannelDouble : RealProxy
    {
        private readonly uint _id;
        public readonly ACUs Acus = new ACUs();
        public readonly List<Net2Message> Urgent = new List<Net2Message>();
        public bool UpdatingFirmware;

        /// <summary>
        /// Each listed address gets an ACU marked online, keyed by its address in Acus.
        /// </summary>
        public ChannelDouble(uint id, params uint[] onlineAcus) : base(typeof(ICommsChannel))
        {
            _id = id;
            foreach (uint address in onlineAcus)
            {
                var acu = new ACU(address, false);
                acu.SetOnline(true);
                Acus.Add(address, acu);
            }
        }

        public ICommsChannel Channel => (ICommsChannel)GetTransparentProxy();

        /// <summary>
        /// Every member call made through the transparent proxy arrives here as a message; property
        /// reads appear as get_ method names.
        /// </summary>
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
            // Starts from the type's default value (0 for uint, false for bool, null for
            // references and void), so callers of unhandled value-type members never receive null.
            object result = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
            switch (call.MethodName)
            {
                case "get_ID": result = _id; break;
                case "get_AssociatedACUs": result = Acus; break;
                case "get_PendingMessages": result = new Net2Messages(); break;
                case "get_UpdatingFirmware": result = UpdatingFirmware; break;
                // Locked because the code under test may hand messages over from its own thread.
                case "AddVeryUrgentMessage": lock (Urgent) Urgent.Add((Net2Message)call.Args[0]); break;
            }
            // No out arguments are returned; the call's logical context is passed back with the
            // result.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    [Collection("server")]
    public class CommsChannelsTests
    {
        // The server's OutstandingMsgsEvent handler tells the GUI about pending firmware updates and
        // configurations; the message pump reports after each pass.
        [Fact]
        public void The_message_pump_reports_outstanding_messages_and_a_firmware_update()
        {
            using (var channels = new CommsChannels())
            using (var raised = new ManualResetEventSlim())
            {
                var updating = new ChannelDouble(1) { UpdatingFirmware = true };
                channels.Add(1u, updating.Channel);
                // Starts at uint.MaxValue, so reading 0 afterwards proves the handler ran and set
                // it.
                uint outstanding = uint.MaxValue;
                channels.OutstandingMsgsEvent += (sender, e) => { outstanding = e.OutstandingMsgs; raised.Set(); };

                channels.StartMessagePump();

                // Waits up to ten seconds for the first pass of the pump to raise the event.
                Assert.True(raised.Wait(10000));
                Assert.Equal(0u, outstanding);
                // The true value comes from the double's UpdatingFirmware flag, read by the
                // collection through get_UpdatingFirmware.
                Assert.True(channels.UpdatingFirmware);
            }
        }

        // An ACU address with no known channel is found on the channel that holds it online.
        [Fact]
        public void A_scan_finds_the_channel_that_holds_the_ACU()
        {
            using (var channels = new CommsChannels())
            {
                // ACU 100 is online on channel 1 and ACU 200 on channel 2; neither address is in
                // the lookup yet.
                channels.Add(1u, new ChannelDouble(1, 100).Channel);
                channels.Add(2u, new ChannelDouble(2, 200).Channel);

                // The scan finds channel 2 and also records the mapping, which the next assertion
                // reads from the lookup.
                Assert.Equal(2u, channels.GetChannelByAddressWithScan(200).ID);
                Assert.Equal(2u, channels.CommsChannelIDLookupFromACUAddress[200]);
            }
        }
    }

    [Collection("server")]
    public class OccupancyManagementTests
    {
        private static void Set(string field, object value)
        {
            // GetField returns null for a wrong name, which fails here with a
            // NullReferenceException.
            typeof(OccupancyManagementSingleton).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(OccupancyManagementSingleton.Instance, value);
        }

        // An ACU coming online gets the lock state of both its readers: reader 1 leads into the In
        // area (not full), reader 2 into the Out area (full), as RefreshLocks sends them.
        [Fact]
        public void An_ACU_online_event_restricts_each_reader_by_the_area_it_leads_into()
        {
            var boundaries = new DataTable();
            boundaries.Columns.Add("Address", typeof(int));
            boundaries.Columns.Add("In", typeof(int));
            boundaries.Columns.Add("Out", typeof(int));
            // ACU 100's In side leads to area 5 and its Out side to area 6.
            boundaries.Rows.Add(100, 5, 6);
            var occupancy = new DataTable();
            occupancy.Columns.Add("AreaID", typeof(int));
            occupancy.Columns.Add("MaximumOccupancy", typeof(int));
            occupancy.Columns.Add("CurrentOccupancy", typeof(int));
            // Area 5 holds 3 of 10, so it is not full; area 6 holds 10 of 10, so it is full.
            occupancy.Rows.Add(5, 10, 3);
            occupancy.Rows.Add(6, 10, 10);

            using (var channels = new CommsChannels())
            {
                var channel = new ChannelDouble(1);
                channels.Add(1u, channel.Channel);
                // Maps ACU 100 to channel 1, so the lock messages for that ACU go to this double.
                channels.CommsChannelIDLookupFromACUAddress[100] = 1;
                try
                {
                    Set("_commsChannels", channels);
                    Set("_areaBoundries", boundaries);
                    Set("_occupancy", occupancy);
                    Set("_featureEnabled", true);
                    // Set only after the data fields are in place, so the refresh sees complete
                    // state.
                    Set("_running", true);

                    OccupancyManagementSingleton.Instance.RefreshACULockFromCache(new Net2Event(100u));
                }
                finally
                {
                    // Restored in finally so the shared singleton is left inactive and holds no
                    // channel for later tests, even if the refresh throws.
                    Set("_featureEnabled", false);
                    Set("_running", false);
                    Set("_commsChannels", null);
                }

                // Each message's first byte is read as the reader and its second as the lock
                // state: reader 1 gets 0 (area 5 not full), and reader 2 gets 1 (area 6 full).
                Assert.Equal(new[] { "1-0", "2-1" }, channel.Urgent.ConvertAll(m => m.Data[0] + "-" + m.Data[1]));
            }
        }
    }
}
