/*
 * Exposes software activation to COM clients as a facade over the ActivationInfo singleton, the
 * Net2Activation helpers, Licencing and WebServiceConsumer. A caller sets Net2Host and
 * Net2Password, then calls Initialise, which builds the connection string, loads the activation
 * details and fills in a derived site key when none is stored. Most other members read or update
 * those cached details, so they expect Initialise to have run first. Connectivity can be checked
 * synchronously, or through a BackgroundWorker that reports back via HasInternetAsyncReturnEvent.
 * RunActivationWizard builds a panel sequence from the licensing state, runs it on its own STA
 * thread and pumps messages until that thread ends.
 */
using log4net;
using Microsoft.Win32;
using Zalleren.Net2.Activation.Wizard;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;
using Zalleren.Net2.WizardFramework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Zalleren.Net2.Activation
{
    /// <summary>
    /// No class interface is generated, so COM clients reach this class only through
    /// INet2Activator, and they receive its events through the INet2ActivatorEvents source
    /// interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("197E3835-3FFC-40bb-971B-10EAC1DBB482")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Zalleren.Net2.Activation.Net2Activator")]
    [ComSourceInterfaces(typeof(INet2ActivatorEvents))]
    public class Net2Activator : INet2Activator
    {
        /// <summary>
        /// One logger is named after the declaring type and shared by all instances and by the
        /// static GetInstallerDisplayData.
        /// </summary>
        private readonly static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string TestUrl = "http://activation.licensing.example";
        /// <summary>
        /// The worker is created once in the constructor and reused for every asynchronous
        /// connectivity check.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _hasInternetWorker;
        private const string appPath = "Zalleren Access\\Access Contol\\";

        /// <summary>
        /// The setters are public so COM clients can supply connection settings, while the internal
        /// getters keep the values unreadable through the public interface. Net2Password stays null
        /// unless set, and Initialise logs that case as absent.
        /// </summary>
        public string Net2Password { internal get; set; }
        public string Net2Host { internal get; set; }

        /// <summary>
        /// Raised by the worker's completed handler with the probe result, or with false when the
        /// probe threw.
        /// </summary>
        public event HasInternetEventHandler HasInternetAsyncReturnEvent;

        public Net2Activator()
        {
            _hasInternetWorker = new System.ComponentModel.BackgroundWorker();
            _hasInternetWorker.DoWork += HasInternetWorker_DoWork;
            _hasInternetWorker.RunWorkerCompleted += HasInternetWorker_Completed;
            Net2Host = "DefaultNet2Host";
        }

        /// <summary>
        /// Returns whether the activation details were populated, and derives a missing site key
        /// only on success. The connection string must exist before PopulateActivationInfo reads
        /// the database. The culture is refreshed first so that localized strings follow the
        /// registry language.
        /// </summary>
        public bool Initialise()
        {
            _logger.InfoFormat("Initialising with host: {0}, password {1}", Net2Host, string.IsNullOrEmpty(Net2Password) ? "was null or empty" : "was supplied");
            RefreshCultureInfo();

            Net2Activation.CreateConnectionString(Net2Host, Net2Password);
            bool populated = ActivationInfo.GetInstance.PopulateActivationInfo();

            if (populated)
            {
                if (!HasDerivedSiteKey())
                {
                    ActivationInfo.GetInstance.Details.DerivedSiteKey = GetSiteKey();
                }
                _logger.InfoFormat("Successfully initialised connection with activation detail {0}.", ActivationInfo.GetInstance.Details.ActivationKey.Length > 0 ? "supplied" : "not supplied");
            }

            return populated;
        }

        private void RefreshCultureInfo()
        {
            string subKey = RegistryFunctions.GetRegistryKey("General\\Net2");
            // Reads the integer LangID from HKLM under the resolved path and casts it to
            // Net2Languages. SetCulture is called only when the resulting culture differs from the
            // current one.
            System.Globalization.CultureInfo cultureInfoFromLanguage = Lang.GetCultureInfoFromLanguage((Net2Languages)RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, subKey, "LangID"));
            
            if (!cultureInfoFromLanguage.Equals(Lang.GetCulture()))
            {
                Lang.SetCulture(cultureInfoFromLanguage.ToString());
            }
        }

        /// <summary>
        /// Repeats Initialise without rebuilding the connection string, so it relies on the
        /// connection string set by an earlier Initialise.
        /// </summary>
        public void Refresh()
        {
            RefreshCultureInfo();

            if (ActivationInfo.GetInstance.PopulateActivationInfo())
            {
                if (!HasDerivedSiteKey())
                {
                    ActivationInfo.GetInstance.Details.DerivedSiteKey = GetSiteKey();
                }
            }
        }

        public virtual bool IsActivationExempt() => Licencing.IsExemptRegion();

        /// <summary>
        /// The software counts as activated exactly when the stored activation key is non-empty.
        /// </summary>
        public virtual bool IsSoftwareActivated() => ActivationInfo.GetInstance.Details.ActivationKey.Length > 0;

        /// <summary>
        /// This and the next two consent checks read nullable flags through .Value, which throws
        /// InvalidOperationException when a flag has no value.
        /// </summary>
        public virtual bool HasConsentToDisplayInstallerDetails() => ActivationInfo.GetInstance.Details.DisplayInstallerDetails.Value;

        public virtual bool HasConsentToDiscloseInstallationDetails() => ActivationInfo.GetInstance.Details.HasGivenDisclosureConsent.Value;

        public virtual bool HasConsentToUseInstallersBuyTokensLink() => ActivationInfo.GetInstance.Details.BuyTokenUrlReq.Value;

        /// <summary>
        /// Probes the activation host root synchronously, while the asynchronous variant probes a
        /// service path on the same host.
        /// </summary>
        public virtual bool HasInternetConnectivity() => NetworkFunctions.IsWebUrlResponding("http://activation.licensing.example");

        /// <summary>
        /// The result arrives only through HasInternetAsyncReturnEvent. While a check is running,
        /// further calls are dropped, and the single pending event answers them all.
        /// </summary>
        public void HasInternetConnectivityAsync()
        {
            if (!_hasInternetWorker.IsBusy)
            {
                _hasInternetWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on a pool thread and hands the boolean to the completed handler through e.Result.
        /// </summary>
        private void HasInternetWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            bool flag = NetworkFunctions.IsWebUrlResponding("http://activation.licensing.example/Activation/Api/v1.0/Activation.svc");
            e.Result = flag;
        }

        /// <summary>
        /// Reading e.Result after a failure would rethrow the error, so it is read only when Error
        /// is null, and a failed probe reports false.
        /// </summary>
        private void HasInternetWorker_Completed(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            bool arg = false;
            if (e.Error == null)
            {
                arg = (bool)e.Result;
            }
            HasInternetAsyncReturnEvent?.Invoke(arg);
        }

        public virtual ActivationInfoVo ActivationInfoDetail => ActivationInfo.GetInstance.Details;

        public string GetSiteName() => ActivationInfo.GetInstance.Details.SiteName;

        public string GetSiteGuid() => ActivationInfo.GetInstance.Details.OriginalSiteId;

        /// <summary>
        /// A cached derived key wins. Otherwise a key is derived from the original site id and the
        /// site name and then stored. If storing fails, the failure is only logged and the key is
        /// still returned. When derivation yields nothing, the method returns an empty string. For
        /// example, with an empty DerivedSiteKey and a non-empty derived text, the text is stored
        /// and returned.
        /// </summary>
        public string GetSiteKey()
        {
            if (ActivationInfo.GetInstance.Details.DerivedSiteKey.Length > 0)
            {
                return ActivationInfo.GetInstance.Details.DerivedSiteKey;
            }
            
            string text = Net2Activation.DeriveFriendlySiteKey(ActivationInfo.GetInstance.Details.OriginalSiteId, ActivationInfo.GetInstance.Details.SiteName);
            if (text.Length > 0)
            {
                if (!ActivationInfo.GetInstance.UpdateSiteKey(text))
                {
                    _logger.WarnFormat("Failed to update the site key in the database to {0}. We will attempt to re-derive the site key when the user next opens the application launcher.", text);
                }
                return text;
            }
            _logger.Error("Failed to derive a friendly site key.");
            return string.Empty;
        }

        public bool IsInstallerKeyFormatValid(string installerKey) => Net2Activation.IsInstallerKeyFormatValid(installerKey);

        public bool IsActivationKeyValid(string activationKey) => Net2Activation.IsActivationKeyValid(activationKey);

        public bool IsActivationKeyValid(string activationKey, string installerKey) => Net2Activation.IsActivationKeyValid(activationKey, installerKey);

        /// <summary>
        /// If the software is not yet activated, the activation path is chosen in order: a legacy
        /// upgrade first, then a present product key (the exempt path), otherwise the standard
        /// path. If it is already activated, it is reactivated through the web service. Every path
        /// receives the site key, which GetSiteKey may derive and store first.
        /// </summary>
        public bool ActivateSoftwareWithInstallerKey(string installerKey)
        {
            if (!IsSoftwareActivated())
            {
                if (Licencing.IsUpgraded())
                {
                    return Net2Activation.ActivateLegacySoftwareWithInstallerKey(installerKey, GetSiteKey());
                }
                else if (!string.IsNullOrEmpty(Licencing.GetProductKey()))
                {
                    return Net2Activation.ActivateExemptSoftwareWithInstallerKey(installerKey, GetSiteKey());
                }
                else
                {
                    return Net2Activation.ActivateSoftwareWithInstallerKey(installerKey, GetSiteKey());
                }
            }
            return WebServiceConsumer.ReactivateSoftware(installerKey, GetSiteKey());
        }

        public bool RegisterProductKeyOnly(string productKey) => WebServiceConsumer.RegisterProductKey(GetSiteKey(), productKey);

        public bool ActivateSoftwareWithActivationKey(string activationKey, string installerKey) => Net2Activation.ActivateSoftwareWithActivationKey(activationKey, installerKey);

        public string ConvertBytesToFriendly(IEnumerable<byte> rawBinary, int significantBytes, int groupSize, char separator) => Net2Activation.ConvertBytesToFriendly(rawBinary, significantBytes, groupSize, separator);

        /// <summary>
        /// Returns an empty string rather than failing when no details are loaded.
        /// </summary>
        public string GetInstallerKey()
        {
            if (ActivationInfo.GetInstance.Details == null)
            {
                return string.Empty;
            }
            return ActivationInfo.GetInstance.Details.InstallerKey;
        }

        public void UpdateInstallerKey(string installerKey)
        {
            ActivationInfo.GetInstance.UpdateInstallerKey(installerKey);
        }

        /// <summary>
        /// Copies only the six installer display fields onto the loaded details, or onto a new
        /// object when none are loaded, so activation and site data are left untouched. The result
        /// is then assigned back to the singleton.
        /// </summary>
        public void UpdateInstallerDisclosureInfoDetails(ActivationInfoVo activationInfo)
        {
            var details = ActivationInfo.GetInstance.Details ?? new ActivationInfoVo();
            details.InstallerTelephone = activationInfo.InstallerTelephone;
            details.InstallerEmail = activationInfo.InstallerEmail;
            details.InstallerWebSiteUrl = activationInfo.InstallerWebSiteUrl;
            details.InstallerBuyTokenUrl = activationInfo.InstallerBuyTokenUrl;
            details.InstallerLogo = activationInfo.InstallerLogo;
            details.InstallerDetail = activationInfo.InstallerDetail;
            ActivationInfo.GetInstance.Details = details;
        }

        /// <summary>
        /// forceOfflineMode is both input and output. When it is false, online deactivation is
        /// tried and the flag becomes true if that fails. Offline deactivation then runs in every
        /// case. For example, if the caller passes false and the online call returns false, the
        /// flag becomes true and the offline step still runs.
        /// </summary>
        public void DeactivateSoftware(ref bool forceOfflineMode)
        {
            if (!forceOfflineMode)
            {
                bool flag = Net2Activation.DeactivateSoftwareOnline(GetSiteKey());
                forceOfflineMode = !flag;
            }
            Net2Activation.DeactivateSoftwareOffline();
        }

        public void RunActivationWizard()
        {
            // An unreachable activation host puts the wizard into offline mode.
            RunActivationWizard(!HasInternetConnectivity());
        }

        /// <summary>
        /// The controller is configured on the calling thread and then run as a message loop on a
        /// dedicated STA thread, since WinForms requires STA. Any exception inside that thread is
        /// logged there rather than propagated.
        /// </summary>
        public void RunActivationWizard(bool forceOfflineActivation)
        {
            var controller = new WizardController();
            var thread = new Thread(delegate()
            {
                try
                {
                    Application.Run(controller);
                }
                catch (Exception exception)
                {
                    _logger.Error(exception);
                }
            });

            try
            {
                Application.EnableVisualStyles();

                bool isMachineWebEnabled = !forceOfflineActivation;

                controller.SetDialog(new ActivationWizard());
                // A closing message is shown only when no product key is present.
                controller.WizardClosingMessage = string.IsNullOrEmpty(Licencing.GetProductKey()) ? Lang.LoadString(32) : "";
                controller.WizardTitle = Lang.LoadString(33);

                // The WizardHelper singleton shares the activator, the controller and the flags
                // with the panels, so it must be filled in before the thread starts.
                WizardHelper.GetInstance.Net2Activator = this;
                WizardHelper.GetInstance.Controller = controller;
                WizardHelper.GetInstance.IsMachineWebEnabled = isMachineWebEnabled;
                WizardHelper.GetInstance.IsLegacyUpgraded = Licencing.IsUpgraded();

                if (Licencing.IsExemptRegion())
                {
                    _logger.Info("Region is exempt from activation, therefore showing non-activation related wizard pages only");
                }

                // Panel order is a product-key or new-installer panel, then a disclosure panel
                // when online or an offline activation panel when not, then the finish panel. For
                // example, with an empty product key while online, the order is ProductKeyPanel,
                // DisclosurePanel, FinishPanel.
                if (string.IsNullOrEmpty(Licencing.GetProductKey()))
                {
                    _logger.Info("Adding product key panel to wizard sequence");
                    controller.AddPanel(new ProductKeyPanel());
                }
                else
                {
                    // These branches choose only the log text, and each of them adds
                    // NewInstallerPanel.
                    if (WizardHelper.GetInstance.IsLegacyUpgraded)
                    {
                        _logger.Info("Adding New Installer Validation panel to wizard sequence (upgraded machine)");
                    }
                    else if (string.IsNullOrEmpty(Licencing.GetProductKey()))
                    {
                        _logger.Info("Adding New Installer Validation panel to wizard sequence (installer with cutom config)");
                    }
                    else
                    {
                        _logger.Info("Adding New Installer Validation panel to wizard sequence (upgraded machine with Exempt region key supplied)");
                    }

                    controller.AddPanel(new NewInstallerPanel());
                }

                if (isMachineWebEnabled)
                {
                    _logger.Info("Adding disclosure panel to wizard sequence");
                    controller.AddPanel(new DisclosurePanel());
                }
                else
                {
                    _logger.Info("Adding offline activation panel to wizard sequence");
                    controller.AddPanel(new OfflineActivationPanel());
                }

                controller.AddPanel(new FinishPanel());

                // The apartment state must be set before Start, or it cannot take effect.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                controller.StartWizard();

                // The caller keeps pumping its own messages until the wizard thread exits, and
                // Sleep(1) yields the CPU between passes.
                while (thread.IsAlive)
                {
                    Application.DoEvents();
                    Thread.Sleep(1);
                }

                // The dirty flag is read from the activator WizardHelper holds after the wizard
                // ran, which may be a different instance than this one.
                IsDirty = WizardHelper.GetInstance.Net2Activator.IsDirty;
                _logger.Info("Wizard has now run to completion");
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
            }
        }

        public void RunDisclosureWizard()
        {
            // When the host is unreachable, the method returns silently, and ShowDialog then
            // blocks until the window closes.
            if (!HasInternetConnectivity()) return;
            try
            {
                WizardHelper.GetInstance.Net2Activator = this;
                var window = new DisclosureWindow(this);
                window.ShowDialog();
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
            }
        }

        public bool IsDirty { get; set; }

        /// <summary>
        /// Zero or negative remaining days count as expired, so 0 returns true.
        /// </summary>
        public bool HasEvaluationPeriodExpired() => Net2Activation.GetEvaluationDaysRemaining() <= 0;

        private static bool HasDerivedSiteKey() => ActivationInfo.GetInstance.Details.DerivedSiteKeyHasValue;

        /// <summary>
        /// Calls the Activation_GetDisclosureData stored procedure with the display type as a
        /// smallint. It uses the explicit connection string when one is set and the provider's
        /// default otherwise. It returns the first column of the first row and maps an empty byte
        /// array to null. Any exception, including First on an empty table, is logged and yields
        /// null.
        /// </summary>
        internal static byte[] GetInstallerDisplayData(SiteInstallerDisplayTypes siteInstallerDisplayType)
        {
            byte[] result = null;
            try
            {
                string net2ConnectionString = Net2Activation.Net2ConnectionString;
                System.Data.SqlClient.SqlParameter[] param = new[]
                {
                    new System.Data.SqlClient.SqlParameter("@SiteInstallerDisplayType", SqlDbType.SmallInt) { Value = (short)siteInstallerDisplayType }
                };

                DataSet dataSet = (string.IsNullOrEmpty(net2ConnectionString)) ?
                    DataProvider.GetDataSet("Activation_GetDisclosureData", param) :
                    DataProvider.GetDataSet(param, "Activation_GetDisclosureData", net2ConnectionString);

                if (dataSet == null)
                {
                    _logger.Error("Could not connect to the Net2 database !");
                }

                if (dataSet.Tables.Count < 1)
                {
                    _logger.Error("Could not read information from the Net2 database !");
                }

                result = dataSet.Tables[0].AsEnumerable().Select(row => row.Field<byte[]>(0)).First();

                if (!result.Any())
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
            }
            return result;
        }
    }
}
