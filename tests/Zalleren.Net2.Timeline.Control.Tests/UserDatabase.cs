using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SqlServerStandIn;

namespace Zalleren.Net2.Timeline.Control.Tests
{
    /// <summary>
    /// The SQL Server stand-in on 127.0.0.1 behind a relay. The stand-in answers every call with no
    /// rows; the relay answers the timeline's user query (DataAccess.GetUsersByWhereClause: its
    /// hidden procedure and parameter names and its clause all come through as "&lt;unreadable&gt;",
    /// five times in one call) with the rows in Users (Id, Surname, FirstName, dep, categoryid).
    /// </summary>
    public sealed class UserDatabase : IDisposable
    {
        private static readonly byte[] Hidden = Encoding.Unicode.GetBytes("<unreadable>");
        private readonly TdsServer _server = new TdsServer(0);
        private readonly TcpListener _relay = new TcpListener(IPAddress.Loopback, 0);

        public readonly List<Tuple<int, string, string, int, int>> Users = new List<Tuple<int, string, string, int, int>>();

        public UserDatabase()
        {
            _server.Start();
            _relay.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public string ConnectionString => "Data Source=127.0.0.1," + ((IPEndPoint)_relay.LocalEndpoint).Port
            + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5;Pooling=false";

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _relay.AcceptTcpClient().GetStream();
                    var server = new TcpClient("127.0.0.1", _server.Port).GetStream();
                    int replace = 0;
                    Pump(() =>
                    {
                        var buffer = new byte[8192];
                        int n;
                        while ((n = client.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (Count(buffer, n, Hidden) == 5)
                                Interlocked.Exchange(ref replace, 1);
                            server.Write(buffer, 0, n);
                        }
                    });
                    Pump(() =>
                    {
                        var header = new byte[8];
                        while (Read(server, header))
                        {
                            var body = new byte[((header[2] << 8) | header[3]) - 8];
                            Read(server, body);
                            if (Interlocked.Exchange(ref replace, 0) == 1)
                                body = UsersReply();
                            header[2] = (byte)((body.Length + 8) >> 8);
                            header[3] = (byte)(body.Length + 8);
                            client.Write(header, 0, 8);
                            client.Write(body, 0, body.Length);
                        }
                    });
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            // Mono's listener, once stopped, refuses the next accept this way.
            catch (InvalidOperationException) { }
        }

        /// <summary>COLMETADATA, the ROWs, DONEINPROC, RETURNSTATUS 0, DONEPROC (MS-TDS 2.2.7).</summary>
        private byte[] UsersReply()
        {
            var w = new BinaryWriter(new MemoryStream());
            byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
            w.Write((byte)0x81); w.Write((ushort)5);
            w.Write(0); w.Write((ushort)0); w.Write((byte)0x38); Name(w, "Id");
            w.Write(0); w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)200); w.Write(collation); Name(w, "Surname");
            w.Write(0); w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)200); w.Write(collation); Name(w, "FirstName");
            w.Write(0); w.Write((ushort)0); w.Write((byte)0x38); Name(w, "dep");
            w.Write(0); w.Write((ushort)0); w.Write((byte)0x38); Name(w, "categoryid");
            foreach (var user in Users)
            {
                w.Write((byte)0xD1); w.Write(user.Item1);
                Text(w, user.Item2); Text(w, user.Item3);
                w.Write(user.Item4); w.Write(user.Item5);
            }
            w.Write((byte)0xFF); w.Write((ushort)0x11); w.Write((ushort)0xC1); w.Write((long)Users.Count);
            w.Write((byte)0x79); w.Write(0);
            w.Write((byte)0xFE); w.Write((ushort)0); w.Write((ushort)0); w.Write(0L);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        private static void Name(BinaryWriter w, string name)
        {
            w.Write((byte)name.Length);
            w.Write(Encoding.Unicode.GetBytes(name));
        }

        private static void Text(BinaryWriter w, string text)
        {
            var bytes = Encoding.Unicode.GetBytes(text);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        private static int Count(byte[] buffer, int count, byte[] pattern)
        {
            int found = 0;
            for (int i = 0; i + pattern.Length <= count; i++)
            {
                int j = 0;
                while (j < pattern.Length && buffer[i + j] == pattern[j]) j++;
                if (j == pattern.Length) found++;
            }
            return found;
        }

        private static bool Read(Stream stream, byte[] buffer)
        {
            for (int read = 0; read < buffer.Length; )
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        private static void Pump(Action pump)
        {
            new Thread(() =>
            {
                try { pump(); }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _relay.Stop();
            _server.Dispose();
        }
    }
}
