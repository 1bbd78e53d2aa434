/*
 * Builds and parses framed reader messages laid out as start byte, length byte, message id,
 * command, payload and a trailing checksum byte. When bit 0x80 of the message id is set, the
 * command and payload are XORed with a 16-slot key table, starting at the slot in the id's low
 * nibble. EncodeMessage builds a frame and DecodeMessage unpacks one, and both store the frame
 * fields on the instance.
 */
using log4net;
using System;

namespace Zalleren.Net2.Utils.UsbReaderSupport
{
    public class usbReaderData
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public byte _command;
        public byte StartByte;
        public byte MessageId;
        public byte _len;
        public byte[] _data = null;
        public byte _checksum;
        public bool _error = false;

        /// <summary>
        /// Indexes into this table are always masked with 0x0f, so they wrap around after slot 15.
        /// </summary>
        private static readonly char[] SCI_KEY = "KEY_PLACEHOLDER_".ToCharArray();

        /// <summary>
        /// Returns true and fills the public fields only when the frame passes the length and
        /// checksum checks; any exception is logged and treated as failure.
        /// </summary>
        public bool DecodeMessage(byte[] rxMsg)
        {
            byte[] l_pbyData = null;
            byte key = 0;
            byte l_bLen = 0;
            try
            {
                bool secure = false;

                _error = false;
                _data = new byte[0];
                l_bLen = rxMsg[1];
                // The slot count is length minus 4, which covers the payload plus the checksum
                // byte. A length below 4 throws here and is caught as a failure.
                l_pbyData = new byte[rxMsg[1] - 4];
                MessageId = rxMsg[2];

                if (rxMsg.Length >= 5)
                {
                    int keyIndex = rxMsg[2] & 0x0f;

                    if (l_bLen <= 64)
                    {
                        if ((MessageId & 0x80) != 0)
                            secure = true;

                        if (secure)
                        {
                            key = (byte)(rxMsg[3] ^ SCI_KEY[keyIndex]);
                            keyIndex++;
                        }
                        else
                        {
                            key = rxMsg[3];
                        }

                        // The checksum sums raw (still encrypted) bytes, including the trailing
                        // checksum byte, and the sum must wrap to 2.
                        _checksum = (byte)(rxMsg[0] + rxMsg[1] + rxMsg[2] + rxMsg[3]);

                        // For a length of 7, bytes 4 to 6 fill three slots, and the resize below
                        // drops the decoded checksum slot, leaving 2 payload bytes.
                        for (int i = 4; i < l_bLen; i++)
                        {
                            keyIndex = keyIndex & 0x0f;

                            if (secure)
                            {
                                l_pbyData[i - 4] = (byte)(rxMsg[i] ^ SCI_KEY[keyIndex]);
                                keyIndex++;
                            }
                            else
                            {
                                l_pbyData[i - 4] = rxMsg[i];
                            }
                            _checksum += rxMsg[i];
                        }

                        if (_checksum != 2)
                            _error = true;
                    }
                    else
                    {
                        _error = true;
                    }
                }
                else
                {
                    _error = true;
                }

                if (!_error)
                {
                    StartByte = rxMsg[0];
                    MessageId = rxMsg[2];
                    _len = rxMsg[1];
                    // Holds the decrypted command.
                    _command = key;
                    Array.Resize(ref l_pbyData, l_pbyData.Length - 1);
                    _data = l_pbyData;
                }
            }
            catch (Exception ex)
            {
                _error = true;
                _logger.Info("Could not decode response", ex);
            }
            return _error == false;
        }

        public byte[] EncodeMessage(byte cmd, byte[] rxMsg, bool secure)
        {
            byte[] data = null;
            Random rnd = new Random();
            // A new Random is created on each call, and only its low 8 bits are kept.
            MessageId = (byte)(rnd.Next() & 0xFF);

            if (secure)
                MessageId |= 0x80;

            int keyIndex = MessageId & 0x0f;

            data = new byte[5 + rxMsg.Length];
            data[0] = StartByte = 0x02;
            data[1] = _len = (byte)(5 + rxMsg.Length);
            data[2] = MessageId;

            if (secure)
            {
                data[3] = (byte)(cmd ^ SCI_KEY[keyIndex]);
                keyIndex++;
            }
            else
                data[3] = cmd;

            // Unlike after decoding, _command here holds the command byte as sent, which is
            // encrypted when secure is true.
            _command = data[3];

            _checksum = (byte)(StartByte + MessageId + _len + _command);
            for (int i = 0; i < rxMsg.Length; i++)
            {
                keyIndex = keyIndex & 0x0f;
                if (secure)
                {
                    data[4 + i] = (byte)(rxMsg[i] ^ SCI_KEY[keyIndex]);
                    keyIndex++;
                }
                else
                {
                    data[4 + i] = rxMsg[i];
                }
                _checksum += data[4 + i];
            }
            // Example: an unsecured command 0x10 with id 0x05 and payload {0x01} sums to 0x1E, so
            // the last byte is 0x1E^0x02 = 0x1C.
            data[rxMsg.Length + 4] = (byte)(_checksum ^ 0x02);
            return data;
        }
    }
}
