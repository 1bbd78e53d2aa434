using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;

namespace Zalleren.Net2.CommsServerUtils
{
    public partial class Net2ExtendedEventHeader : Net2Event
    {
        /// <summary>
        /// Holds the received extension messages in arrival order; duplicates by sequence number
        /// are never added.
        /// </summary>
        private readonly List<Net2ExtendedEvent> _extendedEvents;
        private readonly Dictionary<TlvType, byte[]> _dataDictionary = new Dictionary<TlvType, byte[]>();
        /// <summary>
        /// Payload bytes of every accepted extension, appended in arrival order, not sorted by
        /// sequence number.
        /// </summary>
        private byte[] _hexMessage = new byte[0];

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Initialize the class
        /// </summary>
        /// <param name="addrs">The address this event is from on the bus</param>
        /// <param name="eventMatch">The regular expression match for the event</param>
        public Net2ExtendedEventHeader(uint addrs, Match eventMatch)
            : base(addrs, eventMatch)
        {
            _extendedEvents   = new List<Net2ExtendedEvent>();
        }

        /// <summary>
        /// Adds a new extension message to the current package of basic events
        /// </summary>
        /// <param name="exEvent">The extension event to add to the current package</param>
        public void AddExtendedEvent(Net2ExtendedEvent exEvent)
        {
            // Twenty-five is the largest count ExtensionExpectedSize can return, so reaching it
            // here means the sequence already ran past its expected end.
            if (_extendedEvents.Count == 25)
            {
                _logger.Warn("Th Extension message count is at its maximum, this means that \r\n" +
                             "this Extension header wasn't terminated. This new Extension will \r\n" +
                             "end up being added to the end of the list, after the next header");
            }

            // A repeated sequence number is dropped silently, so a retransmitted extension neither
            // duplicates its payload nor advances the count.
            if (!ExtendedEventExists(exEvent.SequenceNo))
            {
                _hexMessage = CombineByteArrays(_hexMessage, exEvent.DataPayloadInHex);
                _extendedEvents.Add(exEvent);

                // Processing runs only when the count equals the expected size exactly; once the
                // count passes it, the equality never holds again.
                if (ExtensionExpectedSize == ExtensionCurrentSize)
                {
                    ProcessExtendedEvents();
                }
            }
        }

        /// <summary>
        /// Checks this Extension event to see if the Extension message already exists in it
        /// </summary>
        /// <param name="sequenceNo">The sequence no of the Extension message we are testing for</param>
        /// <returns>Returns true if it already exists, returns false if it doesn't</returns>
        public bool ExtendedEventExists(int sequenceNo)
        {
            return _extendedEvents.Exists(m => (m.SequenceNo == sequenceNo));
        }

        /// <summary>
        /// Gets the expected number of Extension messages to follow this Extension header
        /// </summary>
        public int ExtensionExpectedSize
        {
            get
            {
                // The sub type minus 57 gives the number of extensions to expect, e.g. a sub type
                // of 60 expects 3; anything over 25 throws.
                if ((int)EventSubType - 57 > 25)
                {
                    // Is this a big bad or what!!!
                    throw new Exception("How is this possible!!! Call Alex quick!!!");
                }

                return (int)EventSubType - 57;
            }
        }

        /// <summary>
        /// Gets the number of Extension events received so far for this Extension sequence
        /// </summary>
        public int ExtensionCurrentSize
        {
            get { return _extendedEvents.Count; }
        }


        /// <summary>
        /// Allocates a new array each call, so building the payload from n extensions copies about
        /// n squared bytes in total.
        /// </summary>
        private static byte[] CombineByteArrays(byte[] first, byte[] second)
        {
            var ret = new byte[first.Length + second.Length];

            Buffer.BlockCopy(first, 0, ret, 0, first.Length);
            Buffer.BlockCopy(second, 0, ret, first.Length, second.Length);

            return ret;
        }

        /// <summary>
        /// Gets the Data from a Tlvtype
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetData(TlvType type)
        {
            // A type that was never stored yields an empty string rather than an exception.
            if (_dataDictionary.ContainsKey(type))
            {
                return DecodeData(GetStandardTlvType(type), _dataDictionary[type]);
            }

            return "";
        }

        /// <summary>
        /// Decodes the Tlv field based on its type
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static string DecodeData(TlvType type, byte[] data)
        {
            // Numeric fields are read big-endian, e.g. bytes 01 02 give 1*256 + 2 = 258; more than
            // four bytes overflow the int.
            switch (type)
            {
                case TlvType.Numeric:
                {
                    int value = 0;
                    int offset = 1;

                    for (int i = data.Length - 1; i >= 0; i--)
                    {
                        value += (data[i] * offset);
                        offset *= 0x100;
                    }

                    return Convert.ToString(value);
                }

                // Text fields are decoded as UTF-8.
                case TlvType.Text:
                {
                    return System.Text.Encoding.UTF8.GetString(data);
                }

                default:
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Gets the standard Type for the Tlv
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static TlvType GetStandardTlvType(TlvType type)
        {
            // Maps each specific type onto the decoder it shares; any type not listed decodes to
            // an empty string.
            switch (type)
            {
                case TlvType.Numeric:
                case TlvType.DeviceId:
                case TlvType.Numeric_3:
                case TlvType.Numeric_4:
                case TlvType.Numeric_5:
                    return TlvType.Numeric;

                case TlvType.Text:
                case TlvType.Text_2:
                case TlvType.AreaName:
                case TlvType.Details:
                    return TlvType.Text;
                
                default:
                {
                    return TlvType.Unknown;
                }
            }
        }

	}
}
