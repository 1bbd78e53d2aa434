using System.Configuration;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	/// <summary>
	/// Application settings of the reader interfaces; a host's config file may override them.
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>
		/// Named pipe the reader service listens on; the default is the address the client library
		/// (TelbenorReaderSubscriber) dials.
		/// </summary>
		[ApplicationScopedSetting]
		[DefaultSettingValue("net.pipe://localhost/TelbenorService")]
		public string SrvPipeUrl
		{
			get { return (string)this["SrvPipeUrl"]; }
		}
	}
}
