/*
 * Wraps byte buffers for HID reports. Output reports allocate a zeroed buffer sized to the
 * device's output report length. Input reports take a received array and then hand it to a
 * subclass to parse.
 */
using System;

namespace Zalleren.Net2.Utils.UsbReaderSupport
{
    public abstract class Report
    {
        private byte[] m_arrBuffer;
        private int    m_nLength;

        protected void SetBuffer(byte[] arrBytes)
        {
            // Stores the caller's array itself, not a copy, and caches its length, so a null array
            // throws here.
            m_arrBuffer = arrBytes;
            m_nLength   = m_arrBuffer.Length;
        }

        public byte[] Buffer { get { return m_arrBuffer; } }
        public int BufferLength { get { return m_nLength; } }

    }

    public abstract class OutputReport : Report
    {
        protected OutputReport(HIDDevice oDev)
        {
            SetBuffer(new byte[oDev.OutputReportLength]);
        }
    }

    public abstract class InputReport : Report
    {
        public abstract void ProcessData();

        public void SetData(byte[] arrData)
        {
            // Buffer is set before ProcessData runs so that an override can read the new bytes.
            SetBuffer(arrData);
            ProcessData();
        }
    }

    public class UsbReaderInputReport : InputReport
    {
        public override void ProcessData()
        {
        }
    }

    public class UsbReaderOutputReport : OutputReport
    { 

        public UsbReaderOutputReport(HIDDevice oDev) : base(oDev) { }

        public void sendReport(byte[] data)
        {
          // Copies into the start of Buffer, and bytes past data.Length keep their earlier
          // contents.
          Array.Copy(data, this.Buffer, data.Length);
        }
    }
}
