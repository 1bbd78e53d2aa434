/*
 * Wraps the first FTDI USB device whose description contains "RemotePoller" as a serial channel to
 * a poller. The constructor scans the connected devices by index and configures the first match.
 * Open then forwards the driver's data events through DataReceived, and Close detaches that
 * forwarding. A separate static monitor thread polls the FTDI device count every 500 ms and raises
 * PortAdded or PortRemoved when the count rises or falls, comparing against a shared previous
 * count that ResetMonitorCount can zero. The static events are raised with a null sender.
 */
using System;
using System.Reflection;
using System.Threading;
using log4net;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// The server end connection of a bespoke USB serial channel to a poller
    /// </summary>
    public class UsbSerialPort
    {
        /// <summary>
        /// Stays null when no matching device was found at construction; Open, Close, Dispose and
        /// IsOpen then do nothing or report false.
        /// </summary>
        private readonly Zalleren.IO.Ports.FtdiPort _usbPort;
        /// <summary>
        /// Matched as a substring, so any device description containing this text qualifies.
        /// </summary>
        private const string USB_PORT_DESCRIPTION = "RemotePoller";

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static Thread _monitorWorker;
        private static bool _runMonitor;
        /// <summary>
        /// Last count seen by the monitor, shared by all instances; it starts at zero, so the first
        /// poll with devices present raises PortAdded.
        /// </summary>
        private static int _previousFtdiCount;


        public event EventHandler DataReceived;
        public static event EventHandler PortAdded;
        public static event EventHandler PortRemoved;


        /// <summary>
        /// Start the serial port monitor to handle plug-in/un-plug events
        /// </summary>
        public static void StartMonitor()
        {
            _monitorWorker = null;
            _runMonitor = true;
            _monitorWorker = new Thread(PortMonitorWorker) { Name = "PortMonitor", IsBackground = true };
            _monitorWorker.Start();
        }


        public static void StopMonitor()
        {
            // The worker tests this flag only at the top of its loop, so it exits after finishing
            // its current poll and sleep of up to 500 ms.
            _runMonitor = false;
        }


        public static void ResetMonitorCount()
        {
            // The next poll then treats every connected device as new, so a count of 2 raises
            // PortAdded again.
            _previousFtdiCount = 0;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public UsbSerialPort()
        {
            if (Zalleren.IO.Ports.FtdiPort.FTDIDeviceConnected)
            {
                int deviceCount = Zalleren.IO.Ports.FtdiPort.FtdiDeviceCount;
                if (deviceCount > 0)
                {
                    _logger.DebugFormat("Found {0} FTDI USB devices connected", deviceCount);
                    for (int n = 0; n < deviceCount; n++)
                    {
                        // The description and serial are both looked up by the same index n. With
                        // device 0 "X" and device 1 "RemotePoller A", index 1 is chosen and the
                        // break stops the scan.
                        if (Zalleren.IO.Ports.FtdiPort.GetFtdiDeviceDescription(n).Contains(USB_PORT_DESCRIPTION))
                        {
                            _usbPort = new Zalleren.IO.Ports.FtdiPort
                            {
                                SerialNumber = Zalleren.IO.Ports.FtdiPort.GetFtdiDeviceSerial(n),
                                BaudRate = 460800,
                                DataBits = 8,
                                StopBits = System.IO.Ports.StopBits.One,
                                Handshake = System.IO.Ports.Handshake.None,
                                PortNumber = n
                            };

                            if (_usbPort == null)
                            {
                                throw new Exception();
                            }
                            break;
                        }
                    }
                }
            }
        }


        private static void RaisePortRemoved()
        {
            // Copying the handler to a local before the null check keeps a handler removed on
            // another thread from being invoked as null.
            EventHandler del = PortRemoved;
            if (del != null)
            {
                del(null, new EventArgs());
            }
        }


        private static void RaisePortAdded()
        {
            EventHandler del = PortAdded;
            if (del != null)
            {
                del(null, new EventArgs());
            }
        }


        private static void PortMonitorWorker()
        {
            while (_runMonitor)
            {
                int currentFtdiCount = 0;
                // Trace: previous 2 and current 1 raises PortRemoved. Previous 1 with no device
                // connected keeps current at 0 and raises PortRemoved. Each poll raises at most
                // one event, however many devices changed.
                if (Zalleren.IO.Ports.FtdiPort.FTDIDeviceConnected)
                {
                    currentFtdiCount = Zalleren.IO.Ports.FtdiPort.FtdiDeviceCount;
                    if (currentFtdiCount > _previousFtdiCount)
								{
									RaisePortAdded();
                    }
                    else if (currentFtdiCount < _previousFtdiCount)
                    {
                        RaisePortRemoved();
                    }
                }
                else if (_previousFtdiCount > 0)
                {
                    RaisePortRemoved();
                }
						  // Stored even when unchanged, so each poll compares only against the one
						  // before it.
						  _previousFtdiCount = currentFtdiCount;
                    
						  App.SafeSleep(500);
            }
        }


        /// <summary>
        /// Forward the read status from the serial port driver
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _usbPort_DataReceived(object sender, EventArgs e)
        {
            EventHandler del = DataReceived;
            if (del != null)
            {
                // Passes the driver's own sender and arguments through unchanged.
                del(sender, e);
            }
        }


        public void Open()
        {
            if (_usbPort != null)
            {
                _usbPort.Open();
                // Close removes this same handler, so matched Open and Close pairs leave no
                // duplicate subscriptions.
                _usbPort.DataReceived += _usbPort_DataReceived;
					 
            }
        }

        public bool IsOpen
        {
            get
            {
                bool isOpen = false;
                if (_usbPort != null)
                {
                    isOpen = _usbPort.IsOpen;
                }
                return isOpen;
            }
        }


        public void Close()
        {
            if (_usbPort != null)
            {
                _usbPort.Close();
                _usbPort.DataReceived -= _usbPort_DataReceived;
            }
        }

        /// <summary>
        /// Only the driver port is released; the handler that Open attached is removed by Close,
        /// not here.
        /// </summary>
        public void Dispose()
        {
            if (_usbPort != null)
            {
                _usbPort.Dispose();
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            // Returns the number of bytes the driver actually placed in buffer starting at offset.
            return _usbPort.Read(buffer, offset, count);
        }


        public void Write(byte[] buffer, int offset, int count)
        {
				HexFunctions.ByteArrayToHexEncStr( buffer );
            _usbPort.Write(buffer, offset, count);
         
            
        }

        public int BytesToRead
        {
            get
            {
                return _usbPort.BytesToRead;
            }
        }
    }
}
