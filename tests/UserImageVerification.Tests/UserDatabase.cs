using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SqlServerStandIn;

namespace Zalleren.Net2.UserImageVerification.Tests
{
    /// <summary>
    /// The SQL Server stand-in on 127.0.0.1 behind a relay. The stand-in answers every procedure with
    /// no rows; while User is set, the relay answers spNet2OpsGetUser with that one user row
    /// (UserID int, Username nvarchar, UserImage varbinary, as Net2Operations.GetUser reads it);
    /// while Event is set, it answers the poller's new-events query with that one row (EvtKey int,
    /// EventType int).
    /// </summary>
    public sealed class UserDatabase : IDisposable
    {
        /// <summary>
        /// Searched for as UTF-16 bytes, the encoding TDS uses for procedure names and SQL text.
        /// </summary>
        private static readonly byte[] GetUserCall = Encoding.Unicode.GetBytes("spNet2OpsGetUser");
        private static readonly byte[] NewEventsCall = Encoding.Unicode.GetBytes("NET2_GET_NEW_EVENTS_SINCE_LAST_ID");
        private readonly TdsServer _server = new TdsServer(0);
        private readonly TcpListener _relay = new TcpListener(IPAddress.Loopback, 0);

        /// <summary>The row answered for spNet2OpsGetUser (image null: a NULL UserImage), or null for no row.</summary>
        public Tuple<int, string, byte[]> User;
        /// <summary>
        /// Raised by pump threads through Interlocked for every request chunk naming the user
        /// procedure, even while User is null.
        /// </summary>
        public int UserLookups;

        /// <summary>The row answered for the new-events query (event key, event type), or null for no row.</summary>
        public Tuple<int, int> Event;

        public UserDatabase()
        {
            _server.Start();
            _relay.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>
        /// With pooling off, each connection the program opens makes a fresh TCP connection through
        /// the relay and gets its own pair of pumps.
        /// </summary>
        public string ConnectionString => "Data Source=127.0.0.1," + ((IPEndPoint)_relay.LocalEndpoint).Port
            + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5;Pooling=false";

        private void Accept()
        {
            // Stopping the relay makes AcceptTcpClient throw, and the catches below end the loop
            // quietly.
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
                            if (Contains(buffer, n, GetUserCall))
                            {
                                Interlocked.Increment(ref UserLookups);
                                if (User != null) Interlocked.Exchange(ref replace, 1);
                            }
                            if (Event != null && Contains(buffer, n, NewEventsCall))
                                Interlocked.Exchange(ref replace, 2);
                            server.Write(buffer, 0, n);
                        }
                    });
                    Pump(() =>
                    {
                        var header = new byte[8];
                        while (Read(server, header))
                        {
                            // Header bytes 2 and 3 are the big-endian packet length including the
                            // header: 0x01 0x20 is 288, leaving a 280-byte body.
                            var body = new byte[((header[2] << 8) | header[3]) - 8];
                            Read(server, body);
                            // Reading and clearing at once means one flagged request swaps only
                            // the first response packet read after it.
                            int reply = Interlocked.Exchange(ref replace, 0);
                            if (reply != 0)
                                body = reply == 1 ? UserReply() : EventReply();
                            // The length is rewritten for the new body; the cast keeps only the
                            // low byte, and the other header bytes are kept.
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
        }

        /// <summary>COLMETADATA, one ROW, DONEINPROC, RETURNSTATUS 0, DONEPROC (MS-TDS 2.2.7).</summary>
        private byte[] UserReply()
        {
            // Three columns, each with zeroed user type and flags, a type byte and a name;
            // Username also carries a maximum length and collation. The row writes the int, a
            // length-prefixed UTF-16 name, then the image bytes or a 0xFFFF length for NULL.
            var w = new BinaryWriter(new MemoryStream());
            byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
            w.Write((byte)0x81); w.Write((ushort)3);
            w.Write(0); w.Write((ushort)0); w.Write((byte)0x38); Name(w, "UserID");
            w.Write(0); w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)200); w.Write(collation); Name(w, "Username");
            w.Write(0); w.Write((ushort)1); w.Write((byte)0xA5); w.Write((ushort)8000); Name(w, "UserImage");
            var name = Encoding.Unicode.GetBytes(User.Item2);
            w.Write((byte)0xD1); w.Write(User.Item1); w.Write((ushort)name.Length); w.Write(name);
            if (User.Item3 == null) w.Write((ushort)0xFFFF);
            else { w.Write((ushort)User.Item3.Length); w.Write(User.Item3); }
            // The in-procedure done token carries a row count of 1, matching the single row
            // written.
            w.Write((byte)0xFF); w.Write((ushort)0x11); w.Write((ushort)0xC1); w.Write(1L);
            // Return status 0, then a final done token with zero fields.
            w.Write((byte)0x79); w.Write(0);
            w.Write((byte)0xFE); w.Write((ushort)0); w.Write((ushort)0); w.Write(0L);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        private byte[] EventReply()
        {
            var w = new BinaryWriter(new MemoryStream());
            w.Write((byte)0x81); w.Write((ushort)2);
            w.Write(0); w.Write((ushort)0); w.Write((byte)0x38); Name(w, "EvtKey");
            w.Write(0); w.Write((ushort)0); w.Write((byte)0x38); Name(w, "EventType");
            // The row holds the two ints in column order: event key, then event type.
            w.Write((byte)0xD1); w.Write(Event.Item1); w.Write(Event.Item2);
            w.Write((byte)0xFF); w.Write((ushort)0x11); w.Write((ushort)0xC1); w.Write(1L);
            w.Write((byte)0x79); w.Write(0);
            w.Write((byte)0xFE); w.Write((ushort)0); w.Write((ushort)0); w.Write(0L);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        /// <summary>
        /// One byte of character count, then the name as UTF-16.
        /// </summary>
        private static void Name(BinaryWriter w, string name)
        {
            w.Write((byte)name.Length);
            w.Write(Encoding.Unicode.GetBytes(name));
        }

        /// <summary>
        /// Only the first count bytes are searched; a count shorter than the pattern returns false.
        /// </summary>
        private static bool Contains(byte[] buffer, int count, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= count; i++)
            {
                int j = 0;
                while (j < pattern.Length && buffer[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return true;
            }
            return false;
        }

        /// <summary>
        /// False on end of stream, which ends the response pump's loop.
        /// </summary>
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

        /// <summary>
        /// Runs the pump on a background thread; closed or disposed streams end it silently.
        /// </summary>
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
