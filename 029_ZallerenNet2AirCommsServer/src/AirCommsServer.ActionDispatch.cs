/*
 * Takes internal air commands and schedules per-channel work for the radio channels. DoAction
 * parses an XML command string, finds the air command node, maps its text to a command code and
 * hands the parsed document to a matching handler, each of which reports whether the command
 * counts as processed. QueueNextActions sends a batch of actions for one channel to the thread
 * pool. Under _parallelActionsSync it tracks a count of parallel batches and a back-off sleep
 * value that grows while the cap keeps being hit. RaiseNet2EventNotificationEvent and
 * HandlerRefreshThrottleTimer share _refreshCounter, so a burst of door-state-synchronisation
 * notifications goes out as one immediately and at most one more when the timer fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using log4net;
using Zalleren.Cryptography;
using Zalleren.Net2.AirCommsServer.Properties;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Language;
using Zalleren.Net2.OccurrenceController;
using Zalleren.Net2.Queues;
using Zalleren.Net2.Utils;
using Timer = System.Threading.Timer;

namespace Zalleren.Net2.AirCommsServer
{
    public partial class AirCommsServer
    {
        #region Private Methods

        /// <summary>
        /// Returns true only when the batch was handed to the thread pool; every refusal or failure
        /// returns false, leaving the caller's list untouched.
        /// </summary>
        private bool QueueNextActions(List<ActionInfo> actionParams)
        {
            try
            {
                if (!actionParams.Any())
                {
                    _logger.Error(Messages.AC_ERROR_NO_ACTION_PARAMETERS);
                    return false;
                }

                // The busy check and the busy flag use only the first entry's channel, so the
                // whole list is treated as one channel's work.
                var channel = actionParams[0].ChannelKey;
                if (AirChannels.Instance[channel].Busy)
                {
                    var serialNumber = EUI64MAC.MacAddressToSerialNumber(channel);
                    _logger.InfoFormat(Messages.AC_CHANNEL_BUSY, actionParams[0].ActionId, serialNumber);
                    return false;
                }

                // The parallel count, the refusal streak and the sleep value are read and changed
                // together under this lock, so they stay consistent with each other.
                lock (_parallelActionsSync)
                {
                    // Each refusal at the cap adds to the streak, and the streak is not reset
                    // while refusals continue. From the tenth refusal in a row onward, every
                    // further refusal adds one delta to the sleep value, clamped to the maximum:
                    // with the streak at 10, 11 and 12 the sleep grows three times unless the
                    // clamp stops it sooner.
                    if (_parallelActionsCount >= _maxParallelActions)
                    {
                        _logger.WarnFormat(Messages.AC_MAXIMUM_THREADS, _maxParallelActions);
                        _parallelActionsFullCount += 1;
                        if (_parallelActionsFullCount >= 10)
                        {
                            _parallelActionsSleepSecs += Convert.ToInt32(Constants.ParallelActionsSleepSecsDelta);
                            if (_parallelActionsSleepSecs > Constants.ParallelActionsSleepSecsMaxValue)
                            {
                                _parallelActionsSleepSecs = Convert.ToInt32(Constants.ParallelActionsSleepSecsMaxValue);
                            }
                        }
                        return false;
                    }
                    // A free slot ends the streak and drops the back-off straight back to the
                    // minimum sleep.
                    _parallelActionsFullCount = 0;
                    if (_parallelActionsSleepSecs != Constants.ParallelActionsSleepSecsMinValue)
                    {
                        _parallelActionsSleepSecs = Convert.ToInt32(Constants.ParallelActionsSleepSecsMinValue);
                    }
                    // The slot is reserved before the channel is flagged and the work is queued,
                    // so the failure path below can give it back.
                    _parallelActionsCount += 1;
                }

                // The channel is flagged busy before queuing, so the worker starts with the flag
                // already set and later calls for this channel are turned away at the busy check.
                AirChannels.Instance[channel].Busy = true;
                if (ThreadPool.QueueUserWorkItem(ProcessActions, actionParams))
                {
                    _logger.InfoFormat(Messages.AC_PROCESSING_ACTION, actionParams[0].ActionId);
                    return true;
                }
                // QueueUserWorkItem returned false, so the reserved slot and the busy flag are
                // rolled back.
                lock (_parallelActionsSync)
                {
                    // The guard keeps the count from going negative if the catch below has already
                    // reset it to zero in the meantime.
                    if (_parallelActionsCount > 0)
                    {
                        _parallelActionsCount -= 1;
                    }
                }
                AirChannels.Instance[channel].Busy = false;
                _logger.InfoFormat(Messages.AC_THREADS_QUEUED_FROM, actionParams[0].ActionId, _parallelActionsCount);
            }
            catch (Exception exception)
            {
                // On any exception the count is reset to zero and every channel, not just this
                // one, is marked not busy, and the method falls through to return false.
                _logger.Error(exception);
                lock (_parallelActionsSync)
                {
                    _parallelActionsCount = 0;
                }
                foreach (var airChannel in AirChannels.Instance.Values)
                {
                    airChannel.Busy = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Notifications of other types are passed straight to subscribers. A
        /// synchronisation-complete notification is sent only when it is the first since
        /// _refreshCounter was last reset; later ones are only counted, for
        /// HandlerRefreshThrottleTimer to send.
        /// </summary>
        private void RaiseNet2EventNotificationEvent(Net2Notification notification)
        {
            if (notification.NotificationType == NOTIFICATION_TYPE.DOOR_STATE_SYNCHRONISATION_COMPLETE)
            {
                _refreshCounter += 1;
                if (_refreshCounter != 1)
                {
                    return;
                }
            }
            // The delegate is copied to a local first, so an unsubscribe between the null check
            // and the call cannot leave it null.
            var handler = Net2EventNotificationEvent;
            if (handler == null)
            {
                return;
            }
            handler(this, new Net2NotificationEventArgs(notification));
        }

        /// <summary>
        /// Timer callback; stateinfo is not used. It sends one catch-up notification when more than
        /// one synchronisation-complete was counted. Example: three raises leave the counter at 3
        /// with one notification already sent; this sends one more and resets to 0. With the
        /// counter at 1 nothing is sent and it stays 1, so the next raise is suppressed until a
        /// later tick.
        /// </summary>
        private void HandlerRefreshThrottleTimer(object stateinfo)
        {
            try
            {
                if (_refreshCounter > 1)
                {
                    var handler = Net2EventNotificationEvent;
                    // The counter is reset even when there is no subscriber, so the next raise is
                    // again sent immediately.
                    _refreshCounter = 0;
                    if (handler != null)
                    {
                        handler(this, new Net2NotificationEventArgs(new Net2Notification(NOTIFICATION_TYPE.DOOR_STATE_SYNCHRONISATION_COMPLETE)));
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions, including any from a subscriber, are logged here rather than leaving
                // the timer callback.
                _logger.Error(Messages.AIR_HANDLER_REFRESHTHROTTLE_ERROR, exception);
            }
        }

        /// <summary>
        /// Returns false for a null or empty string, malformed XML or a command code with no case,
        /// and true for XML without an air command node. Otherwise it returns the handler's result.
        /// Exceptions other than XmlException are not caught here and reach the caller.
        /// </summary>
        private bool DoAction(string xmlCommand)
        {
            var processed = false;
            _logger.Debug(Messages.AIR_PROCESSING_START);

            try
            {
                var xmlCommandDoc = new XmlDocument();
                XmlNode node;


                // A null or empty command is rejected before parsing, so LoadXml never sees it.
                if ((xmlCommand == null) || (String.Empty == xmlCommand))
                {
                    _logger.ErrorFormat(Messages.AIR_PROCESSING_ERROR_EMPTY_COMMAND, xmlCommand);
                    return false;
                }
                // Malformed XML throws XmlException here, which the catch below turns into a false
                // result.
                xmlCommandDoc.LoadXml(xmlCommand);
                node = xmlCommandDoc.SelectSingleNode(Zalleren.Net2.CommsServerUtils.Constants.AIR_COMMAND_XPATH); // AIR_CMD is not a comms server command, but is used internally.
                // One notification instance is built up front and shared by the REINSTATE,
                // DELETENANO, UPDATEFIRMWARE, REBIND and DETECTBRIDGES cases.
                var notification = new Net2Notification(NOTIFICATION_TYPE.DOOR_STATE_SYNCHRONISATION_COMPLETE);
                if (node == null)
                {
                    _logger.InfoFormat(Messages.AIR_PROCESSING_NOT_AIR_CMD, xmlCommand);
                    return true;
                }
                _logger.Info(Messages.AIR_PROCESSING_AIR_CMD);
                // The parsed code is matched against the cases below; a code with no case goes to
                // default and leaves processed false.
                var command = Zalleren.Net2.Utils.StringFunctions.StringToEnum(typeof(VALID_NANO_COMMAND_CODES), node.InnerText);
                _logger.InfoFormat(Messages.AIR_PROCESSING_INFO_VALID_COMMAND, command);
                switch (command)
                {
                    case VALID_NANO_COMMAND_CODES.STARTAIR:
                        Start();
                        processed = true;
                        break;
                    case VALID_NANO_COMMAND_CODES.STOPAIR:
                        Stop();
                        processed = true;
                        break;
                    case VALID_NANO_COMMAND_CODES.OPENDOOR:
                        processed = HandleCommandOpenDoors(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.REINSTATE:
                        processed = HandleCommandReinstate(xmlCommandDoc);
                        // The notification is raised after the handler whatever its result, and it
                        // passes through the _refreshCounter throttle.
                        RaiseNet2EventNotificationEvent(notification);
                        break;
                    case VALID_NANO_COMMAND_CODES.DELETECARDS:
                        processed = HandleDeleteCards(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.DELETECARDONNANO:
                        processed = HandleDeleteCardOnNano(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.DELETEUSERS:
                        processed = HandleDeleteUsers(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.DELETEUSERONNANO:
                        processed = HandleDeleteUserOnNano(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.SETUSERRECORD:
                        processed = HandleSetUserRecord(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.UPDATEUSERONNANO:
                        processed = HandleUpdateUserOnNano(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.ADDNANO:
                        {
                            // Note: method doesn't return a bool, as this facility is no longer supported, and the server truly does not process it.
                            HandleAddNano(xmlCommandDoc);
                            processed = true;
                            break;
                        }
                    case VALID_NANO_COMMAND_CODES.DELETENANO:
                        {
                            processed = HandleDeleteNano(xmlCommandDoc);
                            RaiseNet2EventNotificationEvent(notification);
                            break;
                        }
                    case VALID_NANO_COMMAND_CODES.SETNANOCONFIG:
                        processed = HandleSetNanoConfig(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.ACCESSLEVELMODIFIED:
                        processed = HandleAccessLevelsModified();
                        break;
                    case VALID_NANO_COMMAND_CODES.ACCESSLEVELMODIFIEDONNANO:
                        processed = HandleAccessLevelsModifiedOnNano(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.TIMESLOTMODIFIED:
                        processed = HandleTimeSlotsModified();
                        break;
                    case VALID_NANO_COMMAND_CODES.TIMESLOTMODIFIEDONNANO:
                        processed = HandleTimeSlotsModifiedOnNano(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.SETALARMOUTPUT:
                        processed = HandleSetAlarmOutput(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.SETALARMOUTPUTONNANO:
                        processed = HandleSetAlarmOutputOnNano(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.CLEARALARMOUTPUT:
                        processed = HandleClearAlarmOutput(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.CLEARALARMOUTPUTONNANO:
                        processed = HandleClearAlarmOutputOnNano(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.UPDATEFIRMWARE:
                        processed = HandleUpdateFirmware(xmlCommandDoc);
                        RaiseNet2EventNotificationEvent(notification);
                        break;
                    case VALID_NANO_COMMAND_CODES.UPDATEBRIDGEFIRMWARE:
                        processed = HandleUpdateBridgeFirmware(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.REBIND:
                        processed = HandleRebind(xmlCommandDoc);
                        RaiseNet2EventNotificationEvent(notification);
                        break;
                    case VALID_NANO_COMMAND_CODES.DETECTBRIDGES:
                        processed = HandleDetectBridges();
                        RaiseNet2EventNotificationEvent(notification);
                        break;
                    // These two codes only log a warning and are still reported as processed.
                    case VALID_NANO_COMMAND_CODES.BROADCASTSEARCH:
                        processed = true;
                        _logger.Warn(Messages.AC_DETECT_BRIDGE_IS_NO_LONGER_SUPPORTED);
                        break;
                    case VALID_NANO_COMMAND_CODES.BRIDGESCOMPLETE:
                        processed = true;
                        _logger.Warn(Messages.AC_BridgesCOMPLETE_NOT_SUPPORTED);
                        break;
                    case VALID_NANO_COMMAND_CODES.UPDATEBRIDGEKEY:
                        processed = HandleUpdateBridgeKey(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.UPDATEBRIDGEIP:
                        processed = HandleConfigureBridgeIpSettings(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.CONFIGURE_BANK:
                        processed = HandleConfigureBridge(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.MACADDRESSCHANGED:
                        processed = HandleMacAddressChangedCleanUp(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.UPDATEBANKHOLIDAYS:
                        processed = HandleUpdateBankHolidaysOnAllNanos();
                        break;
                    case VALID_NANO_COMMAND_CODES.UPDATEBANKHOLIDAYSONNANO:
                        processed = HandleUpdateBankHolidaysOnNano(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.UPDATETIMEONNANO:
                        processed = HandleUpdateTimeOnNano(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.NANOMEMORYDUMP:
                        processed = HandleNanoMemoryDump(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.GETEASYPROXDIAGNOSTICS:
                        processed = HandleGetEasyproxDiagnostics(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.SETSECONDARYCHANNELINDEX:
                        processed = HandleSetSecondaryChannelIndex(xmlCommandDoc);
                        break;
                    case VALID_NANO_COMMAND_CODES.ERASEINACTIVEBANK:
                        processed = HandleEraseInactiveBank(xmlCommandDoc);
                        break;
                    // The UNKNOWN code is accepted as processed without any action.
                    case VALID_NANO_COMMAND_CODES.UNKNOWN:
                        processed = true;
                        break;
                    default:
                        // This path leaves processed at false.
                        _logger.ErrorFormat(Messages.AIR_PROCESSING_INFO_UNSUPPORTED_COMMAND, command);
                        break;
                }
            }
            catch (XmlException exception)
            {
                // Both the raw command text and the exception are logged, and the command is
                // reported as not processed.
                _logger.ErrorFormat(Messages.AIR_PROCESSING_ERROR_LOADING_COMMAND, xmlCommand);
                _logger.Error(Messages.AIR_PROCESSING_ERROR_CAUGHT_EXPECTION, exception);
                processed = false;
            }
            _logger.Debug(Messages.AIR_PROCESSING_END);
            return processed;
        }

        /// <summary>
        /// Reads the serial number, the bridge serial number and the bank from the command; if any
        /// node is missing it returns false. When the channel exists, it succeeds only if the
        /// bridge is configured and a firmware update is then initiated. When the channel is
        /// unknown it returns true. Conversion errors and other exceptions are logged and give
        /// false.
        /// </summary>
        private static bool HandleMacAddressChangedCleanUp(XmlNode command)
        {
            var processed = false;
            try
            {
                var serialNode = command.SelectSingleNode(CommonXmlNodes.SERIAL_NUMBER);
                if (serialNode == null)
                {
                    _logger.ErrorFormat(Messages.AIR_PROCESSING_ERROR_LOADING_COMMAND, command.InnerText);
                    return false;
                }
                var bridgeSerialNumberNode = command.SelectSingleNode(CommonXmlNodes.BRIDGE_SERIAL_NUMBER);
                if (bridgeSerialNumberNode == null)
                {
                    _logger.ErrorFormat(Messages.AIR_PROCESSING_ERROR_LOADING_COMMAND, command.InnerText);
                    return false;
                }
                var bankNode = command.SelectSingleNode(AirCommsServerXmlNodes.BANK);
                if (bankNode == null)
                {
                    _logger.ErrorFormat(Messages.AIR_PROCESSING_ERROR_LOADING_COMMAND, command.InnerText);
                    return false;
                }
                // The serial number is turned into the channel's MAC address, which is the key
                // into AirChannels.
                var macAddress = EUI64MAC.SerialNumberToMacAddress(Convert.ToUInt32(serialNode.InnerText));
                // Convert.ToByte throws OverflowException for values above 255, which the catch
                // below turns into false.
                var bridgeSerialNumber = Convert.ToByte(bridgeSerialNumberNode.InnerText);
                var bank = Convert.ToInt32(bankNode.InnerText);
                if (AirChannels.Instance.ContainsKey(macAddress))
                {
                    if (AirChannels.Instance[macAddress].ConfigureBridge(bridgeSerialNumber, bank))
                    {
                        // If configuration succeeds but InitiateFirmwareUpdateIfRequired returns
                        // false, processed stays false.
                        if (AirChannels.Instance[macAddress].InitiateFirmwareUpdateIfRequired())
                        {
                            // The delete query is run with no parameters, so as written it is not
                            // scoped to this serial number.
                            DataProvider.ExecuteNonQuery(UpdateXmlQueue.Constants.DELETE_MAC_ADDRESS_CHANGED_COMMANDS);
                            processed = true;
                        }
                    }
                    else
                    {
                        _logger.InfoFormat(Messages.AC_UNABLE_TO_SEND_COMMAND_NO_BRIDGE, Convert.ToUInt32(serialNode.InnerText));
                    }
                    // This is logged whether or not configuration succeeded.
                    _logger.Info(Messages.AIR_PROCESSING_INFO_FINISHED_PROCESSING_MAC_ADDR_CHANGE_COMMAND_DIRECT);
                }
                else
                {
                    _logger.InfoFormat(Messages.AIR_PROCESSING_CHANNEL_DIRECT_ERROR, macAddress);
                    // An unknown channel is reported as processed, so nothing is retried for it
                    // here.
                    processed = true;
                }
            }
            catch (Exception mainException)
            {
                _logger.Error(Messages.AIR_MULTICAST_MAC_CHANGED_ERROR, mainException);
            }
            return processed;
        }

        /// <summary>
        /// Pushes public holidays from the database to all nanos; it returns true unless that call
        /// throws.
        /// </summary>
        private static bool HandleUpdateBankHolidaysOnAllNanos()
        {
            var processed = true;
            try
            {
                Nanos.Instance.SetPublicHolidaysFromDatabase();
            }
            catch (Exception exception)
            {
                _logger.Error(Zalleren.Net2.OccurrenceController.Resources.COCE_ERROR_PROCESS_BANK_HOLS, exception);
                processed = false;
            }
            return processed;
        }

        /// <summary>
        /// Pushes public holidays to the one nano named by the command. It needs the nano's
        /// processing-command lock and returns false when the serial node is missing, the lock is
        /// refused, the push reports failure or anything throws.
        /// </summary>
        private static bool HandleUpdateBankHolidaysOnNano(XmlNode xmlCommandDoc)
        {
            var processed = true;
            try
            {
                var nanoSerialNumberNode = xmlCommandDoc.SelectSingleNode(AccessControlEngineXmlNodes.NANO_SERIAL_NUMBER);
                if (nanoSerialNumberNode == null)
                {
                    _logger.ErrorFormat(Messages.AIR_PROCESSING_ERROR_LOADING_COMMAND, xmlCommandDoc.InnerText);
                    return false;
                }

                var serialNumber = Convert.ToUInt32(nanoSerialNumberNode.InnerText);
                // The EUI64MAC is built from the serial number so that its Value serves as the
                // Nanos key and its FormattedValue as the logged address.
                var mac = new EUI64MAC { SerialNumber = serialNumber };

                if (Nanos.Instance[mac.Value].RequestProcessingCommandLock())
                {
                    try
                    {
                        if (!Nanos.Instance.SetPublicHolidaysFromDatabase(true, mac))
                        {
                            _logger.WarnFormat(Zalleren.Net2.OccurrenceController.Messages.COCE_WARN_UPDATE_NANO_BANK_HOLS_FAILED, mac.FormattedValue);
                            processed = false;
                        }
                    }
                    finally
                    {
                        // The lock is released in finally, so an exception thrown by the push
                        // still frees it before the outer catch logs it.
                        Nanos.Instance[mac.Value].ClearProcessingCommandLock();
                    }
                }
                else
                {
                    processed = false;
                    _logger.Warn(Zalleren.Net2.OccurrenceController.Resources.COCE_ERROR_UNABLE_TO_PUSH_BANK_HOLS_REQ_LOCK_FAILED);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(Zalleren.Net2.OccurrenceController.Resources.COCE_ERROR_PROCESS_BANK_HOLS, exception);
                processed = false;
            }
            return processed;
        }

        /// <summary>
        /// Checks that the serial number maps to a known nano before indexing Nanos, so an unknown
        /// serial gives a logged warning and false rather than an exception. The result of
        /// UpdateNanoTime is not checked, so the method returns true unless something throws.
        /// </summary>
        private static bool HandleUpdateTimeOnNano(XmlNode xmlCommandDoc)
        {
            var processed = true;
            try
            {
                var nanoSerialNumberNode = xmlCommandDoc.SelectSingleNode(AccessControlEngineXmlNodes.NANO_SERIAL_NUMBER);
                if (nanoSerialNumberNode == null)
                {
                    _logger.ErrorFormat(Messages.AIR_PROCESSING_ERROR_LOADING_COMMAND, xmlCommandDoc.InnerText);
                    return false;
                }

                var serialNumber = Convert.ToUInt32(nanoSerialNumberNode.InnerText);
                var macAddress = EUI64MAC.SerialNumberToMacAddress(serialNumber);

                if (!Nanos.Instance.ContainsKey(macAddress))
                {
                    _logger.WarnFormat(Zalleren.Net2.OccurrenceController.Messages.COCE_WARN_UPDATE_TIME_SERIAL_INVALID, serialNumber);
                    return false;
                }

                Nanos.Instance[macAddress].UpdateNanoTime();
            }
            catch (Exception exception)
            {
                _logger.Error(Zalleren.Net2.OccurrenceController.Resources.COCE_ERROR_UPDATE_TIME, exception);
                processed = false;
            }
            return processed;
        }

        /// <summary>
        /// Returns false only when the bridge serial node is missing; every other path returns
        /// true, including a failed configuration. There is no try/catch, so a serial that is not a
        /// valid UInt32 throws out of DoAction, whose catch handles only XmlException.
        /// </summary>
        private static bool HandleConfigureBridgeIpSettings(XmlNode xmlCommandDoc)
        {
            var serialNode = xmlCommandDoc.SelectSingleNode(AirCommsServerXmlNodes.BRIDGE_SERIAL_NUMBER);
            if (serialNode == null)
            {
                _logger.ErrorFormat(Messages.AIR_PROCESSING_ERROR_LOADING_COMMAND, xmlCommandDoc.InnerText);
                return false;
            }

            var serialNumber = Convert.ToUInt32(serialNode.InnerText);
            var macAddress = EUI64MAC.SerialNumberToMacAddress(serialNumber);

            if (AirChannels.Instance.ContainsKey(macAddress))
            {
                _logger.InfoFormat(Messages.AIR_PROCESSING_BRIDGE_SERIAL_NODE, serialNumber);
                // A false result from ConfigureIpBridgeSettings is logged as a warning but still
                // returns true.
                if (!AirChannels.Instance[macAddress].ConfigureIpBridgeSettings(serialNumber))
                {
                    _logger.WarnFormat(Messages.AIR_PROCESSING_WARN_UPDATE_BRIDGE_IP_INVALID, serialNumber, macAddress);
                    return true;
                }
            }
            else
            {
                _logger.InfoFormat(Messages.AIR_BRIDGE_SERIAL_INVALID_FALLBACK_MSG,serialNumber,macAddress);
                // No channel is bound for this MAC, so configuring it as an unbound bridge is
                // tried first, and success returns at once.
                if (ConfigureUnboundBridge(macAddress))
                {
                    return true;
                }

                // If that fails, the warning is logged only when the latest-queue query for this
                // serial returns exactly 1; the result is true either way.
                if (DataProvider.ExecuteScalar(Constants.XML_QUEUE_SELECT_LATEST, new System.Data.SqlClient.SqlParameter("@SerialNumber", serialNumber)) == 1)
                {
                    _logger.WarnFormat(Messages.AIR_PROCESSING_WARN_UPDATE_BRIDGE_IP_INVALID, serialNumber, macAddress);
                }

                return true;
            }

            // The XmlNode itself is passed to the format, so the log shows whatever its ToString
            // gives, not the command text.
            _logger.InfoFormat(Messages.AIR_COMMAND_HANDLED, xmlCommandDoc);
            return true;
        }
        #endregion
    }
}
