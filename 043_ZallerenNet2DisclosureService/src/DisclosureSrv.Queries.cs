namespace Zalleren.Net2.DisclosureService
{
	/// <summary>
	/// The queries the service runs, indexed by Query. The real query texts are not in the source;
	/// each entry names a stored procedure after its Query member (DataProvider runs a text without
	/// spaces as a procedure). LastSubmittedScan returns two tables: system details, then the
	/// pending disclosure records.
	/// </summary>
	public partial class DisclosureSrv
	{
		private enum Query
		{
			SelectDrives,
			SiteDisclosureInfo,
			CleanUpLastScan,
			LastSubmittedScan,
			ClearInstallDisclosureInfo
		}

		/// <summary>
		/// WMI property keys (see GetSystemInfo).
		/// </summary>
		private enum RomManagement
		{
			Caption
		}

		private static readonly string[] DisclosureQuery =
		{
			"p_Disclosure_SelectDrives",
			"p_Disclosure_SiteDisclosureInfo",
			"p_Disclosure_CleanUpLastScan",
			"p_Disclosure_LastSubmittedScan",
			"p_Disclosure_ClearInstallDisclosureInfo"
		};
	}
}
