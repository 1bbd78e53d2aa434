using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using Xunit;
using Zalleren.Net2.LocalAPI.ConfigurationUtility.Interfaces;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility.Tests
{
    // MainUI can't be made here (its LocalApiServiceController field asks Mono's ServiceController,
    // which throws), so each test joins the classes behind it the way MainUI does, on an install
    // folder in the temp directory that the registry's MainPath names. The registry values the
    // utility reads and writes are saved first and put back (or removed) at the end.
    public class CertificateChangeTests : IDisposable
    {
        private const string CommonKey = @"SOFTWARE\WOW6432Node\Zalleren Access\Common";
        private const string CommunicationsKey = @"SOFTWARE\Zalleren Access\Common\Communications";
        private static readonly string[] CommunicationsValues = { "IsCustomCertificate", "CustomCertificateName", "CustomExpiry" };

        private readonly string install = Path.Combine(Path.GetTempPath(), "LocalApiConfig_" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, object> oldValues = new Dictionary<string, object>();
        private readonly ILocalApiRegistryManager registry = new LocalApiRegistryManager();

        public CertificateChangeTests()
        {
            // As the installer leaves it: the install location in the registry, no custom certificate.
            using (var key = Registry.LocalMachine.CreateSubKey(CommonKey))
            {
                oldValues["MainPath"] = key.GetValue("MainPath");
                key.SetValue("MainPath", install);
            }
            using (var key = Registry.LocalMachine.CreateSubKey(CommunicationsKey))
                foreach (var name in CommunicationsValues)
                {
                    oldValues[name] = key.GetValue(name);
                    key.DeleteValue(name, false);
                }
            Directory.CreateDirectory(InstallPath("nginx", "certificate"));
            Directory.CreateDirectory(InstallPath("nginx", "conf"));
        }

        public void Dispose()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(CommonKey))
                Restore(key, "MainPath");
            using (var key = Registry.LocalMachine.CreateSubKey(CommunicationsKey))
                foreach (var name in CommunicationsValues)
                    Restore(key, name);
            Directory.Delete(install, true);
        }

        private void Restore(RegistryKey key, string name)
        {
            if (oldValues[name] == null) key.DeleteValue(name, false);
            else key.SetValue(name, oldValues[name]);
        }

        private string InstallPath(params string[] parts) =>
            Path.Combine(new[] { install, "Access Control" }.Concat(parts).ToArray());

        // MainUI's own folder constants, appended to the install location as its constructor does.
        private static string MainUIDir(string constant) =>
            (string)typeof(MainUI).GetField(constant, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

        [Fact]
        public void CertificateChange_CopiesCertificateAndKey_RewritesTheInclude_RecordsTheCustomCertificate()
        {
            File.WriteAllLines(InstallPath("nginx", "conf", "ssl-cert.conf"), new[] { "ssl_certificate ../certificate/default.crt;" });
            File.WriteAllLines(InstallPath("nginx", "conf", "ssl-key.conf"), new[] { "# key", "ssl_certificate_key ../certificate/default_key.pem;" });
            string newCert = Path.Combine(install, "site.crt");
            string newKey = Path.Combine(install, "site.pem");
            File.WriteAllText(newCert, SitePem);
            File.WriteAllText(newKey, "key");

            // MainUI's constructor and UpdateCurrentCertificateName.
            string installLocation = registry.GetInstallLocation();
            string fullCertificateDirPath = installLocation + MainUIDir("certificateStorageDir");
            INginxConfigManager configManager = new NginxConfigManager(installLocation + MainUIDir("certificateConfigDir"));
            ILocalApiFileManager fileManager = new LocalApiFileManager();
            Assert.Equal("default.crt", configManager.ReadCurrentCertificate());
            Assert.Equal("default_key.pem", configManager.ReadCurrentKey());
            Assert.False(registry.CustomCertificateInUse());

            // ImportCustomCertificateAsync, between stopping and starting the service.
            string certFileName = Path.GetFileName(newCert);
            string keyFileName = Path.GetFileName(newKey);
            registry.UpdateCustomCertificateRegKey(true);
            fileManager.CopyFile(newCert, fullCertificateDirPath + certFileName);
            fileManager.CopyFile(newKey, fullCertificateDirPath + keyFileName);
            configManager.UpdateConfigFile(certFileName, keyFileName);
            registry.UpdateCustomExpiryDate(new X509Certificate2(newCert).NotAfter);
            registry.CreateCustomCertificateName(certFileName + ", " + keyFileName);

            Assert.Equal(File.ReadAllBytes(newCert), File.ReadAllBytes(InstallPath("nginx", "certificate", "site.crt")));
            Assert.Equal("key", File.ReadAllText(InstallPath("nginx", "certificate", "site.pem")));
            Assert.Equal(new[] { "ssl on;", "ssl_certificate \"site.crt\";", "ssl_certificate_key \"site.pem\";" },
                File.ReadAllLines(InstallPath("nginx", "conf", "ssl-cert.conf")));
            Assert.True(registry.CustomCertificateInUse());
            using (var key = Registry.LocalMachine.OpenSubKey(CommunicationsKey))
            {
                Assert.Equal("site.crt, site.pem", key.GetValue("CustomCertificateName"));
                Assert.Equal(SiteNotAfter.ToLocalTime(), DateTime.ParseExact((string)key.GetValue("CustomExpiry"), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            }
        }

        // After a change (or a restore) the screen reads back the names just written.
        [Fact]
        public void AfterUpdateConfigFile_TheReadsGiveTheNewCertificateAndKey()
        {
            File.WriteAllLines(InstallPath("nginx", "conf", "ssl-key.conf"), new[] { "# key", "ssl_certificate_key ../certificate/default_key.pem;" });
            var configManager = new NginxConfigManager(registry.GetInstallLocation() + MainUIDir("certificateConfigDir"));

            configManager.UpdateConfigFile("site.crt", "site.pem");

            Assert.Equal("site.crt", configManager.ReadCurrentCertificate());
            Assert.Equal("site.pem", configManager.ReadCurrentKey());
        }

        // MainUI shows the read's exception as an error (and, with a custom certificate, stops loading) when
        // the include files hold no certificate or key line in the form the reads expect; no name is given then.
        [Fact]
        public void IncludeFilesWithoutTheExpectedLine_ThrowInsteadOfGivingAName()
        {
            string conf = InstallPath("nginx", "conf");
            var configManager = new NginxConfigManager(registry.GetInstallLocation() + MainUIDir("certificateConfigDir"));

            File.WriteAllText(Path.Combine(conf, "ssl-cert.conf"), "");
            Assert.Throws<IndexOutOfRangeException>(() => configManager.ReadCurrentCertificate());
            File.WriteAllLines(Path.Combine(conf, "ssl-cert.conf"), new[] { "", "ssl_certificate ../certificate/default.crt;" });
            Assert.Throws<ArgumentOutOfRangeException>(() => configManager.ReadCurrentCertificate());
            File.WriteAllLines(Path.Combine(conf, "ssl-key.conf"), new[] { "ssl_certificate_key ../certificate/default_key.pem;" });
            Assert.Throws<IndexOutOfRangeException>(() => configManager.ReadCurrentKey());
        }

        // A self-signed RSA certificate (CN=site) whose NotAfter is 15 Dec 2036 22:25:51 UTC.
        private static readonly DateTime SiteNotAfter = new DateTime(2036, 12, 15, 22, 25, 51, DateTimeKind.Utc);
        private const string SitePem = "-----BEGIN CERTIFICATE-----\n"
            + "MIIB+jCCAWOgAwIBAgIUKR+OSGxqIQPci8Dq49wTSYQjG/EwDQYJKoZIhvcNAQEL\n"
            + "BQAwDzENMAsGA1UEAwwEc2l0ZTAeFw0yNjEyMTgyMjI1NTFaFw0zNjEyMTUyMjI1\n"
            + "NTFaMA8xDTALBgNVBAMMBHNpdGUwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGB\n"
            + "AMW0XblTtlGuZUajchJVMVftaEgwqvDLibA2BO+L4CwKhg7JAVKvah/Di087LfB1\n"
            + "SJr6wLnxWv7mwiCqDLduRxUVme05eh+Or4PVlBI9wsAvwlipcmc2Nu824QXtlu15\n"
            + "BIVLVupZEBcKGO4xE//bEtQd6If2JV5hQ3JWhEq7y4FDAgMBAAGjUzBRMB0GA1Ud\n"
            + "DgQWBBQYEFElX/LZg05TdBoKKx723c1kGTAfBgNVHSMEGDAWgBQYEFElX/LZg05T\n"
            + "dBoKKx723c1kGTAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAAOz\n"
            + "k9E28HtZEGINyKyIAzDqNr6ne4TO+Y1cnsl93IvCnWQspJ21HrS/u27pi+4INdib\n"
            + "igrYieCs7jwtilj3avSgzErM/GsDMyHPkRykz8528tGjIruqQFxCkV5EaaomPca3\n"
            + "4Hj559QYWW+mkuXQMXgmUc68T+LCRkTffSeTO6zj\n"
            + "-----END CERTIFICATE-----\n";
    }
}
