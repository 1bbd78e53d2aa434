using log4net;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.TelbenorReaderComms;
using Zalleren.Net2.Utils;
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Zalleren.Cryptography;
using Zalleren.Net2.OccurrenceController;


namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Implements TCP/IP communications using the common comms interface
    /// </summary>
    public class TcpComms : CommsChannel, IDisposable
    {
        /// <summary>
        /// Logger for the class
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor - register to listen to specific events from other parts of the system
        /// </summary>
        /// <param name="id">ID of this instance of the object</param>
        public TcpComms(uint id)
        {
            _logger.InfoFormat("Creating TCP/IP comms channel - {0}", id);

            Initialise(id);

            _host = _portSettings.RemoteAddress;
        }

        /// <summary>
        /// TCP/IP connection to interface with the ACU
        /// </summary>
        private TcpClient _tcpClient;

        /// <summary>
        /// Tcp data stream
        /// </summary>
        public NetworkStream _stream;

        /// <summary>
        /// Host name or IP Address of the destination listener.
        /// Note, this could contain the name of the server and the
        /// TCP port, i.e. localhost:80
        /// </summary>
        private string _host;

        /// <summary>
        /// Run the TCP thread or not
        /// </summary>
        private volatile bool _runTcpReader;

        /// <summary>
        /// Flag to indicate that the dispose method has been run
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Buffer that each asynchronous read fills
        /// </summary>
        protected byte[] _tempInBuffer = new byte[Net2Comms.kMAXMESSAGEBUFFERSIZE];

        #region IDisposable Members
        /// <summary>
        /// Called when the object is no longer required
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // The finaliser is suppressed because Dispose(true) has already released everything.
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Dispose the object
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this._disposed)
            {
                // In the unmanaged only destructor we will want to close the serial port
                // The Dispose() method has been called so we don't want to continue but want to mark
                // the object as disposed.
                if (!disposing)
                {
                    // close port if it is open
                    CloseChannel();
                    // On the finaliser path (disposing false) the channel is closed and the method
                    // returns before base.Dispose runs.
                    _disposed = true;
                    return;
                }
            }

            // Let the base class free any resources it has - Note this could be unmanaged so allow the destructor to dispose of them.
            base.Dispose(disposing);

            // Reached both on the first managed dispose and on any repeat call, so
            // base.Dispose(true) can run more than once.
            _disposed = true;
        }

        /// <summary>
        /// Actually create the communication channel
        /// </summary>
        protected override void CreateCommunicationChannel()
        {
            if (OpenChannel())
            {
                // Reading starts only after the connection opened, since _stream is only assigned
                // by a successful SafeConnect.
                _stream.BeginRead(_tempInBuffer, 0, Net2Comms.kMAXMESSAGEBUFFERSIZE, BeginReadCallback, this);
            }
            else
            {
                _logger.WarnFormat("Channel ({0}) is not creating communication channel because it has not been opened.", ID);
            }
        }

        /// <summary>
        /// First time reading to see if we have the data to read. We will start the thread when we are sure
        /// that there is some data to receive otherise we would be blocking on EndRead()
        /// </summary>
        /// <param name="ar">Result from the read operation</param>
        private static void BeginReadCallback(IAsyncResult ar)
        {
            // The callback is static, so the channel instance travels in AsyncState;
            // CreateCommunicationChannel and the re-issued read both pass the owning TcpComms
            // there.
            TcpComms tcpComms = (TcpComms)ar.AsyncState;
            try
            {
                int bytesRead = tcpComms._stream.EndRead(ar);
                // Clamped at zero so that a count already past the end of _inBuffer gives no space
                // left rather than a negative length for Array.Copy.
                int spaceRemaining = Math.Max(tcpComms._inBuffer.Length - tcpComms._totalBytesRead, 0);
                if (bytesRead > spaceRemaining)
                {
                    _logger.WarnFormat("Receive buffer full on communication channel {0} - discarding {1} bytes.", tcpComms.ID, bytesRead - spaceRemaining);
                    // Bytes beyond the space left are dropped, so _totalBytesRead can never run
                    // past the end of _inBuffer.
                    bytesRead = spaceRemaining;
                }
                // The bytes are copied out before the next BeginRead is issued, because every read
                // refills the same _tempInBuffer.
                Array.Copy(tcpComms._tempInBuffer, Net2Comms.kINITIALYOFFSET, tcpComms._inBuffer, tcpComms._totalBytesRead, bytesRead);
                tcpComms._totalBytesRead += bytesRead;

                // Only check the last 128 (+6 for the comms header) characters as that is enough to tell us if we have received
                // everything - some TCP comms don't guarantee the whole message will be a single read - this saves looking through
                // the entire stream.
                for (int i = tcpComms._totalBytesRead - Net2Comms.kFINALBYTEOFFSET; i >= Net2Comms.kINITIALYOFFSET; i -= Net2Comms.kFINALBYTEOFFSET)
                {
                    if (tcpComms._inBuffer[i].Equals(Net2Comms.CHAR_ETX))
                    {
                        _logger.DebugFormat("Got ETX");
                        // Once set, _receivedETX stays true in this method; nothing here clears
                        // it.
                        tcpComms._receivedETX = true;
                        break;
                    }
                }
                
                // Continue reading
                tcpComms._stream.BeginRead(tcpComms._tempInBuffer, Net2Comms.kINITIALYOFFSET, Net2Comms.kMAXMESSAGEBUFFERSIZE, BeginReadCallback, tcpComms);
            }
            catch (Exception ex)
            {
                // Any failure, including a closed or disposed stream, ends the read loop for good,
                // because the next BeginRead is only issued on the success path.
                _logger.InfoFormat("Unable to read from communication channel - {0}.", tcpComms.ID);
                _logger.Warn("Exception caught in comms thread. Exiting", ex);
            }
        }

        /// <summary>
        /// Dispose of the communications channel
        /// </summary>
        protected override void DisposeCommunicationChannel()
        {
            _logger.InfoFormat("Disposing communication channel ({0})", ID);
            // Goes through the same Dispose(true) path as the public Dispose.
            Dispose(true);
        }

        /// <summary>
        /// Write a message to the TCP stream
        /// </summary>
        /// <param name="msg">Something to write somewhere</param>
        /// <remarks>If we are not connected we will forget about
        /// the write.</remarks>
        protected override void Write(byte[] msg)
        {
            if (_stream != null)
            {
                // Write blocks on the socket, and any socket exception passes to the caller.
                _stream.Write(msg, 0, msg.Length);
                _logger.DebugFormat("Sent {0} bytes via TCP.", msg.Length); 
            }
            else
            {
                _logger.Info("Not connected");
            }
        }

        /// <summary>
        /// Build the N2 messages from the bytes received so far.
        /// <param name="expectedFunctionCode">Function code that we are looking for, 0xff is not specific</param>
        /// </summary>
        /// <returns>Messages read from the buffer</returns>
        public override Net2Messages Read(FunctionCodes expectedFunctionCode)
        {
            Net2Messages net2Messages = null;
            // The dictionary is built on every Read, so encryption decisions follow the current
            // ACU state.
            var acuDictionary = CreateEncryptedAcuDictionary();

            // Now check the message for things like check sum errors.
            net2Messages = new Net2Messages(_inBuffer, _totalBytesRead, acuDictionary);

            _logger.DebugFormat("Number of messages read from buffer: {0}", net2Messages.Count);
            return net2Messages;
        }

        /// <summary>
        /// Return whether the port is open or not
        /// </summary>
        public override bool PortOpen
        {
            // The port counts as open from a successful connect until CloseChannel clears
            // _tcpClient, even if the remote end has since dropped.
            get { return _tcpClient != null; }
        }

        /// <summary>
        /// Open the communication channel - e.g. TCP/IP
        /// </summary>
        protected override bool OpenChannel()
        {
            bool opened = false;

            // THESE CHECKS ARE FOR ACU COMMISSIONING

            if (_commsChannelType == CommsChannelType.SecureCommissionChannel)
            {
                // Already in commissioning mode? Will be in commissioning mode as well so we can't set it again
                if (AcuSecurer.IsInCommissioningMode() == false)
                {
                    _logger.Info("Used to determine whether the device can be secured...");

                    // SecureAcu needs a literal IP address, so a host name in RemoteAddress skips
                    // securing and leaves only the warning.
                    if (IPAddress.TryParse(_portSettings.RemoteAddress, out IPAddress remoteAddress))
                    {
                        AcuSecurer.SecureAcu(remoteAddress);
                    }
                    else
                    {
                        _logger.WarnFormat("The TCP channel's remote address ({0}) could not be used as it is not a valid IP address", _portSettings.RemoteAddress ?? "");
                    }
                }
            }


            _logger.InfoFormat("Opening TCP communication channel - {0} to {1}...", ID, _host);

            // Create a TCP/IP client socket.
            if (Zalleren.Net2.Utils.NetworkFunctions.SafeConnect(_host, (int)_portSettings.RemotePort, NetworkFunctions.DefaultConnectionTimeout, out _tcpClient))
            {
                // _stream is only set here, so Write and Read stay inert until a connection
                // succeeds.
                _stream = _tcpClient.GetStream();

                opened = true;
            }
            else
            {
                _logger.InfoFormat("No server listening on this host ({0}) - tunneling will not receive comms until...", _host);
            }
            return opened;
        }

        /// <summary>
        /// Close the TCP/IP connection
        /// </summary>
        protected override void CloseChannel()
        {
            _logger.InfoFormat("Closing comms channel - {0}...", ID);

            // Sethis to false to make sure the thread exits after cleaning up if it is stuck waiting for a response
            _runTcpReader = false;

            if (_stream != null)
            {
                _stream.Close();
                _stream.Dispose();
            }
            // Cleared even when it was already null, so a later Write logs "Not connected" instead
            // of using a closed stream.
            _stream = null;

            if (_tcpClient != null)
            {
                _tcpClient.Close();
            }

            _tcpClient = null;

            GC.Collect(); //Very bad in principle, but closing the serial port was locking up, by doing a garbage collect we free up that var
        }

        /// <summary>
        /// Indicates whether or not a controller should use encrypted comms or not
        /// </summary>
        /// <param name="acu">the acu to check</param>
        protected override bool IsEncryptionRequiredByDevice(ACU acu)
        {
            // Any signature not listed falls through to false, the unencrypted default.
            switch (acu.Signature)
            {
                //Encryption supported
                case DeviceSignatureEnum.EAC:
                case DeviceSignatureEnum.EACS:
                case DeviceSignatureEnum.MOTORS:
                case DeviceSignatureEnum.UHF:
                    {
                        return true;
                    }

                case DeviceSignatureEnum.EACM:
                    // EACM and NETCOM encrypt only when their firmware is at least
                    // FIRMWARE_FOR_ENCRYPTED_COMMS.
                    return CheckForSupportedEncytptionFirmware(acu);

                case DeviceSignatureEnum.NETCOM:
                    return CheckForSupportedEncytptionFirmware(acu);

                //Encryption NOT supported
                case DeviceSignatureEnum.VEND:
                    {
                        _logger.DebugFormat("Device {0} with signature {1} not using encrypted comms", acu.Address, acu.Signature);
                        return false;
                    }
            }

            return false;
        }

        private bool CheckForSupportedEncytptionFirmware(ACU acu)
        {
            // A controller reporting exactly the threshold version is treated as supporting
            // encryption.
            return acu.Version >= AcuSecurer.FIRMWARE_FOR_ENCRYPTED_COMMS; // only use encrypted comms depending on firmware version
        }
    }
}
