using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using SqlServerStandIn;
using Xunit;
using Zalleren.Net2.Utils;
using Zalleren.Remoting.Channel;
using Zalleren.Remoting.Engine;
using Zalleren.RemotingLayer.Channel;
using EngineRemotingLayer = Zalleren.Remoting.Engine.RemotingLayer;

namespace Zalleren.Net2.OemClientLibrary.Tests
{
    /// <summary>
    /// The server in its own AppDomain (the channel's key and session state is per AppDomain): 069's
    /// channel listening as 070's EngineSingleton registers it, with Permissions and RemotingLayer
    /// published under EngineSingleton's names, and SQL on the stand-in (no rows).
    /// </summary>
    public class EngineServerHost : MarshalByRefObject
    {
        private TdsServer _sql;

        public void Start(int port)
        {
            _sql = new TdsServer(0);
            _sql.Start();
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + _sql.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";

            var properties = new Dictionary<string, object>
            {
                ["ssl"] = false,
                ["name"] = "https",
                ["port"] = port,
                ["listen"] = true,
                ["exclusiveAddressUse"] = true,
                ["listenPort"] = port,
                ["keepAlive"] = false,
                ["connectionTimeout"] = 900000,
                ["cacheDomain"] = "localhost"
            };
            ChannelServices.RegisterChannel(new ZallerenChannel(properties), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Permissions), "NCPabPermissions", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(EngineRemotingLayer), "NCPabRemotingLayer", WellKnownObjectMode.Singleton);
        }
    }

    public sealed class EngineServerFixture : IDisposable
    {
        private readonly AppDomain _domain;

        public EngineServerFixture()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            _domain = AppDomain.CreateDomain("Net2Engine", null, AppDomain.CurrentDomain.SetupInformation);
            var host = (EngineServerHost)_domain.CreateInstanceAndUnwrap(typeof(EngineServerHost).Assembly.FullName, typeof(EngineServerHost).FullName);
            host.Start(Port);
        }

        public int Port { get; }

        public void Dispose() => AppDomain.Unload(_domain);
    }

    public class ServerChannelTests : IClassFixture<EngineServerFixture>
    {
        private readonly EngineServerFixture _server;

        public ServerChannelTests(EngineServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void LoginWithUnknownOperatorIsRefusedByTheServer()
        {
            using var client = new OemClient("127.0.0.1", _server.Port);

            Assert.Null(client.AuthenticateUser(1, "secret"));
            Assert.Equal("The operator or password is not valid.", client.LastErrorMessage);
            Assert.False(client.IsOperatorLoggedOn);
        }

        [Fact]
        public void LoginReplyIsCapturedOnTheClientChannelAndARefusalLeavesNoTicket()
        {
            using var client = new OemClient("127.0.0.1", _server.Port);

            client.AuthenticateUser(1, "secret");

            // The channel's client side keeps the level of the last login reply; later proxies send its ticket.
            // Read from the client itself: each test disposes its client, which unregisters the shared channel.
            var channel = (ZallerenChannel)typeof(OemClient).GetField("_remotingChannel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            var sender = (PaxClientChannel)typeof(ZallerenChannel).GetField("m_ClientChannel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(channel);
            PaPermissionLevel held = ((PaxChannelData)sender.ChannelData).ClientPermissions;
            Assert.Equal("The operator or password is not valid.", held.PermissionErrorMessage);
            Assert.False(held.HasAuthenticatedOk);
            Assert.Equal(Guid.Empty, held.UserTicket);
        }

        [Fact]
        public void OperatorListNeedsNoLogin()
        {
            using var client = new OemClient("127.0.0.1", _server.Port);

            IOperators operators = client.GetListOfOperators();

            // The stand-in keeps no operators: the server's empty list comes back through the channel.
            Assert.NotNull(operators);
            Assert.Empty(operators.UsersDictionary());
        }

        [Fact]
        public void FinalisingOneClientLeavesTheSharedChannelToAnotherLiveClient()
        {
            var finalised = new OemClient("127.0.0.1", _server.Port);
            using var live = new OemClient("127.0.0.1", _server.Port);

            // What the finaliser of a client never disposed runs.
            typeof(OemClient).GetMethod("Dispose", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null)
                .Invoke(finalised, new object[] { false });

            Assert.NotNull(live.GetListOfOperators());
        }
    }
}
