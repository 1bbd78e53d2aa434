using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

// The controller, its queues and the throttle are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalleren.Net2.OccurrenceController.Tests
{
    /// <summary>
    /// Interests registered as the remoting layer (070) does, events queued as the comms server
    /// does, and the throttle pass that 070's timer runs.
    /// </summary>
    public class FanOutTests
    {
        private readonly OccurrencePostBox _postBox = new OccurrencePostBox();
        private readonly OccurrenceRegistrar _registrar;
        private readonly Dictionary<Guid, List<INet2Notify>> _notifs = new Dictionary<Guid, List<INet2Notify>>();
        private readonly ReaderWriterLock _rwLock = new ReaderWriterLock();

        public FanOutTests()
        {
            _registrar = new OccurrenceRegistrar(new OccurrenceDistributor(_postBox));
            OccurrenceControllerSingleton.ConsumeINotify();
        }

        private DeviceInterest Register(Guid ticket, uint serialNo)
        {
            var interest = new DeviceInterest(ticket);
            interest.AddSearchCriterion(DeviceInterestCriteria.ByDeviceAddress, serialNo);
            interest.AddSearchCriterion(DeviceInterestCriteria.InterestInDeleted, false);
            Assert.True(_registrar.AddDeviceInterest(interest.InterestRequestXml, _notifs, _rwLock, 1));
            return interest;
        }

        private static Net2DbEvent Raise(uint serialNo)
        {
            var evt = new Net2DbEvent { Addrs = serialNo, SubAddrs = 1, CardNumber = 42 };
            OccurrenceControllerSingleton.Instance.AddNotification(evt);
            OccurrenceThrottle.Instance.ThrottleNotifyQueue();
            return evt;
        }

        [Fact]
        public void A_notification_reaches_the_subscriber_of_its_device()
        {
            var ticket = Guid.NewGuid();
            Register(ticket, 1001);

            var evt = Raise(1001);

            Assert.True(_notifs.ContainsKey(ticket));
            Assert.Equal(new INet2Notify[] { evt }, _postBox.CollectPostBoxContent(ticket));
            Assert.Empty(_postBox.CollectPostBoxContent(ticket));
        }

        [Fact]
        public void Only_interested_sessions_get_an_event_and_each_gets_one_copy()
        {
            Guid both = Guid.NewGuid(), other = Guid.NewGuid(), elsewhere = Guid.NewGuid();
            Register(both, 2001);
            Register(both, 2001);
            Register(other, 2001);
            Register(elsewhere, 2999);

            var evt = Raise(2001);

            Assert.Single(_postBox.CollectPostBoxContent(both));
            Assert.Single(_postBox.CollectPostBoxContent(other));
            Assert.Empty(_postBox.CollectPostBoxContent(elsewhere));
        }

        [Fact]
        public void A_session_whose_interests_are_removed_gets_nothing_more()
        {
            var ticket = Guid.NewGuid();
            var interest = Register(ticket, 3001);
            Raise(3001);

            Assert.True(_registrar.RemoveClientInterest(ticket));
            Raise(3001);

            Assert.Empty(_postBox.CollectPostBoxContent(ticket));
            Assert.False(_registrar.RemoveDeviceInterest(interest.InterestId));
        }

        [Theory]
        [InlineData("<DeviceInterest")]
        [InlineData("<DeviceInterest InterestId=\"x\" UserTicket=\"x\" />")]
        [InlineData("<DeviceInterest InterestId=\"00000000-0000-0000-0000-000000000001\" UserTicket=\"00000000-0000-0000-0000-000000000002\"><Criterion Name=\"0\" Value=\"-1\" /></DeviceInterest>")]
        public void A_malformed_request_is_refused_with_a_report(string xml)
        {
            Assert.False(_registrar.AddDeviceInterest(xml, _notifs, _rwLock, 1));
            Assert.NotEmpty(_registrar.LastValidationReport);
        }

        [Fact]
        public void A_criterion_given_a_value_of_the_wrong_type_makes_the_request_invalid()
        {
            var interest = new DeviceInterest(Guid.NewGuid());
            interest.AddSearchCriterion(DeviceInterestCriteria.BySerialNumber, "1001");
            interest.AddSearchCriterion(DeviceInterestCriteria.InterestInDeleted, false);

            Assert.False(interest.InterestRequestIsValid);
            Assert.Contains("String", interest.InterestRequestValidationReport);
        }

        [Fact]
        public void Criteria_narrow_the_match_and_unset_ones_accept_everything()
        {
            var interest = new Net2NotifyInterest(Guid.NewGuid());
            var evt = new Net2DbEvent { Addrs = 5, SubAddrs = 2, CardNumber = 9 };
            Assert.True(interest.OccurrenceExists(evt));

            interest.AddSerialNoSet(new uint[] { 5, 6 });
            interest.AddSubAddrSet(new byte[] { 2 });
            Assert.True(interest.OccurrenceExists(evt));

            interest.AddCardNoSet(new uint[0]);
            Assert.False(interest.OccurrenceExists(evt));

            interest.AddAllCriteria();
            Assert.True(interest.OccurrenceExists(evt));
        }

        [Fact]
        public void Interests_changing_on_another_thread_lose_no_event_of_a_pass()
        {
            for (uint i = 0; i < 50; i++)
            {
                Register(Guid.NewGuid(), 6100 + i);
            }

            var ticket = Guid.NewGuid();
            Register(ticket, 6001);
            var other = new DeviceInterest(Guid.NewGuid());
            other.AddSearchCriterion(DeviceInterestCriteria.ByDeviceAddress, 6002u);
            other.AddSearchCriterion(DeviceInterestCriteria.InterestInDeleted, false);
            var stop = false;
            var churn = new Thread(() =>
            {
                while (!Volatile.Read(ref stop))
                {
                    _registrar.AddDeviceInterest(other.InterestRequestXml, _notifs, _rwLock, 1);
                    _registrar.RemoveDeviceInterest(other.InterestId);
                }
            });
            churn.Start();

            var got = 0;
            for (var pass = 0; pass < 200; pass++)
            {
                for (var n = 0; n < 5; n++)
                {
                    OccurrenceControllerSingleton.Instance.AddNotification(new Net2DbEvent { Addrs = 6001, SubAddrs = 1 });
                }

                OccurrenceThrottle.Instance.ThrottleNotifyQueue();
                got += _postBox.CollectPostBoxContent(ticket).Count();
            }

            Volatile.Write(ref stop, true);
            churn.Join();
            Assert.Equal(1000, got);
        }

        [Fact]
        public void An_event_insert_that_returns_no_row_gives_no_event_id()
        {
            var result = new DataSet();
            result.Tables.Add().Columns.Add("EventID", typeof(int));

            using (var entry = new EventDbEntry("EXEC p_AddEvent @Address = 1", result))
            {
                Assert.Equal(0, entry.ExtractEventID());
            }
        }

        [Fact]
        public void An_unparsed_event_sql_queues_nothing_ahead_of_the_next_event()
        {
            var result = new DataSet();
            result.Tables.Add().Columns.Add("EventID", typeof(int));
            result.Tables[0].Rows.Add(78);

            OccurrenceControllerSingleton.Instance.NotifyPersistentDbQueue("EXEC p_CleanUpEvents", new DataSet());
            OccurrenceControllerSingleton.Instance.NotifyPersistentDbQueue("EXEC p_AddEvent @Address = 7654321, @SubAddr = 2", result);

            IEnumerable<INet2Notify> got = WaitForNotifications();

            var evt = Assert.IsType<Net2DbEvent>(Assert.Single(got));
            Assert.Equal(7654321u, evt.Addrs);
        }

        [Fact]
        public void A_logged_event_insert_becomes_a_notification()
        {
            var result = new DataSet();
            result.Tables.Add().Columns.Add("EventID", typeof(int));
            result.Tables[0].Rows.Add(77);
            const string sql = "EXEC p_AddEvent @EventTime = '2024-01-02T03:04:05', @Address = 1234567, @SubAddr = 3, @CardNo = 99, @UserID = 5, @Details = N'Door 1'";

            OccurrenceControllerSingleton.Instance.NotifyPersistentDbQueue(sql, result);

            IEnumerable<INet2Notify> got = WaitForNotifications();

            var evt = Assert.IsType<Net2DbEvent>(Assert.Single(got));
            Assert.Equal(77, evt.EventId);
            Assert.Equal(1234567u, evt.Addrs);
            Assert.Equal(3, evt.SubAddrs);
            Assert.Equal(99u, evt.CardNumber);
            Assert.Equal(5, evt.UserId);
            Assert.Equal("Door 1", evt.EventDetail);
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), evt.EventDateTime);
        }

        [Fact]
        public void A_burst_of_event_inserts_is_drained_without_waiting_for_the_timeout()
        {
            for (uint address = 1; address <= 10; address++)
                OccurrenceControllerSingleton.Instance.NotifyPersistentDbQueue("EXEC nsp_WriteEvent @Address = " + address, new DataSet());

            var got = new List<INet2Notify>();
            var clock = Stopwatch.StartNew();
            while (got.Count < 10 && clock.ElapsedMilliseconds < 1000)
            {
                Thread.Sleep(50);
                got.AddRange(OccurrenceControllerSingleton.ConsumeINotify() ?? new INet2Notify[0]);
            }

            Assert.Equal(10, got.Count);
        }

        // Polls the notification queue for up to 5 s, as a consumer does.
        private static IEnumerable<INet2Notify> WaitForNotifications()
        {
            IEnumerable<INet2Notify> got = null;
            var clock = Stopwatch.StartNew();
            while (got == null && clock.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(50);
                got = OccurrenceControllerSingleton.ConsumeINotify();
            }
            return got;
        }
    }
}
