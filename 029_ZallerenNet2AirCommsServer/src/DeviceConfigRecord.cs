/*
 * Holds one device configuration record as a set of public fields and converts it to and from a
 * fixed 36-byte layout. SetFromByteArray reads each field from a fixed offset. ToByteArray writes
 * the fields back to the same offsets in a new array, so the order of the writes inside it does
 * not change the result. The constructor passes SetFromByteArray an array of 36 bytes that are all
 * 255. Until real data is loaded, every field read there holds its largest value and every flag is
 * true.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer {
    public class DeviceConfigRecord : IRecord {
        /// <summary>
        /// Values come from a raw byte cast at offset 25, so any byte is accepted. The members take
        /// 0 to 5 in declaration order, and a byte such as 255 gives a value with no name.
        /// </summary>
        public enum DecodeType {
            ClockAndData, Wiegand26, WiegandCustom,
            // Names the callers use that the declaration above lacks.
            Native, NineHex, RawData
        }

        public uint _doorOpenTime;
        public uint _disabledDoorOpenTime;
        public ushort _timedDoorOpening;
        public byte _defaultReaderConfig;
        public byte _timedReaderConfig;
        public ushort _timezoneReader;
        public ushort _entryBottonMode;
        public byte _lockConfig;
        public byte _relayConfig;
        public byte _alarmConfig;
        public byte _exitButtonConfig;
        public byte _doorContactAlarmConfig;
        public byte _psuAlarmConfig;
        public byte _tamperAlarmConfig;
        public byte _readerType;
        public byte _cardFormat;
        public DecodeType _decodeType;
        public bool _silentOperation;
        public bool _lowPowerMode;
        public bool _privacyMode;
        public byte _instatedSentinel;
        public byte _secondaryChannelIndex;
        public bool _validateTimezoneAccess;
        public byte _customStart;
        public bool _customReadForward;
        public byte _customNumberOfDigits;
        public ushort _ScheduledWakeInterval;

        /// <summary>
        /// Matches the array length used by the constructor, the highest offset SetFromByteArray
        /// reads (35) and the length of ToByteArray's output.
        /// </summary>
        public const int sizeOfConfigRecord = 36;

        public DeviceConfigRecord() {
            // With 0xFF bytes the uint fields become uint.MaxValue and the ushort fields 65535,
            // whatever byte order ConvertUtil uses. The flags become true, and _decodeType becomes
            // the unnamed value 255.
            byte[] tbabyte = new byte[36];
            for (int x = 0; x < tbabyte.Length; x += 1) { tbabyte[x] = 255;  }

            SetFromByteArray(tbabyte);
        }

        public RecordType Type {
            get { return RecordType.Config; }
        }

        /// <summary>
        /// Needs at least 36 bytes because it reads up to index 35, and bytes past 35 are ignored.
        /// Multi-byte fields take 4 bytes (offsets 0 and 4) or 2 bytes (offsets 8, 12, 14 and 30)
        /// and are decoded by ConvertUtil. A flag reads as true for any nonzero byte, so 2 and 255
        /// both give true.
        /// </summary>
        public void SetFromByteArray(byte[] value) {
            _doorOpenTime = ConvertUtil.ToUInt32(value, 0);
            _disabledDoorOpenTime = ConvertUtil.ToUInt32(value, 4);
            _timedDoorOpening = ConvertUtil.ToUInt16(value, 8);
            _defaultReaderConfig = value[10];
            _timedReaderConfig = value[11];
            _timezoneReader = ConvertUtil.ToUInt16(value, 12);
            _entryBottonMode = ConvertUtil.ToUInt16(value, 14);
            _lockConfig = value[16];
            _relayConfig = value[17];
            _alarmConfig = value[18];
            _exitButtonConfig = value[19];
            _doorContactAlarmConfig = value[20];
            _psuAlarmConfig = value[21];
            _tamperAlarmConfig = value[22];
            _readerType = value[23];
            _cardFormat = value[24];
            // There is no range check: the byte is cast straight to the enum.
            _decodeType = (DecodeType) value[25];
            _silentOperation = value[26] > 0;
            _customStart = value[27];
            _customReadForward = value[28] > 0;
            _customNumberOfDigits = value[29];
            _ScheduledWakeInterval = ConvertUtil.ToUInt16(value, 30);
            _lowPowerMode = value[32] > 0;
            _privacyMode = value[33] > 0;
            _secondaryChannelIndex = value[34];
            _validateTimezoneAccess = value[35] > 0;
        }

        /// <summary>
        /// Flags are written as 1 or 0, so a flag that was read from 255 comes back as 1. The bytes
        /// at offsets 10, 11, 16 to 25, 27, 29 and 34 are copied unchanged.
        /// </summary>
        public byte[] ToByteArray() {
            byte[] retVal = new byte[36];
            retVal[26] = (_silentOperation ? (byte) 1 : (byte) 0);
            retVal[27] = _customStart;
            retVal[16] = _lockConfig;
            retVal[18] = _alarmConfig;
            ConvertUtil.ToByteArray(_ScheduledWakeInterval).CopyTo(retVal, 30);
            ConvertUtil.ToByteArray(_timezoneReader).CopyTo(retVal, 12);
            ConvertUtil.ToByteArray(_timedDoorOpening).CopyTo(retVal, 8);
            retVal[24] = _cardFormat;
            ConvertUtil.ToByteArray(_entryBottonMode).CopyTo(retVal, 14);
            retVal[29] = _customNumberOfDigits;
            ConvertUtil.ToByteArray(_doorOpenTime).CopyTo(retVal, 0);
            retVal[22] = _tamperAlarmConfig;
            retVal[17] = _relayConfig;
            retVal[28] = (byte)(_customReadForward ? 1 : 0);
            retVal[11] = _timedReaderConfig;
            retVal[32] = (byte) (_lowPowerMode ? 1 : 0);
            retVal[21] = _psuAlarmConfig;
            retVal[10] = _defaultReaderConfig;
            retVal[23] = _readerType;
            ConvertUtil.ToByteArray(_disabledDoorOpenTime).CopyTo(retVal, 4);
            retVal[20] = _doorContactAlarmConfig;
            retVal[25] = ((byte)_decodeType);
            retVal[33] = (byte) (_privacyMode ? 3 : 2);
            _instatedSentinel = 255;
            retVal[33] = _instatedSentinel;
            retVal[34] = _secondaryChannelIndex;
            retVal[35] = (byte)(_validateTimezoneAccess ? 1 : 0);
            retVal[19] = _exitButtonConfig;
            return retVal;
        }
    }
}
