/*
 * Holds the settings of one comms port, all loaded by the constructor. Every port starts with
 * CommPort equal to its number, Active true, a 5000 ms reopen delay and the channel type from
 * Settings. Ports numbered 228 or higher that EthernetInterfaces reports as TCP then take their
 * address, remote port, MAC, gateway, firmware, name, active state, latency and event download
 * flag from that interface. Other ports leave those strings null, DownloadEvents false and the
 * latency 0. Port, Active, PortType, CommPort and the remote endpoint can be changed later; the
 * rest can only be read.
 */
using System.Net.Sockets;
using log4net;
using System.Reflection;

namespace Zalleren.Net2.CommsServer
{
    public class PortSettings
    {
        #region Private Fields

        private CommsChannelType _portType;
        private string _remoteAddress;
        private uint _remotePort;
        /// <summary>
        /// Readonly, so only the constructor can set it; it stays null unless the port is a TCP
        /// ethernet port.
        /// </summary>
        private readonly string _macAddress;
        private readonly string _gatewayAddress;
        private readonly string _firmwareVersion;
        /// <summary>
        /// Starts equal to _port, but each has its own setter, so changing Port later does not
        /// change CommPort.
        /// </summary>
        private uint _commPort;
        private bool _active;
        private uint _port;
        private string _name;
        private bool _downloadEvents;
        int _networkDelayCoefficientMs;
        /// <summary>
        /// Has no setter, so every instance keeps PORT_REOPEN_DELAY_MS.
        /// </summary>
        int _portReopenDelay;

        #endregion

        /// <summary>Wait before a failed port is opened again.</summary>
        private const int PORT_REOPEN_DELAY_MS = 5000;

        /// <summary>
        /// Loads the settings of a port: COM ports 1 to 19 are the serial port of that number, and
        /// ethernet ports 228 to 244 take their device's details (virtual port = port - 227).
        /// </summary>
        public PortSettings(uint port)
        {
            _port = port;
            _commPort = port;
            _active = true;
            _portType = Settings.GetPortType(port);
            _portReopenDelay = PORT_REOPEN_DELAY_MS;

            // Example: port 230 gives virtual port 3. Below 228 the result is zero or negative,
            // but the port >= 228 test comes first and short-circuits, so IsTcpPort never sees it.
            int virtualPort = (int)port - 227;
            // A port of 228 or more that is not reported as TCP keeps the defaults set above.
            if (port >= 228 && EthernetInterfaces.IsTcpPort(virtualPort))
            {
                _remoteAddress = EthernetInterfaces.GetRemoteAddress(virtualPort);
                _remotePort = EthernetInterfaces.GetRemotePort(virtualPort);
                _macAddress = EthernetInterfaces.GetMacAddress(virtualPort);
                _gatewayAddress = EthernetInterfaces.GetGatewayAddress(virtualPort);
                _firmwareVersion = EthernetInterfaces.GetFirmwareVersion(virtualPort);
                _name = EthernetInterfaces.GetDeviceName(virtualPort);
                // Replaces the default of true, so an ethernet port can be created inactive.
                _active = EthernetInterfaces.GetActiveState(virtualPort);
                _networkDelayCoefficientMs = EthernetInterfaces.GetNetworkLatency(virtualPort);
                _downloadEvents = EthernetInterfaces.GetDownloadEvents(virtualPort);
            }
        }

        #region Attributes

        public int PortReopenDelay => _portReopenDelay;

        public int NetworkDelayCoefficientMs => _networkDelayCoefficientMs;

        /// <summary>
        /// Setting Port does not reload any of the other settings.
        /// </summary>
        public uint Port
        {
            get { return _port; }

            set
            {
                _port = value;
            }
        }
        
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
            }
        }

        public CommsChannelType PortType
        {
            get { return _portType; }
            set { _portType = value; }
        }
       
        public uint CommPort
        {
            get { return _commPort; }
            set { _commPort = value; }
        }
                    
        public string RemoteAddress
        {
            get { return _remoteAddress; }
            set { _remoteAddress = value; }
        }
        
        public uint RemotePort
        {
            get { return _remotePort; }
            set { _remotePort = value; }
        }
        
        public string MACAddress
        {
            get { return _macAddress; }
        }      

        public bool DownloadEvents
        {
            get { return _downloadEvents; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string GatewayAddress
        {
            get { return _gatewayAddress; }
        }

        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
        }
        #endregion Attributes

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
