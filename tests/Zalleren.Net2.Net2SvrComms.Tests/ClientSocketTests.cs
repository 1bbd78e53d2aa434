using System;
using System.Linq;
using System.Net;
using System.Threading;
using SqlServerStandIn;
using Zalleren.Net2.Utils;
using Xunit;

namespace Zalleren.Net2.Net2SvrComms.Tests
{
    /// <summary>The client sockets on free 127.0.0.1 ports, and operator data from the SQL Server stand-in.</summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly TdsServer _sql = new TdsServer(0);

        public ServerFixture()
        {
            _sql.Start();
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + _sql.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
            SocketConnection.StartListening(IPAddress.Loopback, 0, 0);
        }

        public void Dispose()
        {
            SocketConnection.Dispose();
            _sql.Dispose();
        }
    }

    public class ClientSocketTests : IClassFixture<ServerFixture>
    {
        [Theory]
        [InlineData("admin", "wrong")]
        [InlineData("nobody", "")]
        public void Login_without_a_matching_operator_is_refused(string username, string password)
        {
            using (var client = new TestClient(SocketConnection.MasterPort))
            {
                var reply = client.SendSync("messageType", "loginRequest_V2", "username", username, "password", password);

                // The client (part 025) reads "result" as its LoginResult: 2 is Failed.
                Assert.Equal("2", TestClient.Value(reply, "result"));
                Assert.Equal(((int)LoginResult.LOGIN_RESULT_INVALID_USERNAME_PASSWORD_DETAILS).ToString(), TestClient.Value(reply, "loginResult"));
                Assert.Null(TestClient.Value(reply, "operatorID"));
            }
        }

        [Fact]
        public void Slave_connection_joins_its_masters_client_connection()
        {
            var master = new TestClient(SocketConnection.MasterPort);
            using (var slave = new TestClient(SocketConnection.SlavePort))
            {
                var masterReply = master.SendSync("action", "authenticate", "encAuth", "<clientData></clientData>");
                string key = TestClient.Value(masterReply, "sessionKey");
                Assert.Equal("success", TestClient.Value(masterReply, "status"));

                var slaveReply = slave.SendSync("action", "authenticate", "encAuth", "<clientData>" + key + "</clientData>");

                Assert.Equal("success", TestClient.Value(slaveReply, "status"));
                Assert.Equal(key, TestClient.Value(slaveReply, "sessionKey"));
                var clientConnection = SocketConnection.ClientConnections.Single(c => c.MasterKey == key);
                Assert.Equal("127.0.0.1", clientConnection.ClientIP);
                Assert.False(clientConnection.ClientDisconnected);

                // Either connection dropping counts as the client disconnecting.
                master.Dispose();
                Assert.True(SpinWait.SpinUntil(() => clientConnection.ClientDisconnected, 5000));
            }
        }

        [Fact]
        public void Slave_connection_with_an_unknown_master_key_is_refused()
        {
            using (var slave = new TestClient(SocketConnection.SlavePort))
            {
                var reply = slave.SendSync("action", "authenticate", "encAuth", "<clientData>" + Guid.NewGuid() + "</clientData>");

                Assert.Equal("failed", TestClient.Value(reply, "status"));
                Assert.Null(TestClient.Value(reply, "sessionKey"));
            }
        }
    }
}
