// Stands in for the DeviceId.Windows.Wmi package (not served here): the three components part 034
// calls, each read from WMI (System.Management). OnWindows invokes them only on Windows.
using System.Collections.Generic;
using System.IO;
using System.Management;
using DeviceId.Components;

namespace DeviceId
{
    public static class WmiWindowsDeviceIdBuilderExtensions
    {
        public static WindowsDeviceIdBuilder AddProcessorId(this WindowsDeviceIdBuilder builder)
        {
            return builder.AddComponent("ProcessorId", new DeviceIdComponent(() => Query("SELECT ProcessorId FROM Win32_Processor", "ProcessorId")));
        }

        public static WindowsDeviceIdBuilder AddMotherboardSerialNumber(this WindowsDeviceIdBuilder builder)
        {
            return builder.AddComponent("MotherboardSerialNumber", new DeviceIdComponent(() => Query("SELECT SerialNumber FROM Win32_BaseBoard", "SerialNumber")));
        }

        public static WindowsDeviceIdBuilder AddSystemDriveSerialNumber(this WindowsDeviceIdBuilder builder)
        {
            return builder.AddComponent("SystemDriveSerialNumber", new DeviceIdComponent(SystemDriveSerialNumber));
        }

        private static string Query(string wql, string property)
        {
            var values = new List<string>();
            try
            {
                using (var searcher = new ManagementObjectSearcher(wql))
                using (var results = searcher.Get())
                {
                    foreach (ManagementBaseObject item in results)
                    {
                        using (item)
                        {
                            if (item[property] is object value)
                            {
                                values.Add(value.ToString().Trim());
                            }
                        }
                    }
                }
            }
            catch (ManagementException)
            {
            }
            values.Sort();
            return values.Count > 0 ? string.Join(",", values) : null;
        }

        // System drive letter -> its partition -> the physical disk, whose SerialNumber is used.
        private static string SystemDriveSerialNumber()
        {
            var drive = Path.GetPathRoot(System.Environment.SystemDirectory).TrimEnd('\\');
            try
            {
                using (var disks = new ManagementObjectSearcher($"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{drive}'}} WHERE AssocClass = Win32_LogicalDiskToPartition"))
                {
                    foreach (ManagementObject partition in disks.Get())
                    {
                        using (var drives = new ManagementObjectSearcher($"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{partition["DeviceID"]}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition"))
                        {
                            foreach (ManagementObject diskDrive in drives.Get())
                            {
                                return diskDrive["SerialNumber"]?.ToString().Trim();
                            }
                        }
                    }
                }
            }
            catch (ManagementException)
            {
            }
            return null;
        }
    }
}
