/*
 * Launches SvrCommsClientHost under mono as a child process, pointed at this process's master and
 * slave ports, and reads its stdout until the "done" marker. A test can then inspect server state
 * while the child's sockets are still open. Closing the child's stdin then lets it exit. The tests
 * match its output lines with regular expressions and compare them with
 * SocketConnection.ClientConnections.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Zalleren.Net2.Net2SvrComms.Tests
{
    /// <summary>
    /// Part 025's client sockets (in SvrCommsClientHost, a child process) against this server on
    /// 127.0.0.1: the key exchange, the answer to the "004" challenge that pairs master and slave,
    /// and a login request (no operator in the SQL stand-in: refused).
    /// </summary>
    [Collection("Client sockets")]
    public class RealClientTests
    {
        /// <summary>Runs the client; whileConnected sees its output while its sockets are still open.</summary>
        private static string RunClient(string testCase, Action<string> whileConnected = null)
        {
            var host = Path.Combine(Path.GetDirectoryName(typeof(RealClientTests).Assembly.Location), "SvrCommsClientHost.exe");
            var start = new ProcessStartInfo("mono", $"\"{host}\" {SocketConnection.MasterPort} {SocketConnection.SlavePort} {testCase}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true
            };
            using (var child = Process.Start(start))
            {
                var output = new StringBuilder();
                // Reading runs on its own task, so the 60-second wait below can fail the test
                // instead of hanging when the child never prints "done".
                var read = Task.Run(() =>
                {
                    string line;
                    while ((line = child.StandardOutput.ReadLine()) != null && line != "done")
                        output.AppendLine(line);
                });
                Assert.True(read.Wait(60000), "client did not finish");
                // The child is now blocked on Console.ReadLine, so its connections are still
                // registered on the server.
                whileConnected?.Invoke(output.ToString());
                // Closing stdin makes the child's ReadLine return, after which it exits.
                child.StandardInput.Close();
                Assert.True(child.WaitForExit(60000), "client did not exit");
                return output.ToString();
            }
        }

        [Fact]
        public void Client_secures_pairs_its_sockets_and_is_refused_a_login()
        {
            string[] keys = null;
            var output = RunClient("login", connected =>
            {
                // Each "authenticated True KEY" line carries the master key after one socket's
                // authentication: the first from the master socket, the second from the slave.
                keys = Regex.Matches(connected, "^authenticated True (\\S+)", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                Assert.Equal(2, keys.Length);
                Assert.Contains(SocketConnection.ClientConnections, c => c.MasterKey == keys[0] && c.ClientName == System.Environment.MachineName);
            });

            Assert.Equal(2, Regex.Matches(output, "^secured True", RegexOptions.Multiline).Count);
            // Equal keys show that the slave socket was paired under the same master key as the
            // master socket.
            Assert.Equal(keys[0], keys[1]);
            Assert.Contains("result Failed Failed", output);
        }

        [Fact]
        public void A_client_that_has_gone_leaves_the_client_list()
        {
            string masterKey = null;
            RunClient("login", connected => masterKey = Regex.Match(connected, "^authenticated True (\\S+)", RegexOptions.Multiline).Groups[1].Value);

            var deadline = DateTime.Now.AddSeconds(10);
            // The departed client is not removed at once, so the test polls every 50 ms for up to
            // ten seconds before asserting.
            while (SocketConnection.ClientConnections.Any(c => c.MasterKey == masterKey) && DateTime.Now < deadline)
                Thread.Sleep(50);
            Assert.DoesNotContain(SocketConnection.ClientConnections, c => c.MasterKey == masterKey);
        }

        [Theory]
        [InlineData("other-challenge")]
        [InlineData("unknown-master")]
        public void Authentication_is_refused(string testCase)
        {
            var output = RunClient(testCase);

            Assert.Contains("secured True", output);
            Assert.Contains("authenticated False", output);
        }
    }
}
