/*
 * Declares the managed view of a COM dual interface through which .NET callers send commands to a
 * server object, start, stop and query it, and push messages, events and status to its clients. No
 * method has a managed body: the runtime forwards each call to the COM object, and strings cross
 * as BSTRs. Parameters marked ref may be rewritten by the callee.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Zalleren.Net2.NetSvr
{
	/// <summary>
	/// <para>The managed Interop.NetSvr._CMain interface.</para>
	/// </summary>
	[ComImport()]
	[Guid("D3C294E2-0313-41B7-A8D5-6BAFADE5025E")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _CMain
	{
		/// <summary>
		/// The command is passed by value, so only the returned BSTR carries data back.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030000)]
		string DoCommand([In, MarshalAs(UnmanagedType.BStr)] string sCommand);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030006)]
		void RaiseNotification([In, MarshalAs(UnmanagedType.BStr)] string fnCode);
		[DispId(0x6003000A)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		short StartServer();
		[DispId(0x6003000B)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void StopServer();
		/// <summary>
		/// The result maps onto SERVER_STATUS: -1 for an error, then stopped, then running.
		/// </summary>
		[DispId(0x6003000C)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		Zalleren.Net2.NetSvr.SERVER_STATUS ServerStatus();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030015)]
		void HandleRequest([In, Out, MarshalAs(UnmanagedType.BStr)] ref string sXML);
		/// <summary>
		/// All four arguments are passed by reference, so the callee may change any of them before
		/// returning.
		/// </summary>
		[DispId(0x60030016)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SendMessage([In, Out] ref int Address, [In, Out] ref short SubAddr, [In, Out] ref short FunctionCode, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string Data);
		/// <summary>
		/// The optional parameters argument defaults to an empty string, so callers may omit it.
		/// </summary>
		[DispId(0x60030018)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RaiseNet2NotificationEvent([In, Out, MarshalAs(UnmanagedType.BStr)] ref string command, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string parameters);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030019)]
		void RaiseAirNotificationEvent([In, Out, MarshalAs(UnmanagedType.BStr)] ref string command, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string parameters);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[DispId(0x6003001D)]
		string MessageReceived([In, Out, MarshalAs(UnmanagedType.BStr)] ref string message);
		/// <summary>
		/// sXML is In only, so the server's changes are not copied back, unlike HandleRequest's
		/// sXML.
		/// </summary>
		[DispId(0x6003001E)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SendToAll([In, MarshalAs(UnmanagedType.BStr)] string sXML);
		[DispId(0x6003001F)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SendNewEvent();
		[DispId(0x60030020)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SendNewTAEvent();
		/// <summary>
		/// Unlike CXMLFunctionsClass.SendACUStatus, this takes no iStatusFlag argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030021)]
		void SendACUStatus([In, Out] ref int lAddress, [In, Out] ref bool bActive, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string sStatus);
	}
}
