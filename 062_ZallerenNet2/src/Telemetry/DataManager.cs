/*
 * Builds one telemetry summary from the local database and system details, then posts it as JSON
 * over HTTP. CollectData reads install history and a site ID from the audit trail, adds machine
 * and language details, and fills counts and feature flags from name/value rows. UploadDataAsync
 * picks an endpoint from an application setting and calls the overload that takes a URI, which
 * does the POST. The two steps share no state, so callers pass CollectData's result to
 * UploadDataAsync themselves.
 */
using log4net;
using Zalleren.Net2.Language;
using Zalleren.Net2.Models;
using Zalleren.Net2.Models.AzureStorage;
using Zalleren.Net2.Telemetry.Models;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Zalleren.Net2.Telemetry
{
    public class DataManager
    {
        /// <summary>
        /// Shared by all static members; only the URI overload of UploadDataAsync writes to it, on
        /// a failed POST.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Replaces the configured endpoint in UploadDataAsync whenever TelemetryManager.Internal
        /// is true.
        /// </summary>
        private static readonly string internalURL = "";

        /// <summary>
        /// Makes its database and system calls in order and returns a new row; any exception from
        /// them reaches the caller, since nothing here catches.
        /// </summary>
        public static async Task<TelemetrySummaryRow> CollectData()
        {
            // One counter serves both loops and is set back to 0 before the second.
            int i = 0;
            List<VersionHistory> versionHistories = new List<VersionHistory> { };
            TelemetrySummaryRow summaryRow = new TelemetrySummaryRow { };
            // Sets this parameter's intData to 0 on every call, before any data is read.
            DataProvider.ExecuteNonQuery("UPDATE tblParameters SET intData = 0 WHERE strName = 'Last Event Incremental Analyze Identity'");
            var systemDetails = await SystemManager.GetSystemDetails();

            // Sorted by strdate descending, so row 0 becomes the current version below.
            DataSet ds = DataProvider.GetDataSet("SELECT * FROM tblAuditTrail WHERE lngMessageCode = 21147 OR lngMessageCode = 15582 ORDER BY strdate DESC");

            for (; i < ds.Tables[0].Rows.Count; i++)
            {
                // When strDate does not parse, date stays DateTime.MinValue and the entry is still
                // added.
                DateTime.TryParse(ds.Tables[0].Rows[i]["strDate"].ToString(), out var date);
                versionHistories.Add(new VersionHistory { Version = ds.Tables[0].Rows[i]["strInformation"].ToString(), InstallDate = date });
            }

            // Needs at least one row with either message code, because row 0 is indexed directly;
            // the first row in descending strdate order gives the site ID.
            var siteId = DataProvider.GetDataSet("SELECT strInformation FROM tblAuditTrail WHERE lngMessageCode = 19434 OR lngMessageCode = 14618 ORDER BY strdate DESC").Tables[0].Rows[0]["strInformation"].ToString();
            // Also needs one or more history rows for index 0. NumberOfUpgrades counts every
            // history row, the current one included, so three rows give 3. History is a new list
            // holding the same entries.
            var versionInfo = new VersionInfo { SiteID = siteId, CurrentVersion = new VersionHistory { Version = versionHistories[0].Version, InstallDate = versionHistories[0].InstallDate }, NumberOfUpgrades = versionHistories.Count, History = new List<VersionHistory>(versionHistories) };

            var lang = Lang.GetLanguage();
            // Removes every "Lang" in the text, not only a leading one, so "LangFrench" becomes
            // "French".
            var lngInfo = lang.ToString().Replace("Lang", "");

            // EventCount starts at 0 and the upload month and year come from local time. Fields
            // that no matching setting row sets later keep their defaults.
            summaryRow = new TelemetrySummaryRow { SiteId = siteId, CurrentVersion = versionHistories[0].Version, CurrentInstallDate = versionHistories[0].InstallDate, VersionHistory = versionInfo.History, UpgradeCount = versionInfo.NumberOfUpgrades, PCNumberOfCores = systemDetails.NumberOfCores, PCWindowsVersion = systemDetails.WindowsVersion, PCWindowsBuild = systemDetails.WindowsBuild, PCOSArchitecture = systemDetails.OSArchecture, PCInstalledRAM = systemDetails.InstalledRAM, PCFreeRAM = systemDetails.FreeRAM, PCVisableVirtualRAM = systemDetails.VisableVirtualRAM, PCFreeVirutalRAM = systemDetails.FreeVirutalRAM, EventCount = 0, UploadMonth = DateTime.Now.Month, UploadYear = DateTime.Now.Year, Language = lngInfo };

            // Each result row needs Setting and SettingValue columns; Setting picks the summary
            // field to fill.
            var resultDataSet = DataProvider.GetDataSet("usp_GetTelemetryData");
            for (i = 0; i < resultDataSet.Tables[0].Rows.Count; i++)
            {
                string settingValue = resultDataSet.Tables[0].Rows[i]["Setting"].ToString();
                // Stays an object, and each case converts it to the type its field needs; a DBNull
                // value makes Convert throw, which ends CollectData.
                var value = resultDataSet.Tables[0].Rows[i]["SettingValue"];

                if (settingValue != null)
                {
                    // Names are matched exactly, case included. Unknown names fall to default and
                    // are skipped, and when a name repeats, its last row wins.
                    switch (settingValue)
                    {
                        case "Classic":
                            summaryRow.ClassicCount = Convert.ToInt32(value);
                            continue;
                        case "Door":
                            summaryRow.DoorCount = Convert.ToInt32(value);
                            continue;
                        case "IO":
                            summaryRow.IOCount = Convert.ToInt32(value);
                            continue;
                        case "Nano":
                            summaryRow.NanoCount = Convert.ToInt32(value);
                            continue;
                        case "Paxlock":
                            summaryRow.PaxlockCount = Convert.ToInt32(value);
                            continue;
                        case "Paxlock Mifare":
                            summaryRow.PaxlockMifareCount = Convert.ToInt32(value);
                            continue;
                        case "Plus":
                            summaryRow.PlusCount = Convert.ToInt32(value);
                            continue;
                        case "Antipassback":
                            summaryRow.ProAntipassback = Convert.ToBoolean(value);
                            continue;
                        case "Areas":
                            summaryRow.ProAreas = Convert.ToBoolean(value);
                            continue;
                        case "Card Designer":
                            summaryRow.ProCardDesigner = Convert.ToBoolean(value);
                            continue;
                        case "Fire Alarm":
                            summaryRow.ProFireAlarm = Convert.ToBoolean(value);
                            continue;
                        case "Multi":
                            summaryRow.ProMultiZone = Convert.ToBoolean(value);
                            continue;
                        case "Pro Roll M":
                            summaryRow.ProRollCall = Convert.ToBoolean(value);
                            continue;
                        case "Time Attend":
                            summaryRow.ProTime = Convert.ToBoolean(value);
                            continue;
                        case "ProLandlord":
                            summaryRow.ProLandlord = Convert.ToBoolean(value);
                            continue;
                        case "Security Loc":
                            summaryRow.ProSecurityLockdown = Convert.ToBoolean(value);
                            continue;
                        case "Access Level":
                            summaryRow.AccessLevelCount = Convert.ToInt32(value);
                            continue;
                        case "Alarm Users":
                            summaryRow.AlarmUsersCount = Convert.ToInt32(value);
                            continue;
                        case "Tokenid":
                            summaryRow.TokenCount = Convert.ToInt32(value);
                            continue;
                        case "Deactivated User":
                            summaryRow.DeactivatedUserCount = Convert.ToInt32(value);
                            continue;
                        case "Department":
                            summaryRow.DepartmentCount = Convert.ToInt32(value);
                            continue;
                        case "Lockdown Exempt":
                            summaryRow.LockdownExemptCount = Convert.ToInt32(value);
                            continue;
                        case "Operator Level":
                            summaryRow.OperatorCount = Convert.ToInt32(value);
                            continue;
                        case "User":
                            summaryRow.UserCount = Convert.ToInt32(value);
                            continue;
                        case "Database Ver":
                            summaryRow.EventCount = Convert.ToInt32(value);
                            continue;
                        case "Net2 last syn":
                            summaryRow.AlarmCount = Convert.ToInt32(value);
                            continue;
                        case "UID":
                            summaryRow.DbSizeNet2 = Convert.ToDecimal(value);
                            continue;
                        case "UID Last Event":
                            summaryRow.DbSizeEvent = Convert.ToDecimal(value);
                            continue;
                        default: continue;
                    }
                }
            }

            return summaryRow;
        }

        /// <summary>
        /// Returns false on any exception raised while the endpoint is chosen or the upload runs;
        /// nothing is logged at this level.
        /// </summary>
        public static async Task<bool> UploadDataAsync(TelemetrySummaryRow telemetryData)
        {
            try
            {
                // Reads the endpoint from the named application setting and passes two fallback
                // URLs built on the same base.
                var url = DataProvider.GetApplicationSettingString("Azure FE Function - Submit Telemetry", String.Format("{0}/api/submittelemetry", "https://telemetry-fe.example"), "https://telemetry-fe.example/api/submittelemetry");

                if (TelemetryManager.Internal == true)
                {
                    url = internalURL;
                }
                return await UploadDataAsync(telemetryData, url);
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// A null summary returns false with no request. Every other result comes from the POST
        /// below.
        /// </summary>
        public static async Task<bool> UploadDataAsync(TelemetrySummaryRow telemetryData, string uri)
        {
            bool success = false;
            if (telemetryData == null)
                return success;
            try
            {
                // A new client is made and disposed on each call.
                using (HttpClient client = new HttpClient())
                {
                    // The whole summary is serialized to JSON with Newtonsoft and sent as UTF-8
                    // with an application/json content type.
                    HttpResponseMessage response = await client.PostAsync(uri, new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(telemetryData), Encoding.UTF8, "application/json"));
                    // A non-success status throws here, so the catch logs it and returns false;
                    // success is only set to true when this line passes.
                    response.EnsureSuccessStatusCode();
                    success = response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                success = false;
                logger.Error("Telemetry Submit Error", ex);
            }
            return success;
        }
    }
}
