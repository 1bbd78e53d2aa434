/*
 * Talks to a device over a serial port at 115200 baud, 8 data bits, one stop bit, no parity and no
 * handshake. CreateCommunicationChannel opens the port and attaches Comport_DataReceived. That
 * handler runs asynchronously, appends incoming bytes to the shared input buffer under
 * _inBufferLock, and sets _receivedETX once an ETX byte is buffered. Read then parses the buffered
 * bytes into Net2Messages. CloseChannel detaches the handler and releases the port, so PortOpen
 * reports false afterwards.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Threading;

using Zalleren.Net2.Utils;

using log4net;
using System.Reflection;
using System.Globalization;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    public class SerialComms : CommsChannel, IDisposable
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected SerialPort _comport = null;
        private uint _comportNumber = 0;

        public SerialComms(uint comport)
        {
            _logger.InfoFormat("Creating SerialComms Channel for Comport {0}", comport);
            Initialise(comport);
            // The port number used for naming and logging comes from _portSettings after
            // Initialise runs, not straight from the constructor argument.
            _comportNumber = _portSettings.CommPort;
        }

        #region IDispose

        /// <summary>
        /// Makes sure CloseChannel runs only on the first Dispose call, although base.Dispose is
        /// still called on every call.
        /// </summary>
        private bool _disposed = false;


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
                    //we are not interested in managed resources
                }

                // Runs whether disposing is true or false, because the serial port is released in
                // both cases.
                CloseChannel();
            }
            _disposed = true;

            base.Dispose(disposing);
        }
        #endregion

        #region CommsChannel Implementation overrides

        protected override void CreateCommunicationChannel()
        {
            if (OpenChannel())
            {
                if (_comport != null)
                {
                    // The handler is attached only when the open succeeded, so a failed open
                    // leaves no event subscription behind.
                    _comport.DataReceived += new SerialDataReceivedEventHandler(Comport_DataReceived);
                }


            }
        }

        protected override bool OpenChannel()
        {
            bool isOpened = false;
            try
            {
                _logger.InfoFormat("Creating comport {0}", _comportNumber.ToString(CultureInfo.InvariantCulture));
                _comport = new SerialPort();

                // For example, a port number of 3 gives the port name "COM3".
                _comport.PortName = @"COM" + _comportNumber.ToString(CultureInfo.InvariantCulture);
                _comport.BaudRate = 115200;
                _comport.DataBits = 8;
                _comport.StopBits = StopBits.One;
                _comport.Parity = Parity.None;
                _comport.Handshake = Handshake.None;
                _comport.Open();
                isOpened = true;

                Thread.Sleep(1000);   //allow time for comms adaptors to recognise new port, may need a longer sleep

            }
            catch (System.IO.IOException ioEx)
            {
                //message would be good but means there has been no opportunity to create the object
                _logger.Warn(@"ioException Comm Port cannot be opened - I/O exception. Does this port exist? COM" + _comportNumber.ToString(System.Globalization.CultureInfo.InvariantCulture), ioEx);
                isOpened = false;
                // Each failure path calls CloseChannel, which disposes the unopened SerialPort and
                // nulls _comport, so PortOpen then returns false.
                CloseChannel();
            }
            catch (UnauthorizedAccessException)
            {
                _logger.WarnFormat("Warning :User is not authorised to use comport {0}. User may not have administrator rights or another Programme could now be using COM{1}.", ID, _comportNumber.ToString(CultureInfo.InvariantCulture));
                isOpened = false;
                CloseChannel();
            }
            catch (Exception ex)
            {
                _logger.Warn(@"Comm Port cannot be opened - General exception. Does this port exist? COM" + _comportNumber.ToString(System.Globalization.CultureInfo.InvariantCulture), ex);
                CloseChannel();
                isOpened = false;
            }
            return isOpened;
        }

        protected override void CloseChannel()
        {
            _logger.InfoFormat("Closing comport {0}", _comportNumber.ToString(CultureInfo.InvariantCulture));
            try
            {
                if (_comport != null)
                {
                    // An open port is unsubscribed and then closed. A port that never opened is
                    // disposed instead. In both cases the field is cleared afterwards.
                    if (_comport.IsOpen)
                    {
                        _comport.DataReceived -= new SerialDataReceivedEventHandler(Comport_DataReceived);

                        _comport.Close();
                    }
                    else
                    {
                        _comport.Dispose();
                    }

                    _comport = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error closing comport: ", ex);
                // The field is cleared even if closing throws, so later calls treat the channel as
                // having no port.
                _comport = null;
            }
        }

        protected override void DisposeCommunicationChannel()
        {
            // Goes through Dispose(true), so the _disposed guard also covers this path.
            Dispose(true);
        }

        // called asyncronously when something comes in on the comport
        private void Comport_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // The count is taken once, and only that many bytes are read on this event.
            int bytesReceived = _comport.BytesToRead;


            try
            {
                if (bytesReceived > 0)
                {
                    lock (_inBufferLock)
                    {
                        _logger.DebugFormat("COMPort {0} Receiving Bytes {1}", _comportNumber, _totalBytesRead);
                        if (_expectingSingleResponse)
                        {
                            // Caps the read at the buffer's remaining space. For example, with
                            // _maxBufferLength 100, _totalBytesRead 90 and 20 bytes waiting, only
                            // 10 are read and the rest stay in the port's buffer. Read can return
                            // fewer bytes than asked for, so the total advances by the actual
                            // count.
                            int len = Math.Min(bytesReceived, _maxBufferLength - _totalBytesRead);
                            _totalBytesRead = _totalBytesRead + _comport.Read(_inBuffer, _totalBytesRead, len);
                        }
                        else
                        {
                            int len = Math.Min(bytesReceived, _maxBufferLength - _totalBytesRead);
                            _totalBytesRead = _totalBytesRead + _comport.Read(_inBuffer, _totalBytesRead, len);
                        }
                    }
                }
                else
                {
                    return;
                }

                // Scans backwards from the last buffered byte and stops at the first ETX found.
                // This handler sets _receivedETX but never clears it.
                for (int offset = _totalBytesRead - 1; offset >= 0; offset--)
                {
                    if (_inBuffer[offset].Equals(ETX))
                    {
                        _logger.Debug("Waiting for ETX");
                        _receivedETX = true;
                        break;
                    }
                }
            }
            catch (TimeoutException te)
            {
                _logger.Error("Timeout Exception:", te);
            }
            catch (InvalidOperationException ioe)
            {
                _logger.Error("InvalidOperationException:", ioe);
                // This exception is treated as a lost port, so the channel is closed and _comport
                // is nulled.
                CloseChannel();
            }
            catch (Exception ex)
            {
                _logger.Error("Comm Exception: ", ex);
                CloseChannel();
            }
        }

        protected override void Write(byte[] msg)
        {
            _logger.DebugFormat("COMPort  {0} Writing to channel {1}", _comportNumber, msg.Length);
            // Needs an opened channel, because _comport is null before OpenChannel succeeds and
            // after CloseChannel.
            _comport.Write(msg, 0, msg.Length);
        }

        public override Net2Messages Read(FunctionCodes expectedFunctionCode)
        {
            // Builds messages from buffer bytes 0 up to _totalBytesRead. expectedFunctionCode is
            // not used here, and the buffer count is left unchanged.
            Net2Messages retMessages = new Net2Messages(_inBuffer, _totalBytesRead);

            _logger.DebugFormat("Returning Net2Messages Count {0}", retMessages.Count);
            return retMessages;
        }

        public SerialPort Comport
        {
            get { return _comport; }
        }

        #endregion

        #region CommsChannel Attributes

        /// <summary>
        /// Returns false when no port object exists, for example after a failed open or a close.
        /// </summary>
        public override bool PortOpen
        {
            get
            {
                if (_comport != null)
                {
                    return _comport.IsOpen;
                }
                else return false;
            }
        }
        #endregion
    }
}
