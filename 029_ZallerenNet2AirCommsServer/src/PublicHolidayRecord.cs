using System;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Three-byte holiday record: a two-byte date followed by the custom day type bitfield.
    /// </summary>
    public class PublicHolidayRecord : IRecord
    {
        public RecordType Type => 
            RecordType.PublicHoliday;

        public void SetFromByteArray(byte[] value)
        {
            Date = ConvertUtil.ToUInt16(value, 0);
            CustomDayType = value[2];
        }

        /// <summary>
        /// Get a byte array for this object
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {
            var byteArray = new byte[3];
            ConvertUtil.ToByteArray(Date).CopyTo(byteArray, 0);
            byteArray[2] = CustomDayType;
            return byteArray;
        }

        /// <summary>
        /// The Date
        /// </summary>
        public UInt16 Date;

        /// <summary>
        /// The custom day type assigned to the holiday (bitfield)
        /// </summary>
        public byte CustomDayType;

      #region Additional Constructors
        public PublicHolidayRecord()
        {
            Date = 0;
            CustomDayType = 0;
        }

        /// <summary>
        /// The date is stored in whatever 16-bit encoding the caller supplies; no conversion is
        /// done here.
        /// </summary>
        public PublicHolidayRecord(UInt16 date, byte customDayType)
        {
            Date = date;
            CustomDayType = customDayType;
        }
        #endregion
    }
}
