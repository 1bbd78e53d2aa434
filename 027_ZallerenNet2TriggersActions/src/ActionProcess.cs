/*
 * Polls the database on a background thread for pending command XML, hands each command element to
 * a worker thread, and carries it out against I/O boards or by queuing a delayed follow-up
 * command. The poll loop parses each fetched row, derives a serial number for every command
 * element and asks one shared ActionArbitrator whether that command may start now. Accepted
 * commands go to ProcessParallelAction, which runs CommandHandler, deletes the row when the
 * returned status asks for it, releases the arbitrator claim and raises CommandExecutedEvent.
 * CommandHandler routes on the command attribute: output, reset, rename, beep and configuration
 * handlers act on boards at once, while lockdown, door, email, SMS, sound, executable and
 * temporary access handlers work out an execution time from the rule's history and insert a new
 * command row through InsertAction. The constructor starts the poll thread, and Start and Stop
 * control it afterwards.
 */
using System;
using Zalleren.Net2.CommsServerUtils;
using System.Data.SqlClient;
using System.Threading;
using System.Xml;
using System.Data;
using Zalleren.Net2.IOBoardInterface;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Utils;
using log4net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Net;

namespace Zalleren.Net2.TriggersActions
{
    public class ActionProcess
    {
        /// <summary>
        /// Values compared, case-sensitively, with the command attribute of each command element,
        /// both in CommandHandler's switch and in the poll loop's choice of dedicated thread versus
        /// thread pool.
        /// </summary>
        public const string ACTION_DETECT = "detect";
        public const string ACTION_CONFIGURE = "configure";
        public const string ACTION_CONFIGURE_ALL = "configureAll";
        public const string ACTION_RENAME_IOB = "renameIOB";
        public const string ACTION_ENERGISE_OUTPUT = "energiseOutput";
        public const string ACTION_ENERGISE_OUTPUT_FOR = "energiseOutputFor";
        public const string ACTION_DEENERGISE_OUTPUT = "deenergiseOutput";
        public const string ACTION_SET_OUTPUTS = "setOutputs";
        public const string ACTION_SET_OUTPUTS_NOW = "setOutputsNow";
        public const string ACTION_SET_INPUT_CONFIG = "setInputConfig";
        public const string ACTION_SET_ACU_RELAYS = "setACURelays";
        public const string ACTION_BEEP = "beep";
        public const string ACTION_SEND_EMAIL = "sendemail";
        public const string ACTION_SEND_EMAIL_EX = "sendemailEx";
        public const string ACTION_PLAY_SOUND = "playsound";
        public const string ACTION_PLAY_SOUND_ON_SERVER = "playsoundonserver";
        public const string ACTION_SEND_SMS = "sendsms";
        public const string ACTION_SEND_SMS_EX = "sendsmsEx";
        public const string ACTION_DEBUG_CONFIG = "debugconfig";
        public const string ACTION_UPDATE_FIRMWARE = "updatefirmware";
        public const string ACTION_SELF_TEST = "selftest";
        public const string ACTION_START_LOCKDOWN = "startlockdown";
        public const string ACTION_END_LOCKDOWN = "endlockdown";
        public const string ACTION_RUN_EXECUTABLE = "runexecutable";
        public const string ACTION_CONTROL_DOOR = "controldoor";
        public const string ACTION_TEMP_ACCESS = "tempaccess";
        public const string UPDATE_TA_HISTORY = "updateTARuleConfigHistory";
        public const string RESET_IOBOARD = "resetioboard";

        /// <summary>
        /// Supplies the board collection, the configuration calls, the firmware-complete event and
        /// a connection string; several database helpers below open connections with its Source
        /// rather than with this class's Source property.
        /// </summary>
        private readonly Net10Ctrl _net10Ctrl;

        /// <summary>
        /// The poll thread started by InitListenThread; Start looks at its ThreadState to decide
        /// whether a new one is needed.
        /// </summary>
        private Thread _pollDatabaseThread;

        private string _source;
        /// <summary>
        /// Set by InitListenThread and cleared by Stop; both poll loops test it on every pass, so
        /// clearing it ends polling at the next check.
        /// </summary>
        private bool _runPollDatabaseThread;

        public event EventHandler CommandExecutedEvent;
        public event EventHandler RefreshEvent;

        /// <summary>
        /// Read by HandleSendEmailEx; ReadEmailSettings is called on it only for test emails,
        /// otherwise its values are used as they stand.
        /// </summary>
        private readonly Email emailSettings = new Email();
        /// <summary>
        /// Supplies the client id, password, billing reference and originator for HandleSendSMSEx.
        /// </summary>
        private readonly Sms smsSettings = new Sms();
         
        /// <summary>
        /// One logger for the class, shared by all worker threads.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Order matters here: the firmware handler is attached before anything can trigger an
        /// update, the controller pre-fills from the database, the poll thread is started, and only
        /// then is the ResetActionReported procedure run.
        /// </summary>
        public ActionProcess(Net10Ctrl theNet10Ctrl)
        {
            _logger.Info("ActionProcess instantiated...");
            _net10Ctrl = theNet10Ctrl;
            Source = _net10Ctrl.Source;
            _net10Ctrl.Net10FWUpdateCompleteEvent += FirmwareUpdateComplete;
            _net10Ctrl.PreFillFromDB();
            InitListenThread();
            DataProvider.ExecuteNonQuery(StoredProc.ResetActionReported);
            _logger.Info("ActionProcess instantiated...done");
        }

        ~ActionProcess()
        {
            _net10Ctrl.Net10FWUpdateCompleteEvent -= FirmwareUpdateComplete;
        }

        /// <summary>
        /// The flag is set before Start so the new thread's loops run; IsBackground means the
        /// thread does not keep the process alive on exit.
        /// </summary>
        private void InitListenThread()
        {
            _runPollDatabaseThread = true;
            _pollDatabaseThread = new Thread(PollDatabaseParallelThreadWorker) { Name = "PollDatabaseParallel", IsBackground = true };
            _pollDatabaseThread.Start();
        }


        /// <summary>
        /// Removes one command row by id through the CommandsDELETE procedure; each call opens and
        /// closes its own connection, so the poll thread and any worker thread can call it
        /// independently.
        /// </summary>
        private void DeleteProcessedAction(int commandId)
        {
            using (var conn = new SqlConnection(this.Source))
            {
                conn.Open();
                using (var command = new SqlCommand(StoredProc.CommandsDELETE, conn) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.Add(new SqlParameter(StoredProc.CommandsCommandID, SqlDbType.Int) { Value = commandId });
                    command.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Worker entry point for one command element, run on a dedicated thread or a thread-pool
        /// thread; stateInfo is always the ActionInfo built by the poll loop. The finally block
        /// releases the arbitrator claim and raises CommandExecutedEvent however the method leaves.
        /// </summary>
        private void ProcessParallelAction(Object stateInfo)
        {
            // Only read after CommandHandler has returned; both early returns below skip the
            // deletion check, so this default is never tested.
            IOBoard.CommandHandlerStatus result = default(IOBoard.CommandHandlerStatus);
            XmlNode mandatoryNode = null;

            int commandId = -1;
            ActionInfo actionInfo = (ActionInfo) stateInfo;
            try
            {
                commandId = actionInfo.ActionId;
                try
                {
                    // Holds a reference to the live node, so text that CommandHandler writes into
                    // it during the call is what the check below sees.
                    mandatoryNode = actionInfo.ActionXmlNode.SelectSingleNode(StoredProc.CommandsReported);

                    // CommandHandler catches its own exceptions, so the catches below mostly see
                    // failures from the surrounding lines.
                    result = CommandHandler(actionInfo.ActionXmlNode);
                    _logger.InfoFormat("Command ID {0} reported", commandId);

                    // A non-empty reported text is the failure or status message a handler wrote,
                    // and it is logged as an error.
                    if (string.IsNullOrEmpty(mandatoryNode.InnerText) == false)
                    {
                        _logger.Error(mandatoryNode.InnerText);
                    }
                }
                catch(XmlException ex)
                {
                    // badly malformed XML, delete action and move on
                    _logger.Error("Badly formed XML for script ID: " + commandId.ToString(), ex);
                    // as the action failed, we still need to delete it from the lis.
                    DeleteProcessedAction(commandId);
                    // Returning here still runs the finally block, so the arbitrator claim is
                    // released and the event is raised even for a deleted malformed command.
                    return;
                }
                catch (Exception ex)
                {
                    _logger.Error("Unexpected exception running script", ex);
                    // Any other failure returns without deleting, so the row stays where the poll
                    // loop can fetch it again. Only Success_RemoveAction, Fail_DeleteAction and
                    // Success_FailedDeleteAction lead to deletion below; NotActioned, which
                    // unknown commands and hardware failures return, keeps the row.
                    return;
                }

                // unless not actioned, delete action
                if (result == IOBoard.CommandHandlerStatus.Success_RemoveAction || result == IOBoard.CommandHandlerStatus.Fail_DeleteAction || result == IOBoard.CommandHandlerStatus.Success_FailedDeleteAction)
                {
                    // as the action was actioned, let's delete it
                    DeleteProcessedAction(commandId);
                }
            }
            finally
            {
                // Releases whichever claim matches the serial number: zero means the command had
                // no inferred serial number and goes to the no-serial reset, any other value is
                // removed from the arbitrator's busy serial numbers.
                if (actionInfo.SerialNumber == 0)
                {
                    _logger.Info("We can now resume ActonsWithoutSerialNumber (e.g. updatedatabase...)");
                    actionInfo.Arbitrator.ResetActonWithoutSerialNumberPossible();
                }
                else
                {
                    _logger.InfoFormat("We can now resume ActonWithSerialNumberPossible={0} (e.g. startlokdown, unlockdown..)", actionInfo.SerialNumber);
                    actionInfo.Arbitrator.RemoveBusySerialNumber(actionInfo.SerialNumber);
                }

                // Raised after every command on the worker thread that ran it, so subscribers are
                // called from background threads and possibly from several at once.
                RaiseCommandExecutedEvent();
            }
        }

        /// <summary>
        /// Works out which device a command targets so the arbitrator can tell commands apart.
        /// Energise and de-energise commands look up their output's MAC address in the database and
        /// convert it; other commands, or a lookup that yields zero, fall back to an
        /// xml/serialnumber child. Zero is returned when neither gives a value.
        /// </summary>
        private uint GetInferredSerialNumber(XmlNode cmdNode)
        {
            uint serialNumber = 0;
            switch (cmdNode.Attributes.GetNamedItem(StoredProc.CommandsCommand).InnerXml)
            {
                  case ACTION_ENERGISE_OUTPUT:
                  case ACTION_ENERGISE_OUTPUT_FOR:
                  case ACTION_DEENERGISE_OUTPUT:
                      // Throws if the output id node is missing or not an integer; the exception
                      // leaves this method and reaches the poll loop's catch blocks.
                      int outputId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionOutput_ID).InnerText);
                      int dummyOutputIndex;
                      serialNumber = MACAddress.GetSerialNumber(this.GetMACAddressOfOutput(outputId, out dummyOutputIndex));
                      break;
            }

            // Zero is also what an unmatched command keeps from the initialisation above, so every
            // command type can reach this fallback.
            if (serialNumber == 0)
            {
                // Relative path from the command element; the child text is parsed as a MAC
                // address before conversion.
                XmlNode serialNumberNode = cmdNode.SelectSingleNode("xml/serialnumber");
                if (serialNumberNode != null)
                {
                    serialNumber = MACAddress.GetSerialNumber(new MACAddress(serialNumberNode.InnerText));
                }
                else
                {
                    _logger.DebugFormat("No serial number present for actions: {0}", cmdNode.InnerText);
                }
            }

            return serialNumber;
        }

        /// <summary>
        /// Body of the poll thread. The outer loop recovers from failures by opening a new
        /// connection after a 100 ms pause; the inner loop reuses one connection and one GetCommand
        /// call, checking its return value every 10 ms and reading rows through GetOneCommand when
        /// it is positive.
        /// </summary>
        private void PollDatabaseParallelThreadWorker()
        {
            SqlParameter returnValue;

            string cmdText;
            XmlNodeList cmdNodeList;

            int commandId = -1;

            // One arbitrator for the life of this thread, passed to every ActionInfo so workers
            // release claims in the same object that granted them.
            ActionArbitrator actionArbitrator = new ActionArbitrator();

            // Checks both the stop flag and application shutdown before each connection attempt.
            while (_runPollDatabaseThread && !App.ShuttingDown)
            {
                try
                {
                    using (var conn = new SqlConnection(Source))
                    {
                        conn.Open();
                        using (var cmd = new SqlCommand(StoredProc.GetCommand, conn))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            // The stored procedure's RETURN value is read from this parameter
                            // after each execution; a positive value is what starts a fetch.
                            returnValue = cmd.Parameters.Add("@RETURN_VALUE", SqlDbType.Int);
                            returnValue.Direction = ParameterDirection.ReturnValue;
                            cmd.UpdatedRowSource = UpdateRowSource.OutputParameters;
                            // Tests only the stop flag; App.ShuttingDown is seen by the outer loop
                            // once this loop ends or an exception escapes it.
                            while (_runPollDatabaseThread)
                            {
                                cmd.ExecuteNonQuery();
                                // The cast assumes the procedure always sets a return value; any
                                // non-positive value skips the fetch and goes straight to the 10
                                // ms pause.
                                if ((int)returnValue.Value > 0)
                                {
                                    try
                                    {
                                        // Runs on the same open connection as GetCommand; the
                                        // reader is closed before the next GetCommand execution.
                                        using (var getOne = new SqlCommand(StoredProc.GetOneCommand, conn))
                                        {
                                            using (var reader = getOne.ExecuteReader())
                                            {
                                                while (reader.Read())
                                                {
                                                    // Column 0 must be an int id and column 1 the
                                                    // command XML text; a different type makes the cast
                                                    // throw and lands in the generic catch below.
                                                    commandId = (int)reader[0];
                                                    cmdText = (string)reader[1];
                                                    XmlDocument xmlDoc = new XmlDocument();
                                                    // A parse failure throws XmlException, which is not
                                                    // an ArgumentException, so it is logged by the
                                                    // generic catch and the row is not deleted here.
                                                    xmlDoc.LoadXml(cmdText);

                                                    // One row can hold several command elements; all of
                                                    // them share this row's commandId, so deleting after
                                                    // one of them finishes removes the whole row.
                                                    cmdNodeList = xmlDoc.GetElementsByTagName(StoredProc.Command);
                                                    for (int i = 0; i < cmdNodeList.Count; i++)
                                                    {
                                                        XmlNode anXmlNode = cmdNodeList[i];
                                                        // May query the database for output commands, so a
                                                        // failed lookup aborts the rest of this reader and
                                                        // is handled by the catches below.
                                                        uint serialNumber = this.GetInferredSerialNumber(anXmlNode);
                                                        // A refused command is not queued or deleted on this
                                                        // pass; the row is left as it is.
                                                        if (actionArbitrator.CanWeCurrentlyProcessThisAction(serialNumber))
                                                        {
                                                            _logger.InfoFormat("Triggered WITH serial number={0}, processing in parallel thread ResponseID:{1} {2}", commandId, cmdText);
                                                            // Captures the node, row id, serial number and
                                                            // arbitrator for the worker; the node stays attached
                                                            // to this row's XmlDocument.
                                                            ActionInfo actionInfo = new ActionInfo(anXmlNode, commandId, serialNumber, actionArbitrator);

                                                            // Elements from GetElementsByTagName are XmlElements
                                                            // with an attribute collection; a command without
                                                            // the command attribute makes GetNamedItem return
                                                            // null and InnerXml throw.
                                                            if (actionInfo.ActionXmlNode.Attributes != null)
                                                            {
                                                                switch (actionInfo.ActionXmlNode.Attributes.GetNamedItem(StoredProc.CommandsCommand).InnerXml)
                                                                {
                                                                    case ACTION_ENERGISE_OUTPUT:
                                                                    case ACTION_ENERGISE_OUTPUT_FOR:
                                                                    case ACTION_DEENERGISE_OUTPUT:
                                                                    case ACTION_SET_OUTPUTS_NOW:
                                                                        // I/O on critical path, don't use ThreadPool which is globally limited

                                                                        _logger.InfoFormat("Energise #{0} on critical path starting dedicated high priority thread to minimise delay...", commandId);
                                                                        // Started immediately with no pool queueing; each
                                                                        // such command gets its own thread that ends when
                                                                        // ProcessParallelAction returns.
                                                                        Thread thread = new Thread(ProcessParallelAction) { IsBackground = true };
                                                                        thread.Start(actionInfo);
                                                                        break;
                                                                    default:
                                                                        // QueueUserWorkItem returning false is only logged;
                                                                        // the arbitrator claim granted above is not released
                                                                        // in that case by this code.
                                                                        if (ThreadPool.QueueUserWorkItem(ProcessParallelAction, actionInfo))
                                                                        {
                                                                            _logger.InfoFormat("Parallel action queued (commandID: {0})", commandId);
                                                                        }
                                                                        else
                                                                        {
                                                                            _logger.ErrorFormat("Parallel action failed to queue (commandID: {0})", commandId);
                                                                        }

                                                                        break;
                                                                } // end of switch
                                                            }
                                                        }
                                                        // else we delay until such time as we can process the action...
                                                    } // end of foreach action in response
                                                } // end of foreach response
                                                // The reader is closed before the loop runs
                                                // GetCommand again on the same connection, which
                                                // cannot run while a reader is still open on it.
                                                reader.Close();
                                            }
                                        }
                                    }
                                    catch (ArgumentException ex)
                                    {
                                        // Uses the most recent id read from the reader, so the row
                                        // that was being handled when the ArgumentException arose
                                        // is the one deleted.
                                        _logger.Error(ex + " Invalid Response Id: " + commandId.ToString() + " - deleting it.");
                                        DeleteProcessedAction(commandId);
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Error(ex.ToString());
                                        // A short pause before the next GetCommand execution on
                                        // the same connection.
                                        App.SafeSleep(100);
                                    }
                                }

                                // Sets the polling rate: roughly one GetCommand execution every 10
                                // ms plus query time while the connection stays healthy.
                                Thread.Sleep(10);
                            }
                            conn.Close();
                        }
                    }
                }
                catch (SqlException sqlEx)
                {
                    // A failed connection or query ends the inner loop; after this pause the outer
                    // loop opens a fresh connection.
                    _logger.Error("sql exception has occurent", sqlEx);
                    App.SafeSleep(100);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                    // Same recovery as for SQL errors: log, pause 100 ms, then reconnect if
                    // polling is still wanted.
                    App.SafeSleep(100);
                }
            }
        }

        /// <summary>
        /// Creates a new poll thread when there is none or when the old one has stopped; a running
        /// thread is left alone, so repeated calls do not start a second poller.
        /// </summary>
        public void Start()
        {
            if (_pollDatabaseThread != null)
            {
                // ThreadState is a flags value, so the Stopped bit is masked out rather than
                // compared for equality.
                if ((_pollDatabaseThread.ThreadState & ThreadState.Stopped) != 0)
                {
                    InitListenThread();
                }
            }
            else
            {
                InitListenThread();
            }
        }

        /// <summary>
        /// Clears the run flag, waits up to 100 ms for the poll thread to leave its loops, and
        /// aborts it if it has not. Worker threads already started are not waited for.
        /// </summary>
        public void Stop()
        {
            if (_pollDatabaseThread != null)
            {
                _runPollDatabaseThread = false;

                if (_pollDatabaseThread.Join(100) == false)
                {
                    _pollDatabaseThread.Abort();
                }
            }
        }

        /// <summary>
        /// Connection string used by DeleteProcessedAction, the poll thread and
        /// FirmwareUpdateComplete; the constructor copies it from the controller, and changing it
        /// later affects connections opened afterwards.
        /// </summary>
        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Parses the command's created attribute with a fixed day-month-four-digit-year format,
        /// hour without a leading zero, in the invariant culture, and compares it with local time.
        /// A missing attribute or text in another format is caught and counted as expired.
        /// </summary>
        private static bool HasRequestExpired(XmlNode cmdNode)
        {
            bool hasRequestExpired;
            try
            {
                // Routine to fetch the Request created time and 
                // compare it with the current system time.

                string createdDateInStr = cmdNode.Attributes.GetNamedItem(StoredProc.CommandsCreated).InnerText;

                DateTime createdTime = DateTime.ParseExact(createdDateInStr, @"dd/MM/yyyy H:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                DateTime currentTime = DateTime.Now;
                hasRequestExpired = (currentTime >= createdTime);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected exception in hasRequestExpired", ex);
                hasRequestExpired = true;
            }
            return hasRequestExpired;
        }

        /// <summary>
        /// Runs one command element and returns how the worker should treat its row. Exceptions are
        /// sorted into statuses: MessageIDWrongException deletes only once the request counts as
        /// expired, HWInaccessibleException and any unexpected exception leave the row
        /// (NotActioned), and InvalidOperationException reports Success_FailedDeleteAction so the
        /// row is removed. Messages written into the reported node are what ProcessParallelAction
        /// logs.
        /// </summary>
        private IOBoard.CommandHandlerStatus CommandHandler(XmlNode cmdNode)
        {
            XmlNode mandatory = null;
            var result = IOBoard.CommandHandlerStatus.NotActioned;
            try
            {
                // Checked before dispatch; when true the command is not run at all, a message is
                // stored in the reported node and the row will be deleted.
                if (HasRequestExpired(cmdNode))
                {
                    _logger.Error("Wait for Network resource to resume");
                    cmdNode.SelectSingleNode(StoredProc.CommandsReported).InnerText = "Wait for Network resource to resume";
                    return IOBoard.CommandHandlerStatus.Fail_DeleteAction;
                }
                

                try
                {
                    // Handlers that return void are taken as successful once they return without
                    // throwing; the three output handlers and the set-outputs-now handler report
                    // their own status from the board.
                    string actionKey = cmdNode.Attributes.GetNamedItem(StoredProc.CommandsCommand).InnerXml;
                    switch (actionKey)
                    {
                        case ACTION_DETECT:
                            HandleDetect();
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_CONFIGURE:
                            HandleConfigure(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_CONFIGURE_ALL:
                            HandleConfigureAll();
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_RENAME_IOB:
                            HandleRenameIOB(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_ENERGISE_OUTPUT:
                            result = HandleEnergiseOutput(cmdNode);
                            break;
                        case ACTION_ENERGISE_OUTPUT_FOR:
                            result = HandleEnergiseOutputFor(cmdNode);
                            break;
                        case ACTION_DEENERGISE_OUTPUT:
                            result = HandleDeenergiseOutput(cmdNode);
                            break;
                        case ACTION_SET_OUTPUTS:
                            HandleSetOutput(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_SET_OUTPUTS_NOW:
                            result = HandleSetOutputNow(cmdNode);
                            break;
                        case ACTION_BEEP:
                            HandleBeep(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_SEND_EMAIL:
                            HandleSendEmail(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_SEND_EMAIL_EX:
                            HandleSendEmailEx(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_SEND_SMS:
                            HandleSendSMS(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_SEND_SMS_EX:
                            HandleSendSMSEx(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_PLAY_SOUND:
                            HandlePlaySound(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_PLAY_SOUND_ON_SERVER:
                            HandlePlaySoundOnServer(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_DEBUG_CONFIG:
                            HandleConfigDebug(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_UPDATE_FIRMWARE:
                            HandleUpdateFirmware(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_SELF_TEST:
                            HandleSelfTest(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_SET_INPUT_CONFIG:
                            HandleSetInputConfig(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case RESET_IOBOARD:
                            HandleResetIOBoard(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_START_LOCKDOWN:
                            HandleStartLockdown(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_END_LOCKDOWN:
                            HandleEndLockdown(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_CONTROL_DOOR:
                            this.HandleControlDoor(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_RUN_EXECUTABLE:
                            this.HandleRunExecutable(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case ACTION_TEMP_ACCESS:
                            this.HandleSetTempAccess(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        case UPDATE_TA_HISTORY:
                            HandleUpdateTAHistory(cmdNode);
                            result = IOBoard.CommandHandlerStatus.Success_RemoveAction;
                            break;
                        default:

                            // Leaves result at NotActioned, so an unknown command is logged but
                            // its row is not deleted by the worker.
                            mandatory = cmdNode.SelectSingleNode(StoredProc.CommandsReported);
                            mandatory.InnerText = "Unknown command - " + cmdNode.Attributes.GetNamedItem(StoredProc.CommandsCommand).InnerXml;
                            _logger.Warn(mandatory.InnerText);
                                
                            break;
                    }
                }
                catch (MessageIDWrongException msgIDEx)
                {
                    _logger.Warn(msgIDEx.ToString());
                    // Expiry is checked again here; when the request does not count as expired the
                    // result stays NotActioned and the row is kept.
                    if (HasRequestExpired(cmdNode))
                    {
                        _logger.Error("Unexpected exception a", msgIDEx);
                        cmdNode.SelectSingleNode(StoredProc.CommandsReported).InnerText = msgIDEx.ToString();
                        result = IOBoard.CommandHandlerStatus.Fail_DeleteAction;
                    }
                }
                catch (HWInaccessibleException hwEx)
                {
                    // The exception text is stored in the reported node, which makes
                    // ProcessParallelAction log it as an error.
                    _logger.Error(hwEx.ToString());
                    result = IOBoard.CommandHandlerStatus.NotActioned; // move on and hope 
                    cmdNode.SelectSingleNode(StoredProc.CommandsReported).InnerText = hwEx.ToString();
                }
                catch (InvalidOperationException ex)
                {
                    // Covers failures such as reading an empty data reader in
                    // GetMACAddressOfOutput; the result asks the worker to delete the row.
                    _logger.Warn(ex.ToString());
                    mandatory = cmdNode.SelectSingleNode(StoredProc.CommandsReported);
                    mandatory.InnerText = "" + cmdNode.SelectSingleNode(StoredProc.CommandsCommand).InnerText;
                    _logger.Warn(mandatory.InnerText, ex);
                    result = IOBoard.CommandHandlerStatus.Success_FailedDeleteAction;
                }

            }
            catch (Exception ex)
            {
                // Catches anything the inner handlers did not, including exceptions thrown inside
                // the catch blocks above.
                _logger.Error(ex.ToString());
                cmdNode.SelectSingleNode(StoredProc.CommandsReported).InnerText = ex.ToString();
                result = IOBoard.CommandHandlerStatus.NotActioned; // dunno what this is hope next time around will succeed...
            }
            _logger.InfoFormat("ActionProcess.CommandHandler => {0}", result);
            return result;
        }

        /// <summary>
        /// Looks the board up by the MAC address in the command; an unknown address does nothing
        /// and the command still reports success.
        /// </summary>
        private void HandleResetIOBoard(XmlNode cmdNode)
        {
            var macAddress = new MACAddress(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_MACAddress).InnerText);
            IOBoard anIOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);
            if (anIOBoard != null)
            {
                anIOBoard.Reset();
            }
        }

        /// <summary>
        /// Resolves the output id to a board MAC address and output index through the database,
        /// then asks that board to open the output. Returns NotActioned when no board has that
        /// address, so the row is kept.
        /// </summary>
        private IOBoard.CommandHandlerStatus HandleEnergiseOutput(XmlNode cmdNode)
        {
            var retValue = IOBoard.CommandHandlerStatus.NotActioned;
            int outputId;
            int outputIndex;
            MACAddress macAddress;
            IOBoard iOBoard;

            outputId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionOutput_ID).InnerText);
            // GetMACAddressOfOutput fills outputIndex, the position of the output on its board,
            // which is what OpenOutput takes.
            macAddress = GetMACAddressOfOutput(outputId, out outputIndex);
            iOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);
            _logger.Debug(@"Calling IOBoard.OpenOutput - an output pulse");

            if(iOBoard != null)
            {
                retValue = iOBoard.OpenOutput(outputIndex);
            }                

            return retValue;

        }

        /// <summary>
        /// Runs GetMACAdressAndOutputIndexByOutputID for one output id and returns column 1 as a
        /// MAC address, with column 0 given back as the output index.
        /// </summary>
        private MACAddress GetMACAddressOfOutput(int outputID, out int outputIndex)
        {
            MACAddress macAddress = null;
            using (var conn = new SqlConnection(_net10Ctrl.Source))
            {
                conn.Open();

                using (var command = new SqlCommand(StoredProc.GetMACAdressAndOutputIndexByOutputID, conn) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.Add(new SqlParameter(StoredProc.ActionOutput_ID, SqlDbType.Int) { Value = outputID });

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // The Read result is not checked, so an output id with no row makes the
                        // following column access throw.
                        reader.Read();

                        outputIndex = (int)reader[0];
                        macAddress = new MACAddress((string)reader[1]);
                        reader.Close();
                    }
                }

                conn.Close();
            }
            return macAddress;
        }

        /// <summary>
        /// Same lookup as HandleEnergiseOutput, but passes the parsed duration to the two-argument
        /// OpenOutput; the duration text must parse as an int or the command throws.
        /// </summary>
        private IOBoard.CommandHandlerStatus HandleEnergiseOutputFor(XmlNode cmdNode)
        {
            var retValue = IOBoard.CommandHandlerStatus.NotActioned;

            int duration = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionOutput_Duration).InnerText);
            int outputId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionOutput_ID).InnerText);
            int outputIndex;

            _logger.Debug(outputId.ToString() + " : " + duration.ToString());

            MACAddress macAddress = GetMACAddressOfOutput(outputId, out outputIndex);
            IOBoard anIOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);
            _logger.Debug(@"Calling IOBoard.OpenOutput - an output pulse for X seconds");

            if (anIOBoard != null)
            {
                retValue = anIOBoard.OpenOutput(outputIndex, duration);
            }

            return retValue;
        }

        /// <summary>
        /// Mirrors HandleEnergiseOutput with CloseOutput; a missing board gives NotActioned.
        /// </summary>
        private IOBoard.CommandHandlerStatus HandleDeenergiseOutput(XmlNode cmdNode)
        {
            var retValue = IOBoard.CommandHandlerStatus.NotActioned;

            int outputId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionOutput_ID).InnerText);
            int outputIndex;

            MACAddress macAddress = GetMACAddressOfOutput(outputId, out outputIndex);
            IOBoard anIOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);
            _logger.Debug(@"Calling IOBoard.CloseOutput");
            if (anIOBoard != null)
            {
                retValue = anIOBoard.CloseOutput(outputIndex);
            }

            return retValue;
        }

        /// <summary>
        /// Passes the inner XML of the command's ex/xml child, the child markup without the xml
        /// element itself, to the board.
        /// </summary>
        private void HandleSetInputConfig(XmlNode cmdNode)
        {
            _logger.InfoFormat("ActionProcess.HandleSetInputConfig: {0}", cmdNode.OuterXml);
            var macAddress = new MACAddress(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_MACAddress).InnerText);
            // Throws if the command has no ex/xml child, which ends in CommandHandler's outer
            // catch.
            var xmlInputs = cmdNode.SelectSingleNode("ex/xml").InnerXml;
            IOBoard iOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);
            if (iOBoard != null)
                iOBoard.SetInputConfig(xmlInputs);
            else
            {
                _logger.ErrorFormat("Cannot set SetInputConfig - no iobaord with address: {0}", macAddress.FormattedValue);
            }
        }

        /// <summary>
        /// Discovery is delegated entirely to the controller; this command carries no parameters.
        /// </summary>
        private void HandleDetect()
        {
            _net10Ctrl.Detect();
        }

        /// <summary>
        /// Reads the board MAC address and firmware file name, logs the location built from the
        /// CommonFolder registry value, then calls ConfigureIOBoard with true, where
        /// HandleConfigure passes false.
        /// </summary>
        private void HandleUpdateFirmware(XmlNode cmdNode)
        {
            var macAddress = new MACAddress(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_MACAddress).InnerText);
            _logger.InfoFormat("Firmware update request for IOBoard with MAC Address: {0}", macAddress.FormattedValue);
            String firmwareFile = cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_FirmwareFile).InnerText;
            String path = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(@"SOFTWARE\Zalleren\SharedConfig"), "CommonFolder") + @"\Data" + firmwareFile;
            _logger.InfoFormat("Firmware update request for IOBoard with MAC Address: {0}, applying firmware from {1}", macAddress.FormattedValue, path);

            _net10Ctrl.ConfigureIOBoard(macAddress, true);
        }

        /// <summary>
        /// Handler for the controller's firmware-complete event; it runs on whatever thread raises
        /// the event and records the outcome for the device in e.IPDeviceID through the
        /// FirmwareToIPDevicesSP procedure.
        /// </summary>
        private void FirmwareUpdateComplete(object sender, FWUpdateEventArgs e)
        {
            using (var conn = new SqlConnection(_source))
            {
                conn.Open();
                using (var command = new SqlCommand(StoredProc.FirmwareToIPDevicesSP, conn) { CommandType = CommandType.StoredProcedure })
                {               
                    // The result id is chosen from e.Status: Success maps to the success result,
                    // every other status to the fail result; the remaining three integers are sent
                    // as fixed -1 values.
                    SqlParameter[] sqlParameters =
                        {
                             new SqlParameter(StoredProc.ModuleStdFwUpdateDate, SqlDbType.DateTime) { Value = DateTime.Now }
                            ,new SqlParameter(StoredProc.ModuleStdFwUpdateResultId, SqlDbType.Int) { Value = ((e.Status == FWUpdateStatus.Success) ? (int)ModuleStandardFWUpdateResults.Success : (int)ModuleStandardFWUpdateResults.Fail)}
                            ,new SqlParameter(StoredProc.ModuleStdFwVersion, SqlDbType.Int) { Value = -1 }
                            ,new SqlParameter(StoredProc.ModuleId, SqlDbType.Int) { Value = e.IPDeviceID }
                            ,new SqlParameter(StoredProc.ModuleStdFwId, SqlDbType.Int) { Value = -1 }
                            ,new SqlParameter(StoredProc.UpdatingUserId, SqlDbType.Int) { Value = -1 }
                        };

                    command.Parameters.AddRange(sqlParameters);

                    if (e.Status == FWUpdateStatus.Success)
                    {
                        _logger.Debug("Mark module as working " + e.IPDeviceID.ToString());
                    }
                    else
                    {
                        _logger.Debug("Mark module as failed " + e.IPDeviceID.ToString());
                    }
                    command.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Configures one board by MAC address, then raises RefreshEvent on the worker thread so
        /// subscribers can reload.
        /// </summary>
        private void HandleConfigure(XmlNode cmdNode)
        {
            var macAddress = new MACAddress(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_MACAddress).InnerText);

            // configure; raise an event to UI to refresh
            _net10Ctrl.ConfigureIOBoard(macAddress, false);

            RaiseRefreshEvent();

            _logger.Debug("Configure Done " + macAddress.FormattedValue);
        }

        /// <summary>
        /// Configures the controller's bound boards in one call, then raises RefreshEvent.
        /// </summary>
        private void HandleConfigureAll()
        {
            // configure
            _logger.Debug("configure all iobs...");

            _net10Ctrl.ConfigureBoundIOBoards();
            RaiseRefreshEvent();
        }

        /// <summary>
        /// Sets both HostName and Name to the same text; an unknown MAC address leaves everything
        /// unchanged and still counts as success.
        /// </summary>
        private void HandleRenameIOB(XmlNode cmdNode)
        {
            var macAddress = new MACAddress(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_MACAddress).InnerText);
            IOBoard anIOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);
            if (anIOBoard != null)
            {
                String name = cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_Name).InnerText;
                anIOBoard.HostName = name;

                anIOBoard.Name = name;
            }
        }

        /// <summary>
        /// Beeps the board and then stores its status as synchronised; nothing happens when the
        /// board is not in the collection.
        /// </summary>
        private void HandleBeep(XmlNode cmdNode)
        {
            var macAddress = new MACAddress(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_MACAddress).InnerText);
            IOBoard anIOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);
            if (anIOBoard != null)
            {
                anIOBoard.Beep();
                anIOBoard.SaveStatusToDb(GlobalDefs.CONFIGURATION_STATUS.SYNCHRONISED);
            }
        }
        #region EFW 
        /// <summary>
        /// Sends an immediate email built from the command's to, subject and body nodes. Every
        /// failure, including a missing node or an invalid sender address, is caught and logged as
        /// a warning, so CommandHandler still reports success and the row is deleted.
        /// </summary>
        private void HandleSendEmailEx(XmlNode cmdNode)
        {
            string body;
            string to;
            string subject;
            var message = new System.Net.Mail.MailMessage();

            var isTestEmail = false;
            try
            {
                _logger.Info("ActionProcess.HandleSendEmail called");
                // The test flag is optional; when present its text must be a value
                // Convert.ToBoolean accepts, such as true or false.
                if (cmdNode.SelectSingleNode(StoredProc.CommandsActionEmail_IsTestEmail) != null)
                    isTestEmail = Convert.ToBoolean(cmdNode.SelectSingleNode(StoredProc.CommandsActionEmail_IsTestEmail).InnerText);

                if (isTestEmail)
                    emailSettings.ReadEmailSettings();

                // No server configured means no message is built, and the command still finishes
                // silently.
                if (string.IsNullOrEmpty(emailSettings.Server) == false)
                {
                    to = cmdNode.SelectSingleNode(StoredProc.CommandsActionEmail_To).InnerText;
                    body = cmdNode.SelectSingleNode(StoredProc.CommandsActionEmail_Body).InnerText;
                    subject = cmdNode.SelectSingleNode(StoredProc.CommandsActionEmail_Subject).InnerText;

                    if (string.IsNullOrEmpty(to) == false)
                    {
                        // A recipient failing the pattern check is dropped without a log entry.
                        if (IsValidEmailAddress(to))
                        {
                            message.From = new System.Net.Mail.MailAddress(emailSettings.FromAddr);
                            message.Subject = subject;
                            // The configured footer is appended directly after the body text with
                            // no separator added.
                            message.Body = body + emailSettings.EmailFooter;
                            message.To.Add(to.Replace(";", ","));
                            EmailSpooler.AddMailMessage(message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(ex.ToString());
            }
        }
        #endregion EFW 

        /// <summary>
        /// Sends an immediate SMS through the TextAnywhere service client with the stored
        /// credentials. Exceptions are logged as warnings only, so the command still counts as
        /// successful.
        /// </summary>
        private void HandleSendSMSEx(XmlNode cmdNode)
        {
            try
            {
                _logger.Info("ActionProcess.HandleSendSMS called");
                var smsService = new Zalleren.Net2.CommsServer.TextAnywhere.Service();
                string phonenumber = cmdNode.SelectSingleNode(StoredProc.CommandsActionSms_PhoneNumber).InnerText;
                string message = cmdNode.SelectSingleNode(StoredProc.CommandsActionSms_Message).InnerText;

                string billingRef = this.smsSettings.SMSBillingRef;
                string clientId = this.smsSettings.SMSClientID;
                string clientPassword = this.smsSettings.SMSClientPass;
                string originator = this.smsSettings.SMSOriginator;

                smsService.SendSMS(false,
                                   clientId,
                                   clientPassword,
                                   billingRef, // billing reference
                                   "Zalleren SMS", // Campaign name.
                                   originator, // source, who is the message from? Can be set to blank.
                                   phonenumber, // destination, phone number where the message will be sent to, must be set per contact.
                                   message, // the message.
                                   29, // return message type, make this "not supported" as currently we cannot get replies back.
                                   2, 
                                   originator == "" ? 3 : 1, // number purchases, for "from" missing use "long number" as they can send, rather than receive, short numbers.
                                   "", "");
            }
            catch (Exception ex)
            {
                _logger.Warn(ex.ToString());
            }
        }

        /// <summary>
        /// Reads debug seconds, the enabled and disabled flags and a MAC address, then sends the
        /// debug settings with this machine's primary address from the registry. The flags are true
        /// only when their text equals true ignoring case; any other text is false.
        /// </summary>
        private void HandleConfigDebug(XmlNode cmdNode)
        {
            _logger.Debug("HandleConfigDebug called");

            MACAddress macAddress;
            bool debugEnabled, debugDisabled;
            uint debugSeconds;
            System.Net.IPAddress destIP;

            destIP = Net2.Utils.NetworkFunctions.GetPrimaryIPAddressFromRegistry();
            _logger.Debug("Reading debug configuration from command");
            // Parsed as an unsigned int, so a negative or non-numeric value throws and the command
            // ends in CommandHandler's outer catch.
            debugSeconds = uint.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_DebugSeconds).InnerText);
            debugDisabled = cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_DebugDisabled).InnerText.ToLower().Equals("true");
            debugEnabled = cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_DebugEnabled).InnerText.ToLower().Equals("true");
            macAddress = new MACAddress(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_MACAddress).InnerText);

            // When no board has this address the null result fails the cast call, and
            // CommandHandler's outer catch returns NotActioned.
            IOBoard anIOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);
            ((IPDevice)anIOBoard).DebugConfig(debugDisabled, debugEnabled, destIP, debugSeconds);
        }

        /// <summary>
        /// Starts the board's self test; when no board matches the MAC address the call on the null
        /// reference throws and CommandHandler's outer catch keeps the row.
        /// </summary>
        private void HandleSelfTest(XmlNode cmdNode)
        {
            MACAddress macAddress;

            _logger.Debug("HandleSelfTest called");
            macAddress = new MACAddress(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_MACAddress).InnerText);
            IOBoard anIOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);
            anIOBoard.SelfTest();
            _logger.Debug("Unable to perform self test on IOBoard with MAC Address: " + macAddress.FormattedValue);
        }

        #region Set Ouput Delayed 
        /// <summary>
        /// Queues a delayed output command instead of acting now. The rule's action-time offset
        /// gives the execution time, and InsertAction stores the output id as the address and the
        /// duration as the event id.
        /// </summary>
        private void HandleSetOutput(XmlNode cmdNode)
        {
            int outputId = default;
            int seconds = default;
            int ruleID = default;
            DateTime actionTime;

            _logger.Debug("HandleSetOutput called");
            _logger.Debug("HandleSetOutput reading parameters");

            ruleID = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionOutput_RuleID).InnerText);
            seconds = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionOutput_Duration).InnerText);
            outputId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionOutput_ID).InnerText);
            actionTime = GetActionTime(ruleID);
            // delayed is true only when GetActionTime returned a future time, that is when the
            // rule has a positive offset; a zero offset or a fallback to now gives false.
            InsertAction(ActionTypeEnum.OutputFor, ruleID, outputId, seconds, actionTime, DateTime.Now < actionTime, false);
        }
        #endregion Set Ouput Delayed 

        /// <summary>
        /// Applies output settings straight to the board and returns its status; NotActioned when
        /// the board is not found.
        /// </summary>
        private IOBoard.CommandHandlerStatus HandleSetOutputNow(XmlNode cmdNode)
        {
            MACAddress macAddress;
            String outputSettings;
            IOBoard anIOBoard;
            IOBoard.CommandHandlerStatus result = IOBoard.CommandHandlerStatus.NotActioned;

            _logger.Debug("HandleSetOutputNow calle");

            macAddress = new MACAddress(cmdNode.SelectSingleNode(StoredProc.CommandsActionIOB_MACAddress).InnerText);
            // OuterXml keeps the settings element itself, not only its children, in the string
            // passed to SetOutputs.
            outputSettings = cmdNode.SelectSingleNode(StoredProc.CommandsActionOutput_InnerXml).OuterXml;
            anIOBoard = _net10Ctrl.IOBoardsCollection.GetIOBoard(macAddress);

            if (anIOBoard != null)
            {
                result = anIOBoard.SetOutputs(outputSettings);
            }
               
            return result;
        }

        #region Send Email Delayed
        /// <summary>
        /// Queues a delayed email command: the email id goes in as the address and the delay value
        /// as the event id, timed from the rule's action-time offset.
        /// </summary>
        private void HandleSendEmail(XmlNode cmdNode)
        {
            int duration = default;
            int outputId = default;
            int ruleID = default;
            DateTime actionTime;

            _logger.Info("ActionProcess.HandleSendEmail called");
            _logger.Debug("HandleSendEmail reading parameters");

            ruleID = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionEmail_DelayRuleID).InnerText);
            duration = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionEmail_Delay).InnerText);
            outputId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionEmail_DelayEmailId).InnerText);
            actionTime = GetActionTime(ruleID);

            InsertAction(ActionTypeEnum.EmailFor, ruleID, outputId, duration, actionTime, DateTime.Now < actionTime, false);
        }
        #endregion Send Email Delayed

        #region Send SMS Delayed 
        /// <summary>
        /// Queues a delayed SMS command in the same way, with the SMS id as address and the delay
        /// as event id.
        /// </summary>
        private void HandleSendSMS(XmlNode cmdNode)
        {
            int smsDelay = default;
            int smsEmailId = default;
            int ruleID = default;

            DateTime actionTime;

            _logger.Info("ActionProcess.HandleSendSMS called");
            _logger.Debug("HandleSendSMS called");

            ruleID = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionSms_DelayRuleID).InnerText);
            smsDelay = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionSms_Delay).InnerText);
            smsEmailId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionSms_DelaySmsId).InnerText);
            actionTime = GetActionTime(ruleID);

            InsertAction(ActionTypeEnum.SMSFor, ruleID, smsEmailId, smsDelay, actionTime, DateTime.Now < actionTime, false);
        }
        #endregion Send SMS Delayed

        #region Start Lockdown Delayed 
        /// <summary>
        /// Queues a delayed start-lockdown command when lockdown is configured; otherwise it only
        /// logs, and CommandHandler still reports success so the row is deleted.
        /// </summary>
        private void HandleStartLockdown(XmlNode cmdNode)
        {
            int inputID = default;
            int duration = default;
            int ruleID = default;
            DateTime actionTime;

            if (Net2Settings.SecurityLockDownConfigured)
            {
                _logger.Info("ActionProcess.HandleStartLockdown called");
                _logger.Debug("HandleStartLockdown reading parameters");
                inputID = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_InputID).InnerText);
                duration = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_Duration).InnerText);
                ruleID = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_RuleID).InnerText);
                actionTime = GetActionTime(ruleID);
                InsertAction(ActionTypeEnum.StartLockdown, ruleID, inputID, duration, actionTime, DateTime.Now < actionTime, false);
            }
            else
                _logger.Debug("Security LockDown not available in Starter Edition.");
        }
        #endregion Start Lockdown Delayed 

        #region Unlock Delayed
        /// <summary>
        /// Queues a delayed end-lockdown command with the same inputs and the same configuration
        /// check as HandleStartLockdown.
        /// </summary>
        private void HandleEndLockdown(XmlNode cmdNode)
        {
            int inputId = default;
            int duration = default;
            int ruleId = default;

            DateTime actionTime;

            if (Net2Settings.SecurityLockDownConfigured)
            {
                _logger.Info("ActionProcess.HandleEndLockdown called");
                _logger.Debug("HandleEndLockdown reading parameters");
                inputId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_InputID).InnerText);
                duration = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_Duration).InnerText);
                ruleId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_RuleID).InnerText);
                actionTime = GetActionTime(ruleId);
                InsertAction(ActionTypeEnum.EndLockdown, ruleId, inputId, duration, actionTime, DateTime.Now < actionTime, false);
            }
            else
                _logger.Debug("Security LockDown not available in Starter Edition.");
        }
        #endregion Unlock Delayed 

        #region Unlock Door Temporarily 
        /// <summary>
        /// Reads its door id, duration and rule id from the same lockdown nodes the lockdown
        /// handlers use, then queues a ControlDoor command with the door id as the address.
        /// </summary>
        private void HandleControlDoor(XmlNode cmdNode)
        {
            int doorId = default;
            int duration = default;
            int ruleId = default;
            DateTime actionTime;

            _logger.Info("ActionProcess.HandleControlDoor called");
            _logger.Debug("HandleControlDoor reading parameters");
            doorId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_InputID).InnerText);
            duration = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_Duration).InnerText);
            ruleId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_RuleID).InnerText);
            actionTime = GetActionTime(ruleId);
            InsertAction(ActionTypeEnum.ControlDoor, ruleId, doorId, duration, actionTime, DateTime.Now < actionTime, false);
        }
        #endregion Unlock Door Temporarily 


        #region Set Temp Access Level 
        /// <summary>
        /// Queues a temporary access command; here the event id slot carries the temporary access
        /// level id rather than a duration.
        /// </summary>
        private void HandleSetTempAccess(XmlNode cmdNode)
        {
            int doorGroupId = default;
            int tempAccessLevelId = default;
            int ruleId = default;
            DateTime actionTime;

            _logger.Info("ActionProcess.HandleSetTempAccess called");
            _logger.Debug("HandleSetTempAccess reading parameters");
            ruleId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionLockdown_RuleID).InnerText);
            doorGroupId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionTempAccess_DoorGroupID).InnerText);
            tempAccessLevelId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionTempAccess_TempAccessLevelID).InnerText);
            actionTime = GetActionTime(ruleId);
            InsertAction(ActionTypeEnum.SetTempAccess, ruleId, doorGroupId, tempAccessLevelId, actionTime, DateTime.Now < actionTime, false);
        }
        #endregion Set Temp Access Level 

        #region Run Exe Delayed 
        /// <summary>
        /// Queues a delayed run-executable command and, unlike the output, email, SMS, lockdown and
        /// door handlers, nudges the server over UDP afterwards.
        /// </summary>
        private void HandleRunExecutable(XmlNode cmdNode)
        {
            int exeId = default;
            int ruleId = default;
            int delay = default;
            DateTime actionTime;

            _logger.Info("ActionProcess.HandleRunExecutable called");
            _logger.Debug("HandleRunExecutable reading parameters");
            ruleId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionRunExe_RuleID).InnerText);
            exeId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionRunExe_ExeID).InnerText);
            delay = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionRunExe_Delay).InnerText);
            actionTime = GetActionTime(ruleId);
            InsertAction(ActionTypeEnum.RunExe, ruleId, exeId, delay, actionTime, DateTime.Now < actionTime, true);
        }
        #endregion Run Exe Delayed 

        #region Play Sound Delayed 
        /// <summary>
        /// Queues a delayed sound command with the sound id as address and the delay as event id,
        /// and nudges the server afterwards.
        /// </summary>
        private void HandlePlaySound(XmlNode cmdNode)
        {
            int delaySoundId = default;
            int ruleId = default;
            int duration = default;

            DateTime actionTime;

            _logger.Info("ActionProcess.HandlePlaySound called");
            _logger.Debug("HandlePlaySound reading parameters");
            ruleId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionSound_DelayRuleID).InnerText);
            delaySoundId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionSound_DelaySoundId).InnerText);
            duration = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionSound_Delay).InnerText);
            actionTime = GetActionTime(ruleId);
            InsertAction(ActionTypeEnum.SoundFor, ruleId, delaySoundId, duration, actionTime, DateTime.Now < actionTime, true);
        }
        #endregion Play Sound Delayed Action

        #region Play Sound On Server Delayed
        /// <summary>
        /// Same as HandlePlaySound but with the SoundOnServerFor action type; it also nudges the
        /// server.
        /// </summary>
        private void HandlePlaySoundOnServer(XmlNode cmdNode)
        {
            int ruleId = default;
            int duration = default;
            int delaySoundId = default;
            DateTime actionTime;

            _logger.Info("ActionProcess.HandlePlaySoundOnServer called");
            _logger.Debug("HandlePlaySoundOnServer reading parameters");
            ruleId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionSound_DelayRuleID).InnerText);
            delaySoundId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionSound_DelaySoundId).InnerText);
            duration = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionSound_Delay).InnerText);
            actionTime = GetActionTime(ruleId);
            InsertAction(ActionTypeEnum.SoundOnServerFor, ruleId, delaySoundId, duration, actionTime, DateTime.Now < actionTime, true);
        }
        #endregion Play Sound On Server Delayed

        #region Update Rule config History Table 
        /// <summary>
        /// Parses the rule id and has TARuleHistoryBuilder save that rule's details XML; a
        /// non-numeric id throws before anything is saved.
        /// </summary>
        private void HandleUpdateTAHistory(XmlNode cmdNode)
        {
            int ruleId = default;
            _logger.Info("ActionProcess.HandleUpdateTAHistory called");

            ruleId = int.Parse(cmdNode.SelectSingleNode(StoredProc.CommandsActionUpdateRuleHistory_TARuleId).InnerText);
            var taHistoryBuilder = new TARuleHistoryBuilder();
            taHistoryBuilder.SaveRuleDetailsXML(ruleId);
        }
        #endregion Update Rule config History Table

        /// <summary>
        /// Writes a new command row for later execution. Argument meanings depend on the caller:
        /// address holds an output, door, input, group, sound, email, SMS or executable id, and
        /// eventID holds a duration, delay or access level id. NudgeNetSvr adds a UDP notice after
        /// the row is written.
        /// </summary>
        private void InsertAction(ActionTypeEnum actionType, int ruleID, int address, int eventID, DateTime actionTime, bool delayed, bool NudgeNetSvr)
        {
            // executionAllowedAt is five seconds after executeAt; with an action time ten seconds
            // from now, executeAt is now plus 10 s and executionAllowedAt now plus 15 s. All
            // inserted values are numbers or a bool, and the bool is written as True or False.
            string commandXml = string.Format("<command action=\"{0}\" executeAt=\"{1}\" executionAllowedAt=\"{2}\"><xml><ruleID>{3}</ruleID><eventID>{4}</eventID><address>{5}</address><delayed>{6}</delayed></xml></command>",
                                              (int)actionType,
                                              actionTime.ToString(Core.GlobalDefs.DBDateTimeFormat),
                                              actionTime.AddSeconds(5).ToString(Core.GlobalDefs.DBDateTimeFormat),
                                              ruleID,
                                              eventID,
                                              address,
                                              delayed);

            // The XML is passed as a typed parameter rather than spliced into the SQL; the
            // procedure's two outputs go into local variables and are selected, but
            // ExecuteNonQuery discards that result.
            string actnStr = "DECLARE @i INT;" + Environment.NewLine +
                             "DECLARE @j VARCHAR(20);" + Environment.NewLine +
                             "EXECUTE dbo.CommandsUPDATEResponse NULL, @command, @i OUTPUT, @j OUTPUT;" + Environment.NewLine +
                             "SELECT @i;";

            using (var conn = new SqlConnection(_net10Ctrl.Source))
            {
                conn.Open();
                using (var command = new SqlCommand(actnStr, conn))
                {
                    command.Parameters.Add(new SqlParameter("@command", SqlDbType.Xml) { Value = commandXml });
                    command.ExecuteNonQuery();
                }
                conn.Close();
            }

            // Sent only after the insert succeeded; an insert failure throws before this line, so
            // no nudge is sent.
            if (NudgeNetSvr) NudgeNet2Svr();
        }

        /// <summary>
        /// Sends one ASCII datagram to the loopback address on the system message port. UDP gives
        /// no delivery confirmation, so the call succeeds even if nothing is listening.
        /// </summary>
        private static void NudgeNet2Svr()
        {
            System.Net.Sockets.UdpClient udpc = new System.Net.Sockets.UdpClient();

            udpc.Connect(System.Net.IPAddress.Parse("127.0.0.1"), Net10Controller.SYSTEM_MESSAGE_PORT); // net2Svr listens for this message.

            Byte[] sdm_loc = System.Text.Encoding.ASCII.GetBytes("SYSTEMDATAMAINTAINED");

            udpc.Send(sdm_loc, sdm_loc.Length);

            udpc.Close();
        }

        private static bool IsValidEmailAddress(string emailAddress)
        {
            var regex = new Regex(@"^[\w-]+(?:\.[\w-]+)*@(?:[\w-]+\.)+[a-zA-Z]{2,7}$");
            return regex.Match(emailAddress).Success;
        }

        /// <summary>
        /// Returns now plus the hours, minutes and seconds stored in the rule's actionTimes text in
        /// RuleConfigHistory. For a stored value of 0 5 30 the result is five minutes thirty
        /// seconds from now. No matching row, or any failure, returns the current time.
        /// </summary>
        private DateTime GetActionTime(int ruleID)
        {
            string[] splitTimes;
            DateTime currentTime;
            DateTime ruleActionTime;
            DateTime expectedActionTime;

            try
            {
                // The rule id is bound as the @ID parameter and read inside the XQuery through
                // sql:variable, so it never becomes part of the SQL text.
                string actnStr = string.Format("{0} {1} {2} {3}",
                                               "SELECT RuleConfigHistory.RuleDetailsXML.query('/tar/rule[@ID=sql:variable(\"@ID\")]/triggerTimes').value('/tar/rule[1]/triggerTimes[1]/startTime','datetime') as triggerStart,",
                                               "		  RuleConfigHistory.RuleDetailsXML.query('/tar/rule[@ID=sql:variable(\"@ID\")]/triggerTimes').value('/tar/rule[1]/triggerTimes[1]/endTime','datetime')  as triggerEnd ,",
                                               "		  RuleConfigHistory.RuleDetailsXML.query('data(/tar/rule[@ID=sql:variable(\"@ID\")]/actionTimes[1])').value('.','varchar(50)') as TimeString ",
                                               "FROM RuleConfigHistory WHERE dbo.RuleConfigHistory.RuleID=@ID");

                using (var conn = new SqlConnection(this._net10Ctrl.Source))
                {
                    conn.Open();
                    using (var cmd = new SqlCommand(actnStr, conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@ID", SqlDbType.Int) { Value = ruleID });
                        SqlDataReader reader = cmd.ExecuteReader();

                        // No history row for the rule means no offset, so the action time is
                        // simply now.
                        if (reader.HasRows == false)
                        {
                            return DateTime.Now;
                        }

                        reader.Read();
                        // Split on single spaces, so two adjacent spaces yield an empty part;
                        // empty or missing parts make the conversions below throw, which falls
                        // back to now.
                        splitTimes = reader.GetString(reader.GetOrdinal("TimeString")).Split(" ".ToCharArray());

                        currentTime = DateTime.Now;

                        // The offsets are added in order to one copy of now; values larger than
                        // their unit still add correctly, so 0 90 0 gives ninety minutes ahead.
                        ruleActionTime = currentTime.AddHours(Convert.ToInt32(splitTimes[0]));
                        ruleActionTime = ruleActionTime.AddMinutes(Convert.ToInt32(splitTimes[1]));
                        ruleActionTime = ruleActionTime.AddSeconds(Convert.ToInt32(splitTimes[2]));

                        expectedActionTime = ruleActionTime;
                    }
                }

            }
            catch (Exception)
            {

                // Any database or parsing error falls back to an immediate time, so the queued
                // command runs without delay instead of failing.
                return DateTime.Now;
            }
            return expectedActionTime;
        }

        #region Events
        /// <summary>
        /// Raised from worker threads after configuration commands; with no subscriber it only
        /// writes an info log entry.
        /// </summary>
        private void RaiseRefreshEvent()
        {
            // Raise the event by using the () operator.

            if (RefreshEvent != null)
                RefreshEvent(this, new EventArgs());
            else
                _logger.Info("RaiseRefreshEvent is Null so it is not cool to invoke it");

        }

        /// <summary>
        /// Called from ProcessParallelAction's finally block; with no subscriber it only logs.
        /// </summary>
        private void RaiseCommandExecutedEvent()
        {
            // Raise the event by using the () operator.

            if (CommandExecutedEvent != null)
                CommandExecutedEvent(this, new EventArgs());
            else
                _logger.Info("RaiseIonEvent is Null so it is not cool to invoke it");

        }
        #endregion Events

        /// <summary>
        /// This class will be aggregated via param to new thread.
        /// </summary>
        private class ActionInfo
        {
            /// <summary>
            /// The command element to run; it belongs to the XmlDocument built in the poll loop,
            /// and CommandHandler writes status text into it.
            /// </summary>
            public readonly XmlNode ActionXmlNode;
            /// <summary>
            /// Row id of the command row, used for deletion and logging; shared by all elements of
            /// the same row.
            /// </summary>
            public readonly int ActionId;
            /// <summary>
            /// Serial number from GetInferredSerialNumber; zero selects the arbitrator's no-serial
            /// release path in ProcessParallelAction.
            /// </summary>
            public readonly uint SerialNumber;
            private readonly DateTime ActionRequestedAt;
            /// <summary>
            /// The poll thread's single arbitrator, so the worker releases its claim in the same
            /// object that granted it.
            /// </summary>
            public readonly ActionArbitrator Arbitrator;
            
            /// <summary>
            /// Records the creation time with local time alongside the values the worker needs.
            /// </summary>
            public ActionInfo(XmlNode xmlNode, int actionID, uint serialNumber, ActionArbitrator actionArbitrator)
            {
                ActionXmlNode = xmlNode;
                ActionId = actionID;
                ActionRequestedAt = DateTime.Now;
                Arbitrator = actionArbitrator;
                SerialNumber = serialNumber;
            }
        }
    }
}
