using System;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.NetSvr
{
	/// <summary>
	/// <para>The managed Interop.NetSvr.__CXMLFunctions source interface: the events CXMLFunctionsClass
	/// raises. Its IID is the one __CXMLFunctions_EventProvider looks up; the DispIds are not in the
	/// source and follow the order of the events, counted from 1.</para>
	/// </summary>
	[ComImport]
	[Guid("C23F220F-AC1B-4535-80EF-E41D914F5620")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface __CXMLFunctions
	{
		[DispId(1)]
		void SendToAllEvent([In, Out, MarshalAs(UnmanagedType.BStr)] ref string a);
		[DispId(2)]
		void HandleRequest([In, Out, MarshalAs(UnmanagedType.BStr)] ref string a);
	}

	[ComVisible(false)]
	public delegate void __CXMLFunctions_SendToAllEventEventHandler(ref string a);

	[ComVisible(false)]
	public delegate void __CXMLFunctions_HandleRequestEventHandler(ref string a);

	/// <summary>
	/// <para>The managed Interop.NetSvr.__CXMLFunctions_Event interface, wired by
	/// __CXMLFunctions_EventProvider.</para>
	/// </summary>
	[ComEventInterface(typeof(__CXMLFunctions), typeof(__CXMLFunctions_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface __CXMLFunctions_Event
	{
		event __CXMLFunctions_SendToAllEventEventHandler SendToAllEvent;
		event __CXMLFunctions_HandleRequestEventHandler HandleRequest;
	}

	/// <summary>
	/// <para>The managed Interop.NetSvr.CXMLFunctions coclass interface. Its IID (that of _CXMLFunctions)
	/// is not in the source, so it is not declared ComImport.</para>
	/// </summary>
	public interface CXMLFunctions : _CXMLFunctions, __CXMLFunctions_Event
	{
	}
}
