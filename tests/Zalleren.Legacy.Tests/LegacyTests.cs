/*
 * Covers several legacy utilities: Ping to an IP address, DeviceOwnership's sealed text (Rijndael
 * ciphertext followed by a CRC), Licencing's initial state, and OemDvr finding a supplier plug-in
 * assembly and its cameras. The last test builds a temporary install folder, copies the test
 * assembly into it as the plug-in and records the folder in the registry. It then walks OemDvr's
 * one-at-a-time calls, each of which gives an empty string once nothing is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Zalleren.Net2.OemDvrInterfaces;
using Zalleren.Net2.Utils;
using Xunit;

namespace Zalleren.Legacy.Tests
{
    public class PingTests
    {
        [Fact]
        public void Loopback_answers()
        {
            var response = new Ping().PingDevice("127.0.0.1");

            Assert.True(response.Responded, response.ErrorDescription);
            // RoundtripTime is a short, so the bounds are cast to match.
            Assert.InRange(response.RoundtripTime, (short)0, (short)100);
        }

        [Fact]
        public void A_host_name_is_not_resolved()
        {
            // PingDevice takes dotted addresses only. A host name gives no response, RoundtripTime
            // -1 and a fixed description.
            var response = new Ping().PingDevice("localhost");

            Assert.False(response.Responded);
            Assert.Equal(-1, response.RoundtripTime);
            Assert.Equal("Invalid IP Address Format - state as: Unknown", response.ErrorDescription);
        }
    }

    public class DeviceOwnershipTests
    {
        [Fact]
        public void Encrypted_text_carries_its_crc_and_decrypts_back()
        {
            var ownership = new DeviceOwnership();

            var sealedText = ownership.RijndaelEncrypt("ACU 1234567");
            // The last 8 characters are the CRC suffix; what remains is the encrypted text.
            var encrypted = sealedText.Substring(0, sealedText.Length - 8);

            Assert.Equal("ACU 1234567", ownership.RijndaelDecrypt(encrypted));
            // The CRC of the encrypted text's ASCII bytes, least significant byte first.
            var crc = BitConverter.GetBytes(Crc32.GetCrc32(Encoding.ASCII.GetBytes(encrypted)));
            // Each CRC byte becomes two uppercase hex digits, so a CRC of 0x1A2B3C4D appears as
            // "4D3C2B1A".
            Assert.Equal(string.Concat(crc.Select(b => b.ToString("X2"))), sealedText.Substring(encrypted.Length));
        }
    }

    public class LicencingTests
    {
        [Fact]
        public void Nothing_is_licensed_until_activation_records_it()
        {
            var licencing = new Licencing();

            // A new Licencing instance reports this application as unlicensed.
            Assert.False(licencing.IsApplicationLicenced("Net2.exe"));
        }
    }

    /// <summary>A supplier's plug-in, found by the OemDvrMiniDriver in its name.</summary>
    public class LegacyOemDvrMiniDriver : IOemDvrMiniDriver
    {
        public string GetSupplierIdentity() => "Legacy Test Recorders";
        public OemDvrStatus VerifyDvrCredentials(OemDvrConnection cnInfo) => OemDvrStatus.Success;

        /// <summary>
        /// Appends to the caller's list rather than replacing it, adding two cameras in the order
        /// the test expects back.
        /// </summary>
        public OemDvrStatus GetListOfCameras(OemDvrConnection cnInfo, List<OemDvrCamera> camList)
        {
            camList.Add(new OemDvrCamera("c1", "Car park"));
            camList.Add(new OemDvrCamera("c2", "Yard"));
            return OemDvrStatus.Success;
        }

        public OemDvrStatus PlayFootage(OemDvrConnection cnInfo, OemDvrFootageRequest pbInfo, Panel pbSurface) => OemDvrStatus.Success;
        public OemDvrStatus ControlFootage(OemDvrPlaybackFunction pbFunction, uint speed) => OemDvrStatus.Success;
    }

    public class OemDvrTests
    {
        [Fact]
        public void Lists_the_installed_plugin_and_its_cameras_one_at_a_time()
        {
            // A fresh folder per run, so plug-ins copied by earlier runs cannot be found.
            var root = Path.Combine(Path.GetTempPath(), "legacy-oemdvr-" + Guid.NewGuid().ToString("N"));
            var video = Path.Combine(root, "net2", "Video");
            Directory.CreateDirectory(video);
            var plugin = Path.Combine(video, "LegacySupplier.dll");
            // The test assembly contains LegacyOemDvrMiniDriver, so copying it gives the Video
            // folder exactly one plug-in.
            File.Copy(typeof(LegacyOemDvrMiniDriver).Assembly.Location, plugin);
            // Writes InstallPath under LocalMachine, which needs rights to write there.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Zalleren AccessSOFTWARE\ZenteNia\Net2\Client"))
                key.SetValue("InstallPath", root);

            var dvr = new OemDvr();

            Assert.Equal(plugin, dvr.FirstAssemblyDll());
            // There is only one plug-in, so the next call already returns an empty string.
            Assert.Equal("", dvr.NextAssemblyDll());
            Assert.Equal("Legacy Test Recorders", dvr.DvrDescriptionforDllName(plugin));
            Assert.Equal(plugin, dvr.DvrDllNameforDescription("Legacy Test Recorders"));

            Assert.True(dvr.RequestCameraList(plugin, "127.0.0.1", 80, "admin", "pw"));
            // Cameras come back in the order GetListOfCameras added them.
            Assert.Equal("c1", dvr.NextCameraId());
            Assert.Equal("c2", dvr.NextCameraId());
            Assert.Equal("", dvr.NextCameraId());
            Assert.Equal("Yard", dvr.CameraNameForId("c2"));
            // An unknown id gives an empty string, not null.
            Assert.Equal("", dvr.CameraNameForId("c3"));
        }
    }
}
