/*
 * Declares the P/Invoke entry points of evAPI.dll, a native video library used through an instance
 * handle. EVAPI_Init returns that handle as an IntPtr, and every other function here takes it as
 * its first argument, so Init must be called before any of them. Apart from Init, NumCameras and
 * GetCameraId, each function returns an int status code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Zalleren.DVR
{
    /// <summary>
    /// Host, user and password are marshalled as LPStr, so they cross as single-byte ANSI text.
    /// GetCameraName fills the caller's byte array and is told its size separately, which leaves
    /// decoding to the caller. The search functions pass their start and end times by reference, as
    /// pointers, so any value the library writes back reaches the caller. SearchMultiCamera takes
    /// an array of camera ids plus a separate count.
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        // HINSTANCE evAPI_Init();
        [DllImport("evAPI.dll")]
        public static extern IntPtr EVAPI_Init();

        // RET evAPI_Open(HINSTANCE, LPCSTR, WORD);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_Open(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string host, short port);

        // RET evAPI_Login(HINSTANCE, LPCSTR, LPCSTR);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_Login(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string user, [MarshalAs(UnmanagedType.LPStr)] string pass);

        // DWORD evAPI_GetCameraId(HINSTANCE, DWORD);
        [DllImport("evAPI.dll")]
        public static extern uint EVAPI_GetCameraId(IntPtr handle, uint idx);

        // RET evAPI_Close(HINSTANCE);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_Close(IntPtr handle);

        // RET evAPI_Cleanup(HINSTANCE);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_Cleanup(IntPtr handle);

        // DWORD evAPI_NumCameras(HINSTANCE);
        [DllImport("evAPI.dll")]
        public static extern uint EVAPI_NumCameras(IntPtr handle);

        // RET evAPI_GetCameraName(HINSTANCE, DWORD, LPSTR, DWORD);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_GetCameraName(IntPtr handle, uint deviceId, byte[] buf, uint bufsize);

        // RET evAPI_SetPlaySpeed(HINSTANCE, int); // 0, 3.2, 6.4
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_SetPlaySpeed(IntPtr handle, int speed);

        // RET evAPI_SearchCamera(HINSTANCE, DWORD, time_t *, time_t *);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_SearchCamera(IntPtr handle, uint camera, ref int startTime, ref int endTime);

        // RET evAPI_SearchMultiCamera(HINSTANCE, LPDWORD, DWORD, time_t *, time_t *);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_SearchMultiCamera(IntPtr handle, uint[] camera, uint count, ref int startTime, ref int endTime);

        // RET evAPI_SetFrame(HINSTANCE, RET);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_SetFrame(IntPtr handle, int index);
    }
}
