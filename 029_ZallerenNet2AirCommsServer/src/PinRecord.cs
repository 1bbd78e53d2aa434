using System;
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// This holds a user's PIN record.
    /// e.g. it looks like this in C#-style pseudocode:
    ///
    /// 	struct
    /// 	{
    ///     	unsigned _int24	m_nextRecord:24;
    ///     	byte			m_bFlags;
    /// 		word			m_wPin;
    ///     	word			m_wFiller;
    ///     	dword			m_dwUserId; 
    ///  	}
    /// </summary>
    public class PinRecord : IRecord
    {
        public PinRecord()
        {
            Pin = UInt32.MaxValue;
            UserId = UInt32.MaxValue;
            NextRecord = UInt32.MaxValue;
            Flags = 0xFF;
        }

        #region IRecord Members

        public RecordType Type => 
            RecordType.Pin;

        public void SetFromByteArray(byte[] value)
        {
            // The next-record link uses only the low 24 bits; byte 3 is masked off here because it
            // carries the flags, read separately below.
            NextRecord = ConvertUtil.ToUInt32(value, 0) & 0x00FFFFFF;
            // PIN occupies the low 24 bits of bytes 4 to 7; the top byte is treated as filler.
            Pin = ConvertUtil.ToUInt32(value, 4) & 0x00FFFFFF;
            UserId = ConvertUtil.ToUInt32(value, 8);
            Flags = value[3];
        }

        public byte[] ToByteArray()
        {
            var byteArray = new byte[12];
            // NextRecord is copied before the flags byte is written, so byte 3 ends up holding
            // Flags rather than the top byte of NextRecord; swapping these steps would lose the
            // flags.
            ConvertUtil.ToByteArray(Pin).CopyTo(byteArray, 4);
            ConvertUtil.ToByteArray(NextRecord).CopyTo(byteArray, 0);
            byteArray[3] = Flags;
            ConvertUtil.ToByteArray(UserId).CopyTo(byteArray, 8);
            return byteArray;
        }

        #endregion

        #region Fields

        public UInt32 Pin;
        public UInt32 UserId;
        public UInt32 NextRecord;
        public byte Flags;

        #endregion

        #region Additional Constructors

        /// <summary>
        /// Accepts pins which can be padded to 6 digits with 
        /// leading zeroes.
        /// </summary>
        /// <param name="newPin"></param>
        public PinRecord(string newPin)
        {
            // PINs longer than six characters keep only their first six.
            if (newPin.Length > 6)
            {
                newPin = newPin.Substring(0, 6);
            }
            // Left-pads to six characters, e.g. "42" becomes "000042"; an empty string would take
            // the five-character pad and become "00000".
            newPin = "00000".Substring(0, 6 - newPin.Length) + newPin;

            // The digits are parsed as hexadecimal, so "123456" is stored as 0x123456 with each
            // decimal digit in its own nibble; non-hex characters throw a FormatException.
            Pin = Convert.ToUInt32(newPin, 16);
            Flags = 0xFF;
            UserId = UInt32.MaxValue;
            NextRecord = UInt32.MaxValue;

        }
        #endregion
    }
}
