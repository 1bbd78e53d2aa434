/*
 * Finds vendor DVR driver libraries in a Video folder under the Net2 client install path and
 * forwards camera listing and playback requests to them. Initialise must run first, because it
 * reads the base path from the registry into _installPath, which every later lookup uses.
 * ListOemDrivers scans that folder and calls IdentifyLibrary for each DLL, which passes the
 * supplier name back through the shared _supplierName buffer. The public methods, and
 * IdentifyLibrary, each call GetMiniDriver, which loads the named assembly and creates a new
 * driver instance. Failures are logged and returned as empty arrays, false, or a status code
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using log4net;
using Zalleren.Net2.OemDvrInterfaces;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.OemDvrUniDriver
{
    public static class OemDvrUnidriver
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Stays null until Initialise runs; ListOemDrivers then finds no such directory, logs it
		/// and returns false.
		/// </summary>
		private static string _installPath;
        private static readonly StringBuilder _supplierName;
        /// <summary>
        /// Bare file names matched with ordinal, case-sensitive string equality against
        /// Path.GetFileName, so a differently cased name is not excluded.
        /// </summary>
        private static readonly List<string> _fileExclusions;

        static OemDvrUnidriver()
        {
            _supplierName = new StringBuilder();

            _fileExclusions = new List<string>
            {
                "Zalleren.Net2.OemDvrInterfaces.dll",
                "Zalleren.Net2.OemDvrUniDriver.dll"
            };
        }

        public static void Initialise()
        {
            string basePath;

            _logger.Info("Initialise");

            var key = RegistryFunctions.GetRegistryKey("SOFTWARE\\ZenteNia\\Net2\\Client");

            basePath = RegistryFunctions.ReadStringFromRegistry(key, "InstallPath");

            // For example, a base path of C:\Apps gives C:\Apps\net2\Video.
            _installPath = Path.Combine(basePath, "net2", "Video");

            _logger.InfoFormat("Install Path {0}", _installPath);
        }

        public static bool ListOemDrivers(List<OemDvrAssembly> supplierList)
        {
            IEnumerable<OemDvrAssembly> results;

			try
			{
                if (Directory.Exists(_installPath) == false)
				{
					_logger.ErrorFormat("Path not found {0}", _installPath);
					return false;
				}

                // EnumerateFiles returns full paths from the top folder only, and the query stays
                // lazy until ToArray below.
                var paths = Directory.EnumerateFiles(_installPath, "*.dll")
                                        .Where(p => _fileExclusions.Contains(Path.GetFileName(p)) == false);

                // Each element's friendly name is read from _supplierName just after IdentifyLibrary
                // refills it, so this relies on the query running one element at a time; parallel or
                // reordered evaluation would pair names with the wrong library.
                results = (from path in paths
                           select new { identOk = IdentifyLibrary(path), libName = path, friendlyName = _supplierName.ToString()}).
                                   Where(libs => libs.identOk).Select(lib => new OemDvrAssembly(lib.libName, lib.friendlyName));

				// ToArray runs the whole scan here, so an exception from any library is caught
				// below. The list is appended to, not cleared, and true is returned even when no
				// library was identified.
				supplierList.AddRange(results.ToArray());

				return true;
			}
			catch (Exception e)
			{
				_logger.Error(e);
			}

			return false;
		}

        public static OemDvrCamera[] ListOemCameras(string host, uint port, string userId, string password, string dllName)
        {
			try
			{
				// dllName goes straight to Assembly.LoadFile, which needs an absolute path; a
				// relative one throws inside GetMiniDriver, which then returns null.
				var miniDriver = GetMiniDriver(dllName);
				if (miniDriver == null)
				{
					_logger.ErrorFormat("Cant get mini driver for host {0}", host);
					return new OemDvrCamera[0];
				}

				OemDvrStatus resultStatus;

				var cnInfo = new OemDvrConnection(host, port, userId, password);

				// A credential failure returns an empty array, the same result as a DVR with no
				// cameras.
				var result = miniDriver.VerifyDvrCredentials(cnInfo);

				if (result != OemDvrStatus.Success)
				{
					_logger.ErrorFormat("Failed to validate credentials for Host {0}", host);
					return new OemDvrCamera[0];
				}

				_logger.InfoFormat("Credentials verified : UserName {0} given to host {1}", userId, host);

				List<OemDvrCamera> camList = new List<OemDvrCamera>();

				// The driver fills camList and reports success through its status; the list is
				// returned only on Success.
				resultStatus = miniDriver.GetListOfCameras(cnInfo, camList);

				if (resultStatus != OemDvrStatus.Success)
				{
					_logger.ErrorFormat("Failed to build list of cameras for Host {0}, Logon result {1}", host, resultStatus);
					return new OemDvrCamera[0];
				}
                else
                {
                    return camList.ToArray();
                }
			}
			catch (Exception e)
			{
				_logger.Error(e);
			}

            return new OemDvrCamera[0];
        }

        public static OemDvrStatus PlayFootage(OemDvrConnection cnInfo, string dllName, OemDvrFootageRequest pbInfo, Panel pbSurface)
        {
			OemDvrStatus result;

			try
			{
				var miniDriver = GetMiniDriver(dllName);
				if (miniDriver == null)
				{
					_logger.ErrorFormat("Cant get mini driver for host {0}", cnInfo.HostName);
					// A driver that cannot be loaded maps to ErrPlaybackNotSupported, while an
					// exception thrown by the driver maps to Failed.
					return OemDvrStatus.ErrPlaybackNotSupported;
				}

				result = miniDriver.PlayFootage(cnInfo, pbInfo, pbSurface);
			}
			catch (Exception e)
			{
				_logger.Error(e);
				return OemDvrStatus.Failed;
			}

			return result;
		}

        public static OemDvrStatus ControlFootage(OemDvrPlaybackFunction pbFunction, uint speed, string dllName)
        {
            OemDvrStatus result;

            try
            {
                var miniDriver = GetMiniDriver(dllName);
                if (miniDriver == null)
                {
                    _logger.ErrorFormat("Cant get mini driver for host {0}", dllName);
                    return OemDvrStatus.ErrPlaybackNotSupported;
                }

                // GetMiniDriver creates a new driver instance on every call, so this instance is
                // separate from the one PlayFootage used.
                result = miniDriver.ControlFootage(pbFunction, speed);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return OemDvrStatus.Failed;
            }

            return result;
        }

        /// <summary>
        /// Clears _supplierName and, only on success, leaves the supplier name in it for the caller
        /// to read straight away.
        /// </summary>
        private static bool IdentifyLibrary(string fileName)
        {
            _supplierName.Length = 0;

            try
            {
                // fileName arrives as a full path from EnumerateFiles, and Path.Combine returns a
                // rooted second argument unchanged, so miniFile equals fileName.
                var miniFile = Path.Combine(_installPath, fileName);

                var miniDriver = GetMiniDriver(miniFile);
                if (miniDriver == null)
                {
                    _logger.ErrorFormat("Mini driver not found {0}", fileName);
                    return false;
                }

                string friendlyName = miniDriver.GetSupplierIdentity();

                // A null or empty identity rejects the library and leaves _supplierName empty.
                if (friendlyName == null || friendlyName.Length <= 0) 
                {
                    _logger.ErrorFormat("friedlyname fails {0}", miniFile);
                    return false;
                }

                _supplierName.Append(friendlyName);

                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

            return false;
        }

        private static IOemDvrMiniDriver GetMiniDriver(string filePath)
        {
			try
			{
				var libFile = Assembly.LoadFile(filePath);

				if (libFile == null)
				{
					_logger.ErrorFormat("Invalid filepath {0}", filePath);
					return null;
				}

				// Takes the first exported type, in export order, whose full name contains the
				// text, so a type such as Vendor.OemDvrMiniDriver matches. If none matches, First
				// throws and the catch returns null.
				var found = libFile.GetExportedTypes().First(typ => typ.ToString().Contains("OemDvrMiniDriver"));

                if (found.ToString().Contains("OemDvrMiniDriver") == false)
                {
                    _logger.ErrorFormat("Assembly {0} does not contain class {1}", filePath, "OemDvrMiniDriver");
                    return null;
                }

				// CreateInstance looks the type up by its full name and uses its public
				// parameterless constructor.
				var driverInstance = libFile.CreateInstance(found.ToString());

				if (driverInstance == null)
				{
					_logger.ErrorFormat("Unable to instantiate class {0} for assembly {1}", filePath, "OemDvrMiniDriver");
					return null; 
				}

				// The as cast yields null when the created type does not implement
				// IOemDvrMiniDriver.
				var result = driverInstance as IOemDvrMiniDriver;

				if (result == null)
				{
					_logger.ErrorFormat("Unable to create instance for class {0} Expected type {1}", filePath, "IOemDvrMiniDriver");
					return null;
				}

				return result;
			}
			catch (Exception e)
            {
                _logger.Error(e);
            }

            return null;
        }
    }
}
