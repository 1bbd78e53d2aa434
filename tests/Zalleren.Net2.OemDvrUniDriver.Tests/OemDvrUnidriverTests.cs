/*
 * Checks that the unidriver, once Initialise has run, finds a supplier plug-in among the libraries
 * in the install folder's net2\Video directory and sends camera listing, playback and playback
 * control to it. Each test first calls PluginFolder.Create, which builds a fresh folder and
 * repoints the registry's InstallPath, and only then calls Initialise. The plug-in reports what it
 * received through AppDomain data, and that is how these tests see that a call reached it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zalleren.Net2.OemDvrInterfaces;
using Xunit;

namespace Zalleren.Net2.OemDvrUniDriver.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another. That matters here because every test
    /// rewrites the same machine-wide InstallPath value.
    /// </summary>
    [Collection("OemDvr install folder")]
    public class OemDvrUnidriverTests
    {
        [Fact]
        public void Finds_the_plugin_in_the_video_folder_and_plays_footage_through_it()
        {
            PluginFolder.Create(out var plugin);
            OemDvrUnidriver.Initialise();

            var found = new List<OemDvrAssembly>();
            Assert.True(OemDvrUnidriver.ListOemDrivers(found));
            // The interfaces library is skipped by name and log4net holds no plug-in type.
            var driver = Assert.Single(found);
            // DllName holds the full path the plug-in was loaded from, the same path that later
            // calls pass to pick the driver.
            Assert.Equal(plugin, driver.DllName);
            Assert.Equal("Test Recorders", driver.SupplierDescription);

            // The test plug-in accepts only "admin"/"pw", so these credentials get through to its
            // GetListOfCameras.
            var cameras = OemDvrUnidriver.ListOemCameras("127.0.0.1", 80, "admin", "pw", plugin);
            Assert.Equal(new[] { "1:Gate", "2:Lobby" }, cameras.Select(c => c.CameraId + ":" + c.CameraName));

            var connection = new OemDvrConnection("127.0.0.1", 80, "admin", "pw");
            var request = new OemDvrFootageRequest(new DateTime(2024, 1, 2, 3, 4, 5), OemDvrPlaybackFunction.PlayFootage, 1, cameras);
            Assert.Equal(OemDvrStatus.Success, OemDvrUnidriver.PlayFootage(connection, plugin, request, new Panel()));
            Assert.NotNull(AppDomain.CurrentDomain.GetData("TestOemDvr.Request"));
            Assert.Equal(OemDvrStatus.Success, OemDvrUnidriver.ControlFootage(OemDvrPlaybackFunction.RewindFootage, 4, plugin));
            // The plug-in stores the function name and the speed joined by a colon.
            Assert.Equal("RewindFootage:4", AppDomain.CurrentDomain.GetData("TestOemDvr.Control"));
        }

        [Fact]
        public void Rejected_credentials_give_no_cameras()
        {
            PluginFolder.Create(out var plugin);
            OemDvrUnidriver.Initialise();

            // A wrong password yields an empty list, not an exception.
            Assert.Empty(OemDvrUnidriver.ListOemCameras("127.0.0.1", 80, "admin", "wrong", plugin));
        }

        [Fact]
        public void A_library_without_a_plugin_cannot_play()
        {
            var root = PluginFolder.Create(out _);
            OemDvrUnidriver.Initialise();
            // This library sits in the scanned folder but holds no plug-in type.
            var notPlugin = Path.Combine(root, "net2", "Video", "log4net.dll");

            Assert.Equal(OemDvrStatus.ErrPlaybackNotSupported,
                OemDvrUnidriver.ControlFootage(OemDvrPlaybackFunction.PauseFootage, 0, notPlugin));
            Assert.Empty(OemDvrUnidriver.ListOemCameras("127.0.0.1", 80, "admin", "pw", notPlugin));
        }

        [Fact]
        public void A_missing_video_folder_lists_nothing()
        {
            var root = PluginFolder.Create(out _);
            // The registry still points at the root, but the directory that gets scanned is gone.
            Directory.Delete(Path.Combine(root, "net2", "Video"), true);
            OemDvrUnidriver.Initialise();

            var found = new List<OemDvrAssembly>();
            Assert.False(OemDvrUnidriver.ListOemDrivers(found));
            Assert.Empty(found);
        }
    }
}
