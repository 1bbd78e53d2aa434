/*
 * Runs the air comms server: startup and shutdown, XML commands from clients, and a polling worker
 * for queued engine manager actions. Start works in a fixed order. Orphan actions are purged and
 * device user counts refreshed before the message pump and Nanos start. Each worker pass reads due
 * actions and a set of controllers with pending delete or restart actions. It runs each action,
 * deletes and records the ones that succeed, and then resets the AreUpdatesPending flags on every
 * Nano. The site ID is read from the database once and cached in a static field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Xml;

using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Utils;

using log4net;
using log4net.Core;

namespace Zalleren.Net2.AirCommsServer
{
    public partial class AirCommsServer
    {

        #region Events
        /// <summary>
        /// Raised through RaiseNet2EventNotificationEvent when a queued action throws, when an
        /// action succeeds, and when a processed action row is deleted.
        /// </summary>
        public event EventHandler<Net2NotificationEventArgs> Net2EventNotificationEvent;
        #endregion Events

        #region Fields
        /// <summary>
        /// Static cache shared by all instances; once GetSiteId fills it, the Config table is never
        /// read again.
        /// </summary>
        private static byte[] _siteId;
        private bool _disposed;

        /// <summary>
        /// Loop condition of EngineManagerActionsWorker; it is checked only at the top of each
        /// pass, after the five second sleep.
        /// </summary>
        private bool _runWorker;
        private Thread _workerThread;

        private uint _refreshCounter;
        private Timer _refreshThrottleTimer;
        private int _parallelActionsSleepSecs;
        /// <summary>
        /// Read under the _parallelActionsSync lock and compared with _maxParallelActions to limit
        /// how many actions run at once.
        /// </summary>
        private uint _parallelActionsCount;
        private uint _parallelActionsFullCount;
        #endregion Fields
        #region Methods

        /// <summary>
        /// Starts the Air Comms Server
        /// </summary>
        public void Start()
        {
            // The steps run one after another on the calling thread, so the database purge and
            // refresh finish before any message traffic starts.
            NanoDefaults.Initialise();
            
            // A failure here is only logged and startup goes on without the signal strength
            // processor thread.
            if (!SignalStrengthStats.StartSignalStrengthProcessor())
            {
                _logger.Error("Air CommsServer startup failed, did not get signal strength processor thread. DEBUG information not yet coded for this situation.");
            }

            Init();
            // Both database steps catch and log their own exceptions, so a database error here
            // does not stop the server from starting.
            PurgeOrphanEngineManagerActions();
            RefreshDeviceUserCounts();
            StartMessagePump();
            Nanos.Instance.Start();
        }
        /// <summary>
        /// Stops the Air Comms Server
        /// </summary>
        public void Stop()
        {
            // Stops in reverse order of Start: the message pump first, then the Nanos.
            StopMessagePump();
            Nanos.Instance.Stop();
        }

        /// <summary>
        /// An entry point for accepting commands from clients, using the XML standard wrapper
        /// </summary>
        public static void DoCommand(string xmlCommand)
        {
            // Only XmlException is caught, so any other exception, such as one from the database
            // calls, goes back to the caller.
            try
            {
                var xmlDoc = new XmlDocument();
                
                xmlDoc.LoadXml(xmlCommand);
                // Expects a root element Nano with a child Command, as in
                // <Nano><Command>OPEN</Command></Nano>; the inner text is turned into a command
                // code.
                var command = xmlDoc.SelectSingleNode("Nano/Command");
                // A missing Command node logs and returns early, so the closing debug line is not
                // written.
                if (!(command != null))
                {
                    _logger.ErrorFormat("The properties of Net2 action '{0}' are malformed and that action is being ignored.", xmlCommand);
                    return;
                }
                VALID_NANO_COMMAND_CODES commandCode;

                commandCode = (VALID_NANO_COMMAND_CODES)StringFunctions.StringToEnum(typeof(VALID_NANO_COMMAND_CODES), command.InnerText);
                _logger.InfoFormat("Executing command of type: {0}", commandCode);
                switch (commandCode)
                {
                    case VALID_NANO_COMMAND_CODES.OPEN:
                        // The whole document is passed on, so the handler can read further
                        // elements beside Command; a false result is only logged.
                        if (!HandleCommandOpenDoors(xmlDoc))
                        {
                            _logger.Error("There was a problem opening the doors.");
                        }
                        break;
                    case VALID_NANO_COMMAND_CODES.RESETSTATE:
                        // Clears the stored device state through a stored procedure, then asks the
                        // Nanos to clear their queued signal strengths.
                        DataProvider.ExecuteNonQuery("EXEC DELETE_DEVICE_STATE_RECORD");
                        Nanos.Instance.RequestClearSignalStrengthsQueue();
                        break;
                    // Catches codes that parse but have no case here.
                    default:
                        _logger.ErrorFormat("Unable to execute command of type: {0}", commandCode);
                        break;
                }
            }
            catch (XmlException xmlEx)
            {
                _logger.ErrorFormat("Unable to load the XmlDocument: Malformed action {0}",
                    xmlCommand);
                _logger.Error("Error Returned",  xmlEx);
            }

            _logger.Debug("Returning from DoCommand");
        }


        /// <summary>
        /// Get the site ID for the site.
        /// </summary>
        /// <returns>byte array containig the site ID</returns>
        public static byte[] GetSiteId()
        {
            // On the first call, reads the first column of the first row of Config, strips the
            // colons ("0A:1B:2C" becomes "0A1B2C") and passes the result to HexEncStrToByteArray.
            // An empty Config table makes Rows[0] throw, and nothing here catches it.
            if (_siteId == null)
            {
                _siteId = HexFunctions.HexEncStrToByteArray(
                    DataProvider.GetDataSet("Select SiteIdString from Config")
                        .Tables[0].Rows[0].ItemArray[0].ToString()
                        .Replace(":", string.Empty));
            }
            return _siteId;
        }
        #region Private Methods
        /// <summary>
        /// Refresh device user counts
        /// </summary>
        private static void RefreshDeviceUserCounts()
        {
            try
            {
                // If the stored procedure throws, DbBackgroundTasks.Start is skipped as well; the
                // failure is only logged.
                DataProvider.ExecuteNonQuery("EXEC REFRESH_DEVICE_USER_COUNT");

                Net2.CommsServer.DbBackgroundTasks.Start();
                _logger.Info("Device user counts refreshed");

            }

            catch (Exception ex)
            {
                _logger.Error(ex);
                _logger.Warn("Unable to refresh device user counts");
            }

        }

        /// <summary>
        /// Purge any orphaned ENGINE_MANAGER_ACTIONS rows where the device does not currently exist
        /// </summary>
        private static void PurgeOrphanEngineManagerActions()
        {
            try
            {
                // The row count from ExecuteNonQuery is logged as the number of actions purged.
                var count = DataProvider.ExecuteNonQuery("exec PURGE_ORPHAN_ENGINE_MANAGER_ACTIONS");
                _logger.InfoFormat("Purged {0} orphan locking equipment actions", count);
            }

            catch (Exception ex)
            {
                _logger.Error(ex);
                _logger.Warn("Unable to purge ENGINE_MANAGER_ACTIONS");
            }

        }
        /// <summary>
        /// This background routine processes ENGINE_MANAGER_ACTION records, except delete actions.
        /// </summary>
      
        private void EngineManagerActionsWorker()
        {
            // The outer finally logs the exit whether the loop ends because _runWorker was cleared
            // or because an exception escapes.
            try
            {
                var engineManagerActionList = new List<EngineActionDbRecord>();
                var serialNoActionPendingList = new List<ulong>();
                while(_runWorker)
                {
                    // The same two lists are reused on every pass, so they must be emptied before
                    // they are filled again.
                    engineManagerActionList.Clear();
                    serialNoActionPendingList.Clear();

                    try
                    {
                        // Swallows its own errors, so after a database failure this pass works on
                        // whatever rows were read before the error, possibly none.
                        PopulateEngineManagerActionList(engineManagerActionList, serialNoActionPendingList);

                        foreach (var actionRecord in engineManagerActionList)
                        {
                            var thereWereErrors = false;
                            var actionId = actionRecord.ActionId;
                            var command = actionRecord.ActionCommand;

                            _logger.DebugFormat("Processing next Engine Manager Action Record");
                            _logger.DebugFormat("Executing Engine Manager Action Record: {0}", command);

                            try
                            {
                                // A skipped action leaves thereWereErrors false, so the finally
                                // block still deletes its row and records it again, which clears
                                // duplicates out of the table.
                                if(CompletedActions.HasReinstatePreviouslyCompleted(actionRecord.SerialNo, actionId))
                                {
                                    _logger.InfoFormat("Skipping already processed action: {0}, for device {1}, action: {2}"
                                    , actionRecord.ActionId, actionRecord.SerialNo, actionRecord.ActionCommand);
                                }
                                else
                                {
                                    _logger.InfoFormat("ENGINE_MANAGER_ACTIONS Sending command({0}){1} for device {2}, commandString {3}"
                                        , actionRecord.ActionId, actionRecord.RunAt != null ? string.Format(" at {0}", actionRecord.RunAt.Value) : ""
                                        , actionRecord.SerialNo, actionRecord.ActionCommand);
                                    // A false result keeps the row in the table, so a later pass
                                    // can pick it up again while it still matches the query.
                                    thereWereErrors = !DoAction(command);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Only an exception raises ENGINE_MANAGER_ACTION_FAILED; a false
                                // return from DoAction raises no notice.
                                thereWereErrors = true;
                                _logger.Error("Failed to process a queued command: " + command, ex);
                                var notice = new Net2Notification(NOTIFICATION_TYPE.ENGINE_MANAGER_ACTION_FAILED);
                                RaiseNet2EventNotificationEvent(notice);
                            }
                            finally
                            {
                                // On success the row is deleted, the action is recorded in
                                // CompletedActions and RESTART_BACKEND_COMMAND is raised.
                                // DeleteProcessedAction also raises that notice, so each success
                                // raises it twice.
                                if (!thereWereErrors)
                                {
                                    DeleteProcessedAction(actionId);
                                    CompletedActions.UpdateLastReinstateAction(actionRecord.SerialNo, actionId, command);
                                    var notice = new Net2Notification(NOTIFICATION_TYPE.RESTART_BACKEND_COMMAND);
                                    RaiseNet2EventNotificationEvent(notice);
                                }
                            }
                        }
                        
                        try
                        {
                            // Every Nano's flag is cleared first, then set again below only for
                            // controllers that still have delete or restart actions pending.
                            foreach (var naNo in Nanos.Instance)
                            {
                                naNo.Value.AreUpdatesPending = false;
                            }
                            
                        }
                        finally
                        {
                            // Placed in finally so it runs even if walking the Nanos throws.
                            Nanos.Instance.ClearLockRequest();
                        }

                        // Serials with no matching entry in Nanos are ignored.
                        foreach (var pendingMac in serialNoActionPendingList)
                            if(Nanos.Instance.ContainsKey(pendingMac))
                                Nanos.Instance[pendingMac].AreUpdatesPending = true;
                    }
                    catch(Exception ex)
                    {
                        // An error in one pass is logged and the loop goes on to the next pass.
                        _logger.Error("An error occurred processing Engine Manager Actions", ex);
                    }
                    // Polling interval; clearing _runWorker can take up to this sleep plus one
                    // pass to take effect.
                    Thread.Sleep(5000);
                }
            } finally
            {
                _logger.Info("Job: EngineManagerActionsWorker() - Exited the actions processing.");
            }

        }

        /// <summary>
        /// Appends to the two lists the caller passes in and does not clear them; any exception is
        /// logged, not thrown.
        /// </summary>
        private static void PopulateEngineManagerActionList(List<EngineActionDbRecord> actions
            , List<ulong> actionPendingSerialNos)
        {

            try
            {
                using (var conn = new SqlConnection(DataProvider.ConnectionString))
                {
                    conn.Open();
                    using (var cmd = new SqlCommand())
                    {
                        cmd.Connection = conn;
                        //find all of the enginemanager actions
                        cmd.CommandText = @"
SELECT  ACTION_ID
        ,SERIAL_NO
        ,ACTION_COMMAND
        ,RUN_AT
        ,CREATED_ON
    FROM    [ENGINE_MANAGER_ACTIONS] 
    WHERE   (RUN_AT is null and PROCESSING is null and ACTION_COMMAND NOT LIKE 'DELETE_%' and ACTION_COMMAND NOT LIKE 'RESTART_CONTROLLER%') 
	    OR  (RUN_AT <= GETUTCDATE() AND PROCESSING is null and ACTION_COMMAND NOT LIKE 'DELETE_%' and ACTION_COMMAND NOT LIKE 'RESTART_CONTROLLER%');

	-- also find a representative action (if the action is a delete_% command) action pending for each controller
    select    MIN(case when TYPE = '7' then SERIAL_NO else null end ) SERIAL_NO
    from    devices
    where	device_id in (select SERIAL_NO from ENGINE_MANAGER_ACTIONS WHERE RUN_AT is null and PROCESSING is null and (ACTION_COMMAND like 'DELETE_%' or ACTION_COMMAND like 'RESTART_CONTROLLER%'))
	    or PARENT_DEVICE_ID IN (select SERIAL_NO from ENGINE_MANAGER_ACTIONS WHERE RUN_AT is null and PROCESSING is null and (ACTION_COMMAND like 'DELETE_%' or ACTION_COMMAND like 'RESTART_CONTROLLER%'))
    GROUP BY PARENT_DEVICE_ID;
";
                        // The batch returns two result sets. The first lists rows with PROCESSING
                        // null whose RUN_AT is null or no later than the current UTC time, leaving
                        // out DELETE_% and RESTART_CONTROLLER% commands. The second gives one row
                        // per PARENT_DEVICE_ID for devices whose own id or parent id has an
                        // unscheduled delete or restart action. That row holds the smallest
                        // SERIAL_NO of TYPE '7', or NULL if the group has none.
                        using (var dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                _logger.DebugFormat("Action available (reader.RECORDSCOUNT)");
                                var actionRecord = new EngineActionDbRecord(dr);
                                actions.Add(actionRecord);
                            }

                            // Moves to the second result set; if there is none, the pending list
                            // stays empty.
                            if (dr.NextResult())
                                while (dr.Read())
                                {
                                    // A NULL serial becomes 0 and is dropped by the check below. A
                                    // value that does not fit in uint throws, and the catch below
                                    // leaves both lists partly filled.
                                    var sNo = Convert.ToUInt32(dr[0].GetType() == typeof(DBNull) ? 0 : dr[0]);
                                    if (sNo > 0)
                                    {
                                        // Converted to the ulong MAC form that the worker uses as
                                        // the key into Nanos.
                                        var serialNo = EUI64MAC.SerialNumberToMacAddress(sNo);
                                        actionPendingSerialNos.Add(serialNo);
                                    }
                                }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error("Error during PopulateEngineManagerActionList", ex);
            }
        }

        private void DeleteProcessedAction(int actionId)
        {
            // The action id is passed as a typed parameter, not built into the SQL text.
            var args = new [] {new SqlParameter("@ActionId", SqlDbType.Int) {Value = actionId}};
            var recordsAffected = DataProvider.ExecuteNonQuery("DELETE FROM ENGINE_MANAGER_ACTIONS WHERE ACTION_ID = @ActionId", args);

            // recordsAffected is 0 if the row was already gone.
            _logger.InfoFormat("An action is expected to be DELETED from the ENGINE_MANAGER_ACTIONS by an immediately subsequent request - parameter ({0})", recordsAffected);

            var notice = new Net2Notification(NOTIFICATION_TYPE.RESTART_BACKEND_COMMAND);
            RaiseNet2EventNotificationEvent(notice);
        }

        /// <summary>
        /// Returns true only when the parallel limit has room and the resolved channel key exists
        /// in AirChannels; channelKey is 0 whenever it returns early with false.
        /// </summary>
        private bool CanWeCurrentlyProcessThisActionForBatchProcessing(int serialNumber, out ulong channelKey)
        {
            var retVal = false;
            channelKey = (ulong)0;

            // don't allow the queue to overflow - only process when we have room
            lock (_parallelActionsSync)
            {
                // The lock covers only this read, so the count can change as soon as the lock is
                // released.
                if (_parallelActionsCount >= _maxParallelActions)
                {
                    _logger.InfoFormat(
                        "EngineManagerActionsWorker requests a limited wait for {0} Nano Action Requests to complete (delete actions are excluded).",
                        _maxParallelActions);
                    return false;
                }
            }

            {
                // The int is cast to uint unchecked, so -1 becomes 4294967295 before the
                // conversion.
                var serialNo = EUI64MAC.SerialNumberToMacAddress((uint)serialNumber);
                // For a known Nano the key is the MAC of the air channel it uses; for an unknown
                // device its own MAC is used as the key.
                if (Nanos.Instance.ContainsKey(serialNo))
                {
                    try
                    {
                        var macChannelKey = Nanos.Instance[serialNo].UsingAirChannel.Eui64MacAddress;
                        if (macChannelKey != null)
                        {
                            channelKey = macChannelKey.Value;

                        }
                        else
                        {
                            _logger.WarnFormat("The Panel {0}0 comm channel is undefined"
                                               , Nanos.Instance[serialNo].Eui64Mac.SerialNumber);
                            channelKey = (ulong) 0;
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Warn("Attempting to CanWeCurrentlyProcessThisActionForBatchProcessing in the event the Panel communication channel is misconfigured by the communications installer.", e);
                        // On error the key is 0, which then goes through the same AirChannels
                        // lookup as any other key.
                        channelKey = (ulong)0;
                    }


                }
                else
                {
                    channelKey = serialNo;
                }

                //check that the device and comm port still exists            
                if (AirChannels.Instance.ContainsKey(channelKey))
                {
                    retVal = true;
                }
                else
                {
                    // A missing channel key leaves retVal false, so the action is not batched.
                    _logger.ErrorFormat("Comm port #{0} does not exist for serial #{1}, and so is unavailable for traffic.", serialNumber, channelKey);
                }
            }

            return retVal;
        }

        #endregion Private Methods
        #endregion Methods  
    }
}
