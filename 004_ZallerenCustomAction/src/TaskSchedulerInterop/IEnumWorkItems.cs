/*
 * COM enumerator of work items, bound by its interface GUID. Because of PreserveSig, Next hands
 * back its HRESULT as an int, and it returns the names through a native pointer; the other methods
 * turn failures into exceptions.
 */
using System;
using System.Runtime.InteropServices;
namespace Zalleren.CustomAction.TaskSchedulerInterop;
[Guid("148BD528-A2AB-11CE-B11F-00AA00530503")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IEnumWorkItems
{
	[PreserveSig]
	int Next([In] uint RequestCount, out nint Names, out uint Fetched);
	void Skip([In] uint Count);
	void Reset();
	void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumWorkItems EnumWorkItems);
}
