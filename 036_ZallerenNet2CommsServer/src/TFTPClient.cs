using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// TFTP client (RFC 1350, octet mode) that puts a firmware file on a Net2 Plus controller.
    /// </summary>
    public class TFTPClient
    {
        private const int TFTP_PORT = 69;
        private const int BLOCK_SIZE = 512;
        private const int TIMEOUT_MS = 5000;
        private const int RETRIES = 5;
        private const ushort OP_WRQ = 2, OP_DATA = 3, OP_ACK = 4, OP_ERROR = 5;

        private readonly string _host;
        private readonly int _port;

        public TFTPClient(string host) : this(host, TFTP_PORT)
        {
        }

        public TFTPClient(string host, int port)
        {
            _host = host;
            _port = port;
        }

        /// <summary>
        /// Writes the local file to the server under remoteFileName. Throws IOException when the
        /// server reports an error or stops answering.
        /// </summary>
        public void Put(string remoteFileName, string localFilePath)
        {
            byte[] content = File.ReadAllBytes(localFilePath);
            using (UdpClient udp = new UdpClient())
            {
                udp.Client.ReceiveTimeout = TIMEOUT_MS;
                IPEndPoint server = new IPEndPoint(Dns.GetHostAddresses(_host)[0], _port);

                // The request goes to the well-known port; the server answers from its transfer port.
                byte[] name = Encoding.ASCII.GetBytes(remoteFileName);
                byte[] mode = Encoding.ASCII.GetBytes("octet");
                byte[] request = new byte[2 + name.Length + 1 + mode.Length + 1];
                request[1] = (byte)OP_WRQ;
                Array.Copy(name, 0, request, 2, name.Length);
                Array.Copy(mode, 0, request, 3 + name.Length, mode.Length);
                server = Exchange(udp, request, server, 0);

                // A final block shorter than 512 bytes (empty when the length is a multiple of 512)
                // ends the transfer.
                ushort block = 1;
                for (int offset = 0; ; offset += BLOCK_SIZE, block++)
                {
                    int length = Math.Max(0, Math.Min(BLOCK_SIZE, content.Length - offset));
                    byte[] data = new byte[4 + length];
                    data[1] = (byte)OP_DATA;
                    data[2] = (byte)(block >> 8);
                    data[3] = (byte)block;
                    Array.Copy(content, offset, data, 4, length);
                    Exchange(udp, data, server, block);
                    if (length < BLOCK_SIZE)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>Sends a packet until its block is acknowledged; returns the endpoint that acknowledged it.</summary>
        private static IPEndPoint Exchange(UdpClient udp, byte[] packet, IPEndPoint server, ushort block)
        {
            for (int attempt = 0; attempt < RETRIES; attempt++)
            {
                udp.Send(packet, packet.Length, server);
                try
                {
                    while (true)
                    {
                        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        byte[] reply = udp.Receive(ref from);
                        ushort op = reply.Length >= 4 ? (ushort)((reply[0] << 8) | reply[1]) : (ushort)0;
                        if (op == OP_ERROR)
                        {
                            throw new IOException("TFTP error " + ((reply[2] << 8) | reply[3]) + ": " +
                                Encoding.ASCII.GetString(reply, 4, Math.Max(0, reply.Length - 5)));
                        }

                        if (op == OP_ACK && (ushort)((reply[2] << 8) | reply[3]) == block)
                        {
                            return from;
                        }
                    }
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
                {
                }
            }

            throw new IOException("TFTP server did not acknowledge block " + block);
        }
    }
}
