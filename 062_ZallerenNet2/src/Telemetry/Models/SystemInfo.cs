/*
 * Holds host hardware and Windows details as plain text values, one settable string property per
 * item, with no logic of its own.
 */
namespace Zalleren.Net2.Telemetry.Models {
	public class SystemInfo {
		public SystemInfo() {}

		#region PROPERTIES
		public string NumberOfCores { get; set; }

		public string WindowsName { get; set; }
		public string WindowsVersion { get; set; }
		public string WindowsBuild { get; set; }

		public string OSArchecture { get; set; }

		public string InstalledRAM { get; set; }
		public string FreeRAM { get; set; }
		public string VisableVirtualRAM { get; set; }
		public string FreeVirutalRAM { get; set; }
		#endregion
	}
}
