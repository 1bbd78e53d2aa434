using System.Diagnostics;
using System.IO;
using Xunit;

namespace Zalleren.Login.Tests
{
    /// <summary>
    /// The Logon flow against LoginTestServer on 127.0.0.1: LogonHost (a child process, since Logon
    /// takes its icon from the entry program and ends the process on the third failure) connects
    /// (key exchange, session, server config) and plays the operator at the dialog.
    /// </summary>
    public class LogonFlowTests : IClassFixture<LoginTestServer>
    {
        private readonly LoginTestServer _server;

        public LogonFlowTests(LoginTestServer server)
        {
            _server = server;
            _server.LoginRequests = 0;
        }

        private static string RunHost(out int exitCode, params string[] passwords)
        {
            var host = Path.Combine(Path.GetDirectoryName(typeof(LogonFlowTests).Assembly.Location), "LogonHost.exe");
            var start = new ProcessStartInfo("mono", "\"" + host + "\" 127.0.0.1 admin " + string.Join(" ", passwords))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var child = Process.Start(start))
            {
                var output = child.StandardOutput.ReadToEndAsync();
                if (!child.WaitForExit(60000))
                {
                    child.Kill();
                    Assert.True(false, "LogonHost did not finish: " + output.Result);
                }
                exitCode = child.ExitCode;
                return output.Result;
            }
        }

        [Fact]
        public void RightPasswordLogsInWithTheServersOperator()
        {
            int exitCode;
            var output = RunHost(out exitCode, LoginTestServer.Password);

            Assert.Contains("AttemptLogin returned True 7 admin 2 boxes=0", output);
            Assert.Equal(5, exitCode);
        }

        [Fact]
        public void WrongPasswordWarnsAndKeepsTheDialogForAnotherTry()
        {
            int exitCode;
            var output = RunHost(out exitCode, "wrong", LoginTestServer.Password);

            Assert.Contains("AttemptLogin returned True 7 admin 2 boxes=1", output);
            Assert.Equal(2, _server.LoginRequests);
        }

        [Fact]
        public void ThirdFailureEndsTheProcess()
        {
            int exitCode;
            var output = RunHost(out exitCode, "w1", "w2", "w3", LoginTestServer.Password);

            // The fourth password would log in, had the process not ended. Its exit code is not
            // checked: Mono may fail tearing WinForms down inside Environment.Exit.
            Assert.DoesNotContain("AttemptLogin returned", output);
            Assert.True(3 == _server.LoginRequests, output);
        }

        [Fact]
        public void TheServersLocalDataSourceNamesTheChosenHost()
        {
            var connection = new ServerConnection();
            connection.Connect("127.0.0.1", "PAID");
            try
            {
                Assert.Equal("Data Source=127.0.0.1;Initial Catalog=Net2", connection.SQLConnectionString);
            }
            finally
            {
                connection.Disconnect();
            }
        }
    }
}
