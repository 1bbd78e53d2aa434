/*
 * Connects to an OpenEye DVR through native calls, reads its site info and adds one CameraDetail
 * per readable camera to Cameras. Connect inits the library, opens a connection handle, sets the
 * install code, connects to the site, then reads site info and camera info. Each failing step logs
 * and returns, and closes the connection first if one was opened. Cameras is created once, and
 * Connect only adds to it.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using Zalleren.TelvoTor.Properties;

namespace Zalleren.DVR
{
    public class OpenEyeDiscovery
    {
        /// <summary>
        /// Zero means no open connection. Every path in Connect that opens a connection closes it
        /// and sets this field back to 0.
        /// </summary>
        private int _dvrHandle = 0;
        public CameraDetailCollection Cameras { get; private set; }
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public OpenEyeDiscovery()
        {
            this.Cameras = new CameraDetailCollection();
        }

        public void Connect(string host, string userName, string password, int port)
        {
            _logger.Info(Resources.DiscoverOpenEyeCameras);
            var initStatus = NativeMethods.DVRInitLibrary(true);

            if (!initStatus)
            {
                _logger.Error(Resources.DVRInitLibraryFailed);
                return;
            }

            if (0 == _dvrHandle)
            {
                _dvrHandle = NativeMethods.DVROpenConnection2(1);
                if (0 == _dvrHandle)
                {
                    _logger.Error(Resources.DVROpenConnetionWithParametersFailed);
                    return;
                }
            }

            // The return value of this call is not checked.
            NativeMethods.DVRSetInstallCode(_dvrHandle, -1, 1);

            var result = NativeMethods.DVRConnectSite(_dvrHandle, host, port, userName, password, 5);

            if (0 != result)
            {
                // An invalid password gets its own warning, and every other nonzero result shares
                // one general warning.
                if (result == NativeMethods.ERROR_INVALID_PASSWORD)
                {
                    _logger.Warn(Resources.DVRInvalidPassword);
                }
                else
                {
                    _logger.WarnFormat(Resources.DVRFailConnectSite);
                }
                NativeMethods.DVRCloseConnection(_dvrHandle);
                _dvrHandle = 0;
                return;
            }

            NativeMethods.DVRSiteInfo siteInfo = new NativeMethods.DVRSiteInfo();
            // cbSize is set to the marshalled size of the struct before the struct is passed by
            // reference; the same is done for cameraInfo below.
            siteInfo.cbSize = Marshal.SizeOf(typeof(NativeMethods.DVRSiteInfo));
            result = NativeMethods.DVRGetSiteInfo(_dvrHandle, ref siteInfo);

            if (0 != result)
            {
                _logger.Error(Resources.DVRFailedToGetSiteInfo);
                NativeMethods.DVRCloseConnection(_dvrHandle);
                _dvrHandle = 0;
                return;
            }

            NativeMethods.DVRCameraInfo cameraInfo = new NativeMethods.DVRCameraInfo();
            cameraInfo.cbSize = Marshal.SizeOf(typeof(NativeMethods.DVRCameraInfo));

            // Native camera numbers start at 1. With nCameraCount 3, the calls ask for cameras 1,
            // 2 and 3, and the ids become "1", "2" and "3".
            for (var i = 0; i < siteInfo.nCameraCount; i++)
            {
                result = NativeMethods.DVRGetCameraInfo(_dvrHandle, i + 1, ref cameraInfo);

                if (0 != result)
                {
                    // The warning reports the zero-based index i, one less than the number of the
                    // camera that failed, and that camera is skipped.
                    _logger.WarnFormat(Resources.DVRGetCameraInfoFailed, i, result);
                    continue;
                }

                var camID = (i + 1).ToString();
                // The third CameraDetail field carries the text form of bUseCamera.
                var isUsed = cameraInfo.bUseCamera.ToString();
                var camera = new CameraDetail(camID, cameraInfo.lpszPositionName, isUsed);
                this.Cameras.AddCamera(camera);
            }

            // _dvrHandle is reset after this close, so a later Connect opens a fresh
            // connection through DVROpenConnection2.
            NativeMethods.DVRCloseConnection(_dvrHandle);
            _dvrHandle = 0;

        }

    }
}
