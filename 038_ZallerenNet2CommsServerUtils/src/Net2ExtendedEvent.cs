using System;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;

namespace Zalleren.Net2.CommsServerUtils
{
    public class Net2ExtendedEvent
    {
        private bool _resentEvent;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Initialises a new instance of this class
        /// </summary>
        /// <param name="eventMatch">A Regex match result for the event assuming </param>
        public Net2ExtendedEvent(Match eventMatch)
        {
            int i;
            ulong packet = 0;

            string dataBytes;
            int intPos, bytePos;

            if (eventMatch == null)
            {
                throw new ArgumentNullException("eventMatch", "Cannot create the ExtendedEvent because it is null");
            }


            //
            // Check that this event is really an Extension sequence number
            //
            if ((eventMatch.Groups["seq"].Value[1] + ((eventMatch.Groups["seq"].Value[0] - 56) * 10)) != 60)
            {
                throw new Exception("Cannot create the ExtendedEvent because eventMatch is not an Extension Sequence No");
            }


            //
            // Extract the sequence number from the pass regular expression match result
            //
            SequenceNo = eventMatch.Groups["value"].Value[1] + (eventMatch.Groups["value"].Value[0] * 10) -
                         57;


            //
            // Extract the event packet 35 bit number from the pass regular expression match result
            //
            dataBytes = eventMatch.Groups["payload1"].Value +
                        eventMatch.Groups["payload2"].Value +
                        eventMatch.Groups["payload3"].Value;

            // Create the 31 bit number (base 8)
            for (i = 0; i < 11; i++)
            {
                // Reads the first 11 payload characters as a decimal-weighted number; the loop
                // needs at least 19 characters in total.
                packet = packet * 10 + dataBytes[i];
            }

            // A value at or above this bound marks a resent event; the flag is cleared from the
            // value before it is combined.
            if (packet >= 0x1000000000)
            {
                // Set if this is a dual event, actually this is wasted at this present time
                _resentEvent = true;

                packet -= 0x1000000000;
            }

            // Create the 4 bit number (base 8)
            ulong low = dataBytes[11];
            for (i = 12; i < 19; i++)
            {
                low = (low * 10) + dataBytes[i];
            }

            // Get both numbers combined
            ulong value = (packet << 4) | low;


            // Extract the individual bytes of data from the extension event packet
            DataPayloadInHex = new byte[5];

            // Each of the five output bytes takes a 4-bit field, starting at bit 62 and stepping
            // down 5 bits each time.
            intPos = 62; //bitsize of Ulong type - 2
            for (bytePos = 0; bytePos < DataPayloadInHex.Length; bytePos++)
            {
                DataPayloadInHex[bytePos] = (byte)((value >> (intPos & 0x3F)) & 0xF);
                intPos -= 5;
            }
        }

        public byte[] DataPayloadInHex
        {
            get;
            private set;
        }

        public int SequenceNo
        {
            get;
            private set;
        }
    }
}
