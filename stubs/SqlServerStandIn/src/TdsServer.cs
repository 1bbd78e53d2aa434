// A plain stand-in for SQL Server: the TCP listener on 127.0.0.1 and one TDS session per connection.
// It accepts any login and gives every batch and procedure call an empty answer; it keeps no data.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class TdsServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private volatile bool _stopped;
        private int _nextSpid = 51;

        /// <summary>Port 0 takes a free port; <see cref="Port"/> tells which after <see cref="Start"/>.</summary>
        public TdsServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "TDS listener" }.Start();
        }

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
            lock (_clients)
            {
                foreach (var client in _clients) client.Close();
                _clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; } // the listener was stopped
                lock (_clients) _clients.Add(client);
                var spid = (ushort)Interlocked.Increment(ref _nextSpid);
                new Thread(() => Serve(client, spid)) { IsBackground = true, Name = "TDS session " + spid }.Start();
            }
        }

        private void Serve(TcpClient client, ushort spid)
        {
            try
            {
                using (client) new TdsSession(client.GetStream(), spid).Run();
            }
            catch (Exception) { } // a closed connection or a request it cannot read ends the session only
            finally
            {
                lock (_clients) _clients.Remove(client);
            }
        }
    }
}
