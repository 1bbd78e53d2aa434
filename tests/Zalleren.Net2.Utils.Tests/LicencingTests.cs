/*
 * Checks Licencing's product type, per-application licences, product key and region rules. The
 * Licence registry key is deleted before and after every test, so each test starts with nothing
 * licensed and leaves nothing behind. Sharing the "Registry" collection with the registry tests
 * keeps them from running in parallel against the same hive.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace Zalleren.Net2.Utils.Tests
{
    /// <summary>Licence rules, on a cleared Licence key.</summary>
    [Collection("Registry")]
    public class LicencingTests : IDisposable
    {
        /// <summary>
        /// A subkey path under the product root in HKLM, computed once and shared by every test.
        /// </summary>
        private static readonly string LicenceKey = RegistryFunctions.GetRegistryKey(@"\Licence");

        public LicencingTests()
        {
            // xUnit builds a new instance for each test, so this runs before every one; false
            // makes a missing key no error.
            Registry.LocalMachine.DeleteSubKeyTree(LicenceKey, false);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(LicenceKey, false);
        }

        [Fact]
        public void Nothing_is_licensed_until_recorded()
        {
            Assert.Equal(Licencing.ProductType.Unknown, Licencing.GetProductType());
            Assert.False(Licencing.IsApplicationLicenced("Net2.exe"));
            Assert.Equal(string.Empty, Licencing.GetProductKey());
        }

        [Fact]
        public void Lite_licences_then_product_key_make_pro()
        {
            // Recording the Lite application set alone gives the Net2Lite product type.
            Licencing.CreateApplicationLicences<Licencing.LicencedAppsLite>();
            Assert.Equal(Licencing.ProductType.Net2Lite, Licencing.GetProductType());
            Assert.True(Licencing.IsApplicationLicenced("AlarmMonitor.exe"));
            Assert.False(Licencing.IsApplicationLicenced(LicencedProducts.TimeSheets));

            // Saving a product key on top of the Lite licences raises the type to Net2Pro.
            Licencing.SaveProductKey("KEY");
            Assert.Equal(Licencing.ProductType.Net2Pro, Licencing.GetProductType());
            // Pins the enum's numeric value: Net2Pro is 2.
            Assert.Equal(2, (int)Licencing.GetProductType());
        }

        [Fact]
        public void Clearing_removes_only_the_named_applications()
        {
            Licencing.CreateApplicationLicences<Licencing.LicencedAppsLite>();
            // Clearing the Net2Only set removes AlarmMonitor.exe but leaves Net2.exe licensed.
            Licencing.ClearApplicationLicences<Licencing.LicencedAppsNet2Only>();

            Assert.False(Licencing.IsApplicationLicenced("AlarmMonitor.exe"));
            Assert.True(Licencing.IsApplicationLicenced("Net2.exe"));
        }

        [Fact]
        public void Region_that_cannot_be_read_is_not_exempt()
        {
            // Under Mono on Linux kernel32 is missing, so the region lookup fails.
            Assert.False(Licencing.GetExemptRegion());
            Assert.False(Licencing.IsUsRegion());
            // Saving the region while it can't be read still leaves it not exempt.
            Licencing.SaveExemptRegion();
            Assert.False(Licencing.IsExemptRegion());
        }
    }
}
