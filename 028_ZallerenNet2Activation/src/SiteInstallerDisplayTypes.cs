namespace Zalleren.Net2.Activation
{
    // To identify the client's systemstate.
    internal enum
        SiteInstallerDisplayTypes { MainStartPage = 1, Net2ServicesSection = 2, ActivationRequiredSectionOnline = 3, ActivationRequiredSectionOffline = 4, ActivatedSectionOnline = 5, ActivatedSectionOffline = 6, ExemptFromActivation = 7, CustomLogo = 8, LiteVersionShowProAd = 9 };
}
