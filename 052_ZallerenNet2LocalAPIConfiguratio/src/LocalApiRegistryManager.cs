/*
 * Reads the local API install path and reads and writes custom-certificate settings in the local
 * machine registry hive. The install path is read through a full key path that names the
 * WOW6432Node branch. The certificate flag, name and expiry all live under one Communications key
 * reached through the 64-bit registry view. Writers create that key if it is missing, while the
 * reader only opens it.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using Zalleren.Net2.LocalAPI.ConfigurationUtility.Interfaces;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    class LocalApiRegistryManager : ILocalApiRegistryManager
    {
        private const string installLocationRegPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Zalleren Access\\Common";
        private const string installLocationValue = "MainPath";

        private const string certificateKeyPath = @"SOFTWARE\Zalleren Access\Common\Communications";
        private const string certificateKeyValue = "IsCustomCertificate";
        private const string customCertificateName = @"CustomCertificateName";
        private const string customCertificateCreatedKeyValue = @"CustomExpiry";

        public string GetInstallLocation()
        {
            // Returns null when the key or the value is absent.
            return (string)Registry.GetValue(
                installLocationRegPath,
                installLocationValue,
                null);
        }

        public void UpdateCustomCertificateRegKey(bool isCustom)
        {
            // CreateSubKey opens the key for writing, creating it first if needed.
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(certificateKeyPath))
            {
                // The flag is stored as the string "1" or "0", which CustomCertificateInUse
                // compares as text.
                key.SetValue(certificateKeyValue, isCustom ? "1" : "0");
            }
        }

        public void CreateCustomCertificateName(string certname)
        {
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(certificateKeyPath))
            {
                key.SetValue(customCertificateName, certname);
            }
        }

        public bool CustomCertificateInUse()
        {
            // This read uses the 64-bit view, like the writes.
            object value;
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(certificateKeyPath))
            {
                // A missing subkey gives a null key, so value stays null.
                value = key?.GetValue(certificateKeyValue);
            }
            // "1" gives true, while "0" or an absent value gives false.
            return value != null && value.ToString() != "0";
        }

        public void UpdateCustomExpiryDate(DateTime expiry)
        {
            // Invariant culture keeps the '/' and ':' separators literal, so readers must parse
            // the same day-first, 24-hour pattern.
            var formattedDate = expiry.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(certificateKeyPath))
            {
                key.SetValue(customCertificateCreatedKeyValue, formattedDate);
            }
        }
    }
}
