/*
 * Declares reading the current certificate and key and updating the configuration file to use new
 * ones.
 */
namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    public interface INginxConfigManager
    {
        string ReadCurrentCertificate();
        void UpdateConfigFile(string newCertFile, string NewKeyFile);
        string ReadCurrentKey();
    }
}
