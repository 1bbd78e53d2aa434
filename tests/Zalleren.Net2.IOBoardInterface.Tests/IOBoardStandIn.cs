// A plain stand-in for an IP IO board on 127.0.0.1: it answers detect and wake-up requests on
// UDP port 5000 with IM_HERE (sent to 127.0.0.1:5001), answers TCP XML requests with the data set
// for each function code (plain, not AES), and sends heartbeats to 127.0.0.1:44332.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Zalleren.Net2.IOBoardInterface.Tests
{
    public sealed class IOBoardStandIn : IDisposable
    {
        public const string Mac = "0011223344AA";
        private readonly TcpListener _tcp = new TcpListener(IPAddress.Loopback, 0);
        private UdpClient _udp;
        private volatile bool _stopped;

        /// <summary>Reply data by function code; a missing code is answered with empty data.</summary>
        public readonly ConcurrentDictionary<int, string> Replies = new ConcurrentDictionary<int, string>();
        /// <summary>Replies to send instead of a normal one (inner message text; {0} id, {1} function).</summary>
        public readonly ConcurrentQueue<string> RawReplies = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<(int Function, string Data)> Requests = new ConcurrentQueue<(int, string)>();
        public readonly ConcurrentQueue<string> UdpRequests = new ConcurrentQueue<string>();
        /// <summary>The DHCP flag IM_HERE reports: "01" on, "00" off.</summary>
        public string DhcpFlag = "00";

        public int TcpPort => ((IPEndPoint)_tcp.LocalEndpoint).Port;

        public IOBoardStandIn()
        {
            _tcp.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void StartUdp()
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 5000));
            new Thread(UdpLoop) { IsBackground = true }.Start();
        }

        public void SendHeartbeat(bool inputsChanged)
        {
            var text = "<Net10><Info>" + Mac + "7F000001" + "00000001" + (inputsChanged ? "1" : "0") + "0</Info></Net10>";
            using (var client = new UdpClient())
                client.Send(Encoding.ASCII.GetBytes(text), text.Length, new IPEndPoint(IPAddress.Loopback, 44332));
        }

        private void UdpLoop()
        {
            // IM_HERE: MAC, IP 127.0.0.1, subnet 255.0.0.0, gateway and static settings unset, DHCP flag.
            var imHere = "<Net10><IM_HERE>" + Mac + "7F000001" + "FF000000" + "00000000" + "00000000" + "00000000" + "00000000" + DhcpFlag + "</IM_HERE></Net10>";
            while (!_stopped)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var text = Encoding.ASCII.GetString(_udp.Receive(ref from));
                    UdpRequests.Enqueue(text);
                    if (text.Contains("<WakeUp>") || text.Contains("<WHOS_THERE>"))
                        _udp.Send(Encoding.ASCII.GetBytes(imHere), imHere.Length, new IPEndPoint(IPAddress.Loopback, 5001));
                }
                catch (Exception) { }
            }
        }

        private void AcceptLoop()
        {
            while (!_stopped)
            {
                try
                {
                    using (var client = _tcp.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var received = new StringBuilder();
                        var buffer = new byte[4096];
                        while (!received.ToString().Contains("</encryption>"))
                        {
                            int n = stream.Read(buffer, 0, buffer.Length);
                            if (n == 0) break;
                            received.Append(Encoding.ASCII.GetString(buffer, 0, n));
                        }
                        var b64 = Regex.Match(received.ToString(), "<data>(.*)</data>").Groups[1].Value;
                        var request = Encoding.ASCII.GetString(Convert.FromBase64String(b64));
                        var id = Regex.Match(request, "<id value=\"([0-9a-f]{8})\"").Groups[1].Value;
                        var function = Convert.ToInt32(Regex.Match(request, "function=\"([0-9a-f]{8})\"").Groups[1].Value, 16);
                        Requests.Enqueue((function, Regex.Match(request, "<data>(.*)</data>").Groups[1].Value));

                        string inner;
                        if (!RawReplies.TryDequeue(out inner))
                        {
                            string data;
                            Replies.TryGetValue(function, out data);
                            inner = "<message mac=\"" + Mac + "\"><header><id value=\"{0}\"/><firmware value=\"1.04\"/></header><body function=\"{1}\"><data>" + data + "</data></body><footer><hash>{2}</hash></footer></message>";
                        }
                        inner = inner.Replace("{0}", id).Replace("{1}", function.ToString("x8"));
                        var hash = Zalleren.Net2.Utils.CRC32.GetCRC32(Encoding.ASCII.GetBytes(inner.Substring(0, inner.IndexOf("</data>")))).ToString("X8");
                        inner = inner.Replace("{2}", hash);
                        var reply = "<message format=\"1.00\"><body><encryption type=\"AES\" format=\"BASE64\"><data>" + Convert.ToBase64String(Encoding.ASCII.GetBytes(inner)) + "</data></encryption></body></message>*f#g";
                        var bytes = Encoding.ASCII.GetBytes(reply);
                        stream.Write(bytes, 0, bytes.Length);
                        Thread.Sleep(50);
                    }
                }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            _stopped = true;
            _tcp.Stop();
            _udp?.Close();
        }
    }
}
