/*
 * Loads a firmware version manifest from an XML file into an object tree: a root holding a
 * manifest date, a build version and an array of per-device records, each with several three-part
 * version numbers. The static reader builds an XmlSerializer and hooks handlers that print
 * unrecognised elements and attributes to the console, while deserialization carries on past them.
 * The whole file is read in a single Deserialize call. VersionInfo.FormatVersion turns one version
 * into dotted text.
 */
using System.Xml.Serialization;
using System.IO;
using System;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Defines the data that holds version information for a set of device manifests
    /// </summary>
    [XmlRoot("DeviceFirmwareManifest", Namespace = "http://www.zalleren-access.co.uk", IsNullable = false)]
    public class DeviceFirmwareManifest
    {
        public string ManifestDate;
        public string Net2BuildVersion;

        /// <summary>
        /// Defines a set of version information for the device firmware types supported by the gateway
        /// </summary>
        [XmlArray("DeviceFirmwareVersions")]
        public DeviceVersionInformation[] DeviceInformationSet;

        public static DeviceFirmwareManifest ReadFirmwareVersionManifest(string filename)
        {
            XmlSerializer mySerializer = new XmlSerializer(typeof(DeviceFirmwareManifest));
            mySerializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);
            mySerializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
            // FileMode.Open throws if the file does not exist, and the using block closes the
            // stream even when Deserialize throws on malformed XML.
            using (FileStream readStream = new FileStream(filename, FileMode.Open))
            {
                return (DeviceFirmwareManifest)mySerializer.Deserialize(readStream);
            }
        }
        private static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
            Console.WriteLine("Unknown Node:" + e.Name + "\t" + e.Text);
        }
        private static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            System.Xml.XmlAttribute attr=e.Attr;
            Console.WriteLine("Unknown attribute " + attr.Name + "='"+ attr.Value +"'");
        }

    }
    public class DeviceVersionInformation
    {
        /// <summary>
        /// DeviceType is read from an attribute of each device element, while the other fields come
        /// from child elements with matching names.
        /// </summary>
        [XmlAttribute]
        public string DeviceType;
        public string Description;
        public string DeviceInformationDate;
        public VersionInfo PublicVersion;
        public VersionInfo ApplicationVersion;
        public VersionInfo EthernetVersion;
        public VersionInfo FpgaVersion;
        public VersionInfo BootloaderVersion;
        public VersionInfo HardwareVersion;
    }
    public class VersionInfo
    {
        /// <summary>
        /// Each part is a byte, so an XML value outside 0 to 255 makes deserialization fail.
        /// </summary>
        public byte Major;
        public byte Minor;
        public byte Revision;

        private const string VersionFormat =
            "{0}.{1}.{2}";

        /// <summary>
        /// A null argument gives an empty string. Major 2, Minor 10 and Revision 3 give "2.10.3",
        /// and the invariant culture keeps that output the same under any machine locale.
        /// </summary>
        public static string FormatVersion(VersionInfo versionInfo)
        {
            string version = string.Empty;
            if (versionInfo != null)
                version = String.Format(System.Globalization.CultureInfo.InvariantCulture, VersionFormat, 
                                        versionInfo.Major, versionInfo.Minor, versionInfo.Revision);
            return version;
        }
    }


}
