using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Zalleren.Net2.NetSvr
{
	/// <summary>
	/// <para>The managed Interop.NetSvr.CXMLFunctionsClass class. This is the event source class for the Interop.NetSvr.__CXMLFunctions interface.</para>
	/// </summary>
	[ComImport()]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("82913CCF-9037-47E1-9C57-3E2310D314F4")]
	[ComSourceInterfaces("Zalleren.Net2.NetSvr.__CXMLFunctions\x0\x0")]
	public class CXMLFunctionsClass : _CXMLFunctions, CXMLFunctions, __CXMLFunctions_Event
	{
		// The events of __CXMLFunctions_Event, bound by the runtime to __CXMLFunctions_EventProvider.
		public virtual extern event __CXMLFunctions_SendToAllEventEventHandler SendToAllEvent;
		public virtual extern event __CXMLFunctions_HandleRequestEventHandler HandleRequest;

		// Methods
		/// <summary>
		/// <para>The MessageReceived method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030000)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string MessageReceived([In, Out, MarshalAs(UnmanagedType.BStr)] ref string Data);

		/// <summary>
		/// <para>The SendActionEvent method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030002)]
		public virtual extern void SendActionEvent([In, Out] ref short iEventType, [In, Out] ref int lData, [In, Out] ref int lAddress, [In, Out] ref short lSubAddr);

		/// <summary>
		/// <para>The SendNewEvent method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030003)]
		public virtual extern void SendNewEvent();

		/// <summary>
		/// <para>The SendNewTAEvent method.</para>
		/// </summary>
		[DispId(0x60030004)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SendNewTAEvent();

		/// <summary>
		/// <para>The SendToAll method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030005)]
		public virtual extern void SendToAll([In, MarshalAs(UnmanagedType.BStr)] string sXML);

		/// <summary>
		/// <para>The RefreshSettings method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030009)]
		public virtual extern void RefreshSettings();

		/// <summary>
		/// <para>The AcknowledgeAlarm method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x6003000A)]
		public virtual extern bool AcknowledgeAlarm([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDocIn);

		/// <summary>
		/// <para>The UpdateAccessLevelSession method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[DispId(0x6003000B)]
		public virtual extern string UpdateAccessLevelSession([In, Out] ref int lAccessLevelId, [In, Out] ref bool bCompleteSession, [In, Out, Optional, MarshalAs(UnmanagedType.BStr)] ref string sSessionGuid);

		/// <summary>
		/// <para>The SetLanguage method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x6003000C)]
		public virtual extern bool SetLanguage([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDoc);

		/// <summary>
		/// <para>The SetActionTime method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x6003000D)]
		public virtual extern void SetActionTime();

		/// <summary>
		/// <para>The DeleteUserRecord method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x6003000E)]
		public virtual extern bool DeleteUserRecord([In, Out] ref int lUserID);

		/// <summary>
		/// <para>The SetAccessLevel method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x6003000F)]
		public virtual extern bool SetAccessLevel([In, Out] ref int lAccessLevel);

		/// <summary>
		/// <para>The SendACUStatus method.</para>
		/// </summary>
		[DispId(0x60030010)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SendACUStatus([In, Out] ref int lAddress, [In, Out] ref bool bActive, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string sStatus, [In, Out, Optional, DefaultParameterValue((short)0)] ref short iStatusFlag);

		/// <summary>
		/// <para>The SendPendingMessagesProgress method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030011)]
		public virtual extern void SendPendingMessagesProgress([In, Out, MarshalAs(UnmanagedType.BStr)] ref string sStatus, [In, Out] ref short iProgress);

		/// <summary>
		/// <para>The SendDetectProgress method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030012)]
		public virtual extern void SendDetectProgress([In, Out] ref short iCount);

		/// <summary>
		/// <para>The TraceMsg method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030013)]
		public virtual extern void TraceMsg([In, Out, MarshalAs(UnmanagedType.BStr)] ref string Key, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string Text, [In, Out, Optional] ref int SocketHandle);

		/// <summary>
		/// <para>The RefreshClients method.</para>
		/// </summary>
		[DispId(0x60030014)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void RefreshClients([In] int WhichRecordsets, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string sActiveKey, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string sCallerID, [In, Out, Optional, DefaultParameterValue(false)] ref bool RefreshAll);

		/// <summary>
		/// <para>The RefreshClientTreeviews method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030015)]
		public virtual extern void RefreshClientTreeviews([In] int WhichNodes, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string sActiveKey, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string sCallerID);

		/// <summary>
		/// <para>The OpenDoors method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030016)]
		public virtual extern int OpenDoors([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDoc);

		/// <summary>
		/// <para>The OpenDoorsEx method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030017)]
		public virtual extern int OpenDoorsEx([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDoc);

		/// <summary>
		/// <para>The SetUserAntipassback method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030018)]
		public virtual extern void SetUserAntipassback([In, Out] ref int userID);

		/// <summary>
		/// <para>The AddCU method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x60030019)]
		public virtual extern bool AddCU([In, Out] ref int lAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string sDeviceName);

		/// <summary>
		/// <para>The ExecuteSQL method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x6003001A)]
		public virtual extern bool ExecuteSQL([In, Out, MarshalAs(UnmanagedType.BStr)] ref string sSQL);

		/// <summary>
		/// <para>The SetUserDetails method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x6003001B)]
		public virtual extern int SetUserDetails([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDoc);

		/// <summary>
		/// <para>The ResetUserAntipassback method.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x6003001F)]
		public virtual extern bool ResetUserAntipassback([In, Out, Optional, DefaultParameterValue(-1)] ref int userID);
	}
}
