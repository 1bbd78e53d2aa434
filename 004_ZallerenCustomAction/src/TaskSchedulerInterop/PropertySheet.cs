/*
 * Declares interop pieces for showing a Windows property sheet through comctl32 and for reading
 * Unicode strings allocated with CoTaskMem. A caller fills PropSheetHeader and passes it by
 * reference to PropertySheet.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Zalleren.CustomAction.TaskSchedulerInterop;

namespace Zalleren.CustomAction.TaskSchedulerInterop
{
	#region structures

	/// <summary>
	/// Field order must match the native header exactly, because sequential layout places each
	/// field by position.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct PropSheetHeader 
	{
		public int dwSize;
		public int dwFlags;
		public IntPtr hwnd;
		public IntPtr hInstance;
		public IntPtr hIcon;
		public IntPtr pszCaption;
		public int nPages;
		public IntPtr nStartPage;
		public IntPtr ppsp;
		public IntPtr pfnCallback;
		public IntPtr hbmWatermark;
		public IntPtr hplWatermark;
		public IntPtr hbmHeader;
	}

	#endregion

	#region low-level api's

	internal class PropertySheetDisplay
	{
		[DllImport("comctl32.dll")]
		public static extern int PropertySheet([In, MarshalAs(UnmanagedType.Struct)] ref PropSheetHeader psh);
	}

	#endregion
}

namespace Zalleren.CustomAction.TaskSchedulerInterop
{
	#region class CoTaskMem

	internal class CoTaskMem
	{
		/// <summary>
		/// Converts a pointer to a unicode string into a string and frees the memory
		/// </summary>
		public static string LPWStrToString(IntPtr lpwstr)
		{
			string str = Marshal.PtrToStringUni(lpwstr);
			// The string is copied first, so freeing is safe here; the caller must not use or free
			// the pointer afterwards.
			Marshal.FreeCoTaskMem(lpwstr);
			return str;
		}

	}

	#endregion
}
