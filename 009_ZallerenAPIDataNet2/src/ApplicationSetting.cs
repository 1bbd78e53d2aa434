/*
 * Holds one setting's raw bytes, keyed by application name, setting name and user name.
 */
namespace Zalleren.APIData.Net2
{
    public class ApplicationSetting
    {
        public string ApplicationName { get; set; }
        public string SettingName { get; set; }
        public string UserName { get; set; }
        public byte[] ValueBlob { get; set; }
    }
}
