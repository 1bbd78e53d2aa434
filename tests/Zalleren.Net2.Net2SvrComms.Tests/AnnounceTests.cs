/*
 * Tests the UDP discovery responder Announce over loopback. A constructed Announce answers known
 * commands sent to port 52000 with a reply to port 52001 and stays silent for others. Each test
 * closes it in finally, freeing the fixed port for the next test.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Zalleren.Net2.Net2SvrComms.Tests
{
    public class AnnounceTests
    {
        /// <summary>
        /// A client on 127.0.0.1 broadcasts on 52000 and listens for the answer on 52001.
        /// </summary>
        private static string Ask(string command)
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 52001)))
            using (var sender = new UdpClient())
            {
                listener.Client.ReceiveTimeout = 5000;
                // The packet is the command, then (char)3, one more character and a closing NUL.
                byte[] packet = Encoding.UTF8.GetBytes(command + (char)3 + "x" + "\0");
                sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, 52000));
                var from = new IPEndPoint(IPAddress.Any, 0);
                // Blocks until a reply arrives or the 5-second timeout throws SocketException.
                return Encoding.UTF8.GetString(listener.Receive(ref from));
            }
        }

        [Fact]
        public void Client_finds_the_server_by_announce()
        {
            var announce = new Announce();
            try
            {
                string[] reply = Ask("PANCMD").Split('|');

                // Four '|'-separated fields: field 1 is the machine name and field 2 is two
                // dot-separated numbers.
                Assert.Equal(4, reply.Length);
                Assert.Equal(Environment.MachineName, reply[1]);
                Assert.Matches(@"^\d+\.\d+$", reply[2]);
                Assert.Equal("Pan", Ask("PANCMD2"));
            }
            finally
            {
                announce.Close();
            }
        }

        [Fact]
        public void Unknown_command_gets_no_answer()
        {
            var announce = new Announce();
            try
            {
                var e = Assert.Throws<SocketException>(() => Ask("OTHER"));
                Assert.Equal(SocketError.TimedOut, e.SocketErrorCode);
            }
            finally
            {
                announce.Close();
            }
        }
    }
}
