using System;
using System.Reflection;
using log4net;
using Zalleren.Net2.Utils;
using Zalleren.Net2.CommsServer;

namespace Zalleren.Net2.CommsServerUtils
{
	/// <summary>Stores data for a single Net2 message</summary>
	/// <date>Jun-2003</date>
	[Serializable()]
	public class Net2Message : INet2Message, IQueuedMessage
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _ackReceived;

        private uint _address;          // Unit address (0 to 4294967295)
		private byte _subAddr;          // Sub address (0 to 255 - normally 0 except for I/O modules)
		private FunctionCodes _fnCode;	// Function Code
		private byte[] _data;           // Data
		private int _msgLen;            // Message Length
		private byte _checkSum;         // check sum
		
		private byte[] _msg;            // message, built by the class using the other properties

        private bool _sent;             // indicates whether a reply has been received from this message
        private bool _sendFailed;       // indicates whether the sending of this message has failed

		public const int BROADCAST_ADDR = 0;
		public const int ACK_OFFSET = 0x1388; // 5000 decimal

		/// <summary>Direction of a message; the anti-passback processor sends it as the sub address.</summary>
		public enum MessageDirections
		{
			mtSend,
			mtReceive
		}

        private bool _responseRequired;

        public bool SendFailed
        {
            get { return _sendFailed; }
            set { _sendFailed = value; }
        }

        public bool ResponseRequired
        {
            get { return _responseRequired; }
            set { _responseRequired = value; }
        }

        public bool Sent
        {
            get { return _sent; }
            set { _sent = value; }
        }

        /// <summary> Gets/Sets the checksum property</summary>
        public byte CheckSum
        {
            get
            {
                return _checkSum;
            }
            set
            {
                _checkSum = value;
            }
        }

        /// <summary>
        /// True only for a GetEvent reply whose second data byte signals that more events are
        /// waiting.
        /// </summary>
        public bool MoreDataAvailable
        {
            get
            {
                bool moreDataAvailable = false;

                try
                {
                    if (_data != null)
                    {
                        if (_data.Length > 1)
                        {
                            // The null and length checks keep this from throwing; the catch only
                            // logs and returns false.
                            moreDataAvailable = _fnCode == FunctionCodes.GetEvent && (_data[1] == (byte)MultipleEventResponse.MoreEventsAvailable);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.Warn($@"Failed to set the MoreDataAvailable condition", e);
                }


                return moreDataAvailable;
            }
        }

        /// <summary>Class constructor</summary>
		public Net2Message()
		{
			_fnCode = FunctionCodes.Undefined; // needs setting to a valid indicator
		}

		/// <summary>Class constructor, used when creating a message to send</summary>
		/// <remarks>The function can be overridden later using the functionCode property</remarks>
		/// <param name="functionCode">The function to perform when this message is received</param>
		public Net2Message(FunctionCodes functionCode)
		{
			_address = 0;				// we are only broadcasting
			_subAddr = 0;				// Normal address, no sub unit
			_fnCode = functionCode;	// Message specific function
			_data = new byte[0];		// empty
			_checkSum = 0;
		}

		/// <summary>Class constructor, used when creating a message to send</summary>
		/// <param name="addrs">Unit address (0 to 255)</param>
		/// <param name="subAddr">Sub address (0 to 255 normally 0)</param>
		public Net2Message(UInt32 addrs, byte subAddr, FunctionCodes functionCode)
		{
			_address	= addrs;
			_subAddr	= subAddr;
			_fnCode		= functionCode;
			_data		= new byte[0];	// empty
			_checkSum	= 0;
		}

		/// <summary>Class constructor, used when creating a message to send</summary>
		/// <param name="addrs">Unit address (1 to 255)</param>
		/// <param name="subAddr">Sub address (0 to 255 normally 0)</param>
		public Net2Message(UInt32 addrs, byte subAddr, FunctionCodes functionCode, byte[] data)
		{
			_address	= addrs;
			_subAddr	= subAddr;
			_fnCode		= functionCode;
			Data		= data;
			_checkSum	= 0;
		}

		/// <summary>Class constructor, used when creating a message to send</summary>
		/// <param name="addrs">Unit address (1 to 255)</param>
		/// <param name="subAddr">Sub address (0 to 255 normally 0)</param>
		public Net2Message(UInt32 addrs, byte subAddr, FunctionCodes functionCode, byte[] data, byte checkSum)
		{
			_address	= addrs;
			_subAddr	= subAddr;
			_fnCode		= functionCode;
			Data		= data;
			_checkSum	= checkSum;
		}

        /// <summary>Function that builds a complete message ready to send (read only)</summary>
        public byte[] Message
        {
            get
            {
                int i, n = 0;

                // if we haven't built the message yet, build it

                if (_msg == null)
                {
                    // The frame is 18 bytes plus the data: fixed header bytes, the data from index
                    // 16, then a checksum byte and a trailing byte.
                    _msg = new byte[18 + _msgLen];

                    _msg[0]  = 254;
                    // Only four of the address's decimal digits are written (units, tens, hundreds
                    // and hundred-thousands) and in non-sequential positions; the thousands and
                    // ten-thousands digits are not sent.
                    _msg[6]  = (byte)((_address               ) % 10);
                    _msg[4]  = (byte)((_address /         100 ) % 10);
                    _msg[1]  = (byte)((_address /      100000 ) % 10);
                    _msg[10] = (byte)((_address /          10 ) % 10);
                    _msg[11] = _subAddr;
                    // Only the last two decimal digits of the function code are sent.
                    _msg[15] = (byte)(((int)_fnCode               ) % 10);
                    _msg[14] = (byte)(((int)_fnCode /          10 ) % 10);

                    // now go the data
                    for (i = 0; i < _msgLen; i++)
                        _msg[16 + i] = _data[i];

                    // now calculate the checksum
                    for (i = 1; i < 16 + _msgLen; i++)
                        n += _msg[i];
                    _msg[16 + _msgLen] = (byte)(n % 10);

                    _msg[17 + _msgLen] = 16;
                }

                // The built frame is cached; the setters clear it so the next read rebuilds it.
                return _msg;
            }
        }

		public UInt32 Address
		{ 
			get 
			{
				return _address;
			}
			set
			{
				// Clearing the cached frame makes the next Message read rebuild it with the new
				// value.
				_msg = null;	// this will ensure the message gets re-built
				_address = value;
			}
		}

		public byte SubAddress
		{ 
			get 
			{
				return _subAddr;
			}
			set
			{
				_msg = null;	// this will ensure the message gets re-built
				_subAddr = value;
			}
		}

		public FunctionCodes FunctionCode
		{ 
			get 
			{
				return _fnCode;
			}
			set
			{
				_msg = null;	// this will ensure the message gets re-built
				_fnCode = value;
			}
		}

        public string DataHexEncoded
        {
            get
            {
                if (Data == null)
                    return "";
                return HexFunctions.ByteArrayToHexEncStr(Data);
            }
        }

		public byte[] Data
		{ 
			get 
			{
				if (_data == null)
				{
					// A null data array becomes empty with length zero, so Message and ChecksumOK
					// never index past it.
					_data = new byte[0];
					_msgLen = 0;
				}

				return _data;
			}
			set
			{
				_msg = null;	// this will ensure the message gets re-built
				
				_data = value;

				if (value != null)
				{
					_msgLen = _data.Length;
				}
				else
				{
					_msgLen = 0;
				}
			}
		}

        private int _messageID = -1; // Stores an ID to identify the message

        public int MessageID
        {
            get { return _messageID; }
            set { _messageID = value;}
        }

        /// <summary>
        /// Static function to convert a byte array into a string
        /// </summary>
        /// <param name="buffer">A byte array to convert to a string</param>
        /// <param name="bufferLength">The length of the bytes in the byte array to convert to string</param>
        /// <returns>A string contain the contents of the array</returns>
        public static string ConvertBufferToString(byte[] buffer, int bufferLength)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "The byte[] {buffer} cannot be null");
            }

            var value = new char[bufferLength];

            // Each byte maps straight to a char code; bufferLength must not exceed buffer.Length
            // or this throws.
            for (int j = 0; j < bufferLength; j++)
            {
                value[j] = (char) buffer[j];
            }

            return new string(value);
        }

        public bool AckReceived
        {
            get { return _ackReceived; }
            set {  _ackReceived = value; }
        }

        /// <summary>
        /// Check whether the checksum of this message is correct
        /// </summary>
        public bool ChecksumOK
        {
            get
            {
                int address = (int)Address;
                int sum = 0;
                // Adds the same address digits that Message writes into the frame, so both sides
                // produce the same digit sum.
                sum += CharValue(address);
                sum += CharValue(address / 10);
                sum += CharValue(address / 100);
                sum += CharValue(address / 100000);
                sum += CharValue(SubAddress);

                int function = (int)FunctionCode; 
                // CharValue of the function code alone gives its units digit; divided by 10 it
                // gives the tens digit.
                sum += CharValue(function / 10);
                sum += CharValue(function);

                for (int i = 0; i < _msgLen; i++)
                {
                    sum += CharValue(Data[i]);
                }
                
                // Passes when the stored checksum equals the last decimal digit of the digit sum.
                return this.CheckSum == (byte)(sum % 10);
            }
        }

        /// <summary>
        /// Returns the last decimal digit; a negative input gives a negative result.
        /// </summary>
        private int CharValue(int value)
        {
            return value % 10;
        }
    }
}
