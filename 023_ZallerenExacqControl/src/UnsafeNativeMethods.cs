using System;
using System.Runtime.InteropServices;
using Zalleren.DVR;

namespace Zalleren.ExacqControl
{
    /// <summary>
    /// The evAPI.dll and user32 calls the multi-viewer makes. The handle comes from EVAPI_Init and
    /// is passed to every other evAPI call.
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        // BOOL SetWindowPos(HWND, HWND, int, int, int, int, UINT);
        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        // HINSTANCE evAPI_Init();
        [DllImport("evAPI.dll")]
        public static extern IntPtr EVAPI_Init();

        // RET evAPI_SetCallback(HINSTANCE, callback);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_SetCallback(IntPtr handle, ExacqApi.EvCallback callback);

        // RET evAPI_Open(HINSTANCE, LPCSTR, WORD);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_Open(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string host, short port);

        // RET evAPI_Login(HINSTANCE, LPCSTR, LPCSTR);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_Login(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string user, [MarshalAs(UnmanagedType.LPStr)] string pass);

        // HWND evAPI_CreateWindow(HINSTANCE, HWND, DWORD);
        [DllImport("evAPI.dll")]
        public static extern IntPtr EVAPI_CreateWindow(IntPtr handle, IntPtr parent, uint frameRate);

        // RET evAPI_StreamMultiCamera(HWND, LPDWORD, DWORD);
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_StreamMultiCamera(IntPtr window, ref uint[] cameras, uint count);

        // RET evAPI_SetPlaySpeed(HINSTANCE, int); // 0, 3.2, 6.4
        [DllImport("evAPI.dll")]
        public static extern int EVAPI_SetPlaySpeed(IntPtr handle, int speed);
    }
}
