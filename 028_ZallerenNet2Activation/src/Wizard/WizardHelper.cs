using Zalleren.Net2.WizardFramework;

namespace Zalleren.Net2.Activation.Wizard
{
    /// <summary>
    /// Helper class to contain all flags used in the PanelValidate and SetNextTarget methods to indicate the flow in the wizard
    /// </summary>
    public sealed class WizardHelper
    {
        public INet2Activator Net2Activator { get; set; }
        public WizardController Controller { get; set; }
        public bool IsMachineWebEnabled { get; set; }
        public bool IsLegacyUpgraded { get; set; }
        public bool IsActivationExemptCustomizeWelcomePage { get; set; }
        public bool IsSingleScreenMode { get; set; }

        private WizardHelper()
        {
        }

        public static WizardHelper GetInstance
        {
            get
            {
                // Creation and reads share one lock, so callers on any thread get a single
                // instance.
                lock (_lockObject)
                {
                    if (_instance == null)
                        _instance = new WizardHelper();

                    return _instance;
                }
            }
        }

        // Clears the indicators, used when sol/sys is exempt
        public void ResetDisclosureIndicators()
        {
            // Runs only for exempt activations where any one of the three consents is missing.
            if (Net2Activator.IsActivationExempt() &&
                (!Net2Activator.HasConsentToDiscloseInstallationDetails() ||
                !Net2Activator.HasConsentToDisplayInstallerDetails() ||
                !Net2Activator.HasConsentToUseInstallersBuyTokensLink()))
            {
                // clear details, user had not consented due to touchpoints where csp declined
                ActivationInfo.GetInstance.Details = new ActivationInfoVo
                {
                    HasGivenDisclosureConsent = true,
                    DisplayInstallerDetails = true,
                    BuyTokenUrlReq = true
                };
                ActivationInfo.GetInstance.UpdateDatabase();
            }
        }
        private static WizardHelper _instance = null;
        private static readonly object _lockObject = new object();
    }
}
