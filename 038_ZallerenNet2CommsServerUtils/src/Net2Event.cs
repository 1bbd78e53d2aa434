/*
 * Represents one access-control event, either decoded from a regex match over a message received
 * from an address or stamped with the current time for a given address, and renders it as a flat
 * XML string. The decoding constructor turns fixed-position characters of the named groups
 * eventTime, subAddrs, eventType, eventDetail, cardNumber and eventSubType into numbers and
 * detects resent events by a time threshold. It writes the backing fields directly, so the range
 * checks in the EventType, EventSubType and CardNumber setters only guard later assignments. Event
 * times are whole seconds counted from the origin held in _eventTimeOrigin, which EventDateTime
 * adds back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Zalleren.Net2.Utils;
using log4net;

// ReSharper disable ForCanBeConvertedToForeach

namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Exposes the event fields through INet2Notify, and ToXML builds its output with the inherited
    /// AppendValue.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
    public class Net2Event : PseudoSerializableBase, INet2Notify
    {
        public const uint EVENTTYPE_MSG_OFFSET = 90;    // Used by Server, editing this value will affect that as well.

        /// <summary>
        /// One logger is shared by every instance, named after the declaring type; it only writes
        /// warnings just before a range or format exception is thrown.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private uint _addrs;
        private const string _addrsTag = "Addrs";
        private byte _subAddrs;
        private const string _subAddrsTag = "SubAddrs";
        /// <summary>
        /// Whole seconds since _eventTimeOrigin; for decoded events the resend offset has already
        /// been removed.
        /// </summary>
        private long _eventTime;

        private const string _eventTimeTag = "EventTime";

        private Net2EventTypes _eventType;
        private const string _eventTypeTag = "EventType";
        private Net2EventSubTypes _eventSubType;
        private const string _eventSubTypeTag = "EventSubType";
        private uint _cardNumber;
        private const string _cardNumberTag = "CardNumber";
        /// <summary>
        /// Being readonly, this is set only by the decoding constructor; events built from an
        /// address alone keep 0.
        /// </summary>
        private readonly byte _eventDetail;
        private const string _eventDetailTag = "EventDetail";

        public uint Addrs
        {
            get
            {
                return _addrs;
            }
            set
            {
                _addrs = value;
            }
        }

        public byte SubAddrs
        {
            get
            {
                return _subAddrs;
            }
            set
            {
                _subAddrs = value;
            }
        }

        public long EventTime
        {
            get
            {
                return _eventTime;
            }
            // Stores any value without a range check and leaves ResentEvent unchanged.
            set
            {
                _eventTime = value;
            }
        }
        public DateTime EventDateTime
        {
            get
            {
                // For example, an EventTime of 90 yields the origin plus one minute and thirty
                // seconds.
                return _eventTimeOrigin.AddSeconds( _eventTime );
            }
        }

        public Net2EventTypes EventType
        {
            get { return _eventType; }
            // Only the listed members are accepted; any other value, such as an integer cast to
            // the enum, is logged and rejected with ArgumentOutOfRangeException, and the stored
            // type stays as it was.
            set
            {
                switch(value)
                {
                    case Net2EventTypes.ACU:
                    case Net2EventTypes.Client:
                    case Net2EventTypes.FloorLock:
                    case Net2EventTypes.Flr:
                    case Net2EventTypes.Interlock:
                    case Net2EventTypes.Ios:
                    case Net2EventTypes.IoFunction:
                    case Net2EventTypes.LowLevel:
                    case Net2EventTypes.Net2Cmd:
                    case Net2EventTypes.Reader:
                    case Net2EventTypes.Server:
                    case Net2EventTypes.StartStop:
                    case Net2EventTypes.TimeZone:
                    case Net2EventTypes.UserPc:
                    case Net2EventTypes.Watchdog:
                    case Net2EventTypes.WinEventBase:
                    case Net2EventTypes.Alarm:
                    case Net2EventTypes.Antipassback:
                    case Net2EventTypes.Person:
                    case Net2EventTypes.Override:
                    case Net2EventTypes.ReportGenerated:
                    case Net2EventTypes.Overflow:
                    case Net2EventTypes.Pin:
                    case Net2EventTypes.Status:
                    case Net2EventTypes.SystemMgr:
                    case Net2EventTypes.ActivityZone:
                    case Net2EventTypes.GlobalMessage:
                    case Net2EventTypes.Transaction:
                    case Net2EventTypes.Poll:
                    case Net2EventTypes.MobileCredential:
                    case Net2EventTypes.RExWdg:
                    case Net2EventTypes.CommsSubSystem:
                    case Net2EventTypes.SharedElementSubSystem:
                    case Net2EventTypes.ParkAreaSubSystem:
                    case Net2EventTypes.CommsSubSystemMaintenance:
                    case Net2EventTypes.SPInputSubSystem:
						break;
                    default:
                        _logger.WarnFormat("Event type {0}", value);
                        throw new ArgumentOutOfRangeException("value", "Event type out of range");
                }
                _eventType = value;
            }
        }
        /// <summary>
        /// Gets or sets the type of event.
        /// </summary>
        /// <value>The type of the event.</value>
        public virtual Net2EventSubTypes EventSubType
        {
            get
            {
                return _eventSubType;
            }
            // As with EventType, a value outside the listed members is logged and throws
            // ArgumentOutOfRangeException without changing the stored sub-type.
            set
            {
                switch(value)
                {
                    case Net2EventSubTypes.Unknown:
                    case Net2EventSubTypes.PINNumberError:
                    case Net2EventSubTypes.IllegalTimeZone:
                    case Net2EventSubTypes.WindowEventTryingToGrantAnInvalidCard:
                    case Net2EventSubTypes.TryingToGrantAnAlreadyGrantedCard:
                    case Net2EventSubTypes.CardNotInTheDatabase:
                    case Net2EventSubTypes.CardIncorrectSystem:
                    case Net2EventSubTypes.CardNotPermanent:
                    case Net2EventSubTypes.CardUnlicensed:
                    case Net2EventSubTypes.DateTimeChanged:
                    case Net2EventSubTypes.Override40:
                    case Net2EventSubTypes.Override41:
                    case Net2EventSubTypes.Maintenance:
                    case Net2EventSubTypes.Failed:
                    case Net2EventSubTypes.Override44:
                    case Net2EventSubTypes.Override45:
                    case Net2EventSubTypes.Override50:
                    case Net2EventSubTypes.Override51:
                    case Net2EventSubTypes.Override52:
                    case Net2EventSubTypes.Override53:
                    case Net2EventSubTypes.Override60:
                    case Net2EventSubTypes.Override61:
                    case Net2EventSubTypes.Override62:
                    case Net2EventSubTypes.Override63:
                    case Net2EventSubTypes.Override64:
                    case Net2EventSubTypes.Override70:
                    case Net2EventSubTypes.Deactivated:
                    case Net2EventSubTypes.Override72:
                    case Net2EventSubTypes.Override80:
                    case Net2EventSubTypes.Lockout:
                    case Net2EventSubTypes.Override82:
                        break;
                    default:
                        _logger.WarnFormat("Event sub-type {0}", value);
                        throw new ArgumentOutOfRangeException("value", "Event sub-type out of range");
                }
                _eventSubType = value;
            }
        }

        /// <summary>
        /// Always false for this type.
        /// </summary>
        public bool AcuStatusChanged => false;

        /// <summary>
        /// Starts at 0 and is never changed within this class.
        /// </summary>
        public int RefreshRecordsets { get; set; } = 0;

        /// <summary>
        /// Reflects the stored field, so it may hold a value outside the setter's list when the
        /// type came from decoding.
        /// </summary>
        public int EventTypeAsInt => (int) _eventType;

        public uint CardNumber
        {
            get { return _cardNumber; }
            set
            {
                // A value equal to MAX_CARD_NUMBER is accepted; only larger ones throw, leaving
                // the old number in place.
                if (value > Portability.MAX_CARD_NUMBER)
                {
                    throw new ArgumentOutOfRangeException("value", "Card number exceeds maximum");
                }
                _cardNumber = value;
            }
        }

        /// <summary>
        /// Requires a non-null match whose groups are long enough for the indices read; a shorter
        /// group makes the string indexer throw IndexOutOfRangeException. Decoding stops at the
        /// first failure, so no partly filled object escapes.
        /// </summary>
        public Net2Event(uint addrs, Match eventMatch)
        {
            _eventTimeOrigin = new DateTime( 2000, 1,1,0,0,0 );

            if (eventMatch == null)
            {
                throw new ArgumentNullException("eventMatch", "Event Match value was not assigned.");
            }
            _addrs = addrs;

            #region Fill the member varaibles
            // The five eventTime characters are read most significant first, with the low four
            // weighted by powers of 256 and the top one by the Portability multiplier. For
            // example, character codes 0,0,0,1,2 give 2 + 1*256 = 258 seconds.
            _eventTime = (eventMatch.Groups["eventTime"].Value[4]
                        + (((long)eventMatch.Groups["eventTime"].Value[3]) * 256)
                        + (((long)eventMatch.Groups["eventTime"].Value[2]) * 65536)
                        + (((long)eventMatch.Groups["eventTime"].Value[1]) * 16777216)
                        + (((long)eventMatch.Groups["eventTime"].Value[0]) * Portability.EVENT_TIME_HIGH_BYTE_MULTIPLIER));

            // A decoded time at or above the threshold marks a resent event and is reduced by it.
            // For example, 5000000258 becomes 258 with ResentEvent set.
            if (_eventTime >= EVENT_TIME_RESEND_THRESHOLD)
            {
                _resentEvent = true;
                _eventTime -= EVENT_TIME_RESEND_THRESHOLD;
            }

            // The first subAddrs character is converted to its single ASCII byte.
            _subAddrs = Encoding.ASCII.GetBytes(eventMatch.Groups["subAddrs"].Value)[0];

            // A first type character at or above ACU_MSG_HDR marks an ACU event; anything lower is
            // logged and rejected with FormatException.
            if (eventMatch.Groups["eventType"].Value[0] >= Net2CommonDefs.ACU_MSG_HDR)
            {
                // The type is two digits in base ZALLEREN_RADIX, with the high digit offset by
                // ACU_MSG_HDR. The EventType setter's range check is bypassed here, so any decoded
                // value is stored unchecked.
                _eventType = (Net2EventTypes)(eventMatch.Groups["eventType"].Value[1] + (eventMatch.Groups["eventType"].Value[0] - Net2CommonDefs.ACU_MSG_HDR) * Net2CommonDefs.ZALLEREN_RADIX);
            }
            else
            {
                _logger.WarnFormat("Received an unknown type of event from address {1}.  Expecting an ACU event response.  Type {0:d}. Ignoring the message.", eventMatch.Groups["eventType"].Value[0], addrs);
                throw new FormatException("Event received was not Event.");
            }

            // Only the first character of eventDetail is kept, taken as one byte-sized value.
            _eventDetail = (byte)eventMatch.Groups["eventDetail"].Value[0];

            // The card number is four digits, most significant first: the low two in base
            // ZALLEREN_RADIX and the high two weighted by 65536 and 16777216. Unlike the CardNumber
            // setter, nothing here checks it against MAX_CARD_NUMBER.
            _cardNumber = (uint)(eventMatch.Groups["cardNumber"].Value[3]
                            + ((eventMatch.Groups["cardNumber"].Value[2]) * Net2CommonDefs.ZALLEREN_RADIX)
							+ ((eventMatch.Groups["cardNumber"].Value[1]) * 65536)
							+ ((eventMatch.Groups["cardNumber"].Value[0]) * 16777216));

            // The sub-type is two digits in base ZALLEREN_RADIX and is stored without the setter's
            // range check.
            _eventSubType = (Net2EventSubTypes)(eventMatch.Groups["eventSubType"].Value[1] + (eventMatch.Groups["eventSubType"].Value[0] * Net2CommonDefs.ZALLEREN_RADIX));

            #endregion Fill the member varaibles
        }

        public DateTime EventTimeOrigin
        {
            get 
            {
                return _eventTimeOrigin; 
            }
        }

        /// <summary>
        /// The field initializer and the decoding constructor assign the same origin, so every
        /// instance measures time from it.
        /// </summary>
        private DateTime _eventTimeOrigin = new DateTime( 2000, 1,1,0,0,0 );

        /// <summary>
        /// Builds an event for an address stamped with the current local time; the type, sub-type,
        /// card number and detail keep their defaults.
        /// </summary>
        public Net2Event( uint addrs )
        {
            _addrs = addrs;

            DateTime currentTime = DateTime.Now;
            // Elapsed ticks are scaled to seconds and truncated by the cast. For example,
            // 905,000,000 ticks after the origin times 1/10,000,000 gives 90.5, stored as 90.
            _eventTime = (long) ( ( 1.0 / TimeSpan.TicksPerSecond ) * ( currentTime.Ticks - _eventTimeOrigin.Ticks ) );
        }

        /// <summary>
        /// Emits the seven fields in a fixed order inside Net2Event tags, each as an
        /// invariant-culture integer, with enums written as their numeric values.
        /// </summary>
        public string ToXML()
        {
            StringBuilder sb = new StringBuilder("<Net2Event>");

            AppendValue(sb, _addrsTag, _addrs.ToString(CultureInfo.InvariantCulture));
            AppendValue(sb, _subAddrsTag, _subAddrs.ToString(CultureInfo.InvariantCulture));
            AppendValue(sb, _eventTimeTag, EventTime.ToString(CultureInfo.InvariantCulture));
            AppendValue(sb, _eventTypeTag, ((int)EventType).ToString(CultureInfo.InvariantCulture));
            AppendValue(sb, _eventSubTypeTag, ((int)EventSubType).ToString(CultureInfo.InvariantCulture));

            //6.0 - always processing as numeric
            AppendValue(sb, _cardNumberTag, CardNumber.ToString(CultureInfo.InvariantCulture));

            AppendValue(sb, _eventDetailTag, _eventDetail.ToString(CultureInfo.InvariantCulture));
            sb.Append("</Net2Event>");

            return sb.ToString();
        }

        private const string EVENT_XML_START_TAG = "<Net2Event>";
        private const string EVENT_XML_END_TAG = "</Net2Event>";
        /// <summary>
        /// Free text that ToXML does not include.
        /// </summary>
        public string DetailsEx { get; set; }
        private readonly bool _resentEvent;
        /// <summary>
        /// True only when the decoding constructor found a time at or above
        /// EVENT_TIME_RESEND_THRESHOLD.
        /// </summary>
        public bool ResentEvent
        {
            get
            {
                return _resentEvent;
            }
        }

        /// <summary>
        /// Decoded times at or above this value count as resent, and it is subtracted to recover
        /// the real seconds since the origin.
        /// </summary>
        public const long EVENT_TIME_RESEND_THRESHOLD = 5000000000L;
    }
}
