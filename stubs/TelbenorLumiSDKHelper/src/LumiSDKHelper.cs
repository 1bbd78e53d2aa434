// Stand-in for TelbenorLumiSDKHelper, the wrapper over the Lumidigm USB fingerprint sensor SDK
// (a native DLL of another product). Only the members the reader comms call are here. It behaves
// as a machine with no sensor attached: the device query succeeds and finds none, and every
// call that needs a device fails.
using System.Text;

namespace TelbenorLumiSDKHelper
{
    public static class LumiSDKHelper
    {
        public enum LumiStatus
        {
            LUMI_STATUS_OK = 0,
            LUMI_STATUS_ERROR_DEVICE_NOT_FOUND = 1
        }

        public struct LUMI_DEVICE
        {
            public uint hDevHandle;
        }

        public struct LUMI_DEVICE_CAPS
        {
            public uint m_nWidth;
            public uint m_nHeight;
        }

        public static void CloseScanner()
        {
        }

        public static unsafe LumiStatus LumiQueryNumberDevices(uint* numDevices, StringBuilder devInfo)
        {
            *numDevices = 0;
            return LumiStatus.LUMI_STATUS_OK;
        }

        public static LumiStatus LumiQueryDevice(uint index, ref LUMI_DEVICE device)
        {
            return LumiStatus.LUMI_STATUS_ERROR_DEVICE_NOT_FOUND;
        }

        public static unsafe LumiStatus LumiInit(uint hDevHandle, uint* handle)
        {
            return LumiStatus.LUMI_STATUS_ERROR_DEVICE_NOT_FOUND;
        }

        public static LumiStatus LumiGetDeviceCaps(uint handle, ref LUMI_DEVICE_CAPS caps)
        {
            return LumiStatus.LUMI_STATUS_ERROR_DEVICE_NOT_FOUND;
        }

        public static unsafe LumiStatus LumiGetImageParams(uint handle, uint* pixelsPerCol, uint* pixelsPerRow, uint* bytesPerRow, uint* bitsPerPixel)
        {
            return LumiStatus.LUMI_STATUS_ERROR_DEVICE_NOT_FOUND;
        }

        /// <summary>
        /// Fills image (PixelsPerCol x PixelsPerRow bytes, one grey byte per pixel) from the sensor.
        /// </summary>
        public static unsafe LumiStatus LumiCapture(uint handle, byte* image)
        {
            return LumiStatus.LUMI_STATUS_ERROR_DEVICE_NOT_FOUND;
        }

        public static LumiStatus LumiClose(uint handle)
        {
            return LumiStatus.LUMI_STATUS_OK;
        }
    }
}
