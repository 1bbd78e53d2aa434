using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;
using System.Threading;
using Xunit;
using Zalleren.Cryptography;
using Zalleren.Remoting.Channel;

namespace Zalleren.Remoting.Channel.Tests
{
    /// <summary>A small remote service for the calls through the channel.</summary>
    public class EchoService : MarshalByRefObject
    {
        public static string LastText;
        public string Echo(string text) { LastText = text; return text; }
    }

    /// <summary>Runs a server channel in its own AppDomain: the channel's key and session state is per AppDomain.</summary>
    public class ServerHost : MarshalByRefObject
    {
        public void Start(int port)
        {
            var props = new Dictionary<string, object>
            {
                ["ChannelGuid"] = Guid.NewGuid(),
                ["listenPort"] = port,
                ["exclusiveAddressUse"] = true
            };
            ChannelServices.RegisterChannel(new PaxServerChannel(props, null), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(EchoService), "Echo.rem", WellKnownObjectMode.Singleton);
        }

        public string LastText => EchoService.LastText;
    }

    public class ServerFixture : IDisposable
    {
        private readonly AppDomain _domain;
        public int Port { get; }
        public ServerHost Host { get; }
        public PaxClientChannel Client { get; }

        public ServerFixture()
        {
            Port = FreePort();
            _domain = AppDomain.CreateDomain("PaxServer", null, AppDomain.CurrentDomain.SetupInformation);
            Host = (ServerHost)_domain.CreateInstanceAndUnwrap(typeof(ServerHost).Assembly.FullName, typeof(ServerHost).FullName);
            Host.Start(Port);

            Client = new PaxClientChannel(new Dictionary<string, object> { ["ChannelGuid"] = Guid.NewGuid() }, null);
            ChannelServices.RegisterChannel(Client, false);
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            ChannelServices.UnregisterChannel(Client);
            AppDomain.Unload(_domain);
        }
    }

    public class ChannelTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public ChannelTests(ServerFixture server)
        {
            _server = server;
        }

        private EchoService Proxy() =>
            (EchoService)Activator.GetObject(typeof(EchoService), $"paxip://127.0.0.1:{_server.Port}/Echo.rem");

        [Fact]
        public void CallReachesServiceThroughKeyExchangeAndEncryptedChain()
        {
            // The request crosses the client formatter, the RSA-then-AES session set-up, the AES-encrypted
            // transport and the server sinks to the service, and the reply comes back the same way.
            var reply = Proxy().Echo("hello");

            Assert.Equal("hello", _server.Host.LastText);
            Assert.Equal("hello", reply);
        }

        [Fact]
        public void RefusedConnectionRaises()
        {
            var channel = new PaxClientChannel(new Dictionary<string, object> { ["ChannelGuid"] = Guid.NewGuid() }, null);

            Assert.Throws<SocketException>(() => PaxConnection.GetConnection($"127.0.0.1:{ServerFixture.FreePort()}", channel));
        }

        [Fact]
        public void PeerThatClosesBeforeChannelInfoRefusesAndIsNotKept()
        {
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            var accepted = new List<Socket>();
            // The peer accepts and ends its side at once, sending no channel info.
            new Thread(() => { try { while (true) { accepted.Add(peer.AcceptSocket()); accepted[accepted.Count - 1].Shutdown(SocketShutdown.Send); } } catch (SocketException) { } }) { IsBackground = true }.Start();
            string address = $"127.0.0.1:{((IPEndPoint)peer.LocalEndpoint).Port}";
            var channel = new PaxClientChannel(new Dictionary<string, object> { ["ChannelGuid"] = Guid.NewGuid() }, null);

            // Refused twice: the failed connection is not kept under its address.
            Assert.Throws<SerializationException>(() => PaxConnection.GetConnection(address, channel));
            Assert.Throws<SerializationException>(() => PaxConnection.GetConnection(address, channel));
            peer.Stop();
            accepted.ForEach(s => s.Close());
        }

        [Fact]
        public void SecondConnectionToAConnectedServerReusesTheFirst()
        {
            // The channel info names a server already connected: both sides drop the new socket
            // (DuplicateConnectionException) and the established connection serves the new address too.
            PaxConnection first = PaxConnection.GetConnection($"127.0.0.1:{_server.Port}", _server.Client);
            PaxConnection second = PaxConnection.GetConnection($"localhost:{_server.Port}", _server.Client);

            Assert.Same(first, second);
            Assert.Contains($"localhost:{_server.Port}", PaxConnection.GetAddresses(first));
        }

        [Fact]
        public void SendOnlyChannelGivesNoUrlsUntilItsNotificationServerExists()
        {
            // Port 0 without listening: no server channel yet, so remoting gets no URLs for a marshaled object.
            var channel = new ZallerenChannel(new Dictionary<string, object> { ["port"] = 0 }, false);
            Assert.Empty(channel.GetUrlsForUri("Echo.rem"));

            // In notification mode calling out brings up the server side that takes the callbacks.
            channel.CreateMessageSink($"paxip://127.0.0.1:{_server.Port}/Echo.rem", null, out _);
            Assert.NotEmpty(channel.GetUrlsForUri("Echo.rem"));
        }

        [Fact]
        public void ClientEncryptionLeavesTheServerSessionKeysAlone()
        {
            // One process serves a session and is the client of another: the client's key must not land in the session.
            var session = new AES();
            byte[] sessionKey = session.Key;
            Guid sessionId = Guid.NewGuid();
            PaxEncryptionHelper.m_SessionList[sessionId] = session;
            var clientKeys = new AES();
            Guid channelGuid = Guid.NewGuid();
            PaxEncryptionHelper.m_ClientSessionsInfo[channelGuid] = new PaxClientEncryptionInfo(Guid.NewGuid(), clientKeys.IV, clientKeys.Key);

            PaxEncryptionHelper.EncryptStream(new MemoryStream(new byte[] { 1, 2, 3 }), false, sessionId);
            PaxEncryptionHelper.EncryptStream(new MemoryStream(new byte[] { 1, 2, 3 }), true, channelGuid);

            Assert.Equal(sessionKey, PaxEncryptionHelper.m_SessionList[sessionId].Key);
        }
    }
}
