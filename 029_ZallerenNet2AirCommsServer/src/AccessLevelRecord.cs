/*
 * Holds a pair of time zone numbers, in and out, and converts them to and from a 4-byte block:
 * TimeZoneIn at offset 0 and TimeZoneOut at offset 2.
 */
using System;

namespace Zalleren.Net2.AirCommsServer
{
    public class AccessLevelRecord : IRecord
    {
        public ushort TimeZoneIn { get; set; }
        public ushort TimeZoneOut { get; set; }

        public AccessLevelRecord()
        {
        }

        public AccessLevelRecord( ushort tzoneIn, ushort tzoneOut)
        {
            TimeZoneIn = tzoneIn;
            TimeZoneOut = tzoneOut;
        }

        public RecordType Type
        {
            get { return RecordType.AccessLevelWriter; }
        }
        
        public void SetFromByteArray(byte[] value)
        {
            // These offsets match ToByteArray, so serialising and then reading the block gives
            // back both time zones unchanged.
            TimeZoneIn = ConvertUtil.ToUInt16(value, 0);
            TimeZoneOut = ConvertUtil.ToUInt16(value, 2);
        }

        public byte[] ToByteArray()
        {
            byte[] result = new byte[4];

            ConvertUtil.ToByteArray(TimeZoneIn).CopyTo(result, 0);
            ConvertUtil.ToByteArray(TimeZoneOut).CopyTo(result, 2);

            return result;
        }
    }
}
