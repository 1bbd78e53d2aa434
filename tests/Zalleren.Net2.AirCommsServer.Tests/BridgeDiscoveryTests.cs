/*
 * Runs the AirBridge detect against a UDP responder and a SQL server, both on loopback, and checks
 * what the server stores about the bridge it found. KeyRowDatabase sits between the code's data
 * access and the SQL server: it answers the key query with one row, forwards everything else and
 * records each request body. StartBridge replies only to a Discover whose hash matches the shared
 * key, so a reply proves the server used the key from that row. The test restores the registry
 * status value afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using SqlServerStandIn;
using Xunit;
using Zalleren.Net2.AirCommsServer;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer.Tests
{
    /// <summary>
    /// The SQL Server stand-in behind a relay on 127.0.0.1. The relay answers the detect's query of
    /// AirBridgeSecurityKeys itself with one key row (the stand-in keeps no data) and keeps every
    /// request the server sends.
    /// </summary>
    public sealed class KeyRowDatabase : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port for both the SQL server and the relay.
        /// </summary>
        private readonly TdsServer _server = new TdsServer(0);
        private readonly TcpListener _relay = new TcpListener(IPAddress.Loopback, 0);
        private readonly byte[] _keyRowReply;
        /// <summary>
        /// Holds every request body from any client, whether answered locally or forwarded, in the
        /// order read.
        /// </summary>
        public readonly ConcurrentQueue<byte[]> Requests = new ConcurrentQueue<byte[]>();

        public KeyRowDatabase(int keyId, string key)
        {
            // COLMETADATA (ID int, KeysPart1 nvarchar(100)), one ROW, DONE (count 1).
            var t = new MemoryStream();
            var w = new BinaryWriter(t);
            w.Write((byte)0x81); w.Write((ushort)2);
            w.Write(0); w.Write((ushort)0); w.Write((byte)0x38); w.Write((byte)2); w.Write(Encoding.Unicode.GetBytes("ID"));
            w.Write(0); w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)200); w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
            w.Write((byte)9); w.Write(Encoding.Unicode.GetBytes("KeysPart1"));
            w.Write((byte)0xD1); w.Write(keyId); w.Write((ushort)(key.Length * 2)); w.Write(Encoding.Unicode.GetBytes(key));
            w.Write((byte)0xFD); w.Write((ushort)0x10); w.Write((ushort)0xC1); w.Write(1L);
            // The reply length also counts the 8-byte packet header. It goes big-endian into
            // header bytes 2 and 3, where Relay reads request lengths from.
            int length = (int)t.Length + 8;
            _keyRowReply = new byte[] { 0x04, 0x01, (byte)(length >> 8), (byte)length, 0, 0x33, 1, 0 }.Concat(t.ToArray()).ToArray();

            _server.Start();
            _relay.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            // Pointing data access at the relay's port sends every query from the code under test
            // through Relay.
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + ((IPEndPoint)_relay.LocalEndpoint).Port
                + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
        }

        /// <summary>
        /// The text is searched as UTF-16 little-endian bytes, so it matches only strings sent in
        /// that encoding.
        /// </summary>
        public static bool Holds(byte[] request, string text) => IndexOf(request, Encoding.Unicode.GetBytes(text)) >= 0;

        private static int IndexOf(byte[] data, byte[] part)
        {
            // A plain scan of each start position; it gives -1 when the part is longer than the
            // data.
            for (int i = 0; i + part.Length <= data.Length; i++)
                if (data.Skip(i).Take(part.Length).SequenceEqual(part)) return i;
            return -1;
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    // Each relay client gets its own new connection to the SQL server. Bytes from
                    // the server are copied to the client unchanged on one thread, while packets
                    // from the client go through Relay on another.
                    NetworkStream client = _relay.AcceptTcpClient().GetStream();
                    NetworkStream server = new TcpClient("127.0.0.1", _server.Port).GetStream();
                    new Thread(() => { try { server.CopyTo(client); } catch (Exception) { } }) { IsBackground = true }.Start();
                    new Thread(() => Relay(client, server)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { } // the relay was stopped
        }

        private void Relay(Stream client, Stream server)
        {
            var reader = new BinaryReader(client);
            try
            {
                while (true)
                {
                    // Reads one packet at a time: the 8-byte header, then a body whose size is the
                    // header's length field minus the header. A short read means the client
                    // closed, which ends this relay.
                    byte[] header = reader.ReadBytes(8);
                    if (header.Length < 8) return;
                    byte[] body = reader.ReadBytes(((header[2] << 8) | header[3]) - 8);
                    Requests.Enqueue(body);
                    // Only packets with type byte 0x01 whose body mentions AirBridgeSecurityKeys
                    // get the prepared key row, and that request never reaches the SQL server.
                    if (header[0] == 0x01 && Holds(body, "AirBridgeSecurityKeys"))
                        client.Write(_keyRowReply, 0, _keyRowReply.Length);
                    else
                    {
                        server.Write(header, 0, 8);
                        server.Write(body, 0, body.Length);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Stopping the listener makes the blocked AcceptTcpClient throw, which ends Accept.
        /// </summary>
        public void Dispose()
        {
            _relay.Stop();
            _server.Dispose();
        }
    }

    public class BridgeDiscoveryTests
    {
        private const string Key = "test-shared-key";
        /// <summary>
        /// The bridge sends this as a decimal number, and the assertion looks for it as
        /// 22:D6:00:00:12:34:56:78 in the stored row.
        /// </summary>
        private const ulong Mac = 0x22D6000012345678;

        /// <summary>
        /// A stand-in bridge on 127.0.0.1: it answers a Discover whose SHA-1 hash matches the shared key
        /// with ImHere (its MAC and address 127.0.0.1), sent to the server's detect port 127.0.0.1:7070.
        /// </summary>
        private static UdpClient StartBridge()
        {
            var bridge = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var imHere = "<EABO><Command>ImHere</Command><Parameters><Name>1</Name><Addrs>127.0.0.1</Addrs><SubAddrs>255.255.255.0</SubAddrs>"
                + "<ChannelMac>" + Mac + "</ChannelMac><Status>BRIDGE_CONNECTED</Status><PubVer>1.2</PubVer><AppVer>1.2</AppVer>"
                + "<BootVer>1.0</BootVer><HwVer>3</HwVer></Parameters></EABO>";
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        // Group 1 is the command, 2 the timestamp, 3 the remaining parameters and
                        // 4 the sender's hash. A datagram that does not match leaves every group
                        // empty and gets no reply.
                        var m = Regex.Match(Encoding.ASCII.GetString(bridge.Receive(ref from)),
                            "<Command>(.*)</Command><Parameters><TimeStamp>(.*)</TimeStamp>(.*)</Parameters><Hash>(.*)</Hash>");
                        string hash;
                        // The expected hash is the upper-case hex SHA-1 of the ASCII key, followed
                        // by the command, timestamp and parameters.
                        using (var sha1 = SHA1.Create())
                            hash = string.Concat(sha1.ComputeHash(Encoding.ASCII.GetBytes(Key + m.Groups[1] + m.Groups[2] + m.Groups[3])).Select(b => b.ToString("X2")));
                        // The reply goes to the fixed port 7070 on loopback, not to the sender's
                        // endpoint.
                        if (m.Groups[1].Value == UdpAirBridgeCommands.Discover.ToString() && m.Groups[4].Value == hash)
                            bridge.Send(Encoding.ASCII.GetBytes(imHere), imHere.Length, new IPEndPoint(IPAddress.Loopback, 7070));
                    }
                }
                catch (Exception) { } // the bridge was closed
            }) { IsBackground = true }.Start();
            return bridge;
        }

        [Fact]
        public void DetectFindsBridgeAnsweringOnLoopback()
        {
            string statusKey = RegistryFunctions.GetRegistryKey(@"Software\Zalleren Access\net2.0\zalleren");
            // The current value is kept for the finally block below; it is null when either the
            // key or the value is absent.
            object status = Registry.LocalMachine.OpenSubKey(statusKey)?.GetValue("AirBridgeStatus");
            using (var db = new KeyRowDatabase(1, Key))
            using (UdpClient bridge = StartBridge())
            {
                // Discover is sent to the bridge's OS-chosen port on loopback.
                AirChannel.AirbridgeMultipurposePort = ((IPEndPoint)bridge.Client.LocalEndPoint).Port;
                AirChannels.DiscoverAddress = IPAddress.Loopback;
                try
                {
                    AirChannels.Instance.DetectAirBridgesUsingAllKeys();
                }
                finally
                {
                    // Puts the saved value back, or removes the value if there was none, even when
                    // the detect throws.
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(statusKey))
                        if (status == null) key.DeleteValue("AirBridgeStatus", false); else key.SetValue("AirBridgeStatus", status);
                }

                // The bridge as the server parsed it, stored by I_S_INSERTORUPDATE_AIRBRIDGE.
                Assert.Contains(db.Requests, r => KeyRowDatabase.Holds(r, "I_S_INSERTORUPDATE_AIRBRIDGE")
                    && KeyRowDatabase.Holds(r, "22:D6:00:00:12:34:56:78") && KeyRowDatabase.Holds(r, "127.0.0.1")
                    && KeyRowDatabase.Holds(r, "255.0.0.0"));
            }
        }
    }
}
