// A plain stand-in for SQL Server: one TDS 7.4 session (MS-TDS). PRELOGIN (encryption NOT_SUP),
// LOGIN7 (any user, any password), SQL batches, RPC requests, transaction manager requests and
// ATTENTION. Every batch and procedure call gets an empty answer: a DONE token, or where the caller
// may read a result (a batch that selects or executes, any procedure call) one result set with a
// single unnamed nvarchar column and no rows, so ExecuteReader, ExecuteScalar, ExecuteXmlReader and
// DataAdapter.Fill all get their empty answer. No data is kept or returned.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal sealed class TdsSession
    {
        // Packet types
        private const byte SqlBatch = 0x01, Rpc = 0x03, TabularResult = 0x04, Attention = 0x06,
            TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
        // Tokens
        private const byte ColMetadata = 0x81, ReturnStatus = 0x79, LoginAck = 0xAD,
            Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private const ushort DoneMore = 0x01, DoneCount = 0x10, DoneAttn = 0x20, CmdSelect = 0xC1;
        private const byte NVarChar = 0xE7, NText = 0x63;
        private const ushort SpExecuteSql = 10;
        // LCID 1033, case-insensitive, sort id 52 (SQL_Latin1_General_CP1_CI_AS, code page 1252).
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Regex Reads = new Regex(@"\b(SELECT|EXEC|EXECUTE)\b", RegexOptions.IgnoreCase);
        private static readonly Regex Use = new Regex(@"^\s*USE\s+\[?([^\];]+?)\]?\s*;?\s*$", RegexOptions.IgnoreCase);

        private readonly Stream _stream;
        private readonly ushort _spid;
        private int _packetSize = 4096;
        private string _database = "master";
        private long _transactionId;

        public TdsSession(Stream stream, ushort spid)
        {
            _stream = stream;
            _spid = spid;
        }

        public void Run()
        {
            byte type;
            byte[] message;
            while ((message = ReadMessage(out type)) != null)
            {
                switch (type)
                {
                    case PreLogin: Send(PreLoginResponse()); break;
                    case Login7: LogIn(message); break;
                    case SqlBatch: Send(BatchResponse(Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message)))); break;
                    case Rpc: Send(RpcResponse(message)); break;
                    case TransactionManager: Send(TransactionResponse(message)); break;
                    case Attention: Send(new TokenWriter().Done(Done, DoneAttn, 0, 0).ToArray()); break;
                    default: return;
                }
            }
        }

        private static byte[] PreLoginResponse()
        {
            // Option table (token, offset, length; big-endian), then the data: VERSION 11.0, ENCRYPTION NOT_SUP,
            // INSTOPT 0 (the instance matches), MARS off.
            var w = new TokenWriter();
            byte[][] options = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, null, new byte[] { 0 } };
            int offset = 0;
            foreach (var o in options) if (o != null) offset += 5;
            offset += 1;
            for (byte token = 0; token < options.Length; token++)
            {
                if (options[token] == null) continue;
                w.Byte(token).Byte((byte)(offset >> 8)).Byte((byte)offset).Byte(0).Byte((byte)options[token].Length);
                offset += options[token].Length;
            }
            w.Byte(0xFF);
            foreach (var o in options) if (o != null) w.Bytes(o);
            return w.ToArray();
        }

        private void LogIn(byte[] login)
        {
            int requested = BitConverter.ToInt32(login, 8);
            int databaseOffset = BitConverter.ToUInt16(login, 68), databaseLength = BitConverter.ToUInt16(login, 70);
            if (databaseLength > 0) _database = Encoding.Unicode.GetString(login, databaseOffset, databaseLength * 2);
            int packetSize = requested >= 512 && requested <= 32767 ? requested : _packetSize;

            var w = new TokenWriter();
            w.EnvChange(1, _database, "master");
            w.EnvChangeBytes(7, Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            var ack = new TokenWriter().Byte(1).Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }).BVarChar("SqlServerStandIn").Bytes(new byte[] { 11, 0, 0, 0 });
            w.Byte(LoginAck).UShort((ushort)ack.Length).Bytes(ack.ToArray());
            w.EnvChange(4, packetSize.ToString(), _packetSize.ToString());
            w.Done(Done, 0, 0, 0);
            Send(w.ToArray());
            _packetSize = packetSize;
        }

        private byte[] BatchResponse(string text)
        {
            var w = new TokenWriter();
            var use = Use.Match(text);
            if (use.Success)
            {
                w.EnvChange(1, use.Groups[1].Value, _database);
                _database = use.Groups[1].Value;
                return w.Done(Done, 0, 0, 0).ToArray();
            }
            if (Reads.IsMatch(text)) return EmptyResultSet(w).Done(Done, DoneCount, CmdSelect, 0).ToArray();
            return w.Done(Done, DoneCount, 0, 0).ToArray();
        }

        private static byte[] RpcResponse(byte[] message)
        {
            // A named procedure may return rows, so it gets an empty result set; sp_executesql is answered
            // as its statement would be in a batch.
            int p = HeadersLength(message);
            ushort nameLength = BitConverter.ToUInt16(message, p);
            string statement = nameLength == 0xFFFF
                ? (BitConverter.ToUInt16(message, p + 2) == SpExecuteSql ? Statement(message, p + 4) : null)
                : (string.Equals(Encoding.Unicode.GetString(message, p + 2, nameLength * 2), "sp_executesql", StringComparison.OrdinalIgnoreCase)
                    ? Statement(message, p + 2 + nameLength * 2) : null);

            var w = new TokenWriter();
            if (statement == null || Reads.IsMatch(statement)) EmptyResultSet(w).Done(DoneInProc, DoneMore | DoneCount, CmdSelect, 0);
            else w.Done(DoneInProc, DoneMore | DoneCount, 0, 0);
            w.Byte(ReturnStatus).Int(0);
            return w.Done(DoneProc, 0, 0, 0).ToArray();
        }

        /// <summary>The first parameter (@stmt) of an sp_executesql call, or null when it is not nvarchar or ntext.</summary>
        private static string Statement(byte[] m, int p)
        {
            p += 2;                // option flags
            p += 1 + m[p] * 2;     // parameter name
            p += 1;                // status flags
            byte type = m[p++];
            if (type == NText)     // a statement over 4000 characters: max length, collation, length, text
            {
                int size = BitConverter.ToInt32(m, p + 4 + Collation.Length);
                return size < 0 ? null : Encoding.Unicode.GetString(m, p + 8 + Collation.Length, size);
            }
            if (type != NVarChar) return null;
            ushort maxLength = BitConverter.ToUInt16(m, p);
            p += 2 + Collation.Length;
            if (maxLength != 0xFFFF)
            {
                ushort length = BitConverter.ToUInt16(m, p);
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(m, p + 2, length);
            }
            var text = new MemoryStream();
            for (p += 8; ; )       // nvarchar(max): total length, then chunks up to a zero-length one
            {
                int chunk = BitConverter.ToInt32(m, p);
                p += 4;
                if (chunk <= 0) break;
                text.Write(m, p, chunk);
                p += chunk;
            }
            return Encoding.Unicode.GetString(text.ToArray());
        }

        private byte[] TransactionResponse(byte[] message)
        {
            var w = new TokenWriter();
            switch (BitConverter.ToUInt16(message, HeadersLength(message)))
            {
                case 5: // begin
                    w.EnvChangeBytes(8, BitConverter.GetBytes(++_transactionId), new byte[0]);
                    break;
                case 7: // commit
                    w.EnvChangeBytes(9, new byte[0], BitConverter.GetBytes(_transactionId));
                    break;
                case 8: // rollback
                    w.EnvChangeBytes(10, new byte[0], BitConverter.GetBytes(_transactionId));
                    break;
            }
            return w.Done(Done, 0, 0, 0).ToArray();
        }

        private static TokenWriter EmptyResultSet(TokenWriter w)
        {
            // One column: user type 0, nullable, nvarchar(4000) in the session collation, no name.
            return w.Byte(ColMetadata).UShort(1).Int(0).UShort(1).Byte(NVarChar).UShort(8000).Bytes(Collation).BVarChar("");
        }

        /// <summary>The length of the ALL_HEADERS block that starts batch, RPC and transaction requests.</summary>
        private static int HeadersLength(byte[] message)
        {
            int length = message.Length >= 4 ? BitConverter.ToInt32(message, 0) : 0;
            return length >= 4 && length <= message.Length ? length : 0;
        }

        private byte[] ReadMessage(out byte type)
        {
            type = 0;
            var body = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadExactly(header, 8)) return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                var data = new byte[Math.Max(0, length - 8)];
                if (!ReadExactly(data, data.Length)) return null;
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            for (int read = 0; read < count; )
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        private void Send(byte[] body)
        {
            int chunk = _packetSize - 8;
            byte packetId = 1;
            for (int offset = 0; ; offset += chunk)
            {
                int length = Math.Min(chunk, body.Length - offset);
                bool last = offset + length >= body.Length;
                var packet = new byte[8 + length];
                packet[0] = TabularResult;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[4] = (byte)(_spid >> 8);
                packet[5] = (byte)_spid;
                packet[6] = packetId++;
                Buffer.BlockCopy(body, offset, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
                if (last) break;
            }
            _stream.Flush();
        }
    }
}
