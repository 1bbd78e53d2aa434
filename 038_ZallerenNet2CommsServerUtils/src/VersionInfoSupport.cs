/*
 * Writes a sample firmware manifest as XML and reads a manifest back to print it.
 * CreateFirmwareVersionManifest fills a DeviceFirmwareManifest with one placeholder device whose
 * only version is public 1.2.3. It then stamps dates and a build string and serialises the
 * manifest to the given file. ReadFirmwareVersionManifest loads a manifest, prints every device's
 * versions, then prints the descriptions of OC300 entries only. The two unknown-node handlers
 * write what they receive to the console.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Management;
using System.Globalization;
using Zalleren.Net2.Comms.N2CE;
using log4net;
using Zalleren.Net2.Utils;
using System.Net.Mail;

namespace Zalleren.Net2.CommsServerUtils
{
    public static class VersionInfoSupport
    {
        public static void CreateFirmwareVersionManifest(string filename)
        {
            TextWriter w = null;

            var manifest = new DeviceFirmwareManifest();
            var ocDevInfo = new DeviceVersionInformation
            {
                DeviceType = "INSERT DEVICE TYPE",
                Description = "INSERT DEVICE DESC",
                DeviceInformationDate = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss", CultureInfo.InvariantCulture),
                PublicVersion = new VersionInfo { Major = 1, Minor = 2, Revision = 3 }
            };    
            var deviceInfoSet = new[] { ocDevInfo };
            manifest.DeviceInformationSet = deviceInfoSet;

            XmlSerializer serializer = new XmlSerializer(typeof(DeviceFirmwareManifest));
            // hh is the 12-hour clock with no AM/PM marker, so 14:05 and 02:05 both come out as
            // 02:05.
            manifest.ManifestDate = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss", CultureInfo.InvariantCulture);
            manifest.Net2BuildVersion = "6.8.1.3 Rev 1 Build 70";
            // StreamWriter creates the file, or overwrites it if it exists.
            w = new StreamWriter(filename);
            serializer.Serialize(w, manifest);
            w.Close();
        }

        public static void ReadFirmwareVersionManifest(string filename)
        {
            DeviceFirmwareManifest manifest = DeviceFirmwareManifest.ReadFirmwareVersionManifest(filename);


            DeviceVersionInformation[] deviceInformationSet = manifest.DeviceInformationSet;
            Console.WriteLine("Firmware version controller manifest date: " + manifest.ManifestDate);
            Console.WriteLine("Device Firmware:");

            DeviceVersionInformation[] devInfoSetAll = deviceInformationSet;
            // Each device prints as an empty line, then its type, description and five versions,
            // one per line, in the order public, hardware, bootloader, Ethernet, application.
            for (int i = 0; i < devInfoSetAll.Length; i++)
            {
                DeviceVersionInformation devInfo = devInfoSetAll[i];

                Console.WriteLine(
                    @"
" + devInfo.DeviceType +
                    @"
" + devInfo.Description +
                    @"
" + VersionInfo.FormatVersion(devInfo.PublicVersion) +
                    @"
" + VersionInfo.FormatVersion(devInfo.HardwareVersion) +
                    @"
" + VersionInfo.FormatVersion(devInfo.BootloaderVersion) +
                    @"
" + VersionInfo.FormatVersion(devInfo.EthernetVersion) +
                    @"
" + VersionInfo.FormatVersion(devInfo.ApplicationVersion) +
                    @"");
            }

            // can also read back the device info for just OC300
            deviceInformationSet = (from n in deviceInformationSet where n.DeviceType == "OC300" select n).ToArray();
            // The filter compares DeviceType with OC300 exactly and case-sensitively, so the
            // sample file, whose type is placeholder text, prints nothing here.
            foreach (DeviceVersionInformation dev in deviceInformationSet)
            {
                Console.WriteLine(dev.Description);
            }
        }

        /// <summary>
        /// Writes an unknown XML node met during deserialisation to the console
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
            // Prints the node name and its text separated by a tab.
            Console.WriteLine("Unknown Node:" + e.Name + "\t" + e.Text);
        }

        /// <summary>
        /// Writes an unknown XML attribute met during deserialisation to the console
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            // Prints the unknown attribute as name='value'.
            XmlAttribute attr = e.Attr;
            Console.WriteLine("Unknown attribute " +
            attr.Name + "='" + attr.Value + "'");
        }
    }
}
