// A plain stand-in for SQL Server: writes the TDS tokens of an answer (little-endian, MS-TDS 2.2.7).
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class TokenWriter
    {
        private readonly MemoryStream _buffer = new MemoryStream();

        public int Length => (int)_buffer.Length;

        public byte[] ToArray() => _buffer.ToArray();

        public TokenWriter Byte(byte value)
        {
            _buffer.WriteByte(value);
            return this;
        }

        public TokenWriter Bytes(byte[] value)
        {
            _buffer.Write(value, 0, value.Length);
            return this;
        }

        public TokenWriter UShort(ushort value) => Byte((byte)value).Byte((byte)(value >> 8));

        public TokenWriter Int(int value) => UShort((ushort)value).UShort((ushort)(value >> 16));

        public TokenWriter Long(long value) => Int((int)value).Int((int)(value >> 32));

        /// <summary>A string with a one-byte length in characters.</summary>
        public TokenWriter BVarChar(string value) => Byte((byte)value.Length).Bytes(Encoding.Unicode.GetBytes(value));

        public TokenWriter Done(byte token, ushort status, ushort command, long rowCount) =>
            Byte(token).UShort(status).UShort(command).Long(rowCount);

        public TokenWriter EnvChange(byte type, string newValue, string oldValue)
        {
            var change = new TokenWriter().Byte(type).BVarChar(newValue).BVarChar(oldValue);
            return Byte(0xE3).UShort((ushort)change.Length).Bytes(change.ToArray());
        }

        public TokenWriter EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            var change = new TokenWriter().Byte(type).Byte((byte)newValue.Length).Bytes(newValue).Byte((byte)oldValue.Length).Bytes(oldValue);
            return Byte(0xE3).UShort((ushort)change.Length).Bytes(change.ToArray());
        }
    }
}
