using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;
using System.Threading;
using Xunit;
using Zalleren.Remoting.Channel;

namespace Zalleren.Remoting.Channel.Tests
{
    public class FramingTests
    {
        /// <summary>
        /// An echo peer on 127.0.0.1: the connection's channel info and frames come back as sent, so
        /// what PaxMessage.Send writes is what the connection's receive path reads.
        /// </summary>
        /// <param name="piece">When not 0, echoes in pieces of this many bytes with a pause between, as TCP may deliver them.</param>
        private static int StartEchoPeer(int piece = 0)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using (Socket s = listener.AcceptSocket())
                {
                    listener.Stop();
                    var buffer = new byte[8192];
                    int n;
                    s.NoDelay = true;
                    try
                    {
                        while ((n = s.Receive(buffer)) > 0)
                        {
                            int step = piece == 0 ? n : piece;
                            for (int sent = 0; sent < n; sent += step)
                            {
                                s.Send(buffer, sent, Math.Min(step, n - sent), SocketFlags.None);
                                if (piece != 0) Thread.Sleep(20);
                            }
                        }
                    }
                    catch (SocketException) { }
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Theory]
        [InlineData(10)]   // held in memory
        [InlineData(5000)] // over BufferedStream.BufferSize: sent and received through temporary files
        public void FrameRoundTripsGuidHeadersAndBody(int size)
        {
            PaxMessage.IsOnClient = true;
            var channel = new PaxClientChannel(new Dictionary<string, object> { ["ChannelGuid"] = Guid.NewGuid() }, null);
            PaxConnection connection = PaxConnection.GetConnection($"127.0.0.1:{StartEchoPeer()}", channel);
            try
            {
                byte[] data = Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray();
                Stream body = PaxMessage.CreateNewStream(size);
                body.Write(data, 0, size);
                var headers = new TransportHeaders { ["__RequestUri"] = "/Echo.rem" };
                Guid guid = Guid.NewGuid();

                IAsyncResult ar = PaxUtilites.BeginReadMessage(guid, connection, null, null);
                PaxMessage.Send(connection, guid, headers, body);
                PaxMessage.DisposeSinkStream(body);
                Assert.True(ar.AsyncWaitHandle.WaitOne(5000));

                PaxMessage received = PaxUtilites.EndReadMessage(out _, ar);
                Assert.Equal(guid, received.Guid);
                Assert.Equal("/Echo.rem", received.Headers["__RequestUri"]);
                Assert.Equal(size > BufferedStream.BufferSize, received.MessageBody is FileStream);
                var got = new MemoryStream();
                received.MessageBody.CopyTo(got);
                Assert.Equal(data, got.ToArray());
                PaxMessage.DisposeSinkStream(received.MessageBody);
            }
            finally
            {
                connection.Close();
            }
        }

        [Fact]
        public void FrameWhoseHeadersHoldAnObjectBesideTextIsRefused()
        {
            PaxMessage.IsOnClient = true;
            var channel = new PaxClientChannel(new Dictionary<string, object> { ["ChannelGuid"] = Guid.NewGuid() }, null);
            PaxConnection connection = PaxConnection.GetConnection($"127.0.0.1:{StartEchoPeer()}", channel);
            try
            {
                Stream body = PaxMessage.CreateNewStream(3);
                body.Write(new byte[] { 1, 2, 3 }, 0, 3);
                var headers = new TransportHeaders { ["__RequestUri"] = "/Echo.rem", ["Version"] = new Version(7, 0) };
                Guid guid = Guid.NewGuid();

                IAsyncResult ar = PaxUtilites.BeginReadMessage(guid, connection, null, null);
                PaxMessage.Send(connection, guid, headers, body);
                Assert.True(ar.AsyncWaitHandle.WaitOne(5000));

                var refused = Assert.Throws<MessageException>(() => PaxUtilites.EndReadMessage(out _, ar));
                Assert.IsType<SerializationException>(refused.InnerException);
            }
            finally
            {
                connection.Close();
            }
        }

        [Fact]
        public void FrameWhoseGuidArrivesInPiecesIsRead()
        {
            PaxMessage.IsOnClient = true;
            var channel = new PaxClientChannel(new Dictionary<string, object> { ["ChannelGuid"] = Guid.NewGuid() }, null);
            PaxConnection connection = PaxConnection.GetConnection($"127.0.0.1:{StartEchoPeer(6)}", channel);
            try
            {
                Stream body = PaxMessage.CreateNewStream(3);
                body.Write(new byte[] { 1, 2, 3 }, 0, 3);
                Guid guid = Guid.NewGuid();

                IAsyncResult ar = PaxUtilites.BeginReadMessage(guid, connection, null, null);
                PaxMessage.Send(connection, guid, new TransportHeaders(), body);
                Assert.True(ar.AsyncWaitHandle.WaitOne(20000));

                Assert.Equal(guid, PaxUtilites.EndReadMessage(out _, ar).Guid);
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
