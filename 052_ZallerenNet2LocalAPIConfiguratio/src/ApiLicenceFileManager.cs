namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    /// <summary>
    /// Where the API licence files (*.plic) are kept below the install location: the folder
    /// MainUI installs them into.
    /// </summary>
    internal static class ApiLicenceFileManager
    {
        public const string licenceFileSubDirectory = "\\Access Control\\ApiLicences\\";
    }
}
