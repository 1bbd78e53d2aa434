/*
 * Entry point that writes a sample firmware manifest to a fixed path, then reads it back and
 * prints it.
 */
using Zalleren.Net2.Comms.N2CE;

namespace Zalleren.Net2.CommsServerUtils
{
    public class Test
    {
         public static void Main()
         {
             VersionInfoSupport.CreateFirmwareVersionManifest(@"c:\temp\VersionDetails.xml");
            VersionInfoSupport.ReadFirmwareVersionManifest(@"c:\temp\VersionDetails.xml");
         }
    }
}
