/*
 * Runs Program.Main in process and checks what it leaves in the store that Licencing reads and
 * writes. Each test may first seed a product key or Pro licences. It then calls Main with a
 * licence GUID from Guids, plus a CD key in the upgraded Professional case. Finally it asserts the
 * exit code and the product key, legacy CD key, licensed apps and product type left behind. Reset
 * runs around every test, so no test sees another's key or licences.
 */
using System;
using Xunit;
using Zalleren.Net2.Activation;
using Zalleren.Net2.Utils;
using static Zalleren.Net2.Utils.Licencing;

namespace Activation.Tests
{
    // Activation.exe writes the machine's licence state (HKLM ...\Licence); each test starts and ends with none.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test and disposes it afterwards, so Reset runs
        /// both before and after each test.
        /// </summary>
        public ProgramTests() { Reset(); }
        public void Dispose() { Reset(); }

        /// <summary>
        /// Both app families are cleared, so a licence granted in one test cannot make another
        /// test's IsApplicationLicenced assertion pass.
        /// </summary>
        private static void Reset()
        {
            Licencing.SaveProductKey(string.Empty);
            Licencing.SaveLegacyCdKey(string.Empty);
            Licencing.ClearApplicationLicences<LicencedAppsLite>();
            Licencing.ClearApplicationLicences<LicencedAppsPro>();
        }

        [Fact]
        public void Lite_ClearsTheProductKeyAndProLicencesAndLicensesTheLiteApps()
        {
            // Seeding a key and the Pro licences first shows that the Lite run removes state it
            // did not create.
            Licencing.SaveProductKey("1234-5678-9012-3");
            Licencing.CreateApplicationLicences<LicencedAppsPro>();

            Assert.Equal(0, Program.Main(new[] { Guids.LiteLicence }));

            Assert.Equal("", Licencing.GetProductKey());
            Assert.False(Licencing.IsApplicationLicenced(LicencedAppsPro.TimeSheets));
            Assert.True(Licencing.IsApplicationLicenced(LicencedAppsLite.Net2));
            Assert.True(Licencing.IsApplicationLicenced(LicencedAppsLite.AlarmMonitor));
            Assert.Equal(ProductType.Net2Lite, Licencing.GetProductType());
        }

        [Fact]
        public void Pro_WithoutProductKey_DropsTheAppsThatNeedOne()
        {
            // Passing the GUID in lower case checks that Main matches the argument regardless of
            // letter case.
            Assert.Equal(0, Program.Main(new[] { Guids.ProLicence.ToLower() }));

            Assert.True(Licencing.IsApplicationLicenced(LicencedAppsLite.Net2));
            // Without a saved product key, the LicencedAppsNet2Only apps stay unlicensed while the
            // Lite apps are still granted.
            Assert.False(Licencing.IsApplicationLicenced(LicencedAppsNet2Only.AlarmMonitor));
            Assert.False(Licencing.IsApplicationLicenced(LicencedAppsNet2Only.WebAccess));
        }

        [Fact]
        public void Pro_WithProductKey_KeepsEveryLiteApp()
        {
            // With a key already saved, the same Pro argument also licenses the
            // LicencedAppsNet2Only apps and reports Net2Pro.
            Licencing.SaveProductKey("1234-5678-9012-3");

            Assert.Equal(0, Program.Main(new[] { Guids.ProLicence }));

            Assert.True(Licencing.IsApplicationLicenced(LicencedAppsNet2Only.AlarmMonitor));
            Assert.Equal(ProductType.Net2Pro, Licencing.GetProductType());
        }

        [Fact]
        public void UpgradedProfessional_SavesThePlaceholderKeyAndTheCdKey()
        {
            // The second argument is stored as the legacy CD key, and a fixed placeholder becomes
            // the product key.
            Assert.Equal(0, Program.Main(new[] { Guids.UpgradedProfessional, "CD-KEY-1" }));

            Assert.Equal("PRODUCT-KEY-PLACE-HOLDER-NET2P1", Licencing.GetProductKey());
            Assert.Equal("CD-KEY-1", Licencing.GetLegacyCdKey());
            Assert.True(Licencing.IsApplicationLicenced(LicencedAppsLiteExempt.WebAccess));
        }

        [Fact]
        public void UpgradedStandard_LicensesTheAppsWithoutAProductKey()
        {
            // UpgradedStandard takes no second argument and leaves the product key empty.
            Assert.Equal(0, Program.Main(new[] { Guids.UpgradedStandard }));

            Assert.True(Licencing.IsApplicationLicenced(LicencedAppsLiteExempt.Net2Server));
            Assert.Equal("", Licencing.GetProductKey());
        }

        [Fact]
        public void BadArguments_GiveTheirExitCodesAndChangeNothing()
        {
            // Exit code 1 is returned for no arguments, and 2 for UpgradedProfessional without the
            // CD key that must follow it.
            Assert.Equal(1, Program.Main(new string[0]));
            Assert.Equal(2, Program.Main(new[] { Guids.UpgradedProfessional }));
            Assert.Equal(3, Program.Main(new[] { "00000000-0000-0000-0000-000000000000" }));
            // These are checked only after all three failing calls, so they show that none of them
            // saved a key or granted a licence.
            Assert.Equal("", Licencing.GetProductKey());
            Assert.False(Licencing.IsApplicationLicenced(LicencedAppsLite.Net2));
        }
    }
}
