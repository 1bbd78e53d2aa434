/*
 * Maps the OEM link's command and result codes onto the Telbenor.Base protocol, offers a
 * serialisation deep copy, and adds the USB capture and three enumeration and image commands of
 * UnsafeMethods. Each OEM command runs through sb_comm_session and stores its result in the shared
 * _lastError before returning, so a caller can read the last failure afterwards. Fetching a user's
 * slots takes two steps: the session call returns the count, then RecBigDataX receives the slots
 * themselves.
 */
using TelbenorLumiSDKHelper;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Telbenor.Base;

namespace Zalleren.Net2.TelbenorReaderComms
{
    /// <summary>
    /// Command codes of the OEM link (SBPCCOMM.DLL); it drives the same terminal as Telbenor.Base,
    /// so each code is that protocol's command of the same job.
    /// </summary>
    internal static class OemComCmds
    {
        /// <summary>
        /// The OEM names do not always match the protocol's: CMD_ENROLL_IMG_PROCESS is
        /// CMD_ENROLL_NTH and CMD_ENROLL_DATA_OPEN is CMD_ENROLL_END, so look a code up by the
        /// value on the right.
        /// </summary>
        public const ushort CMD_COMM_OPEN = (ushort)Protocol.CMDNUM.CMD_OPEN;
        public const ushort CMD_COMM_CLOSE = (ushort)Protocol.CMDNUM.CMD_CLOSE;
        public const ushort CMD_CAPTURE_IMG = (ushort)Protocol.CMDNUM.CMD_CAPTURE_IMG;
        public const ushort CMD_IMAGE256_GET = (ushort)Protocol.CMDNUM.CMD_I256_GET;
        public const ushort CMD_IMAGE256_IDFY = (ushort)Protocol.CMDNUM.CMD_IMAGE256_IDENTIFY;
        public const ushort CMD_ENROLL_START = (ushort)Protocol.CMDNUM.CMD_ENROLL_START;
        public const ushort CMD_ENROLL_IMG_PROCESS = (ushort)Protocol.CMDNUM.CMD_ENROLL_NTH;
        public const ushort CMD_ENROLL_DATA_OPEN = (ushort)Protocol.CMDNUM.CMD_ENROLL_END;
        public const ushort CMD_ENUM_DELETE = (ushort)Protocol.CMDNUM.CMD_DELETE;
        public const ushort CMD_ENUM_WRITE = (ushort)Protocol.CMDNUM.CMD_ENUM_1_WRITE;
        public const ushort CMD_ENUM_ENROLL_COUNT = (ushort)Protocol.CMDNUM.CMD_ENUM_ENROLLED_CNT;
        public const ushort CMD_ENUM_SEARCH_POS = (ushort)Protocol.CMDNUM.CMD_ENUM_SEARCH_POS;
        public const ushort CMD_ENUM_CHECK_POS = (ushort)Protocol.CMDNUM.CMD_ENUM_CHECK_POS;
        public const ushort CMD_ENUM_SEARCH_ID = (ushort)Protocol.CMDNUM.CMD_ENUM_SEARCH_ID;
        public const ushort CMD_ENUM_CHECK_ID = (ushort)Protocol.CMDNUM.CMD_ENUM_CHECK_ID;
    }

    /// <summary>
    /// Results of the OEM link: the terminal's own codes (TelbenorDeviceErrorCode) and the link's
    /// send/receive failures as DeviceConnection reports them.
    /// </summary>
    internal static class OemError
    {
        /// <summary>
        /// Zero is success and the failures are negative; OemCmdEnumCheckId treats any negative
        /// _lastError as failure.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_NOT_LIVE_IMAGE_ERR = -2;
        public const int ERROR_DUPLICATED_FP = -10;
        public const int ERROR_COMMUNICATION_TIMEOUT = -101;
        public const int ERROR_GET_RESPONSE_TIMEOUT = -102;
    }

    internal static class Helpers<T>
    {
        /// <summary>
        /// A copy that shares nothing with obj (a serialise/deserialise round trip).
        /// </summary>
        public static T DeepCopy(T obj)
        {
            using (var stream = new MemoryStream())
            {
                // BinaryFormatter needs T and everything it references to be serializable,
                // otherwise Serialize throws.
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, obj);
                // Rewinds the stream after writing; without this, Deserialize would start at the
                // end and find no data.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }

    internal static partial class UnsafeMethods
    {
        /// <summary>
        /// Its size is sent as the payload length by OemCmdEnumerateW, so the field order and types
        /// fix the record layout: one int and four bytes, 8 bytes in all.
        /// </summary>
        internal struct FP_ENUMERATE
        {
            public int ID;
            public byte FingerNum;
            public byte Manager;
            public byte Reserved;
            public byte Valid;
        }

        /// <summary>
        /// One capture from the USB sensor opened by LumiUsbCmdConnect, as a 256x256 grey bitmap.
        /// </summary>
        public unsafe static bool LumiUSBCapture(out Bitmap bmp)
        {
            bmp = new Bitmap(ImageSize, ImageSize);
            // The buffer is the larger of the sensor frame (_ImageWidth by _ImageHeight) and the
            // ImageSize square, so it is large enough for either size.
            var image = new byte[Math.Max(_ImageWidth * _ImageHeight, ImageSize * ImageSize)];
            // Pins the array so the native capture can write through pImage; the pointer is valid
            // only inside this block, which is why ProcessUSBScanImage is called here.
            fixed (byte* pImage = image)
            {
                if (LumiSDKHelper.LumiCapture(_CurrentLumiDeviceHandle, pImage) != LumiSDKHelper.LumiStatus.LUMI_STATUS_OK)
                {
                    _logger.Error("LumiCapture() error.");
                    return false;
                }
                return ProcessUSBScanImage(bmp, pImage);
            }
        }

        /// <summary>
        /// The slots holding userId's templates; the count comes in the result, the slots follow
        /// as 2 bytes each.
        /// </summary>
        private unsafe static bool OemCmdEnumCheckId(uint userId, int* pnCount, out ushort[] positions)
        {
            // Resets both outputs first, so a failed session leaves an empty array and a count of
            // zero.
            positions = new ushort[0];
            *pnCount = 0;
            uint count;
            _lastError = sb_comm_session(false, OemComCmds.CMD_ENUM_CHECK_ID, 0, userId, 0, (byte*)null, &count, 0, null, 0);
            if (_lastError < 0)
            {
                return false;
            }
            *pnCount = (int)count;
            // With a count of zero the bulk receive is skipped and the call succeeds with an empty
            // array.
            positions = new ushort[count];
            if (count == 0)
            {
                return true;
            }
            fixed (ushort* pPositions = positions)
            {
                // Each slot is a ushort, so count 3 means 6 bytes received into the pinned array;
                // the call succeeds only when RecBigDataX returns 1.
                return UnsafeNativeMethods.RecBigDataX((char*)pPositions, count * 2) == 1;
            }
        }

        private unsafe static int OemCmdEnumerateW(ushort nPos)
        {
            // nPos serves as both the index into _gFpEnumerate and the slot sent, so it must lie
            // within the array.
            fixed (FP_ENUMERATE* pEntry = &_gFpEnumerate[nPos])
            {
                _lastError = sb_comm_session(false, OemComCmds.CMD_ENUM_WRITE, nPos, nPos, (uint)sizeof(FP_ENUMERATE), (byte*)pEntry, (uint*)null, 0, null, 0);
            }
            return _lastError;
        }

        private unsafe static int OemCmdImage256Get()
        {
            // The receive length is the whole of gImg256, and the image lands in that shared
            // buffer.
            fixed (byte* pImage = gImg256)
            {
                _lastError = sb_comm_session(true, OemComCmds.CMD_IMAGE256_GET, 0, 0, 0, (byte*)null, (uint*)null, (uint)gImg256.Length, pImage, 0);
            }
            return _lastError;
        }
    }
}
