/*
 * Holds an access level and a link to a following record, and converts both to and from a 6-byte
 * block. The 4-byte NextRecord sits at offset 0 and the 2-byte AccessLevel at offset 4.
 */
using System;

namespace Zalleren.Net2.AirCommsServer
{
    public class AccessLevelAllocRecord : IRecord
    {
        public ushort AccessLevel { get; set; }
        public uint NextRecord { get; private set; }

        public AccessLevelAllocRecord()
        {
            // Both constructors start NextRecord at UInt32.MaxValue. Because its setter is
            // private, only SetFromByteArray can change it afterwards.
            NextRecord = UInt32.MaxValue;
        }

        public AccessLevelAllocRecord(ushort value)
        {
            AccessLevel = value;
            NextRecord = UInt32.MaxValue;
        }

        public void SetFromByteArray(byte[] value)
        {
            // These offsets match ToByteArray, so a block written by this class reads back with
            // both values intact.
            AccessLevel = ConvertUtil.ToUInt16(value, 4);
            NextRecord = ConvertUtil.ToUInt32(value, 0);
        }

        public RecordType Type
        {
            get { return RecordType.AccessLevelsAllocation; }
        }

        public byte[] ToByteArray()
        {
            byte[] result = new byte[6];

            ConvertUtil.ToByteArray(AccessLevel).CopyTo(result, 4);
            ConvertUtil.ToByteArray(NextRecord).CopyTo(result, 0);

            return result;
        }
    }
}
