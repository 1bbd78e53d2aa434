using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SqlServerStandIn;
using Xunit;
using Zalleren.Net2.Activation;
using Zalleren.Net2.Utils;

// DataProvider's connection string and the service's scan state are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalleren.Net2.DisclosureService.Tests
{
    public class DisclosureTests : IDisposable
    {
        private readonly TdsServer _sql = new TdsServer(0);

        public DisclosureTests()
        {
            _sql.Start();
            DataProvider.ConnectionString = ConnectionTo(_sql.Port);
        }

        public void Dispose() => _sql.Dispose();

        private static string ConnectionTo(int port) =>
            "Data Source=127.0.0.1," + port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Sends the pending records the way the service's disclosure pass does, to a web service on
        /// 127.0.0.1 that answers with the given DocumentError, <paramref name="calls"/> times in a row;
        /// returns whether all were done, and the last request.
        /// </summary>
        private static bool Disclose(IList<DisclosureInfoVo> infos, string documentError, out string request, int calls = 1)
        {
            var url = "http://127.0.0.1:" + FreePort() + "/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                string body = null;
                var server = new Thread(() =>
                {
                    for (var n = 0; n < calls; n++)
                    {
                        var ctx = listener.GetContext();
                        using (var reader = new StreamReader(ctx.Request.InputStream)) body = reader.ReadToEnd();
                        var reply = Encoding.UTF8.GetBytes(
                            "<soap12:Envelope xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\"><soap12:Body>" +
                            "<confirmInstallResponse xmlns=\"http://webservice.example/\"><confirmInstallResult>" +
                            "<DocumentError>" + documentError + "</DocumentError></confirmInstallResult></confirmInstallResponse>" +
                            "</soap12:Body></soap12:Envelope>");
                        ctx.Response.ContentLength64 = reply.Length;
                        ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                        ctx.Response.Close();
                    }
                });
                server.Start();

                var consumer = typeof(DisclosureSrv).Assembly.GetType("Zalleren.Net2.DisclosureService.WebServiceConsumer");
                var activation = new ActivationInfoVo { InstallerKey = "K", OriginalSiteId = "S", ActivationWebServiceUrl = url + "{0}" };
                var sent = true;
                for (var n = 0; n < calls; n++)
                    sent &= (bool)consumer.GetMethod("UpdateDisclosureInfo").Invoke(null, new object[] { activation, infos, null });

                server.Join(10000);
                request = body;
                return sent;
            }
        }

        [Theory]
        [InlineData("0", true)]
        [InlineData("Invalid key", false)]
        public void A_disclosure_is_done_only_when_the_service_accepts_it(string documentError, bool expected)
        {
            Assert.Equal(expected, Disclose(new List<DisclosureInfoVo>(), documentError, out var request));
            Assert.Contains("<InstallerKey>K</InstallerKey>", request);
        }

        [Fact]
        public void Each_of_several_disclosures_to_one_service_gets_its_reply()
        {
            // Two connections to one host is the default limit, so a third call waits for one
            // that an earlier call still holds.
            Assert.True(Disclose(new List<DisclosureInfoVo>(), "0", out _, 3));
        }

        [Fact]
        public void Added_and_removed_units_are_sent_under_their_device_type()
        {
            var infos = new List<DisclosureInfoVo>
            {
                new DisclosureInfoVo(1, 1, 1234, "AddDisclosure"),
                new DisclosureInfoVo(2, 2, 5678, "RemoveDisclosure")
            };

            Assert.True(Disclose(infos, "0", out var request));

            Assert.Contains("<DisclosureAdded><UnitSerials>1234</UnitSerials></DisclosureAdded>", request);
            Assert.Contains("<PurseRemoved><UnitSerials>5678</UnitSerials></PurseRemoved>", request);
            Assert.Contains("<DisclosureRemoved />", request);
            Assert.Contains("<PurseAdded />", request);
        }

        [Fact]
        public void Drive_details_are_stored_in_the_form_the_scan_is_read_back_in()
        {
            var drive = DriveInfo.GetDrives().First(d => d.DriveType == DriveType.Fixed && d.IsReady);
            var sent = new MemoryStream();
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            new Thread(() =>
            {
                // Relays each connection to the SQL stand-in and keeps what the client sends.
                while (true)
                {
                    TcpClient client;
                    try { client = proxy.AcceptTcpClient(); } catch (Exception) { return; }
                    var upstream = new TcpClient("127.0.0.1", _sql.Port);
                    Pump(client.GetStream(), upstream.GetStream(), sent);
                    Pump(upstream.GetStream(), client.GetStream(), null);
                }
            }) { IsBackground = true }.Start();
            DataProvider.ConnectionString = ConnectionTo(((IPEndPoint)proxy.LocalEndpoint).Port) + ";Pooling=false";

            new DisclosureSrv(null);
            proxy.Stop();

            string written;
            lock (sent) written = Encoding.GetEncoding(1252).GetString(sent.ToArray()) + Encoding.Unicode.GetString(sent.ToArray());
            Assert.Contains(drive.Name + "^" + drive.TotalSize + "^", written);
        }

        private static void Pump(Stream from, Stream to, MemoryStream copy)
        {
            new Thread(() =>
            {
                var buffer = new byte[8192];
                int n;
                try
                {
                    while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (copy != null) lock (copy) copy.Write(buffer, 0, n);
                        to.Write(buffer, 0, n);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }
    }
}
