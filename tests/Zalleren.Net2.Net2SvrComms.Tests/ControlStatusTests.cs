using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Zalleren.Net2.Net2SvrComms.Tests
{
    public class ControlStatusTests
    {
        [Fact]
        public void Close_command_and_status_request_reach_their_events()
        {
            var controlStatus = new ControlStatus();
            try
            {
                string closedKey = null;
                var statusAsked = new ManualResetEventSlim();
                var closed = new ManualResetEventSlim();
                controlStatus.CloseConnectionEvent += (s, e) => { closedKey = e.Key; closed.Set(); };
                controlStatus.SendConnectionStatusEvent += (s, e) => statusAsked.Set();

                using (var client = new UdpClient())
                {
                    foreach (var datagram in new[] { "ignored", "command\tABC\tx", "sendstatus\t" })
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(datagram);
                        client.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, 12002));
                    }
                }

                Assert.True(closed.Wait(5000));
                Assert.Equal("ABC", closedKey);
                Assert.True(statusAsked.Wait(5000));
            }
            finally
            {
                controlStatus.Close();
            }
        }

        [Fact]
        public void Command_after_an_empty_datagram_still_reaches_its_event()
        {
            var controlStatus = new ControlStatus();
            try
            {
                var closed = new ManualResetEventSlim();
                controlStatus.CloseConnectionEvent += (s, e) => closed.Set();

                using (var client = new UdpClient())
                {
                    client.Send(new byte[0], 0, new IPEndPoint(IPAddress.Loopback, 12002));
                    byte[] bytes = Encoding.UTF8.GetBytes("command\tABC");
                    client.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, 12002));
                }

                Assert.True(closed.Wait(5000));
            }
            finally
            {
                controlStatus.Close();
            }
        }

        [Fact]
        public void Status_goes_to_loopback_port_12001()
        {
            var controlStatus = new ControlStatus();
            try
            {
                using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 12001)))
                {
                    listener.Client.ReceiveTimeout = 5000;
                    controlStatus.UpdateStatus("running");
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    Assert.Equal("running", Encoding.UTF8.GetString(listener.Receive(ref from)));
                }
            }
            finally
            {
                controlStatus.Close();
            }
        }
    }
}
