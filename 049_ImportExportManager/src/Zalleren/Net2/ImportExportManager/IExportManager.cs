using System.Runtime.InteropServices;

namespace Zalleren.Net2.ImportExportManager
{
	/// <summary>
	/// The COM face of ExportManager, with the members it implements.
	/// </summary>
	[ComVisible(true)]
	[Guid("6D1F3B8A-4C2E-4E7B-9A15-2F8C0D7E9B34")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IExportManager
	{
		[DispId(1)]
		void ExportImportUserData(string fileName, string delimiter = ",");

		[DispId(2)]
		void ExportUserData(string fileName, string delimiter = ",");

		[DispId(3)]
		void SetConnectionString(string connectionString);
	}
}
