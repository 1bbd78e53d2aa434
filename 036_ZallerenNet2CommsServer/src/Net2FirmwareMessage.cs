using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using Zalleren.Net2.CommsServerUtils;
using log4net;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Represents messages that can be sent and expects to the used for firmware upgrades or entering Download Mode
    /// </summary>
    public class Net2FirmwareMessage
    {
        // Log4net logger called '_logger'
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ACK messages that the Net2 Server will use to acknowledge a message issued to an N2CE
        /// </summary>
        protected const string ACK_SAFE_MESSAGE_FORMAT = @"(?<DATA>.*)\xFF";
        /// <summary>
        /// The dots are unescaped, so any three characters are accepted after "Erased". DATA is two
        /// characters in the range 0x00 to 0x63.
        /// </summary>
        protected const string ACK_ERASE_MESSAGE_FORMAT = @"FLASH\ Erased...(?<DATA>[\x00-\x63]{2})\xFF";
        /// <summary>
        /// DATA is either nine or eleven hex digits after the S, and in both cases the reply ends
        /// with 0xFF.
        /// </summary>
        protected const string ACK_S_RECORD_MESSAGE_FORMAT = @"(?:S(?<DATA>[a-fA-F0-9]{9})\xFF|S(?<DATA>[a-fA-F0-9]{11})\xFF)";
        /// <summary>
        /// .NET allows the same group name in both branches. DATA is filled by whichever branch
        /// matched: ten ASCII digits for "Net 2", or ten bytes followed by sixteen PLUSDATA bytes
        /// for "Net 2plus".
        /// </summary>
        protected const string ACK_WHOS_IN_DOWNLOAD_MODE_MESSAGE_FORMAT = @"(?:Net\ 2(?<DATA>[\x30-\x39]{10})\xFF|Net\ 2plus(?<DATA>[\x00-\xFD]{10})(?<PLUSDATA>[\x00-\xFD]{16})\xFF)";


        private byte[] _msg;
        private Net2FirmwareMessageType _msgType;
        private string _data;
        private string _plusData;


        /// <summary>
        /// The Net2 Server sends the same message 50 times over a number of seconds (to cope with the N2CE "getting lost").
        /// </summary>
        public const int RETRY_COUNT_FIRMWARE = 50; // Keep at 50 unless you've discussed it with the firmware team
        
        public int RequestedRetryCount
        {
            get;
            set;
        }


        #region Constructors and Factories

        /// <summary>
        /// Construct a message to the N2CE to be able to receive firmware upgrades or enter Download Mode
        /// </summary>
        /// <param name="msgType">Message type</param>
        public Net2FirmwareMessage(Net2FirmwareMessageType msgType)
            :
            this(msgType, string.Empty)
        { //Delegating...
        }


        /// <summary>
        /// Construct a message to the N2CE to be able to receive firmware upgrades or enter Download Mode
        /// </summary>
        /// <param name="msgType">Message type</param>
        public Net2FirmwareMessage(Net2FirmwareMessageType msgType, string data)
        {
            // Each message starts with the two-second entry retry. Callers may change this
            // afterwards through RequestedRetryCount.
            RequestedRetryCount = N2FWDefaults.EntryPointRetry.Retry_2S;

            BasicDataCheckAndRegexSetup(_msgType);

            // initialise properties here
            _msgType = msgType;
            _data = data;
        }


        public static bool TryParseResponse(Net2FirmwareMessage requestNet2FWMsg, byte[] inBuffer, int bufferLen, out Net2FirmwareMessage responseNet2FWMsg)
        {
            if (requestNet2FWMsg == null)
                throw new ArgumentNullException("requestNet2FWMsg", "This function must be given a populated N2CE message object.");

            if (inBuffer == null)
                throw new ArgumentNullException("inBuffer", "This function must be given a populated byte array inBuffer.");

            string inMsgString = string.Empty;

            Net2FirmwareMessageType inMsgType = default(Net2FirmwareMessageType);
            responseNet2FWMsg = null;
            bool parsedOK = false;
            
            if (bufferLen > 0)
            {
                // When bufferLen is zero or negative, nothing is matched, false is returned and
                // responseNet2FWMsg stays null.
                inMsgString = Net2Message.ConvertBufferToString(inBuffer, bufferLen);

                // The pattern is chosen by the request's type, not the reply's, because the reply
                // can only be judged against what was asked.
                Regex resp = GetResponseRegularExpression(requestNet2FWMsg.MsgType);
                // The reply type is taken as the next value after the request type. SRecord, and
                // anything numbered after it, maps back to the default value, so the enum order
                // has to follow the order of the exchange.
                inMsgType = (requestNet2FWMsg.MsgType >= Net2FirmwareMessageType.SRecord ? default(Net2FirmwareMessageType) : requestNet2FWMsg.MsgType + 1);

                Match m = resp.Match(inMsgString);
                parsedOK = m.Success;

                if (parsedOK)
                {
                    // Always have DATA or Plus... 
                    responseNet2FWMsg = new Net2FirmwareMessage(inMsgType)
                    {
                        _data = m.Groups["DATA"].Value
                        , _plusData = m.Groups["PLUSDATA"].Value
                    };
                }
            }
            
            _logger.DebugFormat("TryParseResponse: {0} : {1} : {2} (messageText)", parsedOK, inMsgType, inMsgString);

            return (parsedOK);
        }

        #endregion // Constructors and Factories

        #region Private Methods

        private void BasicDataCheckAndRegexSetup(Net2FirmwareMessageType msgType)
        {
            switch (msgType)
            {
                case Net2FirmwareMessageType.WhoIsInDownloadMode:
                    if (_data == null) { throw new ArgumentNullException("_data"); }
                    break;

                case Net2FirmwareMessageType.Erase:
                    if (_data == null) { throw new ArgumentNullException("_data"); }
                    break;

                case Net2FirmwareMessageType.SRecord:
                    // These types carry no payload, so their frame is just the start byte, two
                    // zeros and the CR.
                    _data = "";
                    break;

                //Send the Halt message directly after the Call_20_30 message, otherwise N2CE stalls.
                case Net2FirmwareMessageType.Halt:   
                    _data = "";
                    break;

                default:
                    // do nothing...
                    break;
            }            
        }


        #endregion // Private Methods

        #region Public Properties

        public byte[] Message
        {
            get
            {
                // Since a message is immutable, it can be created once for message and that message can be retrieved at any point
                // from this point forward.

                // Only accessible when set to null (in which case it checks and reconstitues to byte array...

                if (_msg == null)
                {
                    // The frame is one start byte, the data, two zero bytes and a closing CR. For
                    // example, data "AB" gives 5B 41 42 00 00 0D, six bytes in all.
                    _msg = new byte[_data.Length + 4];

                    // The data is copied from offset 1 to leave room for the start byte. The
                    // length above counts characters, so this layout holds for single-byte
                    // characters.
                    System.Text.Encoding.UTF8.GetBytes(_data).CopyTo(_msg, 1);

                    _msg[0] = 0x5B;

                    _msg[_msg.Length - 1] = 0x0D;
                }

                return _msg;
            }
        }

        public Net2FirmwareMessageType MsgType { get { return _msgType;  } }
        public string Data { get { return _data; } }
        public string PlusData { get { return _plusData; } }

        #endregion // Public Properties

        public static Regex GetResponseRegularExpression(Net2FirmwareMessageType msgType)
        {            
            string rawRespRegExPattern = ACK_SAFE_MESSAGE_FORMAT;

            switch (msgType)
            {
                case Net2FirmwareMessageType.WhoIsInDownloadMode:
                    rawRespRegExPattern = ACK_WHOS_IN_DOWNLOAD_MODE_MESSAGE_FORMAT;
                    break;

                case Net2FirmwareMessageType.Erase:
                    rawRespRegExPattern = ACK_ERASE_MESSAGE_FORMAT;
                    break;

                case Net2FirmwareMessageType.SRecord:
                    rawRespRegExPattern = ACK_S_RECORD_MESSAGE_FORMAT;
                    break;
            }

            _logger.DebugFormat("GetResponseRegularExpression: {0} : '{1}'", msgType, rawRespRegExPattern);

            // IgnoreCase lets the literal text in the patterns match in either case. Singleline
            // lets the "." in the safe format also match line breaks.
            return new Regex(rawRespRegExPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }
}
