namespace Zalleren.Net2.Language.Resources
{
    /// <summary>Server resource strings; each is its resource name as text.</summary>
    public static class Server
    {
        public static string Web_DatabaseVarbinaryReadError => Lang.LoadString(nameof(Web_DatabaseVarbinaryReadError));
    }
}
