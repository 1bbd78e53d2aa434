/*
 * Collects the machine's OS, RAM and fixed-drive details, stores them through DataProvider, and
 * periodically passes them, with pending site disclosure rows, to WebServiceConsumer. Start
 * launches one worker thread that, on each pass, builds a fresh activator and a new DisclosureSrv.
 * The constructor writes current system data when there is no stored drive data, a new drive
 * appears or free space has dropped, then reloads the last scan into static fields that every
 * instance shares. The worker sends that data when activation, connectivity and consent allow it,
 * then sleeps for a configured interval. Dispose stops the loop and waits briefly for the thread.
 */
using Zalleren.Net2.Activation;
using Zalleren.Net2.Utils;
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.Threading;
using log4net;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Zalleren.Net2.DisclosureService
{
	public partial class DisclosureSrv : IDisclosureSrv
	{
		#region Attributes

		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private INet2Activator _activator;
		/// <summary>
		/// Shared by the static worker loop and the static consent check; it is true only during
		/// the worker's first pass.
		/// </summary>
		private static bool _force = false;
		/// <summary>
		/// Static so that each new DisclosureSrv overwrites the data the previous pass loaded; it
		/// stays null until PopulateSiteDisclosureInfo first succeeds.
		/// </summary>
		private static IList<DisclosureInfoVo> _disclosureInfos;
		private static DisclosureSystemInfoVo _disclosureSystemInfo;
		private static Thread _disclosureServiceThread;
		/// <summary>
		/// Volatile because Start and Dispose write it on the caller's thread while the worker
		/// reads it in its loop condition.
		/// </summary>
		private static volatile bool _running;

		#endregion
		#region Properties

		public IList<DisclosureInfoVo> DisclosureInfos
		{
			get { return _disclosureInfos; }
		}

		public DisclosureSystemInfoVo DisclosureSystemInfo
		{
			get { return _disclosureSystemInfo; }
		}

		#endregion
		#region Constructor
		/// <summary>
		/// Writes system data before reading back the last scan. Neither step uses the activator,
		/// so it is assigned last; it is needed only by the later disclosure calls.
		/// </summary>
		public DisclosureSrv(INet2Activator activator)
		{
			_logger.Info("DisclosureService() - Start");

			AddSystemDisclosureInfo();
			PopulateSiteDisclosureInfo();
			_activator = activator;
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Checks run in order and the first failure returns false: activation first, then internet
		/// connectivity, then consent.
		/// </summary>
		private static bool ShouldDiscloseInstallation(INet2Activator activator)
		{
			if (!activator.IsSoftwareActivated())
			{
				return false;
			}

			if (!activator.HasInternetConnectivity())
			{
				return false;
			}

			// While _force is set, the installer-details consent is checked together with the
			// installation-disclosure consent.
			if (_force && activator.HasConsentToDisplayInstallerDetails() && activator.HasConsentToDiscloseInstallationDetails())
			{
				return true;
			}

			if (!activator.HasConsentToDiscloseInstallationDetails())
			{
				return false;
			}

			return true;
		}

		public bool ShouldDiscloseInstallation()
		{
			if (!ShouldDiscloseInstallation(_activator))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Takes the first Win32_ComputerSystem result and converts bytes to gigabytes rounded to
		/// two places; for example, 17044000000 bytes / 1024³ ≈ 15.8735 gives "15.87GB". On failure
		/// it logs and returns an empty string.
		/// </summary>
		private string GetRam()
		{
			#region GetRAMInformation

			string info = string.Empty;
			double ram = 0;

			try
			{
				ManagementObjectSearcher win32Ram = new ManagementObjectSearcher("select * from Win32_ComputerSystem");
				foreach (ManagementObject objRam in win32Ram.Get())
				{
					ram = Convert.ToDouble(objRam["TotalPhysicalMemory"]) / 1024 / 1024 / 1024;
					info = string.Format("{0}GB", Math.Round(ram, 2));
					break;
				}
			}
			catch (Exception ex)
			{
				_logger.Error($"Failed to get ram information due to - {ex}");
			}
			#endregion

			return info;
		}

		/// <summary>
		/// Returns true when nothing is stored yet, when a drive is new, or when stored free space
		/// has dropped by more than 10%. Any exception, including a null drive list from
		/// GetCurrentSystemInfo, is logged and yields false.
		/// </summary>
		private bool HasDriveSystemInfoChanges()
		{
			try
			{
				#region HasDriveSystemInfoChanges

				_logger.Info("HasDriveSystemInfoChanges() - Start");
				var systemInfo = GetCurrentSystemInfo();
				if (systemInfo.Count == 0)
				{
					_logger.Error("No system info found.");
				}

				#region DataSet

				var dataSet = DataProvider.GetDataSet(DisclosureQuery[(int)Query.SelectDrives]);
				if (dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0)
				{
					return true;
				}

				#endregion

				#region DataSyetem

				var disclosureSystemInfos = new List<DriveInfoDetailsVo>();
				foreach (DataRow dataRow in dataSet.Tables[0].Rows)
				{
					// Column 4 holds the "letter^capacity^free" string that
					// AddSystemDisclosureInfo writes.
					disclosureSystemInfos.Add(CreateDriveInfoDetails(dataRow.Field<string>(4)));
				}

				if (HasNewDrive(disclosureSystemInfos, systemInfo))
				{
					return true;
				}

				if (HasSignificantChangeInSpaceRemaining(disclosureSystemInfos, systemInfo))
				{
					return true;
				}

				#endregion

				#endregion

			}
			catch (Exception ex)
			{
				_logger.Error("An error occurred whilst determining whether there were any system information changes.", ex);
			}

			return false;
		}

		public bool DiscloseSiteInfo()
		{
			return UpdateDisclosureDevices();
		}


		/// <summary>
		/// Writes nothing unless HasDriveSystemInfoChanges reports a change and the database is
		/// reachable. Otherwise it inserts one row per fixed, ready drive; every row repeats the
		/// same environment, OS and RAM values and adds that drive's details.
		/// </summary>
		private void AddSystemDisclosureInfo()
		{
			//Write System Info to db
			SqlParameter[] parameters = null;

			try
			{
				if (!HasDriveSystemInfoChanges())
				{
					return;
				}
				if (!DataProvider.DatabaseReady())
				{
					_logger.Error("Could not open database connection.");
					return;
				}

				_logger.Info("AddSystemDisclosureInfo() - Start");

				foreach (var systemInfo in GetCurrentSystemInfo())
				{
					parameters = new SqlParameter[4];
					parameters[0] = new SqlParameter("Zalleren_Net2Installer_Environment", System.Data.SqlDbType.Text, 0);
					// Joins the first word of CSDVersion with the SystemRoot path, separated by a
					// colon.
					parameters[0].Value = string.Format("{0}:{1}",
						GetSystemInfo("Select CSDVersion from Win32_OperatingSystem"),
						Environment.GetEnvironmentVariable("SystemRoot"));
					parameters[1] = new SqlParameter("Zalleren_Net2Installer_OS", System.Data.SqlDbType.Text, 0);
					parameters[1].Value = string.Format("{0}:{1}:{2}", GetSystemInfo("Select Caption from Win32_OperatingSystem"),
						Environment.OSVersion.Platform.ToString(),
						Environment.OSVersion.VersionString);
					parameters[2] = new SqlParameter("Zalleren_Net2Installer_RAM", System.Data.SqlDbType.Text, 0);
					parameters[2].Value = GetRam();
					parameters[3] = new SqlParameter("Zalleren_Net2Installer_DriveInfo1", System.Data.SqlDbType.Text, 0);
					// Gives, for example, "C:\^500107862016^123456789". CreateDriveInfoDetails
					// splits this string on '^' when it is read back.
					parameters[3].Value = string.Format("{0}^{1}^{2}", systemInfo.DriveLetter, systemInfo.CapacityBytes.ToString(), systemInfo.SpaceRemainingBytes.ToString());

					DataProvider.ExecuteNonQuery(DisclosureQuery[(int)Query.SiteDisclosureInfo], parameters);
				}
			}
			catch (Exception ex)
			{
				_logger.Error("AddSystemDisclosureInfo() - Error", ex);
			}
		}

		/// <summary>
		/// Returns the first word of the first property of the first WMI result; for example, a
		/// Caption of "Microsoft Windows 10 Pro" yields "Microsoft". A null property value throws
		/// inside the try and leaves the result empty.
		/// </summary>
		private string GetSystemInfo(string key)
		{
			string result = string.Empty;
			try
			{
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(new WqlObjectQuery(key));
				foreach (ManagementObject managementObject in searcher.Get())
				{
					foreach (PropertyData property in managementObject.Properties)
					{
						result = property.Value.ToString().Split(' ')[0];
						break;
					}

					break;
				}
			}
			catch (Exception ex)
			{
				_logger.Error("GetSystemInfo()", ex);
			}

			return result;
		}


		/// <summary>
		/// Stops any running worker first, so only the newest thread satisfies the loop condition
		/// in PeriodicUpdates.
		/// </summary>
		public static void Start()
		{
			try
			{
				if (_disclosureServiceThread != null)
				{
					Dispose();
				}
				_running = true;
				_disclosureServiceThread = new Thread(PeriodicUpdates);
				_disclosureServiceThread.Name = "DisclosureService";
				_disclosureServiceThread.Start();
				_disclosureServiceThread.IsBackground = true;
				_logger.Info("DisclosureService.Start() - Service thread started");
			}
			catch (Exception ex)
			{
				_logger.Error("DisclosureService.Start() - Error starting DiscloseService thread", ex);
			}
		}


		/// <summary>
		/// Clears the run flag, wakes the worker if it is sleeping, and waits up to five seconds. A
		/// thread that outlives the wait still exits, because its loop also requires it to be the
		/// current _disclosureServiceThread.
		/// </summary>
		public static void Dispose()
		{
			_running = false;
			if (_disclosureServiceThread != null)
			{
				_logger.Info("DisclosureService.Dispose() - Stopping DisclosureService thread");
				if ((_disclosureServiceThread.ThreadState & ThreadState.WaitSleepJoin) != 0)
				{
					// Interrupting a sleeping thread raises ThreadInterruptedException in
					// PeriodicUpdates, where the outer catch logs it and the thread ends.
					_disclosureServiceThread.Interrupt();
				}

				_disclosureServiceThread.Join(5000);

				_disclosureServiceThread = null;
			}
		}


		#endregion
		#region Private methods

		private static void PeriodicUpdates()
		{
			try
			{
				_logger.Info("PeriodicUpdates() - Start");

				// _force is true only for the first pass of the loop, so the first pass also
				// checks installer-details consent and sends regardless of the instance check below.
				_force = true;

				// The identity check stops an older thread left over from an earlier Start once a
				// newer one has replaced the field.
				while (_running && _disclosureServiceThread == Thread.CurrentThread)
				{
					var activator = new Net2Activator();

					activator.Initialise();

					// A failed check ends the worker for good: with _running cleared, the continue
					// re-tests the loop condition and leaves the loop.
					if (!ShouldDiscloseInstallation(activator))
					{
						_running = false;
						_logger.Info("PeriodicUpdates() - No updates related to disclosure service. Stop trying to update.");
						continue;
					}

					// Constructing the service here refreshes the stored drive data and reloads
					// the shared static disclosure fields before the send below.
					var disclosureSrv = new DisclosureSrv(activator);

					if (disclosureSrv.ShouldDiscloseInstallation() || _force)
					{
						disclosureSrv.DiscloseSiteInfo();
					}

					_force = false;

					// Sleep for the predefined amount of time until the next loop.
					string daysStr = ConfigurationSettings.AppSettings.Get("DisclosureService_Days");
					if (daysStr == null)
					{
						daysStr = "0";
					}
					string hoursStr = ConfigurationSettings.AppSettings.Get("DisclosureService_Hours");
					if (hoursStr == null)
					{
						hoursStr = "12";
					}
					string minutesStr = ConfigurationSettings.AppSettings.Get("DisclosureService_Minutes");
					if (minutesStr == null)
					{
						minutesStr = "12";
					}
					string secondsStr = ConfigurationSettings.AppSettings.Get("DisclosureService_Seconds");
					if (secondsStr == null)
					{
						secondsStr = "12";
					}

					// With no settings present, the pause is 0 days, 12 hours, 12 minutes and 12
					// seconds. A non-numeric setting makes int.Parse throw, and the outer catch
					// then ends the worker.
					Thread.Sleep(new TimeSpan(int.Parse(daysStr),
											  int.Parse(hoursStr),
											  int.Parse(minutesStr),
											  int.Parse(secondsStr)));
				}
				_logger.Info("PeriodicUpdates() - Service stopped");

			}
			catch (Exception ex)
			{
				_logger.Error("PeriodicUpdates() - Error starting disclosure check", ex);
			}
		}

		/// <summary>
		/// Requires exactly two result tables; otherwise it returns and leaves the static fields as
		/// the previous pass left them. The first table supplies at most one system record and the
		/// second replaces the whole site list.
		/// </summary>
		private void PopulateSiteDisclosureInfo()
		{
			DataSet dataSet = null;

			try
			{
				if (!DataProvider.DatabaseReady())
				{
					_logger.Error("PopulateSiteDisclosureInfo() - DatabaseReady() Is false");
					return;
				}

				DataProvider.ExecuteNonQuery(DisclosureQuery[(int)Query.CleanUpLastScan]);
				dataSet = DataProvider.GetDataSet(DisclosureQuery[(int)Query.LastSubmittedScan]);

				if (dataSet == null || dataSet.Tables.Count != 2)
				{
					return;
				}

				foreach (DataRow dataRow in dataSet.Tables[0].Rows)
				{
					_disclosureSystemInfo = new DisclosureSystemInfoVo(
						dataRow.Field<string>(0),
						dataRow.Field<string>(1),
						dataRow.Field<string>(2),
						CreateDriveInfoDetails(dataRow.Field<string>(3)));

					break;
				}

				_disclosureInfos = new List<DisclosureInfoVo>();
				foreach (DataRow dataRow in dataSet.Tables[1].Rows)
				{
					_disclosureInfos.Add(new DisclosureInfoVo(
						dataRow.Field<int>(0),
						dataRow.Field<short>(1),
						dataRow.Field<int>(2),
						dataRow.Field<string>(3)));
				}
			}
			catch (Exception ex)
			{
				_logger.Error("PopulateSiteDisclosureInfo() - Error", ex);
			}
		}

		/// <summary>
		/// Returns null for a null string, for fewer than three '^' parts, or for a non-numeric
		/// size. Parts beyond the third are ignored.
		/// </summary>
		private static DriveInfoDetailsVo CreateDriveInfoDetails(string driveInfo)
		{
			string[] parts;
			DriveInfoDetailsVo driveDetails;

			try
			{
				if (driveInfo == null)
				{
					return null;
				}

				// The stored format is "letter^capacity^free", as AddSystemDisclosureInfo writes it.
				parts = driveInfo.Split('^');
				if (parts.Length < 3)
				{
					return null;
				}

				driveDetails = new DriveInfoDetailsVo(parts[0],
											  long.Parse(parts[1]),
											  long.Parse(parts[2]));
			}
			catch (Exception ex)
			{
				_logger.Error("CreateDriveInfoDetails() - Error", ex);
				return null;
			}

			return driveDetails;
		}

		/// <summary>
		/// Any pending site row or any stored system record counts as a change before drive data is
		/// compared at all.
		/// </summary>
		private bool HasSignificantChanges()
		{
			if (DisclosureInfos.Count > 0)
			{
				return true;
			}

			if (DisclosureSystemInfo != null)
			{
				return true;
			}

			if (HasDriveSystemInfoChanges())
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Keeps only drives that are fixed and ready, so removable, network and optical drives are
		/// excluded. On an exception it returns null rather than a partial list.
		/// </summary>
		private IList<DriveInfoDetailsVo> GetCurrentSystemInfo()
		{
			IList<DriveInfoDetailsVo> systemInfos;

			try
			{
				systemInfos = new List<DriveInfoDetailsVo>();
				DriveInfo[] allDrives = DriveInfo.GetDrives();
				for (int i = 0; i < allDrives.Length; ++i)
				{
					var drive = allDrives[i];
					if (drive.DriveType == DriveType.Fixed)
					{
						if (drive.IsReady)
						{
							var systemInfo = new DriveInfoDetailsVo(drive.Name, drive.TotalSize, drive.AvailableFreeSpace);

							systemInfos.Add(systemInfo);
						}
					}
				}

				return systemInfos;
			}
			catch (Exception ex)
			{
				_logger.Error("GetCurrentSystemInfo() - Error", ex);
			}

			return null;
		}

		/// <summary>
		/// Only drives present now but absent from storage count as new. For example, stored {C:\}
		/// against current {C:\, D:\} returns true, but a removed drive does not.
		/// </summary>
		private bool HasNewDrive(IList<DriveInfoDetailsVo> disclosureSystemInfos, IList<DriveInfoDetailsVo> currentSystemInfos)
		{
			try
			{
				var disclosureDrives = disclosureSystemInfos.Select(dd => dd.DriveLetter);

				var currentDrives = currentSystemInfos.Select(csd => csd.DriveLetter);

				if (currentDrives.Except(disclosureDrives).ToList().Count > 0)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				_logger.Error("HasNewDrive() - Error", ex);
			}

			return false;
		}

		/// <summary>
		/// Pairs stored and current drives by letter and flags a fractional drop in free space
		/// above 0.1. For example, 100 GB stored and 85 GB now gives 0.15, which returns true,
		/// while 95 GB gives 0.05; growth in free space gives a negative value and never triggers.
		/// </summary>
		private bool HasSignificantChangeInSpaceRemaining(IList<DriveInfoDetailsVo> disclosureSystemInfos, IList<DriveInfoDetailsVo> currentSystemInfos)
		{
			try
			{
				if (disclosureSystemInfos.Join(currentSystemInfos, dsi => dsi.DriveLetter,
												csi => csi.DriveLetter, (dsi, csi) => new { dsi, csi }).
					Where(res => (((decimal)res.dsi.SpaceRemainingBytes - (decimal)res.csi.SpaceRemainingBytes) / (decimal)res.dsi.SpaceRemainingBytes) > 0.1M).Select(res => res.csi).ToList().Count > 0)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				_logger.Error("HasSignificantChangeInSpaceRemaining() - Error", ex);
			}

			return false;
		}

		/// <summary>
		/// On success it applies any activation info the consumer returned, then clears the stored
		/// install disclosure rows so the next pass starts empty. On failure the rows stay in place
		/// for the next attempt and the reply is logged.
		/// </summary>
		private bool UpdateDisclosureDevices()
		{
			bool success = false;
			try
			{
				if (!DataProvider.DatabaseReady())
				{
					_logger.Error("UpdateDisclosureDevices() - Error unable to contact the database.");
					return success;
				}

				success = WebServiceConsumer.UpdateDisclosureInfo(_activator.ActivationInfoDetail, _disclosureInfos, _disclosureSystemInfo);
				if (success)
				{
					if (WebServiceConsumer.ActivationInfo != null)
					{
						_activator.UpdateInstallerDisclosureInfoDetails(WebServiceConsumer.ActivationInfo);
					}

					DataProvider.ExecuteNonQuery(DisclosureQuery[(int)Query.ClearInstallDisclosureInfo]);
				}
				else
				{
					_logger.Error($"UpdateDisclosureDevices() - Error trying to update the disclosure info. {WebServiceConsumer.ResponseFromReply}");
				}

			}
			catch (Exception ex)
			{
				_logger.Error("UpdateDisclosureDevices() - An error occurred whilst updating the disclosure devices.", ex);
			}

			return success;
		}

		#endregion

	}
}
