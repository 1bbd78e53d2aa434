using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SqlServerStandIn;

namespace Zalleren.Tests.Shared
{
    /// <summary>
    /// Test helper: a relay in front of the SQL Server stand-in, which answers every request with no
    /// rows. It keeps each request the data code sends, and answers a request whose text holds one
    /// of the given texts with that text's TDS tokens in place of the stand-in's reply.
    /// </summary>
    public sealed class SqlRelay : IDisposable
    {
        private readonly TdsServer _server = new TdsServer(0);
        private readonly TcpListener _relay = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<TcpClient> _connections = new List<TcpClient>();
        private readonly List<byte[]> _requests = new List<byte[]>();
        private readonly Dictionary<string, byte[]> _answers = new Dictionary<string, byte[]>();

        public SqlRelay()
        {
            _server.Start();
            _relay.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public string ConnectionString => "Data Source=127.0.0.1," + ((IPEndPoint)_relay.LocalEndpoint).Port
            + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5;Pooling=false";

        /// <summary>Requests holding <paramref name="text"/> get <paramref name="tokens"/> as their reply.</summary>
        public void Answer(string text, byte[] tokens)
        {
            lock (_answers) _answers[Latin(Encoding.Unicode.GetBytes(text))] = tokens;
        }

        /// <summary>
        /// The TDS tokens of one result set (COLMETADATA, ROWs, DONE): an int or bit column where the
        /// first row holds an int or bool, else an nvarchar column; <paramref name="more"/> marks a later set.
        /// </summary>
        public static byte[] ResultSet(string[] columns, object[][] rows, bool more = false)
        {
            var w = new System.IO.BinaryWriter(new System.IO.MemoryStream());
            w.Write((byte)0x81); w.Write((ushort)columns.Length);
            for (int i = 0; i < columns.Length; i++)
            {
                w.Write(0);
                if (rows.Length > 0 && rows[0][i] is int) { w.Write((ushort)0); w.Write((byte)0x38); }
                else if (rows.Length > 0 && rows[0][i] is bool) { w.Write((ushort)0); w.Write((byte)0x32); }
                else { w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); }
                w.Write((byte)columns[i].Length); w.Write(Encoding.Unicode.GetBytes(columns[i]));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                foreach (object value in row)
                {
                    if (value is int number) { w.Write(number); continue; }
                    if (value is bool flag) { w.Write(flag); continue; }
                    byte[] bytes = Encoding.Unicode.GetBytes((string)value);
                    w.Write((ushort)bytes.Length); w.Write(bytes);
                }
            }
            w.Write((byte)0xFD); w.Write((ushort)(more ? 0x11 : 0x10)); w.Write((ushort)0xC1); w.Write((long)rows.Length);
            return ((System.IO.MemoryStream)w.BaseStream).ToArray();
        }

        /// <summary>True when one request held every part: texts as UTF-16 (as SQL Server sends them), byte arrays as given.</summary>
        public bool Sent(params object[] parts)
        {
            string[] wanted = parts.Select(p => p is string s ? Latin(Encoding.Unicode.GetBytes(s)) : Latin((byte[])p)).ToArray();
            lock (_requests) return _requests.Any(r => wanted.All(Latin(r).Contains));
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _relay.AcceptTcpClient();
                    var server = new TcpClient("127.0.0.1", _server.Port);
                    lock (_connections) _connections.AddRange(new[] { client, server });
                    // One reply per request message; a message ends with the packet whose status has bit 0 set.
                    var replies = new Queue<byte[]>();
                    var request = new List<byte>();
                    new Thread(() => Pass(client, server, packet =>
                    {
                        request.AddRange(packet.Skip(8));
                        if ((packet[1] & 1) == 0) return packet;
                        byte[] message = request.ToArray();
                        request.Clear();
                        lock (_requests) _requests.Add(message);
                        string text = Latin(message);
                        lock (_answers) lock (replies) replies.Enqueue(_answers.FirstOrDefault(a => text.Contains(a.Key)).Value);
                        return packet;
                    })) { IsBackground = true }.Start();
                    new Thread(() => Pass(server, client, packet =>
                    {
                        byte[] tokens = null;
                        lock (replies) if ((packet[1] & 1) == 1 && replies.Count > 0) tokens = replies.Dequeue();
                        if (tokens == null) return packet;
                        var reply = packet.Take(8).Concat(tokens).ToArray();
                        reply[2] = (byte)(reply.Length >> 8);
                        reply[3] = (byte)reply.Length;
                        return reply;
                    })) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // the relay was stopped
            }
        }

        /// <summary>Passes TDS packets on (8-byte header, length in bytes 2 and 3), each through <paramref name="change"/>.</summary>
        private static void Pass(TcpClient from, TcpClient to, Func<byte[], byte[]> change)
        {
            try
            {
                var header = new byte[8];
                while (Read(from, header, 0, 8))
                {
                    var packet = new byte[(header[2] << 8) | header[3]];
                    Array.Copy(header, packet, 8);
                    if (!Read(from, packet, 8, packet.Length - 8)) return;
                    packet = change(packet);
                    to.GetStream().Write(packet, 0, packet.Length);
                }
            }
            catch (Exception)
            {
                // a side closed
            }
        }

        private static bool Read(TcpClient from, byte[] buffer, int offset, int count)
        {
            for (int n; count > 0; offset += n, count -= n)
                if ((n = from.GetStream().Read(buffer, offset, count)) <= 0) return false;
            return true;
        }

        private static string Latin(byte[] bytes) => new string(bytes.Select(b => (char)b).ToArray());

        public void Dispose()
        {
            _relay.Stop();
            lock (_connections) _connections.ForEach(c => c.Close());
            _server.Dispose();
        }
    }
}
