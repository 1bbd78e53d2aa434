using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Licence state of this machine, kept under the Licence key of HKLM by the activation
    /// programs (part 001 and the activation wizard of part 028): the product key, the legacy CD
    /// key, whether the region is exempt from activation and which applications are licensed.
    /// Nothing is licensed until those programs record it.
    /// </summary>
    public static class Licencing
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Net2Lite and Net2Pro keep the numbers 1 and 2 that the COM view of part 024 and part
        /// 036's "(int)GetProductType() == 2" rely on; Professional and Pro name Net2Pro.
        /// </summary>
        public enum ProductType
        {
            Unknown = 0,
            Net2Lite = 1,
            Net2Pro = 2,
            Professional = Net2Pro,
            Pro = Net2Pro,
            Standard,
            VPro,
            Ensemble,
            NetAccess,
            PeninsulaLite,
            Distributor,
        }

        /// <summary>Applications licensed by a Net2 Lite install.</summary>
        public sealed class LicencedAppsLite
        {
            public const string Net2 = "Net2.exe";
            public const string Net2Server = "Net2Server.exe";
            public const string AlarmMonitor = "AlarmMonitor.exe";
            public const string WebAccess = "WebAccessStandalone.exe";
        }

        /// <summary>Applications licensed by a Lite install in a region exempt from activation.</summary>
        public sealed class LicencedAppsLiteExempt
        {
            public const string Net2 = "Net2.exe";
            public const string Net2Server = "Net2Server.exe";
            public const string AlarmMonitor = "AlarmMonitor.exe";
            public const string WebAccess = "WebAccessStandalone.exe";
        }

        /// <summary>Lite applications that need a product key.</summary>
        public sealed class LicencedAppsNet2Only
        {
            public const string AlarmMonitor = "AlarmMonitor.exe";
            public const string WebAccess = "WebAccessStandalone.exe";
        }

        /// <summary>Applications added by an activated professional licence.</summary>
        public sealed class LicencedAppsPro
        {
            public const string TimeSheets = LicencedProducts.TimeSheets;
        }

        /// <summary>
        /// The list of regions exempt from activation is not in the source: no region is exempt here.
        /// </summary>
        private static readonly string[] ExemptRegions = { };

        private const int GEO_ISO2 = 4;
        private const int GEOCLASS_NATION = 16;
        private const string ProductKeyName = "ProductKey";
        private const string LegacyCdKeyName = "LegacyCdKey";
        private const string ExemptRegionName = "ExemptRegion";

        private static string LicenceKey
        {
            get { return RegistryFunctions.GetRegistryKey(@"\Licence"); }
        }

        private static string ApplicationsKey
        {
            get { return LicenceKey + @"\Applications"; }
        }

        /// <summary>
        /// Net2Pro with a product key, Net2Lite with only the Net2 application licensed, Unknown
        /// when nothing is licensed.
        /// </summary>
        public static ProductType GetProductType()
        {
            if (!string.IsNullOrEmpty(GetProductKey()))
            {
                return ProductType.Net2Pro;
            }
            return IsApplicationLicenced(LicencedAppsLite.Net2) ? ProductType.Net2Lite : ProductType.Unknown;
        }

        public static bool IsApplicationLicenced(string applicationName)
        {
            return RegistryFunctions.ReadBooleanFromRegistry(ApplicationsKey, applicationName);
        }

        /// <summary>
        /// Licenses every application named by a constant of T.
        /// </summary>
        public static void CreateApplicationLicences<T>()
        {
            foreach (string application in ApplicationNames<T>())
            {
                RegistryFunctions.WriteBooleanToRegistry(Registry.LocalMachine, ApplicationsKey, application, true);
            }
        }

        /// <summary>
        /// Removes the licence of every application named by a constant of T.
        /// </summary>
        public static void ClearApplicationLicences<T>()
        {
            foreach (string application in ApplicationNames<T>())
            {
                RegistryFunctions.DeleteRegistryValue(Registry.LocalMachine, ApplicationsKey, application);
            }
        }

        private static string[] ApplicationNames<T>()
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.IsLiteral)
                .Select(field => (string)field.GetRawConstantValue())
                .ToArray();
        }

        public static string GetProductKey()
        {
            return RegistryFunctions.ReadStringFromRegistry(LicenceKey, ProductKeyName);
        }

        public static void SaveProductKey(string productKey)
        {
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, LicenceKey, ProductKeyName, productKey);
        }

        public static string GetLegacyCdKey()
        {
            return RegistryFunctions.ReadStringFromRegistry(LicenceKey, LegacyCdKeyName);
        }

        public static void SaveLegacyCdKey(string cdKey)
        {
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, LicenceKey, LegacyCdKeyName, cdKey);
        }

        /// <summary>
        /// True when the installer marked this machine as an upgrade of an earlier Net2.
        /// </summary>
        public static bool IsUpgraded()
        {
            return RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(RegistryFunctions.Net2SoftwareRegKey), RegistryFunctions.UpgradeRegValueName);
        }

        /// <summary>
        /// The exemption recorded by SaveExemptRegion.
        /// </summary>
        public static bool IsExemptRegion()
        {
            return RegistryFunctions.ReadBooleanFromRegistry(LicenceKey, ExemptRegionName);
        }

        /// <summary>
        /// Records whether the user's region is exempt from activation.
        /// </summary>
        public static void SaveExemptRegion()
        {
            RegistryFunctions.WriteBooleanToRegistry(Registry.LocalMachine, LicenceKey, ExemptRegionName, GetExemptRegion());
        }

        /// <summary>
        /// Whether the user's region, as Windows reports it now, is exempt from activation.
        /// </summary>
        public static bool GetExemptRegion()
        {
            string region = GetUserRegion();
            return region != null && ExemptRegions.Contains(region, StringComparer.OrdinalIgnoreCase);
        }

        public static bool IsUsRegion()
        {
            return string.Equals(GetUserRegion(), "US", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsUkRegion()
        {
            return string.Equals(GetUserRegion(), "GB", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The ISO 3166 two-letter code of the user's region, or null when Windows can't tell
        /// (and where kernel32 is missing, as under Mono on Linux).
        /// </summary>
        private static string GetUserRegion()
        {
            try
            {
                int geoId = UnsafeNativeMethods.GetUserGeoID(GEOCLASS_NATION);
                StringBuilder iso2 = new StringBuilder(8);
                if (UnsafeNativeMethods.GetGeoInfo(geoId, GEO_ISO2, iso2, iso2.Capacity, 0) == 0)
                {
                    return null;
                }
                return iso2.ToString();
            }
            catch (Exception ex)
            {
                _logger.Warn("Could not read the user's region", ex);
                return null;
            }
        }
    }

    /// <summary>
    /// Licensed products that also have their own settings key (the name is appended to the root key).
    /// </summary>
    public static class LicencedProducts
    {
        public const string TimeSheets = @"\TimeSheets";
        public const string DataCollection = @"\DataCollection";
    }
}
