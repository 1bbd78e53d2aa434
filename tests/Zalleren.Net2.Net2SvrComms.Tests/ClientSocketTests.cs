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

    /// <summary>The server's sockets are static: one fixture for every class that uses them.</summary>
    [CollectionDefinition("Client sockets")]
    public class ClientSocketsCollection : ICollectionFixture<ServerFixture>
    {
    }

    [Collection("Client sockets")]
    public class ClientSocketTests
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
                Assert.Equal(((int)LoginResult.LOGIN_RESULT_INVALID_USERNAME_PASSWORD_DETAILS).ToString(), TestClient.Value(reply, "LoginResult"));
                Assert.Null(TestClient.Value(reply, "UserId"));
            }
        }
    }
}
