using System;
using System.Net;
using System.Runtime.InteropServices;

namespace Telbenor.Base
{
	/// <summary>
	/// The two Win32 calls this library makes (kernel32 CopyMemory and Ws2_32 inet_addr, imported as
	/// in UnsafeNativeMethods of the reader comms), done in managed code so they also run where
	/// those DLLs are absent (Mono).
	/// </summary>
	internal static class PInvoke
	{
		public static void CopyMemory(IntPtr destination, IntPtr source, uint length)
		{
			byte[] buffer = new byte[length];
			Marshal.Copy(source, buffer, 0, (int)length);
			Marshal.Copy(buffer, 0, destination, (int)length);
		}

		/// <summary>
		/// The address in network byte order as read on a little-endian machine; an unparsable
		/// string yields 0xFFFFFFFF.
		/// </summary>
		public static uint inet_addr(string cp)
		{
			IPAddress address;
			if (!IPAddress.TryParse(cp, out address) || address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
				return 0xFFFFFFFF;
			return BitConverter.ToUInt32(address.GetAddressBytes(), 0);
		}
	}
}
