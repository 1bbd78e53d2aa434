namespace Zalleren.Net2.Core.Properties
{
    /// <summary>
    /// The settings of this assembly (its Settings.settings and generated code are not in the
    /// source). THIS_ASSEMBLY_NAME is what AccessLevelManager's caller check expects after
    /// ", Version=" in the calling assembly's full name: version 7.0.0.0 (as the build gives),
    /// neutral culture and the product's public key token (the one part 025 checks for). A build
    /// not signed with the product's key has "PublicKeyToken=null" there and is refused.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("7.0.0.0, Culture=neutral, PublicKeyToken=026b85d157741232")]
        public string THIS_ASSEMBLY_NAME
        {
            get { return (string)this["THIS_ASSEMBLY_NAME"]; }
        }
    }
}
