// Plain stand-in for the Net2 Online REST service (a cloud host): an HTTPS listener on 127.0.0.1 only,
// answering each request through the handler the test sets. NET2_SERVER_URL points the library at it;
// NET2_AUTH_URL points the identity provider at an ADFS-style address on the same listener, which the
// token library refuses up front (no network), so requests go out without a token as the code allows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Net2OnlineLibrary.Tests
{
    public sealed class StandInRequest
    {
        public string Method;
        public string Path;
        public string Body;
    }

    public static class RestStandIn
    {
        private static readonly X509Certificate2 Certificate =
            new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standin.pfx"), "standin");
        private static readonly TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);

        public static readonly List<StandInRequest> Requests = new List<StandInRequest>();
        public static Func<StandInRequest, (int Status, string Body)> Handler = r => (404, "");

        static RestStandIn()
        {
            Listener.Start();
            var url = "https://127.0.0.1:" + ((IPEndPoint)Listener.LocalEndpoint).Port;
            Environment.SetEnvironmentVariable("NET2_SERVER_URL", url);
            Environment.SetEnvironmentVariable("NET2_AUTH_URL", url + "/adfs/");
            // The stand-in's self-signed certificate is trusted for this process only: Mono's HttpClient
            // (SocketsHttpHandler) ignores ServicePointManager's callback but honours the default TLS trust anchors.
            var settings = Type.GetType("Mono.Security.Interface.MonoTlsSettings, Mono.Security")
                .GetProperty("DefaultSettings").GetValue(null);
            settings.GetType().GetProperty("TrustAnchors").SetValue(settings, new X509CertificateCollection { Certificate });
            // The library applies NET2_SERVER_URL only when a request is sent, after that request's URI was
            // built; applying it now keeps even the first request on the stand-in.
            Net2OnlineFunctions.SettingsOverride();
            Task.Run(AcceptLoop);
        }

        /// <summary>Clears the recorded requests and sets the answer for the next test.</summary>
        public static void Reset(Func<StandInRequest, (int Status, string Body)> handler)
        {
            lock (Requests) Requests.Clear();
            Handler = handler;
        }

        private static async Task AcceptLoop()
        {
            while (true)
            {
                var client = await Listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        }

        private static async Task Serve(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                await ssl.AuthenticateAsServerAsync(Certificate, false, SslProtocols.Tls12, false);
                var reader = new StreamReader(ssl, Encoding.ASCII);
                var requestLine = (await reader.ReadLineAsync()).Split(' ');
                int length = 0;
                string line;
                while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                {
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring(15).Trim());
                }
                var body = new char[length];
                for (int read = 0; read < length;) read += await reader.ReadAsync(body, read, length - read);
                var request = new StandInRequest { Method = requestLine[0], Path = requestLine[1], Body = new string(body) };
                lock (Requests) Requests.Add(request);

                var (status, text) = Handler(request);
                var bytes = Encoding.UTF8.GetBytes(text);
                var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} X\r\nContent-Type: application/json\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n");
                await ssl.WriteAsync(head, 0, head.Length);
                await ssl.WriteAsync(bytes, 0, bytes.Length);
                await ssl.FlushAsync();
            }
        }
    }
}
