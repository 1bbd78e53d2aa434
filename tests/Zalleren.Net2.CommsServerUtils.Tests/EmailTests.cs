using Microsoft.Win32;
using Xunit;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServerUtils.Tests
{
    public class EmailTests
    {
        // The upgrade encrypts the plain settings into the value that ReadEmailSettings reads.
        [Fact]
        public void Upgraded_settings_are_the_ones_read()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(RegistryFunctions.GetRegistryKey("Comms Server")))
            {
                key.DeleteValue("Email", false);
                key.SetValue("SMTPserver", "smtp.test");
                key.SetValue("EmailFromAddr", "from@test");
                key.SetValue("AuthMode", "1");
            }

            Email.UpgradeEmailSettings();
            var email = new Email();

            Assert.Equal("smtp.test", email.Server);
            Assert.Equal("from@test", email.FromAddr);
            Assert.Equal(25, email.Port);
        }
    }
}
