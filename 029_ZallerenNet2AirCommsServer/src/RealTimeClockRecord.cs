/*
 * Holds a clock snapshot taken from local time at construction and packs it into a fixed byte
 * layout for clock records: eight bytes of time fields, optionally followed by two four-byte
 * summer-time offsets. SetFromByteArray reverses the eight-byte layout of ToByteArray but leaves
 * the summer-time offsets unchanged.
 */
using System;
using System.Reflection;
using log4net;
using Zalleren.Net2.CommsServer;

namespace Zalleren.Net2.AirCommsServer
{
    public class RealTimeClockRecord : IRecord
    {

      #region IRecord Members

        public RecordType Type => 
            RecordType.RealTimeClock;

        public void SetFromByteArray(byte[] value)
        {
            _seconds = value[0];
            _minutes = value[1];
            _hours = value[2];
            _day = value[3];
            _date = value[4];
            _month = value[5];
            // The year is stored low byte first at offsets 6 and 7, so bytes E8 07 give 0x07E8 =
            // 2024; the input must hold at least eight bytes.
            _year = Convert.ToUInt16((value[7] << 8) + value[6]);
        }

        public byte[] ToByteArray()
        {
            var byteArray = new byte[8];
            byteArray[0] = _seconds;
            byteArray[1] = _minutes;
            byteArray[2] = _hours;
            byteArray[3] = _day;
            byteArray[4] = _date;
            byteArray[5] = _month;
            byteArray[6] = Convert.ToByte(_year & 0xFF);
            byteArray[7] = Convert.ToByte(_year >> 8);

            return byteArray;
        }

      #endregion

      #region Additional Methods

        /// <summary>
        /// Returns a RTC byte array with TS configuration appended
        /// </summary>
        /// <returns></returns>
        public byte[] SummerTimeByteArray()
        {
            // Sixteen bytes: the same eight time bytes as ToByteArray, then the forward and
            // backward transition offsets at offsets 8 and 12, each cast to uint.
            var byteArray = new byte[8 + 4 + 4];
            byteArray[0] = _seconds;
            byteArray[1] = _minutes;
            byteArray[2] = _hours;
            byteArray[3] = _day;
            byteArray[4] = _date;
            byteArray[5] = _month;
            byteArray[6] = Convert.ToByte(_year & 0xFF);
            byteArray[7] = Convert.ToByte(_year >> 8);

            Array.Copy(ConvertUtil.ToByteArray((uint)_clocksGoFoward), 0, byteArray, 8, 4);

            Array.Copy(ConvertUtil.ToByteArray((uint)_clocksGoBackward), 0, byteArray, 12, 4);

            return byteArray;
        }

        #endregion

        public byte _seconds;
        public byte _minutes;
        public byte _hours;
        public byte _day;
        public byte _date;
        public byte _month;
        public ushort _year;

        public Int64 _secondsSince1999;
        public Int64 _secondsSinceMidnight;
        public Int64 _daysSince1999;
        public Int64 _clocksGoFoward;	 // Time in seconds from the beginning of the year when the clocks go forward
        public Int64 _clocksGoBackward;	// Time in seconds from the beginning of the year when the clocks go backward

      #region Additional Constructors
        public RealTimeClockRecord()
      {
            // Local time is used rather than UTC, so the record follows the server's time zone.
            var currentDateTime = DateTime.Now;

            _date = Convert.ToByte(Convert.ToString(currentDateTime.Day));
            // DayOfWeek counts Sunday as 0, so adding one stores Sunday as 1 through Saturday as
            // 7.
            _day = Convert.ToByte((int)currentDateTime.DayOfWeek + 1);
            _hours = Convert.ToByte(Convert.ToString(currentDateTime.Hour));
            _minutes = Convert.ToByte(Convert.ToString(currentDateTime.Minute));
            _month = Convert.ToByte(Convert.ToString(currentDateTime.Month));
            _seconds = Convert.ToByte(Convert.ToString(currentDateTime.Second));
            _year = Convert.ToUInt16(Convert.ToString(currentDateTime.Year));

            _clocksGoFoward = 0;
            _clocksGoBackward = 0;
            // The DaylightSaving constructor fills both out fields, overwriting the zeros set just
            // above.
            new DaylightSaving(out _clocksGoFoward, out _clocksGoBackward);
         }

      #endregion

      private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
