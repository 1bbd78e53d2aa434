/*
 * Runs a comms channel as a background worker thread that serves a set of ACUs and reports their
 * changes through a notification pipe. StartChannelWorker subscribes to ACU and
 * error-state-machine events, resets state through Initialise, and then starts ChannelWorker on a
 * background thread. StopChannelWorker raises _exitThread, waits for the thread and then removes
 * the same subscriptions. XML commands come in through DoCommand, which parses the text and passes
 * the function code to HandleCommandSwitch. Derived port classes supply the transport through the
 * abstract read, write, open and close members.
 */
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using log4net;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Methods and properties for a comms channel shared by all channels
    /// Must be implemented by underlying port classes
    /// </summary>
    public abstract partial class CommsChannel : ICommsChannel, IDisposable
    {
        #region private constant

        /// <summary>
        /// Expects a two-character HEADER followed by one or more 15-character EVENTS blocks. For a
        /// 32-character input, the header takes 2 characters and two event blocks take the other
        /// 30.
        /// </summary>
        const string EVENTS_ENVELOPE_PATTERN = "(?<HEADER>[\\x00-\\x63]{2})((?<EVENTS>[\\x00-\\x63]{15})+)";
        /// <summary>
        /// Splits one event block into fields of 1, 2, 5, 4, 2 and 1 characters. These add up to
        /// 15, the same width as one EVENTS block in the envelope pattern.
        /// </summary>
        const string EVENTS_PATTERN = "(?<SUBADDRS>[\\x00-\\x63]{1})(?<EVENTTYPE>[\\x00-\\x63]{2})(?<TIME>[\\x00-\\x63]{5})(?<CARDNUMBER>[\\x00-\\x63]{4})(?<EVENTSUBTYPE>[\\x00-\\x63]{2})(?<DETAIL>[\\x00-\\x63]{1})";
        
        #endregion

        #region protected constant
        /// <summary>
        /// HandleCommandSwitch returns this for an unrecognised function code, and DoCommand
        /// returns it whenever parsing or dispatch throws, so a caller gets the same reply in both
        /// cases.
        /// </summary>
        protected const string ISSUE_COMMAND_FAILED_RESPONSE = "<Net2>error</Net2>";
        
        public const int SET_NORMAL_MODE_RETRY_COUNT = 4;
        protected internal const int VersionReadAttempts = 10;
        protected internal const int PauseBetweenReadAttemptsFwUpdate = 100;
        protected internal const int PauseBetweenReadAttemptsOnline = 100;
        #endregion

        #region private member variables

        private Thread _channelThread;
        private Thread _closeChannelThread;

        protected int _pollingWaitTime;
        private INet2Message _lastResponse;
        private uint _pollsWithoutResponse;

        protected PortSettings _portSettings;

        private long _broadcastTimeUpdateAt;
        private uint _channelId;

        private CommsChannelStatus _status;
        /// <summary>
        /// Marked volatile, so a write from one thread is seen by other threads without a lock.
        /// Initialise clears it.
        /// </summary>
        private volatile bool _cancelFirmwareUpdate;
        /// <summary>
        /// RequestStopChannel and Dispose set this flag, and Initialise clears it when the channel
        /// starts.
        /// </summary>
        protected internal bool _exitThread;
        protected bool _detectRequested;
        private bool _channelReady;
        protected CommsChannelType _commsChannelType;
        
        protected bool _firmwareUpdateRequested;

        private readonly Regex _eventEnvelopeRegex;
        private readonly Regex _eventsRegex;

        #endregion

        #region protected member variables

        private Net2Messages _pendingMessages;
        
        private ACUs _associatedACUs;
        
        private uint _msgsToSendCount;

        private Net2Messages _urgentMessages;
        private long _nextPollDueAtTickCount;
        private long _pollingInterleavePeriod;
        private XmlDocument _xmlCommandDoc;
        private uint _lastUpdatedACUAddress;

        protected internal NotificationPipe _eventNotificationPipe;
        
        protected int _portReopenDelay;
        protected Net2Messages _pollMessages;
        private uint _acceptableNumberCorruptedMsgs;
        private bool _cancelSendingRemainingMessages;
        protected Net2Messages _net2ReceievedMessages;
        #endregion

        #region public events
        /// <summary>
        /// Occurs when no ACUs are detected.
        /// </summary>
        public event EventHandler NoACUsDetected;
        #endregion

        #region public properties

        public uint MsgsToSendCount
        {
            get { return _msgsToSendCount; }
            set { _msgsToSendCount = value; }
        }

        public uint LastUpdatedACUAddress
        {
            get { return _lastUpdatedACUAddress; }
        }

        public CommsChannelStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// Only a channel in FailedEstablish can be reinstated. From any other status it throws,
        /// and the message includes the current status. Otherwise the status goes straight to
        /// Running.
        /// </summary>
        public void Reinstate()
        {
            if (_status != CommsChannelStatus.FailedEstablish)
            {
                throw new InvalidOperationException("INV:Channel status " + _status.ToString());
            }
            
            _status = CommsChannelStatus.Running;
        }

        public ACUs AssociatedACUs
        {
            get { return _associatedACUs; }
        }

        public uint ID
        {
            get { return _channelId; }
            set { _channelId = value; }
        }

        public INet2Message LastResponse
        {
            get { return _lastResponse; }
        }

        /// <summary>
        /// Passes the message to the urgent queue's own AddVeryUrgentMessage.
        /// </summary>
        public void AddVeryUrgentMessage(Net2Message apbMsg)
        {
            _urgentMessages.AddVeryUrgentMessage(apbMsg);
        }

        /// <summary>
        /// Only sets _cancelSendingRemainingMessages. Initialise does not clear it.
        /// </summary>
        public void CancelSendingAnyRemainingMessages()
        {
            _cancelSendingRemainingMessages = true;
        }

        /// <summary>
        /// Initialise sets _detectRequested to true, so a channel that has just started reports
        /// that detection is in progress.
        /// </summary>
        public bool DetectInProgress
        {
            get { return _detectRequested; }
        }

        public CommsChannelType CommsChannelType { get => _commsChannelType; set => _commsChannelType = value; }

        public Net2Messages PendingMessages
        {
            get { return _pendingMessages; }
        }

        public NotificationPipe EventNotificationPipe
        {
            get { return _eventNotificationPipe; }
        }

        #endregion

        #region constants
        protected const int MSG_SEND_RETRY_COUNT = 10;
        protected const int ONE_SECOND_MS = 1000;
        protected const int REPLY_TIMEOUT_MS = 2500;
        protected const int ERASE_FLASH_TIMEOUT_MS = 5000;
        protected const int POLL_CONFIG_RETRY_COUNT = 4;
        protected virtual int FIRMWARE_REPLY_TIMEOUT { get { return (10 * ONE_SECOND_MS); } }
        protected const int CHECK_IN_NORMAL_MODE_ATTEMPTS = 5;
        #endregion

        #region protected variables
        protected int _networkDelayCoefficientMs;
        protected byte[] POLL_MESSAGE_ARRAY;
        protected const int IN_BUFFER_SIZE = 4096;
        protected byte[] _inBuffer;
        protected int _totalBytesRead;
        protected bool _expectingSingleResponse;
        protected volatile bool _receivedETX;
        #endregion

        #region private methods

        /// <summary>
        /// When an ACU comes online, the handler runs opsGetACU and reads the firmware version,
        /// with up to VersionReadAttempts tries and PauseBetweenReadAttemptsOnline ms between them.
        /// If the firmware needs updating, it starts the update and returns without sending any
        /// notification. In every other case, including going offline, it queues an Online
        /// notification and then an ACUStatus notification.
        /// </summary>
        private void HandleACUOnlineStatusChangedEvent(object sender, EventArgs e)
        {
            Net2Notification acuOnlineNotificationStatus = new Net2Notification(NOTIFICATION_TYPE.Online)
            {
                EventDateTime = DateTime.Now
            };

            ACU acu = (ACU)sender;
            if (acu.Online)
            {
                SqlParameter[] parameters =
                {
                    new SqlParameter("@Address", System.Data.SqlDbType.Int)
                    {
                        Value = acu.Address
                    }
                };
                DataProvider.ExecuteScalar("opsGetACU", parameters);
                int acuFirmwareMode = ReadACUFirmwareVersion(acu.Address, VersionReadAttempts, PauseBetweenReadAttemptsOnline);
                // A version result of 0 skips the comparison. The && short-circuits, so the
                // FirmwareFiles lookup by Signature only happens after the first three checks
                // pass.
                if (acuFirmwareMode != 0 && acu.Revision != null && acu.FirmwareUpdateMode != FirmwareUpdateMode.ModeCheck && FirmwareFiles[acu.Signature].IsFirmwareVersionDifferent(acuFirmwareMode))
                {
                    _logger.InfoFormat("init to version [{0}]", acu.Version);
                    UpdateFirmware();
                    return;
                }
            }

            // Only the paths that do not start a firmware update reach this point.
            acuOnlineNotificationStatus.CommsChannelID = _channelId;
            acuOnlineNotificationStatus.Online = acu.Online;
            acuOnlineNotificationStatus.Addrs = acu.Address;

            _eventNotificationPipe.AddNotification(acuOnlineNotificationStatus);

            // A second notification for the same ACU, which also carries AcuStatus.
            acuOnlineNotificationStatus = new Net2Notification(NOTIFICATION_TYPE.ACUStatus)
            {
                EventDateTime = DateTime.Now,
                CommsChannelID = _channelId,
                Online = acu.Online,
                Addrs = acu.Address,
                AcuStatus = acu.Status
            };

            _eventNotificationPipe.AddNotification(acuOnlineNotificationStatus);
        }

        /// <summary>
        /// Building the ACUStatus notification and queuing it sit in separate try blocks, so each
        /// failure is logged on its own.
        /// </summary>
        private void HandleACUStatusChangedEvent(object sender, EventArgs e)
        {
            Net2Notification acuStatusChangedNotification = null;
            ACU acu = (ACU)sender;
            try
            {
                // AcuStatusChanged is set to true here, while the ACUStatus notification queued
                // from the online handler leaves it unset.
                acuStatusChangedNotification = new Net2Notification(NOTIFICATION_TYPE.ACUStatus)
                {
                    EventDateTime = DateTime.Now,
                    CommsChannelID = _channelId,
                    Online = acu.Online,
                    AcuStatus = acu.Status,
                    AcuStatusChanged = true,
                    Addrs = acu.Address
                };
            }
            catch (Exception exceptionCaught)
            {
                _logger.Error(exceptionCaught);
            }
            try
            {
                _eventNotificationPipe.AddNotification(acuStatusChangedNotification);
            }
            catch (Exception exceptionCaught)
            {
                _logger.Error(exceptionCaught);
            }
        }
        #endregion

        #region business methods
        /// <summary>
        /// Each derived port class supplies these. Read receives the function code expected in the
        /// reply and returns the messages it received.
        /// </summary>
        public abstract Net2Messages Read(FunctionCodes expectedFunctionCode);
        protected abstract void Write(byte[] msg);
        protected abstract void CreateCommunicationChannel();
        protected abstract void DisposeCommunicationChannel();
        public abstract bool PortOpen { get; }
        protected abstract void CloseChannel();
        protected abstract bool OpenChannel();
        #endregion

        #region IDisposable Support

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Dispose(true) releases managed state, and SuppressFinalize then stops a finalizer
            // from running for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private const string ERASE_ACU_FIRMWARE_EXCLUDING_BOOTLOADER = "R7F80";
        private const string CORRECT_ERASE_RESPONSE = "7F";

        protected bool _updatingFirmware = false;
        private uint _firmwareMsgSendAttempts = 0;

        private int _pausePriorToFirmwareModeCheck;
        private int _pauseBetweenFirmwareModeCheck;
        private uint _attemptsToConfirmInDownloadMode;

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Called when termination of the comm channel requested
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The _disposed check makes a second call do nothing. On the managed path, it sets
            // _exitThread, waits up to ONE_SECOND_MS for the worker and logs if the join times
            // out. The thread reference is dropped either way, and the pipe is disposed. _disposed
            // is set even when disposing is false.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose Managed State
                    _exitThread = true;
                    if (_channelThread != null)
                    {
                        if (!_channelThread.Join(ONE_SECOND_MS))
                        {
                            _logger.ErrorFormat("JoinTimeout", _channelId);
                        }
                        _channelThread = null;
                    }
                    // The pipe is disposed only after the join attempt, whether or not the join
                    // succeeded.
                    _eventNotificationPipe.Dispose();
                }
            }
            _disposed = true;
        }
        #endregion

        private bool _disposed;

        private readonly ChannelErrorStateMachine _errorStateMachine;

        #region public methods

        /// <summary>
        /// Converts the command text to VALID_FUNCTION_CODES. Only Start and Stop do anything. For
        /// example, "Start" runs StartChannelWorker and returns "&lt;Net2&gt;started&lt;/Net2&gt;",
        /// while any other code is logged and gets the failure reply.
        /// </summary>
        public virtual string HandleCommandSwitch(string command)
        {
            string returnString;
            var functionCode =
                (VALID_FUNCTION_CODES)Zalleren.Net2.Utils.StringFunctions.StringToEnum(typeof(VALID_FUNCTION_CODES), command);
            _logger.InfoFormat("Comms channel command {0} received", functionCode);
            switch (functionCode)
            {
                case VALID_FUNCTION_CODES.Start:
                    StartChannelWorker();
                    returnString = "<Net2>started</Net2>";
                    break;
                case VALID_FUNCTION_CODES.Stop:
                    StopChannelWorker();
                    returnString = "<Net2>stopped</Net2>";
                    break;
                default:
                    {
                        _logger.ErrorFormat("Invalid comms channel function code received", functionCode);
                        returnString = ISSUE_COMMAND_FAILED_RESPONSE;
                    }
                    break;
            }

            return returnString;
        }

        /// <summary>
        /// Each call replaces _xmlCommandDoc with a newly parsed document. If no node matches
        /// ssNet2FunctionCode, SelectSingleNode returns null and reading InnerText throws. That
        /// case, like a malformed-XML XmlException, ends in the failure reply rather than being
        /// thrown to the caller.
        /// </summary>
        public string DoCommand(string xmlCommand)
        {
            string response = default;
            _logger.Debug("enter");
            try
            {
                _xmlCommandDoc = null;
                _xmlCommandDoc = new XmlDocument();
                _xmlCommandDoc.LoadXml(xmlCommand);
                response = HandleCommandSwitch(_xmlCommandDoc.SelectSingleNode(ssNet2FunctionCode).InnerText);
            }
            catch (XmlException xmlException)
            {
                _logger.ErrorFormat("XML Exception - Failed to Load Comms Channel XML Command Document from XML Command {0}.", xmlCommand);
                response = ISSUE_COMMAND_FAILED_RESPONSE;
                _logger.Error("XML Exception", xmlException);
            }
            catch (Exception caughtException)
            {
                _logger.Error("Unknown Exception", caughtException);
                response = ISSUE_COMMAND_FAILED_RESPONSE;
            }

            _logger.Debug("exit");
            return response;
        }

        /// <summary>
        /// The channel counts as silent once _pollsWithoutResponse is more than two above the
        /// limit's next value, that is, greater than OfflineCounterLimit + 1. With a limit of 3, it
        /// returns true from the fifth poll in a row without a response.
        /// </summary>
        public virtual bool HasChannelGoneSilent()
        {
            return (_pollsWithoutResponse > (Settings.OfflineCounterLimit + 1));
        }

        public void ClearLastResponse()
        {
            _lastResponse = null;
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Sets to default values the member variables within Me.
        /// </summary>
        /// <param name="channelID"></param>
        protected virtual void Initialise(uint channelID)
        {
            // StartChannelWorker calls this before each thread start. It reloads PortSettings for
            // this channel id and resets counters, status and flags, so a restarted channel begins
            // from the same state.
            _logger.InfoFormat("Initialising channel {0}", channelID);
            _portSettings = new PortSettings(channelID);
            _networkDelayCoefficientMs = _portSettings.NetworkDelayCoefficientMs;
            _portReopenDelay = _portSettings.PortReopenDelay;
            _detectRequested = true;
            _lastUpdatedACUAddress = 0;
            _status = CommsChannelStatus.Stopped;
            _msgsToSendCount = 0;
            _channelId = channelID;
            // to catch up with polls in the past
            DateTime fromNow = DateTime.Now;
            // The value is DateTime ticks (100 ns units) taken at start-up, not milliseconds.
            _nextPollDueAtTickCount = fromNow.Ticks;
            _pollingInterleavePeriod = Settings.PollingInterleavePeriod;
            _acceptableNumberCorruptedMsgs = Settings.AcceptableNumberCorruptedMsgs;
            _exitThread = false;
            _cancelFirmwareUpdate = false;
            _firmwareUpdateRequested = false;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Does anything only when no worker thread exists, and a second call just logs a warning.
        /// Event handlers are attached before Initialise and before the thread starts. IsBackground
        /// means the thread will not keep the process alive.
        /// </summary>
        public void StartChannelWorker()
        {
            if (_channelThread == null)
            {
                RegisterForACUEvents();

                Initialise(ID);

                _channelThread = new Thread(ChannelWorker)
                {
                    Name = $@"Comms Channel Worker {_channelId}",
                    IsBackground = true
                };

                _logger.InfoFormat("Trying to start Channel {0}", _channelId);
                _channelThread.Start();
            }
            else
            {
                _logger.Warn("Tried to start Channel Worker, but channel has already been started");
            }
        }

        /// <summary>
        /// A stop is a stop request followed by a join, so the caller is blocked for up to one
        /// second.
        /// </summary>
        public void StopChannelWorker()
        {
            RequestStopChannel();
            JoinStoppedChannelWorker();
        }

        public void RequestStopChannel()
        {
            _logger.InfoFormat("Requesting Comms Channel Worker {0} to stop", _channelId);
            _exitThread = true;
        }

        /// <summary>
        /// Waits up to ONE_SECOND_MS and drops the thread reference whether or not the join
        /// succeeded. It then unsubscribes from ACU events in every case, even when no thread was
        /// running.
        /// </summary>
        public void JoinStoppedChannelWorker()
        {
            if (_channelThread != null)
            {
                if (!_channelThread.Join(ONE_SECOND_MS))
                {
                    _logger.ErrorFormat("Failed to join channel {0} when waiting for it to stop", _channelId);
                }
                _channelThread = null;
            }
            UnregisterForACUEvents();
        }

        /// <summary>
        /// Subscribes to the error state machine, and then to the online, status and
        /// fire-alarm-reset events of each ACU in _associatedACUs, if that collection is set.
        /// UnregisterForACUEvents undoes exactly these subscriptions.
        /// </summary>
        public void RegisterForACUEvents()
        {
            _errorStateMachine.RemedialActionRequiredEvent += HandleRemedialEvent;
            if (_associatedACUs != null)
            {
                foreach (ACU acu in _associatedACUs.Values)
                {
                    acu.ACUOnlineStatusChangedEvent += HandleACUOnlineStatusChangedEvent;
                    acu.ACUStatusChangedEvent += HandleACUStatusChangedEvent;
                    acu.ACUFireAlarmResetEvent += HandleACUFireAlarmAutoResetEvent;
                }
            }
        }

        /// <summary>
        /// Removes the same handlers that RegisterForACUEvents adds. In C#, removing a handler that
        /// was never added does nothing, so calling this before any start is harmless.
        /// </summary>
        public void UnregisterForACUEvents()
        {
            _errorStateMachine.RemedialActionRequiredEvent -= HandleRemedialEvent;
            if (_associatedACUs != null)
            {
                foreach (ACU acu in _associatedACUs.Values)
                {
                    acu.ACUOnlineStatusChangedEvent -= HandleACUOnlineStatusChangedEvent;
                    acu.ACUStatusChangedEvent -= HandleACUStatusChangedEvent;
                    acu.ACUFireAlarmResetEvent -= HandleACUFireAlarmAutoResetEvent;
                }
            }
        }

        #endregion Public Methods
    }
}
