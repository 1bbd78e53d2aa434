using System.Runtime.InteropServices;

namespace Zalleren.DVR
{
    /// <summary>
    /// The block the TelvoTor (netvuhd) library points to with its video-details status: the
    /// camera count, a bit per viewable camera (bit 0 is camera 1) and one 16-byte title per camera.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ConnectionDetails
    {
        public int NumberOfCameras;
        public long ViewableCamMask;
        /// <summary>
        /// 64 titles of 16 bytes, one per bit of the mask.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 * 16)]
        public byte[] CameraTitles;
    }
}
