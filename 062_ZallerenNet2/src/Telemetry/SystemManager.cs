/*
 * Gathers processor and operating-system details through WMI queries, runs them on a thread-pool
 * task and returns the results as a SystemInfo. The processor query runs first and the
 * operating-system query second, and both write into the same SystemInfo. Any failure is logged,
 * and whatever fields were filled before it are still returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Management;
using Newtonsoft.Json;
using log4net;
using System.Reflection;
using Zalleren.Net2.Telemetry.Models;

namespace Zalleren.Net2.Telemetry
{
    public static class SystemManager
    {

        /// <summary>
        /// The logger is named after the declaring type, found by reflection.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static async Task<SystemInfo> GetSystemDetails()
        {
            return await Task.Run(() =>
            {
                SystemInfo sys = new SystemInfo();
                try
                {
                    ManagementObjectSearcher mosProcessor = new ManagementObjectSearcher("select * from Win32_Processor");
                    // Each processor returned overwrites NumberOfCores, so on a machine with
                    // several processor sockets only the last socket's core count is kept.
                    foreach (ManagementObject moProcesssor in mosProcessor.Get())
                    {
                        sys.NumberOfCores = moProcesssor["NumberOfCores"].ToString();
                    }

                    ManagementObjectSearcher mosOS = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                    foreach (ManagementObject moOS in mosOS.Get())
                    {
                        // Values are stored as WMI reports them; the memory figures are in
                        // kilobytes.
                        sys.WindowsVersion = moOS["Version"].ToString();
                        sys.FreeRAM = moOS["FreePhysicalMemory"].ToString();
                        sys.InstalledRAM = moOS["TotalVisibleMemorySize"].ToString();
                        sys.VisableVirtualRAM = moOS["TotalVirtualMemorySize"].ToString();
                        sys.OSArchecture = moOS["OSArchitecture"].ToString();
                        sys.WindowsBuild = moOS["BuildNumber"].ToString();
                        sys.WindowsName = moOS["Caption"].ToString();
                        sys.FreeVirutalRAM = moOS["FreeVirtualMemory"].ToString();
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }

                return sys;
            });
        }
    }
}
