using log4net;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.CommsServer.Exceptions;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// AirCommsServer class performing EngineManagerActions
    /// </summary>
    public partial class AirCommsServer
    {
        private void ProcessActions(object stateInfo)
        {
            // the number of actions that have been processed
            var sleepCounter = 0;
            // the actions to do
            List<ActionInfo> actions = null;
            // the mac of the Nano, used to look up its channel and rebind counters
            ulong nanoMac = 0;
            // used while working out nanoMac from SerialNo
            uint serialNo = 0;
            // the channel to use
            ulong channelKey = 0;
            try
            {
                actions = (List<ActionInfo>)stateInfo;
                serialNo = actions[0].SerialNumber;
                if (!actions.Any())
                {
                    // nothing to do
                    return;
                }
                channelKey = actions[0].ChannelKey;

                foreach (var action in actions)
                {
                    nanoMac = EUI64MAC.SerialNumberToMacAddress(serialNo);
                    var actionSerialNo = EUI64MAC.MacAddressToSerialNumber(channelKey);
                    _logger.InfoFormat("{0}: Processing actions using channel {1}", serialNo, actionSerialNo);

                    // The batch is given up if the device has moved to another channel since the
                    // batch was built. Commands must go out over the channel recorded with the
                    // batch.
                    if (channelKey != Nanos.Instance[nanoMac].UsingAirChannel.Eui64MacAddress.Value)
                    {
                        // the Nano is using a different channel
                        return;
                    }

                    // The retry limit is checked only for a rebind that shares the batch with
                    // other actions. A rebind on its own always runs.
                    if (action.IsRebind && actions.Count > 1)
                    {
                        // only execute rebind if it is on its own
                        var retries = Nanos.Instance[nanoMac].RebindFailureCount;
                        // After three or more failed rebinds, the rebind in a multi-action batch
                        // is skipped and the counter is reset to zero. The device's other actions
                        // can then run, and the rebind is tried again later.
                        if (retries >= 3)
                        {
                            //this is rebind, and we have failed after batch by themselves, lets clear count allow to retry
                            Nanos.Instance[nanoMac].RebindFailureCount = 0;
                            _logger.WarnFormat("{0}: Ran rebind {1} times, lets allow Nano to loop again. ", serialNo, retries);
                            continue;
                        }
                    }

                    if (!ProcessAction(action))
                    {
                        // stop trying to process this if there is a problem, the next worker session should then use the table queue order
                        _logger.InfoFormat("ActionId {0} for serialNo {1} not completed - aborting this batch", action.ActionId, serialNo);

                        // Any failure other than a rebind ends the batch with no count kept. The
                        // remaining actions stay queued in table order for the next pass.
                        if (!action.IsRebind)
                        {
                            break;
                        }

                        // one strike!
                        var nano = Nanos.Instance[nanoMac];
                        var retries = nano.RebindFailureCount;
                        // Each failed rebind adds one to the device's counter. After three, the
                        // check above lets the device move past the rebind.
                        nano.RebindFailureCount = retries + 1;
                        // escape from foreach that would deal with the next actionId, waiting for the next worker session
                        break;
                    }

                    // A long-running action ends the batch after it completes. The rest wait for a
                    // later pass.
                    if (action.IsLongRunning)
                    {
                        // another long running action!
                        break;
                    }

                    // The count of completed actions is also what the finally block reports as
                    // "seconds".
                    sleepCounter++;
                }

                return;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed in ProcessActions", ex);
                return;
            }
            finally
            {
                // clear busy indicator for serial no
                lock (_parallelActionsSync)
                {
                    if (_parallelActionsCount > 0)
                    {
                        _parallelActionsCount -= 1;
                    }
                }
                // The channel may have been removed while the batch was running, so it is looked
                // up before use.
                if (AirChannels.Instance.ContainsKey(channelKey))
                {
                    AirChannels.Instance[channelKey].Busy = false;
                }
                _logger.InfoFormat("{2}:  Took {0} seconds to run {1} actions.", sleepCounter, (actions == null) ? 0 : actions.Count(), serialNo);

            }
        }
        private bool ProcessAction(object stateInfo)
        {
            // for raising any issues then up the chain
            Net2Notification notification;
            //the serial no of the nano we'll be dealing with, passed on
            ActionInfo actionInfo = (ActionInfo)stateInfo;

            _logger.InfoFormat("Process Action {0}, @ {1}, {2} {3}. {4}", actionInfo.ActionId, actionInfo.ActionRequestedAt, actionInfo.SerialNumber, EUI64MAC.MacAddressToSerialNumber(actionInfo.ChannelKey), actionInfo.XmlCommand);
            // flag indicating action completed successfully (to be set below)
            bool success = true;

            try
            {
                // If this reinstate action was already recorded as completed for this serial
                // number, the command is not sent again. Success stays true, so the action is
                // still deleted below.
                if (CompletedActions.HasReinstatePreviouslyCompleted((int)actionInfo.SerialNumber, actionInfo.ActionId))
                {
                    _logger.InfoFormat("Skip Processing Action {0} for nano {1} because {2} has already been completed. Assuming success", actionInfo.ActionId, actionInfo.SerialNumber, actionInfo.XmlCommand);
                }
                else
                {
                    // firstly handle the action
                    success = DoAction(actionInfo.XmlCommand);
                    // completed..
                    if (!success)
                    {
                        _logger.InfoFormat("Action {0} not Completed. OR Nano is not connected", actionInfo.ActionId);
                    }
                }
                //if all is ok then don't fall into the catch
            }
            catch (AirChannelCountZeroException)
            {
                // With no air channels available, only a command containing "reinstate/>" counts
                // as done, so it is deleted and recorded in the finally block. Any other command
                // stays queued for a later pass.
                success = actionInfo.XmlCommand.Contains("reinstate/>");
            }
            catch (Exception ex)  //some of the methods we call will throw exceptions that we should trap here.
            {
                success = false;

                notification = new Net2Notification(NOTIFICATION_TYPE.NANO_LIBRARY_CALL_FAILURE);

                RaiseNet2EventNotificationEvent(notification);
                _logger.ErrorFormat("Exception while doing Action {0}: {1}\nXMLCommand string is " + actionInfo.XmlCommand, actionInfo.ActionId, ex);
            }
            finally
            {
                // Only a successful action is deleted from the queue. A failed one stays there and
                // is retried on a later pass.
                if (success)
                {
                    // finished, delete the action.
                    _logger.InfoFormat("DeleteProcessedAction : {1} ({0})", actionInfo.XmlCommand, actionInfo.ActionId);
                    DeleteProcessedAction(actionInfo.ActionId);
                    // The completed action is recorded after the delete, so a later duplicate of
                    // this reinstate is skipped by the check at the top.
                    CompletedActions.UpdateLastReinstateAction((int)actionInfo.SerialNumber, actionInfo.ActionId,
                        actionInfo.XmlCommand);
                }
                _logger.InfoFormat("Finished action {1} ({0})", actionInfo, actionInfo.ActionId);
            }
            return success;
        }
        private void EngineManagerActionsWorkerParallel()
        {
            try
            {
                _parallelActionsSleepSecs = Convert.ToInt32(60);
                var engineActions = new List<EngineActionDbRecord>();
                var activeMacs = new List<ulong>();
                var serialNosWithoutGeneralisedCommands = new List<int>();
                // The loop stops when StopMessagePump clears _runWorker or the application shuts
                // down.
                while (_runWorker && !App.ShuttingDown)
                {
                    // first get the action list to be processed
                    engineActions.Clear();
                    activeMacs.Clear();
                    try
                    {
                        PopulateEngineManagerActionList(engineActions, activeMacs);
                        if (engineActions.Count > 0)
                        {
                            _logger.InfoFormat("Examining {0} Engine Actions found. Serial Nos: {1}", engineActions.Count, engineActions.Count(a => a.SerialNo == 0));
                        }

                        // anything to do?
                        if (engineActions.Any(ea => ea.IsBridge))
                        {
                            // We first try and process the Bridge Actions. 
                            var bridgeActions = engineActions.Where(ea => ea.IsBridge).ToArray();
                            // A bridge action is handled alone. Only the first one is run, and the
                            // loop then starts a new pass without sending any other commands.
                            if (bridgeActions.Length != 0)
                            {
                                // THERE CAN ONLY BE ONE BRIDGE ACTION QUEUED!!
                                var actionId = bridgeActions[0].ActionId;
                                var bridgeCommand = bridgeActions[0].ActionCommand;
                                var bridgeSerialNo = bridgeActions[0].SerialNo;
                                _logger.InfoFormat("Processing bridge action {0} for serial number {1}", actionId, bridgeSerialNo);
                                if (!ProcessAction(new ActionInfo(bridgeCommand, actionId, 0, Convert.ToUInt32(bridgeSerialNo), false)))
                                {
                                    // we didn't succeed. Now delete all other engine actions and move on. There won't!! be an install or other command as the Command Processor will not queue them if we have bridge actions..
                                    _logger.ErrorFormat("Bridge action failed. Action ID {0} for serial number {1}. Deleting all queued actions for batch (count: {2})", actionId, bridgeSerialNo, engineActions.Count);
                                    // On failure, the stored procedure gets the bridge action id
                                    // and the size of this pass, so the queued batch can be
                                    // cleared together.
                                    var bridgeSqlParams = new[] { new SqlParameter("@ActionId", SqlDbType.Int) { Value = actionId }, new SqlParameter("@BatchSize", SqlDbType.Int) { Value = engineActions.Count } };
                                    Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery("dbo.sp_EM_OnFailedBridge", bridgeSqlParams);
                                }
                                continue;
                            }
                            _logger.Error("No bridge actions found to process");
                        }

                        // there will be more than one action queued for different serial numbers, so do them in parallel as we have our own air channels.

                        // build up a dictionary of serial nos to be processed in its own channel
                        var serialNoActionListsSendOut = new Dictionary<int, List<ActionInfo>>();
                        serialNosWithoutGeneralisedCommands.Clear();
                        foreach (var engineAction in engineActions)
                        {
                            _logger.DebugFormat("Looping Engine Actions");
                            // Once a serial number has an action that can't be batched, all of its
                            // later actions in this pass are left in the queue.
                            if ((serialNosWithoutGeneralisedCommands.Count > 0) && (serialNosWithoutGeneralisedCommands.Contains(engineAction.SerialNo)))
                            {
                                // we know this serial no does have something it has to run and be processed singularly before the rest can run.
                                continue;
                            }

                            // any general command? just get it done, else add to dictionary in its own list
                            var actionId = engineAction.ActionId;
                            var commandString = engineAction.ActionCommand;
                            var serialNo = engineAction.SerialNo;

                            _logger.DebugFormat("Engine action command: {0}", commandString);

                            // Generalised commands run at once on this thread, with channel key 0.
                            // They are not batched per device.
                            if (engineAction.IsGeneralisedCommand)
                            {
                                ProcessAction(new ActionInfo(commandString, actionId, 0, Convert.ToUInt32(serialNo), engineAction.IsLongRunning));
                                continue;
                            }

                            ulong channelKey;
                            // An action is batched only if the device's channel can take it now.
                            // Otherwise the device is dropped for this pass.
                            if (CanWeCurrentlyProcessThisActionForBatchProcessing(serialNo, out channelKey))
                            {
                                //rather than do the action, add it to the dictionary list, one for each serial no
                                var ai = new ActionInfo(commandString, actionId, channelKey, Convert.ToUInt32(serialNo), engineAction.IsLongRunning);

                                if (!serialNoActionListsSendOut.ContainsKey(serialNo))
                                {
                                    serialNoActionListsSendOut.Add(serialNo, new List<ActionInfo>());
                                }
                                serialNoActionListsSendOut[serialNo].Add(ai);
                                continue;
                            }

                            //well can't process this due to gx command clash, so lets miss this serial no
                            _logger.InfoFormat("Skipping actionId ({0}) for serialNo {1} as batching processing flag is set.", engineAction.ActionId, engineAction.SerialNo);

                            // Actions already gathered for this serial number are dropped too, so
                            // none of its commands run before the one that blocked batching.
                            if (serialNoActionListsSendOut.ContainsKey(engineAction.SerialNo))
                            {
                                // just tidy up one iteration early 
                                serialNoActionListsSendOut[engineAction.SerialNo].Clear();
                                serialNoActionListsSendOut.Remove(engineAction.SerialNo);
                            }

                            if (!serialNosWithoutGeneralisedCommands.Contains(engineAction.SerialNo))
                            {
                                serialNosWithoutGeneralisedCommands.Add(engineAction.SerialNo);
                                _logger.InfoFormat("Stopped Processing of Serialno {0} as it is has a non batch compatible action. This serialno has been added to toBeSkipped lists, and its other actions will be skipped", engineAction.SerialNo);
                            }
                        }

                        // now process the dictionary in their own respective threads
                        foreach (var serialNoActionList in serialNoActionListsSendOut)
                        {
                            if (serialNoActionList.Value.Count <= 0)
                            {
                                _logger.WarnFormat("Unexpected empty action list in dictionary collection ({0} items)", serialNoActionList.Value.Count);
                            }
                            else if (!AirChannels.Instance[serialNoActionList.Value[0].ChannelKey].Busy)
                            {
                                if (QueueNextActions(serialNoActionList.Value))
                                {
                                    _logger.InfoFormat("Queued {0} actions for serialNo {1} into action executor. Now will wait for thread sleeps and then return remaining for next engine action queue dequeue..", serialNoActionList.Value.Count, serialNoActionList.Key);
                                }
                                else
                                {
                                    _logger.WarnFormat("QueueNextActions failed for batch");
                                }
                            }
                        }

                        // reset the pending updates flag on all Nanos, then set it for the active ones
                        try
                        {
                            // The pending flags are cleared on all Nanos and then set again only
                            // for the active MACs. The lock request on the collection is released
                            // in finally, even if clearing throws.
                            foreach (var nano in Nanos.Instance)
                            {
                                nano.Value.AreUpdatesPending = false;
                            }
                        }
                        finally
                        {
                            Nanos.Instance.ClearLockRequest();
                        }

                        foreach (var activeMac in activeMacs)
                        {
                            // An active MAC may have no Nano loaded, so it is checked before use.
                            if (Nanos.Instance.ContainsKey(activeMac))
                            {
                                Nanos.Instance[activeMac].AreUpdatesPending = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one pass is logged and the loop goes on, so the worker
                        // thread keeps running.
                        _logger.Error("Failed in EngineManagerActionsWorkerParallel action processing - ", ex);
                    }

                    // sleep for the Observation Cycle
                    Thread.Sleep(TimeSpan.FromSeconds(_parallelActionsSleepSecs));
                }
            }
            finally
            {
                _logger.Info("Nano worker thread exited");
            }
        }
        private void StartMessagePump()
        {
            // A second call does nothing while a worker thread exists.
            if (_workerThread == null)
            {
                _logger.Info("START_MESSAGE_PUMP");

                // The registry flag BridgeMode picks which worker loop the thread runs.
                var bridgeMode = RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey("Software\\Zalleren-Access\\Net2\\AirCommsServer\\"), "BridgeMode");
                _workerThread = bridgeMode ? new Thread(EngineManagerActionsWorker) : new Thread(EngineManagerActionsWorkerParallel);
                // As a background thread it does not keep the process alive at exit.
                _workerThread.IsBackground = true;
                _runWorker = true;
                _workerThread.Name = "EngineManagerActionsWorker";
                _workerThread.Start();
            }
        }
        private void StopMessagePump()
        {
            // The flag is cleared before the join so the loop can exit. The join waits at most 20
            // seconds, and the thread reference is then released whether or not the thread has
            // ended.
            _runWorker = false;
            if (_workerThread != null)
            {
                _workerThread.Join(20000);

                _logger.Info("STOP_MESSAGE_PUMP");

                _workerThread = null;
            }
        }
    }
}
