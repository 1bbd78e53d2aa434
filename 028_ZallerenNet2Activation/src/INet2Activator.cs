/*
 * Declares the COM contract through which non-.NET programs query and change activation state,
 * plus a separate event interface for asynchronous connectivity results. Late-bound clients reach
 * each member by its DispId, so the numbers, not the names or their order, identify members;
 * renumbering one breaks existing callers. Both interfaces carry fixed Guids that COM registration
 * and client binding depend on.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.Activation
{
    // Activator exposed to non .NET consumers via COM.
    [ComVisible(true),
     Guid("BDEAF892-B401-40e4-982B-B170BC6B1D86"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface
        INet2Activator
    {
        [DispId(1)]
        bool Initialise();

        [DispId(2)]
        void Refresh();

        [DispId(3)]
        bool IsActivationExempt();

        [DispId(4)]
        bool IsSoftwareActivated();

        [DispId(5)]
        bool HasInternetConnectivity();

        /// <summary>
        /// Returns immediately with no value, so a client that needs the answer must subscribe to
        /// the event interface below.
        /// </summary>
        [DispId(6)]
        void HasInternetConnectivityAsync();

        [DispId(7)]
        string GetSiteName();

        [DispId(8)]
        string GetSiteGuid();

        [DispId(9)]
        string GetSiteKey();

        [DispId(11)]
        bool IsInstallerKeyFormatValid(string installerKey);

        [DispId(12)]
        bool IsActivationKeyValid(string activationKey);

        /// <summary>
        /// Shares its name with DispId 12 but needs its own DispId, because IDispatch identifies
        /// members by number and cannot tell overloads apart.
        /// </summary>
        [DispId(13)]
        bool IsActivationKeyValid(string activationKey, string installerKey);

        [DispId(14)]
        bool ActivateSoftwareWithInstallerKey(string installerKey);

        [DispId(15)]
        bool ActivateSoftwareWithActivationKey(string activationKey, string installerKey);

        /// <summary>
        /// Hidden from COM, so only .NET callers can use it with its generic
        /// IEnumerable&lt;byte&gt; parameter.
        /// </summary>
        [DispId(16)]
        [ComVisible(false)]
        string ConvertBytesToFriendly(IEnumerable<byte> rawBinary,
            int significantBytes, int groupSize, char separator);

        [DispId(19)]
        string GetInstallerKey();

        [DispId(20)]
        void UpdateInstallerKey(string installerKey);

        [DispId(21)]
        void RunActivationWizard();

        [DispId(22)]
        void RunActivationWizard(bool forceOfflineActivation);

        [DispId(23)]
        bool RegisterProductKeyOnly(string productKey);

        [DispId(24)]
        void RunDisclosureWizard();

        [DispId(25)]
        bool HasConsentToDisplayInstallerDetails();

        [DispId(26)]
        bool HasConsentToDiscloseInstallationDetails();

        [DispId(27)]
        bool HasConsentToUseInstallersBuyTokensLink();

        [ComVisible(false), DispId(28)]
        ActivationInfoVo
            ActivationInfoDetail { get; }

        [ComVisible(false)]
        [DispId(29)]
        void UpdateInstallerDisclosureInfoDetails(ActivationInfoVo activationInfo);

        [DispId(30)]
        bool IsDirty
        { get; set; }

        [DispId(31)]
        bool HasEvaluationPeriodExpired();

        /// <summary>
        /// Write-only, so callers can set it but cannot read it back through this interface.
        /// </summary>
        [DispId(32)]
        string Net2Password
        { set; }

        [DispId(33)]
        string Net2Host
        { set; }

        /// <summary>
        /// Passed by reference, so the implementation may write a value back into the caller's
        /// variable.
        /// </summary>
        [DispId(34)]
        void DeactivateSoftware(ref bool forceOfflineMode);
    }

    /// <summary>
    /// Dispatch-only, unlike the dual interface above, so clients get its events through late-bound
    /// Invoke calls.
    /// </summary>
    [ComVisible(true),
     Guid("2994B84B-0CEF-44AC-BC78-60C03F28F734"),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface
        INet2ActivatorEvents
    {
        // Event fired when HasInternetConnectivityAsync 
        // completes.
        void HasInternetAsyncReturnEvent(bool value);
    }
}
