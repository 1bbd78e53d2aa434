/*
 * Holds the query that reads the 'CurrentVersion' setting's ValueText from SystemSettings.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class Net2Version
    {
        public static readonly string Get = "SELECT ValueText FROM SystemSettings WHERE SettingName = 'CurrentVersion'";
    }
}
