/*
 * Drives two kinds of fingerprint reader. A USB scanner is handled through LumiSDKHelper: find a
 * device, open it, then read its capabilities and image size. A networked reader is handled
 * through UnsafeNativeMethods: open a UDP link, then send command/response sessions to enroll,
 * capture, enumerate, delete and fetch images. All state is static and shared by every caller: the
 * USB device and handle, the template buffer, the 256x256 grey image buffer, the enumerate table
 * and the last session result. FindLumiUSBDevice must run before LumiUsbCmdConnect, and
 * OemCmdConnect before any session command; Disconnect or CloseLumiUSBCapture end each path.
 */
using TelbenorLumiSDKHelper;
using log4net;
using Zalleren.Net2.TelbenorReaderInterfaces;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalleren.Net2.TelbenorReaderComms
{
    internal static partial class UnsafeMethods
    {
        /// <summary>
        /// Sets the size of the enumerate table. sb_api_search_finger also treats this value as "no
        /// position found".
        /// </summary>
        private const int FpEnumerateCount = 65535;
        /// <summary>
        /// Only the starting length of the template buffer. The TemplateData setter can replace the
        /// buffer, and the file read and write use whatever length the current buffer has.
        /// </summary>
        private const int TemplateSize = 1024;
        /// <summary>
        /// Side length of the square grey images. Bitmaps passed in are checked against it, and the
        /// pixel buffer is ImageSize squared bytes.
        /// </summary>
        private const int ImageSize = 256;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static int _enrollCount = 0;
        /// <summary>
        /// Holds the result of the most recent session command that stored it.
        /// OemCmdExtractEthernetScannedImage reports this value when drawing fails.
        /// </summary>
        private static int _lastError = 0;
        private static int _EnrollmentIndex = 0;

        /// <summary>
        /// Indexed by reader position. The reference is readonly, but sb_api_enum_w overwrites
        /// entries in place before sending one to the reader.
        /// </summary>
        private static readonly FP_ENUMERATE[] _gFpEnumerate = new FP_ENUMERATE[FpEnumerateCount];
        /// <summary>
        /// Buffer that RetrieveTemplate fills from file and WriteTemplateToFile writes out. It is
        /// read and replaced through TemplateData.
        /// </summary>
        private static byte[] _gFpTemplate = new byte[TemplateSize];

        // Lumi comms
        private static LumiSDKHelper.LUMI_DEVICE _CurrentLumiDevice;
        /// <summary>
        /// Set by LumiUsbCmdConnect and reset to 0 by CloseLumiUSBCapture. Every later Lumi call
        /// depends on it.
        /// </summary>
        private static uint _CurrentLumiDeviceHandle = 0;
        private static LumiSDKHelper.LUMI_DEVICE_CAPS _lumiSysCaps;
        private static uint _ImageHeight;
        private static uint _ImageWidth;

        /// <summary>
        /// Row-major grey bytes, 65536 in all. ProcessUSBScanImage writes them and
        /// sb_api_image256_get_for_draw paints them.
        /// </summary>
        private static byte[] gImg256 = new byte[ImageSize * ImageSize];

        /// <summary>
        /// Replaced by a new 256x256 bitmap on each OemCmdExtractEthernetScannedImage call, even
        /// when drawing into it then fails.
        /// </summary>
        public static Bitmap LastFingerPrintScanImage;

        /// <summary>
        /// Picks the first connected Lumi device and stores it for LumiUsbCmdConnect. It returns
        /// false when the query keeps failing, no device is attached, or device 0 cannot be read.
        /// </summary>
        public unsafe static bool FindLumiUSBDevice()
        {
            uint numDevices = 0;
            var devInfo = new StringBuilder("");
            // The counter is pre-decremented on each failed query. Failures 1 to 10 leave 10 down
            // to 1 and retry at once with no delay; the 11th leaves 0 and gives up, so at most 11
            // queries are made.
            var numRetries = 11;
            while (true)
            {
                // Ensure any open devices have been closed
                LumiSDKHelper.CloseScanner();
                // Retrieve the number of connected devices
                if (LumiSDKHelper.LumiQueryNumberDevices(&numDevices, devInfo) != LumiSDKHelper.LumiStatus.LUMI_STATUS_OK)
                {
                    if (--numRetries > 0)
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                // A successful query that reports zero devices is a final answer and is not
                // retried.
                if (numDevices < 1)
                {
                    return false;
                }
                LumiSDKHelper.LUMI_DEVICE dev;
                dev = new LumiSDKHelper.LUMI_DEVICE();
                // Only index 0 is queried, so with several scanners attached the first one
                // reported is always used.
                if (LumiSDKHelper.LumiQueryDevice(0, ref dev) != LumiSDKHelper.LumiStatus.LUMI_STATUS_OK)
                {
                    return false;
                }
                _CurrentLumiDevice = dev;
                return true;
            }
        }

        /// <summary>
        /// Exposes the template buffer that the file methods use. Whatever array the setter stores
        /// decides how many bytes are later written to or read from the template file.
        /// </summary>
        public static byte[] TemplateData
        {
            get
            {
                return Helpers<byte[]>.DeepCopy(UnsafeMethods._gFpTemplate);
            }
            set
            {
                UnsafeMethods._gFpTemplate = Helpers<byte[]>.DeepCopy(value);
            }
        }

        /// <summary>
        /// Needs FindLumiUSBDevice to have run first, because it opens
        /// _CurrentLumiDevice.hDevHandle. Each of its three SDK steps logs and returns false on
        /// failure.
        /// </summary>
        public unsafe static bool LumiUsbCmdConnect()
        {
            uint UsbHandle;

            var nRes = LumiSDKHelper.LumiInit(_CurrentLumiDevice.hDevHandle, &UsbHandle) == LumiSDKHelper.LumiStatus.LUMI_STATUS_OK ? 1 : 0;
            if (nRes == 0)
            {
                _logger.Error("LumiInit() error");
                return false;
            }

            // Store the handle for subsequent API functions calls
            _CurrentLumiDeviceHandle = UsbHandle;
            // Retrieve device system capabilities
            _lumiSysCaps = new LumiSDKHelper.LUMI_DEVICE_CAPS();
            nRes = LumiSDKHelper.LumiGetDeviceCaps(UsbHandle, ref _lumiSysCaps) == LumiSDKHelper.LumiStatus.LUMI_STATUS_OK ? 1 : 0;
            if (nRes == 0)
            {
                _logger.Error("LumiGetDeviceCaps() error.");
                return false;
            }
            // Retrieve properties of an image
            uint PixelsPerCol;
            uint PixelsPerRow;
            uint BytesPerRow;
            uint BitsPerPixel;
            nRes = LumiSDKHelper.LumiGetImageParams(_CurrentLumiDeviceHandle, &PixelsPerCol, &PixelsPerRow, &BytesPerRow, &BitsPerPixel) == LumiSDKHelper.LumiStatus.LUMI_STATUS_OK ? 1 : 0;
            if (nRes == 0)
            {
                _logger.Error("LumiGetImageParams() error.");
                return false;
            }
            _ImageHeight = PixelsPerRow;
            _ImageWidth = PixelsPerCol;
            return true;
        }

        /// <summary>
        /// Turns a row-major grey byte array into an 8-bit indexed bitmap. It returns null when the
        /// array length is not exactly width times height.
        /// </summary>
        public static Bitmap BinaryToImage(byte[] data, int width, int height)
        {
            if (data.Length != width * height)
            {
                return null;
            }
            var bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            var palette = bmp.Palette;
            // Builds a grey ramp in which palette index i shows as RGB (i,i,i), so each data byte
            // is drawn as its own brightness.
            for (var iter = 0; iter < palette.Entries.Length; iter += 1)
            {
                palette.Entries[iter] = Color.FromArgb(255, iter, iter, iter);
            }
            bmp.Palette = palette;
            var bmd = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly,
                bmp.PixelFormat);
            // GDI+ pads each row to a 4-byte boundary. For example, a width of 250 gives a stride
            // of 252, so each row copies 250 bytes and leaves 2 zero padding bytes.
            var step = bmd.Stride > 0 ? bmd.Stride : -bmd.Stride;
            var size = step * height;
            var pixelData = new byte[size];
            var pos = bmd.Scan0;
            for (var y = 0; y < height; y += 1)
            {
                var rowStart = step * y;
                // A negative stride means the rows are stored bottom-up, so source row y is placed
                // in buffer row height - y - 1.
                if (bmd.Stride < 0)
                {
                    rowStart = step * (height - y - 1);
                }
                for (var x = 0; x < width; x += 1)
                {
                    pixelData[rowStart + x] = data[width * y + x];
                }
            }
            // The whole padded buffer, stride times height bytes, is copied to Scan0 in one call
            // before the bits are unlocked.
            Marshal.Copy(pixelData, 0, pos, size);
            bmp.UnlockBits(bmd);
            return bmp;
        }

        /// <summary>
        /// Closes the Lumi handle and scanner, then clears the stored device and handle. A new
        /// FindLumiUSBDevice call is needed before connecting again.
        /// </summary>
        public static void CloseLumiUSBCapture()
        {
            LumiSDKHelper.LumiClose(_CurrentLumiDeviceHandle);
            LumiSDKHelper.CloseScanner();
            _CurrentLumiDevice = new LumiSDKHelper.LUMI_DEVICE();
            _CurrentLumiDeviceHandle = 0;
        }

        /// <summary>
        /// Opens the UDP link to the reader named in the work item, sets its machine ID, then sends
        /// the comm-open command. Any earlier link is ended first with EndX.
        /// </summary>
        public static bool OemCmdConnect(TelbenorReaderWorkItem workItem)
        {
            byte[] arrayIP = { };
            UnsafeNativeMethods.EndX();
            // Transform IP address to a byte array
            arrayIP = workItem.TargetReader.ReaderIpAddress.GetAddressBytes();
            //  Call the Ethernet initialization function that is provided in the dynamic link library
            if (!UnsafeNativeMethods.StartUdpX(
                    (Convert.ToUInt32(arrayIP[0]) << 24) |
                    (Convert.ToUInt32(arrayIP[1]) << 16) |
                    (Convert.ToUInt32(arrayIP[2] << 8)) |
                    (Convert.ToUInt32(arrayIP[3])),
                    workItem.TargetReader.ReaderPort,
                    workItem.TargetReader.ReaderPassword))
            {
                _logger.ErrorFormat("Unable to connect to Telbenor with IP {0} for User {1}", workItem.TargetReader.ReaderIpAddress, workItem.UserId);
                return false;
            }
            // The machine ID is set after the link starts and before the first command, so the
            // open command goes to this device.
            UnsafeNativeMethods.SetMachineIDX(workItem.TargetReader.DeviceId);
            if (!OemCmdOpen())
            {
                _logger.ErrorFormat("Unable to chat to Telbenor with IP {0} for User {1}", workItem.TargetReader.ReaderIpAddress, workItem.UserId);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the comm-close command without checking its result, then ends the link.
        /// </summary>
        public static void Disconnect()
        {
            OemCmdClose();
            OemCommClose();
        }

        public unsafe static int OemCmdEnrollStart(int nPos)
        {
            // The position is sent both as the 16-bit and the 32-bit parameter. Convert.ToUInt16
            // throws OverflowException for any value outside 0 to 65535. With a timeout of 0, the
            // reply is polled only once.
            _lastError = sb_comm_session(false, OemComCmds.CMD_ENROLL_START, Convert.ToUInt16(nPos), Convert.ToUInt32(nPos), 0, (byte*)null, (uint*)null, 0, null, 0);
            return _lastError;
        }

        /// <summary>
        /// With a timeout of 0, one capture is requested. Otherwise capture repeats until an image
        /// is taken, another error occurs, or more than dwTimeout milliseconds pass while the
        /// reader reports no live finger.
        /// </summary>
        public unsafe static int OemCmdCaptureImg(int dwTimeout)
        {
            if (dwTimeout != 0)
            {
                // Instigate a time out timer
                int tickCount = Environment.TickCount;
                bool firstIteration = true;
                while (true)
                {
                    // The reader's own wait time is sent only on the first request; later retries
                    // ask it not to wait.
                    int retCode = OemCmdCaptureImg2(firstIteration ? dwTimeout : 0);
                    switch (retCode)
                    {
                        case OemError.ERROR_SUCCESS:
                            return retCode;
                        case OemError.ERROR_NOT_LIVE_IMAGE_ERR:
                            {
                                // For example, with dwTimeout 3000, retries continue every 50 ms
                                // plus the session time until more than 3000 ms have passed since
                                // the first request.
                                if (Environment.TickCount - tickCount > dwTimeout)
                                {
                                    return OemError.ERROR_NOT_LIVE_IMAGE_ERR;
                                }
                                else
                                {
                                    // To prevent excessive IO on Telbenor readers we suspend this thread for a short moment
                                    System.Threading.Thread.Sleep(50);
                                }
                            }
                            break;
                        default:
                            return retCode;
                    }
                    firstIteration = false;
                }
            }
            else
            {
                // We are not continously capturing so dwTimeout is the reader synchronous wait time so just call once
                return OemCmdCaptureImg2(0);
            }
        }
        /// <summary>
        /// Draws the current grey buffer into a fresh bitmap. It returns 0 on success, or
        /// _lastError, holding whatever the last command stored, on failure.
        /// </summary>
        public static int OemCmdExtractEthernetScannedImage()
        {
            LastFingerPrintScanImage = new Bitmap(ImageSize, ImageSize);
            if (!sb_api_image256_get_for_draw(LastFingerPrintScanImage))
            {
                return _lastError;
            }
            return 0;
        }

        /// <summary>
        /// Same call shape as OemCmdEnrollStart, but sends the image-process command with the
        /// sample number as both parameters.
        /// </summary>
        public unsafe static int OemCmdEnrollNth(int nNth)
        {
            _lastError = sb_comm_session(false, OemComCmds.CMD_ENROLL_IMG_PROCESS, Convert.ToUInt16(nNth), Convert.ToUInt32(nNth), 0, (byte*)null, (uint*)null, 0, null, 0);
            return _lastError;
        }

        /// <summary>
        /// Sends the enroll-data command with no parameters and returns the session result.
        /// </summary>
        public unsafe static int OemCmdEnrollEnd()
        {
            _lastError = sb_comm_session(false, OemComCmds.CMD_ENROLL_DATA_OPEN, 0, 0, 0, (byte*)null, (uint*)null, 0, null, 0);
            return _lastError;
        }



#region TelbenorInternals

        /// <summary>
        /// Writes the whole template buffer to a file named by TelbenorId in the template folder.
        /// Errors are logged and reported as false rather than thrown.
        /// </summary>
        public static bool WriteTemplateToFile(TelbenorReaderWorkItem workItem)
        {
            bool noError = false;
            FileStream externalTemplateFile = null;
            try
            {
                // Telbenor is a C appl, won't give us an array with rank. It's up to us to use the template size property and use that to read/write
                string templateFileFolder = Utils.GetTemplateDataPath();
                // There is one file per TelbenorId, so saving again for the same ID overwrites the
                // earlier template.
                string templateFileName = string.Format("{0}.dat", workItem.TelbenorId);
                externalTemplateFile = System.IO.File.OpenWrite(System.IO.Path.Combine(templateFileFolder, templateFileName));
                // Telbenor template data needs to be the length of the byte stream we are writing
                externalTemplateFile.SetLength(_gFpTemplate.Length);
                externalTemplateFile.Write(_gFpTemplate, 0, (sizeof(byte) * _gFpTemplate.Length));
                noError = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (externalTemplateFile != null)
                {
                    externalTemplateFile.Close();
                    externalTemplateFile.Dispose();
                }
            }
            return noError;
        }

        /// <summary>
        /// Reads 65536 bytes row by row from pBuf. Each byte is stored in gImg256 and painted grey
        /// into bmp. The caller must supply that many readable bytes, and bmp must be at least
        /// 256x256 or SetPixel throws.
        /// </summary>
        public unsafe static bool ProcessUSBScanImage(Bitmap bmp, byte* pBuf)
        {
            if (pBuf == null)
            {
                return false;
            }

            Bitmap bmpTemp = new Bitmap(ImageSize, ImageSize);
            for (var iy = 0; iy < ImageSize; iy += 1)
            {
                for (var ix = 0; ix < ImageSize; ix += 1)
                {
                    // Advances through memory one byte per pixel; the source has no row padding.
                    var b = *pBuf;
                    UnsafeMethods.gImg256[iy * ImageSize + ix] = b;
                    var value = Convert.ToInt32(b);
                    var color = Color.FromArgb(value, value, value);

                    bmpTemp.SetPixel(ix, iy, color);
                    bmp.SetPixel(ix, iy, color);
                    pBuf += 1;
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the template buffer from the ID's file. A missing file throws inside the try, is
        /// logged, and returns false.
        /// </summary>
        public static bool RetrieveTemplate(TelbenorReaderWorkItem workItem)
        {
            bool noError = false;
            FileStream externalTemplateFile = null;
            try
            {
                // Telbenor is a C appl, won't give us an array with rank. It's up to us to use the template size property and use that to read/write
                string templateFileFolder = Utils.GetTemplateDataPath();
                string templateFileName = string.Format("{0}.dat", workItem.TelbenorId);
                externalTemplateFile = System.IO.File.OpenRead(System.IO.Path.Combine(templateFileFolder, templateFileName));
                // Reads at most the buffer length. A shorter file fills only its own length, and
                // the rest of the buffer keeps its earlier bytes.
                externalTemplateFile.Read(_gFpTemplate, 0, (sizeof(byte) * _gFpTemplate.Length));
                noError = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (externalTemplateFile != null)
                {
                    externalTemplateFile.Close();
                    externalTemplateFile.Dispose();
                }
            }
            return noError;
        }

        /// <summary>
        /// Registers userId at position nPos. The entry's fields are filled in locally, then
        /// written to the reader. It returns 0 on success or the write's error code.
        /// </summary>
        public unsafe static int sb_api_enum_w(ushort nPos, uint userId, byte fingerNo)
        {
            int nRes;
            // If the ID check fails, the method returns the duplicate code and leaves the table
            // and reader untouched.
            if (!OemCmdEnumCheckId(userId, &nRes, out var nPositions))
            {
                return OemError.ERROR_DUPLICATED_FP;
            }
            // Convert.ToInt32 throws OverflowException for IDs above int.MaxValue.
            _gFpEnumerate[nPos].ID = Convert.ToInt32(userId);

            _gFpEnumerate[nPos].Valid = 1;
            _gFpEnumerate[nPos].FingerNum = fingerNo;
            _gFpEnumerate[nPos].Manager = 0;
            _gFpEnumerate[nPos].Reserved = 0;
            var writeResult = OemCmdEnumerateW(Convert.ToUInt16(nPos));
            if (writeResult != 0)
            {
                return writeResult;
            }
            return 0;
        }

        /// <summary>
        /// Deletes the entry at the given position. The same 0 to 65535 limit applies as for the
        /// other position commands.
        /// </summary>
        public unsafe static int OemCmdDelete(int nPos)
        {
            _lastError = sb_comm_session(false, OemComCmds.CMD_ENUM_DELETE, Convert.ToUInt16(nPos), Convert.ToUInt32(nPos), 0, (byte*)null, (uint*)null, 0, null, 0);
            return _lastError;
        }

        /// <summary>
        /// True only when the open session's final result equals ERROR_SUCCESS. That final result
        /// is the reader's data word whenever the status is zero.
        /// </summary>
        private unsafe static bool OemCmdOpen()
        {
            return CommsSession(false, OemComCmds.CMD_COMM_OPEN, 0, 0, 0, (byte*)null, (uint*)null, 0, null, 0) == OemError.ERROR_SUCCESS;
        }

        private unsafe static void OemCmdClose()
        {
            sb_comm_session(false, OemComCmds.CMD_COMM_CLOSE, 0, 0, 0, (byte*)null, (uint*)null, 0, null, 0);
        }

        private static void OemCommClose()
        {
            UnsafeNativeMethods.EndX();
        }

        /// <summary>
        /// One command exchange. It sends the command, waits for a status and data word, then
        /// either receives outSize bytes into outBuffer or sends inSize bytes from inBuffer and
        /// waits for a second status. A receive takes priority when outSize is nonzero.
        /// </summary>
        private static unsafe int CommsSession(bool bBigData, ushort wCmd, ushort wParam, uint dwParam, uint inSize, byte* inBuffer, uint* outParam, uint outSize, byte* outBuffer, uint dwTimeout)
        {
            if (UnsafeNativeMethods.SendCommandX(wCmd, wParam, dwParam) != 1)
            {
                return OemError.ERROR_COMMUNICATION_TIMEOUT;
            }
            short cmdRet;
            uint dwData;
            int tickCount = Environment.TickCount;
            // Polls for up to twice dwTimeout milliseconds; for example, 41 allows 82 ms. With 0,
            // a single failed poll ends the session.
            while (UnsafeNativeMethods.RecExeResultX(&cmdRet, &dwData) != 1)
            {
                if (dwTimeout == 0 || Environment.TickCount - tickCount >= (long)(dwTimeout * 2u))
                {
                    return OemError.ERROR_GET_RESPONSE_TIMEOUT;
                }
            }
            if (outParam != null)
            {
                *outParam = dwData;
            }
            // A negative status is an error. It skips every data phase and is returned as is.
            int result = cmdRet;
            if (result >= 0)
            {
                if (outSize > 0u)
                {
                    if (outBuffer != null)
                    {
                        result = ((!bBigData)
                            ? ((UnsafeNativeMethods.RecDataX((char*)outBuffer, outSize) == 1) ? result : OemError.ERROR_GET_RESPONSE_TIMEOUT)
                            : ((UnsafeNativeMethods.RecBigDataX((char*)outBuffer, outSize) == 1) ? result : OemError.ERROR_GET_RESPONSE_TIMEOUT));
                    }
                }
                else
                {
                    if (inSize != 0u && inBuffer != null)
                    {
                        result = ((!bBigData)
                            ? ((UnsafeNativeMethods.SendDataX((char*)inBuffer, inSize) == 1) ? result : OemError.ERROR_COMMUNICATION_TIMEOUT)
                            : ((UnsafeNativeMethods.SendBigDataX((char*)inBuffer, inSize) == 1) ? result : OemError.ERROR_COMMUNICATION_TIMEOUT));
                        // Any nonzero value ends the session here without a second status read.
                        // That covers both a send failure and a positive first status.
                        if (result != 0)
                        {
                            return result;
                        }
                        if (UnsafeNativeMethods.RecExeResultX(&cmdRet, &dwData) != 1)
                        {
                            return OemError.ERROR_GET_RESPONSE_TIMEOUT;
                        }
                        if (outParam != null)
                        {
                            *outParam = dwData;
                        }
                        result = cmdRet;
                        if (result < 0)
                        {
                            return result;
                        }
                    }
                }
            }
            // A zero status is replaced by the data word, so commands such as the enroll count
            // return their value here. Convert.ToInt32 throws OverflowException when the word
            // exceeds int.MaxValue.
            if (result == 0)
            {
                result = Convert.ToInt32(dwData);
            }

            return result;
        }

        /// <summary>
        /// True only when the check-position result equals ERROR_SUCCESS. OemCmdEnumCheckPosEmpty
        /// sends the same command but returns the raw code.
        /// </summary>
        private unsafe static bool OemCmdEnumCheckPos(uint nPos)
        {
            _lastError = sb_comm_session(false, OemComCmds.CMD_ENUM_CHECK_POS, Convert.ToUInt16(nPos), nPos, 0, (byte*)null, (uint*)null, 0, null, 0);
            return _lastError == OemError.ERROR_SUCCESS;
        }

        private unsafe static int OemCmdEnumEnrollCount()
        {
            _lastError = sb_comm_session(false, OemComCmds.CMD_ENUM_ENROLL_COUNT, 0, 0, 0, (byte*)null, (uint*)null, 0, null, 0);
            return _lastError;
        }

        /// <summary>
        /// Turns the count command's result into an out value. A negative result, such as -5, is
        /// stored as 0 and returns false.
        /// </summary>
        private unsafe static bool sb_api_enroll_count(int* pnCount)
        {
            *pnCount = UnsafeMethods.OemCmdEnumEnrollCount();
            if (*pnCount < 0)
            {
                *pnCount = 0;
                return false;
            }
            return true;
        }

        public unsafe static int OemCmdImage256Identify()
        {
            _lastError = sb_comm_session(false, OemComCmds.CMD_IMAGE256_IDFY, 0, 0, 0, (byte*)null, (uint*)null, 0, null, 0);
            return _lastError;
        }

        /// <summary>
        /// Follows the same send, poll, data-phase and data-word steps as CommsSession, and is used
        /// by every session command except the open.
        /// </summary>
        private static unsafe int sb_comm_session(bool bBigData, ushort wCmd, ushort wParam, uint dwParam, uint inSize, byte* inBuffer, uint* outParam, uint outSize, byte* outBuffer, uint dwTimeout)
        {
            if (UnsafeNativeMethods.SendCommandX(wCmd, wParam, dwParam) != 1)
            {
                return OemError.ERROR_COMMUNICATION_TIMEOUT;
            }
            short cmdRet;
            uint dwData;
            int tickCount = Environment.TickCount;
            while (UnsafeNativeMethods.RecExeResultX(&cmdRet, &dwData) != 1)
            {
                if (dwTimeout == 0 || Environment.TickCount - tickCount >= (long)(dwTimeout * 2u))
                {
                    return OemError.ERROR_GET_RESPONSE_TIMEOUT;
                }
            }
            if (outParam != null)
            {
                *outParam = dwData;
            }
            int result = cmdRet;
            if (result >= 0)
            {
                if (outSize > 0u)
                {
                    if (outBuffer != null)
                    {
                        result = ((!bBigData)
                            ? ((UnsafeNativeMethods.RecDataX((char*)outBuffer, outSize) == 1) ? result : OemError.ERROR_GET_RESPONSE_TIMEOUT)
                            : ((UnsafeNativeMethods.RecBigDataX((char*)outBuffer, outSize) == 1) ? result : OemError.ERROR_GET_RESPONSE_TIMEOUT));
                    }
                }
                else
                {
                    if (inSize != 0u && inBuffer != null)
                    {
                        result = ((!bBigData)
                            ? ((UnsafeNativeMethods.SendDataX((char*)inBuffer, inSize) == 1) ? result : OemError.ERROR_COMMUNICATION_TIMEOUT)
                            : ((UnsafeNativeMethods.SendBigDataX((char*)inBuffer, inSize) == 1) ? result : OemError.ERROR_COMMUNICATION_TIMEOUT));
                        if (result != 0)
                        {
                            return result;
                        }
                        if (UnsafeNativeMethods.RecExeResultX(&cmdRet, &dwData) != 1)
                        {
                            return OemError.ERROR_GET_RESPONSE_TIMEOUT;
                        }
                        if (outParam != null)
                        {
                            *outParam = dwData;
                        }
                        result = cmdRet;
                        if (result < 0)
                        {
                            return result;
                        }
                    }
                }
            }
            if (result == 0)
            {
                result = Convert.ToInt32(dwData);
            }
            return result;
        }

        private unsafe static int OemCmdCaptureImg2(int dwTimeout)
        {
            // 41 is the session poll limit, allowing up to 82 ms for the status reply. The capture
            // timeout itself goes to the reader as both parameters.
            _lastError = sb_comm_session(false, OemComCmds.CMD_CAPTURE_IMG, Convert.ToUInt16(dwTimeout), Convert.ToUInt32(dwTimeout), 0, (byte*)null, (uint*)null, 0u, null, 41u);
            return _lastError;
        }

        /// <summary>
        /// Returns whatever OemCmdEnumCheckId places in its out parameter; both the check result
        /// and the success flag are ignored.
        /// </summary>
        public unsafe static ushort[] GetIndicesByUserId(uint userId)
        {
            int checkResult;
            ushort[] indices;
            UnsafeMethods.OemCmdEnumCheckId(userId, &checkResult, out indices);
            return indices;
        }

        /// <summary>
        /// Runs its own single exchange with no timeout loop and no data phase. The ID is preset to
        /// 1, so callers see 1 whenever the method returns false.
        /// </summary>
        private unsafe static bool OemCmdEnumSearchId(uint* pdwId)
        {
            short cmdRet = 0;
            uint dwData = 0;
            *pdwId = 1u;
            if (UnsafeNativeMethods.SendCommandX(OemComCmds.CMD_ENUM_SEARCH_ID, 0, 0) != 1)
            {
                return false;
            }
            if (UnsafeNativeMethods.RecExeResultX(&cmdRet, &dwData) != 1)
            {
                return false;
            }
            // Only a zero status replaces the preset ID with the reader's data word.
            if (cmdRet != 0)
            {
                return false;
            }
            *pdwId = dwData;
            return true;
        }

        public unsafe static int OemCmdEnumCheckPosEmpty(int nPos)
        {
            _lastError = sb_comm_session(false, OemComCmds.CMD_ENUM_CHECK_POS, Convert.ToUInt16(nPos), Convert.ToUInt32(nPos), 0, (byte*)null, (uint*)null, 0u, null, 0u);
            return _lastError;
        }

        /// <summary>
        /// Paints gImg256 into bmp, but only after the image-get command returns 0 and bmp is
        /// exactly 256x256. Otherwise it returns false and leaves bmp untouched.
        /// </summary>
        public unsafe static bool sb_api_image256_get_for_draw(Bitmap bmp)
        {
            if (OemCmdImage256Get() != 0)
            {
                return false;
            }
            if (bmp.Width != ImageSize || bmp.Height != ImageSize)
            {
                return false;
            }
            for (int i = 0; i < ImageSize; i += 1)
            {
                for (int j = 0; j < ImageSize; j += 1)
                {
                    // i is the row and j the column, so the pixel at x = j, y = i takes byte i*256
                    // + j.
                    int nColor = Convert.ToInt32(UnsafeMethods.gImg256[i * ImageSize + j]);
                    bmp.SetPixel(j, i, Color.FromArgb(nColor, nColor, nColor));
                }
            }
            return true;
        }

        public unsafe static int OemCmdEnumSearchPos()
        {
            _lastError = sb_comm_session(false, OemComCmds.CMD_ENUM_SEARCH_POS, 0, 0u, 0, (byte*)null, (uint*)null, 0u, null, 0u);
            return _lastError;
        }

        /// <summary>
        /// Turns the search-position result into a position. A negative error or the table-size
        /// value 65535 becomes -1 and returns false; for example, a result of 12 is kept and
        /// returns true.
        /// </summary>
        public unsafe static bool sb_api_search_finger(int* pnPosition)
        {
            *pnPosition = OemCmdEnumSearchPos();
            int position = *pnPosition;
            if (position < 0 || position == FpEnumerateCount)
            {
                *pnPosition = -1;
                return false;
            }
            return true;
        }

#endregion
    }
}
