/*
 * Holds four alarm-enable bytes and converts them to and from a fixed 4-byte layout: index 0 door
 * forced, 1 door left open, 2 PSU, 3 tamper. The constructor starts with every byte at 0xff, and
 * ToByteArray writes the same order that SetFromByteArray reads.
 */
using System;

namespace Zalleren.Net2.AirCommsServer
{
    public class AlarmEnableRecord : IRecord
    {
        public byte DoorForcedAlarmEnable { get; set; }
        public byte DoorLeftOpenEnable { get; set; }
        public byte PsuAlarmEnable { get; set; }
        public byte TamperAlarmEnable { get; set; }
        
        public AlarmEnableRecord()
        {
            // Every byte starts at 0xff, so a new record reports every alarm enable as 0xff until
            // it is overwritten.
            var data = new byte[4];
            for (var idx = 0; idx < data.Length; idx+=1)
            {
                data[idx] = 0xff;
            }

            this.SetFromByteArray(data);
        }

        public RecordType Type
        {
            get
            {
                return RecordType.AlarmEnableConfig;
            }
        }

        public void SetFromByteArray(byte[] value)
        {
            // Needs at least 4 bytes, or it throws IndexOutOfRangeException; extra bytes are
            // ignored. The assignments are not in index order, but each field reads its own fixed
            // index.
            this.DoorForcedAlarmEnable = (value[0]);
            this.PsuAlarmEnable = (value[2]);
            this.DoorLeftOpenEnable = (value[1]);
            this.TamperAlarmEnable = (value[3]);
        }

        /// <summary>
        /// The output is always 4 bytes, so {1,0,1,0} passed to SetFromByteArray comes back as
        /// {1,0,1,0}.
        /// </summary>
        public byte[] ToByteArray()
        {
            var retBytes = new byte[4];
            retBytes[0] = this.DoorForcedAlarmEnable;
            retBytes[1] = this.DoorLeftOpenEnable;
            retBytes[2] = this.PsuAlarmEnable;
            retBytes[3] = this.TamperAlarmEnable;
            return retBytes;
        }
    }
}
