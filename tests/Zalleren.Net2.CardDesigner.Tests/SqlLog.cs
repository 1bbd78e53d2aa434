/*
 * Starts a local TdsServer and a TCP relay on loopback. Clients connect to the relay through
 * ConnectionString, and Accept opens a fresh connection to the server for each one. Two Pump
 * threads then copy bytes in each direction. Only client-to-server bytes are appended to the
 * shared _sent list, under a lock on that list, so Sent can search all traffic so far for the
 * UTF-16 form of a string. Dispose stops the relay listener, which ends Accept, and then disposes
 * the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SqlServerStandIn;

namespace Zalleren.Net2.CardDesigner.Tests
{
    /// <summary>
    /// The SQL Server stand-in on 127.0.0.1 behind a relay that keeps what clients send it, so a test
    /// can tell which statement or procedure (and which value) reached the database.
    /// </summary>
    public sealed class SqlLog : IDisposable
    {
        private readonly TdsServer _server = new TdsServer(0);
        /// <summary>
        /// Port 0 lets the operating system pick a free port; ConnectionString reads the chosen
        /// port back from LocalEndpoint once Start has run.
        /// </summary>
        private readonly TcpListener _relay = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Every byte sent by any client, across all connections, joined in arrival order and never
        /// cleared; guarded by locking the list itself.
        /// </summary>
        private readonly List<byte> _sent = new List<byte>();

        public SqlLog()
        {
            _server.Start();
            _relay.Start();
            // A background thread, so the blocking accept loop does not keep the test process
            // alive.
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public string ConnectionString => "Data Source=127.0.0.1," + ((IPEndPoint)_relay.LocalEndpoint).Port
            + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5;Pooling=false";

        /// <summary>Whether a client sent this text (SQL Server sends text as UTF-16).</summary>
        public bool Sent(string text)
        {
            // Encoding.Unicode is UTF-16 little-endian, so "ab" becomes the four bytes 61 00 62
            // 00.
            byte[] pattern = Encoding.Unicode.GetBytes(text);
            lock (_sent)
            {
                // Tries each start position with room for the whole pattern: with 10 bytes sent
                // and a 4-byte pattern, i runs 0 to 6. An empty text matches at i = 0 and returns
                // true even when nothing was sent.
                for (int i = 0; i + pattern.Length <= _sent.Count; i++)
                {
                    int j = 0;
                    while (j < pattern.Length && _sent[i + j] == pattern[j])
                        j++;
                    if (j == pattern.Length)
                        return true;
                }
            }
            return false;
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    // Blocks until a client connects; _relay.Stop in Dispose makes this throw, and
                    // the catches below end the loop.
                    TcpClient client = _relay.AcceptTcpClient();
                    // One server connection per accepted client, so every client gets its own pair
                    // of pumps.
                    var server = new TcpClient("127.0.0.1", _server.Port);
                    Pump(client.GetStream(), server.GetStream(), true);
                    Pump(server.GetStream(), client.GetStream(), false);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Pump(Stream from, Stream to, bool record)
        {
            // Each direction runs on its own thread, so a blocking Read on one side never stalls
            // the other.
            new Thread(() =>
            {
                var buffer = new byte[8192];
                try
                {
                    int n;
                    // Read returns 0 once the sender closes, which ends this direction; reads and
                    // writes on a closed stream are caught below.
                    while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Bytes are recorded before they are forwarded, so they are already in
                        // _sent by the time the server can act on them.
                        if (record)
                            lock (_sent)
                                for (int i = 0; i < n; i++)
                                    _sent.Add(buffer[i]);
                        to.Write(buffer, 0, n);
                    }
                }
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
