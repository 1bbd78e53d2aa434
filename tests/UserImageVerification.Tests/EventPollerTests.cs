using System;
using System.Reflection;
using Xunit;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.UserImageVerification.Tests
{
    /// <summary>
    /// The poller's bookkeeping of the last event seen (EventPoller.PollTimerElapsed, private, run
    /// as its timer runs it) against the database stand-in. In one collection with the door viewer's
    /// tests, as both set the program's one DataProvider connection string.
    /// </summary>
    [Collection("database")]
    public class EventPollerTests : IClassFixture<UserDatabase>
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly UserDatabase _database;

        public EventPollerTests(UserDatabase database)
        {
            _database = database;
            DataProvider.ConnectionString = database.ConnectionString;
        }

        [Fact]
        public void AnEventOfATypeNotShownIsStillPassedSoItIsNotFetchedAgain()
        {
            _database.Event = Tuple.Create(42, 1);
            var poller = new EventPoller();
            int raised = 0;
            poller.OnNewEventDetected += e => raised++;

            typeof(EventPoller).GetMethod("PollTimerElapsed", Private).Invoke(poller, new object[] { null, null });

            Assert.Equal(0, raised);
            Assert.Equal(42, (int)typeof(EventPoller).GetField("_lastSeenEventId", Private).GetValue(poller));
        }
    }
}
