using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zalleren.APIData.Net2.Notifications;
using Zalleren.Net2.Net2Server.Events;

namespace Zalleren.Net2.Net2Server.Events.Tests
{
    public class EventsProxyServerTests
    {
        [Fact]
        public async Task RunAsync_StartsTheService_AndCancellingStopsItAndUnregistersFilters()
        {
            var comms = new FakeCommsServer();
            var notify = new FakeNotificationService();
            var server = new EventsProxyServer(notify);
            server.RegisterFilter(new Net2LockdownEventFilter(comms, notify));
            var cts = new CancellationTokenSource();

            await server.RunAsync(cts.Token);
            for (int i = 0; i < 100 && notify.Starts == 0; i++) await Task.Delay(10);
            Assert.Equal(1, notify.Starts);

            cts.Cancel();
            Assert.Equal(1, notify.Stops);
            // Unregistered: neither a control message nor a comms server event reaches the filter.
            notify.Control(EventTopics.LockdownEvents, ControlMessageTypes.Stop, "lockdownActivated", true);
            comms.Raise(new Zalleren.Net2.CommsServerUtils.Net2Notification(Zalleren.Net2.CommsServer.Net2NotificationTypes.EventData) { Addrs = 1 });
            Assert.Empty(notify.Sent);
        }
    }
}
