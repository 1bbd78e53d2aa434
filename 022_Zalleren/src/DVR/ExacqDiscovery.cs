/*
 * Lists an Exacq server's cameras through the native EVAPI library and adds each one whose name
 * can be read to Cameras. Connect runs these steps in order: init, open, login, camera count, then
 * an id and name lookup for each index. It stops at the first failed step, and the finally block
 * ends the session on every exit. Cameras is created once in the constructor, and Connect only
 * adds to it.
 */
using System;
using System.Reflection;
using System.Text;
using Zalleren.TelvoTor.Properties;

namespace Zalleren.DVR
{
    public class ExacqDiscovery
    {
        public CameraDetailCollection Cameras { get; private set; }
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ExacqDiscovery()
        { 
            this.Cameras = new CameraDetailCollection();
        }

        public void Connect(string host, string userName, string password, int port)
        {
            byte[] nameBuf;
            // An Init failure is only logged and the steps below still run; the zero handle then
            // makes the finally block skip Close and Cleanup.
            var handle = UnsafeNativeMethods.EVAPI_Init();

            if (handle==System.IntPtr.Zero)
            {
                _logger.Warn(Resources.ExacqInitEvapiLibraryFailed);
            }

            try
            {
                // The port is passed as its 16-bit pattern, so ports above 32767 still reach the
                // library.
                if(0!=UnsafeNativeMethods.EVAPI_Open(handle, host, unchecked((short)port)))
                {
                    _logger.Warn(Resources.ExacqOpenEvapiConnectionFailed);
                    return;
                }
			
                // Open, Login and GetCameraName report success with 0, and any other value is
                // treated as failure.
                if(0!=UnsafeNativeMethods.EVAPI_Login(handle, userName, password))
                {
                    _logger.Warn(Resources.LoginToEvapiLibraryFailed);
                    return;
                }

                uint cameraCount = UnsafeNativeMethods.EVAPI_NumCameras(handle);

                // cameraCount is unsigned, so this test is true only when the count is zero.
                if (0 >= cameraCount)
                {
                    _logger.WarnFormat(Resources.NoCameraInformationOrNumberOfCamerasIsLessThanOne);
                    return;
                }

                for (uint i = 0; i < cameraCount; i++)
                {
                    // Ids are looked up by position, from 0 through cameraCount - 1.
                    uint cameraId = UnsafeNativeMethods.EVAPI_GetCameraId(handle, i);

                    nameBuf = new byte[255];
                    if (0 == UnsafeNativeMethods.EVAPI_GetCameraName(handle, cameraId, nameBuf, 255))
                    {
                        // The 255-byte buffer is decoded as ASCII and every NUL is removed, so the
                        // terminator and the zero bytes after it vanish from the name.
                        var name = Encoding.ASCII.GetString(nameBuf).Replace("\0", "");

                        // A name whose first byte is NUL is empty, so it falls back to the id; for
                        // example, camera 7 with no name is listed as "7".
                        if (0 == nameBuf[0])
                        {
                            name = cameraId.ToString();
                        }

                        var camera = new CameraDetail(cameraId.ToString(), name, "METADATA_OVERLAY");
                        Cameras.AddCamera(camera);

                    }
                    else
                    {
                        // A camera whose name lookup fails is logged and left out of Cameras, and
                        // the loop goes on to the next index.
                        _logger.Warn(Resources.ExacqCouldNotDetermineCameraName);
                    }
               
                }
            }
            finally
            {
                // Close and cleanup run however the listing ends, early returns included.
                if(System.IntPtr.Zero != handle)
                {
                    int disconnectRes = UnsafeNativeMethods.EVAPI_Close(handle);
                    _logger.InfoFormat(Resources.ExacqEVAPI_Close, disconnectRes);
                    UnsafeNativeMethods.EVAPI_Cleanup(handle);
                }
            }

        }
    }

}
