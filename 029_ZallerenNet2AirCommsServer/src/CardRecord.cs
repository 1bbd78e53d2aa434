using System;
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
    public class CardRecord : IRecord
    {
        /// <summary>
        /// The number of the card as a HEX value
        /// </summary>
        public uint CardAsHex { get; set; }

        /// <summary>
        /// The record of the linked user record
        /// </summary>
        public uint UserId { get; set; }

        /// <summary>
        /// Flags to mark this card
        /// </summary>
        public byte Flags { get; set; }

        /// <summary>
        /// The link to the next card for this user
        /// </summary>
        public uint NextRecord { get; private set; }


        public CardRecord()
        {
            // All 0xFF marks an unset record; the flags byte starts with every bit set, so the
            // card is not lost.
            CardAsHex = 0xFFFFFFFF;
            UserId = 0xFFFFFFFF;
            NextRecord = 0xFFFFFFFF;
            Flags = 0xFF;
        }

        public CardRecord(uint cardNumber)
        {
            // The decimal digits are read as hex, so card 12345678 is stored as 0x12345678; a
            // number over eight digits or above uint range makes Convert throw.
            CardAsHex = Convert.ToUInt32("0x" + cardNumber.ToString(), 16);  // uses hex value of card number
            UserId = 0xFFFFFFFF;
            NextRecord = 0xFFFFFFFF;
            Flags = 0xFF;
        }

        #region IRecord Members

        public RecordType Type { get { return RecordType.Card; } }

        public void SetLostFlag(bool state)
        {
            if (state)
            {
                // A cleared bit 0 means lost, so setting the flag clears the bit and leaves the
                // other flag bits alone.
                this.Flags &= Convert.ToByte(0xfe);
            }
            else
            {
                this.Flags |= (byte)0x01;
            }
        }

        public bool IsLost()
        {
            return ((Flags & (byte)0x01) == 0 ? true : false);
        }

        public void SetFromByteArray(byte[] value)
        {
            // The link takes only bytes 0 to 2, because byte 3 of that word holds the flags.
            this.NextRecord = ConvertUtil.ToUInt32(value, 0) & 0xffffff;
            this.Flags = value[3];
            this.UserId = ConvertUtil.ToUInt32(value, 8);
            this.CardAsHex = ConvertUtil.ToUInt32(value, 4);
        }

        public byte[] ToByteArray()
        {
            // Bytes 12 and 13 are left at zero. Flags are written after the link, because the
            // link's top byte also lands at index 3.
            var data = new byte[14];
            ConvertUtil.ToByteArray(UserId).CopyTo(data, 8);
            ConvertUtil.ToByteArray(NextRecord).CopyTo(data, 0);
            data[3] = Flags;
            ConvertUtil.ToByteArray(CardAsHex).CopyTo(data, 4);

            return data;
        }

        #endregion
    }
}
