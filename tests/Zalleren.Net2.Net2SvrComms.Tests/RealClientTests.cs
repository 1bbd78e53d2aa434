using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
        private static string RunClient(string testCase)
        {
            var host = Path.Combine(Path.GetDirectoryName(typeof(RealClientTests).Assembly.Location), "SvrCommsClientHost.exe");
            var start = new ProcessStartInfo("mono", $"\"{host}\" {SocketConnection.MasterPort} {SocketConnection.SlavePort} {testCase}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var child = Process.Start(start))
            {
                var output = child.StandardOutput.ReadToEndAsync();
                Assert.True(child.WaitForExit(60000), "client did not finish");
                return output.Result;
            }
        }

        [Fact]
        public void Client_secures_pairs_its_sockets_and_is_refused_a_login()
        {
            var output = RunClient("login");

            Assert.Equal(2, Regex.Matches(output, "^secured True", RegexOptions.Multiline).Count);
            var keys = Regex.Matches(output, "^authenticated True (\\S+)", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(2, keys.Length);
            Assert.Equal(keys[0], keys[1]);
            Assert.Contains(SocketConnection.ClientConnections, c => c.MasterKey == keys[0] && c.ClientName == System.Environment.MachineName);
            Assert.Contains("result Failed Failed", output);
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
