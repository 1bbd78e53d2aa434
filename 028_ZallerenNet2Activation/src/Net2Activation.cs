using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using Zalleren.Net2.Activation.Wizard;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Activation
{
    /// <summary>
    /// The activation operations behind Net2Activator: the database connection, site and installer
    /// keys, online activation through the activation web services (WebServiceConsumer), offline
    /// deactivation and the evaluation period.
    /// The activation-key algorithm and the evaluation period's length are not in the source: no
    /// activation key is accepted offline and the evaluation period counts as over.
    /// </summary>
    internal static class Net2Activation
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string DefaultNet2Host = "DefaultNet2Host";

        /// <summary>Empty while the default host is used: DataProvider's own connection then applies.</summary>
        internal static string Net2ConnectionString { get; private set; }

        /// <summary>
        /// A connection to the Net2 database on the given host with the given password; the default
        /// host keeps DataProvider's connection.
        /// </summary>
        internal static void CreateConnectionString(string net2Host, string net2Password)
        {
            if (string.IsNullOrEmpty(net2Host) || net2Host == DefaultNet2Host)
            {
                Net2ConnectionString = string.Empty;
                return;
            }

            var builder = new SqlConnectionStringBuilder(DataProvider.ConnectionString) { DataSource = net2Host };
            if (!string.IsNullOrEmpty(net2Password))
            {
                builder.IntegratedSecurity = false;
                builder.Password = net2Password;
            }
            Net2ConnectionString = builder.ConnectionString;
        }

        /// <summary>
        /// The site key shown to the user: the site's GUID in groups of four hex digits. Empty when
        /// the site has no GUID.
        /// </summary>
        internal static string DeriveFriendlySiteKey(string originalSiteId, string siteName)
        {
            if (!Guid.TryParse(originalSiteId, out Guid siteId))
            {
                _logger.ErrorFormat("Site {0} has no valid site id.", siteName);
                return string.Empty;
            }
            return ConvertBytesToFriendly(siteId.ToByteArray(), 16, 4, '-');
        }

        /// <summary>
        /// The first significantBytes bytes as upper-case hex, split into groups of groupSize digits.
        /// </summary>
        internal static string ConvertBytesToFriendly(IEnumerable<byte> rawBinary, int significantBytes, int groupSize, char separator)
        {
            string hex = string.Concat(rawBinary.Take(significantBytes).Select(b => b.ToString("X2")));
            var friendly = new StringBuilder();
            for (int i = 0; i < hex.Length; i += groupSize)
            {
                if (i > 0)
                {
                    friendly.Append(separator);
                }
                friendly.Append(hex.Substring(i, Math.Min(groupSize, hex.Length - i)));
            }
            return friendly.ToString();
        }

        /// <summary>An installer key is a GUID (the form the installer accounts hand out).</summary>
        internal static bool IsInstallerKeyFormatValid(string installerKey)
        {
            return Guid.TryParseExact(installerKey, "D", out _);
        }

        /// <summary>The algorithm that checks an activation key is not in the source: no key is valid.</summary>
        internal static bool IsActivationKeyValid(string activationKey)
        {
            _logger.Warn("Activation keys cannot be checked offline in this build; the key is refused.");
            return false;
        }

        internal static bool IsActivationKeyValid(string activationKey, string installerKey)
        {
            return IsInstallerKeyFormatValid(installerKey) && IsActivationKeyValid(activationKey);
        }

        /// <summary>Offline activation: a valid activation key is stored with its installer key.</summary>
        internal static bool ActivateSoftwareWithActivationKey(string activationKey, string installerKey)
        {
            if (!IsActivationKeyValid(activationKey, installerKey))
            {
                return false;
            }
            ActivationInfo.GetInstance.Details.ActivationKey = activationKey;
            ActivationInfo.GetInstance.Details.InstallerKey = installerKey;
            return ActivationInfo.GetInstance.UpdateDatabase();
        }

        internal static bool ActivateSoftwareWithInstallerKey(string installerKey, string siteKey)
        {
            return WebServiceConsumer.ActivateSoftware(installerKey, siteKey, ProductKey, CustomInfoRequired);
        }

        internal static bool ActivateExemptSoftwareWithInstallerKey(string installerKey, string siteKey)
        {
            return WebServiceConsumer.ActivateSoftware(installerKey, siteKey, Licencing.GetProductKey(), CustomInfoRequired);
        }

        internal static bool ActivateLegacySoftwareWithInstallerKey(string installerKey, string siteKey)
        {
            return WebServiceConsumer.ActivateLegacySoftware(installerKey, siteKey, Licencing.GetLegacyCdKey(), CustomInfoRequired);
        }

        internal static bool DeactivateSoftwareOnline(string siteKey)
        {
            return WebServiceConsumer.DeactivateSoftware(siteKey);
        }

        /// <summary>Clears the activation key here and in the database.</summary>
        internal static void DeactivateSoftwareOffline()
        {
            ActivationInfo.GetInstance.Details.ActivationKey = string.Empty;
            ActivationInfo.GetInstance.UpdateDatabase();
        }

        /// <summary>The evaluation period's length is not in the source: no days remain.</summary>
        internal static int GetEvaluationDaysRemaining()
        {
            return 0;
        }

        private static string ProductKey
        {
            get
            {
                string productKey = ActivationInfo.GetInstance.Details.ProductKey;
                return string.IsNullOrEmpty(productKey) ? Licencing.GetProductKey() : productKey;
            }
        }

        private static bool CustomInfoRequired => WizardHelper.GetInstance.IsActivationExemptCustomizeWelcomePage;
    }
}
