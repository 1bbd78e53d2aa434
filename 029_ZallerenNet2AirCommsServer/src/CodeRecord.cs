/*
 * Holds a code record: a code read as hex, a time zone, a flags byte and a 24-bit link to the next
 * record. It converts the record to and from a little-endian byte layout through ConvertUtil.
 * Bytes 0 to 2 hold the link, byte 3 the flags, bytes 4 to 7 the code and bytes 8 to 9 the time
 * zone. Bit 0 of the flags works inverted: a cleared bit means duress.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
    public class CodeRecord : IRecord
    {
        /// <summary>
        /// The security code
        /// </summary>
        public uint Code { get; set; }

        /// <summary>
        /// The timezone that applies to this code
        /// </summary>
        public ushort TimeZone { get; private set; }   

        public byte Flags { get; private set; }

        /// <summary>
        /// The link to the next code record
        /// </summary>
        public uint NextRecord { get; private set; }   

 
       
 
        /// <summary>
        /// Every field starts at its all-ones value.
        /// </summary>
        public CodeRecord()
        {
            this.Code = 0xffffffff;
            this.TimeZone = 0xffff;
            this.NextRecord = 0xffffffff;
            this.Flags = 0xff;
        }


        public CodeRecord(string cde, ushort tzone, bool durress)
        {
            if (cde.Length < 8)  // add leading zeros to pan number
                cde = "0000000".Substring(0, 8 - cde.Length) + cde;

            // The string is parsed as hex, so "1234" gives 0x1234, not decimal 1234.
            this.Code = Convert.ToUInt32(cde, 16);
            this.TimeZone = tzone;
            this.NextRecord = 0xffffffff;
            this.Flags = 0xff;
            // Flags start at 0xff, so a true duress argument clears bit 0 to give 0xfe and leaves
            // the other bits set.
            SetDuressFlag(durress);
        }

        #region IRecord Members

        public RecordType Type { get { return RecordType.Code; } }

        private void SetDuressFlag(bool state)
        {
            if (state)
            {
                this.Flags &= Convert.ToByte(0xfe);
            }
            else
            {
                this.Flags |= (byte)0x01;
            }
        }

        public bool IsDuress()
        {
            return ((Flags & (byte)0x01) == 0 ? true : false);
        }

        public void SetFromByteArray(byte[] value)
        {
            // Byte 3 is the flags byte, so the mask keeps only bytes 0 to 2 as the link.
            this.NextRecord = ConvertUtil.ToUInt32(value, 0) & 0xffffff;
            this.Code = ConvertUtil.ToUInt32(value, 4);
            this.Flags = value[3];
            this.TimeZone = ConvertUtil.ToUInt16(value, 8);
        }

        public byte[] ToByteArray()
        {
            var data = new byte[28];
            ConvertUtil.ToByteArray(this.Code).CopyTo(data, 4);
            ConvertUtil.ToByteArray(this.TimeZone).CopyTo(data, 8);
            // The link is written before the flags so that data[3] ends up holding Flags rather
            // than the link's top byte.
            ConvertUtil.ToByteArray(this.NextRecord).CopyTo(data, 0);
            data[3] = this.Flags;
            return data;
        }

        #endregion
    }
}
