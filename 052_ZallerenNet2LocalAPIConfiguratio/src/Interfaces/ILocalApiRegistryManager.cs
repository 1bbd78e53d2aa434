using System;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility.Interfaces
{
    /// <summary>
    /// The registry values the utility reads and writes: the install location and the custom certificate's settings.
    /// </summary>
    public interface ILocalApiRegistryManager
    {
        string GetInstallLocation();

        void UpdateCustomCertificateRegKey(bool isCustom);

        void CreateCustomCertificateName(string certname);

        bool CustomCertificateInUse();

        void UpdateCustomExpiryDate(DateTime expiry);
    }
}
