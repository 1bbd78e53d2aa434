using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Zalleren.Net2.Utils;
using System.Text.RegularExpressions;
using Zalleren.IO.Ports;
using log4net;
using System.Reflection;
using System.Globalization;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Services.Notifications;
using Zalleren.Net2.CommsServer.DealerServices;
using Zalleren.Net2.OccurrenceController;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// This class should be used for persistent settings that need to be globaly available inside the CommsServer.
    /// </summary>
    public static class Settings
    {
        #region Constructors

        static Settings()
        {
            FirmwareManifest = DeviceFirmwareManifest.ReadFirmwareVersionManifest(RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("Zalleren.NET2"), "Directory") + "\\Common\\Communications" + "\\FirmwareVersions.xml");
            // The registry value is multiplied by 500 * 1000 and cached once for the process. With
            // the default of 200 this gives 200 * 500,000 = 100,000,000. A registry change is only
            // picked up after a restart.
            _pollingInterleavePeriod = getInterleavePeriodFromRegistry() * 500 * 1000;
        }
        #endregion Constructors

        #region Member Variables

        private static readonly log4net.ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly int _pollingInterleavePeriod;

        #region Fixed Settings

        public const int POLLING_AUTO_REENABLE_PERIOD = 25000000;
        /// <summary>
        /// The difference in seconds between consecutive events must be less than this to make a sequence.
        /// </summary>
        public const int EVENT_TIME_DIFFERENCE_LIMIT_SECS = 2;
        /// <summary>
        /// The timeout for thread ready signalling in seconds, when quieting the incomming data streams.
        /// </summary>
        public const int CHANNEL_GONE_QUIET_LIMIT_SECS = 10;


        #endregion Fixed Settings

        #region Fixed Settings for the CommsServer

        /// <summary>
        /// The number that must be added to the physical port number to determine the virtual one.
        /// </summary>
        public const int VIRTUAL_PORT_OFFSET = 1000;
        /// <summary>
        /// The period in milliseconds to wait for a channel thread to end before continuing with tasks
        /// below the wait.
        /// </summary>
        public const int ChannelThreadTimeout = 2000;
        /// <summary>
        /// The period in milliseconds to wait for a TCP channel thread to end. This is separate because
        /// sometimes TCP connecitons can take longer to end.
        /// </summary>
        public const int TCPChannelThreadTimeout = 5000;
        /// <summary>
        /// The duration in milliseconds for which the server thread should pause whenever it find
        /// a database connection that it cannot establish.
        /// </summary>
        public const int DATABASE_POLL_PAUSE_MS = 500;

        private const string CommunicationsPathOffset = "Common\\Communications";

        private const string APP_SETTING_SERVER_APPLICATION = "Net2Server";

        private const string APP_SETTING_SYSTEM_USERNAME = "System";

        private const string FEATURE_MULTIZONEALARMS = "MultizoneAlarmEnabled";

        public static readonly DeviceFirmwareManifest FirmwareManifest;


        #endregion Fixed Settings

        #region Features

        private const string LEDSTYLESETTING = "LEDOEMStyle";

        #endregion Features

        #region methods to retrieve features

        /// <summary>
        /// Only Professional licences read the stored setting. Every other product, and a
        /// Professional licence with no setting, reports enabled. The value is read from the data
        /// store on every get.
        /// </summary>
        public static bool IsMultizoneAlarmsEnabled
        {
            get
            {
                byte[] value = null;
                Licencing.ProductType productType = Licencing.GetProductType();

                if (productType == Licencing.ProductType.Professional)
                {
                    _logger.Info("The DataHandler Is Multi Zone Alarms SettingsinSetting to defualt to enabled if System Setting Missing");
                    value = DataProvider.GetApplicationSetting(APP_SETTING_SERVER_APPLICATION, APP_SETTING_SYSTEM_USERNAME, FEATURE_MULTIZONEALARMS);
                }
                // BitConverter.ToBoolean reads only the first byte, and any non-zero byte means
                // true. An empty array throws.
                return value == null ? true : BitConverter.ToBoolean(value, 0);

            }
        }

        /// <summary>
        /// Only Professional reads the setting. Every other product, and a missing setting, give
        /// false.
        /// </summary>
        public static bool IsCheckpointControlEnabled
        {
            get
            {
                byte[] value = null;
                Licencing.ProductType productType = Licencing.GetProductType();

                if (productType == Licencing.ProductType.Professional)
                {
                    _logger.Info("The DataHandler Is Checkpoint Control SettingsinSetting to defualt to False if System Setting Missing");
                    value = DataProvider.GetApplicationSetting("Net2HmiClient", "System", "CheckpointControlEnabled");
                }
                return value == null ? false : BitConverter.ToBoolean(value, 0);

            }
        }

        /// <summary>
        /// Only Professional reads the setting from "Net2Client". Every other product gets false.
        /// </summary>
        public static bool IsANPR_APBUserBased
        {
            get
            {
                byte[] value = null;
                Licencing.ProductType productType = Licencing.GetProductType();

                if (productType == Licencing.ProductType.Professional)
                {
                    value = DataProvider.GetApplicationSetting("Net2Client", "System", "ANPR_APBUserBased");
                }
                else
                {
                    //all other products, Start and basic - Anpr APB User setting will default to false
                    _logger.Info("The DataHandler Is ANPR APB User based SettingsinSetting to defualt to False if System Setting Missing");
                }
                return value == null ? false : BitConverter.ToBoolean(value, 0);

            }
        }

        public static bool IsAdvancedPermissionsEnabled
        {
            get
            {
                byte[] value = null;
                Licencing.ProductType productType = Licencing.GetProductType();

                if (productType == Licencing.ProductType.Professional)
                {

                    _logger.Info("The DataHandler Is AdvancedPermissions SettingsinSetting to defualt to False if System Setting Missing");
                    value = DataProvider.GetApplicationSetting("Net2Client", "System", "AdvancedPermissions");
                }
                return value == null ? false : BitConverter.ToBoolean(value, 0);

            }
        }

        public static bool IsOccupancyManagementEnabled
        {
            get
            {
                byte[] value = null;
                Licencing.ProductType productType = Licencing.GetProductType();

                if (productType == Licencing.ProductType.Professional)
                {
                    _logger.Info("The DataHandler Is OccupancyManagement SettingsinSetting to defualt to False if System Setting Missing");
                    value = DataProvider.GetApplicationSetting("Net2HmiClient", "System", "OccupancyManagementEnabled");                    
                }

                return value == null ? false : BitConverter.ToBoolean(value, 0);

            }
        }

        /// <summary>
        /// This is read for every licence type. A missing setting means enabled.
        /// </summary>
        public static bool IsPINRetryCheckEnabled
        {
            get
            {
                _logger.Info("The DataHandler Is PIN Retry Check SettingsinSetting to default to enabled if System Setting Missing");
                byte[] value = DataProvider.GetApplicationSetting("Net2Server", "System", "PINRetryCheckEnabled");

                if (value == null)
                    return true;
                else
                    return BitConverter.ToBoolean(value, 0);
            }
        }

        /// <summary>
        /// Professional and Standard report false. Every other product type reports true.
        /// </summary>
        public static bool IsAlarmIntegrated
        {
            get
            {
                Licencing.ProductType productType = Licencing.GetProductType();

                if (productType == Licencing.ProductType.Professional || productType == Licencing.ProductType.Standard)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public static int LEDStyle
        {
            get
            {
                // The setting name is upper-cased before lookup, unlike the other features. A
                // missing or false value gives style 0, and a true value gives style 1.
                byte[] value = DataProvider.GetApplicationSetting("Net2HmiClient", "System", "LEDOEMStyle".ToUpper());

                if (value == null || !BitConverter.ToBoolean(value, 0))

                {
                    return 0;
                }
                else
                    return 1;
            }
        }

        /// <summary>
        /// Only the exact string "1" hides the LED. A missing key or a missing value gives false.
        /// </summary>
        public static bool HideLED
        {
            get
            {
                RegistryKey subKey = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("Zalleren.Net2"));
                _logger.Info("The DataHandler  Is HidenLED Registry Hive Or LEDOEMStyle SettingsinSetting to defualt to False if System Setting Missing");

                if (subKey == null)
                    return false;
                else
                    return subKey.GetValue("HideLED", 0).ToString().Equals("1");
            }
        }

        /// <summary>
        /// Extract from registry the polling interleave period for comms channels.
        /// </summary>
        /// <returns>
        /// The polling interleave period.
        /// </returns>
        private static int getInterleavePeriodFromRegistry()
        {
            //Open the TCP/IP polling reg key if it's there.
            RegistryKey pollingIntervalKey = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("Zalleren.Net2\\CommsServer"));
            _logger.Info(@"The DataHandler getPollingIntervalFromRegistry Method was called to get Polling Interleave Period from CommsServer Registry Hive");

            if (pollingIntervalKey == null)
            {
                _logger.InfoFormat("CommsController logging :No '{0}' Registry key found. Reading PollingInterleavePeriod = {1}  by default.", RegistryFunctions.GetRegistryKey("Zalleren.Net2\\CommsServer"), 200);
                return 200;
            }
            else
            {
                try
                {
                    // A missing value defaults to "200". Text that does not parse is replaced in
                    // the registry with "200", and 200 is returned, so later starts read a valid
                    // number.
                    return Int32.Parse(pollingIntervalKey.GetValue("PollingInterleavePeriod", "200").ToString());
                }
                catch (Exception)
                {
                    RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, RegistryFunctions.GetRegistryKey("Zalleren.Net2\\CommsServer"), "PollingInterleavePeriod", 200.ToString());
                    return 200;
                }
            }
        }
        #endregion methods to retrieve features

        /// <summary>
        /// The number of polls allowed between updates or queries, when a comms channel is taken offline.
        /// This should be approximately 6 times the polling period.
        /// </summary>
        public static uint OfflineCounterLimit { get { return 50; } }

        // Members the callers use that the source does not declare; the values are not in the source.
        /// <summary>Loopback address of the server GUI that receives the outstanding message count.</summary>
        public static string LocalHostAddress { get { return "127.0.0.1"; } }
        /// <summary>UDP port of the server GUI that receives the outstanding message count.</summary>
        public static int ACUMessagingPortNum { get { return 8027; } }
        /// <summary>Seconds a high priority message stays valid before it expires.</summary>
        public static int MaxMessageProcessingTimeForAvgSevereAlarm { get { return 30; } }
        /// <summary>Highest ID of a shared access level; higher IDs are individual levels.</summary>
        public static int MaximumLevels { get { return 1000; } }
        /// <summary>Anti-passback follows the user (the ANPR_APBUserBased system setting).</summary>
        public static bool UserBasedAPB { get { return IsANPR_APBUserBased; } }
        /// <summary>
        /// The minimum time, in microseconds, between the end of one poll to all managed comms channels
        /// and the start of the next.
        /// </summary>
        public static int PollingInterleavePeriod { get { return _pollingInterleavePeriod; } }
        #endregion Member Variables

        #region Methods

        public static string CommunicationsRootKey()
        {
            return RegistryFunctions.GetRegistryKey("Zalleren.Net2\\Common\\Communications");
        }

        /// <summary>
        /// Returns the comms ports in use by the comms server; the ports that are not in use
        /// are returned in disabledPorts.
        /// </summary>
        public static List<int> GetPorts(out List<int> disabledPorts)
        {
            // Builds two lists in a fixed order: serial ports first, then ethernet, then FTDI. A
            // port that IsPortActive reports as active goes to the returned list, and an inactive
            // one goes to disabledPorts. FTDI ports are only ever added as active.
            disabledPorts = new List<int>();

            List<int> ports = new List<int>();
            RegistryKey pollingSettingsKey = null;
            _logger.Info("Called From CheckInstalledCommsController Method");
            string subKeyValue;
            #region Python Ports
            pollingSettingsKey = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("Zalleren.Net2.Common\\Communications\\Port"));

            if (pollingSettingsKey == null)
            {
                _logger.InfoFormat("From CheckInstalledCommsController: Content of registrykey opened :{0}", RegistryFunctions.GetRegistryKey("Zalleren.Net2.Common\\Communications\\Port"));
                subKeyValue = "";
            }
            else
            {
                subKeyValue = pollingSettingsKey.GetValue("Serial", "").ToString();
            }

            // An empty or missing "Serial" value means the serial ports are discovered from the
            // machine's COM ports. Otherwise every whole number in the value is used as a port.
            // The final else branch can never run, because subKeyValue is either empty or has a
            // length above zero.
            if ("" == subKeyValue)
            {
                _logger.Info("From CheckInstalledCommsController: Creating port properties based on physical COM ports on machine.");

                foreach (string comPort in GetCOMPortList())
                {
                    if (!comPort.StartsWith("COM", StringComparison.Ordinal))
                        continue;

                    int portNum;
                    try
                    {
                        // Text that does not parse gives -1, which is then skipped, so bad names
                        // never throw here.
                        portNum = int.Parse(comPort.Substring(3), CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        portNum = -1;
                    }
                    if (portNum != -1)
                    {
                        if (IsPortActive(portNum))
                        {
                            _logger.InfoFormat("Removing port {0}: in use as a COM port", portNum);
                            ports.Add(portNum);
                        }
                        else
                        {
                            disabledPorts.Add(portNum);
                        }
                    }
                }
            }
            else if (subKeyValue.Length > 0)
            {
                _logger.InfoFormat("From CheckInstalledCommsController: Creating port properties from existing ImbeddedPython COM Port settings.({0})", subKeyValue);
                // \b\d+\b picks out every standalone number in the value. For example, "1,3 7"
                // gives ports 1, 3 and 7. Duplicate numbers are added twice.
                Regex p = new Regex(@"\b\d+\b");
                foreach (Match m in p.Matches(subKeyValue))
                {
                    if (!(string.IsNullOrEmpty(m.Value)))
                    {
                        int port = int.Parse(m.Value, CultureInfo.InvariantCulture);
                        if (IsPortActive(port))
                        {
                            _logger.InfoFormat("Removing port {0}: in use as a COM port", port);
                            ports.Add(port);
                        }
                        else
                        {
                            disabledPorts.Add(port);
                        }
                    }
                }
            }
            else
            {
                _logger.Info("From CheckInstalledCommsController: Neither a COM PORT ImbeddedPython Serial registry key with a value nor any COM ports installed (empty).");
            }
            #endregion

            #region TCPIP devices
            // The interfaces must be populated before the ExtractActiveReal and GetPortType
            // lookups. 227 is the offset between an ethernet port index and its virtual port
            // number.
            EthernetInterfaces.PopulateEthernetInterfaces();

            //Retrieve Real ports that are active
            ports.AddRange(EthernetInterfaces.ExtractActiveReal(true, 227));
            //Retrieve Real ports that are not active
            disabledPorts.AddRange(EthernetInterfaces.ExtractActiveReal(false, 227));

            // This key is only set when the serial settings key existed. Without it, the per-port
            // ethernet subkeys are never scanned.
            if (pollingSettingsKey != null)
            {
                String[] ipDeviceSettingsKeyNames = pollingSettingsKey.GetSubKeyNames();

                foreach (string name in ipDeviceSettingsKeyNames)
                {
                    if (name.Contains("Port"))
                    {
                        // A subkey named "Port3" becomes virtual port 3 + 227 = 230. The loop only
                        // looks for "Port" somewhere in the name, and anything after the first
                        // four characters must parse as an integer or int.Parse throws.
                        int port = int.Parse(name.Substring("Port".Length), CultureInfo.InvariantCulture) + 227;

                        if (IsPortActive(port))
                        {
                            _logger.InfoFormat("Removing port {0}: in use as a COM port", port);
                            ports.Add(port);

                            string portKeyPath = RegistryFunctions.GetRegistryKey("Zalleren.Net2.Common\\Communications\\Port") + "\\Port" + (port - 227).ToString(CultureInfo.InvariantCulture);

                            // For an active port whose subkey has Status "Disabled", the port
                            // number in its TCPPortNumber value is removed from the result.
                            // List.Remove drops only the first matching entry and does nothing if
                            // the number is absent.
                            if (Registry.LocalMachine.OpenSubKey(portKeyPath).GetValue("Status").Equals("Disabled"))
                            {
                                int mappedPort = int.Parse(Registry.LocalMachine.OpenSubKey(portKeyPath).GetValue("TCPPortNumber").ToString(), CultureInfo.InvariantCulture);

                                ports.Remove(mappedPort);
                            }
                        }
                        else
                        {
                            disabledPorts.Add(port);
                        }
                    }
                }
            }

            #endregion


            #region FTDI Ports

            // The FTDI count is read once and then indexed from 0 to count - 1.
            if (FtdiPort.FTDIDeviceConnected)
            {
                int noOfFTDIdevices = FtdiPort.FtdiDeviceCount;
                _logger.InfoFormat("From FindFTDIDevices: FTDI devices {0} :", noOfFTDIdevices);
                int countPortsAdded = 0;

                StringBuilder listOfPortsAdded = new StringBuilder();

                if (noOfFTDIdevices != 0)
                {
                    for (int deviceIndex = 0; deviceIndex < noOfFTDIdevices; deviceIndex++)
                    {
                        if (FtdiPort.GetFtdiDeviceDescription(deviceIndex).Contains("USBbRLS"))
                        {
                            countPortsAdded++;
                            listOfPortsAdded.Append(string.Format(" ({0})", FtdiPort.GetFtdiDeviceSerial(deviceIndex)));
                            // FTDI channels are numbered from 132 by device index, so device 0 is
                            // port 132 and device 2 is port 134. Only devices whose description
                            // contains "USBbRLS" are added. The index is still counted for devices
                            // that are skipped, so the numbers can have gaps.
                            ports.Add(132 + deviceIndex);
                        }
                    }
                }
                _logger.InfoFormat("From FindFTDIDevices: {0} ports added, with serial numbers: {1}", countPortsAdded, listOfPortsAdded);
            }
            #endregion FTDI Ports

            return ports;

        }

        /// <summary>
        /// Gets the all COM ports found on this machine.
        /// </summary>
        private static IEnumerable<string> GetCOMPortList()
        {
            List<String> ret = new List<String>();
            RegistryKey comPortKey;

            // Values under SERIALCOMM are COM port names. Duplicates are removed and the rest are
            // sorted as strings, so "COM10" comes before "COM2". A missing key gives an empty
            // list.
            comPortKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
            _logger.Info("From GetCOMPortList: Serial Comm Registry has opened successfully");
            if (comPortKey != null)
            {
                // get all the valuenames
                String[] valueNames = comPortKey.GetValueNames();
                // all the values
                foreach (string value in valueNames.Select(t => (string)comPortKey.GetValue(t)).Distinct())
                {
                    _logger.InfoFormat("From GetCOMPortList: Port found: {0}", value);
                    ret.Add(value);
                }
                ret.Sort();
                comPortKey.Close();
            }
            return ret;
        }

        private static bool IsPortActive(int port)
        {
            string keyString;

            // The ranges are checked in order. Ports 228 to 244 match the USB-line branch before
            // the 132 to 228 branch, so 228 is handled as a USB-line port here.
            if (port >= 1 && port <= 19)
            {
                // portNum is in the range COM1 (1) - COM19 (19), inclusive.
                keyString = RegistryFunctions.GetRegistryKey("Zalleren.Net2\\Common\\Communications") + "\\COMPortDevices\\ComPort" + port.ToString(CultureInfo.InvariantCulture);
            }
            else if (port >= 228 && port <= 244)
            {
                // portNum is in the range USBLine Port 1 (228) - USB Line Port 17 (244), inclusive
                keyString = RegistryFunctions.GetRegistryKey("Zalleren.Net2\\Common\\Communications") + "\\TCP over USB\\Port" + (port - 227).ToString(CultureInfo.InvariantCulture);
            }
            else if (port >= 132 && port <= 228)
            {
                // Ports in this range have no registry entry to check and are always treated as
                // active.
                return true;
            }
            else
            {
                // Any port outside every known range, including 0 and negative numbers, is
                // reported as inactive. GetPorts then puts it in disabledPorts.
                return false;
            }

            RegistryKey activePort = Registry.LocalMachine.OpenSubKey(keyString);

            if (activePort != null)
            {

                // A port counts as active when its "Device" value is missing or equals
                // "CommsServer". Any other owner name marks it as used elsewhere.
                return activePort.GetValue("Device", "CommsServer").Equals("CommsServer");

            }
            else
            {
                // A missing port key means no other owner has claimed the port, so it is treated
                // as active.
                return true;
            }

            
        }

        /// <summary>
        /// Maps a port number to its channel type. The ranges are 1 to 19 for serial, 228 to 244
        /// for ethernet (index = port - 227, so 228 is index 1), and 132 to 228 for FTDI. Any other
        /// number is logged as fatal and throws ArgumentException.
        /// </summary>
        public static CommsChannelType GetPortType(uint port)
        {
            //COM ports in the range COM1 (1) - COM19 (19), inclusive, are all physical serial ports
            if (port >= 1 && port <= 19)
                return CommsChannelType.Serial;

            //IP devices in the range Port 1 (228) - Port 17 (244), inclusive, are all ethernet
            if (port >= 228 && port <= 244)
            {
                //Get the actual communications channel type from the generated Etherface properties
                CommsChannelType portType = EthernetInterfaces.GetPortType(Convert.ToInt32(port - 227));

                //A modem channel might be some other communications Device
                if (portType == CommsChannelType.Modem && GetTcpDeviceType(port) == (int)CommsChannelType.Modem)
                    return CommsChannelType.Interlogix;

                // Port 228 returns here as ethernet, because the FTDI check below is only reached
                // for ports that fall outside 228 to 244.
                return portType;
            }
            if (port >= 132 && port <= 228)
                return CommsChannelType.FTDI;

            _logger.FatalFormat("Invalid port number {0} found whilst trying to get CommsChannelProperties from a port!", port);
            throw new ArgumentException("Invalid Port Number " + port);
        }

        private static int GetTcpDeviceType(uint port)
        {
            return EthernetInterfaces.GetDeviceType(Convert.ToInt32(port - 227));
        }


        public static bool DialOnStartup(uint port)
        {
            // 0x13 is 19, so this is the serial range 1 to 19, and serial ports always dial on
            // startup.
            if (port >= 0x00000001 && port <= 0x00000013) // portNum is in the range COM1 (1) - COM19 (19), inclusive.
            {
                return true;
            }

            string keyString;

            if (port >= 228)
            {
                if (port <= 244) // portNum is in the ethernet range.
                {
                    keyString = string.Format(CultureInfo.InvariantCulture, "{0}\\Ethernet\\Port{1}", RegistryFunctions.GetRegistryKey("Zalleren.Net2\\Common\\Communications"), (port - 227).ToString(CultureInfo.InvariantCulture));
                    RegistryKey ethernetPort = Registry.LocalMachine.OpenSubKey(keyString);
                    
                    if (ethernetPort != null)
                    {
                        // ChannelType must be present and hold an integer. A missing value throws
                        // NullReferenceException, and non-numeric text throws FormatException.
                        CommsChannelType chnType = (CommsChannelType)int.Parse(ethernetPort.GetValue("ChannelType").ToString(), CultureInfo.InvariantCulture);
                        return (chnType == CommsChannelType.Modem || chnType == CommsChannelType.TCPLine);
                    }
                    else //first use, so not registry keys yet.
                    {
                        // When no registry key exists, the type from EthernetInterfaces is used
                        // instead. Only Modem dials on startup in this case, while with a key
                        // TCPLine dials as well.
                        CommsChannelType portType = EthernetInterfaces.GetPortType(Convert.ToInt32(port - 227));
                        return (portType == CommsChannelType.Modem);
                    }
                }
            }
            // Ports above 244 reach this test and fail it, so they throw below.
            if (port >= 132 && port <= 228)
            {
                //portNum is in the range Port 1 (132) - Port 97 (228), inclusive.
                return true;
            }

            _logger.FatalFormat("Invalid port number {0} found whilst trying to get CommsChannelProperties from a port!", port);
            throw new ArgumentException("Invalid port number: " + port.ToString());
        }

        public static uint AcceptableNumberCorruptedMsgs
        {
            get
            {
                // The value is read as an int and cast to uint, so a negative stored number
                // becomes a very large limit.
                return (uint)RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey("Zalleren.Net2.Common\\Communications\\d750db0b-83d2-49bd-b388-95e61efbfdf8"), "Value");
            }
        }
        #endregion Methods
    }
}
