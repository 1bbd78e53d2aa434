/*
 * Receives XML commands through DoCommand, maps the CommsServer FunctionCode element to
 * VALID_FUNCTION_CODES and hands each one to a handler. Most handlers parse the request, start a
 * background thread or thread-pool item, and at once echo the request XML back as the reply. The
 * door, lockdown, flash and raw message handlers all end in AddHighPriorityMessages, which inserts
 * rows into Net2Messages and then tells the matching comms channel, or every channel for address
 * 0, to drop what it is sending. Start builds the CommsChannels collection, opens the Ethernet
 * channels, subscribes to their events and starts the supporting services, and Stop and Dispose
 * tear these down again. Channel notifications reach callers through Net2NotificationEvent, with
 * ACU detections held back and replayed by a timer, while a second timer and a static UDP client
 * push status lines to a local GUI port.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using log4net;
using Net2OnlineLibrary;
using Zalleren.Net2.BusinessFunctionality;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServer.Exceptions;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.DisclosureService;
using Zalleren.Net2.IOBoardInterface;
using Zalleren.Net2.Language;
using Zalleren.Net2.Telemetry;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// The comms server is the library that handles all communication with Net2 ACUs
    /// </summary>
    public class CommsServer : ICommsServer, IDisposable
    {
        private static readonly ILog _logger;
        /// <summary>
        /// Created in Start and set to null in Dispose; most handlers use it without a null check,
        /// so Start must have run before commands that touch channels arrive.
        /// </summary>
        private CommsChannels _commsChannels;
        /// <summary>
        /// Serializes HandleNewNet2NotificationEvent across all channels, and so guards
        /// _detectedACUAddresses, the channel lookup table and _eventNotification against
        /// concurrent notifications.
        /// </summary>
        private static readonly object _eventLock;
        /// <summary>
        /// Serializes antipassback processing so events arriving from different channels generate
        /// their APB messages one at a time.
        /// </summary>
        private static readonly object _apbEventLock;
        /// <summary>
        /// Serializes the time and attendance reload that each TA notification triggers, so two
        /// channels never reload at once.
        /// </summary>
        private static readonly object _talock;
        /// <summary>
        /// Held by HandleSetTempAccess; each temporary access request gets its own thread, and this
        /// lock makes those threads run their batches one after another.
        /// </summary>
        private static readonly object _tempAccessLock;
        
        private static object _sendMessageLock;
        /// <summary>
        /// Addresses seen in ACU_DETECTED notifications since the last DetectWorker run. Duplicates
        /// are never added, so Count is the number of distinct ACUs, and EventTimerCallback
        /// compares it with _previousDetectCount.
        /// </summary>
        private List<uint> _detectedACUAddresses;
        /// <summary>
        /// Built in Start once the channels exist and stopped and cleared in Dispose;
        /// HandleAntipassbackEvent calls it for every antipassback event.
        /// </summary>
        private AntiPassbackProcessor _apbProcessor;
        /// <summary>
        /// True only while DetectWorker is inside _commsChannels.Detect(); during that window
        /// notifications other than ACU_DETECTED are not forwarded to subscribers.
        /// </summary>
        private bool _isDetecting;
        /// <summary>
        /// Fires ActionCountTimer, created in the constructor and disposed in Dispose.
        /// </summary>
        private Timer _actionCountTimer;
        private uint _firmwareMsgSendAttempts;

        #region Variables

        /// <summary>
        /// Shared by every instance. The static constructor creates one, each instance constructor
        /// replaces it with a client connected to the local GUI port, and Dispose closes it.
        /// </summary>
        static UdpClient _udpSend;
        
        private bool _disposed;

        /// <summary>
        /// Dispose resources
        /// </summary>
        public void Dispose()
        {
            // Runs the managed teardown and tells the garbage collector that the finalizer need
            // not run for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Used by the Dispose() & destructor methods to ensure resources are shut down when the job is stopped
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // The _disposed flag makes every call after the first do nothing, including the
            // Dispose(true) that Stop makes.
            if (!_disposed)
            {
                // On the finalizer path disposing is false and no managed objects are touched,
                // since during finalization they may already have been finalized.
                if (disposing)
                {
                    // clean managed resources
                    _udpSend.Close();
                    // The antipassback consumption thread is stopped while _commsChannels still
                    // exists, because the processor was constructed with that collection.
                    if (null != _apbProcessor)
                    {
                        _apbProcessor.StopAPBConsumptionThread();
                        _apbProcessor = null;
                    }
                    if (null != _actionCountTimer)
                    {
                        _actionCountTimer.Dispose();
                        _actionCountTimer = null;
                    }

                    // Stops the ACU detection replay timer; a later ACU_DETECTED notification
                    // creates a new one, since the handler only checks for null.
                    if (_eventTimer != null)
                    {
                        _eventTimer.Dispose();
                        _eventTimer = null;
                    }

                    if (null != _commsChannels)
                    {
                        // The handler is detached before the channels are disposed, so a count
                        // raised during channel shutdown no longer reaches this instance.
                        _commsChannels.OutstandingMsgsEvent -= _commsChannels_OutstandingMsgsEvent;
                        _commsChannels.Dispose();
                        _commsChannels = null;
                    }

                    //dispose of websocket clients
                    DisclosureSrv.Dispose();
                    Zalleren.Net2.Queues.PersistentSQLQueue.Instance.Dispose();

                    FingerprintWorker.StopListener();

                    AdministerNet2Services.Dispose();

                    // The services started in Start are shut down here; the static email, database
                    // task and fingerprint helpers are process-wide, so this affects every
                    // instance.
                    OccupancyManagementSingleton.Instance.Stop();
                    EmailSpooler.StopWorkers();
                    EmailSpooler.PurgeEmailQueue();

                    DbBackgroundTasks.Stop();

                    // Cleared last; a notification or timer tick arriving after this would meet a
                    // null list.
                    _detectedACUAddresses = null;
                }
            }
            // Set outside the disposing check, so the finalizer path also marks the instance as
            // done and skips any later managed cleanup.
            _disposed = true;
        }
        #endregion

        /// <summary>
        /// This event is raised to notify events that occur for e.g. the change in the status of communication channels, e.g. ACU added; ACU removed; ACU communication error, etc.
        /// </summary>
        public event Net2NotificationEventHandler Net2NotificationEvent;

        /// <summary>
        /// This event is raised to notify all events that occur with Net2Online.
        /// </summary>
        public event Net2OnlineRegistrationEventHandler Net2OnlineNotification;

        #region ICommsServer Members
        #region Command Response Constants
        /// <summary>
        /// Fixed replies. DoCommand starts from the error string, and it is kept whenever parsing
        /// or dispatch throws. START answers yes, STOP answers no, and most handlers reply with the
        /// echoed request XML on success.
        /// </summary>
        private const string ISSUE_COMMAND_FAILED_RESPONSE = "<Net2>error</Net2>";
        private const string ISSUE_COMMAND_YES_RESPONSE = "<Net2>yes</Net2>";
        private const string ISSUE_COMMAND_NO_RESPONSE = "<Net2>no</Net2>";
        #endregion
        #region Command Enums

        /// <summary>
        /// Valid function codes that can be issued to the Comms Server, the constant string's are case-insensitive
        /// </summary>
        public enum VALID_FUNCTION_CODES
        {
            /// <summary>Invalid command issued</summary>
            INVALID = 0,
            /// <summary>Start the comms server</summary>
            START,
            /// <summary>Stop all the comms server</summary>
            STOP,
            /// <summary>Detect available Net2 ACUs</summary>
            DETECT,
            /// <summary>Send the message contained in the requests</summary>
            SENDMESSAGE,
            /// <summary>Update firmware of all ACUs discovered</summary>
            UPDATE,
            REINSTATE,
            /// <summary>Cancel any updates in progess</summary>
            CANCELUPDATE,
            /// <summary>
            /// Only the codes that have a case in DoCommand do anything. The rest, such as
            /// ISPASSWORDSECURELYSTORED, SET_OUTPUT, PLAYSOUND and INVALID, fall to the default
            /// branch and get the error reply.
            /// </summary>
            ADDACU,
            AUTHORISEACU,
            OPENDOORS,
            OPENFIREDOORS,
            CLOSEFIREDOORS,
            QOS_TEST,
            OPENDOORS_EX,
            ACTIONDOORBATCH,
            ACTIONDOORS_EX,
            FLASH_ACCESS_PERMITTED,
            FLASH_ACCESS_DENIED,
            ISPASSWORDSECURELYSTORED,
            SECURELYSTOREPASSWORD,
            RETRIEVESECURELYSTOREDPASSWORD,
            RETRIEVEPASSWORDCONTACTPOINTS,
            MANAGENET2SERVICES,
            ENTER_LOCKDOWN,
            END_LOCKDOWN,
            SEND_EMAIL,
            SEND_SMS,
            SET_OUTPUT,
            START_DB_BACKGROUND_WORKER,
            PLAYSOUND,
            CHECKDAYLIGHTSAVING,
            ALLOW_TEMP_ACCESS,
            CANCEL_TEMP_ACCESS,
            CHANGE_LANGUAGE,
            UPDATE_TIMEANDATTENDANCE,
            REPLACEIOBOARD,
            MANAGENET2ONLINE,
            UPDATEINTERNETSTATUS,
            UPDATETELEMETRYSETTING,
            ADDPARTITIONS,
            DELETEPARTITIONS,
            REFRESHOCCUPANCYMANAGEMENT,
            TOGGLECHECKPOINTCONTROLVALIDITY,
            UPDATECHECKPOINTCONTROLUSERRIGHTS,
            UPDATECHECKPOINTCONTROLDEPARTMENTUSERRIGHTS,
            /// <summary>SA needs to playsound from the server</summary>
            PLAY_SOUND_ON_SERVER,
        }
        #endregion

        #endregion

        #region Background Threads
        /// <summary>
        /// Each long-running handler keeps its last thread here. A new request starts work only
        /// when no thread exists yet or the previous one reports Stopped.
        /// </summary>
        Thread _flashAccessDeniedThread;
        Thread _flashAccessPermittedThread;
        Thread _updateFirmwareThread;
        Thread _ReinstateACUThread;
        Thread _detectThread;

        /// <summary>
        /// The most recent notification of any type seen by HandleNewNet2NotificationEvent;
        /// EventTimerCallback sends it again whenever the detected ACU count changes.
        /// </summary>
        Net2NotificationEventArgs _eventNotification;
        /// <summary>
        /// Created the first time an ACU_DETECTED notification arrives and reused afterwards, so
        /// only one replay timer runs at a time.
        /// </summary>
        private Timer _eventTimer;
        /// <summary>
        /// ACU count at the previous replay tick; DetectWorker sets it back to zero so the next
        /// tick reports whatever the new detection found.
        /// </summary>
        private int _previousDetectCount;

        #endregion

        /// <summary>
        /// A door of a batch action
        /// </summary>
        private class ActionDoor
        {
            /// <summary>
            /// Arguments fill the properties in order: address, outputid, dooropentime. The batch
            /// overload of AddHighPriorityMessages reads OutputID into byte 0 of the payload and
            /// DoorOpenTime into bytes 2 to 5.
            /// </summary>
            public ActionDoor(uint address, uint outputid, uint dooropentime)
            {
                Address = address;
                OutputID = outputid;
                DoorOpenTime = dooropentime;
            }

            public uint Address { get; private set; }

            public uint OutputID { get; private set; }

            public uint DoorOpenTime { get; private set; }
        }

        /// <summary>
        /// this method is invoked to initialise the application
        /// </summary>
        static CommsServer()
        {
            // The logger, the locks and the UDP client are static, so they exist before any
            // instance constructor runs and are shared by every CommsServer.
            _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            _talock = new object();
            // This client is never connected here; each instance constructor replaces it with a
            // connected one.
            _udpSend = new UdpClient();
            _tempAccessLock = new object();
            _apbEventLock = new object();
            _eventLock = new object();
            _sendMessageLock = new object();
        }

        /// <summary>
        /// Constructor for Comms Server
        /// </summary>
        public CommsServer()
        {
            _logger.Info("Instantiating CommsServer...");
            // The persistent queue gets the data provider's connection string before Start or
            // Dispose touches PersistentSQLQueue.Instance.
            Zalleren.Net2.Queues.PersistentSQLQueue.DbConnectionString = DataProvider.ConnectionString;
            // Connecting fixes the destination to the local host GUI port, so
            // SendUpdateToServerGUI can call Send without an endpoint.
            _udpSend = new UdpClient();
            _udpSend.Connect(Settings.LocalHostAddress, Settings.ACUMessagingPortNum);
            // A due time of 0 makes the first pending-action count go out at once, then every
            // 10000 ms (10 s) until Dispose disposes the timer.
            _actionCountTimer = new Timer(ActionCountTimer);
            _actionCountTimer.Change(0, 10000);
            _detectedACUAddresses = new List<uint>();
            GC.Collect();
        }

        /// <summary>
        /// Comms Server, destructor
        /// </summary>
        ~CommsServer()
        {
            // The finalizer path: Dispose(false) skips all managed cleanup and only sets the
            // disposed flag.
            Dispose(false);
            Stop();
            _logger.Info("CommsServer finalised");
        }

        /// <summary>
        /// Start the comms server
        /// </summary>
        /// <remarks>
        /// 1) Start the EmailSpooler thread
        /// 2) Start the Fingerprint Worker thread
        /// 3) Open all configured ports
        /// </remarks>
        public void Start()
        {
            try
            {
                // A new CommsChannels collection is built on every Start. The outstanding-message
                // handler is attached before any channel opens, so early counts reach the GUI.
                _commsChannels = new CommsChannels();
                _commsChannels.OutstandingMsgsEvent += _commsChannels_OutstandingMsgsEvent;
                // Schema updates are applied before any channel or service reads the database.
                DatabaseUpdater.ApplyDatabaseUpdates();
                _detectedACUAddresses = new List<uint>();

                // Channels must exist before the dial-on-startup loop and before occupancy
                // management and AntiPassbackProcessor, which are both given _commsChannels.
                OpenCommunicationChannels();

                if (_logger.IsInfoEnabled)
                {
                    _logger.Info("CommsServer started OK");
                }

                foreach (ICommsChannel commsChannel in _commsChannels.Values)
                {
                    // Only channels configured to dial on startup get their worker started here;
                    // the others are added to the collection but not started by Start.
                    if (Settings.DialOnStartup(commsChannel.ID))
                    {
                        commsChannel.StartChannelWorker();
                    }
                }

                // Clears the ForceKill flag in Net2Config; DetectWorker runs the same update
                // before each detection.
                DataProvider.ExecuteNonQuery("UPDATE Net2Config SET ConfigValue='false' WHERE ConfigKey = 'ForceKill'");
                EmailSpooler.StartWorkers(false);
                DbBackgroundTasks.Start();
                CheckpointControlSingleton.Instance.Init();
                OccupancyManagementSingleton.Instance.Start(_commsChannels);
                AdministerNet2Services.Start();
                _apbProcessor = new AntiPassbackProcessor(_commsChannels);
                // The message pump starts only after the APB processor and the background services
                // exist.
                _commsChannels.StartMessagePump();
                FingerprintWorker.StartListener();
                DisclosureSrv.Start();
                TelemetryDataShare.Start();
            }
            catch (Exception ex)
            {
                // Any exception skips every remaining step and is only logged, so DoCommand's
                // START case still answers yes.
                _logger.Error("Net2 Comms Server failed to start: ", ex);
            }
        }

        /// <summary>
        /// Stops the comms server
        /// </summary>
        /// <remarks>
        /// 1) Stop all polling threads
        /// 2) Close all Net2 ACUs
        /// 3) Close any associated USB ports
        /// </remarks>
        public void Stop()
        {
            try
            {
                // Stopping is disposal. Afterwards _commsChannels is null and the services are
                // down, and a repeated Stop does nothing because of the disposed flag.
                Dispose(true);
            }
            catch (Exception ex)
            {
                _logger.Error("Comms Server error whilst stopping: ", ex);
                return;
            }
        }

        void _commsChannels_OutstandingMsgsEvent(object sender, OutstandingMsgsArgs e)
        {
            // Sends two GUI lines per event. The firmware line uses string 2120 while an update
            // runs, 2121 when messages are outstanding, and 2122 otherwise. For example, 4
            // outstanding with no update gives 2121, then the configurations line with 2123 and
            // "4".
            if (_commsChannels.UpdatingFirmware)
            {
                SendUpdateToServerGUI("Pending Firmware Updates:" + Lang.LoadString(2120));
            }
            else if (e.OutstandingMsgs > 0)
            {
                SendUpdateToServerGUI("Pending Firmware Updates:" + Lang.LoadString(2121));
            }
            else
            {
                SendUpdateToServerGUI("Pending Firmware Updates:" + Lang.LoadString(2122));
            }

            if (e.OutstandingMsgs > 0)
            {
                SendUpdateToServerGUI("Pending Configurations:" + Lang.LoadStringParam(2123, e.OutstandingMsgs.ToString(CultureInfo.InvariantCulture)));
            }
            else
            {
                // With nothing outstanding the label is sent with nothing after the colon.
                SendUpdateToServerGUI("Pending Configurations:");
            }
        }

        // Function to get count of actions pending on the comms server and to pass to the server GUI via the SendUpdateToServerGUI method
        private void ActionCountTimer(object stateinfo)
        {
            try
            {
                // Runs on a timer thread every 10 s; a database error is logged and the next tick
                // simply tries again.
                uint ActionsPending = CommsServerDAO.GetActionsPendingCount();
                SendUpdateToServerGUI("Number of actions on Comms Server: " + Lang.LoadStringParam(2124, ActionsPending.ToString(CultureInfo.InvariantCulture)));
            }
            catch (Exception ex)
            {
                _logger.Error("Error calculating comms server action count", ex);
            }
        }

        static void SendUpdateToServerGUI(string msg)
        {
            try
            {
                _logger.DebugFormat("Sending outstanding message count ({0}) to GUI", msg);
                // Each status line goes out as one UTF-8 datagram to the endpoint connected in the
                // constructor. Send failures, including after Dispose has closed the client, are
                // only logged.
                byte[] msgBytes = Encoding.UTF8.GetBytes(msg);
                _udpSend.Send(msgBytes, msgBytes.Length);
            }
            catch (Exception ex)
            {
                _logger.Error("Error sending msg count to Comms Server GUI: ", ex);
            }
        }

        /// <summary>
        /// Convert a local .NET Enum name to a Enum.
        /// </summary>
        /// <remarks>
        /// The .NET 2 Enum.Parse() method does not support XmlEnum attributes therefore this
        /// method is provided to overcome this limitation.
        /// </remarks>
        /// <param name="t">.NET Enum Type</param>
        /// <param name="Value">String representation of the Enum</param>
        public object LocalStringToEnum(Type t, string Value)
        {
            // Scans every public field of the type and compares names ignoring case, so "detect"
            // matches DETECT. A matching enum member is static, so GetValue(null) works. With no
            // match it returns null, DoCommand's unboxing cast then throws, and the request gets
            // the error reply.
            object returnValue = null;
            try
            {
                System.Reflection.FieldInfo[] fields = t.GetFields();
                for (int i = 0; i < fields.Length; i++)
                {
                    System.Reflection.FieldInfo fieldInfo = fields[i];

                    if (fieldInfo.Name.Equals(Value, StringComparison.InvariantCultureIgnoreCase))
                    {
                        returnValue = fieldInfo.GetValue(null);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CommsServer.LocalStringToEnum caught an exception: ", ex);
                // Any reflection failure is rethrown as an ArgumentException naming the value and
                // the type.
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,"Invalid value {0} specified for Enum type {1}", Value, t));
            }
            return returnValue;
        }

        /// <summary>
        /// Method to issue a command to the Comms Server
        /// </summary>
        /// <param name="xmlCommand">The xml containing the command and any parameters</param>
        /// <remarks>
        /// The root element must be the enum found in CommandsEnum
        /// Any arguments can be specified as child nodes.
        /// </remarks>
        /// <returns>String 'yes' if the command succeeded otherwise 'no'</returns>
        public string DoCommand(string xmlCommand)
        {
            if (_logger.IsDebugEnabled) _logger.Debug("Entered CommsServer.DoCommand()");
            // Starts from the error reply, so any path that never assigns returnValue answers
            // error.
            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlCommand);
                // The FunctionCode element under Net2/CommsServer is required. If it is missing,
                // SelectSingleNode returns null, InnerText throws, and the general catch below
                // answers error.
                string function = doc.SelectSingleNode("//Net2/CommsServer/FunctionCode").InnerText;
                VALID_FUNCTION_CODES code = (VALID_FUNCTION_CODES)LocalStringToEnum(typeof(VALID_FUNCTION_CODES), function);
                _logger.InfoFormat("Entered CommsServer.DoCommand Function: {0}", code);

                switch (code)
                {
                    case VALID_FUNCTION_CODES.START:
                        Start();
                        returnValue = ISSUE_COMMAND_YES_RESPONSE;
                        break;
                    case VALID_FUNCTION_CODES.STOP:
                        Stop();
                        // STOP deliberately answers with the no reply rather than yes.
                        returnValue = ISSUE_COMMAND_NO_RESPONSE;
                        break;
                    case VALID_FUNCTION_CODES.DETECT:
                        returnValue = HandleCommandDetect(doc);
                        break;
                    case VALID_FUNCTION_CODES.UPDATE:
                        returnValue = HandleCommandUpdate(doc);
                        break;
                    case VALID_FUNCTION_CODES.REINSTATE:
                        returnValue = HandleCommandReinstate(doc);
                        break;
                    case VALID_FUNCTION_CODES.CANCELUPDATE:
                        returnValue = HandleCommandCancelUpdate(doc);
                        break;
                    case VALID_FUNCTION_CODES.SENDMESSAGE:
                        returnValue = HandleCommandSendMessage(doc);
                        break;
                    case VALID_FUNCTION_CODES.OPENDOORS:
                        returnValue = HandleCommandOpenDoors(doc);
                        break;
                    case VALID_FUNCTION_CODES.OPENFIREDOORS:
                        returnValue = HandleCommandControlFireDoors(doc, 1);
                        break;
                    case VALID_FUNCTION_CODES.CLOSEFIREDOORS:
                        returnValue = HandleCommandControlFireDoors(doc, 0);
                        break;
                    case VALID_FUNCTION_CODES.QOS_TEST:
                        returnValue = HandleCommandQosTest(doc);
                        break;
                    case VALID_FUNCTION_CODES.ADDACU:
                        returnValue = HandleCommandAddACU(doc);
                        break;
                    case VALID_FUNCTION_CODES.AUTHORISEACU:
                        returnValue = HandleCommandAuthoriseACU(doc);
                        break;
                    case VALID_FUNCTION_CODES.OPENDOORS_EX:
                        returnValue = HandleCommandOpenDoorsEx(doc);
                        break;
                    case VALID_FUNCTION_CODES.ACTIONDOORBATCH:
                        returnValue = HandleCommandActionDoorBatch(doc);
                        break;
                    case VALID_FUNCTION_CODES.ACTIONDOORS_EX:
                        returnValue = HandleCommandActionDoorsEx(doc);
                        break;
                    case VALID_FUNCTION_CODES.FLASH_ACCESS_DENIED:
                        returnValue = HandleCommandFlashAccessDenied(doc);
                        break;
                    case VALID_FUNCTION_CODES.FLASH_ACCESS_PERMITTED:
                        returnValue = HandleCommandFlashAccessPermitted(doc);
                        break;
                    case VALID_FUNCTION_CODES.ENTER_LOCKDOWN:
                        returnValue = HandleCommandEnterLockDown(doc);
                        break;
                    case VALID_FUNCTION_CODES.END_LOCKDOWN:
                        returnValue = HandleCommandEndLockDown(doc);
                        break;
                    case VALID_FUNCTION_CODES.SEND_EMAIL:
                        returnValue = HandleCommandSendEmail(doc);
                        break;
                    case VALID_FUNCTION_CODES.SEND_SMS:
                        returnValue = HandleCommandSendSMS(doc);
                        break;
                    // This case and the other calls that never assign returnValue
                    // (CHANGE_LANGUAGE, UPDATE_TIMEANDATTENDANCE, UPDATETELEMETRYSETTING, the
                    // partition and occupancy codes, department rights) reply with the error
                    // string even when the call returns normally.
                    case VALID_FUNCTION_CODES.START_DB_BACKGROUND_WORKER:
                        DbBackgroundTasks.Start();
                        break;
                    case VALID_FUNCTION_CODES.PLAY_SOUND_ON_SERVER:
                        returnValue = HandleCommandPlaySound(doc);
                        break;
                    case VALID_FUNCTION_CODES.CHECKDAYLIGHTSAVING:
                        returnValue = HandleCommandCheckDaylightSaving();
                        break;
                    case VALID_FUNCTION_CODES.ALLOW_TEMP_ACCESS:
                    // Both temporary access codes share one handler; the Allow element in the
                    // request, not the function code, decides between grant and cancel.
                    case VALID_FUNCTION_CODES.CANCEL_TEMP_ACCESS:
                        returnValue = HandleCommandSetTempAccess(doc);
                        break;
                    case VALID_FUNCTION_CODES.CHANGE_LANGUAGE:
                        DatabaseUpdater.ChangeLanguage();
                        break;
                    case VALID_FUNCTION_CODES.UPDATE_TIMEANDATTENDANCE:
                        new TimeAndAttendanceManager().LoadNewTAEvents();
                        break;
                    case VALID_FUNCTION_CODES.REPLACEIOBOARD:
                        returnValue = HandleReplaceIOBoard(doc);
                        break;
                    case VALID_FUNCTION_CODES.MANAGENET2ONLINE:
                        returnValue = Net2OnlineFunctions.HandleCommand(doc);
                        break;
                    case VALID_FUNCTION_CODES.UPDATEINTERNETSTATUS:
                        // The reply is the bare text "True" or "False", not wrapped in Net2 tags.
                        bool internetconnectivity = NetworkFunctions.UpdateHasInternetConnectivity();
                        returnValue = internetconnectivity.ToString();
                        break;
                    case VALID_FUNCTION_CODES.UPDATETELEMETRYSETTING:
                        // A missing days element gives null, and Convert.ToInt32(null) returns 0.
                        // Telemetry is enabled only for the exact text "True", since == compares
                        // strings case-sensitively.
                        string telemetryDataSharingOptionInDays = doc.SelectSingleNode("//Net2/LocalMasterSettings/TelemetryDataSharingOptionInDays")?.InnerText;
                        bool telemetryEnabled = doc.SelectSingleNode("//Net2/LocalMasterSettings/TelemetryEnabled")?.InnerText == bool.TrueString;
                        int dataSharingOptionInDays = Convert.ToInt32(telemetryDataSharingOptionInDays);
                        TelemetryManager.SetTelemetryDataShare(telemetryEnabled, dataSharingOptionInDays);
                        break;
                    case VALID_FUNCTION_CODES.ADDPARTITIONS:
                        PartitionManagement.AddPartitions(doc);
                        break;
                    case VALID_FUNCTION_CODES.DELETEPARTITIONS:
                        PartitionManagement.DeletePartitions(doc);
                        break;
                    case VALID_FUNCTION_CODES.REFRESHOCCUPANCYMANAGEMENT:
                        OccupancyManagementSingleton.Instance.RefreshAll();
                        break;
                    case VALID_FUNCTION_CODES.TOGGLECHECKPOINTCONTROLVALIDITY:
                        returnValue = HandleToggleCheckpointControlValidity(doc);
                        break;
                    case VALID_FUNCTION_CODES.UPDATECHECKPOINTCONTROLUSERRIGHTS:
                        returnValue = HandleUpdateCheckpointControlUpdateUserRights(doc);
                        break;
                    case VALID_FUNCTION_CODES.UPDATECHECKPOINTCONTROLDEPARTMENTUSERRIGHTS:
                        HandleUpdateCheckpointControlDepartmentUserRights(doc);
                        break;
                    default:
                        _logger.ErrorFormat("Invalid function code specified: {0}", code);
                        returnValue = ISSUE_COMMAND_FAILED_RESPONSE;
                        break;
                }
            }
            catch (XmlException ex)
            {
                // Malformed XML logs the whole request text before the exception, so the bad input
                // can be seen in the log.
                _logger.ErrorFormat("XML Syntax Error in caller request: {0}", xmlCommand);
                _logger.Error("", ex);
                returnValue = ISSUE_COMMAND_FAILED_RESPONSE;
            }
            catch (Exception ex)
            {
                _logger.Error("", ex);
                returnValue = ISSUE_COMMAND_FAILED_RESPONSE;
            }
            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("Exiting CommsServer.DoCommand()");
            }

            return returnValue;
        }

        private string HandleToggleCheckpointControlValidity(XmlDocument xmlCommandDoc)
        {
            //<Net2><LocalMasterSettings>ToggleValidityForCheckpointControl</LocalMasterSettings><ToggleValidityForCheckpointControl>1</ToggleValidityForCheckpointControl></Net2>
            string userId = xmlCommandDoc.SelectSingleNode("//Net2/ToggleValidityForCheckpointControl")?.InnerText;
            // A missing ToggleValidityForCheckpointControl element gives null, which
            // Convert.ToUInt32 turns into user 0. The toggle result is wrapped in Net2 tags as the
            // reply.
            return $"<Net2>{CheckpointControlSingleton.Instance.ToggleValidity(Convert.ToUInt32(userId))}</Net2>";
        }

        private string HandleUpdateCheckpointControlDepartmentUserRights(XmlDocument xmlCommandDoc)
        {
            //<Net2><LocalMasterSettings>UpdateCheckpointControlDepartmentUserRights</LocalMasterSettings><UpdateCheckpointControlDepartmentUserRights>1</UpdateCheckpointControlDepartmentUserRights></Net2>
            string deptId = xmlCommandDoc.SelectSingleNode("//Net2/UpdateCheckpointControlDepartmentUserRights")?.InnerText;
            // A missing element again yields department 0. The empty string returned is ignored by
            // DoCommand, which keeps its error reply for this code.
            CheckpointControlSingleton.Instance.UpdateDepartmentUserAccessRights(Convert.ToUInt32(deptId));
            return string.Empty;
        }

        private string HandleUpdateCheckpointControlUpdateUserRights(XmlDocument xmlCommandDoc)
        {
            //<Net2><LocalMasterSettings>UpdateCheckpointControlUserRights</LocalMasterSettings><UpdateCheckpointControlUserRights>1</UpdateCheckpointControlUserRights></Net2>
            string userId = xmlCommandDoc.SelectSingleNode("//Net2/UpdateCheckpointControlUserRights")?.InnerText;
            // Rights are updated for the parsed user with the second argument false, and the yes
            // reply is returned once the call completes.
            CheckpointControlSingleton.Instance.UpdateUserAccessRights(Convert.ToUInt32(userId), false);
            return ISSUE_COMMAND_YES_RESPONSE;
        }

        /// <summary>
        /// Handles command to replace the io board.
        /// </summary>
        /// <param name="xmlCommandDoc"></param>
        /// <returns></returns>
        private string HandleReplaceIOBoard(XmlDocument xmlCommandDoc)
        {
            // Both board IDs are required and must parse as integers; a missing element throws out
            // to DoCommand.
            int newid = Convert.ToInt32(xmlCommandDoc.SelectSingleNode("//Net2/SelectedIOBoard/IOBoardID").InnerText);
            int currentid = Convert.ToInt32(xmlCommandDoc.SelectSingleNode("//Net2/IOBoardID").InnerText);

            string queryIoBoardMacAddress = "SELECT [MACAddress] FROM [Net2IOBoard] WHERE [ID] = {0}";

            // Each ID's MAC address is read from Net2IOBoard and used to find the live IOBoard
            // object in Net10Ctrl's collection.
            MACAddress newioboardmac = new MACAddress((string)DataProvider.ExecuteScalar(string.Format(queryIoBoardMacAddress, newid), typeof(string)));
            MACAddress currentioboardmac = new MACAddress((string)DataProvider.ExecuteScalar(string.Format(queryIoBoardMacAddress, currentid), typeof(string)));

            IOBoardInterface.IOBoard newIOBoard = Net10Ctrl.Instance.IOBoardsCollection.GetIOBoard(newioboardmac);
            IOBoardInterface.IOBoard currentIOBoard = Net10Ctrl.Instance.IOBoardsCollection.GetIOBoard(currentioboardmac);
            // The selected board's MAC entry is removed from the live collection before the
            // database is touched, whether or not the update then changes a row.
            Net10Ctrl.Instance.IOBoardsCollection.Remove(newioboardmac);

            // Each column is copied by its own subquery from the row named @CurrentID onto the row
            // named @NewID. With the parameters bound below, values flow from the selected board's
            // row onto the current board's row.
            string query = @"UPDATE Net2IOBoard SET onboardAddress = (sELECT onboardAddress FROM Net2IOBoard WHERE ID = @CurrentID), IO_Mix= (sELECT IO_Mix FROM Net2IOBoard WHERE ID = @CurrentID), Port=(sELECT Port FROM Net2IOBoard WHERE ID = @CurrentID), BusAddress=(sELECT BusAddress FROM Net2IOBoard WHERE ID = @CurrentID), IPDeviceID = (sELECT IPDeviceID FROM Net2IOBoard WHERE ID = @CurrentID) WHERE ID = @NewID";
            SqlParameter[] parameters =
            {
                new SqlParameter("@CurrentID", SqlDbType.Int) {Value = newid},
                new SqlParameter("@NewID", SqlDbType.Int) {Value = currentid}
            };

            // Only when a row changed does the in-memory current board take the selected board's
            // IPDeviceID and get reconfigured; otherwise just a log line is written. The reply is
            // always an empty string.
            if (DataProvider.ExecuteNonQuery(query, parameters) > 0)//update database before committing action
            {
                currentIOBoard.IPDeviceID = newIOBoard.IPDeviceID;
                _logger.InfoFormat("Inside low-level Replace IO Board.  About to configure...");
                currentIOBoard.ConfigureIO(false);
            }
            else
            {
                _logger.InfoFormat("low-level update didn't occur since communication failed");
            }
            return string.Empty;
        }

        /// <summary>
        /// Handle a command to implement an ACU as being committed and residing on site
        /// </summary>
        /// <param name="xmlInstructionDoc">The xml structure containing the command (and possibly options yet to be determined)</param>
        /// <returns>The xml structure</returns>
        private string HandleCommandAuthoriseACU(XmlDocument xmlInstructionDoc)
        {
            // SerialNumber must be unsigned decimal text. The reply uses capitalised Yes and No,
            // unlike the lowercase constants.
            if (AuthoriseACUDealer.IsACUValid(uint.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/SerialNumber").InnerText,
                CultureInfo.InvariantCulture)))
            {
                return "<Net2>Yes</Net2>";
            }

            return "<Net2>No</Net2>";
        }

        private static string HandleCommandQosTest(XmlDocument _xmlCommandDoc)
        {
            throw new Exception("Yeah, I did do cheese");
        }


        private string HandleCommandOpenDoors(XmlDocument xmlInstructionDoc)
        {
            // Addresses are parsed before the try block, so a malformed DoorAddress reaches
            // DoCommand's error reply rather than this method's no reply.
            List<uint> doorAddresses = xmlInstructionDoc.SelectNodes("//Net2/DoorAddress").Cast<XmlNode>()
                    .Select(addrsNode => uint.Parse(addrsNode.InnerText, CultureInfo.InvariantCulture)).ToList();

            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;

            try
            {
                Thread openDoorThread = new Thread(() =>
                {
                    List<uint> doorList = doorAddresses;

                    // Queues OPENDOOR with the single data byte 1, sub-address 1 and priority 2.
                    // The expiry, now plus MaxMessageProcessingTimeForAvgSevereAlarm seconds, is
                    // computed when the thread runs, not when the request arrived.
                    AddHighPriorityMessages(doorList, 1, FunctionCodes.OPENDOOR, new byte[] {1}, 2,
                        DateTime.Now
                            .AddSeconds(
                                Settings.MaxMessageProcessingTimeForAvgSevereAlarm), false);
                })
                { IsBackground = true, Name = "OpenDoor-" + DateTime.Now.ToString() };

                openDoorThread.Start();

                // The reply echoes the request as soon as the thread starts, before any message
                // row exists.
                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_NO_RESPONSE;
            }

            return returnValue;
        }

        private string HandleCommandSetTempAccess(XmlDocument xmlInstructionDoc)
        {
            // Defaults: no users, access level -1, default(DateTime) expiry, operator 0. Each is
            // replaced only when the request supplies a value.
            List<uint> userIds = new List<uint>();
            int accesslevelid = -1;
            bool allow;
            DateTime expiry = default(DateTime);
            int operatorId = 0;

            // OperatorID is optional, but Allow, Expiry and AccessLevelId are read without a null
            // check, so a request missing any of them throws out to DoCommand.
            if (xmlInstructionDoc.SelectSingleNode("//Net2/OperatorID") != null)
            {
                operatorId = Convert.ToInt32(xmlInstructionDoc.SelectSingleNode("//Net2/OperatorID").InnerText);
            }
            string tempstring = xmlInstructionDoc.SelectSingleNode("//Net2/Allow").InnerText;

            // Allow must be integer text, and any nonzero value grants access: "1" becomes true
            // and "0" becomes false.
            allow = Convert.ToBoolean(Convert.ToInt32(tempstring));
            tempstring = xmlInstructionDoc.SelectSingleNode("//Net2/Expiry").InnerText;
            if (!string.IsNullOrEmpty(tempstring))
            {
                expiry = Convert.ToDateTime(tempstring);
            }

            tempstring = xmlInstructionDoc.SelectSingleNode("//Net2/AccessLevelId").InnerText;
            if (!string.IsNullOrEmpty(tempstring))
            {
                accesslevelid = Convert.ToInt32(tempstring);
            }

            // A RestRequestDSID element switches user selection to a database lookup by
            // DirectorySearcherId, with single quotes doubled so the value stays inside the SQL
            // string literal. Otherwise every UserId element is parsed.
            if (xmlInstructionDoc.SelectSingleNode("//Net2/RestRequestDSID") != null)
            {
                tempstring = xmlInstructionDoc.SelectSingleNode("//Net2/RestRequestDSID").InnerText;
                DataSet ds = DataProvider.GetDataSet(
                    string.Format("Select ID From Net2User Where DirectorySearcherId='{0}'", tempstring.Replace("'", "''")));
                try
                {
                    userIds.AddRange(ds.Tables[0].Rows.Cast<DataRow>()
                        .Select(dr => Convert.ToUInt32(dr["id"].ToString())));
                }
                finally
                {
                    // The data set is disposed even when a row's id fails to convert.
                    ds?.Dispose();
                }
            }
            else
            {
                userIds = xmlInstructionDoc.SelectNodes("//Net2/UserId").Cast<XmlNode>()
                    .Select(userNode => uint.Parse(userNode.InnerText, CultureInfo.InvariantCulture))
                    .ToList();
            }
            
            string returnvalue = ISSUE_COMMAND_FAILED_RESPONSE;

            try
            {
                // Every value is captured before the thread starts, so the thread reads no XML and
                // needs no access to the request document.
                Thread tempAccessThread = new Thread(() =>
                {
                    HandleSetTempAccess(userIds, accesslevelid, allow, expiry, operatorId);
                })
                {
                    IsBackground = true,
                    Name = "TempAccess - " + DateTime.Now
                };
                tempAccessThread.Start();

                returnvalue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnvalue = ISSUE_COMMAND_NO_RESPONSE;
            }

            return returnvalue;
        }

        private string HandleCommandFlashAccessDenied(XmlDocument xmlInstructionDoc)
        {
            List<uint> doorAddresses = xmlInstructionDoc.SelectNodes("//Net2/DoorAddress").Cast<XmlNode>()
                    .Select(addrsNode => uint.Parse(addrsNode.InnerText, CultureInfo.InvariantCulture)).ToList();

            /* initialise return value */
            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;

            try
            {
                // Only one flash-denied thread runs at a time. A request that arrives while the
                // last one has not stopped starts nothing and logs, yet is still answered with the
                // echoed request.
                if (_flashAccessDeniedThread == null || _flashAccessDeniedThread.ThreadState == ThreadState.Stopped)
                {

                    _flashAccessDeniedThread = new Thread(() =>
                    {
                        List<uint> doorList = doorAddresses;
                        // Duration is parsed inside the thread, so a missing value or one above
                        // 255 throws on that thread and never reaches DoCommand. The one-byte
                        // payload is the duration, sent at priority 1 with no expiry.
                        AddHighPriorityMessages(doorList, 1, FunctionCodes.FLASH_ACCESS_DENIED, new byte[] { byte.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/Duration").InnerText) }, 1, null, false);

                    })
                    { Name = "FlashAccessDenied", IsBackground = true };
                    _flashAccessDeniedThread.Start();
                }
                else
                {
                    _logger.InfoFormat("A \'Flash Access Denied\' thread is frozen, creating another to carry on the b*****s work: {0} {1}", _flashAccessDeniedThread == null, _flashAccessDeniedThread.ThreadState);
                }

                /* update the response */
                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_FAILED_RESPONSE;
            }

            return returnValue;
        }

        private string HandleCommandFlashAccessPermitted(XmlDocument xmlInstructionDoc)
        {
            List<uint> doorAddresses = xmlInstructionDoc.SelectNodes("//Net2/DoorAddress").Cast<XmlNode>()
                    .Select(addrsNode => uint.Parse(addrsNode.InnerText, CultureInfo.InvariantCulture)).ToList();

            /* initialise return value */
            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;

            try
            {
                if (_flashAccessPermittedThread == null || _flashAccessPermittedThread.ThreadState == ThreadState.Stopped)
                {
                    _flashAccessPermittedThread = new Thread(() =>
                    {
                        List<uint> doorList = doorAddresses;
                        // Two-byte payload: byte 0 is the duration and byte 1 stays zero.
                        byte[] data = new byte[2];
                        data[0] = byte.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/Duration").InnerText);
                        AddHighPriorityMessages(doorList, 1, FunctionCodes.FLASH_ACCESS_PERMITTED, data, 1, null, false);

                    })
                    { Name = "FlashAccessPermitted", IsBackground = true };
                    _flashAccessPermittedThread.Start();
                }
                else
                {
                    _logger.InfoFormat("A \'Flash Access Permitted\' thread is frozen, creating another to carry on the b*****s work: {0} {1}", _flashAccessPermittedThread == null, _flashAccessPermittedThread.ThreadState);
                }

                /* update the response */
                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_FAILED_RESPONSE;
            }

            return returnValue;
        }

        private string HandleCommandEnterLockDown(XmlDocument xmlInstructionDoc)
        {
            // An empty payload. With no DoorAddress elements the list becomes [0], which
            // AddHighPriorityMessages treats as every channel. The lockdown event is written
            // before the thread is created, so it is recorded even if queuing fails later.
            byte[] data = new byte[0];
            List<uint> doorAddresses = xmlInstructionDoc.SelectNodes("//Net2/DoorAddress").Cast<XmlNode>()
                    .Select(addrsNode => uint.Parse(addrsNode.InnerText, CultureInfo.InvariantCulture)).ToList();

            if (doorAddresses.Count == 0)
            {
                doorAddresses.Add(0);
            }


            //Log Enter Lockdown event in database
            Net2EventDAO.WriteEventToDB(new Net2Event(0)
            {
                EventType = Net2EventTypes.ENTER_LOCKDOWN,
                EventSubType = default(Net2EventSubTypes),
            });

            /* initialise return value */
            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;

            try
            {
                Thread openDoorThread = new Thread(() =>
                {
                    AddHighPriorityMessages(doorAddresses,
                        1, FunctionCodes.ENTER_LOCKDOWN, data, 2,
                        DateTime.Now
                            .AddSeconds(
                                Settings.MaxMessageProcessingTimeForAvgSevereAlarm), false);

                })
                { IsBackground = true, Name = "EnterLockDown-" + DateTime.Now.ToString() };

                openDoorThread.Start();

                /* update the response */
                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_NO_RESPONSE;
            }

            return returnValue;
        }

        private string HandleCommandEndLockDown(XmlDocument xmlInstructionDoc)
        {
            // Same flow as entering lockdown: an empty payload, address 0 meaning every channel,
            // and the end event written before any message is queued.
            byte[] data = new byte[0];
            List<uint> doorAddresses = xmlInstructionDoc.SelectNodes("//Net2/DoorAddress").Cast<XmlNode>()
                    .Select(addrsNode => uint.Parse(addrsNode.InnerText, CultureInfo.InvariantCulture)).ToList();

            if (doorAddresses.Count == 0)
            {
                doorAddresses.Add(0);
            }

            //Log End Lockdown event in database
            Net2EventDAO.WriteEventToDB(new Net2Event(0)
            {
                EventType = Net2EventTypes.END_LOCKDOWN,
                EventSubType = default(Net2EventSubTypes),
            });

            /* initialise return value */
            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;

            try
            {
                Thread openDoorThread = new Thread(() =>
                {
                    AddHighPriorityMessages(doorAddresses,
                        1, FunctionCodes.END_LOCKDOWN, data, 2,
                        DateTime.Now
                            .AddSeconds(
                                Settings.MaxMessageProcessingTimeForAvgSevereAlarm), false);

                })
                { IsBackground = true, Name = "EndLockDown-" + DateTime.Now.ToString() };

                openDoorThread.Start();

                /* update the response */
                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_NO_RESPONSE;
            }

            return returnValue;
        }

        private string HandleCommandOpenDoorsEx(XmlDocument xmlInstructionDoc)
        {
            // 16-byte payload: byte 0 is the output ID (set per output later), byte 1 the output
            // type, bytes 2 to 5 the open-time digits, bytes 6 and 7 the armed and partially armed
            // ignore flags, byte 8 the base state. The rest stay zero.
            byte[] data = new byte[16];
            List<uint> doorAddresses = xmlInstructionDoc.SelectNodes("//Net2/DoorAddress").Cast<XmlNode>()
                    .Select(addrsNode => uint.Parse(addrsNode.InnerText, CultureInfo.InvariantCulture)).ToList();

            List<uint> outputs = xmlInstructionDoc.SelectNodes("//Net2/OutputID").Cast<XmlNode>()
                    .Select(outputnode => uint.Parse(outputnode.InnerText)).ToList();

            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;

            uint doorOpenTime = uint.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/DoorOpenTime").InnerText);

            // Decimal digits, most significant first. For example 2500 gives 2,5,0,0, and 12345
            // gives 2,3,4,5, since only the last four digits survive.
            data[2] = (byte)((doorOpenTime / 1000U) % 10U);            // thousands
            data[3] = (byte)((doorOpenTime / 100U) % 10U);             // hundreds
            data[4] = (byte)((doorOpenTime / 10U) % 10U);              // tens
            data[5] = (byte)((doorOpenTime % 10U));                    // units
            data[6] = byte.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/IgnoreIfArmedAlarm").InnerText);        // ignore if armed
            data[7] = byte.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/IgnoreIfPartiallyArmedAlarm").InnerText); // ignore if partially armed
            data[8] = byte.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/OutputState").InnerText);        // set base state
            data[1] = byte.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/OutputType").InnerText);

            try
            {
                Thread opendoorthread = new Thread(() =>
                {
                    // Every output is sent to every door, so two doors and three outputs queue six
                    // rows, all sharing this one buffer.
                    AddHighPriorityMessages(doorAddresses, outputs, 1, FunctionCodes.OPENDOOR_EX,
                        data, 2,
                        DateTime.Now
                            .AddSeconds(
                                Settings.MaxMessageProcessingTimeForAvgSevereAlarm), false);
                })
                { IsBackground = true, Name = "OpenDoorEx-" + DateTime.Now.ToString() };
                opendoorthread.Start();

                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_NO_RESPONSE;
            }

            return returnValue;
        }

        private string HandleCommandActionDoorBatch(XmlDocument xmlInstructionDoc)
        {
            // Starts from the optional top-level OutputID and defaults to 0 when that element is
            // absent.
            uint outputId = 0;
            uint eventType = uint.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/EventType").InnerText);
            uint eventSubType = uint.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/EventSubType").InnerText);
            uint outputType= uint.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/OutputType").InnerText);
            uint outputState = uint.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/OutputState").InnerText);

            List<ActionDoor> doors = new List<ActionDoor>();

            if (xmlInstructionDoc.SelectSingleNode("//Net2/OutputID") != null)
            {
                outputId = uint.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/OutputID").InnerText);
            }

            byte[] data = new byte[16];

            // Convert.ToByte throws OverflowException above 255, so event type, subtype, state and
            // output type must each fit in a byte.
            data[6] = Convert.ToByte(eventType);
            data[7] = Convert.ToByte(eventSubType);
            data[8] = Convert.ToByte(outputState);            // set base state
            data[1] = Convert.ToByte(outputType);

            foreach (XmlNode doorNode in xmlInstructionDoc.SelectNodes("//Net2/DoorList/Door"))
            {

                ActionDoor actionDoor;

                // Address is required on each Door and is the ACU address the message is queued
                // for.
                uint address = uint.Parse(doorNode.SelectSingleNode("Address").InnerText); 
                //The Output ID isn't always passed from the ACU as it sometimes doesn't exist, so, when this is the case
                //it is initialised to be zero
                if (doorNode.SelectSingleNode("OutputID") != null)
                {
                    // outputId is declared outside the loop, so a door's OutputID carries over to
                    // later doors that lack their own.
                    outputId = uint.Parse(doorNode.SelectSingleNode("OutputID").InnerText);
                }

                foreach (XmlNode doorAddressNode in doorNode.SelectNodes("DoorAddresses/DoorAddress"))
                {
                    uint doorId = uint.Parse(doorAddressNode.InnerText);

                    // Each DoorAddress value lands in OutputID and the current outputId lands in
                    // DoorOpenTime. A Door with two DoorAddress children yields two entries for
                    // the same ACU address.
                    actionDoor = new ActionDoor(address, doorId, outputId);

                    doors.Add(actionDoor);
                }


            }

            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;

            try
            {
                Thread t = new Thread(() =>
                {
                    // All entries share one data buffer, which is rewritten for each door just
                    // before its row is inserted.
                    AddHighPriorityMessages(doors, 1,
                        FunctionCodes.OPENDOOR_EX, data, 2,
                        DateTime.Now.AddSeconds(Settings.MaxMessageProcessingTimeForAvgSevereAlarm), false);
                })
                { IsBackground = true, Name = "ActionDoorBatch-" + DateTime.Now };

                t.Start();

                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_NO_RESPONSE;
            }

            return returnValue;
        }

        private string HandleCommandActionDoorsEx(XmlDocument xmlInstructionDoc)
        {
            // Stays empty when there are no Door elements. Otherwise each door overwrites it, so
            // the reply reflects only the last door's outcome.
            string returnValue = "";

            foreach (XmlNode door in xmlInstructionDoc.SelectNodes("//Net2/Door"))
            {
                // A new buffer per door means each thread's closure holds its own payload.
                byte[] data = new byte[16];

                // These paths search from the document root rather than the current door.
                uint doorOpenTime = uint.Parse(door.SelectSingleNode("//DoorOpenTime").InnerText);
                uint eventType = uint.Parse(door.SelectSingleNode("//Net2/EventType").InnerText);
                uint eventSubType = uint.Parse(door.SelectSingleNode("//Net2/EventSubType").InnerText);

                data[2] = (byte)((doorOpenTime / 1000U) % 10U);            // thousands
                data[3] = (byte)((doorOpenTime / 100U) % 10U);             // hundreds
                data[4] = (byte)((doorOpenTime / 10U) % 10U);              // tens
                data[5] = (byte)((doorOpenTime % 10U));                    // units
                data[1] = byte.Parse(door.SelectSingleNode("//OutputType").InnerText);
                // The uint is printed and parsed again as a byte, which throws for values above
                // 255.
                data[6] = byte.Parse(eventType.ToString());
                data[7] = byte.Parse(eventSubType.ToString());

                // Address and OutputID are relative paths, so these two really are read from the
                // current door.
                uint addr = uint.Parse(door.SelectSingleNode("Address").InnerText);
                data[0] = byte.Parse(door.SelectSingleNode("OutputID").InnerText);
                data[8] = byte.Parse(door.SelectSingleNode("//OutputState").InnerText);        // set base state

                try
                {
                    // One thread per door. The event is written to the database right after the
                    // thread starts, without waiting for the message to be queued.
                    Thread opendoorthread = new Thread(() =>
                    {
                        AddHighPriorityMessage(addr, 1, FunctionCodes.OPENDOOR_EX,
                            data, 2,
                            DateTime.Now
                                .AddSeconds(
                                    Settings.MaxMessageProcessingTimeForAvgSevereAlarm), false);
                    })
                    { IsBackground = true, Name = "ActionDoorEx-" + DateTime.Now.ToString() };
                    opendoorthread.Start();

                    Net2EventDAO.WriteEventToDB(new Net2Event(addr)
                    {
                        EventType = (Net2EventTypes)eventType,
                        EventSubType = (Net2EventSubTypes)eventSubType,
                    });

                    returnValue = xmlInstructionDoc.InnerXml;
                    
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    returnValue = ISSUE_COMMAND_NO_RESPONSE;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Method to open/control an ACU's door based on a Fire Alarm Event
        /// </summary>
        /// <param name="xmlDoc">The request XML document containing the instructions</param>
        /// <returns>string containing indication of success or otherwise</returns>
        private string HandleCommandControlFireDoors(XmlDocument xmlDoc, byte action)
        {
            // grab the parameters from the request object
            uint addr = uint.Parse(xmlDoc.SelectSingleNode("//Net2/DoorAddress").InnerText);

            // Address 0 is rejected with the failed reply; no broadcast form exists for fire
            // doors.
            if (0 != addr)//Door specified in command
            {
                return HandleCommandControlFireDoors(addr, action);
            }
            else//Door not specified
            {
                return "<Net2><ACU>Failed</ACU></Net2>";
            }
        }

        /// <summary>
        /// DoCommand passes 1 for OPENFIREDOORS and 0 for CLOSEFIREDOORS, and HandleFireAlarmEvent
        /// passes 1.
        /// </summary>
        private string HandleCommandControlFireDoors(uint addr, byte action)
        {
            try
            {
                _logger.InfoFormat("Request to {1} fire door at address 0x{0}", addr.ToString(),
                        action.ToString());

                // get data & open/connection

                using (SqlConnection conn = new SqlConnection(DataProvider.ConnectionString))
                {
                    conn.Open();

                    using (SqlCommand command = new SqlCommand("p_Net2_AddUpdateAlarmModes", conn))
                    {
                        command.CommandType = CommandType.StoredProcedure;

                        // Output parameter of up to 50 characters, filled by the stored procedure
                        // after ExecuteNonQuery.
                        SqlParameter successParam = new SqlParameter
                        {
                            ParameterName = "@success",
                            SqlDbType = SqlDbType.NVarChar,
                            Size = 50,
                            Value = string.Empty,
                            Direction = ParameterDirection.Output
                        };
                        command.Parameters.Add(successParam);
                        command.Parameters.AddWithValue("@FireAlarm", action);
                        command.Parameters.AddWithValue("@DoorAddr", (int)addr);

                        // issue command - no need to check for rows returned as this is an update...

                        command.ExecuteNonQuery();
                        string successString = command.Parameters["@success"].Value.ToString();

                        if (!string.IsNullOrEmpty(successString))
                        {
                            // The procedure reports affected ACU addresses joined by '-'. For
                            // example, "1234-5678" makes the channels for 1234 and 5678 drop their
                            // current sends, and pieces that do not parse, such as an empty one,
                            // are skipped.
                            string[] addresses = successString.Split('-');
                            foreach (string address in addresses)
                            {
                                uint addr2;
                                bool canParse = uint.TryParse(address, out addr2);
                                if (canParse)
                                {
                                    ICommsChannel commsChannel = _commsChannels.GetChannelByAddress(addr2);

                                    commsChannel?.CancelSendingAnyRemainingMessages();
                                }
                            }
                        }

                        // Business functionality is checked only on the open path, never when
                        // closing.
                        if (action == 1)
                        {
                            FunctionalityManager.CheckForBusinessFunctionality(Net2EventTypes.Doors, addr);
                        }
                    }

                    conn.Close();
                }

                // Success means the procedure ran without error; it does not wait for any ACU to
                // act.
                return "<Net2><ACU>Success</ACU></Net2>";
            }
            catch (SqlException e)
            {
                _logger.Error("SQl Exception: ", e);
                return "<Net2><ACU>Failed</ACU></Net2>";
            }
            catch (Exception e)
            {
                _logger.Error("Exception: ", e);
                return "<Net2><ACU>Failed</ACU></Net2>";
            }
        }

        /// <summary>
        /// Handle a command to update firmware versions at all detected Net2 ACUs that are online
        /// </summary>
        /// <remarks>
        /// The following xml fragment can be used to create an external command
        /// <Net2>
        ///   <CommsServer>
        ///     <FunctionCode>TYPE_UPDATEFIRMWARE</FunctionCode>
        ///   </CommsServer>
        ///   <LocalMasterSettings>
        ///     <XmlEnumTypeUpdateFirmware>
        ///     </XmlEnumTypeUpdateFirmware>
        ///   </LocalMasterSettings>
        /// </Net2>
        /// </remarks>
        /// <param name="xmlInstructionDoc">The xml structure containing the command (and possibly options yet to be determined)</param>
        /// <returns>The xml structure</returns>
        private string HandleCommandUpdate(XmlDocument xmlInstructionDoc)
        {
            // The flag is set inside Select, and ToList forces it for every address before the
            // thread check. ACUs are therefore marked for update even when an earlier update
            // thread is still running and no new one starts.
            List<uint> updateAddrs = xmlInstructionDoc.SelectNodes("//Net2/Address").Cast<XmlNode>().Select(devAddr =>
            {
                uint addr = uint.Parse(devAddr.InnerText, CultureInfo.InvariantCulture);
                CommsChannel.SetACUFirmwareUpdateRequired(addr, true);
                return addr;
            }).ToList();

            /* initialise return value */
            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;

            try
            {
                // A firmware thread still running blocks a new one; the request is then only
                // logged but answered with the echoed XML.
                if (_updateFirmwareThread == null || _updateFirmwareThread.ThreadState == ThreadState.Stopped)
                {
                    _updateFirmwareThread = new Thread(() =>
                    {
                        UpdateFirmware(updateAddrs);
                    })
                    { Name = "UpdateFirmware", IsBackground = true };
                    _updateFirmwareThread.Start();
                }
                else
                {
                    _logger.InfoFormat("An Update Firmware thread is frozen, creating another to carry on the b*****s work: {0} {1}", _updateFirmwareThread == null, _updateFirmwareThread.ThreadState);
                }

                /* update the response */
                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_NO_RESPONSE;
            }

            /* return the result */
            return returnValue;
        }

        private string HandleCommandCancelUpdate(XmlDocument xmlInstructionDoc)
        {
            // The address is parsed outside the try block, so a malformed value gets DoCommand's
            // error reply rather than the no reply.
            uint devAddr = uint.Parse(xmlInstructionDoc.SelectSingleNode("//Net2/Address").InnerText, CultureInfo.InvariantCulture);

            /* initialise return value */
            string returnValue;

            try
            {
                //cancel all channels
                if (devAddr == 0)
                {
                    // Address 0 cancels the firmware update on every channel.
                    foreach (ICommsChannel channel in _commsChannels.Values)
                    {
                        channel.CancelUpdateFirmware();
                    }
                }
                //cancel a specific channel
                else
                {
                    // A specific address is looked up with a scan; a null result throws
                    // NullReferenceException, answered with the no reply.
                    ICommsChannel channel = _commsChannels.GetChannelByAddressWithScan(devAddr);
                    channel.CancelUpdateFirmware();
                }

                /* update the response */
                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_NO_RESPONSE;
            }

            /* return the result */
            return returnValue;
        }

        private void UpdateFirmware(IEnumerable<uint> updateAddrs)
        {
            _logger.Debug("Updating Firmware");
            // Addresses on the same channel trigger only one UpdateFirmware call: addresses 10 and
            // 11 on channel 2 update channel 2 once. Addresses with no channel are skipped.
            List<uint> cids = new List<uint>();

            foreach (uint addr in updateAddrs)
            {
                ICommsChannel channel = _commsChannels.GetChannelByAddressWithScan(addr);

                if (channel != null)
                {
                    if (!cids.Contains(channel.ID))
                    {
                        cids.Add(channel.ID);
                        channel.UpdateFirmware();
                    }
                }
            }
        }

        private int FirmwareUpdatePending()
        {
            return Convert.ToInt32(DataProvider.ExecuteScalar("SELECT COUNT(*) FROM dbo.Net2CSMessages", -1));
        }

        private string HandleCommandReinstate(XmlDocument xmlInstructionDoc)
        {
            List<uint> updateAddrs = xmlInstructionDoc.SelectNodes("//Net2/Address").Cast<XmlNode>()
                    .Select(devAddr => uint.Parse(devAddr.InnerText, CultureInfo.InvariantCulture)).ToList();

            string returnValue = ISSUE_COMMAND_FAILED_RESPONSE;
            try
            {
                // Same single-thread rule as firmware updates; a request arriving while
                // reinstatement runs is only logged.
                if (_ReinstateACUThread == null || _ReinstateACUThread.ThreadState == ThreadState.Stopped)
                {
                    _ReinstateACUThread = new Thread(() =>
                    {
                        ReinstateACU(updateAddrs);
                    })
                    { Name = "ReinstateACU", IsBackground = true };
                    _ReinstateACUThread.Start();
                }
                else
                {
                    _logger.InfoFormat("A Reinstate ACU thread is frozen, creating another to carry on the b*****s work: {0} {1}", _ReinstateACUThread == null, _ReinstateACUThread.ThreadState);
                }

                /* update the response */
                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_NO_RESPONSE;
            }

            return returnValue;
        }

        private void ReinstateACU(IEnumerable<uint> updateAddrs)
        {
            // The LED style digit is written twice, so style 3 gives "33". A 35-character flag
            // string follows, whose second-to-last character is 1 only when HideLED is false.
            int ledstyle = Settings.LEDStyle;
            string ledStyles = ledstyle.ToString(CultureInfo.InvariantCulture) + ledstyle.ToString(CultureInfo.InvariantCulture);
            bool IsAlarmIntegrated = Settings.IsAlarmIntegrated;
            bool HideLED = Settings.HideLED;
            StringBuilder configsetting = new StringBuilder();
            configsetting.Append(ledStyles);
            configsetting.Append(HideLED ? "00000000000000000000000000000000000" : "00000000000000000000000000000000010");
            bool multizoneAlarmEnabled = Settings.IsMultizoneAlarmsEnabled;

            string DST;
            DaylightSaving TimeDST = new DaylightSaving();
            // The daylight saving string is computed once and shared by every address in the
            // batch.
            DST = TimeDST.DaylightSavingString();

            // One parameter array is reused: only @DOORADDRESS changes per ACU, and the other
            // values stay the same across the loop.
            SqlParameter[] parameters =
            {
                new SqlParameter("@DOORADDRESS", SqlDbType.Int),
                new SqlParameter("@AlarmIntegrated", SqlDbType.Bit){Value = IsAlarmIntegrated},
                new SqlParameter("@ConfigSetting", SqlDbType.NChar, 8){Value = configsetting.ToString()},
                new SqlParameter("@MultizoneAlarms", SqlDbType.Bit){Value = multizoneAlarmEnabled},
                new SqlParameter("@DaylightSaving", SqlDbType.NChar, 46){Value = DST}
            };

            foreach (uint addr in updateAddrs)
            {
                parameters[0].Value = addr;
                // Runs p_Net2_ReinstateACU once per address, in order; an exception stops the loop
                // and ends the thread.
                DataProvider.ExecuteNonQuery("p_Net2_ReinstateACU", parameters);
            }
        }

        private string FormatWeigandRule(string raw)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i <= raw.Length; i += 1)
            {
                int digit = Convert.ToInt32(raw.Substring(i, 1));
                sb.Append(digit.ToString("000"));
            }

            return sb.ToString();
        }

        private static void AddHighPriorityMessageToMessagesTable(uint serialNumber,
            byte subAddrs,
            FunctionCodes functCode,
            byte[] msgData,
            int priority,
            DateTime? expiry,
            bool deletePendingMessagesOfSameFunctionCode)
        {
            // Each call inserts one Net2Messages row with OperatorID and Destination fixed at 0.
            SqlParameter[] parameters =
            {
                new SqlParameter("@SerialNumber", SqlDbType.Int){Value = serialNumber},
                new SqlParameter("@SubAddress", SqlDbType.SmallInt){Value = subAddrs},
                new SqlParameter("@FunctionCode", SqlDbType.SmallInt){Value = (int)functCode},
                new SqlParameter("@DataBytes", SqlDbType.NVarChar, 5000),
                new SqlParameter("@Expiry", SqlDbType.DateTime){Value = expiry},
                new SqlParameter("@Priority", SqlDbType.Int){Value = priority},
                new SqlParameter("@DeleteOldMessages", SqlDbType.Bit){Value = deletePendingMessagesOfSameFunctionCode? 1:0}
            };

            string query = "INSERT INTO [Net2Messages] ([SerialNumber], [SubAddress], [FunctionCode], [DataBytes], [Expiry], [OperatorID], [Priority], [Destination]) VALUES(@SerialNumber, @SubAddress, @FunctionCode, @DataBytes, @Expiry, 0, @Priority, 0)";

            // OPENDOOR_EX payloads are stored as two decimal digits per byte, so {3,1,0,5} becomes
            // "03010005". A byte of 100 or more gives three digits and shifts everything after it.
            // Other codes go through HexFunctions.ByteArrayToHexEncStr.
            if ((int)functCode == (int)FunctionCodes.OPENDOOR_EX)
            {
                StringBuilder msgdataString = new StringBuilder();

                for (int i = 0; i < msgData.Length; i++)
                {
                    msgdataString.Append(msgData[i].ToString("00",CultureInfo.InvariantCulture));
                }

                parameters[3].Value = msgdataString.ToString();

            }
            else
            {
                parameters[3].Value = HexFunctions.ByteArrayToHexEncStr(msgData);
            }

            DataProvider.ExecuteNonQuery(query, parameters);
        }

        private void AddHighPriorityMessage(uint doorAddrs, byte subAddrs, FunctionCodes functCode, byte[] msgData,
        int priority, DateTime? expiry, bool deletePendingMessagesOfSameFunctionCode)
        {
            // A single address is wrapped in a one-element list so every send takes the same path
            // through the multi-door method.
            var doorAddresses = new List<uint>() { doorAddrs };
            AddHighPriorityMessages(doorAddresses, subAddrs, functCode, msgData, priority, expiry,
                deletePendingMessagesOfSameFunctionCode);
        }

        private void AddHighPriorityMessages(IEnumerable<uint> doorAddresses, IEnumerable<uint> outputs, byte subAddrs,
            FunctionCodes functCode, byte[] msgData, int priority, DateTime? expiry,
            bool deletePendingMessagesOfSameFunctionCode)
        {
            // The doors are materialised once so the loop can enumerate them again for every
            // output.
            IList<uint> doorAddressesList = doorAddresses as IList<uint> ?? doorAddresses.ToList();
            foreach (uint output in outputs)
            {
                // msgData[0] is overwritten in place for each output before its rows are inserted;
                // byte.Parse throws for output IDs above 255.
                msgData[0] = byte.Parse(output.ToString());
                AddHighPriorityMessages(doorAddressesList, subAddrs, functCode, msgData, priority, expiry, deletePendingMessagesOfSameFunctionCode);
            }
        }

        private void AddHighPriorityMessages(IEnumerable<ActionDoor> doors, byte subAddrs
            , FunctionCodes functCode, byte[] msgData, int priority
            , DateTime? expiry, bool deletePendingMessagesOfSameFunctionCode)
        {
            foreach (var door in doors)
            {
                // Same four-digit split as the Ex handlers, applied per door from the ActionDoor's
                // DoorOpenTime.
                msgData[2] = (byte)((door.DoorOpenTime / 1000U) % 10U);            // thousands
                msgData[3] = (byte)((door.DoorOpenTime / 100U) % 10U);             // hundreds
                msgData[4] = (byte)((door.DoorOpenTime / 10U) % 10U);              // tens
                msgData[5] = (byte)((door.DoorOpenTime % 10U));                    // units
                msgData[0] = byte.Parse(door.OutputID.ToString());

                AddHighPriorityMessage(door.Address, subAddrs, functCode, msgData, priority, expiry,
                deletePendingMessagesOfSameFunctionCode);
            }
        }


        
        static void HandleSetTempAccess(IEnumerable<uint> userIds, int accesslevelid, bool allow, DateTime expiry, int operatorID)
        {
            //lock prevents multiple threads accessing the db at once, and doing things like chucking text messages in a message queue all at the same time in different threads.
            lock (_tempAccessLock) 
            {
                // A new processor is built for every request from the captured values, while
                // _tempAccessLock is held.
                TemporaryAccessProcessor commsProc = new TemporaryAccessProcessor
                {
                    users = userIds,
                    accesslevelid = accesslevelid,
                    allow = allow,
                    expiry = expiry,
                    OperatorID = operatorID
                };
                commsProc.SetTemporaryAccessAssignments();
            }
        }

        /// <summary>
        /// Command to open multiple doors
        /// </summary>
        /// <param name="doorAddrs"></param>
        /// <param name="subAddrs"></param>
        /// <param name="functCode"></param>
        /// <param name="msgData"></param>
        /// <param name="priority"></param>
        /// <param name="expiry"></param>
        /// <param name="deletePendingMessagesOfSameFunctionCode"></param>
        /// <returns></returns>
        private void AddHighPriorityMessages(IEnumerable<uint> doorAddrs, byte subAddrs, FunctionCodes functCode, byte[] msgData,
        int priority, DateTime? expiry, bool deletePendingMessagesOfSameFunctionCode)
        {
            // Rows are inserted one door at a time, so each later call sees the payload exactly as
            // it was at insertion.
            _logger.InfoFormat("Adding high priority message \'{0}\' for multiple doors", functCode);

            using (IEnumerator<uint> doors = doorAddrs.GetEnumerator())
            {
                while (doors.MoveNext())
                {
                    uint door = doors.Current;

                    // Only ArgumentNullException is caught per door. Any other exception leaves
                    // the loop, skips the remaining doors and propagates to the calling thread.
                    try
                    {
                        /* create the entry and add it to the database*/
                        AddHighPriorityMessageToMessagesTable(door, subAddrs, functCode, msgData, priority, expiry,
                            deletePendingMessagesOfSameFunctionCode);

                        /* setup comms channel to immediately service messages. */
                        if (door != 0)
                        {
                            ICommsChannel channel = _commsChannels.GetChannelByAddress(door);

                            // An address with no known channel is not nudged; its row still stays
                            // in the table.
                            channel?.CancelSendingAnyRemainingMessages();
                        }
                        else
                        {
                            foreach (ICommsChannel comms in _commsChannels.Values)
                            {
                                comms.CancelSendingAnyRemainingMessages();
                            }
                        }


                    }
                    catch (ArgumentNullException)
                    {
                        _logger.WarnFormat("Cannot updated ACU at {0}.  No comms channel available for {1}", door, functCode);
                    }
                }
            }

            _logger.DebugFormat("Added {0} command to multiple doors", functCode);
        }

        private string HandleCommandAddACU(XmlDocument xmlInstructionDoc)
        {
            /* and now add it to the database */
            string serialNumberstr = xmlInstructionDoc.SelectSingleNode("//Net2/SerialNumber").InnerText;
            uint serialNumber = uint.Parse(serialNumberstr, CultureInfo.InvariantCulture);
            string nameString = xmlInstructionDoc.SelectSingleNode("//Net2/Name").InnerText;
            // Only serials not yet associated are added; an existing ACU is left untouched, and
            // the request is echoed either way. New ACUs are stored with type 1, version 0 and
            // revision 1, and are forced offline.
            if (!_commsChannels.AssociatedACUs.ContainsKey(serialNumber))
            {
                var newACU = new ACU(serialNumber) { CommsChannel = null, Type = 1, Version = 0, Revision = 1, Online = false, Name = nameString };
                ACUDAO.AddACUToDatabase(newACU);
                newACU.ForceOnlineStatus(false);
            }

            /* return the original message */
            return xmlInstructionDoc.InnerXml;
        }

        private string HandleCommandDetect(XmlDocument xmlInstructionDoc)
        {
            string returnValue;
            try
            {
                // Only one detection runs at a time; a request arriving while one is in progress
                // is logged and still echoed.
                if (_detectThread == null || _detectThread.ThreadState == ThreadState.Stopped)
                {
                    _detectThread = new Thread(() =>
                    {
                        DetectWorker();
                    })
                    { Name = "Detect", IsBackground = true };
                    _detectThread.Start();
                }
                else
                {
                    _logger.InfoFormat("A detect thread is frozen, creating another to carry on the b*****s work: {0} {1}", _detectThread == null, _detectThread.ThreadState);
                }
                returnValue = xmlInstructionDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                returnValue = ISSUE_COMMAND_FAILED_RESPONSE;
            }

            return returnValue;
        }

        private string HandleCommandSendMessage(XmlDocument xmlCommandDoc)
        {
            try
            {
                // Work goes to the thread pool and the request is echoed at once; parse errors
                // surface only in the task's log.
                ThreadPool.QueueUserWorkItem(HandleCommandSendMessageTask, xmlCommandDoc);

                return xmlCommandDoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                return ISSUE_COMMAND_FAILED_RESPONSE;
            }
        }

        private void HandleCommandSendMessageTask(object xml)
        {
            FunctionCodes functionCode = FunctionCodes.NO_ACU_RESPONSE;
            XmlDocument xmlCommandDoc = (XmlDocument)xml;

            try
            {
                List<uint> doorAddresses = xmlCommandDoc.SelectNodes("//Net2/Address").Cast<XmlNode>()
                    .Select(addrsNode =>
                        uint.Parse(addrsNode.InnerText, CultureInfo.InvariantCulture))
                    .ToList();

                // An empty DataBytes element gives an empty payload; otherwise the text is decoded
                // by HexFunctions.DecEncStrToByteArray.
                byte[] messageData = xmlCommandDoc.SelectSingleNode("//Net2/DataBytes").InnerText.Length == 0
                    ? new byte[] { }
                    : HexFunctions.DecEncStrToByteArray(xmlCommandDoc.SelectSingleNode("//Net2/DataBytes").InnerText);
                byte subAddrs = byte.Parse(xmlCommandDoc.SelectSingleNode("//Net2/SubAddrs").InnerText, CultureInfo.InvariantCulture);

                // This FunctionCode is the child of Net2 and holds the numeric ACU function code,
                // not the CommsServer/FunctionCode that DoCommand read.
                functionCode = (FunctionCodes)int.Parse(xmlCommandDoc.SelectSingleNode("//Net2/FunctionCode").InnerText, CultureInfo.InvariantCulture);

                AddHighPriorityMessages(doorAddresses, subAddrs, functionCode, messageData, 1, null,
                    false);
            }
            catch (Exception ex)
            {
                // functionCode starts as NO_ACU_RESPONSE, so that value appears in the log when
                // parsing fails before the code is read.
                _logger.Error($"Exception occurred attempting to process message with functionCode {functionCode}: {ex.Message}", ex);
                _logger.ErrorFormat("Message on failure: {0}", xmlCommandDoc);
            }
        }

        private string HandleCommandSendEmail(XmlDocument xmldoc)
        {
            try
            {
                // The reply is returned before the email is processed, so it says nothing about
                // whether sending succeeds.
                Thread emailThread = new Thread(() =>
                  {
                      MessageProcessing.SendEmail(xmldoc);
                  })
                { IsBackground = true, Name = "SendEmail-" + DateTime.Now.ToString() };
                emailThread.Start();
                return xmldoc.InnerXml;
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                return ISSUE_COMMAND_FAILED_RESPONSE;
            }
        }

        private string HandleCommandSendSMS(XmlDocument xmldoc)
        {
            try
            {
                // Same pattern as email: the request is echoed immediately and the SMS is handled
                // on its own thread.
                Thread smsThread = new Thread(() =>
                 {
                     MessageProcessing.SendSMS(xmldoc);
                 })
                { IsBackground = true, Name = "SendSMS-" + DateTime.Now.ToString() };
                smsThread.Start();
                return xmldoc.InnerXml;
            }
            catch (Exception exception)
            {
                _logger.Error(exception.ToString());
                return ISSUE_COMMAND_FAILED_RESPONSE;
            }
        }

        private string HandleCommandPlaySound(XmlDocument xmldoc)
        {
            try
            {
                // Sound playback runs on its own thread; the echoed reply does not wait for it.
                Thread soundThread = new Thread(() =>
                {
                    MessageProcessing.PlaySound(xmldoc);
                })
                { IsBackground = true, Name = "PlaySound-" + DateTime.Now.ToString() };
                soundThread.Start();
                return xmldoc.InnerXml;
            }
            catch (Exception exception)
            {
                _logger.Error(exception.ToString());
                return ISSUE_COMMAND_FAILED_RESPONSE;
            }
        }

        private string HandleCommandCheckDaylightSaving()
        {

            try
            {
                // Nothing is sent unless the daylight saving data has changed. The registry is
                // updated first, and an empty interval array stops the push to channels.
                DaylightSaving CheckDST = new DaylightSaving();
                if (CheckDST.HasChanged)
                {
                    uint channelID = 0;
                    CheckDST.UpdateRegistry();

                    byte[] data = CheckDST.DaylightSavingIntervals;

                    if (data.Length != 0)
                    {
                        //Thread to update the daylight saving times on every channel asynchronously
                        Thread trd = new Thread(() =>
                        {
                            // Channels are updated one after another on a single background
                            // thread, and the reply is Yes as soon as that thread starts.
                            foreach (ICommsChannel commschannel in _commsChannels.Values)
                            {
                                channelID = commschannel.ID;
                                commschannel.SetDaylightSavingTimes(data);
                            }
                        })
                        { IsBackground = true, Name = "CheckDaylightSaving-" + channelID.ToString() };
                        trd.Start();
                    }
                }
                return "<Net2>Yes</Net2>";
            }
            catch (Exception exception)
            {
                _logger.Error("", exception);
                return "<Net2>No</Net2>";
            }
        }

        private void OpenCommunicationChannels()
        {
            _logger.Info("Discovering Comm Channels...");

            // GetPorts returns the Ethernet ports and, through out, the USB list. ACUs tied to
            // neither list are marked offline, USB ACUs are marked offline too, and only Ethernet
            // ports are opened below.
            List<int> ethernetPortsExplicit = Settings.GetPorts(out List<int> usbExplicit);
            ACUDAO.MarkOrphanedACUSOffline(usbExplicit, ethernetPortsExplicit);
            ACUDAO.MarkUSBACUSOffline();

            foreach (var port in ethernetPortsExplicit)
            {
                _logger.InfoFormat("About to add a new Ethernet Port, Serial Port Number {0}", port);
                try
                {
                    // A null channel from Add gets no handlers attached, so no events come from
                    // it.
                    ICommsChannel x = _commsChannels.Add((uint)port);

                    if (x != null)
                    {
                        _logger.InfoFormat("Successfully added Ethernet Channel Number {0}", port);


                        // These subscriptions route every channel's notifications, TA events,
                        // antipassback, empty detection and fire alarms to the handlers in this
                        // class.
                        x.EventNotificationPipe.NewNet2NotificationEvent += HandleNewNet2NotificationEvent;
                        x.EventNotificationPipe.NewNet2TANotificationEvent += HandlerNewTANotificationEvent;
                        x.AntiPassbackEvent += HandleAntipassbackEvent;
                        x.NoACUsDetected += HandleNoACUsDetected;
                        x.FireAlarmEvent += HandleFireAlarmEvent;
                    }
                }
                catch (CommsChannelUnavailableException ex)
                {
                    // An unavailable port is logged as a warning and the loop goes on to the next
                    // port.
                    _logger.Warn("Port is not available: " + port.ToString(CultureInfo.InvariantCulture), ex);
                }
                catch (Exception ex)
                {
                    _logger.Error("Comms Server: Ethernet Port adding error: ", ex);
                }
            }

            _logger.InfoFormat("Finished. {0} channels found.", _commsChannels.Count.ToString(CultureInfo.InvariantCulture));
        }
        void HandleNewNet2NotificationEvent(object sender, Zalleren.Net2.CommsServerUtils.Net2NotificationEventArgs e)
        {
            if (_logger.IsDebugEnabled) _logger.Debug("Entered HandleNewNet2NotificationEvent()");
            lock (_eventLock)
            {
                if (e.Notification.NotificationType == NOTIFICATION_TYPE.ACU_DETECTED)
                {
                    // AcuCount is set only when the address is new; the third distinct ACU sets 3,
                    // and a repeat leaves whatever count the notification already held.
                    if (!_detectedACUAddresses.Contains(e.Notification.Addrs))
                    {
                        _detectedACUAddresses.Add(e.Notification.Addrs);
                        e.Notification.AcuCount = (uint)_detectedACUAddresses.Count;
                    }

                    if (_logger.IsDebugEnabled)
                    {
                        _logger.Debug("remove device id from other comms channel if need be");
                    }
                    // When an ACU reappears on a different channel, the old channel drops it (if
                    // that channel still exists) and the lookup is pointed at the new one.
                    if (_commsChannels.CommsChannelIDLookupFromACUAddress.ContainsKey(e.Notification.Addrs))
                    {
                        uint currCommsChannelId = _commsChannels.CommsChannelIDLookupFromACUAddress[e.Notification.Addrs];
                        if (currCommsChannelId != e.Notification.CommsChannelID) //if place of occurrence has changed...
                        {
                            if (_commsChannels.ContainsKey(currCommsChannelId)) // ... and if the channel id still exists in our current list of channels (i.e. cate not deleted)...
                            {
                                _commsChannels[currCommsChannelId].RemoveACU(e.Notification.Addrs); //... remove it from the former comms channel
                            }
                        }

                        //Now update our lookup table to associate with the correct channel...
                        _commsChannels.CommsChannelIDLookupFromACUAddress[e.Notification.Addrs] = e.Notification.CommsChannelID;

                    }
                    else
                    {
                        _commsChannels.CommsChannelIDLookupFromACUAddress.Add(e.Notification.Addrs,
                            e.Notification.CommsChannelID);
                    }
                }

                // Stored for every notification type, so the replay timer sends whichever
                // notification arrived last, not only detections.
                _eventNotification = e;

                //Timer to delay sending event to server for 30 seconds to prevent detected lost during Comms Server re-start.
                if (_eventNotification.Notification.NotificationType == NOTIFICATION_TYPE.ACU_DETECTED)
                {
                    if (_eventTimer == null)
                    {
                        _eventTimer = new Timer(EventTimerCallback);
                        //delay 30 seconds before update, and then repeat every 5 seconds. This is so that we can catch the ACU coming online
                        //on a comms server restart etc.(e.g. If ACU comes online, but BHTS service is restarted shortly after. 
                        //ACU will send an existance ping and comsm server will be ready to handle it) This will allow us only to send updates to the UI of new or missed ACUs
                        _eventTimer.Change(30000, 5000); 
                    }
                }
                else if (!_isDetecting)
                {
                    // Other notifications are forwarded at once, still under _eventLock, unless
                    // DetectWorker is running Detect, in which case they are not forwarded.
                    if (Net2NotificationEvent != null)
                    {
                        _logger.InfoFormat("Sending new event notification to server {0}",
                            e.Notification.NotificationType);
                        Net2NotificationEvent(this, e);
                    }
                    else
                    {
                        _logger.Info("Cannot send event to server, the notification event is null");
                    }
                }
            }
        }

        void HandlerNewTANotificationEvent(object sender, Zalleren.Net2.CommsServerUtils.Net2NotificationEventArgs e)
        {
            lock (_talock)
            {
                // The reload runs before forwarding, so subscribers are notified only after the
                // new TA events have been loaded.
                new TimeAndAttendanceManager().LoadNewTAEvents();

                Net2NotificationEvent?.Invoke(this, e);
            }
        }
        public void EventTimerCallback(object stateInfo)
        {
            // Runs every 5 s after the first 30 s, without _eventLock. It sends only when the
            // distinct ACU count has moved: counts 0 to 4 send once, then 4 to 4 sends nothing
            // until a fifth ACU appears or DetectWorker resets the baseline.
            if (_detectedACUAddresses.Count != _previousDetectCount)
            {
                if (Net2NotificationEvent != null)
                {
                    _logger.InfoFormat("Sending new event notification to server {0}",
                        _eventNotification.Notification.NotificationType);
                    Net2NotificationEvent(this, _eventNotification);
                }
                else
                {
                    _logger.Info("Cannot send event to server, the notification event is null");
                }
            }

            _previousDetectCount = _detectedACUAddresses.Count;
        }

        /// <summary>
        /// HandleFireAlarmEvent - this will open or close a fire alarm door - is a callback for any fire alarm door event received on any comms channel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        void HandleFireAlarmEvent(object sender, Net2EventArgs eventArgs)
        {
            _logger.Info("Received request to open or close fire alarm door!!!");

            try
            {
                // Always passes action 1, so every fire alarm event takes the open path. It runs
                // on its own thread so the channel's event delivery does not wait for the stored
                // procedure.
                Thread openOrCloseAlarmDoorThread = new Thread(() =>
                {
                    HandleCommandControlFireDoors(eventArgs.N2Event.Addrs, 1);
                })
                { IsBackground = true, Name = "OpenFireDoor-" + DateTime.Now.ToString() };

                openOrCloseAlarmDoorThread.Start();
            }
            catch (Exception exception)
            {
                _logger.Error("", exception);
            }
        }

        /// <summary>
        /// HandleAntipassbackEvent - this is where the comms server sends APB alarm messages to ACUs to put each door in alarm - is a callback for any antipassback event received on any comms channel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        void HandleAntipassbackEvent(object sender, Net2EventArgs eventArgs)
        {
            if (_logger.IsDebugEnabled) _logger.Debug("!!!!!!Entered HandleAntipassbackEvent()");
            lock (_apbEventLock)
            {
                if (_logger.IsDebugEnabled) _logger.Debug("Comms Server lock statement removed");
                try
                {
                    // Messages are generated from the event's type, subtype, card number, address
                    // and sub-address. A true result means actions were added, and subscribers are
                    // told through an ACTION_ADDED notification.
                    if (_apbProcessor.GenerateAntiPassbackMessages(eventArgs.N2Event, eventArgs.N2Event.EventType,
                        (int)eventArgs.N2Event.EventSubType, eventArgs.N2Event.CardNumber, eventArgs.N2Event.Addrs, eventArgs.N2Event.SubAddrs))
                    {
                        raiseActionAdded();
                    }
                }
                catch (Exception exception)
                {
                    // Failures, including a processor already cleared by Dispose, are logged and
                    // the lock is released for the next event.
                    _logger.Error(string.Format("Could not generate all APB messages.  {0}.", exception.Message),
                        exception);
                }
            }
        }

        /// <summary>
        /// A channel raising NoACUsDetected is asked to stop; the sender must be the ICommsChannel
        /// itself, or the cast throws.
        /// </summary>
        private void HandleNoACUsDetected(object sender, EventArgs e)
        {
            ((ICommsChannel)sender).RequestStopChannel();
        }

        private void HandleCommandSetTelemetry(XmlDocument xmlInstructionDoc)
        {
            XmlNode TelemetryDataSharingOptionInDays = xmlInstructionDoc.SelectSingleNode("//Net2/TelemetryDataSharingOptionInDays");
            XmlNode TelemetryEnabled = xmlInstructionDoc.SelectSingleNode("//Net2/TelemetryEnabled");

            if (null != TelemetryDataSharingOptionInDays)
            {
                Convert.ToInt32(TelemetryDataSharingOptionInDays.InnerText);
            }

            if (null != TelemetryEnabled)
            {
                Convert.ToBoolean(TelemetryEnabled.InnerText);
            }
        }

        private void raiseActionAdded()
        {
            // Sends a fresh ACTION_ADDED notification with no address details.
            if (Net2NotificationEvent != null)
            {
                Net2NotificationEvent(this, new Net2NotificationEventArgs(new Net2Notification(NOTIFICATION_TYPE.ACTION_ADDED)));
            }
            else
            {
                _logger.Info("Cannot send event to server, the notification event is null");
            }
        }

        /// <summary>
        /// Retrieves a new copy of the ACUs object.
        /// 
        /// This object provides functions for accessing
        /// and updating existing ACUs (access control units) detected
        /// by the comms server.
        /// 
        /// Because the returned ACUs are a copy of what's stored in
        /// the comms server any modifications made to them will not
        /// be automatically applied in the comms server.  Instead
        /// you have to use one of the relevant functions in this class
        /// to initiate updates in the comms service.
        /// </summary>
        /// <returns></returns>
        public ACUs GetCopyOfACUs()
        {
            // Walks every channel's AssociatedACUs and adds each ACU to a new ACUs collection
            // keyed by its address.
            ACUs newCopy = new ACUs();

            foreach (var channel in _commsChannels.Values)
            {

                foreach (ACU acu in channel.AssociatedACUs.Values)
                {
                    newCopy.Add(acu.Address, acu);
                }
            }
            return newCopy;
        }

        private void ConnectedACUS_GoneOffline(object sender, EventArgs e)
        {
            _logger.InfoFormat("Connected ACU gone offline {0}", ((ACU)sender).Address);
        }

        /// <summary>
        /// Thread worker that's invoked when the comms server (re)detects available hardware
        /// </summary>
        public void DetectWorker()
        {
            _logger.Info("Network Detecting, Please Wait...");

            try
            {
                // A new address list starts each detection, so AcuCount and the replay comparison
                // count from zero again.
                _detectedACUAddresses = new List<uint>();

                // Detection runs only when something subscribes to Net2NotificationEvent;
                // otherwise nothing is detected and only a log line is written.
                if (null != Net2NotificationEvent)
                {
                    DataProvider.ExecuteNonQuery("UPDATE Net2Config SET ConfigValue='false' WHERE ConfigKey = 'ForceKill'");
                    _isDetecting = true;
                    // _isDetecting brackets the blocking Detect call. Resetting the baseline to 0
                    // afterwards makes the replay timer resend on its next tick if any ACU was
                    // found.
                    _commsChannels.Detect();
                    
                    _previousDetectCount = 0;
                    _isDetecting = false;

                    // complete
                    var ocn = new Net2NotificationEventArgs(new Net2Notification { NotificationType = NOTIFICATION_TYPE.DETECT_COMPLETE });
                    // DETECT_COMPLETE goes to subscribers once Detect returns; ACU_DETECTED
                    // replays from the timer may still follow it.
                    Net2NotificationEvent(this, ocn);
                    _logger.InfoFormat("Sending new event notification to server {0}", ocn.Notification.NotificationType);
                }
                else
                {
                    _logger.Info("Cannot send event to server, the notification event is null");
                }
            }
            catch (Exception e)
            {
                // Any failure is logged as a warning, and the thread exits normally.
                _logger.Warn("", e);
            }
            _logger.Info("Exiting detect thread..");
        }
    }
}
