/*
 * One OEM setting, held as a name and string value pair.
 */
namespace Zalleren.APIData.Net2
{
    public class OEMSettingDetail
    {
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }
}
