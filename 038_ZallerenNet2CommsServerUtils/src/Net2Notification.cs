/*
 * Builds the command text that the comms server sends to announce a device change or an event. A
 * Net2Notification is filled either from a Net2Event, which fixes its kind to EVENT, or by setting
 * NotificationType and the properties that kind uses. ToXMLCommand then writes the kind as the
 * Command value and copies into a Data block only the fields that kind selects. Each field goes
 * through the tag helpers inherited from PseudoSerializableBase, with numbers formatted in the
 * invariant culture.
 */
using System;
using System.Globalization;
using System.Text;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.PII.DataServices;
using log4net;
namespace Zalleren.Net2.CommsServerUtils
{
    #region Net2Notification class
    /// <summary>
    /// Holds one notification's fields, but NotificationType decides which of them reach the
    /// output, so setting a property the chosen kind does not use has no effect on ToXMLCommand.
    /// </summary>
    public class Net2Notification : PseudoSerializableBase, INet2Notify
    {
        #region Private members
        /// <summary>
        /// Device address, written by NEW_EVENT, ACU_DOOR_MODE_CHANGE, ACU_ADDED, UPADTE_VERSION,
        /// UPLOAD_COUNTS and both online kinds, and by INPUT_EVENT or OUTPUT_EVENT only when the
        /// sub type is InputEvents.
        /// </summary>
        private uint _addrs;
        private const string _addrsTag = "Addrs";

        private uint _updateVersion = 0;
        private const string _updateVersionTag = "UpdateVersion";
        
        private bool _online = false; // Set true if device is message originator
        private const string _onlineTag = "Online";

        private const string _dataTag = "Data";

        private byte _subAddrs;
        private const string _subAddrsTag = "SubAddrs";

        private int _eventType = 0;
        private const string _eventTypeTag = "EventType";

        private uint _acuStatus = 0;
        private const string _acuStatusTag = "Status";

        private uint _acuCount;
        private const string _acuCountTag = "AcuCount";

        private uint _sentSRecords = 0;
        private const string _sentSRecordsTag = "SentSRecords";

        private uint _totalSRecords = 0;
        private const string _totalSRecordsTag = "TotalSRecords";

        /// <summary>
        /// Written only for FUNCTION_SCHEMA_CHANGED, and only when not zero, so the default of 0
        /// leaves that kind's Data block with no fields.
        /// </summary>
        private int _refreshRecordsets = 0;
        private const string _refreshRecordsetsTag = "RefreshRecordsets";

        /// <summary>
        /// Left at the enum's zero value when the parameterless constructor is used; it selects the
        /// branch taken in ToXMLCommand.
        /// </summary>
        private NOTIFICATION_TYPE _notificationType;

        #endregion

        #region Protected members
        protected const string _commandTag = "Command";
        protected const string EVENT_XML_CMD_ENV_START_TAG = "<Net2>";
        protected const string EVENT_XML_CMD_ENV_END_TAG = "</Net2>";
        protected const string EVENT_XML_PARAMETERS_TAG = "<Parameters>";
        protected const string EVENT_XML_PARAMETERS_END_TAG = "</Parameters>";
        #endregion

        #region Net2Notification CTORs
        public Net2Notification() { }

        /// <summary>
        /// Throws ArgumentNullException for a null event. Addrs, SubAddrs and EventSubType are
        /// copied as well, but the EVENT branch writes only the event type and card number, so
        /// those fields reach the output only if NotificationType is later changed to INPUT_EVENT
        /// or OUTPUT_EVENT.
        /// </summary>
        public Net2Notification(Net2Event net2Event)
        {
            if (net2Event == null)
            {
                throw new ArgumentNullException("net2Event", "Event cannot be null");
            }
            // Construct the Net2Notification object from the net2Event 
            _notificationType = NOTIFICATION_TYPE.EVENT;
            // The event type enum is stored as its integer value, which is the form ToXMLCommand
            // writes.
            _eventType = (int)net2Event.EventType;
            this.CardNumber = net2Event.CardNumber;
            _addrs = net2Event.Addrs;
            this.EventSubType = net2Event.EventSubType;
            _subAddrs = net2Event.SubAddrs;
        }

        /// <summary>
        /// Sets only the kind; every other field keeps its default, so a numeric field the kind
        /// writes comes out as 0 unless it is set first.
        /// </summary>
        public Net2Notification(NOTIFICATION_TYPE notificationType)
        {
            _notificationType = notificationType;
        }
        #endregion
        #region Net2Notification Properties
        /// <summary>
        /// (ACU only) Version of DB components on the device
        /// </summary>
        public uint UpdateVersion
        {
            get { return _updateVersion; }
            set { _updateVersion = value; }
        }
        /// <summary>
        /// (PDA only) Number of fulltims records transmitted to device
        /// </summary>
        public uint SentSRecords
        {
            get { return _sentSRecords; }
            set { _sentSRecords = value; }
        }
        /// <summary>
        /// (PDA Only) Total number of fulltime records to be transmitted
        /// </summary>
        public uint TotalSRecords
        {
            get { return _totalSRecords; }
            set { _totalSRecords = value; }
        }
        public bool Online
        {
            get { return _online; }
            set { _online = value; }
        }
        /// <summary>
        /// (ACU only) The number of ACU's that need updating
        /// </summary>
        public uint AcuCount
        {
            get { return _acuCount; }
            set { _acuCount = value; }
        }
        /// <summary>
        /// (ACU Only) Status Information for ACU
        /// </summary>
        public uint AcuStatus
        {
            get { return _acuStatus; }
            set { _acuStatus = value; }
        }
        /// <summary>
        /// CommsChannelID, EventDateTime and AcuStatusChanged are not written by ToXMLCommand.
        /// </summary>
        public uint CommsChannelID { get; set; }
        public uint Addrs
        {
            get { return _addrs; }
            set { _addrs = value; }
        }
        public byte SubAddrs
        {
            get { return _subAddrs; }
            set { _subAddrs = value; }
        }
        public int EventType
        {
            get { return _eventType; }
            set { _eventType = value; }
        }
        /// <summary>
        /// Read-only view of the same field as EventType; no conversion takes place.
        /// </summary>
        public int EventTypeAsInt
        {
            get { return _eventType; }
        }
        public int RefreshRecordsets
        {
            get { return _refreshRecordsets; }
            set { _refreshRecordsets = value; }
        }
        public Zalleren.Net2.Utils.Net2EventSubTypes EventSubType { get; set; }

        /// <summary>
        /// Access control card number associated with relavent event
        /// </summary>
        public uint CardNumber { get; set; }

        public NOTIFICATION_TYPE NotificationType
        {
            get { return _notificationType; }
            set { _notificationType = value; }
        }
        public DateTime EventDateTime { get; set; }
       
        public bool AcuStatusChanged { get; set; }
        #endregion
        #region Net2Notification Methods
        /// <summary>
        /// Virtual so derived classes can produce their own command text. The Command value is
        /// written in every case, and the Data block is opened and closed even when the kind adds
        /// no fields, as for MAJOR_EVENT, MINOR_EVENT, UNDEFINED or any unlisted value.
        /// </summary>
        public virtual string ToXMLCommand()
        {
            StringBuilder command = new StringBuilder(Net2CommsHelper.COMMAND_TAG);
            // Fields are gathered in a separate builder and joined to the command only after the
            // switch, so their order inside Data follows the order of the AppendValue calls in
            // each branch.
            StringBuilder data = new StringBuilder(OpenTag(_dataTag));
            // Serialize the top level command in all cases
            base.AppendValue(command, _commandTag, _notificationType.ToString());
            switch(_notificationType)
            {
                case NOTIFICATION_TYPE.NEW_EVENT:
                    base.AppendValue(data, _addrsTag, _addrs.ToString(CultureInfo.InvariantCulture));
                    // Online is written as 1 or 0 rather than True or False; for example, Addrs
                    // 1234 with Online true gives an Addrs element holding 1234 followed by an
                    // Online element holding 1.
                    base.AppendValue(data, _onlineTag, (_online ? 1 : 0).ToString(CultureInfo.InvariantCulture));
                    break;
                case NOTIFICATION_TYPE.ACU_DOOR_MODE_CHANGE:
                    base.AppendValue(data, _addrsTag, _addrs.ToString(CultureInfo.InvariantCulture));
                    base.AppendValue(data, _onlineTag, (_online ? 1 : 0).ToString(CultureInfo.InvariantCulture));
                    // The status value is written under the tag Status, not AcuStatus.
                    base.AppendValue(data, _acuStatusTag, _acuStatus.ToString(CultureInfo.InvariantCulture));
                    break;
                case NOTIFICATION_TYPE.ACU_ADDED:
                    base.AppendValue(data, _addrsTag, _addrs.ToString(CultureInfo.InvariantCulture));
                    break;
                case NOTIFICATION_TYPE.EVENT:
                    base.AppendValue(data, _eventTypeTag, _eventType.ToString(CultureInfo.InvariantCulture));
                    // The card number's tag is the column name constant from _Net2EventDataSet
                    // rather than a tag constant of this class.
                    base.AppendValue(data, _Net2EventDataSet.CARDNUMBER, CardNumber.ToString(CultureInfo.InvariantCulture));
                    break;
                case NOTIFICATION_TYPE.INPUT_EVENT:
                case NOTIFICATION_TYPE.OUTPUT_EVENT:
                    base.AppendValue(data, _eventTypeTag, _eventType.ToString(CultureInfo.InvariantCulture));
                    // For input and output events the extra fields depend on the sub type:
                    // InputEvents adds the address and sub address, CardEvents adds the card
                    // number, and any other sub type leaves only the event type.
                    switch (this.EventSubType)
                    {
                        case Net2EventSubTypes.InputEvents:
                            base.AppendValue(data, _addrsTag, _addrs.ToString(CultureInfo.InvariantCulture));
                            base.AppendValue(data, _subAddrsTag, _subAddrs.ToString(CultureInfo.InvariantCulture));
                            break;
                        case Net2EventSubTypes.CardEvents:
                            base.AppendValue(data, _Net2EventDataSet.CARDNUMBER, CardNumber.ToString(CultureInfo.InvariantCulture));
                            break;
                        default:
                            break;
                    }
                    
                    break;
                case NOTIFICATION_TYPE.NUMBER_ACUS_NEEDING_UPDATE:
                    base.AppendValue(data, _acuCountTag, _acuCount.ToString(CultureInfo.InvariantCulture));
                    break;
                // UPADTE_VERSION sends the address with the component version; UPLOAD_COUNTS below
                // sends the address, then the total and sent record counts, in that order.
                case NOTIFICATION_TYPE.UPADTE_VERSION:
                    base.AppendValue(data, _addrsTag, _addrs.ToString(CultureInfo.InvariantCulture));
                    base.AppendValue(data, _updateVersionTag, _updateVersion.ToString(CultureInfo.InvariantCulture));
                    break;
                case NOTIFICATION_TYPE.UPLOAD_COUNTS:
                    base.AppendValue(data, _addrsTag, _addrs.ToString(CultureInfo.InvariantCulture));
                    base.AppendValue(data, _totalSRecordsTag, _totalSRecords.ToString(CultureInfo.InvariantCulture));
                    base.AppendValue(data, _sentSRecordsTag, _sentSRecords.ToString(CultureInfo.InvariantCulture));
                    break;
                case NOTIFICATION_TYPE.DEVICE_ONLINE_CHANGED:
                // Both online kinds share one branch and send only the address; unlike NEW_EVENT,
                // the Online flag is not written here.
                case NOTIFICATION_TYPE.DEVICE_ONLINE:
                    base.AppendValue(data, _addrsTag, _addrs.ToString(CultureInfo.InvariantCulture));
                    break;
                case NOTIFICATION_TYPE.FUNCTION_SCHEMA_CHANGED:
                    if (_refreshRecordsets != 0)
                    {
                        base.AppendValue(data, _refreshRecordsetsTag, _refreshRecordsets.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    break;
                // These commands do not require updateable data
                case NOTIFICATION_TYPE.MAJOR_EVENT:
                case NOTIFICATION_TYPE.MINOR_EVENT:
                case NOTIFICATION_TYPE.UNDEFINED:
                default:
                    break;
            }
            // The closing constants are appended after the switch, so every kind, including those
            // that add nothing, ends with the same trailer.
            data.Append(Net2CommsHelper.COMMAND_CLOSE_TAG);
            // Add the constructed data and command to the output stream
            command.Append(data);
            command.Append(Net2CommsHelper.DATA_CLOSE_TAG);
            return (command.ToString());
        }
        #endregion
    }
    #endregion
}
