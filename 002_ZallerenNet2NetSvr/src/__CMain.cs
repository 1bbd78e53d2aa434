using System;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.NetSvr
{
	/// <summary>
	/// <para>The managed Interop.NetSvr.__CMain source interface: the events CMainClass raises. Its IID is
	/// the one __CMain_EventProvider looks up; the DispIds are not in the source and follow the order
	/// of the events, counted from 1 as the server's (VB) type library numbers them.</para>
	/// </summary>
	[ComImport]
	[Guid("41AA5E0F-079F-4D2C-9790-B6BF1E8A3A45")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface __CMain
	{
		[DispId(1)]
		void Net2NotificationEvent([In, Out, MarshalAs(UnmanagedType.BStr)] ref string a);
		[DispId(2)]
		void AirNotificationEvent([In, Out, MarshalAs(UnmanagedType.BStr)] ref string a);
		[DispId(3)]
		void SendToAllEvent([In, Out, MarshalAs(UnmanagedType.BStr)] ref string a);
		[DispId(4)]
		void DetectProgressEvent([In, Out] ref short a);
		[DispId(5)]
		void UpdateStatus([In, Out, MarshalAs(UnmanagedType.BStr)] ref string a);
	}

	[ComVisible(false)]
	public delegate void __CMain_Net2NotificationEventEventHandler(ref string a);

	[ComVisible(false)]
	public delegate void __CMain_AirNotificationEventEventHandler(ref string a);

	[ComVisible(false)]
	public delegate void __CMain_SendToAllEventEventHandler(ref string a);

	[ComVisible(false)]
	public delegate void __CMain_DetectProgressEventEventHandler(ref short a);

	[ComVisible(false)]
	public delegate void __CMain_UpdateStatusEventHandler(ref string a);

	/// <summary>
	/// <para>The managed Interop.NetSvr.__CMain_Event interface: the events of __CMain as .NET events,
	/// wired by __CMain_EventProvider.</para>
	/// </summary>
	[ComEventInterface(typeof(__CMain), typeof(__CMain_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface __CMain_Event
	{
		event __CMain_Net2NotificationEventEventHandler Net2NotificationEvent;
		event __CMain_AirNotificationEventEventHandler AirNotificationEvent;
		event __CMain_SendToAllEventEventHandler SendToAllEvent;
		event __CMain_DetectProgressEventEventHandler DetectProgressEvent;
		event __CMain_UpdateStatusEventHandler UpdateStatus;
	}

	/// <summary>
	/// <para>The managed Interop.NetSvr.CMain coclass interface; new CMain() creates a CMainClass.</para>
	/// </summary>
	[ComImport]
	[Guid("D3C294E2-0313-41B7-A8D5-6BAFADE5025E")]
	[CoClass(typeof(CMainClass))]
	public interface CMain : _CMain, __CMain_Event
	{
	}
}
