/*
 * A TCP server on the loopback address plays a fingerprint terminal. A background thread accepts
 * one connection at a time. For each 14-byte command packet it sends an acknowledge and then,
 * unless the command is refused, one or more result and data packets. Tests preset state or
 * inspect it afterwards through the public collections: Slots and Templates hold per-slot data,
 * Results and Refused force failures, and Received logs commands. Bulk data goes out in 1020-byte
 * chunks, each wrapped by Protocol.WrapSmallData.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Telbenor.Base;

namespace Telbenor.Base.Tests
{
    /// <summary>
    /// A fingerprint terminal on 127.0.0.1 speaking the packet protocol of Telbenor.Base: it keeps
    /// enumeration entries and templates per slot and answers each command as the terminal would.
    /// </summary>
    public sealed class LoopbackTerminal : IDisposable
    {
        /// <summary>
        /// Sent as the long result of every handshake answer, whether or not the password matches,
        /// so a client learns the version even when it is refused.
        /// </summary>
        public const uint Version = 0x4050;
        private readonly TcpListener _listener;
        private readonly ushort _deviceId;
        private readonly uint _password;
        private readonly Thread _thread;
        /// <summary>
        /// Slot named by the last CMD_ENROLL_START; CMD_ENROLL_END stores its template there, so
        /// start must come before end.
        /// </summary>
        private int _enrollPos;

        /// <summary>
        /// Keyed by slot number; tests may fill these before connecting and read them afterwards,
        /// while the server thread changes them.
        /// </summary>
        public readonly ConcurrentDictionary<int, Protocol.FP_ENUMERATE> Slots = new ConcurrentDictionary<int, Protocol.FP_ENUMERATE>();
        public readonly ConcurrentDictionary<int, byte[]> Templates = new ConcurrentDictionary<int, byte[]>();
        /// <summary>Short results to answer instead of the normal one.</summary>
        public readonly ConcurrentDictionary<Protocol.CMDNUM, short> Results = new ConcurrentDictionary<Protocol.CMDNUM, short>();
        /// <summary>Commands acknowledged with 2 (refused).</summary>
        public readonly HashSet<Protocol.CMDNUM> Refused = new HashSet<Protocol.CMDNUM>();
        /// <summary>
        /// Every command packet that deserialized, in arrival order, refused ones included.
        /// </summary>
        public readonly ConcurrentQueue<Protocol.CMDPKT> Received = new ConcurrentQueue<Protocol.CMDPKT>();
        /// <summary>
        /// Long result answered to CMD_IMAGE256_IDENTIFY.
        /// </summary>
        public uint IdentifiedSlot;

        public LoopbackTerminal(ushort deviceId, uint password)
        {
            _deviceId = deviceId;
            _password = password;
            // Port 0 lets the system pick a free port; Port reads it back so the client can
            // connect.
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>
        /// Stopping the listener makes the blocked AcceptTcpClient throw, which ends Serve through
        /// its outer catch.
        /// </summary>
        public void Dispose() => _listener.Stop();

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // Only one client at a time: the next connection is accepted only after this
                    // session ends and the client is disposed.
                    using (var client = _listener.AcceptTcpClient())
                    {
                        // A session normally ends by exception when the client closes, since Read
                        // throws on end of stream; swallowing it lets the loop accept again.
                        try { Session(client.GetStream()); } catch (Exception) { }
                    }
                }
            }
            catch (Exception) { }
        }

        private void Session(NetworkStream s)
        {
            while (true)
            {
                var pkt = new Protocol.CMDPKT();
                // A command addressed to another device id fails to deserialize, and returning
                // closes the connection without any acknowledge.
                if (!pkt.Deserialize(Read(s, 14), _deviceId))
                    return;
                Received.Enqueue(pkt);
                var cmd = (Protocol.CMDNUM)pkt.Command;
                // Acknowledge 2 for a refused command, 1 otherwise; after a 2 no result follows,
                // and the loop waits for the next command.
                var ack = new Protocol.ACKPKT { DeviceID = _deviceId, Acknowledge = (ushort)(Refused.Contains(cmd) ? 2 : 1) };
                Write(s, ack.Serialize());
                if (ack.Acknowledge != 1)
                    continue;
                // A forced short result replaces the whole normal answer, including any data
                // packets the command would send, and carries long result 0.
                if (Results.TryGetValue(cmd, out short forced))
                {
                    Result(s, forced, 0);
                    continue;
                }
                Answer(s, cmd, pkt);
            }
        }

        private void Answer(NetworkStream s, Protocol.CMDNUM cmd, Protocol.CMDPKT pkt)
        {
            int pos = pkt.ShortParam;
            switch (cmd)
            {
                case Protocol.CMDNUM.CMD_HANDSHAKE:
                    Result(s, (short)(pkt.LongParam == _password ? 0 : -1), Version);
                    break;
                case Protocol.CMDNUM.CMD_ENUM_CHECK_POS:
                    Result(s, (short)(Slots.ContainsKey(pos) ? -12 : 0), 0);
                    break;
                case Protocol.CMDNUM.CMD_ENUM_SEARCH_POS:
                    // Lowest unused slot counting up from 0: with slots 0, 1 and 3 taken, the
                    // answer is 2.
                    int free = 0;
                    while (Slots.ContainsKey(free)) free++;
                    Result(s, 0, (uint)free);
                    break;
                case Protocol.CMDNUM.CMD_ENROLL_START:
                    _enrollPos = pos;
                    Result(s, 0, 0);
                    break;
                case Protocol.CMDNUM.CMD_ENROLL_END:
                    // The fixed 1404-byte template has the slot's low byte first (slot 300 gives
                    // 44), so templates read from different slots can be told apart.
                    Templates[_enrollPos] = new byte[1404];
                    Templates[_enrollPos][0] = (byte)_enrollPos;
                    Result(s, 0, 0);
                    break;
                case Protocol.CMDNUM.CMD_I256_GET:
                    // The result announces 65536 bytes; SendBig then sends 64 packets of 1020
                    // bytes and one of 256.
                    Result(s, 0, 65536);
                    SendBig(s, new byte[65536]);
                    break;
                case Protocol.CMDNUM.CMD_IMAGE256_IDENTIFY:
                    Result(s, 0, IdentifiedSlot);
                    break;
                case Protocol.CMDNUM.CMD_DELETE:
                    Slots.TryRemove(pos, out _);
                    Templates.TryRemove(pos, out _);
                    Result(s, 0, 0);
                    break;
                case Protocol.CMDNUM.CMD_ENUM_1_WRITE:
                    // Two results: the first invites the 8-byte entry, and the second follows once
                    // it is stored.
                    Result(s, 0, 0);
                    Slots[pos] = RawSerializer<Protocol.FP_ENUMERATE>.RawDeserialize(ReadData(s, 8));
                    Result(s, 0, 0);
                    break;
                case Protocol.CMDNUM.CMD_ENUM_1_READ:
                    // A missing slot leaves entry at its default, so default field values are sent
                    // rather than an error.
                    Slots.TryGetValue(pos, out var entry);
                    Result(s, 0, 0);
                    Write(s, Protocol.WrapSmallData(RawSerializer<Protocol.FP_ENUMERATE>.RawSerialize(entry), _deviceId));
                    break;
                case Protocol.CMDNUM.CMD_TEMPLATE_I_READ:
                    Result(s, 0, 1404);
                    // An unknown slot answers 1404 zero bytes; either way 1404 goes out as 1020 +
                    // 384.
                    SendBig(s, Templates.TryGetValue(pos, out var template) ? template : new byte[1404]);
                    break;
                case Protocol.CMDNUM.CMD_ENUM_CHECK_ID:
                    // Matching slot numbers are collected as two-byte values in BitConverter
                    // order. The long result is their count, and data packets follow only when at
                    // least one matched.
                    var found = new List<byte>();
                    foreach (var slot in Slots)
                        if (slot.Value.ID == (int)pkt.LongParam)
                            found.AddRange(BitConverter.GetBytes((ushort)slot.Key));
                    Result(s, 0, (uint)(found.Count / 2));
                    if (found.Count > 0)
                        SendBig(s, found.ToArray());
                    break;
                default:
                    // Commands without a case, such as enroll steps or capture, succeed with 0 and
                    // 0.
                    Result(s, 0, 0);
                    break;
            }
        }

        private void Result(NetworkStream s, short shortResult, uint longResult)
        {
            // The short result goes out as its two's-complement ushort, so -1 is sent as 0xFFFF.
            Write(s, new Protocol.RESULTPKT { DeviceID = _deviceId, ShortResult = (ushort)shortResult, LongResult = longResult }.Serialize());
        }

        private void SendBig(NetworkStream s, byte[] data)
        {
            // One write for all packets: the reader's 1020-byte receive buffer makes many small
            // writes crawl on loopback.
            var frames = new List<byte>();
            for (int start = 0; start < data.Length; start += 1020)
            {
                var chunk = new byte[Math.Min(1020, data.Length - start)];
                Array.Copy(data, start, chunk, 0, chunk.Length);
                frames.AddRange(Protocol.WrapSmallData(chunk, _deviceId));
            }
            Write(s, frames.ToArray());
        }

        /// <summary>
        /// A wrapped data packet is read as the payload length plus 6 bytes of framing.
        /// </summary>
        private byte[] ReadData(NetworkStream s, int len) => Protocol.UnwrapSmallData(Read(s, len + 6), _deviceId);

        private static void Write(NetworkStream s, byte[] data) => s.Write(data, 0, data.Length);

        private static byte[] Read(NetworkStream s, int len)
        {
            var data = new byte[len];
            // A stream read may return fewer bytes than asked, so the loop runs until len bytes
            // are in; 0 means the peer closed.
            for (int n = 0; n < len;)
            {
                int r = s.Read(data, n, len - n);
                if (r == 0) throw new System.IO.EndOfStreamException();
                n += r;
            }
            return data;
        }
    }
}
