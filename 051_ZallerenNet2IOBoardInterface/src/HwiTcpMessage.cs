using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

using log4net;

using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.IOBoardInterface
{
    /**
     * This namespace is intended for the communication with
     * Ethernet IO boards (EIO).
     * 
     * This class encapsulates the HWIMessages.
     */
    public class HwiTcpMessage
    {
        #region private attributes
        private XmlDocument _xmlDoc;
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private uint _messageID;
        private string _firmwareVersion;
        private fnCode _function;
        private string _data;
        private string _hash = "";
        private string _error = "";
        private bool _isHashOK;
        private messageResponse _responseCode = messageResponse.RESP_NONE;

        private byte[] _aesKey = new byte[16];
        private byte[] _aesIV = new byte[16];
        private Aes _cipherAES;
        private bool _isAESEnabled = false;

        private MACAddress _MACAddress;

        private IPAddress _IPAddress; // IP address for creating new message object
        private uint _port;

        private string _msgFormatEncoding = "UTF-8";

        private uint _timeOut = 0x45;
        #endregion attributes

        /**
         * Constructor with arguments.
         * @param macAddress - Unique hardware address of the EIO board being accessed.
         * @param crytoEngine - Instance of the crypto engine for encryption and decryption of messages. Only required if EnableAES is set to true.
         */
        public HwiTcpMessage(MACAddress macAddress, Aes crytoEngine)
        {
            _MACAddress = macAddress;
            _cipherAES = crytoEngine;
            _isAESEnabled = (_cipherAES == null) ? false : true;
        }

        /**
         * AES Functionality - this should be set to true or false to determine if the message will be AES encrypted/decrypted.
         */
        public bool EnableAES
        {
            get
            {
                return _isAESEnabled;
            }
            set
            {
                _isAESEnabled = value;
                _msgFormatEncoding = (_isAESEnabled) ? "Base64" : "UTF-8";
            }
        }

        /**
         * AES Functionality - this should be set before connecting to the device. Should be null if AES is not enabled.
         */
        public Aes SetAESEngine
        {
            set
            {
                _cipherAES = value;
            }
        }


        /**
         * This is a method for parsing an XML message response to this Response Object instance
         * 
         *  Will populate the public fields of this object.  
         *  throws MessageException if the MAC address in the response does not match,
         *  MessageHashException if the hash does not match and
         *  MessageErrorPresentException if the response contains an error.
         */
        public void Load(String xml)
        {
            _xmlDoc = null;

            _xmlDoc = new XmlDocument();
            _xmlDoc.LoadXml(xml);
                        
            String unencryptedMsg;
            if (_xmlDoc.DocumentElement.Attributes.GetNamedItem("format").InnerText.Substring(0, 2).Equals("2."))
            {
                unencryptedMsg = System.Text.Encoding.ASCII.GetString(_cipherAES.InvCipher(System.Convert.FromBase64String(GetStringValue(@"/message/body/encryption/data")))); ;
            }
            else
            {
                unencryptedMsg = System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(GetStringValue(@"/message/body/encryption/data"))).Trim();  /// Convert to string and trim as the byte array contains padding 
            }
            _logger.Debug(@"Unencrypted message: " + unencryptedMsg);

            String unencryptedPartialMessage = "<message><body><encryption type=\"AES\" format=\"BASE64\"><data>" + unencryptedMsg + "</data></encryption></body></message>";
            _xmlDoc = null;
            _xmlDoc = new XmlDocument();
            _xmlDoc.LoadXml(unencryptedMsg); // the device's own <message>, which the paths below read

            if ((_xmlDoc.SelectNodes(@"/message/body/error").Count == 1) && (GetUintValue(@"/message/body/error") > 0))
            {
                _error = _xmlDoc.SelectNodes(@"/message/body/error/@number").Item(0).InnerXml
                 + "\n" + _xmlDoc.SelectNodes(@"/message/body/error/@message").Item(0).InnerXml
                 + "\n" + _xmlDoc.SelectNodes(@"/message/body/error/timestamp/@time").Item(0).InnerXml
                 + "\n" + _xmlDoc.SelectNodes(@"/message/body/error/hw_error").Item(0).InnerXml;

                _logger.ErrorFormat(@"Error detected in reply from device {0} - {1}", unencryptedMsg, _error);
                throw new MessageErrorPresentException(_error);
            }

            _messageID = GetUintValue(@"/message/header/id/@value");
            _firmwareVersion = GetStringValue(@"/message/header/firmware/@value");
            _function = (fnCode)GetUintValue(@"/message/body/@function");

            if (!_MACAddress.Value.Equals(GetStringValue(@"/message/@mac")))
            {
                throw new MessageException("mismatched MAC Address in reply from device! Expected Address = " + _MACAddress.Value +
                    " Actual Address = " + GetStringValue(@"/message/@mac"));
            }

            string messageData = GetStringValue(@"/message/body/data");
            _logger.Debug(@"Message Data: " + messageData);
            _data = messageData;

            _hash = GetStringValue(@"/message/footer/hash");

            string dataStr = unencryptedMsg.Substring(0, unencryptedMsg.IndexOf("</data>"));
            uint crc = Zalleren.Net2.Utils.CRC32.GetCRC32(System.Text.Encoding.ASCII.GetBytes(dataStr));

            if (!crc.ToString("X8").Equals(_hash))
                throw new MessageHashException();

            _isHashOK = true;
            _responseCode = messageResponse.RESP_SUCCESS;
        }

        public Boolean HashOK { get { return _isHashOK; } }
        public messageResponse ResponseCode { get { return _responseCode; } }
        public uint MessageID { get { return _messageID; } set { _messageID = value; } }
        public fnCode Function { get { return _function; } set { _function = value; } }
        public String Data { get { return _data; } set { _data = value; } }

        /**
         * Gets a data field based on its tag, e.g. 
         *  If GetDataField(“volts”) is PowerMon data for a power monitor may return “12.1”
         * 
         * @param tag identifies the data item to retrieve
         * @return data for the given tag, or an empty string if the message contains no data with the given tag
         */
        public String getDataField(String tag)
        {
            return GetStringValue(@"/message/body/data/" + tag);
        }
        public Byte[] DataArray
        {
            get
            {
                return System.Text.Encoding.ASCII.GetBytes(_data);
            }
        }
        public String Hash { get { return _hash; } }

        #region private functions

        /**
         * Builds a Byte array from this object.
         */
        private Byte[] createXmlByteArray(out String unencryptedPartialMessage)    /// Out parameter to return the unencrypted message without encryption details for AES messages
        {
            StringBuilder message = new StringBuilder();
            StringBuilder sb = new StringBuilder();

            message.Append("<header><protocol>$HWI$</protocol><id value=\"" + _messageID.ToString("x8") + "\" format=\"HEX\" /><firmware value=\"2.13\" format=\"STRING\" /></header>");
            message.Append("<message mac=\"" + _MACAddress.Value + "\" format=\"2.01\">");     /// Update the format parameter to 2.01 (AES version). This shows that the response can be parsed correctly

            if (_function != 0)
            {
                message.Append("<body function=\"" + ((int)_function).ToString("x8") + "\" format=\"HEX\">");
            }
            message.Append("<data>");

            if ((_data != null) && (_data.Length > 0))
            {
                message.Append(_data);
            }
            message.Append("</data>");

            Byte[] messageByteArray = System.Text.Encoding.ASCII.GetBytes(message.ToString());
            uint messageHash = Zalleren.Net2.Utils.CRC32.GetCRC32(messageByteArray);

            message.Append("<footer><hash protocol=\"CRC32\">" + messageHash.ToString("x8") + "</hash ></footer>");

            _logger.Debug(message.ToString());

            sb.Append("<encryption type=\"AES\" format=\"" + _msgFormatEncoding + "\"><data>");
            if (_isAESEnabled)
            {
                sb.Append(Convert.ToBase64String(_cipherAES.Cipher(System.Text.Encoding.ASCII.GetBytes(message.ToString()))));      /// For AES messages, perform cipher on the entire message object (which contains the hash)
                _logger.Debug("AES message");
            }
            else
            {
                sb.Append(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(message.ToString())));
                _logger.Debug("ASCII message");
            }
            sb.Append("</data></encryption>");

            unencryptedPartialMessage = message.ToString();

            return System.Text.Encoding.ASCII.GetBytes(sb.ToString());          ///Changed to ASCII encoding. If sent with UTF-8 encoding and this message goes over a certain byte count, it is unreadable
        }

        /**
         * Extract the unsigned 32 bit value from the link at the specified path in the given XML document
         **/
        static public uint GetUintValue(String path, XmlDocument xml)
        {
            if (xml.SelectNodes(path).Count == 1)
            {
                byte[] bytes = ASCIIEncoding.ASCII.GetBytes(xml.SelectNodes(path).Item(0).InnerText);
                return Zalleren.Net2.Utils.HexFunctions.UintValueFromASCIIByteArray(bytes, 0, bytes.Length);
            }
            return 0;
        }
        /**
         * Extract the unsigned 32 bit value from the link at the specified path in the current document
         **/
        uint GetUintValue(String path)
        {
            return GetUintValue(path, _xmlDoc);
        }

        /**
         * Extract the string value from the link at the specified path in the given XML document
         */
        static public String GetStringValue(String path, XmlDocument xml)
        {
            if (xml.SelectNodes(path).Count == 1)
            {
                return xml.SelectNodes(path).Item(0).InnerXml;
            }
            return "";
        }
        /**
     * Extract the string value from the link at the specified path in the current document
     */
        String GetStringValue(String path)
        {
            return GetStringValue(path, _xmlDoc);
        }
        #endregion private functions

        /**
         * Attempts to determine whether a device is accessible on the specified IP address
         * and port. Waits for a maximum over the given overall timeout.
         * 
         * @param ipAddress to use to attempt to access the device
         * @param localAddr will equal to either the IPv4 or IPv6 IP address used on the server side to access the device
         * @param port number to use to access the device
         * @param overallTimeoutSecs time after which to return with a value of false if still not connected
         * @param abort a bool that should be set to true (from another thread) to cause a return value of false
         * @return true if accessible via TCP, false if not
         */
        public static bool IsDeviceAccessible(IPAddress ipAddress, out String localAddr, int port, int overallTimeoutSecs, ref Boolean abort)
        {
            TcpClient tcpClient;
            return IsDeviceAccessible(ipAddress, out localAddr, port, overallTimeoutSecs, out tcpClient, ref abort);
        }
        public static bool IsDeviceAccessible(IPAddress ipAddress, out String localAddr, int port, int overallTimeoutSecs, out TcpClient tcpClient, ref Boolean abort)
        {
            _logger.InfoFormat("Attempting to determine if a device is accessible with {0}", ipAddress);

            Boolean ret = false;
            if (overallTimeoutSecs < 4)
            {
                throw new ArgumentException(@"Timeout must be at least one", @"overallTimeoutSecs");
            }
            localAddr = string.Empty;
            tcpClient = null;

            try
            {
                //set the wait time so the overall process does not exceed the time given in the parameter 
                DateTime awaitUpToTime = DateTime.Now.Add(TimeSpan.FromSeconds(overallTimeoutSecs));
                while ((ret == false) && (awaitUpToTime > DateTime.Now) && (!Zalleren.Net2.Utils.App.ShuttingDown) && (!abort))
                {
                    tcpClient = new TcpClient();
                    try
                    {
                        IAsyncResult result = tcpClient.BeginConnect(ipAddress.ToString(), port, null, null);
                        WaitHandle wait = result.AsyncWaitHandle;     // need to dispose this or handle wasn't getting freed properly
                        try
                        {
                            if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(5), false))
                            {
                                // timed out - unable to confirm
                                tcpClient.Close(); 
                            }
                            else
                            {
                                if (tcpClient.Client.LocalEndPoint != null)
                                {
                                    localAddr = ((IPEndPoint)tcpClient.Client.LocalEndPoint).Address.ToString(); ;
                                }                                
                                tcpClient.EndConnect(result);

                                ret = true;
                            }
                        }
                        catch (SocketException exc)
                        {
                            ret = false;

                            if (exc.SocketErrorCode == SocketError.ConnectionRefused)
                            {
                                _logger.InfoFormat("Connection refused by {0}", ipAddress);
                            }
                            _logger.Info("failed to connect to: " + ipAddress, exc);
                        }
                        finally
                        {
                            wait.Close();     //need to dispose this or handle wasn't getting freed properly
                        }
                    }
                    catch (SocketException exc)
                    {
                        _logger.Warn("Failed to open (connect to) Socket! ", exc);
                        ret = false;
                    }
                }
            }
            catch (Exception excSocket)
            {
                _logger.Error("Failed in Open()!", excSocket);
            }
            _logger.InfoFormat("Returning a value of {0} given IP Address: {1} and Abort: {2}", ipAddress, ret, abort);
            return ret;
        }

        public Boolean IsConnected(TcpClient tcpClient) // where tcpClient is a System.Net.Sockets.TcpClient object that has been connected
        {
            Boolean boolIsConnected = false;
            Boolean blockingState = tcpClient.Client.Blocking;
            try
            {
                byte[] tmp = new byte[1];
                
                try
                {
                    tcpClient.Client.Blocking = false;
                    boolIsConnected = true;
                    Console.WriteLine("Connected!");
                    tcpClient.Client.Send(tmp, 0, 0);
                }
                catch (SocketException excSock)  //socket exceptions will tell us whether the socket is still open
                {
                    int errorCode = excSock.NativeErrorCode;                    
                    if (errorCode.Equals(10035))                     // The send would block, which still indicates a connection
                    {
                        Console.WriteLine("Still Connected, but the Send would block!");
                        boolIsConnected = true;
                    }
                    else
                    {
                        Console.WriteLine("Disconnected: error code {0}!", excSock.NativeErrorCode);
                        boolIsConnected = false;
                    }
                }
            }
            finally
            {
                tcpClient.Client.Blocking = blockingState;
            }

            return boolIsConnected;
        }

        /**
          * This method sends this message then waits for a response.
          * 
          *  Throws MessageErrorPresentException if the device reports an
          *  error in its response. Throws HWInaccessibleException if the
          *  device cannot be reached or the response cannot be processed.
          *  
          *  If no error occurs, returns the response as a HwiMessage object.
          * @return the EIO object representing the message response.
          * @throws MessageErrorPresentException
          * @throws HWInaccessibleException
          */
        public HwiTcpMessage Send()
        {
            HwiTcpMessage response = null;
            int numOfRetries;
            Byte[] writeMessage;

            _logger.DebugFormat("Sending Message ID {0},  Function {1} and Data {2}", this.MessageID, Function, Data);

            Boolean bAbort = false;
            String localAddr;
            TcpClient tcpClient;
            if (!IsDeviceAccessible(_IPAddress, out localAddr, (int)_port, 4, out tcpClient, ref bAbort))
            {
                throw new HWInaccessibleException();
            }

            Boolean isMessageComplete = false;
                    
            String messageSentToIOBoard = String.Empty;
            String unencryptedPartialMessage = String.Empty;
            try
            {
                String localAddress = ((IPEndPoint)tcpClient.Client.LocalEndPoint).Address.ToString();

                using (NetworkStream tcpStream = tcpClient.GetStream())
                {
                    writeMessage = createXmlByteArray(out unencryptedPartialMessage);

                    numOfRetries = 5;
                    _logger.Debug("Preparing response object");
                    response = new HwiTcpMessage(_MACAddress, _cipherAES);

                    Byte[] buffer = new Byte[4096];
                    int numBytesRead = 0;

                    messageSentToIOBoard = ASCIIEncoding.ASCII.GetString(writeMessage, 0, writeMessage.Length);
                    _logger.DebugFormat("Will now send message: {0}", messageSentToIOBoard);

                    while (true)
                    {
                        _logger.Debug("Writing message to IO board");
                        tcpStream.Write(writeMessage, 0, writeMessage.Length);

                        DateTime currentTime = DateTime.Now;
                        DateTime finishWaiting = currentTime.AddMilliseconds(_timeOut);

                        while (finishWaiting > currentTime)
                        {
                            if (tcpStream.DataAvailable)
                            {
                                _logger.Debug(@"No IO board data available, Will now wait for it...");
                                numBytesRead += tcpStream.Read(buffer, numBytesRead, 4096 - numBytesRead);
                            }
                            else
                            {
                                _logger.DebugFormat("Client connected?... - {0}", tcpClient.Client.Connected);
                                if(!IsConnected(tcpClient)) {
                                    _logger.Error("Connection Closed!");
                                    break;
                                }
                            }

                            if (numBytesRead > 4)
                            {
                                String messageReceivedFromIOBoard;
                                if (buffer[numBytesRead - 4] == 0x2A && buffer[numBytesRead - 3] == 0x66 && buffer[numBytesRead - 2] == 0x23 && buffer[numBytesRead - 1] == 0x67)   // Data is only received when "*f#g" is received from the communicating device
                                {
                                    messageReceivedFromIOBoard = ASCIIEncoding.ASCII.GetString(buffer, 0, numBytesRead);
                                    _logger.InfoFormat("message received on {0}: {1}", localAddress, messageReceivedFromIOBoard);
                                    response.EnableAES = EnableAES;
                                    response.Load(messageReceivedFromIOBoard.Substring(0, numBytesRead - 4)); // without the "*f#g" end mark, which is not XML
                                    isMessageComplete = true;
                                    break;
                                }
                                messageReceivedFromIOBoard = ASCIIEncoding.ASCII.GetString(buffer, 0, numBytesRead);

                                if (messageReceivedFromIOBoard.Equals("REJECTED"))                         // Rejections occur when the data destination address is not the same which should be the IP of the server
                                {
                                    _logger.Error("Bad response detected from board: " + messageReceivedFromIOBoard + "!");
                                    throw new MessageException("Bad response detected from board: " + messageReceivedFromIOBoard + "!");
                                }
                            }

                            // No complete message yet, wait a little
                            System.Threading.Thread.Sleep(10);
                            currentTime = DateTime.Now;
                        }

                        if (isMessageComplete)
                        {
                            break;
                        }

                        if (finishWaiting <= currentTime)
                        {
                            _logger.Warn("Didn't receive a complete message!");
                            throw new MessageTimeoutException();
                        }
                        _logger.Info("Only received part of message!");

                        if (numOfRetries-- <= 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (MessageErrorPresentException exc)
            {
                _logger.ErrorFormat("{0} Msg: {1} {2}", exc.Message, messageSentToIOBoard, unencryptedPartialMessage);
                throw;
            }
            catch (Exception exc)
            {
                _logger.Warn("Failed to send command", exc);
                throw new HWInaccessibleException();
            }
            finally
            {
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
            }
            return response;
        }

        public MACAddress MACAddress { get { return _MACAddress; } set { _MACAddress = value; } }
        public uint Timeout { get { return _timeOut; } set { _timeOut = value; } }
        public IPAddress IPAddress { get { return _IPAddress; } set { _IPAddress = value; } }
        public uint Port { get { return _port; } set { _port = value; } }

    }
}
