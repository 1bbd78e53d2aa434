using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SqlServerStandIn;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Core.Tests
{
    /// <summary>
    /// The SQL Server stand-in on 127.0.0.1 behind a relay that counts what clients send it, so a
    /// test can tell whether a manager reached the database. DataProvider's connection string
    /// points at the relay.
    /// </summary>
    public sealed class SqlRecorder : IDisposable
    {
        private readonly TdsServer _server = new TdsServer(0);
        private readonly TcpListener _relay = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Total bytes clients have sent. Pump threads add to it and the test thread reads it, so
        /// every access goes through Interlocked.
        /// </summary>
        private long _sent;

        public SqlRecorder()
        {
            _server.Start();
            _relay.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            // Pooling=false makes every open a new physical connection, so each one passes through
            // the relay and is counted rather than reusing an earlier socket.
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + ((IPEndPoint)_relay.LocalEndpoint).Port
                + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5;Pooling=false";
        }

        /// <summary>How many bytes clients have sent the database so far.</summary>
        public int BytesSent
        {
            // Interlocked.Read returns the whole 64-bit value even while pump threads are adding
            // to it; the result is then narrowed to int.
            get { return (int)Interlocked.Read(ref _sent); }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _relay.AcceptTcpClient();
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
            new Thread(() =>
            {
                var buffer = new byte[8192];
                try
                {
                    int n;
                    // Read returns 0 once the sending side closes, which ends the copy; exceptions
                    // from a closed or disposed stream also end the thread quietly.
                    while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (record) Interlocked.Add(ref _sent, n);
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
