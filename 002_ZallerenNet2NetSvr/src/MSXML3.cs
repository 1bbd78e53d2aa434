using System.Runtime.InteropServices;

namespace Interop.MSXML3
{
	/// <summary>
	/// Stands in for MSXML3's IXMLDOMDocument2 (Interop.MSXML3, not served), which CXMLFunctionsClass
	/// passes through. No member of it is called, so none is declared.
	/// </summary>
	[ComImport]
	[Guid("2933BF95-7B36-11D2-B20E-00C04F983E60")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IXMLDOMDocument2
	{
	}
}
