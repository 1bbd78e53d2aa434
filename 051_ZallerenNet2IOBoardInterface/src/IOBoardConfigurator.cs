/*
 * Drives one IO board through a configuration state machine. ConfiguratorHandler loops, calling
 * the handler for the current ConfigurationState and storing the state it returns. The loop stops
 * at CompletedSuccessfully, Error or Aborted, when an abort is requested, or when the application
 * is shutting down. A normal run checks that the board answers over TCP and reads its system
 * information and IP settings. When the settings differ from the configured ones, it sends new
 * settings over UDP and waits for the board to come back. It then updates the shared key, updates
 * firmware when forced or below the revision threshold, sets heartbeat options and configures
 * inputs and outputs. Two per-run counters limit how often the TCP check and the IP-settings step
 * can recover before Error, and AbortRequest sets a volatile flag, then polls the state until the
 * handler reaches an end state.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Net.NetworkInformation;
using log4net;
using Zalleren.Net2.Hardware;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.IOBoardInterface
{
    public class IOBoardConfigurator
    {
        /// <summary>
        /// One logger for the class, named after the declaring type, shared by every configurator
        /// instance.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The board being configured; handlers read its configured DHCP flag, static address,
        /// gateway and subnet from it, and write the detected values back to it and to the
        /// database.
        /// </summary>
        private readonly IOBoard _iob;
        /// <summary>
        /// Assigned from the address that answered a successful TCP check, either in the
        /// accessibility check or while waiting for a static device, and parsed in the heartbeat
        /// step as the notify address. It stays null until one of those checks succeeds.
        /// </summary>
        private string UseThisAddressForHeartbeat;
        /// <summary>
        /// Post-incremented on each entry to the IP-settings step; only the entry that reads 0
        /// sends settings, so a second entry in the same run ends in Error.
        /// </summary>
        private int _deviceSetIpConfigCounter;
        /// <summary>
        /// Same pattern for TCP failures: the first failure in a run recovers by waiting or
        /// resending settings, and any later one ends in Error.
        /// </summary>
        private int _deviceInaccessibleCounter;
        /// <summary>
        /// When true, firmware is written even if the version meets the threshold; it is cleared
        /// after one update attempt.
        /// </summary>
        private bool _updateFirmware;
        /// <summary>
        /// Written by AbortRequest and read between steps by the handler loop and inside the
        /// IP-settings loop; volatile so the running loop sees a write made from another thread.
        /// </summary>
        private volatile bool _abortRequested = false;

        /// <summary>
        /// Error, Aborted and CompletedSuccessfully end the handler loop; each other value selects
        /// the handler run on the next pass.
        /// </summary>
        public enum ConfigurationState
        {
               Start = 0,
               CheckingDeviceIsAccessibleViaTcp = 1,
               ReadingIOBoardSystemInformation = 2,
               SettingIPConfiguration = 3,
               UpdatingKeyIfRequired = 4,
               UpdatingFirmwareIfRequired = 5,
               WaitingForDhcpOrApipaDeviceToComeBackOnline = 6,
               WaitingForStaticDeviceToComeBackOnline = 7,
               ConfiguringHeartbeats = 8,
               ConfiguringInputsOutputs = 9,
               CompletedSuccessfully = 10,
               Error = 11,
               Aborted =12,
        }

        /// <summary>
        /// The default value 0 is Start, so the field already holds Start before the constructor
        /// runs.
        /// </summary>
        private ConfigurationState _configState;
        /// <summary>
        /// Every assignment is logged; the handler assigns the returned state on every pass, so the
        /// log shows one line per step.
        /// </summary>
        private ConfigurationState ConfigState
        {
            get { return _configState; }
            set
            {
                if (_configState != value)
                {
                    _logger.InfoFormat("Changing state from {0} to {1}", _configState, value);
                    _configState = value;
                }
                else
                {
                    // Reached when the constructor sets Start on a new instance, because the field
                    // already defaults to Start.
                    _logger.InfoFormat("State is unchanged at {0}", _configState);
                }
            }
        }

        #region Constructor

        /// <summary>
        /// Takes the board to configure and whether to force a firmware update; no board I/O
        /// happens until ConfiguratorHandler is called.
        /// </summary>
        public IOBoardConfigurator(IOBoard ioboard, bool updateFirmware)
        {
            _iob = ioboard;
            _updateFirmware = updateFirmware;
            ConfigState = ConfigurationState.Start;
        }

        #endregion Constructor

        /// <summary>
        /// While this function sets the abort flag to true, the system may be waiting on an external object for a response
        /// meaning that the abort will not occur until the response is returned or more likely, times out.
        /// </summary>
        public void AbortRequest()
        {
            _logger.InfoFormat("Abort requested for device: {0}", _iob.MacAddress.FormattedValue);
            // The flag is set first so the handler loop and any step polling it can stop; the
            // method then blocks until the handler publishes an end state.
            _abortRequested = true;

            // Polls once a second and returns when the state is Error, Aborted or
            // CompletedSuccessfully; after an abort the handler sets Aborted, which ends this
            // wait.
            while (ConfigState != ConfigurationState.Error)
            {
                if (ConfigState == ConfigurationState.Aborted || ConfigState == ConfigurationState.CompletedSuccessfully)
                {
                    _logger.InfoFormat("All tasks are complete for {0}. The device is currently accessible", _iob.MacAddress.FormattedValue);
                    break;
                }

                Console.WriteLine("Waiting for execution to abort, currently {0}", ConfigState);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Runs the whole configuration on the calling thread and returns only when the state
        /// machine stops. markAsConfiguring first flags the board as requiring configuration in the
        /// database; HandleCompletedSuccessfully clears that flag, while an Error or Aborted end
        /// leaves it set.
        /// </summary>
        public void ConfiguratorHandler(bool markAsConfiguring)
        {
            try
            {
                // Reset per run so a repeated call gets a fresh retry allowance; the state itself
                // is not reset, so a second call continues from whatever state the first left.
                _deviceSetIpConfigCounter = 0;
                _deviceInaccessibleCounter = 0;                

                if (markAsConfiguring)
                {
                    _iob.SetRequiresConfigInDatabase(true); // Configuration is starting, mark as configuring
                }
                
                // One handler runs per pass; end states, the abort flag and application shutdown
                // are checked only between passes, so a step already running finishes before the
                // loop sees them.
                while (true)
                {
                    if (ConfigState == ConfigurationState.CompletedSuccessfully || ConfigState == ConfigurationState.Error ||
                        ConfigState == ConfigurationState.Aborted || _abortRequested || Zalleren.Net2.Utils.App.ShuttingDown)
                    {
                        break;
                    }

                    _logger.InfoFormat("State Machine State: {0}", ConfigState);
                    
                    // An exception from any handler is logged and turned into Error through
                    // HandleError, which records a comms incident; the next pass then leaves the
                    // loop.
                    try
                    {
                        switch (ConfigState)
                        {
                            case ConfigurationState.Start:
                                ConfigState = HandleStart();
                                break;

                            case ConfigurationState.CheckingDeviceIsAccessibleViaTcp:
                                ConfigState = HandleCheckingDeviceIsAccessibleViaTcp();
                                break;

                            case ConfigurationState.ReadingIOBoardSystemInformation:
                                ConfigState = HandleReadingIOBoardSystemInformation();
                                break;

                            case ConfigurationState.SettingIPConfiguration:
                                ConfigState = HandleSettingIPConfiguration();
                                break;

                            case ConfigurationState.UpdatingKeyIfRequired:
                                ConfigState = HandleUpdatingKeyIfRequired();
                                break;

                            case ConfigurationState.UpdatingFirmwareIfRequired:
                                ConfigState = HandleUpdatingFirmwareIfRequired();
                                break;

                            case ConfigurationState.ConfiguringHeartbeats:
                                ConfigState = HandleConfiguringHeartbeat();
                                break;

                            case ConfigurationState.WaitingForDhcpOrApipaDeviceToComeBackOnline:
                                ConfigState = HandleWaitingForDhcpOrApipaDeviceToComeBackOnline();
                                break;

                            case ConfigurationState.WaitingForStaticDeviceToComeBackOnline:
                                ConfigState = HandleWaitingForStaticDeviceToComeBackOnline();
                                break;


                            case ConfigurationState.ConfiguringInputsOutputs:
                                ConfigState = HandleConfiguringInputsOutputs();
                                break;

                            // End states break out before the switch, so this is reached only for
                            // a value outside the enum; the exception lands in the catch below and
                            // becomes Error.
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Exception when handling configuration state machine. ", e);
                        ConfigState = HandleError();
                    }
                }

                // With no abort pending, an end state gets its closing database updates here.
                if (_abortRequested == false)
                {
                    if (ConfigState == ConfigurationState.CompletedSuccessfully)
                    {
                        HandleCompletedSuccessfully();
                    }
                    else if (ConfigState == ConfigurationState.Error)
                    {
                        // Records the comms incident status for every run that ends in Error,
                        // including runs where a handler returned Error instead of throwing; after
                        // a thrown exception the status is written once in the loop and again
                        // here.
                        HandleError();                       
                    }
                    else
                    {
                        // Reached when the loop stopped because the application is shutting down
                        // while a step was still pending.
                        _logger.ErrorFormat("Device is in weird state: {0} state: {1}", _iob.MacAddress.FormattedValue, ConfigState);
                    }
                }
                else
                {
                    _logger.InfoFormat("IOBoardConfigurator Handler aborting for signal Abort for: {0} state: {1}", _iob.MacAddress.FormattedValue, ConfigState);

                    // Publishing Aborted releases AbortRequest. The abort is checked first, so a
                    // run that had already completed when the flag was set is also reported as
                    // Aborted and skips HandleCompletedSuccessfully.
                    ConfigState = ConfigurationState.Aborted;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Exception whilst handling configuration for: " + _iob.MacAddress.FormattedValue, e);
            }
        }

        /// <summary>
        /// Points the board's heartbeats at the address that answered the last TCP check, using the
        /// server heartbeat port and rate constants, and writes options only when they differ.
        /// </summary>
        private ConfigurationState HandleConfiguringHeartbeat()
        {
            ConfigurationState returnValue;
            _logger.Info("Configuring Heartbeats");
            
            // The read fills the board's NotifyIPAddress, Port and HeartbeatRate used in the
            // comparison below; its result is only logged, and after a failed read the comparison
            // uses whatever those properties hold.
            if (_iob.GetHeartbeatOptions())
            {
                _logger.InfoFormat("Device: {0} has Heartbeat - NotifyIP {1} Port {2} Rate {3}", _iob.MacAddress.FormattedValue, _iob.NotifyIPAddress, _iob.Port, _iob.HeartbeatRate);
            }
            else
            {
                _logger.InfoFormat("Failed to read heartbeat for {0} trying again", _iob.MacAddress.FormattedValue);
            }

            try
            {
                // Lets work out what we should set in the hardware
                IPAddress netServerAddress = IPAddress.Parse(UseThisAddressForHeartbeat);

                // Every route here passes through ReadingIOBoardSystemInformation, which is
                // entered only after a successful TCP check assigned UseThisAddressForHeartbeat; a
                // null or unparsable value throws in the parse above and gives Error. One
                // mismatch, such as the right address and port with a different rate, or no notify
                // address at all, rewrites all three options.
                if (_iob.NotifyIPAddress == null ||
                    false == netServerAddress.Equals(_iob.NotifyIPAddress) ||
                    HardwareConstants.NET2_SERVER_HEARTBEAT_PORT != _iob.Port ||
                    HardwareConstants.HEARTBEAT_RATE != _iob.HeartbeatRate)
                {
                    // Status moves to INITIALISING only when the options are actually rewritten.
                    _iob.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.INITIALISING);
                    _iob.SetHeartbeatOptions(netServerAddress, HardwareConstants.NET2_SERVER_HEARTBEAT_PORT, HardwareConstants.HEARTBEAT_RATE);
                }

                // Reached whether or not anything was written.
                returnValue = ConfigurationState.ConfiguringInputsOutputs;
            }
            catch (Exception e)
            {
                _logger.Error("Exception whilst configuring heartbeat", e);
                returnValue = ConfigurationState.Error;
            }

            _logger.InfoFormat("Handle configuring heartbeats returning: {0}", returnValue);
            return returnValue;
        }

        /// <summary>
        /// Checks the board at its configured static address after new settings or firmware, and
        /// decides whether it came back with exactly the static settings asked for.
        /// </summary>
        private ConfigurationState HandleWaitingForStaticDeviceToComeBackOnline()
        {
             ConfigurationState returnValue;
             _logger.Info("Waiting for device to come back on line");

            try
            {
                // When the configured static address equals IP.PLAIN_IP, the other steps route to
                // the DHCP/APIPA wait instead, so there is no static address to wait on here and
                // the step ends in Error.
                if (_iob.StaticIPAddress.ToString().Equals(IP.PLAIN_IP))
                {
                    _logger.Warn("IP Configuration Failover timeout occured, vital for the client to come back");
                    returnValue = ConfigurationState.Error;
                }
                else
                {
                    string liveIpAddressUsed;

                    // _abortRequested is passed by ref, so the callee works on the field itself
                    // rather than on a value copied now.
                    bool success = HwiTcpMessage.IsDeviceAccessible(_iob.StaticIPAddress, out liveIpAddressUsed, 2000, 10, ref _abortRequested);

                    if (success)
                    {
                        // The address that answered is kept for the heartbeat step, which parses
                        // it as the address the board should notify. The field belongs to this
                        // configurator instance only.
                        UseThisAddressForHeartbeat = liveIpAddressUsed;
                        // Later calls to the board go to the static address that just answered.
                        _iob.IPAddress = _iob.StaticIPAddress;

                        // Empty system information counts as a failed read and ends in Error
                        // rather than retrying.
                        if (!string.IsNullOrEmpty(_iob.GetSystemInformation()))
                        {
                            DeviceV4IPInfo ipInfo = _iob.ReadIPSettings();

                            if (ipInfo.DHCPEnabled == false)
                            {
                                // All six must match: the address, gateway and subnet in use, and
                                // the static values stored on the board. A full match goes back to
                                // ReadingIOBoardSystemInformation, which finds the same match and
                                // moves on to the key step. Any mismatch goes to
                                // SettingIPConfiguration, which ends in Error if settings were
                                // already sent this run.
                                if (ipInfo.IpAddress.Equals(_iob.StaticIPAddress) &&
                                    ipInfo.Gateway.Equals(_iob.StaticGateway) &&
                                    ipInfo.Subnet.Equals(_iob.StaticSubnet) &&

                                    ipInfo.StaticIpAddress.Equals(_iob.StaticIPAddress) &&
                                    ipInfo.StaticSubnet.Equals(_iob.StaticSubnet) &&
                                    ipInfo.StaticGateway.Equals(_iob.StaticGateway))
                                {
                                    returnValue = ConfigurationState.ReadingIOBoardSystemInformation;
                                }
                                else
                                {
                                    _logger.ErrorFormat("Station unit DHCP enabled when we expected static. S: {0} {1} {2} D: {3} {4} {5} DS-DS: {6} {7} {8} {9}",
                                        _iob.StaticIPAddress,
                                        _iob.StaticGateway,
                                        _iob.StaticSubnet,
                                        ipInfo.IpAddress,
                                        ipInfo.Gateway,
                                        ipInfo.Subnet,
                                        ipInfo.StaticIpAddress,
                                        ipInfo.StaticSubnet,
                                        ipInfo.StaticGateway,
                                        ipInfo.DHCPEnabled);

                                    returnValue = ConfigurationState.SettingIPConfiguration;
                                }

                                // In both outcomes the addresses the board reports in use are
                                // copied to the board object and saved.
                                _iob.IPAddress = ipInfo.IpAddress;
                                _iob.Gateway = ipInfo.Gateway;
                                _iob.Subnet = ipInfo.Subnet;
                                _iob.SaveCurrentIPAddrsToDb();
                            }
                            else if (_iob.DHCPEnabled == false)
                            {
                                // The board runs DHCP while configured as static, so settings are
                                // sent again, subject to the one-attempt limit.
                                returnValue = ConfigurationState.SettingIPConfiguration;
                            }
                            else
                            {
                                _logger.Error("Device reports DHCP enabled while waiting for its static address");
                                returnValue = ConfigurationState.Error;
                            }
                        }
                        else
                        {
                            _logger.Error("Failed to read system information whilst waiting for static device");
                            returnValue = ConfigurationState.Error;
                        }
                    }
                    else
                    {
                        // UNREACHABLE is saved before Error; the closing HandleError call then
                        // overwrites it with COMMS_INCIDENT.
                        _iob.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.UNREACHABLE);
                        returnValue = ConfigurationState.Error;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Waiting for static IP device to come back on line generated exception", e);
                returnValue = ConfigurationState.Error;                
            }

            _logger.InfoFormat("Waiting for static IP device to come back on line is returning: {0}", returnValue);
            
            return returnValue;
        }

        /// <summary>
        /// Reads the board and decides whether its live IP settings already match the
        /// configuration: a match goes to the key step, anything else to SettingIPConfiguration.
        /// The while (true) runs once and only serves as a block to break out of with the chosen
        /// state.
        /// </summary>
        private ConfigurationState HandleReadingIOBoardSystemInformation()
        {
            _logger.Info("Reading ACU");
            ConfigurationState retValue;

            try
            {
                _iob.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.READING_IOBOARD_INFO);
                       
                while (true)
                {
                    // Empty system information is treated as a failed read; heartbeat options are
                    // read only to log them, and settings are sent again.
                    if (string.IsNullOrEmpty(_iob.GetSystemInformation()))
                    {
                        if (_iob.GetHeartbeatOptions())
                        {
                            _logger.InfoFormat("Device: {0} has Heartbeat - NotifyIP {1} Port {2} Rate {3}", _iob.MacAddress.FormattedValue, _iob.NotifyIPAddress, _iob.Port, _iob.HeartbeatRate);
                        }
                        else
                        {
                            _logger.InfoFormat("Failed to read heartbeat for {0}", _iob.MacAddress.FormattedValue);
                        }

                        retValue = ConfigurationState.SettingIPConfiguration;
                        break;
                    }

                    DeviceV4IPInfo detectedIpSettings = _iob.ReadIPSettings();

                    // Configured for DHCP: accepted as soon as the board reports DHCP too,
                    // whatever address it got, and that address is taken as current. A board
                    // running static is sent settings instead.
                    if (true == _iob.DHCPEnabled)
                    {
                        if (true == detectedIpSettings.DHCPEnabled)
                        {
                            _iob.IPAddress = detectedIpSettings.IpAddress;
                            _iob.Gateway = detectedIpSettings.Gateway;
                            _iob.Subnet = detectedIpSettings.Subnet;
                            // GetAESKeyHash is called on each path that leads to the key step, so
                            // it runs before HandleUpdatingKeyIfRequired.
                            _iob.GetAESKeyHash();

                            retValue = ConfigurationState.UpdatingKeyIfRequired;
                            break;
                        }

                        retValue = ConfigurationState.SettingIPConfiguration;
                        break;
                    }

                    // Check if the device is already configured, this handles some cases where the device is already ok.
                    // i.e. Static IP entered, DHCP disabled plus static settings was correctly applied on device
                    if(detectedIpSettings.IpAddress.Equals(_iob.StaticIPAddress) && 
                        detectedIpSettings.Gateway.Equals(_iob.StaticGateway) && 
                        detectedIpSettings.Subnet.Equals(_iob.StaticSubnet) &&

                        detectedIpSettings.StaticIpAddress.Equals(_iob.StaticIPAddress)  &&
                        detectedIpSettings.StaticSubnet.Equals(_iob.StaticSubnet) &&
                        detectedIpSettings.StaticGateway.Equals(_iob.StaticGateway))  
                    {
                        _iob.GetAESKeyHash();
                        retValue = ConfigurationState.UpdatingKeyIfRequired;
                        break;
                    }
                    
                    // A configured static address equal to IP.PLAIN_IP, with the board on an APIPA
                    // address, counts as configured. A board reporting 169.254.x.y with x inside
                    // the device range goes on to the key step without new settings.
                    if (_iob.StaticIPAddress.ToString().Equals(IP.PLAIN_IP) &&
                        IsAddressInApipaRange(detectedIpSettings.IpAddress))
                    {
                        _iob.GetAESKeyHash();
                        retValue = ConfigurationState.UpdatingKeyIfRequired;
                        break;
                    }

                    retValue = ConfigurationState.SettingIPConfiguration; break;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Handle Reading IOBoard System Information", e);
                retValue = ConfigurationState.Error;
            }

            _logger.InfoFormat("Returning from Reading ACU {0}", retValue);
            return retValue;
        }

        static bool IsAddressInApipaRange(IPAddress address)
        {
            bool retVal = false;

            try
            {
                var match = Regex.Match(address.ToString(), @"(\d+)\.(\d+)\.(\d+)\.(\d+)");

                if ("169" == match.Groups[1].ToString() && "254" == match.Groups[2].ToString())
                {
                    int x = int.Parse(match.Groups[3].ToString());

                    if (x >= (int)HardwareConstants.DEVICE_APIPA_RANGE_RAW_X.FIRST_BYTE &&
                        x <= (int)HardwareConstants.DEVICE_APIPA_RANGE_RAW_X.LAST_BYTE)
                    {
                        retVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Exception whilst checking for apipa range", e);
            }

            return retVal;
        }


        /// <summary>
        /// Waits for the board, found by MAC address, to reappear after new settings or firmware,
        /// then picks the next step from the settings it reports. On success the detected address,
        /// gateway and subnet are saved before any decision, so the board object holds the address
        /// it came back on.
        /// </summary>
        private ConfigurationState HandleWaitingForDhcpOrApipaDeviceToComeBackOnline()
        {
            ConfigurationState returnValue;
            _logger.Info("Waiting for Device To Come Back On Line");

            // We want to wait for the device to come back online and pick up its IP address from DHCP.
            // We will poll the local IP address using the MAC ADDRESS.
            
            try
            {
                DetectResponseRecord detectedIoBoardIp;

                bool isAcuBack = IOBoardDetector.WaitForAcuToComeBackOnline(_iob.MacAddress, 5, out detectedIoBoardIp);

                // A board that does not reappear ends in Error; there is no retry in this step.
                if (!isAcuBack)
                {
                    returnValue = ConfigurationState.Error;
                }
                else
                {
                    _iob.IPAddress = detectedIoBoardIp.IpInfo.IpAddress;
                    _iob.Gateway = detectedIoBoardIp.IpInfo.Gateway;
                    _iob.Subnet = detectedIoBoardIp.IpInfo.Subnet;
                    _iob.SaveCurrentIPAddrsToDb();

                    // Configured DHCP needs the board on DHCP. Configured static needs DHCP off
                    // and either the exact static address, gateway and subnet, or an APIPA address
                    // when the configured static address is IP.PLAIN_IP. Boards that pass go back
                    // to the TCP check, where a failure after an earlier one in this run ends in
                    // Error.
                    if (_iob.DHCPEnabled)
                    {
                        if (detectedIoBoardIp.DhcpEnabled)
                        {
                            returnValue = ConfigurationState.CheckingDeviceIsAccessibleViaTcp;
                        }
                        else
                        {
                            returnValue = ConfigurationState.SettingIPConfiguration;
                        }
                    }
                    else if (detectedIoBoardIp.DhcpEnabled == true)
                    {
                        returnValue = ConfigurationState.SettingIPConfiguration;
                    }
                    else if ((detectedIoBoardIp.IpInfo.IpAddress.Equals(_iob.StaticIPAddress) &&
                              detectedIoBoardIp.IpInfo.Gateway.Equals(_iob.StaticGateway) &&
                              detectedIoBoardIp.IpInfo.Subnet.Equals(_iob.StaticSubnet)) ||
                             (IsAddressInApipaRange(detectedIoBoardIp.IpInfo.IpAddress) == true &&
                              _iob.StaticIPAddress.ToString().Equals(IP.PLAIN_IP) == true))
                    {
                        returnValue = ConfigurationState.CheckingDeviceIsAccessibleViaTcp;
                    }
                    else
                    {
                        returnValue = ConfigurationState.SettingIPConfiguration;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Waiting for device to come back online", e);
                returnValue = ConfigurationState.Error;
            }

            _logger.InfoFormat("Returning from Waiting for Device To Come Back On Line {0}", returnValue);
            
            return returnValue;
        }

        /// <summary>
        /// Closes a successful run: clears the requires-configuration flag, saves INITIALISING
        /// status and resets the board's offline timeout.
        /// </summary>
        private void HandleCompletedSuccessfully()
        {
            _iob.SetRequiresConfigInDatabase(false); // Configuration has finished, mark as complete

            _iob.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.INITIALISING);

            _logger.InfoFormat("IOBoard configurator successfully handling for {0}", _iob.MacAddress.FormattedValue);

            _iob.ResetOfflineTimeout();
        }

        /// <summary>
        /// Saves COMMS_INCIDENT and returns Error so the result can be assigned straight to
        /// ConfigState.
        /// </summary>
        private ConfigurationState HandleError()
        {
            _iob.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.COMMS_INCIDENT);
            return ConfigurationState.Error;
        }

        private ConfigurationState HandleStart()
        {
            _logger.InfoFormat("Starting for {0}", _iob.MacAddress.FormattedValue);
            // Every run begins with the TCP check.
            return ConfigurationState.CheckingDeviceIsAccessibleViaTcp;
        }

        /// <summary>
        /// Checks the board at its current IPAddress over TCP. On success it stores the answering
        /// address for the heartbeat step and goes on to read the board.
        /// </summary>
        private ConfigurationState HandleCheckingDeviceIsAccessibleViaTcp()
        {
            _logger.Info("Checking device is accessible via TCP");
            ConfigurationState returnValue;

            try
            {
                string ipAddressThatWorked;
                bool success = HwiTcpMessage.IsDeviceAccessible(_iob.IPAddress, out ipAddressThatWorked, 2000, 5, ref _abortRequested);

                if (success)
                {
                    UseThisAddressForHeartbeat = ipAddressThatWorked;
                    returnValue = ConfigurationState.ReadingIOBoardSystemInformation;
                }
                else
                {
                    // Post-increment: the first failure reads 0 and recovers, and a later failure
                    // in the same run ends in Error. A board on DHCP, or one whose configured
                    // static address equals IP.PLAIN_IP, is waited for by MAC; a board with a real
                    // static address is sent settings again.
                    int counter = _deviceInaccessibleCounter++;                    

                    if (counter < 1)
                    {
                        if (_iob.DHCPEnabled || _iob.StaticIPAddress.ToString().Equals(IP.PLAIN_IP))
                        {
                            returnValue = ConfigurationState.WaitingForDhcpOrApipaDeviceToComeBackOnline;
                        }
                        else
                        {
                            returnValue = ConfigurationState.SettingIPConfiguration;
                        }
                    }
                    else
                    {
                        returnValue = ConfigurationState.Error;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Checking device is accessible via TCP", e);
                returnValue = ConfigurationState.Error;
            }

            _logger.InfoFormat("Returning from Checking device is accessible via TCP {0}", returnValue);
            return returnValue;
        }

        /// <summary>
        /// Sends the configured DHCP flag, static address, subnet and gateway over UDP, at most
        /// once per run, then picks the wait step that matches the configuration.
        /// </summary>
        private ConfigurationState HandleSettingIPConfiguration()
        {
            _logger.Info("Setting Network Configuration");

            string[] sharedKeys;
            ConfigurationState returnValue;

            try            
            {
                int deviceSetConfigCounter = _deviceSetIpConfigCounter++;
                
                if (deviceSetConfigCounter < 1)
                {
                    // Settings go out under every cached shared key, five times each, so three
                    // keys give fifteen sends. An empty list sends nothing but still pauses and
                    // moves on.
                    sharedKeys = RemoteSharedKey.CachedAllSharedKeys; // retrieve the list of all shared keys we have distributed

                    // Now set the configuration of the IP settings ready for the customer.
                    _iob.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.READING_IOBOARD_INFO);

                    foreach (string sharedKey in sharedKeys)
                    {
                        // The abort flag is checked before each key; returning Aborted skips the
                        // pause, and the handler loop then stops on the flag.
                        if (_abortRequested)
                        {
                            return ConfigurationState.Aborted;
                        }

                        for (int replayCount = 0; replayCount < 5; replayCount++)
                        {
                            _iob.SetIPSettingsUDP(_iob.DHCPEnabled, _iob.StaticIPAddress, _iob.StaticSubnet, _iob.StaticGateway, sharedKey);
                        }
                    }
                      
                    // The pause comes once, after all sends, not between them.
                    App.SafeSleep((HardwareConstants.WAIT_TIME_IOBOARD_REPLY_MILLISECONDS));

                    // Only a configured static address other than IP.PLAIN_IP, with DHCP off, is
                    // waited for at that address.
                    if (_iob.DHCPEnabled == false && _iob.StaticIPAddress.ToString() != IP.PLAIN_IP)
                    {
                        returnValue = ConfigurationState.WaitingForStaticDeviceToComeBackOnline;
                    }
                    else
                    {
                        returnValue = ConfigurationState.WaitingForDhcpOrApipaDeviceToComeBackOnline;
                    }
                }
                else
                {
                    _logger.Info("Setting Network Configuration breached max number of attempts");
                    returnValue = ConfigurationState.Error;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Set network device configuration", e);
                returnValue = ConfigurationState.Error;
            }

            _logger.InfoFormat("Returning from Setting Network Configuration {0}", returnValue);
            return returnValue;
        }

        private ConfigurationState HandleUpdatingKeyIfRequired()
        {
            _logger.Info("Updating Key If Required");
            
            ConfigurationState returnValue;

            try
            {
                // A maximum ID of zero or below skips straight to the firmware step; the while
                // (true) runs once.
                int maxSharedKeyId = RemoteSharedKey.GetMaxSharedKeyID();

                while (true)
                {
                    if (maxSharedKeyId <= 0)
                    {
                        returnValue = ConfigurationState.UpdatingFirmwareIfRequired;
                        break;
                    }

                    _logger.InfoFormat("Setting IOBoard {0} current keys to being NET2_KEY_MAX", _iob.MacAddress.FormattedValue);

                    _iob.UpdateSharedKey();

                    // PreferedValue is reached through the RemoteSharedKey type, so it is shared
                    // by every configurator in the process, not just this board.
                    RemoteSharedKey.PreferedValue = RemoteSharedKey.GetMaxSharedKey(maxSharedKeyId);
                    _iob._sharedKeyID = maxSharedKeyId;

                    returnValue = ConfigurationState.UpdatingFirmwareIfRequired;
                    break;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Exception whilst updating key if required", e);
                returnValue = ConfigurationState.Error;
            }

            _logger.InfoFormat("Returning from Updating Key If Required {0}", returnValue);
            
            return returnValue;
        }

        /// <summary>
        /// Updates firmware when forced by the constructor flag or when the version is below the
        /// threshold for the board's PCB revision; otherwise it goes straight to heartbeats.
        /// </summary>
        private ConfigurationState HandleUpdatingFirmwareIfRequired()
        {
            bool updateOk = false;
            _logger.Info("Updating Firmware If Required");
            
            ConfigurationState returnValue;

            try
            {
                if (!_updateFirmware && !FirmwareUpdateRequired())
                {
                    returnValue = ConfigurationState.ConfiguringHeartbeats;
                }
                else
                {
                    // FIRMWARE_UPDATED is saved before the write starts; if the update fails, the
                    // closing HandleError replaces it with COMMS_INCIDENT.
                    _iob.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.FIRMWARE_UPDATED);

                    // Any revision other than PCB_REV1 takes the Rev2 image.
                    if (_iob.PCBRevision == IPDevice.PCB_REV1) 
                    {
                        updateOk = UpdateFirmwareRev1();
                    }
                    else
                    {
                        updateOk = UpdateFirmwareRev2();
                    }

                    // Cleared even after a failed update; a later pass through this state updates
                    // again only if FirmwareUpdateRequired still holds.
                    _updateFirmware = false; // Only update firmware once

                    if (updateOk == false)
                    {
                        returnValue = ConfigurationState.Error;
                    }
                    else if (_iob.DHCPEnabled == true || _iob.StaticIPAddress.ToString().Equals(IP.PLAIN_IP) == true)
                    {
                        returnValue = ConfigurationState.WaitingForDhcpOrApipaDeviceToComeBackOnline;
                    }
                    else
                    {
                        returnValue = ConfigurationState.WaitingForStaticDeviceToComeBackOnline;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Exception during firmware update", e);
                returnValue = ConfigurationState.Error;
            }

            _logger.InfoFormat("Returning from Updating Firmware If Required {0}", returnValue);
            return returnValue;
        }

        private bool FirmwareUpdateRequired()
        {
            // The dots are removed and the rest is read as one number, so "1.2.3" compares as 123.
            // A version that is not numeric throws, and the caller turns that into Error. A Rev1
            // board is checked only against the Rev1 threshold.
            if (_iob.PCBRevision == IPDevice.PCB_REV1)
            {
                return int.Parse(_iob.FirmwareVersion.Replace(".", "")) < IPDevice.REQUIRED_FIRMWARE_VERSION_REV1;
            }

            // Every revision other than PCB_REV1 is checked against the Rev2 threshold.
            return int.Parse(_iob.FirmwareVersion.Replace(".", "")) < IPDevice.REQUIRED_FIRMWARE_VERSION_REV2;
        }

        private bool UpdateFirmwareRev1()
        {
            // The registry base path and the image name are joined by plain concatenation, with no
            // separator added here.
            string filename = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(IOBoard.FIRMWARE_SECTION), IOBoard.FIRMWARE_BASE_PATH_KEY) + IOBoard.FIRMWARE_FILENAME_V1;

            _logger.InfoFormat("Updating firmware for device: {0} with img file: {1}", _iob.MacAddress.FormattedValue, filename);

            // Returns the board's update result; false becomes Error in the caller.
            return _iob.UpdateFirmwareImagesRev1(filename);
        }

        private bool UpdateFirmwareRev2()
        {
            // Same as Rev1 but with the Rev2 image name and update call.
            string filename = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(IOBoard.FIRMWARE_SECTION), IOBoard.FIRMWARE_BASE_PATH_KEY) + IOBoard.FIRMWARE_FILENAME_V2;

            _logger.InfoFormat("Updating firmware for device: {0} with img file: {1}", _iob.MacAddress.FormattedValue, filename);

            return _iob.UpdateFirmwareImagesRev2(filename);
        }

        /// <summary>
        /// Last step: configures the board's inputs and outputs, then saves all settings. The run
        /// completes only after both succeed, and an exception from either gives Error.
        /// </summary>
        private ConfigurationState HandleConfiguringInputsOutputs()
        {
            _logger.Info("Configuring Inputs Outputs");
            ConfigurationState returnValue;
           
            try
            {
                _iob.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.INITIALISING);
                
                _iob.ConfigureIO();
                _iob.SaveAllSettingsToDb();
                returnValue = ConfigurationState.CompletedSuccessfully;
            }
            catch (Exception e)
            {
                _logger.Error("Configuring Inputs and Outputs", e);
                returnValue = ConfigurationState.Error;
            }

            _logger.InfoFormat("Returning from Configuring Inputs Outputs {0}", returnValue);

            return returnValue;
        }
    }
}
