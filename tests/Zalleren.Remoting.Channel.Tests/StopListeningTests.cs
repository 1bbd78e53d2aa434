using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Zalleren.Remoting.Channel.Tests
{
    /// <summary>Stopping clears the process-wide readers, so these run after the other tests, alone.</summary>
    [CollectionDefinition("StopListening", DisableParallelization = true)]
    public class StopListeningCollection { }

    [Collection("StopListening")]
    public class StopListeningTests
    {
        [Fact]
        public void StoppingAChannelWithoutSocketFailsTheWaitingReader()
        {
            // A peer that echoes the channel info; no request is sent, so no reply comes.
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            new Thread(() =>
            {
                Socket s = peer.AcceptSocket();
                var buffer = new byte[8192];
                int n;
                try { while ((n = s.Receive(buffer)) > 0) s.Send(buffer, n, SocketFlags.None); }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
            var client = new PaxClientChannel(new Dictionary<string, object> { ["ChannelGuid"] = Guid.NewGuid() }, null);
            PaxConnection connection = PaxConnection.GetConnection($"127.0.0.1:{((IPEndPoint)peer.LocalEndpoint).Port}", client);
            IAsyncResult reply = PaxUtilites.BeginReadMessage(Guid.NewGuid(), connection, null, null);

            // Without "exclusiveAddressUse" the server channel opens no socket.
            var server = new PaxServerChannel(new Dictionary<string, object> { ["ChannelGuid"] = Guid.NewGuid(), ["guid"] = Guid.NewGuid() }, null);
            server.StopListening(null);

            Assert.True(reply.AsyncWaitHandle.WaitOne(5000));
            Assert.Throws<MessageException>(() => PaxUtilites.EndReadMessage(out _, reply));
            peer.Stop();
        }
    }
}
