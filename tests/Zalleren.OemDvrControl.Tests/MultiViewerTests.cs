/*
 * Drives the MultiViewer Windows Forms control without showing it: buttons are clicked by invoking
 * the protected OnClick through reflection. A supplier plug-in is simulated by copying this test
 * assembly, which holds RecordingOemDvrMiniDriver, into the Video folder under an install path
 * written to the registry. The plug-in's ControlFootage writes its function and speed into
 * AppDomain data, and that is how the tests see what the viewer asked of the plug-in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Zalleren.Net2.OemDvrInterfaces;
using Xunit;

namespace Zalleren.OemDvrControl.Tests
{
    /// <summary>A supplier's plug-in; it records each ControlFootage call in the AppDomain.</summary>
    public class RecordingOemDvrMiniDriver : IOemDvrMiniDriver
    {
        public string GetSupplierIdentity() => "Recording Recorders";
        public OemDvrStatus VerifyDvrCredentials(OemDvrConnection cnInfo) => OemDvrStatus.Success;
        public OemDvrStatus GetListOfCameras(OemDvrConnection cnInfo, List<OemDvrCamera> camList) => OemDvrStatus.Success;
        public OemDvrStatus PlayFootage(OemDvrConnection cnInfo, OemDvrFootageRequest pbInfo, Panel pbSurface) => OemDvrStatus.Success;

        public OemDvrStatus ControlFootage(OemDvrPlaybackFunction pbFunction, uint speed)
        {
            // Stored as the enum name, a colon, then the speed, because the viewer loads the
            // plug-in itself and the test holds no reference to that instance.
            AppDomain.CurrentDomain.SetData("OemDvrControl.Control", pbFunction + ":" + speed);
            return OemDvrStatus.Success;
        }
    }

    public class MultiViewerTests
    {
        private static void Click(Control viewer, string button)
        {
            // With searchAllChildren set to true, Find searches nested controls as well; index 0
            // takes the first control with that name.
            var box = viewer.Controls.Find(button, true)[0];
            // OnClick is protected on Control, so reflection is used to raise Click without a form
            // on screen or any mouse input.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void Stop_pauses_the_footage_the_plugin_plays()
        {
            // Each run gets a fresh folder named with a new Guid, so copies of the plug-in from
            // earlier runs don't clash.
            var root = Path.Combine(Path.GetTempPath(), "oemdvrcontrol-" + Guid.NewGuid().ToString("N"));
            var video = Path.Combine(root, "net2", "Video");
            Directory.CreateDirectory(video);
            var plugin = Path.Combine(video, "RecordingSupplier.dll");
            File.Copy(typeof(RecordingOemDvrMiniDriver).Assembly.Location, plugin);
            // The key goes under HKEY_LOCAL_MACHINE, so the test process needs the right to create
            // it there.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Zalleren AccessSOFTWARE\ZenteNia\Net2\Client"))
                key.SetValue("InstallPath", root);

            var viewer = new MultiViewer { OemdllPath = plugin };

            Click(viewer, "_playForwardPictureBox");
            // The forward button asks for fast-forward at speed 100, and stop is sent as a pause
            // with speed 0.
            Assert.Equal("FastForwardFootage:100", AppDomain.CurrentDomain.GetData("OemDvrControl.Control"));
            Click(viewer, "_stopPictureBox");
            Assert.Equal("PauseFootage:0", AppDomain.CurrentDomain.GetData("OemDvrControl.Control"));
        }

        [Fact]
        public void A_picture_is_shown_beside_the_footage()
        {
            var viewer = new MultiViewer();
            string png;
            using (var bitmap = new Bitmap(4, 3))
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                png = Convert.ToBase64String(ms.ToArray());
            }

            viewer.ShowPicture(png);

            var picture = (PictureBox)viewer.Controls.Find("picUser", true)[0];
            // The 4-by-3 size shows that the base64 PNG was decoded into picUser.
            Assert.Equal(new Size(4, 3), picture.Image.Size);
        }
    }
}
