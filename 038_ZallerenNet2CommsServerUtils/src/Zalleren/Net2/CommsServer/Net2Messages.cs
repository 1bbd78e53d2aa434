using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
	//! A class for handling a queue of Net2Message objects
	/*! Inherits from PrioritisedQueue. All methods of PrioritisedQueue
	 * can also be used with Net2Messages. Extra methods allow the queue
	 * to be filled from a byte array and various byte arrays to be
	 * returned based on the messages in the queue*/
	public class Net2Messages: PrioritisedQueue<Net2Message>
	{
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This instance is only used to test whether a slice is encrypted. Decryption itself uses
        /// the per-channel instances passed in.
        /// </summary>
        IN2CE net2enc = new N2CEWrapper(0);

        protected const string FORGIVING_NET2_MESSAGE_FORMAT = @"(?<ADDRS>[\x00-\x63]{4})(?<SUBADDRS>[\x00-\x63]{1})(?<FUNCTIONCODE>[\x00-\x63]{2})(?<DATA>[\x00-\x63]*)(?<CHECKSUM>[\x00-\x63]{1})\xFF";
		protected const string STRICT_NET2_MESSAGE_FORMAT = @"\xFE(?<ADDRS>[\x00-\x63]{4})(?<SUBADDRS>[\x00-\x63]{1})(?<FUNCTIONCODE>[\x00-\x63]{2})(?<DATA>[\x00-\x63]*)(?<CHECKSUM>[\x00-\x63]{1})\xFF";
		protected const string SECONDARY_NET2_MESSAGE_FORMAT = @"(?<ADDRS>[\x00-\x63]{4})(?<SUBADDRS>[\x00-\x63]{1})(?<FUNCTIONCODE>[\x00-\x63]{2})(?<DATA>[\x00-\x63]*)(?<YEAR_BUG_CHARACTER>[\x00-\xFD]{1})(?<CHECKSUM>[\x00-\x63]{1})\xFF";
		protected const string NET2_ENCRYPTION_KEY_FORMAT = @"(?<ADDRS>[\x00-\x63]{4})(?<SUBADDRS>[\x00-\x63]{1})(?<FUNCTIONCODE>[\x33\x0A]{2})(?<DATA>([-A-Za-z0-9+=\/]*))(?<CHECKSUM>[\x00-\x63]{1})\xFF";

        private static readonly Regex forgivingMessageRegEx = new Regex(FORGIVING_NET2_MESSAGE_FORMAT, RegexOptions.Compiled);
		private static readonly Regex strictMessageRegEx = new Regex(STRICT_NET2_MESSAGE_FORMAT, RegexOptions.Compiled);
        private static readonly Regex secondaryMessageRegEx = new Regex(SECONDARY_NET2_MESSAGE_FORMAT, RegexOptions.Compiled);
        private static readonly Regex encKeyExMessageRegex = new Regex(NET2_ENCRYPTION_KEY_FORMAT, RegexOptions.Compiled);
		private Regex _regEx;
		private bool _strictParse;

		//! Constructor
		public Net2Messages()
			: base()
		{
            // initialise _regEx to the most suitable default
            _regEx = forgivingMessageRegEx;
        }

		//! Constructor
		/*! \param inBuffer byte array containing Net2 messages to extract
		 * \param bufferLen number of valid bytes in inBuffer */
		public Net2Messages(byte[] inBuffer, int bufferLen, Dictionary<uint, IN2CE> channelAcus)
            : this()
		{
			CreateList(inBuffer, bufferLen, channelAcus);
		}

        //! Constructor
        /*! \param inBuffer byte array containing Net2 messages to extract
		 * \param bufferLen number of valid bytes in inBuffer */
        public Net2Messages(byte[] inBuffer, int bufferLen)
            : this()
        {
            CreateList(inBuffer, bufferLen);
        }


        /*! \return true if the queue will only add properly formatted Net2 messages
         * if  a byte array is added */
        public bool StrictParse
		{
			get { return _strictParse; }
			set
			{
				// Strict parsing also requires a leading 0xFE. The choice only affects the second
				// pass in CreateList; the key-exchange and secondary passes ignore it.
				_regEx = value ? strictMessageRegEx : forgivingMessageRegEx;
				_strictParse = value;
			}
		}

		/*! \param inBuffer byte array containing Net2 messages to extract
		 * \param bufferLen number of extracted for adding to queue */
        public void CreateList(byte[] inBuffer, int bufferLen)
        {
            CreateList(inBuffer, bufferLen, null);
        }

        //! Create list of messages from byte array
		/*! Extracts all Net2 messages from the provided byte array and adds
		 * them to the queue
		 * \param inBuffer byte array containing Net2 messages to extract and add
		 * to the queue
		 * \param bufferLen number of bytes in inBuffer to read */
        public void CreateList(byte[] inBuffer, int bufferLen, Dictionary<uint, IN2CE> channelAcus)
        {
            // The queue is emptied first, so each call replaces rather than appends to earlier
            // results.
            Clear();
            _msgPointer = null;

            // When at least one encrypted packet decrypts, only the decrypted messages are queued
            // and the pattern parsing below never runs on this buffer.
            if (ProcessEncryptedMessages(inBuffer.Take(bufferLen).ToArray(), channelAcus))
                return;

            string msgStr = Net2Message.ConvertBufferToString(inBuffer, bufferLen);

            // Key-exchange messages are matched first (function code bytes 0x33 or 0x0A, with data
            // limited to base64-style characters). If any match, the normal format is not tried at
            // all.
            MatchCollection matches = encKeyExMessageRegex.Matches(msgStr);
            foreach (Match m in matches)
                AddMessageFromMatch(m);

            if (matches.Count == 0)
            {
                matches = _regEx.Matches(msgStr);
                foreach (Match match in matches)
                    AddMessageFromMatch(match);
            }

            // The default setting for this library is 'Non-Strict' meaning that it assumes a message
            // is legitimate if it has the the apparent size of a full message length.
            //
            // Therefore has to be prepared for messages larger than 99 and subsequently stores the
            // 'overflow' in the form of an additional byte.
            //
            // If no messages are found when we do the search using the default (non-strict) setting
            // then we assume we have a large message here and we parse accordingly.
            if (matches.Count == 0)
            {
                // This runs only when both earlier passes found nothing. The pattern takes one
                // extra byte of up to 0xFD before the checksum, and that byte is not passed to the
                // message.
                matches = secondaryMessageRegEx.Matches(msgStr);
                foreach (Match match in matches)
                    AddMessageFromMatch(match);
            }
        }

		public void AddVeryUrgentMessage(Net2Message msg)
		{
			// Besides being queued as urgent, the message is flagged so that a response is
			// expected.
			msg.ResponseRequired = true;
			AddUrgentMessage(msg);
		}

		private void AddMessageFromMatch(Match match)
		{
			var addrsBytes = Encoding.ASCII.GetBytes(match.Groups["ADDRS"].Value);
			// Each address byte is a base-255 digit, not base-256: bytes 00 00 01 02 give 1*255 +
			// 2 = 257. The same weighting is used for function codes and encrypted channels, so
			// all three must stay consistent.
			var addrs = (uint)(addrsBytes[0] * 255 * 255 * 255 + addrsBytes[1] * 255 * 255 +
			       addrsBytes[2] * 255 + addrsBytes[3]);
			var subAddress = Encoding.ASCII.GetBytes(match.Groups["SUBADDRS"].Value)[0];
			Net2Message msg = null;
			var functionCodeBytes = Encoding.ASCII.GetBytes(match.Groups["FUNCTIONCODE"].Value);
			var functionCode = (FunctionCodes)(functionCodeBytes[0] * 255 + functionCodeBytes[1]);
			var msgData = Encoding.ASCII.GetBytes(match.Groups["DATA"].Value);
			var csum = Encoding.ASCII.GetBytes(match.Groups["CHECKSUM"].Value)[0];

			// The message constructor may reject its fields with ArgumentException. Such a message
			// is logged and skipped instead of aborting the whole buffer.
			try
			{
				msg = new Net2Message(addrs, subAddress, functionCode, msgData, csum);
				Add(msg);
			}
			catch (ArgumentException)
			{
				_logger.WarnFormat("Message not added with Address {0}, SubAddrs {1}, funcCode {2}, data {3}, Checksum {4}",
					addrs, subAddress, functionCode, msgData.ByteArrayToHexEncStr(), csum);
			}
		}

        private bool ProcessEncryptedMessages(byte[] inBuffer, Dictionary<uint, IN2CE> channelAcus)
	    {
            // Handle encrypted messages.
            const byte STX = 0x10;
			var foundClearTextMessage = false;

            if (channelAcus == null || channelAcus.Count == 0)
            {
                return false;
            }

			// it's trivial to determine where an encrypted message might be, so find out if
		    // there are any and then, if there are, parse them before the messy regex code below
		    // attempts to interpret them.
		    var startBufPositions = inBuffer.Select((value, index) => new { value, index })
		        .Where(x => x.value == STX)
		        .Select(x => x.index)
		        .ToList();

		    var inBufferIndex = 0;
		    byte[] encMessage;

			// The buffer is cut at every STX. Each slice runs from just after the previous STX
			// through the current one.
			foreach ( int index in startBufPositions)
		    {
			    // A slice that does not begin with STX gets one prepended, so the decryptor always
			    // sees a leading 0x10. The slice is then one byte longer than the copied range.
			    if (inBuffer[inBufferIndex] == 0x10)
				{
					encMessage = new byte[index - inBufferIndex + 1];
					Array.Copy(inBuffer, inBufferIndex, encMessage, 0, index - inBufferIndex + 1);
				}
				else
				{
					encMessage = new byte[index - inBufferIndex + 2];
					encMessage[0] = 0x10;
					Array.Copy(inBuffer, inBufferIndex, encMessage, 1, index - inBufferIndex + 1);
				}
			    // The length check guarantees that bytes 1 to 4, which hold the channel, exist.
			    if (net2enc.IsEncrypted(ref encMessage) && encMessage.Length > 4)
			    {
				    var packetProtocol = (uint)WrapperCodes.PacketProtocolType.PACKET_TYPE_OVER_RS485;
				    var channel = (uint)encMessage[1] * 255 * 255 * 255 + (uint)encMessage[2] * 255 * 255 +
				                  (uint)encMessage[3] * 255 + (uint)encMessage[4];
				    if (channelAcus.TryGetValue(channel, out var acu))
				    {
						// A channel mapped to a null decryptor is skipped without logging.
						if (acu != null)
						{
							if (channelAcus[channel].DecryptPacket(ref encMessage, ref packetProtocol))
							{
								if (!foundClearTextMessage)
								{
									foundClearTextMessage = true;
								}

								ProcessDecryptedMessage(encMessage);
							}
							else
							{
								_logger.Info($"Message from ACU {channel} was encrypted, " +
								                  $"but could not be decrypted: {BitConverter.ToString(encMessage)}");
								// This abandons the rest of the buffer. Messages already decrypted
								// and added stay in the queue, and the exception reaches the
								// caller.
								throw new MessageDecryptionFailedException();
							}
						}
				    }
				    else
				    {
					    // An encrypted packet from a channel with no entry is logged and dropped,
					    // and parsing continues with the next slice.
					    _logger.Info($"Message from ACU {channel} was encrypted, " +
					                      $"but the channel does not allow encryption. Packet would have been {BitConverter.ToString(encMessage)}");
				    }
			    }

			    inBufferIndex = index + 1;
		    }

			return foundClearTextMessage;
		}

		private void ProcessDecryptedMessage(byte[] messageBytes)
		{
            // The layout is: byte 0 is STX, bytes 1–4 are the channel, byte 5 is the subaddress,
            // and bytes 6–7 are the function code. That makes 8 bytes the minimum. Everything
            // after is data, and no checksum is supplied.
            if (messageBytes == null || messageBytes.Length < 8)
            {
                _logger.WarnFormat("Decrypted message too short to process: {0}",
                    messageBytes == null ? string.Empty : BitConverter.ToString(messageBytes));
                return;
            }
            var channel = (uint)messageBytes[1] * 255 * 255 * 255 + (uint)messageBytes[2] * 255 * 255 + (uint)messageBytes[3] * 255 + (uint)messageBytes[4];
            //can't support Net1 subaddress(es) at this stage
			byte subAddress = messageBytes[5];
			FunctionCodes funcCode = (FunctionCodes)(messageBytes[6] * 255 + messageBytes[7]);

            var data = messageBytes.Skip(8).ToArray();
            try
            {
                Add(new Net2Message(channel, subAddress, funcCode, data));
            }
            catch( ArgumentException )
            {
                _logger.WarnFormat("Message not added with Channel {0}, SubAddrs {1}, funcCode {2}, data {3}",
                    channel, subAddress, funcCode, data.ByteArrayToHexEncStr());
            }
		}
	}
}
