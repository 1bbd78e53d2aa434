namespace Zalleren.Net2.LocalWebApi.Constants
{
    /// <summary>
    /// Route prefixes given as constants; the other controllers write theirs in place (api/v1/...).
    /// </summary>
    public static class RoutePrefixes
    {
        public const string Versions = "api/versions";
    }
}
