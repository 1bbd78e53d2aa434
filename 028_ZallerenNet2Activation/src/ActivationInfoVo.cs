#region

using System;

#endregion

namespace Zalleren.Net2.Activation
{
    /// <summary>
    ///     Value object that is used to pass information from the splash screen to the main screen
    /// </summary>
    public class ActivationInfoVo
    {
        /// <summary>
        /// Null means no install date is known, which is exactly what FirstInstallDateHasValue
        /// reports.
        /// </summary>
        public DateTime? FirstInstallDate { get; set; }

        /// <summary>
        ///     Defines whether <see cref="FirstInstallDate" /> has a value assigned to it
        /// </summary>
        public bool FirstInstallDateHasValue
        {
            get { return FirstInstallDate.HasValue; }
        }

        /// <summary>
        /// Every string property here is judged by StringHasValue, so null and "" both read as
        /// unset, while a whitespace-only value such as " " reads as set.
        /// </summary>
        public string OriginalSiteId { get; set; }

        /// <summary>
        ///     Defines whether <see cref="OriginalSiteId" /> has a value assigned to it
        /// </summary>
        public bool OriginalSiteIdHasValue
        {
            get { return StringHasValue(OriginalSiteId); }
        }

        public string DerivedSiteKey { get; set; }

        /// <summary>
        ///     Defines whether <see cref="DerivedSiteKey" /> has a vlaue assigned to it
        /// </summary>
        public bool DerivedSiteKeyHasValue
        {
            get { return StringHasValue(DerivedSiteKey); }
        }

        public string InstallerKey { get; set; }

        /// <summary>
        ///     Defines whether <see cref="InstallerKey" /> has a value assigned to it
        /// </summary>
        public bool InstallerKeyHasValue
        {
            get { return StringHasValue(InstallerKey); }
        }

        public string ProductKey { get; set; }

        /// <summary>
        ///     Defines whether <see cref="ProductKey" /> has a value assigned to it
        /// </summary>
        public bool ProductKeyHasValue
        {
            get { return StringHasValue(ProductKey); }
        }

        public string ActivationKey { get; set; }

        /// <summary>
        ///     Defines whether <see cref="ActivationKey" /> has a value assigned to it
        /// </summary>
        public bool ActivationKeyHasValue
        {
            get { return StringHasValue(ActivationKey); }
        }

        public string SiteName { get; set; }
        /// <summary>
        /// SiteNameHasVale follows the same null-or-empty rule as the other string checks.
        /// </summary>
        public bool SiteNameHasVale
        {
            get { return StringHasValue(SiteName); }
        }

        public string InstallerDetail { get; set; }

        /// <summary>
        ///     Defines whether <see cref="InstallerDetail" /> has a value assigned to it.
        /// </summary>
        public bool InstallerDetailHasValue
        {
            get { return StringHasValue(InstallerDetail); }
        }

        public string InstallerTelephone { get; set; }

        /// <summary>
        ///     Defines whether <see cref="InstallerTelephone" /> has a value assigned to it.
        /// </summary>
        public bool InstallerTelephoneHasValue
        {
            get { return StringHasValue(InstallerTelephone); }
        }

        public string InstallerEmail { get; set; }

        /// <summary>
        ///     Defines whether <see cref="InstallerEmail" /> has a value assigned to it.
        /// </summary>
        public bool InstallerEmailHasValue
        {
            get { return StringHasValue(InstallerEmail); }
        }

        public string InstallerWebSiteUrl { get; set; }

        /// <summary>
        ///     Defines whether <see cref="InstallerWebSiteUrl" /> has a value assigned to it.
        /// </summary>
        public bool InstallerWebSiteUrlHasValue
        {
            get { return StringHasValue(InstallerWebSiteUrl); }
        }

        public string InstallerBuyTokenUrl { get; set; }

        /// <summary>
        ///     Defines whether <see cref="InstallerBuyTokenUrl" /> has a value assigned to it.
        /// </summary>
        public bool InstallerBuyTokenUrlHasValue
        {
            get { return StringHasValue(InstallerBuyTokenUrl); }
        }

        /// <summary>
        /// Unlike the strings, the logo counts as set whenever the array is non-null, so a
        /// zero-length array still makes InstallerLogoHasValue true.
        /// </summary>
        public byte[] InstallerLogo { get; set; }

        /// <summary>
        ///     Defines whether <see cref="InstallerLogo" /> has a value assigned to it.
        /// </summary>
        public bool InstallerLogoHasValue
        {
            get { return InstallerLogo != null; }
        }

        /// <summary>
        ///     Defines whether the custom logo should be used in the Admin Client
        /// </summary>
        public bool? IsCustomLogoRequired { get; set; }

        /// <summary>
        ///     Defines whether <see cref="IsCustomLogoRequired" /> has a value assigned to it.
        /// </summary>
        public bool IsCustomLogoRequiredHasValue
        {
            // Each bool? flag has three states. Null is unset, while false is a real answer, so
            // the HasValue check is true for an explicit false.
            get { return BoolHasValue(IsCustomLogoRequired); }
        }

        /// <summary>
        ///     Defines whether the disclosure has been consented to
        /// </summary>
        public bool? HasGivenDisclosureConsent { get; set; }

        /// <summary>
        ///     Defines whether <see cref="HasGivenDisclosureConsent" /> has a value assigned to it
        /// </summary>
        public bool HasGivenDisclosureConsentHasValue
        {
            get { return BoolHasValue(HasGivenDisclosureConsent); }
        }

        /// <summary>
        ///     Defines whether to display the installer details
        /// </summary>
        public bool? DisplayInstallerDetails { get; set; }

        /// <summary>
        ///     Defines whether <see cref="DisplayInstallerDetails" /> has a value assigned to it
        /// </summary>
        public bool DisplayInstallerDetailsHasValue
        {
            get { return BoolHasValue(DisplayInstallerDetails); }
        }

        /// <summary>
        ///     Defines whehter the product has activation exempKt status.
        /// </summary>
        public bool? IsActivationExempt { get; set; }

        /// <summary>
        ///     Defines whether <see cref="IsActivationExempt" /> has a value assigned to it.
        /// </summary>
        public bool IsActivationExemptHasValue
        {
            get { return BoolHasValue(IsActivationExempt); }
        }

        /// <summary>
        ///     Defines whether installer has a link to the token site
        /// </summary>
        public bool? BuyTokenUrlReq { get; set; }

        /// <summary>
        ///     Defines whether <see cref="BuyTokenUrlReq" /> has a value assigned to it
        /// </summary>
        public bool BuyTokenUrlReqHasValue
        {
            get { return BoolHasValue(BuyTokenUrlReq); }
        }

        /// <summary>
        /// These two properties have no HasValue companion, so an empty value has to be checked
        /// wherever they are read.
        /// </summary>
        public string ActivationWebServiceUrl { get; set; }
        public string LogoHash { get; set; }

        /// <summary>
        ///     Check wether a <see cref="string" /> variable is set to an actual value and not it's default empty value.
        /// </summary>
        /// <param name="property">Property to be checked for a value</param>
        private bool StringHasValue(string property)
        {
            // Only null and zero-length strings count as empty, and no trimming is done.
            return !string.IsNullOrEmpty(property);
        }

        /// <summary>
        ///     Check whether a <see cref="bool" /> property have been set to a value and not it's default <see langword="null" />
        ///     value.
        /// </summary>
        /// <param name="property">Property to be checked for a value</param>
        /// <returns>True if a value has been set, false indicates that propety is null with default value</returns>
        private bool BoolHasValue(bool? property)
        {
            // Returns true for both false and true; only null yields false.
            return property.HasValue;
        }
    }
}
