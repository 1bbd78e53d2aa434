// Stands in for Zalleren.IO.Ports.FtdiPort (a serial port over the FTDI ftd2xx driver), which is not in
// the source: the members parts 029, 036 and 038 call. No FTDI device is attached here, so the device
// list is empty and opening a port fails as the driver does when the device is absent.
using System;
using System.IO;
using System.IO.Ports;

namespace Zalleren.IO.Ports
{
    public class FtdiPort : IDisposable
    {
        public static bool FTDIDeviceConnected => false;

        public static int FtdiDeviceCount => 0;

        public static string GetFtdiDeviceDescription(int index) => string.Empty;

        public static string GetFtdiDeviceSerial(int index) => string.Empty;

        public event EventHandler DataReceived;

        public string SerialNumber { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake Handshake { get; set; }
        public int PortNumber { get; set; }

        public bool IsOpen { get; private set; }

        public int BytesToRead => 0;

        public void Open()
        {
            throw new IOException("FTDI device " + SerialNumber + " is not connected");
        }

        public void Close()
        {
            IsOpen = false;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            throw new InvalidOperationException("The port is not open");
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            throw new InvalidOperationException("The port is not open");
        }

        public void Dispose()
        {
            Close();
        }
    }
}
