/*
 * Record of one received message: its type, 64-bit address, payload bytes, link quality, flash and
 * EEPROM CRCs, encryption key and receive time. Only MsgType can change after construction. The
 * payload array reference is stored exactly as passed in.
 */
using System;

namespace Zalleren.Net2.AirCommsServer
{
    public class NanoEvent
    {
        public DateTime Received { get; private set; }

        public int EncryptionKey { get; private set; }

        public MESSAGE_TYPE MsgType { get; set; }

        public ulong Address { get; private set; }

        public byte[] MessageData { get; private set; }

        public byte LinkQuality { get; private set; }

        public uint CrcFlash { get; private set; }

        public uint CrcEeprom { get; private set; }

        public NanoEvent(MESSAGE_TYPE msgType, ulong address, byte[] messageData, byte linkQuality, uint crcFlash, uint crcEeprom, int encryptionKey, DateTime recd)
        {
            Received = recd;
            EncryptionKey = encryptionKey;
            CrcFlash = crcFlash;
            LinkQuality = linkQuality;
            CrcEeprom = crcEeprom;
            MsgType = msgType;
            MessageData = messageData;
            Address = address;
        }
    }
}
