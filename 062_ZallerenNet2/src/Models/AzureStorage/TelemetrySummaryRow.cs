/*
 * Holds one site's telemetry summary as a flat set of settable properties with no logic: version
 * and upgrade details, counts of hardware types, users and records, on/off feature flags, host PC
 * details, database sizes, language, and the upload month and year. Nothing is set or checked
 * here, so every value comes from whoever fills the object.
 */
using System;
using System.Collections.Generic;
using Zalleren.Net2.Models;

namespace Zalleren.Net2.Models.AzureStorage
{
    public class TelemetrySummaryRow
    {
        public String SiteId { get; set; }
        public String CurrentVersion { get; set; }
        /// <summary>
        /// Left unset, this holds DateTime.MinValue, the default for a DateTime property.
        /// </summary>
        public DateTime CurrentInstallDate { get; set; }
        public Int32 UpgradeCount { get; set; }
        /// <summary>
        /// No initializer or constructor exists here, so this is null until assigned, unlike
        /// VersionInfo.History, which starts as an empty list.
        /// </summary>
        public IEnumerable<VersionHistory> VersionHistory { get; set; }

        public Int32 DoorCount { get; set; }
        public Int32 PlusCount { get; set; }
        public Int32 ClassicCount { get; set; }
        public Int32 NanoCount { get; set; }
        public Int32 PaxlockCount { get; set; }
        public Int32 EasyProxCount { get; set; }
        public Int32 IOCount { get; set; }
        public Int32 PaxlockMifareCount { get; set; }

        public Int32 UserCount { get; set; }
        public Int32 OperatorCount { get; set; }
        public Int32 TokenCount { get; set; }
        public Int32 DeactivatedUserCount { get; set; }
        public Int32 DepartmentCount { get; set; }
        public Int32 AccessLevelCount { get; set; }
        public Int32 AlarmUsersCount { get; set; }
        public Int32 LockdownExemptCount { get; set; }

        public Boolean ProLandlord { get; set; }
        public Boolean ProTime { get; set; }
        public Boolean ProCardDesigner { get; set; }
        public Boolean ProRollCall { get; set; }
        public Boolean ProFireAlarm { get; set; }
        public Boolean ProMultiZone { get; set; }
        public Boolean ProSecurityLockdown { get; set; }
        public Boolean ProAntipassback { get; set; }
        public Boolean ProAreas { get; set; }

        /// <summary>
        /// These PC values are kept as text rather than numbers, so any numeric sorting or
        /// arithmetic needs parsing first.
        /// </summary>
        public String PCNumberOfCores { get; set; }
        public String PCWindowsVersion { get; set; }
        public String PCWindowsBuild { get; set; }
        public String PCOSArchitecture { get; set; }
        public String PCInstalledRAM { get; set; }
        public String PCFreeRAM { get; set; }
        public String PCVisableVirtualRAM { get; set; }
        public String PCFreeVirutalRAM { get; set; }
        public Int32 EventCount { get; set; }
        public Int32 AlarmCount { get; set; }

        /// <summary>
        /// Decimal keeps the database sizes as exact values; the unit is set wherever the values
        /// are filled.
        /// </summary>
        public Decimal DbSizeNet2 { get; set; }
        public Decimal DbSizeEvent { get; set; }

        public String Language { get; set; }

        /// <summary>
        /// Month and year are separate integers with no range check, so any Int32 value, including
        /// 0 or 13, is accepted.
        /// </summary>
        public Int32 UploadMonth { get; set; }
        public Int32 UploadYear { get; set; }
    }
}
