/*
 * Decodes a raw device status frame into software and boot versions, hardware type, uptime and an
 * embedded clock record, choosing between two layouts by frame length.
 */
using System;

namespace Zalleren.Net2.AirCommsServer
{
    public class AcuDetails
    {
        public RealTimeClockRecord TimeNow { get; set; }
        public int SwVersion { get; set; }
        public int BootVersion { get; set; }
        public byte HwType { get; set; }
        public Int64 UpTime { get; set; }

        // Extended HW Type
        // Only read from the frame if ACU sends it, i.e. len of frame > 17
        public byte ExHwType { get; set; }

        public AcuDetails()
        {
            TimeNow = new RealTimeClockRecord();
        }

        public void SetFromByteArray(byte[] value)
        {
            byte[] realTime = new byte[8];
            // BootVersion is little-endian from bytes 2 and 3; for example, bytes 0x05 and 0x01
            // give 0x0105, which is 261.
            this.BootVersion = (value[3] * 0x100) + value[2];
            Array.Copy(value, 4, realTime, 0, 8);
            // UpTime is little-endian over bytes 13 to 16. The L suffix makes the sum a long, so a
            // top byte of 0x80 or more does not overflow int.
            this.UpTime = (value[13] * 0x01) + (value[14] * 0x100) + (value[15] * 0x10000) + (value[16] * 0x1000000L);
            TimeNow.SetFromByteArray( realTime);

            // Frames longer than 17 bytes take the hardware type from byte 21, so they need at
            // least 22 bytes. Shorter frames read it from byte 12 and set ExHwType to 0.
            if (value.Length > 17)
            {
                this.SwVersion = (value[1] * 0x100) + value[2];
                this.ExHwType = (byte)(value[17]);
                this.HwType = value[21];
            }
            else
            {
                this.SwVersion = (value[1] * 0x100) + value[0];
                this.HwType = value[12];
                this.ExHwType = 0;
            }
        }
    }
}
