/*
 * Holds one 13-byte event record and converts it to and from bytes at fixed offsets. The time sits
 * at 0, the user code or card at 4 and a 16-bit event code at 8. The sub-event, detail and
 * sequence ID follow at 10, 11 and 12.
 */
using System;
using System.Collections.Generic;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer {
    public class EventRecord : IRecord {
        public uint _timeEvent;
        public uint _user_code_or_card;
        public Net2EventTypes _eventCode;
        public byte _sequenceID;
        public Net2EventSubTypes _subEvent;
        public byte _detail;


        /// <summary>
        /// Needs at least 13 bytes, and later bytes are ignored. A sub-event byte of 255 is read as
        /// the enum's default value, zero, so ToByteArray writes it back as 0.
        /// </summary>
        public void SetFromByteArray(byte[] value) {
            _timeEvent = ConvertUtil.ToUInt32(value, 0);
            _user_code_or_card = ConvertUtil.ToUInt32(value, 4);
            _eventCode = (Net2EventTypes)ConvertUtil.ToUInt16(value, 8);
            if (value[10] != 255) {
                _subEvent = (Net2EventSubTypes)value[10];
            } else {
                _subEvent = default(Net2EventSubTypes);
            }
            _detail = value[11];
            _sequenceID = value[12];
        }


        public RecordType Type {
            get { return RecordType.Event; }
        }

        
        /// <summary>
        /// Writes to fixed offsets in a new 13-byte array, so the order of the writes does not
        /// change the result.
        /// </summary>
        public byte[] ToByteArray() {
            byte[] retVal = new byte[13];
            ConvertUtil.ToByteArray((ushort)_eventCode).CopyTo(retVal, 8);
            retVal[12] = _sequenceID;
            ConvertUtil.ToByteArray(_timeEvent).CopyTo(retVal, 0);
            retVal[11] = _detail;
            retVal[10] = (byte)_subEvent;
            ConvertUtil.ToByteArray(_user_code_or_card).CopyTo(retVal, 4);
            return retVal;
        }
    }
}
