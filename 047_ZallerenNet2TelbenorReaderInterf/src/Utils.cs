/*
 * Builds fixed file locations by joining a special system folder with a constant name, and exposes
 * the named-pipe address of the local publisher. GetInstallPath uses a different special folder
 * from the other six path methods, which all share one. Each method recomputes its path on every
 * call. Path.Combine only joins strings, so nothing here checks whether the file or folder exists.
 */
using System;
using System.IO;
using System.Security.Principal;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	public static class Utils
	{
		public static string GetInstallPath()
		{
			return Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)d.z(5)), a.v(35036));
		}

		public static string GetWiegandDataPath()
		{
			return Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)d.z(6)), a.v(34949));
		}

		public static string GetConfigPath()
		{
			return Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)d.z(6)), a.v(34975));
		}

		public static string GetDefaultEnrollmentReaderPath()
		{
			return Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)d.z(6)), a.v(35000));
		}

		public static string GetCrossRefPath()
		{
			return Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)d.z(6)), a.v(34897));
		}

		public static string GetFingerprintIdPath()
		{
			return Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)d.z(6)), a.v(34921));
		}

		public static string GetTemplateDataPath()
		{
			return Path.Combine(Environment.GetFolderPath((Environment.SpecialFolder)d.z(6)), a.v(34816));
		}

		/// <summary>
		/// This is a WCF net.pipe address, and net.pipe endpoints accept connections only from
		/// processes on the same machine.
		/// </summary>
		public const string PublisherAddress = "net.pipe://localhost/telbeNorReaderPublisher";
	}
}
