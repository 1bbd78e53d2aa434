/*
 * Wraps one IPv4 TCP stream socket for COM clients. Connect opens the connection and starts an
 * asynchronous receive loop, and each chunk it receives is decoded with the current encoding and
 * raised through Receive together with the host name. Send writes encoded text, and when there is
 * no socket or it is no longer connected, it first closes and reconnects to the host and port
 * remembered from the last Connect. Close sets the _closing flag, which the callback checks before
 * it re-arms, and then releases the socket. ReuseAddress and Timeout only act on an existing
 * socket, and the finalizer calls Close.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalleren.Net2.Comms
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None), ComSourceInterfaces(typeof(IReceiveEvent))]
    [Guid("7EC651AC-E401-40DF-B9D8-E4069E9D7DAC"), ProgId("Zalleren.Net2.Comms.Tcp")]
    public class Tcp : ITcp
    {
        /// <summary>
        /// The most bytes one receive can return, so each Receive event carries at most this many
        /// bytes.
        /// </summary>
        private static readonly int READBUFFERSIZE = ResourceArrays.GetInt(1);
        private const AddressFamily SOCKETADDRESSFAMILY = AddressFamily.InterNetwork;
        private const SocketType SOCKETTYPE = SocketType.Stream;
        private const ProtocolType SOCKETPROTOCOLTYPE = ProtocolType.Tcp;
        private const SocketFlags RECEIVESOCKETFLAGS = SocketFlags.None;
        private const int LINGER = 2;

        public event ReceiveHandler Receive;
        private bool _closing;
        private Encoding _encoding = Encoding.UTF8;
        /// <summary>
        /// One buffer is shared by every receive. This works because only one BeginReceive is
        /// outstanding at a time: the callback copies the data out before it re-arms.
        /// </summary>
        private readonly byte[] _buffer = new byte[READBUFFERSIZE];
        private Socket _socket = null;
        
        /// <summary>
        /// _host and _port are remembered so that Send can reconnect. _port stays at -1 until
        /// Connect is called.
        /// </summary>
        private string _host = string.Empty;
        private int _port = -1;

        ~Tcp()
        {
            Close();
        }

        public bool Connect(string host, int port)
        {
            // The host and port are stored before the attempt, so a later Send retries the same
            // endpoint even if this connect fails.
            _host = host;
            _port = port;

            try
            {
                _socket = new Socket(SOCKETADDRESSFAMILY, SOCKETTYPE, SOCKETPROTOCOLTYPE);
                // Reset here so that, after an earlier Close, the new receive loop keeps
                // re-arming.
                _closing = false;
                // This call blocks until the connection is made. A SocketException skips the
                // receive setup, and the result then comes from Connected.
                _socket.Connect(host, port);
                _socket.BeginReceive(
                    _buffer,
                    /* offset */ 0,
                    /* size */ READBUFFERSIZE,
                    /* flags */ RECEIVESOCKETFLAGS,
                    /* callback */ ReceiveCallback,
                    /* state */ null
                );
                _socket.LingerState.Enabled = true;
                _socket.LingerState.LingerTime = LINGER;
            }
            catch (SocketException)
            {
            }
            // True only when the connection was established.
            return _socket.Connected;
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                SocketError errorCode;
                // Zero bytes means the peer closed the connection; no event is raised and
                // receiving stops.
                int bytesRead = _socket.EndReceive(ar, out errorCode);
                if ((bytesRead > 0) && (errorCode == SocketError.Success))
                {
                    // Only the first bytesRead bytes are copied, because the reused buffer may
                    // still hold older data past that point.
                    byte[] bytes = _buffer.Take(bytesRead).ToArray();
                    string data = _encoding.GetString(bytes);
                    // The second argument is the host string passed to Connect, not the address of
                    // the peer.
                    Receive?.Invoke(data, _host);
                }
                // The loop re-arms only while Close has not been called and the read succeeded.
                // Once it stops, no more events arrive until the next Connect.
                if ((_closing == false) && (bytesRead > 0) && (errorCode == SocketError.Success))
                {
                    _socket.BeginReceive(_buffer, 0, READBUFFERSIZE, RECEIVESOCKETFLAGS, new AsyncCallback(ReceiveCallback), null);
                }
            }
            catch (Exception)
            {
            }
        }

        public bool Send(string data)
        {
            // A null or dropped socket triggers Close followed by a fresh Connect. If reconnecting
            // fails, Send returns false without sending.
            if ((_socket == null) || (_socket.Connected == false))
            {
                Close();
                if (Connect(_host, _port) == false)
                {
                    return false;
                }
            }
            byte[] bytes = _encoding.GetBytes(data);
            // This is a synchronous send, and any exception it throws reaches the caller.
            _socket.Send(bytes, 0, bytes.Length, SocketFlags.None);
            return true;
        }

        public bool ReuseAddress
        {
            set
            {
                // Does nothing when there is no socket.
                _socket?.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, value);
            }
        }

        public int Timeout
        {
            set
            {
                if (_socket != null)
                {
                    // SendTimeout is in milliseconds and applies only to this socket, so a socket
                    // created later by a reconnect does not get the value.
                    _socket.SendTimeout = value;
                }
            }
        }

        public int State
        {
            get
            {
                // Reports Disconnected when there is no socket, for example after Close, which
                // sets it to null.
                ConnectionState state = ConnectionState.Disconnected;
                if ((_socket != null) && (_socket.Connected == true))
                {
                    state = ConnectionState.Connected;
                }
                return (int)state;
            }
        }

        public void Close()
        {
            // Set first, so a receive callback that completes during teardown does not start
            // another receive.
            _closing = true;
            try
            {
                // Shutdown is called before Disconnect and Close so pending data is flushed; a
                // failure there is ignored and the socket is still closed and cleared.
                _socket?.Shutdown(SocketShutdown.Both);
                _socket?.Disconnect(false);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                _socket?.Close();
                // Cleared so that State reports Disconnected and the next Send reconnects.
                _socket = null;
            }
        }

        public void SetEncoding(string encoding)
        {
            try
            {
                // A name the platform does not recognize throws, and the catch falls back to
                // UTF-8.
                _encoding = Encoding.GetEncoding(encoding);
            }
            catch
            {
                _encoding = Encoding.UTF8;
            }
        }
    }
}
