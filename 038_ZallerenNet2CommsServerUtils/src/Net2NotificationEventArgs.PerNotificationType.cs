using System;
using System.Collections.Generic;
using System.Linq;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Comms.N2CE.GenericRequests;
using Zalleren.Net2.Comms.N2CE.IntercomRequests;

namespace Zalleren.Net2.CommsServerUtils
{
    public delegate void Net2NotificationEventHandler(object sender, Net2NotificationEventArgs e);

    /// <summary>
    /// Arguments for every notification kind. Each constructor fills only the fields that belong to
    /// its kind, and the rest keep their default values (false, 0 or null). Readers should
    /// therefore check NotificationType before relying on any property.
    /// </summary>
    public class Net2NotificationEventArgs
    {
        private readonly NOTIFICATION_TYPE _notificationType;
        private readonly string _displayMessage;
        private readonly double _progressPercentage;
        private readonly bool _primitivePropertyChanged;
        private readonly bool _isStartOfUpdate;
        private readonly bool _isCompleteOfUpdate;
        private readonly string _detectCompleteMessage;
        private readonly uint _newPendingEvents;
        private readonly bool _forceRefreshAll;
        private readonly bool _hasAdvancedOptionsChanged;
        private readonly bool _multipleAdvancedOptionsChanged;
        private readonly bool _isCancelUpdate;
        private readonly int _commsServerDeviceId;
        /// <summary>
        /// The array is stored and returned by reference, not copied, so a change made by the
        /// caller is visible through ACUVersion.
        /// </summary>
        private readonly UInt16[] _acuVersion;
        private readonly bool _doNotShowGetControllers;
        private readonly bool _isGetCommsServerLogPacket;
        private readonly Net2EventArgs _net2EventArgs;
        private readonly FirmwareDetails _firmwareDetails;
        private readonly string _firmwareFilePath;
        /// <summary>
        /// _acuParameters and _isEffectedAcuInSetDownloadMode are not readonly. However, only the
        /// constructor writes _acuParameters, and nothing shown ever writes
        /// _isEffectedAcuInSetDownloadMode.
        /// </summary>
        private IEnumerable<AcuSystemParameterConfigInfo> _acuParameters;
        private Boolean _isEffectedAcuInSetDownloadMode;
        private readonly String _commsServerRxEvent;

        /// <summary>
        /// Use this constructor for notifications that carry no data beyond their kind.
        /// </summary>
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType)
        {
            _notificationType = notificationType;
        }

        /// <summary>
        /// Overides the standard constructor,enables an update to be flagged as 'start' or 'end'
        /// </summary>
        /// <param name="notificationType">Notification type code</param>
        /// <param name="displayMessage">Textual description of the kind of update being applied(sent to gui directly)</param>
        /// <param name="isStart">Flag telling whether this update is start of firmware update progress</param>
        /// <param name="isComplete">Flag telling whether this update is indication of end of firmware update progress</param>
        ///<param name="isCancel">Flag if the operation was canceled</param>
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, string displayMessage, bool isStart, bool isComplete, bool isCancel)
        {
            _notificationType = notificationType;
            _displayMessage = displayMessage;
            _isStartOfUpdate = isStart;
            _isCompleteOfUpdate = isComplete;
            _isCancelUpdate = isCancel;
        }

        /// <summary>
        /// Overides the standard constructor, used to indicate an update is in progress.
        /// </summary>
        /// <param name="notificationType">Notification type code</param>
        /// <param name="displayMessage">Textual description of the kind of update being applied(sent to gui directly)</param>
        /// <param name="progressPercentage">Percentage value indicating % update completed</param>
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, string displayMessage, double progressPercentage)
        {
            _notificationType = notificationType;
            _displayMessage = displayMessage;
            _progressPercentage = progressPercentage;
        }

        // Used for primitive type events.
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, bool primitivePropertyChanged)
        {
            _notificationType = notificationType;
            _primitivePropertyChanged = primitivePropertyChanged;
        }

        /// <summary>
        /// International for String to transmit reason for detect complete
        /// </summary>
        /// <param name="notificationType"></param>
        /// <param name="detectCompleteMessage"></param>
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, String detectCompleteMessage)
        {
            _notificationType = notificationType;
            _detectCompleteMessage = detectCompleteMessage;
        }


        /// <summary>
        /// is used to indicated number of pending events that are present in Comms Server
        /// </summary>
        /// <param name="notificationType"></param>
        /// <param name="newEventsReceived"></param>
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, uint newEventsReceived)
        {
            _notificationType = notificationType;
            _newPendingEvents = newEventsReceived;
        }

        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType,bool hasAdvancedOptionsChanged, bool hasMultipleAdvancedOptionsChanged)
        {
            _notificationType = notificationType;
            _hasAdvancedOptionsChanged = hasAdvancedOptionsChanged;
            _multipleAdvancedOptionsChanged = hasMultipleAdvancedOptionsChanged;
        }

        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, uint newEventsReceived, bool doNotShowGetControllers)
        {
            _notificationType = notificationType;
            _newPendingEvents = newEventsReceived;
            _doNotShowGetControllers = doNotShowGetControllers;
        }

        /// <summary>
        /// Is used to reset the front end when the interface changes between primary IP and serial port ttypes. 
        /// </summary>
        /// <param name="notificationType"></param>
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, int commsServerDeviceId)
        {
            _notificationType = notificationType;
            _commsServerDeviceId = commsServerDeviceId;
        }

        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, UInt16[] acuVersion)
        {
            _notificationType = notificationType;
            _acuVersion = acuVersion;
        }

        /// <summary>
        /// Is used to pass Net2EventArgs from the comms server.
        /// </summary>
        /// <param name="net2EventArgs"></param>
        /// <param name="notificationType"></param>
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType,Net2EventArgs net2EventArgs)
        {
            _notificationType = notificationType;
            _net2EventArgs = net2EventArgs;
        }

        /// <summary>
        /// Is used to pass Acu platform and units type.
        /// </summary>
        /// <param name="notificationType"></param>
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, FirmwareDetails firmwareDetails)
        {
            _notificationType = notificationType;
            _firmwareDetails = firmwareDetails;
        }

        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, FirmwareDetails firmwareDetails, string firmwareFilePath)
        {
            _notificationType = notificationType;
            _firmwareDetails = firmwareDetails;
            _firmwareFilePath = firmwareFilePath;
        }

        /// <summary>
        /// Is used to pass Acu platform and units type.
        /// </summary>
        /// <param name="notificationType"></param>
        public Net2NotificationEventArgs(NOTIFICATION_TYPE notificationType, IEnumerable<AcuSystemParameterConfigInfo> acuParameters)
        {
            _notificationType = notificationType;
            _acuParameters = acuParameters;
        }

        /// <summary>
        /// Get the type of notification.
        /// </summary>
        public NOTIFICATION_TYPE NotificationType
        {
            get { return _notificationType; }
        }

        /// <summary>
        /// Get the display message associated to the notification type.
        /// </summary>
        public string DisplayMessage
        {
            get { return _displayMessage; }
        }

        /// <summary>
        /// Get the percentage of firmware update completed.
        /// </summary>
        public double ProgressPercentage
        {
            get { return _progressPercentage; }
        }

        /// <summary>
        /// Get the flag indicated start of update
        /// </summary>
        public bool IsStartOfUpdate
        {
            get { return _isStartOfUpdate; }
        }

        /// <summary>
        /// Get the flag indicating end of update
        /// </summary>
        public bool IsCompleteOfUpdate
        {
            get { return _isCompleteOfUpdate; }
        }

        /// <summary>
        /// Get changed primitive type.
        /// </summary>
        public bool PrimitivePropertyChanged
        {
            get { return _primitivePropertyChanged; }
        }

        /// <summary>
        /// Get over reason for Detect complete
        /// </summary>
        public string DetectCompleteMessage
        {
            get { return _detectCompleteMessage; }
        }

        /// <summary>
        /// Get number of events pending transmission to the GUI
        /// </summary>
        public uint NewPendingEvents
        {
            get { return _newPendingEvents; }
        }

        /// <summary>
        /// Get Do we want to do use refresh all pollign (+controllers)
        /// </summary>
        public bool ForceRefreshAll
        {
            // No constructor sets this, so it is always false.
            get { return _forceRefreshAll; }
        }

        /// <summary>
        /// Get HasAdvancedOptionsChanged
        /// </summary>
        public bool HasAdvancedOptionsChanged
        {
            get { return _hasAdvancedOptionsChanged; }
        }
         /// <summary>
        /// Get HasMultipleAdvancedOptionsChanged
        /// </summary>
        public bool HasMultipleAdvancedOptionsChanged
        {
            get { return _multipleAdvancedOptionsChanged; }
        }

        /// <summary>
        /// Is the firmware update cancelled flag
        /// </summary>
        public bool IsCancelUpdate
        {
            get { return _isCancelUpdate; }
        }

        /// <summary>
        /// Get the current Comms Server Device Id.
        /// </summary>
        public int CommsServerDeviceId
        {
            get { return _commsServerDeviceId; }
        }

        /// <summary>
        /// Get the acu version.
        /// </summary>
        public UInt16[] ACUVersion
        {
            get { return _acuVersion; }
        }

        /// <summary>
        /// Get new pending Events
        /// </summary>
        public bool DoNotShowGetControllers
        {
            get { return _doNotShowGetControllers; }
        }

        /// <summary>
        /// Flag to indicate the receipt of a log Packet Event Packet Event
        /// </summary>
        public bool IsGetCommsServerLogPacket
        {
            // No constructor sets this, so it is always false.
            get { return _isGetCommsServerLogPacket; }
        }

        /// <summary>
        /// Get Net2EventArgs
        /// </summary>
        public Net2EventArgs Net2EventArgs
        {
            get { return _net2EventArgs; }
        }

        public FirmwareDetails FirmwareDetails
        {
            get
            {
                return _firmwareDetails;
            }
        }

        /// <summary>
        /// Get Acu system parameters.
        /// </summary>
        public IEnumerable<AcuSystemParameterConfigInfo> AcuParameters
        {
            get { return _acuParameters; }
        }

        /// <summary>
        /// Get _isEffectedAcuInSetDownloadMode, is effected Acu in SET_DOWNLOAD_MODE.
        /// </summary>
        public Boolean IsEffectedAcuInSetDownloadMode
        {
            get { return _isEffectedAcuInSetDownloadMode; }
        }

        /// <summary>
        /// Get _commsServerRxEvent, the descriptive text of the comms server event.
        /// </summary>
        public String CommsServerRxEvent
        {
            // No constructor sets this, so it is always null.
            get { return _commsServerRxEvent; }
        }

        /// <summary>
        /// Get the selected firmware file path to use during real firmware update
        /// </summary>
        public string FirmwareFilePath
        {
            get
            {
                return _firmwareFilePath;
            }
            
        }
    }
}
