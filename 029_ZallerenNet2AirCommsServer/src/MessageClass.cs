/*
 * Builds and parses framed messages for a board link that wraps its payload in two AES layers.
 * Inbound bytes go through the first constructor. It checks the frame's start byte, length and
 * checksum, then decrypts the outer layer with the fixed USB key. Command 135 frames are then
 * retried against the shared keys in search order until a CRC32 matches, and the fields are split
 * out with the CRC deciding _valid. The second constructor applies the same layout in reverse to
 * fill _byteArray. Both depend on the static key table and search order that the static
 * constructor fills through InitKeys and SetKeys.
 */
using Zalleren.Cryptography;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System;
using System.Security.Cryptography;

namespace Zalleren.Net2.AirCommsServer
{
    public class MessageClass
    {


        /// <summary>
        /// Class for handling Encryption keys used in communications with the ti board
        /// </summary>
        public class EncryptionKey
        {
            /// <summary>
            /// Holds the 16 raw key bytes; it stays zeroed unless the constructor receives a
            /// 32-character string.
            /// </summary>
            public byte[] _key = new byte[16];

            public EncryptionKey(string key)
            {
                // Each pair of hex digits becomes one byte, so a string starting "0A1B" gives
                // _key[0]=0x0A and _key[1]=0x1B. Any other length leaves the key zeroed, and a
                // non-hex pair makes Convert.ToByte throw a FormatException.
                if (key.Length == 32)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        _key[i] = Convert.ToByte(key.Substring(i * 2, 2), 16);
                    }
                }
            }

        }

        /// <summary>
        /// Complete outbound frame, filled only by the second constructor; it stays null for parsed
        /// inbound messages.
        /// </summary>
        public byte[] _byteArray;
        // MAC Length - This is now a MAC for the board on the device being communicated with
        public const int MAC_LENGTH = 8;
        /// <summary>
        /// The MAC occupies bytes 4 to 11, directly after STX, total length, message length and
        /// command.
        /// </summary>
        public const int MAC_OFFSET = 4;
        public const int CHECKSUM_LENGTH = 1;
        public const int LINK_QUALITY_LENGTH = 1;
        public const int CRC32_LENGTH = 4;
        /// <summary>
        /// The sequence id is 48 bits: it is read with ToUInt48 inbound and taken as the first six
        /// bytes of the timestamp outbound.
        /// </summary>
        public const int SEQID_LENGTH = 6;

        // Inbound messages: STX, total length, message length, command, MAC,
        // link quality, sequence id, data, CRC32 and checksum.
        // This is the absolute position expected in the data section
        public const int LINK_QUALITY_OFFSET_NANO = 12;
        /// <summary>
        /// Inbound layout: link quality at byte 12, sequence id at bytes 13 to 18, then data from
        /// byte 19.
        /// </summary>
        public const int SEQUENCEID_OFFSET_NANO = 13;
        public const int DATA_OFFSET_NANO = 19;
        public const int HEADER_LENGTH = 4;     // STX + LEN + MSG_LEN + COMMAND

        // Message type
        public byte _command;

        // Return value (Encryption key if any dealing with messages, which one has been ACK'd if a notification)
        public int _encryptionKey;
        /// <summary>
        /// _len is the whole frame length (16k + 4), while _messageLen is the meaningful length
        /// that the decrypted frame is cut down to.
        /// </summary>
        public byte _stx, _messageLen, _len, _checksum, _linkQuality;
        /// <summary>
        /// _memoryAddress is only read from the frame when the MAC value is nonzero. _crc32 keeps
        /// the CRC as read from the frame.
        /// </summary>
        public uint _memoryAddress, _crc32;
        public byte[] _data;

        // Number of keys to iterate through
        public static int _numberEncryptionkeys;
        /// <summary>
        /// _valid is set only on a CRC match or on a recognised short request. _nakReceived is set
        /// only by a short status update.
        /// </summary>
        public bool _valid, _nakReceived;

        // Timestamp for when the inbound message was received
        private ulong _inboundTimestamp;
        private ulong _outboundMessageTimestamp;

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static EncryptionKey usbKey;
        private static EncryptionKey[] _encryptionKeys;
        /// <summary>
        /// Maps a search position to an index in _encryptionKeys; rebuilt by every SetKeys call.
        /// </summary>
        private static int[] _keySearchOrder;

        /// <summary>
        /// Keys are loaded first, so an empty cached key list makes SetKeys throw during type
        /// initialisation.
        /// </summary>
        static MessageClass()
        {
            InitKeys();
            usbKey = new EncryptionKey(RemoteSharedKey.DEFAULT_SHARED_KEY);
        }
        public ulong MacValue
        {
            get
            {
                return ConvertMacArrayToValue(_macAddress);
            }
        }


        /// <summary>
        /// Convert Array to ulong
        /// </summary>
        /// <param name="macAddress">byte array length 8</param>
        /// <returns></returns>
        public static ulong ConvertMacArrayToValue(byte[] macAddress)
        {
            ulong temp = 0;

            if (macAddress == null)
            {
                throw new NullReferenceException("macAddress argument cannot be null");
            }

            // A null array raises NullReferenceException and any length other than 8 raises a
            // plain Exception.
            if (macAddress.Length != MAC_LENGTH)
            {
                throw new Exception("macAddress must have a 8 byte length");
            }

            // Bytes are read little-endian, so byte 0 is least significant: {0x01,0,0,0,0,0,0,0}
            // gives 1, and {0,0x01,0,...} gives 256.
            for (int i = MAC_LENGTH - 1; i >= 0; i--)
            {
                temp = (temp << 8) + macAddress[i];
            }

            return temp;
        }

        public static void InitKeys()
        {
            EncryptionKey[] keys;

            // One EncryptionKey is made per cached string, in the same order, so the position in
            // this array is the key number that callers pass around.
            string[] _keyArray = RemoteSharedKey.CachedAllSharedKeys;

            keys = new EncryptionKey[_keyArray.Length];

            int i = 0;

            for (; i < _keyArray.Length; i++)
                keys[i] = new EncryptionKey(_keyArray[i]);
 
            SetKeys(keys);
        }

        /// <summary>
        /// Replaces the whole key table and recomputes the search order and count. The array must
        /// not be empty, or writing _keySearchOrder[0] goes out of range.
        /// </summary>
        public static void SetKeys(EncryptionKey[] keys)
        {
            _encryptionKeys = keys;
            int i = 0;

            _keySearchOrder = new int[keys.Length];
            _numberEncryptionkeys = keys.Length;

            // Set up search order - keys are likely to be tried in an ever decreasing order (irrespective of whether they are found)
            // best of both worlds here is to set the current key up first, and then the default and then decreasing
            // if there is only one key then put that one in first otherwise do the above.
            if (keys.Length == 1)
            {
                _keySearchOrder[0] = 0;
            }
            else
            {
                // With 4 keys the order becomes [3, 0, 2, 1]: last key first, key 0 second, then
                // the rest descending.
                _keySearchOrder[0] = keys.Length - 1;
                _keySearchOrder[1] = 0;

                for (i = 2; i < keys.Length; i++)
                {
                    _keySearchOrder[i] = keys.Length - i;
                }
            }
        }

        public static int NumKeys
        {
            get
            {
                return _numberEncryptionkeys;
            }
        }

       /// <summary>
       /// Retrieve the key num from the offset
       /// </summary>
       /// <param name="offset">Key Searchorder offset</param>
       /// <returns>Key number</returns>
        public static int GetKeyNum(int offset)
        {
            // The offset is a position in the search order, not a key index; anything outside
            // 0..NumKeys-1 throws.
            return _keySearchOrder[offset];
        }

        public MESSAGE_TYPE MessageType
        {
            // Raw cast of the command byte; for command 135 frames it may already have been
            // replaced from the inner payload.
            get { return (MESSAGE_TYPE)_command; }
        }

        public MessageClass(byte[] mData)
        {
            byte[] tempVal;
            byte[] newMessageData;
            byte[] crcCheck;

            _bridgeMac = new byte[MAC_LENGTH];
            _macAddress = new byte[MAC_LENGTH];

            ulong macAddress = 0;
            // 19 + 4 + 1 = 24: the smallest frame holding a sequence id, a CRC32 and a checksum
            // but no data.
            const int MESSAGE_SIZE = DATA_OFFSET_NANO + CRC32_LENGTH + CHECKSUM_LENGTH;

            int macLength;

            bool valid = false;
            int ki;

            // Outer layer: USB key, zero IV, no padding, so every buffer passed in is sized to
            // whole 16-byte blocks.
            AES aesUsb = new AES();
            aesUsb.KeySize = 128;
            aesUsb.Key = usbKey._key;
            aesUsb.IV = new byte[16];
            aesUsb.PaddingMode = PaddingMode.None;

            _valid = false;

            try
            {
                if (mData != null)
                {
                    if (mData.Length > 3)
                    {
                        _stx = mData[0];
                        _len = mData[1];
                        _messageLen = mData[2];


                        // Example: len 36 with messageLen 29 passes, because 36 % 16 == 4 and
                        // padding 36 - 4 - 29 = 3 is under one block. The checksum is verified
                        // over the still-encrypted bytes.
                        if (_stx == 2 && _len == mData.Length && (_len % 16) == HEADER_LENGTH && (_len - _messageLen) >= 0 && (_len - HEADER_LENGTH - _messageLen) < 16 && CheckChecksum(mData))
                        {
                            // Decrypt everything between the header and the checksum
                            tempVal = new byte[_len - HEADER_LENGTH];
                            // Bytes 3 to _len-2 form _len-4 bytes, a whole number of blocks; the
                            // final checksum byte is excluded.
                            Array.Copy(mData, 3, tempVal, 0, _len - HEADER_LENGTH);

                            tempVal = aesUsb.Decrypt(tempVal);

                            // Plaintext is written back over the ciphertext in place, so mData now
                            // holds the decrypted frame.
                            Array.Copy(tempVal, 0, mData, 3, tempVal.Length);

                            // Truncate message based on real size
                            System.Array.Resize<byte>(ref mData, _messageLen);
                            // Resizing to _messageLen drops the block padding, so later offsets
                            // measured from the end refer to the real message.
                            _command = mData[3];

                            // Command 135 carries an inner payload encrypted with one of the
                            // shared keys, which has to be found by trial.
                            if (_command == 135)
                            {
                                // Every key attempt may rewrite and shrink mData, so a copy is
                                // kept to restore it before each try.
                                newMessageData = new byte[mData.Length];

                                // Save message data for whole message - for backup for error processing later.
                                Array.Copy(mData, newMessageData, mData.Length);

                                // From here _len is the message length, so the inner block is
                                // _messageLen - 14 bytes; for example 46 gives 32 bytes starting
                                // at byte 13.
                                _len = _messageLen;

                                // Decrypt message with different keys until a valid one is found. 
                                for (ki = 0; ki < _encryptionKeys.Length; ki++)
                                {
                                    Array.Resize<byte>(ref mData, newMessageData.Length);
                                    Array.Copy(newMessageData, mData, newMessageData.Length);
                                    try
                                    {
                                        tempVal = new byte[_len - HEADER_LENGTH - MAC_LENGTH - LINK_QUALITY_LENGTH - CHECKSUM_LENGTH];

                                        aesUsb.Key = _encryptionKeys[_keySearchOrder[ki]]._key;

                                        Array.Copy(mData, SEQUENCEID_OFFSET_NANO, tempVal, 0, tempVal.Length);

                                        tempVal = aesUsb.Decrypt(tempVal);

                                        // tempVal[0] is the inner payload length; it must exceed
                                        // 21 and fit in the decrypted bytes after itself, or the
                                        // key is treated as wrong.
                                        if (tempVal[0] > 21 && tempVal[0] <= (tempVal.Length - 1))
                                        {
                                            if (tempVal[1] != 1)
                                            {
                                                _command = tempVal[1];
                                            }
                                            else
                                            {
                                                // When tempVal[1] is 1, the command comes from
                                                // tempVal[8]. The plaintext is moved to byte 13 and
                                                // mData is trimmed: for a 32-byte block with
                                                // tempVal[0]=25, 24 bytes are copied and mData
                                                // shrinks by 8.
                                                _command = (byte)(32 + tempVal[8]);

                                                Array.Copy(tempVal, 2, mData, SEQUENCEID_OFFSET_NANO, tempVal[0] - 1);

                                                System.Array.Resize<byte>(ref mData, mData.Length - (tempVal.Length - tempVal[0] + 1));
                                            }

                                            // The stored CRC is kept complemented and is read from
                                            // the four bytes just before the checksum.
                                            _crc32 = ~ConvertUtil.ToUInt32(mData, mData.Length - CRC32_LENGTH - CHECKSUM_LENGTH);

                                            // The CRC covers tempVal[0] - 5 bytes starting at
                                            // tempVal[2].
                                            crcCheck = new byte[tempVal[0] - CRC32_LENGTH - CHECKSUM_LENGTH];
                                            Array.Copy(tempVal, 2, crcCheck, 0, tempVal[0] - CRC32_LENGTH - CHECKSUM_LENGTH);
                                        }
                                        else
                                            crcCheck = new byte[0];
                                    }
                                    catch (Exception )
                                    {
                                        // Length errors or decrypt failures during a trial count
                                        // as a wrong key rather than aborting the parse.
                                        crcCheck = new byte[0];
                                    }

                                    if (crcCheck.Length != 0 && Zalleren.Net2.Utils.Crc32.GetCrc32(crcCheck) == _crc32)
                                    {
                                        // Records the actual key number, not the search position,
                                        // so replies can use the same key.
                                        _encryptionKey = _keySearchOrder[ki];
                                        valid = true;
                                        break;
                                    }
                                }

                                if (!valid)
                                {
                                    // When no key matches, the constructor returns early with
                                    // _valid false and the fields only partly filled.
                                    return;
                                }
                            }

                            Array.Copy(mData, MAC_OFFSET, _macAddress, 0, MAC_LENGTH);

                            // Builds the same little-endian value as ConvertMacArrayToValue
                            // without its length checks.
                            for (ki = 0; ki < MAC_LENGTH; ki++)
                            {
                                macAddress = macAddress * 256 + _macAddress[MAC_LENGTH - 1 - ki];
                            }

                            if (mData.Length >= MESSAGE_SIZE)
                            {
                                // The remaining data byte count: a 30-byte frame has 6.
                                macLength = mData.Length - MESSAGE_SIZE;

                                _linkQuality = mData[LINK_QUALITY_OFFSET_NANO];
                                _inboundTimestamp = ConvertUtil.ToUInt48(mData, SEQUENCEID_OFFSET_NANO);

                                // A zero MAC means the whole region is data, and the CRC covers
                                // the sequence id plus data.
                                if (macAddress == 0)
                                {
                                    _data = new byte[macLength];
                                    _memoryAddress = 0;

                                    Array.Copy(mData, DATA_OFFSET_NANO, _data, 0, macLength);

                                    crcCheck = new byte[_data.Length + SEQID_LENGTH];

                                }
                                else if (macLength >= MAC_OFFSET)
                                {
                                    // For a nonzero MAC, the first 4 data bytes are a memory
                                    // address. A 30-byte frame gives the address at bytes 19 to
                                    // 22, data at 23 to 24, the CRC at 25 to 28 and the checksum
                                    // at 29.
                                    macLength -= MAC_OFFSET;
                                    _data = new byte[macLength];
                                    _memoryAddress = ConvertUtil.ToUInt32(mData, DATA_OFFSET_NANO);
                                    Array.Copy(mData, DATA_OFFSET_NANO + MAC_OFFSET, _data, 0, macLength);

                                    crcCheck = new byte[_data.Length + SEQID_LENGTH + MAC_OFFSET];

                                }
                                else
                                {
                                    _logger.ErrorFormat("MessageLength issue: {0}\n", macLength);
                                    return;
                                }

                                // Sequence id, optional address and data sit next to each other
                                // from byte 13, so a single copy fills crcCheck.
                                Array.Copy(mData, SEQUENCEID_OFFSET_NANO, crcCheck, 0, crcCheck.Length);

                                _crc32 = ConvertUtil.ToUInt32(mData, mData.Length - CHECKSUM_LENGTH - CRC32_LENGTH);
                                _checksum = mData[mData.Length - CHECKSUM_LENGTH];

                                // The frame stores the complement of the CRC32, so it is inverted
                                // before comparing.
                                if (Zalleren.Net2.Utils.Crc32.GetCrc32(crcCheck) != ~_crc32)
                                {
                                    _valid = false;
                                }
                                else
                                {
                                    _valid = true;
                                }
                            }
                            else
                            {
                                // Frames shorter than 24 bytes have no CRC; only a few command and
                                // length pairs are accepted, and the serial number is used just
                                // for logging.
                                uint nanoSerialNumber = EUI64MAC.MacAddressToSerialNumber(macAddress);

                                if (_command == (0x41 + 1) &&
                                    (_messageLen == 9 && mData.Length == 9))
                                {
                                    byte[] nanoId = new byte[MAC_LENGTH];
                                    Array.Copy(mData, MAC_OFFSET, nanoId, 0, MAC_LENGTH);
                                    _logger.InfoFormat("NANO {0} is asking for nanoId {1}",
                                                       nanoSerialNumber,
                                                       HexFunctions.ByteArrayToReversedHexEncStr(nanoId));
                                    _valid = true;
                                }
                                else if (_command == (0x10 + 1) &&
                                         (_messageLen == 9 && mData.Length == 9))
                                {
                                    byte[] nanoId = new byte[MAC_LENGTH];
                                    Array.Copy(mData, MAC_OFFSET, nanoId, 0, MAC_LENGTH);
                                    _logger.WarnFormat("Bootloader [NANO {0}] is asking for nanoId {1}",
                                                       nanoSerialNumber,
                                                       HexFunctions.ByteArrayToReversedHexEncStr(nanoId));
                                    _valid = true;
                                }
                                else if (_command == 0x0F && mData.Length == (0x10 + 1))
                                {
                                    _logger.WarnFormat("StatusUpdate receiver from nano {0}, address {1}, status {2}",
                                                       nanoSerialNumber,
                                                       macAddress,
                                                       (TiMacStatus)mData[SEQUENCEID_OFFSET_NANO]);
                                    _nakReceived = true;
                                }
                                else
                                {
                                    // Any other short frame stays invalid and is logged with a hex
                                    // dump.
                                    _logger.WarnFormat("Weird message Length found: {0}", mData.Length);

                                    _logger.WarnFormat("Hex String: {0}", HexFunctions.ByteArrayToHexEncStr(mData));
                                }
                            }
                        }
                        else
                        {
                            _logger.DebugFormat("MAC address invalid {0} len {1} msgLen {2} ", _stx, _len, mData.Length);
                        }
                    }
                    else
                    {
                        _logger.Warn("Incoming data was less than 5 bytes???");
                    }
                }
                else
                {
                    _logger.Warn("Data sent to messageClass within airComms was NULL!!??!");
                }

                if (!_valid)
                {
                    _valid = false;
                }
            }
            catch (Exception e)
            {
                // Any exception marks the message invalid. The hex conversion has its own try, so
                // a logging failure cannot escape the constructor.
                _valid = false;
                var hexString = string.Empty;
                try
                {
                    if (mData != null)
                    {
                        hexString = HexFunctions.ByteArrayToHexEncStr(mData);
                    }
                }
                catch(Exception exc2)
                {
                    _logger.Error("Conversion of mdata to hex string", exc2);
                }
                _logger.Error("Software caught exception "+ hexString+" ", e);
            }
        }

        public ulong OutboundMessageTimestamp
        {
            get
            {
                return _outboundMessageTimestamp;
            }
        }

        private readonly byte[] _bridgeMac = new byte[MAC_LENGTH];

        public byte[] _macAddress = new byte[MAC_LENGTH];

        /// <summary>
        /// EncryptionKey is an index into _encryptionKeys, not a search position. A null MAC
        /// selects the zero bridge MAC and skips the inner layer.
        /// </summary>
        public MessageClass(byte[] macAddress, BOARD_CMD Command, byte[] Data, int EncryptionKey)
        {
            AES aesUsb = new AES();
            aesUsb.KeySize = 128;
            aesUsb.IV = new byte[16];
            aesUsb.PaddingMode = PaddingMode.None;

            byte newKey = 0;
            byte[] encryptData1, encryptData2;
            int i;

            // The allocated timestamp doubles as the sequence id placed in the payload.
            _outboundMessageTimestamp = Zalleren.Net2.AirCommsServer.MessageTimestampAllocator.Instance.GetNextMessageTimestamp;

            if (Data == null)
            {
                Data = new byte[0];
            }

            if (macAddress != null)
            {
                Array.Copy(macAddress, _macAddress, MAC_LENGTH);

                // A nonzero first key byte selects inner encryption. With 5 data bytes: (6+5+4+16)
                // & ~15 = 16, so _messageLen = 12 + 16 + 1 = 29.
                if (_encryptionKeys[EncryptionKey]._key[0] != 0)
                {
                    _messageLen = (byte)(12 + ((6 + Data.Length + 4 + 16) & ~0x0F) + 1);
                }
                else
                {
                    // Without inner encryption the payload is a length byte plus sequence id, data
                    // and CRC; 5 data bytes give 12 + 16 + 1 = 29.
                    _messageLen = (byte)(12 + (6 + Data.Length + 4 + 1) + 1);
                }
            }
            else
            {
                Array.Copy(_bridgeMac, _macAddress, MAC_LENGTH);

                _messageLen = (byte)(23 + Data.Length);
            }

            // Rounds up so that bytes 3 to _len-2 fill whole blocks: _messageLen 29 gives (40 &
            // ~15) + 4 = 36, which meets the inbound rule _len % 16 == 4.
            _len = (byte)(HEADER_LENGTH + ((_messageLen + 11) & ~0x0F));

            _byteArray = new byte[(int)_len];

            _byteArray[0] = _stx = 2;

            _byteArray[1] = _len;

            _byteArray[2] = _messageLen;

            _byteArray[3] = _command = (byte)Command;

            Array.Copy(_macAddress, 0, _byteArray, MAC_OFFSET, MAC_LENGTH);

            // Sequence id followed by the data
            encryptData1 = new byte[Data.Length + SEQID_LENGTH];

            Array.Copy(ConvertUtil.ToByteArray(_outboundMessageTimestamp), encryptData1, SEQID_LENGTH);

            Array.Copy(Data, 0, encryptData1, SEQID_LENGTH, Data.Length);

            // Calculate CRC32 to check at the other end   
            encryptData1 = Zalleren.Net2.Utils.Crc32.AddCrc32(encryptData1);

            if (macAddress != null)
            {
                // The inner block is a length byte plus payload, padded to the next multiple of 16
                // with at least one spare byte (15 bytes give 16, 16 give 32), or exactly one byte
                // longer when not encrypted.
                byte[] Data1 = new byte[_encryptionKeys[EncryptionKey]._key[0] != 0 ? (encryptData1.Length + 16) & ~0x0F : encryptData1.Length + 1];

                Data1[0] = (byte)encryptData1.Length;

                Array.Copy(encryptData1, 0, Data1, 1, encryptData1.Length);

                aesUsb.Key = _encryptionKeys[EncryptionKey]._key;

                // encryptData1 is resized so the inner block, encrypted or not, replaces it as the
                // payload.
                Array.Resize<byte>(ref encryptData1, Data1.Length);

                Array.Copy(_encryptionKeys[EncryptionKey]._key[0] != 0 ? aesUsb.Encrypt(Data1) : Data1, encryptData1, encryptData1.Length);
            }

            // The key is switched back only after the inner layer is done, because the outer layer
            // must use the USB key.
            aesUsb.Key = usbKey._key;

            // Outbound payload starts at byte 12, whereas inbound inner data is read from byte 13.
            Array.Copy(encryptData1, 0, _byteArray, LINK_QUALITY_OFFSET_NANO, encryptData1.Length);

            // Only encrypt the remainder of the message, leave the header and checksum out.
            encryptData2 = new byte[_byteArray.Length - HEADER_LENGTH];

            // Encrypts the same bytes 3 to _len-2 that the inbound constructor decrypts, leaving
            // the checksum byte outside.
            Array.Copy(_byteArray, 3, encryptData2, 0, encryptData2.Length);

            Array.Copy(aesUsb.Encrypt(encryptData2), 0, _byteArray, 3, encryptData2.Length);

            // The checksum is taken over the ciphertext of bytes 0 to _len-2. The last byte is
            // that sum XOR 0xFF, so all bytes add up to 0xFF mod 256; a sum of 0x34 gives 0xCB.
            newKey += (byte)(_byteArray[0] + _byteArray[1] + _byteArray[2]);

            for (i = 0; i < _byteArray[1] - HEADER_LENGTH; i++)
            {
                newKey += _byteArray[3 + i];
            }
            _byteArray[_len - 1] = (byte)(newKey ^ 0xFF);
        }

 
        public ulong InboundTimestamp
        {
            get
            {
                return _inboundTimestamp;
            }
        }

        /// <summary>
        /// Check the checksum of the buffer
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool CheckChecksum(byte[] data)
        {
            bool valid = false;
            byte newKey = 0;

            // The sum includes the checksum byte itself and wraps modulo 256 in the byte variable.
            for (int i = 0; i < data.Length; i++)
            {
                newKey += data[i];
            }

            if (newKey == 0xFF)
            {
                valid = true;
            }

            return valid;
        }
    }
}
