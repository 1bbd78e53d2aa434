/*
 * Declares the dual, dispatchable COM interface of CXMLFunctionsClass, whose string, numeric and
 * XML-document calls are identified by fixed DispIds. Most parameters are by reference, so the
 * callee's changes travel back to the caller. Strings go as BStr and documents as IXMLDOMDocument2
 * interface pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.NetSvr
{
	/// <summary>
	/// <para>The managed Interop.NetSvr._CXMLFunctions interface: the members CXMLFunctionsClass
	/// implements, with its DispIds. Its IID is not in the source, so it is not declared ComImport.</para>
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface _CXMLFunctions
	{
		/// <summary>
		/// Late-bound callers reach members by DispId, so changing one breaks those calls. Data
		/// travels both ways as a BStr.
		/// </summary>
		[DispId(0x60030000)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string MessageReceived([In, Out, MarshalAs(UnmanagedType.BStr)] ref string Data);

		/// <summary>
		/// On the COM side, short parameters are 16-bit and int ones 32-bit. All four are passed by
		/// reference.
		/// </summary>
		[DispId(0x60030002)]
		void SendActionEvent([In, Out] ref short iEventType, [In, Out] ref int lData, [In, Out] ref int lAddress, [In, Out] ref short lSubAddr);

		[DispId(0x60030003)]
		void SendNewEvent();

		[DispId(0x60030004)]
		void SendNewTAEvent();

		/// <summary>
		/// Unlike the other string parameters, sXML is in-only, so changes made by the callee are
		/// not returned.
		/// </summary>
		[DispId(0x60030005)]
		void SendToAll([In, MarshalAs(UnmanagedType.BStr)] string sXML);

		[DispId(0x60030009)]
		void RefreshSettings();

		/// <summary>
		/// The bool result and bool parameters use COM's default VARIANT_BOOL, where true is -1 and
		/// false 0.
		/// </summary>
		[DispId(0x6003000A)]
		bool AcknowledgeAlarm([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDocIn);

		/// <summary>
		/// A caller may omit sSessionGuid; no default value is declared for it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		[DispId(0x6003000B)]
		string UpdateAccessLevelSession([In, Out] ref int lAccessLevelId, [In, Out] ref bool bCompleteSession, [In, Out, Optional, MarshalAs(UnmanagedType.BStr)] ref string sSessionGuid);

		[DispId(0x6003000C)]
		bool SetLanguage([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDoc);

		[DispId(0x6003000D)]
		void SetActionTime();

		[DispId(0x6003000E)]
		bool DeleteUserRecord([In, Out] ref int lUserID);

		[DispId(0x6003000F)]
		bool SetAccessLevel([In, Out] ref int lAccessLevel);

		/// <summary>
		/// A caller that omits iStatusFlag gets 0 from DefaultParameterValue.
		/// </summary>
		[DispId(0x60030010)]
		void SendACUStatus([In, Out] ref int lAddress, [In, Out] ref bool bActive, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string sStatus, [In, Out, Optional, DefaultParameterValue((short)0)] ref short iStatusFlag);

		[DispId(0x60030011)]
		void SendPendingMessagesProgress([In, Out, MarshalAs(UnmanagedType.BStr)] ref string sStatus, [In, Out] ref short iProgress);

		[DispId(0x60030012)]
		void SendDetectProgress([In, Out] ref short iCount);

		[DispId(0x60030013)]
		void TraceMsg([In, Out, MarshalAs(UnmanagedType.BStr)] ref string Key, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string Text, [In, Out, Optional] ref int SocketHandle);

		/// <summary>
		/// WhichRecordsets is in-only. The three optional references default to empty strings and
		/// false when a caller omits them.
		/// </summary>
		[DispId(0x60030014)]
		void RefreshClients([In] int WhichRecordsets, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string sActiveKey, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string sCallerID, [In, Out, Optional, DefaultParameterValue(false)] ref bool RefreshAll);

		[DispId(0x60030015)]
		void RefreshClientTreeviews([In] int WhichNodes, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string sActiveKey, [In, Out, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] ref string sCallerID);

		/// <summary>
		/// The document is passed by reference as an interface pointer, so the callee may hand back
		/// a different document object.
		/// </summary>
		[DispId(0x60030016)]
		int OpenDoors([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDoc);

		[DispId(0x60030017)]
		int OpenDoorsEx([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDoc);

		[DispId(0x60030018)]
		void SetUserAntipassback([In, Out] ref int userID);

		[DispId(0x60030019)]
		bool AddCU([In, Out] ref int lAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string sDeviceName);

		[DispId(0x6003001A)]
		bool ExecuteSQL([In, Out, MarshalAs(UnmanagedType.BStr)] ref string sSQL);

		[DispId(0x6003001B)]
		int SetUserDetails([In, Out, MarshalAs(UnmanagedType.Interface)] ref Interop.MSXML3.IXMLDOMDocument2 xmlDoc);

		/// <summary>
		/// A caller that omits userID gets -1.
		/// </summary>
		[DispId(0x6003001F)]
		bool ResetUserAntipassback([In, Out, Optional, DefaultParameterValue(-1)] ref int userID);
	}
}
