using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using Zalleren.Net2.DesktopReaderInterfaces;

namespace Zalleren.Net2.ClientService.Tests
{
    /// <summary>
    /// Sub-servers are loaded from this assembly's config (App.config), from the folder of the
    /// client service's executable, where its two sub-server DLLs are copied.
    /// </summary>
    public class SubServiceLoadingTests
    {
        private static readonly string Folder = Path.GetDirectoryName(typeof(SubServicesManager).Assembly.Location);

        [Fact]
        public void Config_loads_each_sub_server_paired_with_its_file_name()
        {
            SubServicesManager.LoadSubServices();

            // The orphan type key (no FileName key) and the type that is not an ILoadableServer are
            // left out; the others load in key order.
            Assert.Equal(2, SubServicesManager.ServicesLoaded());
            var loaded = (System.Collections.Generic.List<ILoadableServer>)typeof(SubServicesManager)
                .GetField("_loadableServices", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(new[] { "DesktopReaderServer", "TelbenorReaderServer" }, loaded.Select(s => s.GetType().Name));
        }

        [Theory]
        [InlineData("zalleren.net2.desktopreadersrv.DESKTOPREADERSERVER", "Zalleren.Net2.DesktopReaderSrv.dll", true)]
        [InlineData("Zalleren.Net2.DesktopReaderSrv.Missing", "Zalleren.Net2.DesktopReaderSrv.dll", false)]
        [InlineData("Zalleren.Net2.DesktopReaderSrv.DesktopReaderServer", "Missing.dll", false)]
        public void Type_is_found_ignoring_case_and_a_missing_type_or_file_gives_null(string type, string file, bool found)
        {
            Assert.Equal(found, SubServicesManager.LoadSubServiceAssembly(type, Folder, file) != null);
        }
    }
}
