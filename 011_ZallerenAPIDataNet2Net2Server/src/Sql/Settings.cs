/*
 * Holds SQL for reading settings: viewable system settings, the role permissions for one feature
 * name, a version setting and the five most recently installed versions, newest first.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class Settings
    {
        public static readonly string SystemSettings = "SELECT * FROM SystemSettings WHERE CanView = 1";
        
        public static readonly string Features = "SELECT RolePermissionID, FeatureName, Status, RolePermissionDescription FROM RolePermissions WHERE FeatureName = @featureName";

        /// <summary>
        /// Reads the 'databaseVersion' setting, a different row from the 'CurrentVersion' one that
        /// Net2Version.Get reads.
        /// </summary>
        public static string GetCurrentVersion = "SELECT ValueText FROM systemsettings WHERE SettingName = 'databaseVersion'";

        public static string GetVersionHistory = "SELECT TOP 5 version FROM VersionHistory order by DateTimeOfInstall DESC";
    }
}
