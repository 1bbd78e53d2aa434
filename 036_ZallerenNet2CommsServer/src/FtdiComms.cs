/*
 * Runs a Net2 serial channel over an FTDI USB/RS485 adapter chosen by a one-based device index.
 * The constructor looks up the adapter's serial number at index minus one, runs the base
 * Initialise, and then stores the zero-based index. CreateCommunicationChannel lists the connected
 * FTDI devices whose description contains the Net2 text. It opens the port only if the stored
 * serial number is among them, then hooks the receive handler. The handler adds incoming bytes to
 * the shared _inBuffer and _totalBytesRead until it sees ETX and sets _receivedETX, and Read wraps
 * those bytes as Net2Messages.
 */
using Zalleren.IO.Ports;
using System;
using System.Collections.Generic;

using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Text;
using log4net;
using System.Reflection;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    public class FtdiComms : CommsChannel, IDisposable
    {
        /// <summary>
        /// Null whenever the channel is closed; OpenChannel builds a fresh instance on every
        /// attempt, and CloseChannel resets it to null.
        /// </summary>
        protected FtdiPort _usbPort;

        /// <summary>
        /// Matched as a substring of each device description, not as an exact name.
        /// </summary>
        private const string ZALLEREN_DEVICE_DESCRIPTION = "Net2 USB/RS485";
        /// <summary>
        /// Zero-based: a constructor argument of 1 is stored as 0, which is then used as PortNumber
        /// and in the log messages.
        /// </summary>
        private uint _ftdiDeviceID;
        /// <summary>
        /// Captured once in the constructor; it decides whether the device is matched and which
        /// device is opened.
        /// </summary>
        private string _ftdiDeviceSerialNumber;
        /// <summary>
        /// Makes CloseChannel run on the first disposing call only; base.Dispose still runs on
        /// every call.
        /// </summary>
        private bool _disposed;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FtdiComms(uint ftdiDeviceID)
        {
            _logger.InfoFormat("Creating FtdiComms for FTDI device {0}", ftdiDeviceID);

            // The subtraction is unsigned, so an argument of 0 wraps to uint.MaxValue, which the
            // unchecked cast turns into -1.
            _ftdiDeviceSerialNumber = FtdiPort.GetFtdiDeviceSerial((int)(ftdiDeviceID - 1));
            Initialise(ftdiDeviceID);
            // Assigned after Initialise, so the field is still 0 while Initialise runs.
            _ftdiDeviceID = ftdiDeviceID - 1;
        }

        public void Dispose()
        {
           Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {

            if (!_disposed)
            {
                if (disposing)
                {
                    CloseChannel();
                }
            }

            _disposed = true;

            base.Dispose(disposing);
        }

        protected override void CreateCommunicationChannel()
        {
            int zallerenDeviceCount = 0;
            StringBuilder descriptions = new StringBuilder();
            List<string> serialNumbers = new List<string>();
            bool matched = false;


            try
            {
                // With no FTDI device connected, serialNumbers stays empty and matched ends up
                // false.
                if (FtdiPort.FTDIDeviceConnected)
                {
                    int numDevs = FtdiPort.FtdiDeviceCount;

                    for (int i = 0; i < numDevs; i += 1)
                    {
                        if (FtdiPort.GetFtdiDeviceDescription(i).Contains(ZALLEREN_DEVICE_DESCRIPTION))
                        {
                            zallerenDeviceCount += 1;
                            serialNumbers.Add(FtdiPort.GetFtdiDeviceSerial(i));
                        }
                    }

                    _logger.InfoFormat("Zalleren device count = {0}, descriptions = {1}", zallerenDeviceCount, descriptions);
                }

                // Any exception while listing devices skips this line and leaves matched false, so
                // no port is opened.
                matched = serialNumbers.Contains(_ftdiDeviceSerialNumber);
            }
            catch (Exception ex)
            {
                _logger.Error("Error checking FTDI device details. Possible issues with FTDI driver?", ex);
            }

            _logger.InfoFormat("FtdiComms.CreateCommunicationChannel; _ftdiDeviceSerialNumber {0}, matched = {1}", _ftdiDeviceSerialNumber, matched);

            if (matched)
            {
                if (OpenChannel())
                {
                    // The handler is attached only after a successful open; CloseChannel detaches
                    // it again before closing.
                    if (_usbPort.IsOpen)
                    {
                        Comport.DataReceived += Comport_DataReceived;
                    }
                }
            }
        }

        protected override bool OpenChannel()
        {
            bool connected = false;
            // The loop test pre-increments, so attempts run with counts 0, 1 and 2, which makes
            // three tries at most.
            int attemptCount = 0;

            do
            {
                try
                {
                    // The previous attempt's port was already released by CloseChannel in its
                    // catch block, so only the reference is dropped here.
                    _usbPort = null;

                    // Fixed line settings: 38400 baud, 8 data bits, one stop bit, no handshake;
                    // parity is left at the FtdiPort default.
                    _usbPort = new FtdiPort
                    {
                        SerialNumber = _ftdiDeviceSerialNumber,
                        BaudRate = 38400,
                        DataBits = 8,
                        StopBits = StopBits.One,
                        Handshake = Handshake.None,
                        PortNumber = (int)_ftdiDeviceID
                    };

                    _usbPort.Open();
                    
                    _logger.InfoFormat(
                        "Successfully opened FTDI device on port {0}, serial {1}",
                           _ftdiDeviceID.ToString(CultureInfo.InvariantCulture),
                           _ftdiDeviceSerialNumber);

                    connected = true;
                }
                catch (IOException ex)
                {
                    _logger.Warn("COMMS ERROR :" + _ftdiDeviceID.ToString(CultureInfo.InvariantCulture) + "  Failed to open FTDI device on serial " + _ftdiDeviceSerialNumber, ex);
                    
                    // Releases the half-built port so the next attempt starts from null.
                    CloseChannel();
                    connected = false;
                }
                catch (UnauthorizedAccessException exp)
                {
                    _logger.Warn(string.Format("COMMS ERROR ID{0} Failed to open FTDI device on serial {1}:{2}", ID, _ftdiDeviceID.ToString(CultureInfo.InvariantCulture), _ftdiDeviceSerialNumber), exp);
                    CloseChannel();
                    connected = false;
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    _logger.Warn("COMMS ERROR :" + _ftdiDeviceID.ToString(CultureInfo.InvariantCulture) + "  Failed to open FTDI device on serial " + _ftdiDeviceSerialNumber, ex);

                    CloseChannel();
                    connected = false;
                }
                catch (InvalidOperationException ex)
                {
                    _logger.Warn("COMMS ERROR :" + _ftdiDeviceID.ToString(CultureInfo.InvariantCulture) + "  Failed to open FTDI device on serial " + _ftdiDeviceSerialNumber, ex);

                    CloseChannel();
                    connected = false;
                }
                catch (Exception ex)
                {
                    _logger.Warn("COMMS ERROR :" + _ftdiDeviceID.ToString(CultureInfo.InvariantCulture) + "  Failed to open FTDI device on serial " + _ftdiDeviceSerialNumber, ex);

                    CloseChannel();
                    connected = false;
                }

                if (!connected)
                {
                    // Also sleeps after the third failure, so a total failure costs at least 300
                    // ms of sleep.
                    System.Threading.Thread.Sleep(100);
                }

            } while (++attemptCount < 3 && !connected);

            return connected;
        }

        protected override void CloseChannel()
        {
            // The call stack is captured only so the log shows which methods led to the close.
            var stackTrace = new System.Diagnostics.StackTrace();
            System.Diagnostics.StackFrame[] frames = stackTrace.GetFrames();
            var sb = new StringBuilder();
            foreach (var frame in frames)
            {
                sb.Append(frame.GetMethod());
                sb.Append(", ");
            }

            _logger.InfoFormat("CloseChannel stacktrace to see who called this {0}", sb);
            _logger.InfoFormat("Closing FTDI device on port {0}", _ftdiDeviceID.ToString(CultureInfo.InvariantCulture));

            try
            {
                // An open port is closed after its handler is removed; a port that never opened is
                // disposed instead. Either way the reference is cleared.
                if (_usbPort != null)
                {
                    if (_usbPort.IsOpen)
                    {
                        _usbPort.DataReceived -= Comport_DataReceived;
                        _usbPort.Close();
                    }
                    else
                    {
                        _usbPort.Dispose();
                    }

                    _usbPort = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception occurred trying to close close the FtdiPort", ex);
                // The reference is cleared even when closing throws, so PortOpen then reports
                // false.
                _usbPort = null;
            }

        }

        protected override void DisposeCommunicationChannel()
        {
           // Follows the same path as Dispose(), but without GC.SuppressFinalize.
           Dispose(true);
        }

        /// <summary>
        /// Only while a single response is expected are bytes read; otherwise the completion flag
        /// is set and the waiting bytes stay in the port.
        /// </summary>
        private void Comport_DataReceived(object sender, EventArgs e)
        {
            int bytesToRead = _usbPort.BytesToRead;

            if (_expectingSingleResponse)
            {
                // The request is capped at the buffer's free space. For example, with 10 bytes
                // free and 25 available, only 10 are read. Read returns the count actually taken,
                // which is what advances _totalBytesRead.
                _totalBytesRead += _usbPort.Read(_inBuffer, _totalBytesRead, Math.Min(bytesToRead, N2Comms.BUFFER_SIZE - _totalBytesRead));

                _logger.DebugFormat("FTDI device created on port {0}, total bytes read = {1}", _ftdiDeviceID, _totalBytesRead);

                // The buffer is scanned from its end, and any byte equal to ETX flags the
                // response as complete.
                for (int j = _totalBytesRead - 1; j >= 0; j--)
                {
                    if (_inBuffer[j].Equals(ETX))
                    {
                        _logger.Debug("NEW - received ETX expected! Adding remaining bytes to read buffer");
                        _receivedETX = true;
                        return;
                    }
                }

                // No ETX yet, so the flag stays unset and later events keep appending at
                // _totalBytesRead.
                return;
            }

            _receivedETX = true;
        }

        /// <summary>
        /// Only InvalidOperationException is caught, so other write failures, or a null port,
        /// propagate to the caller. ClearInBuffer runs only after a successful write.
        /// </summary>
        protected override void Write(byte[] msg)
        {
            _logger.DebugFormat("Sending {1} bytes to FTDI device created on port {0}", _ftdiDeviceID, msg.Length);

            try
            {
                _usbPort.Write(msg, 0, msg.Length);
                ClearInBuffer();
            }
            catch (InvalidOperationException ex)
            {
                _logger.Debug("Unable to write, may not have been replying to this ACU?", ex);
            }
        }

        /// <summary>
        /// The expected function code is not used here; the frames come from the first
        /// _totalBytesRead bytes of _inBuffer.
        /// </summary>
        public override Net2Messages Read(Zalleren.Net2.CommsServerUtils.FunctionCodes expectedFunctionCode)
        {
            var messages = new Net2Messages(_inBuffer, _totalBytesRead);
            _logger.DebugFormat("Data read: {0} frames", messages.Count);
            return messages;
        }

        /// <summary>
        /// Returns null while the channel is closed.
        /// </summary>
        public FtdiPort Comport
        {
            get
            {
                return _usbPort;
            }
        }

        /// <summary>
        /// A null port counts as closed.
        /// </summary>
        public override bool PortOpen
        {
            get
            {
                if (_usbPort != null)
                {
                    return _usbPort.IsOpen;
                }

                return false;
            }
        }

        /// <summary>
        /// Only NET2CE and ASTRA can require encryption, and then only with supported firmware. The
        /// three listed models always return false, and unlisted signatures also return false,
        /// after a debug log.
        /// </summary>
        protected override bool IsEncryptionRequiredByDevice(ACU acu)
        {
            DeviceSignatureEnum signature = acu.Signature;
            switch (signature)
            {
                case DeviceSignatureEnum.NET2CE:
                    return CheckForSupportedEncytptionFirmware(acu);

                case DeviceSignatureEnum.ASTRA:
                    return CheckForSupportedEncytptionFirmware(acu);

                case DeviceSignatureEnum.NET2JR:
                    return false;
                case DeviceSignatureEnum.NET2PLUS:
                    return false;
                case DeviceSignatureEnum.ASTRAINDPLUS:
                    return false;
                
                default:
                    _logger.DebugFormat("Device does not require encryption for address {0} with signature of {1}", acu.Address, acu.Signature );
                    return false;
            }
        }

        private bool CheckForSupportedEncytptionFirmware(ACU acu)
        {
            // The threshold is inclusive: version 5599 gives false and 5600 gives true.
            return acu.Version < 5600 ? false : true;
        }
    }
}
