using System;
using System.IO;
using System.Threading;
using Zalleren.Net2.Utils.UsbReaderSupport;

namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// A USB HID device reached through its device node (Linux hidraw, where the program runs
    /// under Mono). Reports are written whole; a reader thread hands each report read to
    /// HandleDataReceived.
    /// </summary>
    public abstract class HIDDevice : IDisposable
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Report ID byte plus 64 data bytes, the frame size usbReaderData allows.</summary>
        private const int ReportLength = 65;

        private FileStream _writeStream;
        private FileStream _readStream;
        private Thread _readThread;

        public int OutputReportLength { get; private set; } = ReportLength;
        public int InputReportLength { get; private set; } = ReportLength;

        public abstract InputReport CreateInputReport();

        protected virtual void HandleDataReceived(InputReport oInRep)
        {
        }

        /// <summary>
        /// Finds the hidraw node of the device with this vendor and product id.
        /// </summary>
        public static bool IsDeviceMounted(int vendorId, int productId, out string devicePath)
        {
            devicePath = null;
            const string classDir = "/sys/class/hidraw";
            if (!Directory.Exists(classDir))
            {
                return false;
            }
            string wanted = string.Format(":{0:X8}:{1:X8}", vendorId, productId);
            foreach (string node in Directory.GetDirectories(classDir))
            {
                string uevent = Path.Combine(node, "device", "uevent");
                if (File.Exists(uevent) && File.ReadAllText(uevent).ToUpperInvariant().Contains(wanted))
                {
                    devicePath = "/dev/" + Path.GetFileName(node);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a device of the given HIDDevice type on devicePath; null when it cannot be opened.
        /// </summary>
        public static HIDDevice CreateDevice(Type deviceType, string devicePath)
        {
            HIDDevice device = (HIDDevice)Activator.CreateInstance(deviceType);
            try
            {
                device.Initialise(devicePath);
                return device;
            }
            catch (Exception ex)
            {
                _logger.Warn("Could not open HID device " + devicePath, ex);
                device.Dispose();
                return null;
            }
        }

        private void Initialise(string devicePath)
        {
            _writeStream = new FileStream(devicePath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            _readStream = new FileStream(devicePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _readThread = new Thread(ReadLoop) { IsBackground = true, Name = "HIDDevice read" };
            _readThread.Start();
        }

        private void ReadLoop()
        {
            try
            {
                while (_readStream != null)
                {
                    // hidraw gives one report per read, without the report ID byte; slot 0 stands for it.
                    byte[] buffer = new byte[InputReportLength];
                    int read = _readStream.Read(buffer, 1, buffer.Length - 1);
                    if (read <= 0)
                    {
                        break;
                    }
                    InputReport report = CreateInputReport();
                    report.SetData(buffer);
                    HandleDataReceived(report);
                }
            }
            catch (Exception ex)
            {
                _logger.Info("HID device read ended", ex);
            }
        }

        public void Write(OutputReport oOutRep)
        {
            try
            {
                _writeStream.Write(oOutRep.Buffer, 0, oOutRep.BufferLength);
                _writeStream.Flush();
            }
            catch (Exception ex)
            {
                throw new HIDDeviceException("Write to HID device failed", ex);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                FileStream read = _readStream;
                _readStream = null;
                read?.Dispose();
                _writeStream?.Dispose();
                _writeStream = null;
            }
        }
    }

    public class HIDDeviceException : ApplicationException
    {
        public HIDDeviceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
