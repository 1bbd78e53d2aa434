/*
 * Wraps a UdpClient bound to a local endpoint for COM clients. Open binds it and starts an
 * asynchronous receive loop, and each datagram is raised through Receive with the sender's IP
 * address. The payload is either text decoded with _encoding or, after SetEncoding has been called
 * with one particular name, a Base64 string of the raw bytes. Send and SendBytes use the bound
 * client when Open succeeded, and otherwise a temporary client for each call; both return the
 * bytes sent, or -1 on any failure. Close sets _closing and clears the client, which ends the
 * loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
namespace Zalleren.Net2.Comms
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None), ComSourceInterfaces(typeof(IReceiveEvent))]
    [Guid("DAAEE5BA-E687-4AD9-B869-DD5B4D34F64B"), ProgId("Zalleren.Net2.Comms.Udp")]
    public partial class Udp : IUdp
    {
        public event ReceiveHandler Receive;
        private Encoding _encoding = Encoding.UTF8;
        private bool _closing;
        private IPEndPoint _ep;
        private UdpClient _udpClient;
        /// <summary>
        /// Set only by SetEncoding. It changes how received datagrams are turned into strings;
        /// sending always uses _encoding.
        /// </summary>
        private bool _useBase64Encoding;
        ~Udp()
        {
            Close();
        }

        public bool Open(string address, int port)
        {
            try
            {
                // Releases any previously opened client before binding again. Close returns at
                // once when there is none.
                Close();
                _closing = false;
                // Null, an empty string, or this one literal binds to IPAddress.Any. Any other
                // string must parse as an IP address; if it does not, Parse throws and Open
                // returns false.
                if ((address == "") || ((address == null) || (address == literal_ShIjkAYbwLKjHKlz("XFYFfeZzEsqfO8Q3oVklJA=="))))
                {
                    _ep = new IPEndPoint(IPAddress.Any, port);
                }
                else
                {
                    _ep = new IPEndPoint(IPAddress.Parse(address), port);
                }
                _udpClient = new UdpClient();
                // ReuseAddress is set before Bind so that other sockets can bind the same port.
                _udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // This IP-level option, identified by a number from ResourceArrays, must also be
                // set before Bind.
                _udpClient.Client.SetSocketOption(SocketOptionLevel.IP, (SocketOptionName)ResourceArrays.GetInt(8), true);
                _udpClient.Client.Bind(_ep);
                // The callback ignores the state argument and reads the _udpClient field instead.
                _udpClient.BeginReceive(new AsyncCallback(ReceiveCallback), _udpClient);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            IPEndPoint endPoint = null;
            string message = null;
            try
            {
                // The callback can still run after Close has cleared the field. The finally block
                // still runs here, but Close has set _closing, so no new receive starts.
                if (_udpClient == null)
                {
                    return;
                }
                // A placeholder that EndReceive replaces with the sender's endpoint.
                endPoint = new IPEndPoint(IPAddress.Any, 0);
                byte[] inbuf = _udpClient?.EndReceive(ar, ref endPoint);
                if (_useBase64Encoding == true)
                {
                    // Base64 passes binary payloads through unchanged, for example the bytes 0x00
                    // 0xFF become "AP8=".
                    message = Convert.ToBase64String(inbuf);
                }
                else
                {
                    message = _encoding.GetString(inbuf);
                }
                // Only the sender's IP address is passed; its port is dropped.
                Receive?.Invoke(message, endPoint.Address.ToString());
            }
            catch (Exception)
            {
                // A failure on one datagram raises no event, and the finally block below still
                // re-arms the loop unless Close was called.
                return;
            }
            finally
            {
                if (_closing == false)
                {
                    try
                    {
                        _udpClient?.BeginReceive(new AsyncCallback(ReceiveCallback), null);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public int Send(string data, string destination, int port)
        {
            UdpClient client = null;
            int bytesSent;
            try
            {
                // A null data string makes GetBytes throw, and the catch turns that into -1.
                byte[] bytes = _encoding.GetBytes(data);
                if (_udpClient != null)
                {
                    // The datagram goes out from the bound local port to the given destination.
                    bytesSent = _udpClient.Send(bytes, bytes.Length, destination, port);
                }
                else
                {
                    // Without an open client, a temporary client connected to the destination
                    // sends once and is disposed, so the source port is an ephemeral one.
                    client = new UdpClient(destination, port);
                    try
                    {
                        bytesSent = client.Send(bytes, bytes.Length);
                    }
                    finally
                    {
                        client?.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure returns -1, including an unresolvable destination or a send error.
                bytesSent = -1;
            }
            return bytesSent;
        }

        public int SendBytes(object data, string destination, int port)
        {
            byte[] buffer = null;
            UdpClient client = null;
            int bytesSent;

            try
            {
                if (data == null)
                {
                    // This exception, and the one below, are caught at the end of the method and
                    // become -1; callers never see them.
                    throw new ArgumentNullException(literal_ShIjkAYbwLKjHKlz("HYeld+8SiKpkWbtuvCLjsA=="));
                }
                buffer = data as byte[];
                if (buffer == null)
                {
                    // A one-dimensional byte array that the byte[] cast rejects, such as one with
                    // a non-zero lower bound, is copied into a zero-based buffer.
                    Array array = data as Array;
                    if ((array != null) && (array.Rank == 1) && (array.GetType().GetElementType() == typeof(byte)))
                    {
                        buffer = new byte[array.Length];
                        array.CopyTo(buffer, 0);
                    }
                    else
                    {
                        throw new ArgumentException(literal_ShIjkAYbwLKjHKlz("8olEgNfYjKHPyCguNcvGlJFJepz0fITg2wDeE6W8gp4D60xwcEN1u5kG7y0+hSc8"), literal_ShIjkAYbwLKjHKlz("HYeld+8SiKpkWbtuvCLjsA=="));
                    }
                }
                if (_udpClient != null)
                {
                    bytesSent = _udpClient.Send(buffer, buffer.Length, destination, port);
                }
                else
                {
                    client = new UdpClient(destination, port);
                    try
                    {
                        bytesSent = client.Send(buffer, buffer.Length);
                    }
                    finally
                    {
                        client?.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                bytesSent = -1;
            }
            return bytesSent;
        }
        public int Timeout
        {
            set
            {
                // Only has an effect after a successful Open.
                if ((_udpClient != null) && (_udpClient.Client != null))
                {
                    _udpClient.Client.SendTimeout = value;
                }
            }
        }
        public void Close()
        {
            // If nothing was opened there is nothing to release, and _closing keeps its current
            // value.
            if (_udpClient == null)
            {
                return;
            }
            // Set before closing the client so a pending callback does not re-arm.
            _closing = true;
            try
            {
                _udpClient?.Close();
            }
            finally
            {
                _ep = null;
                _udpClient = null;
            }
        }
        public void SetEncoding(string encoding)
        {
            try
            {
                // Cleared first, so a successful switch to an ordinary encoding name turns Base64
                // off.
                _useBase64Encoding = false;
                // One specific name turns on Base64 for received data and sets _encoding to the
                // encoding named by c.af(7516), which sending still uses.
                if (encoding == c.af(7511))
                {
                    _useBase64Encoding = true;
                    _encoding = Encoding.GetEncoding(c.af(7516));
                }
                else
                {
                    _encoding = Encoding.GetEncoding(encoding);
                }
            }
            catch
            {
                // Names the platform does not know fall back to UTF-8.
                _encoding = Encoding.UTF8;
            }
        }
    }
}
