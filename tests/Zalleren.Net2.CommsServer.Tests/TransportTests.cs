using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zalleren.Net2.IOBoardInterface;

namespace Zalleren.Net2.CommsServer.Tests
{
    public class TFTPClientTests
    {
        /// <summary>A TFTP server on 127.0.0.1 that acknowledges every block and keeps the data.</summary>
        private static Task<byte[]> Serve(UdpClient listener, string expectedName)
        {
            return Task.Run(() =>
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] request = listener.Receive(ref from);
                Assert.Equal(2, request[1]);
                Assert.Equal(expectedName, Encoding.ASCII.GetString(request, 2, expectedName.Length));
                using (var transfer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                using (var received = new MemoryStream())
                {
                    transfer.Send(new byte[] { 0, 4, 0, 0 }, 4, from);
                    while (true)
                    {
                        byte[] data = transfer.Receive(ref from);
                        received.Write(data, 4, data.Length - 4);
                        transfer.Send(new byte[] { 0, 4, data[2], data[3] }, 4, from);
                        if (data.Length < 4 + 512) return received.ToArray();
                    }
                }
            });
        }

        // 1024 bytes end with an empty block; 700 bytes with a short one.
        [Theory]
        [InlineData(1024)]
        [InlineData(700)]
        public void Put_sends_the_file_in_acknowledged_blocks(int size)
        {
            string file = Path.GetTempFileName();
            var content = new byte[size];
            new Random(size).NextBytes(content);
            File.WriteAllBytes(file, content);
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = 5000;
                Task<byte[]> server = Serve(listener, "fw.bin");
                new TFTPClient("127.0.0.1", ((IPEndPoint)listener.Client.LocalEndPoint).Port).Put("fw.bin", file);
                Assert.Equal(content, server.Result);
            }
            File.Delete(file);
        }

        [Fact]
        public void An_error_from_the_server_fails_the_put()
        {
            string file = Path.GetTempFileName();
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var server = Task.Run(() =>
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    listener.Receive(ref from);
                    byte[] error = { 0, 5, 0, 2, (byte)'n', (byte)'o', 0 };
                    listener.Send(error, error.Length, from);
                });
                Assert.Throws<IOException>(() => new TFTPClient("127.0.0.1", ((IPEndPoint)listener.Client.LocalEndPoint).Port).Put("fw.bin", file));
                server.Wait();
            }
            File.Delete(file);
        }
    }

    public class NetworkBridgeClientTests
    {
        [Fact]
        public void Data_goes_both_ways_and_a_closed_bridge_is_reported()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            using (var client = new NetworkBridgeClient("127.0.0.1:" + port))
            {
                var received = new BlockingByteQueue();
                var disconnected = new ManualResetEventSlim();
                client.OnDataReceived += received.Add;
                client.BridgeDisconnectedEvent += (s, e) => disconnected.Set();

                client.Open();
                using (TcpClient bridge = listener.AcceptTcpClient())
                {
                    NetworkStream stream = bridge.GetStream();
                    client.Write(new byte[] { 1, 2, 3 });
                    var buffer = new byte[3];
                    Assert.Equal(3, stream.Read(buffer, 0, 3));
                    Assert.Equal(new byte[] { 1, 2, 3 }, buffer);

                    stream.Write(new byte[] { 0xFE, 0xFF }, 0, 2);
                    Assert.Equal(new byte[] { 0xFE, 0xFF }, received.Take());
                }

                Assert.True(disconnected.Wait(5000));
                Assert.Equal(Zalleren.Net2.CommsServerUtils.BRIDGE_CONNECTION_STATE.BRIDGE_DISCONNECTED, client.BridgeConnection);
            }
            listener.Stop();
        }

        private sealed class BlockingByteQueue
        {
            private readonly System.Collections.Concurrent.BlockingCollection<byte[]> _items = new System.Collections.Concurrent.BlockingCollection<byte[]>();
            public void Add(byte[] data) => _items.Add(data);
            public byte[] Take() { Assert.True(_items.TryTake(out byte[] item, 5000)); return item; }
        }
    }
}
