/*
 * Declares the kernel32 functions used to read processor, OS version, memory and locale details,
 * together with the structures they fill. The structures are sequentially laid out to match the
 * native layout field for field. A caller creates a structure, passes it by reference, and reads
 * the fields back after a true or non-zero result. MEMORYSTATUSEX is a class and sets its own
 * length. For OSVERSIONINFOEX, the caller must set dwOSVersionInfoSize before GetVersionEx.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalleren.LogCollector
{
    /// <summary>
    /// The kernel32 calls and structures Net2Diagnostics uses for its system information report.
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// GEOCLASS_NATION is passed to GetUserGeoID, and GEOFRIENDLYNAME is the geoType given to
        /// GetGeoInfo to get a display name.
        /// </summary>
        public const int GEOCLASS_NATION = 16;
        public const int GEOFRIENDLYNAME = 8;
        /// <summary>
        /// A wProductType equal to this marks a client edition; other values mark server kinds.
        /// </summary>
        public const int VER_NT_WORKSTATION = 1;

        /// <summary>
        /// The native type is a union of one 32-bit OEM id with these two 16-bit fields; only the
        /// two-field view is declared, which has the same four bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESSOR_INFO_UNION
        {
            public ushort wProcessorArchitecture;
            public ushort wReserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEM_INFO
        {
            public PROCESSOR_INFO_UNION uProcessorInfo;
            public uint dwPageSize;
            /// <summary>
            /// IntPtr and UIntPtr take the pointer width of the process, so the layout matches in
            /// both 32-bit and 64-bit processes.
            /// </summary>
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }

        /// <summary>
        /// With CharSet.Auto the wide-character API is used, so szCSDVersion is marshalled as an
        /// embedded array of 128 characters, matching the native fixed buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct OSVERSIONINFOEX
        {
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            /// <summary>
            /// Despite the w prefix, these last two fields are single bytes in the native layout.
            /// </summary>
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// A class, passed by reference as it stands; the constructor sets the length the call
        /// needs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;

            public MEMORYSTATUSEX()
            {
                // The call requires the length to be set first; with 2 uint fields and 7 ulong
                // fields the size is 4+4+7*8 = 64 bytes.
                dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            }
        }

        /// <summary>
        /// GetNativeSystemInfo reports the real processor architecture even to a 32-bit process
        /// running under WOW64, whereas GetSystemInfo reports the emulated view.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        [DllImport("kernel32.dll")]
        public static extern void GetSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetUserGeoID(int geoClass);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetGeoInfo(int geoid, int geoType, StringBuilder lpGeoData, int cchData, int langid);

        [DllImport("kernel32.dll")]
        public static extern uint GetUserDefaultLCID();
    }
}
