namespace Zalleren.Net2.Net2SvrComms.Enums
{
    /// <summary>
    /// The start page parts stored in the database, numbered as the site installer display types
    /// of part 028 (SiteInstallerDisplayTypes: MainStartPage 1, Net2ServicesSection 2,
    /// ActivationRequiredSectionOnline 3, CustomLogo 8).
    /// </summary>
    public enum StartPageDisplayTypes
    {
        MainPage = 1,
        Net2ServicesWebPart = 2,
        ActivationWebPart = 3,
        InstallerLogo = 8
    }
}
