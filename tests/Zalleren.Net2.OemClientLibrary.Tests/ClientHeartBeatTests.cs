using System.Reflection;
using Xunit;

namespace Zalleren.Net2.OemClientLibrary.Tests
{
    public class ClientHeartBeatTests
    {
        [Fact]
        public void AClientReconnectedAfterAnOutageIsToldOfTheNextOutage()
        {
            var disconnects = 0;
            var change = typeof(ClientHeartBeat).GetMethod("ChangeServerConnectionState", BindingFlags.NonPublic | BindingFlags.Static);
            var seq = ClientHeartBeat.RegisterClient("HeartBeatTest", "heartbeat.test", () => true, () => ++disconnects > 0, () => true);
            try
            {
                change.Invoke(null, new object[] { "heartbeat.test", false });
                change.Invoke(null, new object[] { "heartbeat.test", true });
                change.Invoke(null, new object[] { "heartbeat.test", false });

                Assert.Equal(2, disconnects);
            }
            finally
            {
                ClientHeartBeat.UnregisterClient("HeartBeatTest" + seq);
            }
        }
    }
}
