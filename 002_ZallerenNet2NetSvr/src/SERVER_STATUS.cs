using System;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.NetSvr
{
	/// <summary>
	/// <para>The managed Interop.NetSvr.SERVER_STATUS enumerator.</para>
	/// </summary>
	[Guid("DD93C7FF-50EE-418E-932A-F340BDAF313D")]
	public enum SERVER_STATUS
	{
		/// <summary>
		/// SERVER_ERROR is pinned to -1, so SERVER_STOPPED takes 0 and SERVER_RUNNNING takes 1.
		/// </summary>
		SERVER_ERROR = -1, // 0xFFFFFFFF
		SERVER_STOPPED,
		SERVER_RUNNNING
	}
}
