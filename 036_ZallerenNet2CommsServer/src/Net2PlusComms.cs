/*
 * Steps access control units on one TCP comms channel through a firmware update, one unit and one
 * step per call of HandleUpdateACUFirmware, by reading and advancing each unit's
 * FirmwareUpdateMode. IsPrimaryNode picks the units whose serial matches the channel MAC.
 * SetDeviceActiveBank and DeriveFirmwareFileName choose the image that goes out over TFTP, and
 * ReadACUFirmwareVersion confirms the result on a later call. Units on version 14203 go through
 * HandleKnownFaultingFirmware instead. There, a status kept as an application setting and a static
 * set capped at six units let a first group update before the rest, and the stored outcome decides
 * whether the others follow. The class also decides whether a unit needs encrypted comms, from its
 * signature and firmware version.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServer.Exceptions;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.IOBoardInterface;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Per-channel state is only _runningStagedFirmwareUpdate and the retry counter. The staged
    /// set, the two locks and the stored status are static, so every channel instance in the
    /// process shares them.
    /// </summary>
    class Net2PlusComms : TcpComms
    {
        // Firmware version from which encrypted comms are supported (as FtdiComms: 5600 and above).
        private const int MinSupportedEncryptionVersion = 5600;
        // Time given to an ACU to boot after a reset.
        private const int ACU_BOOT_SLEEP_TIME = 5000;

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each value is stored as the four bytes of its int by SetFaultingFirmwareStatus and read
        /// back with BitConverter.ToInt32. Init marks a staged run in progress. Failed makes later
        /// units skip the update and be treated as accepted.
        /// </summary>
        private enum PlusFaultingFirmwareStatus
        {
            Init          = 0,
            Success     = 1,
            Failed       = 2
        }

        /// <summary>
        /// Serialises reads and writes of the stored faulting-firmware status across all channel
        /// instances.
        /// </summary>
        private static object _faultingFirmwareStatusObjectLock = new object();
        /// <summary>
        /// Guards the check-then-add on _stagedUpdateControlUnits, so the count test, the first
        /// Init write and TryAdd are decided by one channel at a time.
        /// </summary>
        private static object _stagedMasterObjectLock = new object();
        /// <summary>
        /// Takes the first three characters of "14203", giving "142". It is used only in log text
        /// and in the setting name below.
        /// </summary>
        private static readonly string _verPrefix = 14203.ToString(CultureInfo.InvariantCulture).Substring(0, 3);
        /// <summary>
        /// Gives "FaultingFirmware_142_Status", the setting name read and written under the "Comms"
        /// section.
        /// </summary>
        private static readonly string _faultingFirmwareSettingName = "FaultingFirmware_" + _verPrefix + "_Status";
        /// <summary>
        /// Keyed by ACU address. Units are added only while fewer than six are held, checked under
        /// _stagedMasterObjectLock. A unit is removed when it reaches SETTING_ACCESS_MODE_REQUEST,
        /// or SETTING_ACCESS_MODE_COMPLETE with status Init.
        /// </summary>
        private static readonly ConcurrentDictionary<uint, ACU> _stagedUpdateControlUnits = new ConcurrentDictionary<uint, ACU>();
        /// <summary>
        /// Set when this channel's unit joins the staged set. While set, a TFTP failure, a version
        /// mismatch or the UPDATING_FIRMWARE step goes through SETTING_ACCESS_MODE_REQUEST. It is
        /// cleared when that path or the complete path finds status Init.
        /// </summary>
        private bool _runningStagedFirmwareUpdate;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">Comms channel id.</param>
        public Net2PlusComms(uint id) : base(id)
        {
            _logger.InfoFormat("Net2PlusComms channel: {0}", id);
        }

        /// <summary>
        /// Counts version mismatches after an update. It is an instance field, so every unit this
        /// channel handles shares the count. It resets to 0 when it gives up on a unit.
        /// </summary>
        private int _PrimaryFirmwareUpdateAttempts;

        /// <summary>
        /// Runs after a new version is confirmed. It marks the unit accessible, then rewrites the
        /// unit's ACU row: it clears grouping, lockdown and shunt flags, sets it online and
        /// present, and copies alarm, LED and multizone options from Settings.
        /// </summary>
        private static void PostFirmwareUpdateDbRefresh(ACU acu)
        {
            _logger.InfoFormat("Post DB refresh for ACU:{0}", acu.Address);
            acu.SetAccessible();
            // LED_to_hide is LEDStyle formatted as a number twice, followed by "1" when HideLED is
            // true and "0" otherwise. For example, LEDStyle 2 with HideLED true gives '221'.
            DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, "UPDATE ACU SET acc_group_code = NULL, Is_converted = 0, Is_Online = 1, Is_present = 1, Alarm_integrated = {1}, LED_to_hide = '{2}', Reset_anti_passback = 0, Self_integrated = 0, Multizone_alarms = {3}, Lockdown_status = 0, Shunted = 0 WHERE ACU_ID = {0};",
                                                              acu.Address,
                                                              Settings.IsAlarmIntegrated,
                                                              (Settings.LEDStyle.ToString("d", CultureInfo.InvariantCulture) +
                                                              Settings.LEDStyle.ToString("d", CultureInfo.InvariantCulture)) +
                                                              ((Settings.HideLED == true) ? "1" : "0"),
                                                              Settings.IsMultizoneAlarmsEnabled
                                                                  ));
        }


        /// <summary>
        /// Update the firmware of all untagged ACUs as specified in AssociatedACUs.
        /// </summary>
        /// <param name="lastUpdatedACUAddress">[out] The last ACU that was just updated.</param>
        /// <param name="associatedACUs">List of ACUs with same MAC address.</param>
        /// <param name="commsChannelType">The connection type of the comms channel.</param>
        /// <returns>The next action that the ComsChannelServer should perform.</returns>
        protected override CommsChannelStatus HandleUpdateACUFirmware(ref uint lastUpdatedACUAddress, ACUs associatedACUs,
            CommsChannelType commsChannelType)
        {
            FirmwareUpdateFile firmwareUpdateFile = null;
            // Returned unchanged when no step closes the channel or completes an update.
            var commsChannelStatus = CommsChannelStatus.CONNECT;
            // Together with the next flag, decides in the outer finally whether the base update
            // runs. This one becomes true only when the loop stops at a primary unit that needs no
            // step.
            var deviceStateCheckResult   = false;
            // Becomes true once a primary unit with a revision is found whose mode is anything
            // other than SUCCESSFULLY_UPDATED.
            var deviceAccessModeSetResult = false;
            try
            {
                try
                {
                    // Stays 0 unless a unit is chosen for a step. A 0 handed back means no unit
                    // was worked on, which the outer finally relies on.
                    uint nextACUToBeUpdated = 0;
                    //Shutdown polling and block any requests being sent by dll control part.
                    DisablePolling();

                    //loop through each ACU on this comms channel to see if it needs updating.
                    foreach (ACU nextACUInChannel in AssociatedACUs.Values)
                    {                    
                        // Only the unit whose serial, written as hex, matches the channel MAC is
                        // handled. Every other unit is skipped.
                        if (!IsPrimaryNode(nextACUInChannel.Address, _portSettings.MACAddress))
                        {
                            _logger.InfoFormat("Secondary Node - Next ACU:{0}", nextACUInChannel.Address);
                            continue;
                        }
                        // Units without a revision are skipped, because SetDeviceActiveBank and
                        // DeriveFirmwareFileName both choose their work by revision.
                        if (!nextACUInChannel.Revision.HasValue)
                        {
                            _logger.InfoFormat("Secondary Node - Next ACU:{0}", nextACUInChannel.Address);
                            continue;
                        }

                        // Built for every unit that gets this far, but only queued when a push
                        // starts or a new version is confirmed.
                        var eventLog = new Net2Notification(NOTIFICATION_TYPE.FIRMWARE_UPDATE)
                        {
                            EventDateTime = DateTime.Now,
                            Addrs = nextACUInChannel.Address,
                            CommsChannelID = ID
                        };

                        // The update file for this device signature. It supplies the version for
                        // comparison and the S-records sent in ACU_WAIT_READY_MODE.
                        firmwareUpdateFile = CommsChannel.FirmwareFiles[nextACUInChannel.Signature];

                        // A unit in SUCCESSFULLY_UPDATED is never stepped here. Otherwise a
                        // pending FIRMWARE_UPDATE_REQUIRED forces a step. Without it, the unit is
                        // stepped in every mode except ACCEPTED_FIRMWARE.
                        var doUpdateForNextACU = false;
                        if (nextACUInChannel.FirmwareUpdateMode != FirmwareUpdateMode.SUCCESSFULLY_UPDATED)
                        {
                            deviceAccessModeSetResult = true;
                            if (nextACUInChannel.FirmwareUpdatePending == FirmwareUpdateRequiredMode.FIRMWARE_UPDATE_REQUIRED)
                            {
                                doUpdateForNextACU = true;
                            }
                            else
                            {
                                eventLog.UpdateVersion = firmwareUpdateFile.GetUpdateVersion();
                                doUpdateForNextACU = nextACUInChannel.FirmwareUpdateMode != FirmwareUpdateMode.ACCEPTED_FIRMWARE;
                            }
                        }
                        // Uses break, not continue: the first primary unit needing nothing ends
                        // the loop, so later units are not examined on this call.
                        if (!doUpdateForNextACU)
                        {
                            _logger.InfoFormat("ACU:{0} Updateless", nextACUInChannel.Address);
                            deviceStateCheckResult = true;
                            break;
                        }
                        
                        nextACUToBeUpdated = nextACUInChannel.Address;

                        // Each case does one step of the update and sets the mode the next call
                        // will act on. A case that leaves the mode unchanged repeats the step next
                        // time.
                        switch (nextACUInChannel.FirmwareUpdateMode)
                        {
                            // These modes need no action on this pass.
                            case FirmwareUpdateMode.ACCEPTED_FIRMWARE:
                            case FirmwareUpdateMode.SUCCESSFULLY_UPDATED:
                            case FirmwareUpdateMode.ACU_START_UPDATE_MODE_REQUEST_SENT:
                            case FirmwareUpdateMode.UPDATED_FIRMWARE:
                                break;

                            case FirmwareUpdateMode.ACU_START_UPDATE_MODE:
                            {
                                var waits = 0;
                                // Re-checks every 3 seconds. If the batch limit is still reached
                                // when waits hits 10 (after 10 sleeps, about 30 seconds), the
                                // channel is closed and this call ends with DISCONNECT.
                                while (MiscFunctions.IsUpdateBatchSizeReached())
                                {
                                    if (waits == 0)
                                        _logger.InfoFormat("CC:[{0}] Firmware batch size reached wait 3 seconds", ID);
                                    if (waits == 10)
                                    {
                                        _logger.InfoFormat("CC:[{0}] Firmware batch size not reached after 10 waits",
                                            ID);
                                        commsChannelStatus = CommsChannelStatus.DISCONNECT;
                                        CloseChannel();
                                        break;
                                    }

                                    App.SafeSleep(3000);
                                    waits += 1;
                                }

                                // Leaves the mode at ACU_START_UPDATE_MODE, so the next call waits
                                // for a batch slot again.
                                if (commsChannelStatus == CommsChannelStatus.DISCONNECT)
                                {
                                    break;
                                }
                                
                                // Must be set before HandleKnownFaultingFirmware, which acts on
                                // REQUEST_SENT to decide whether this unit joins the staged run.
                                nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.ACU_START_UPDATE_MODE_REQUEST_SENT;
                                _eventNotificationPipe.AddNotification(eventLog);

                                // True means the staged logic has already reset or accepted the
                                // unit, so nothing is pushed.
                                if (HandleKnownFaultingFirmware(nextACUInChannel))
                                {
                                    break;
                                }

                                // Reads the bootloader revision into ActiveBank first, because
                                // DeriveFirmwareFileName picks the file by that bank.
                                SetDeviceActiveBank(nextACUInChannel);
                                DoPoll();
                                
                                // Returns an empty string when the revision and bank match no
                                // known file.
                                var fileToUpdate = DeriveFirmwareFileName(nextACUInChannel);
                                
                                if (nextACUInChannel.ActiveBank > 0)
                                {
                                    _logger.InfoFormat("Update ACU {0} in upper bank {1} with file {2}", nextACUInChannel.Address, nextACUInChannel.ActiveBank, fileToUpdate);
                                }
                                // Sends the file to the channel's remote address, using only the
                                // file name as the remote name.
                                var tftpClient = new TFTPClient(_portSettings.RemoteAddress);
                                try
                                {
                                    tftpClient.Put(Path.GetFileName(fileToUpdate), fileToUpdate);
                                }
                                catch (Exception e)
                                {
                                    // In a staged run, a failed push goes to
                                    // SETTING_ACCESS_MODE_REQUEST. With a stored status this puts
                                    // the unit in ERROR_MODE, and records Failed if the status was
                                    // Init. Outside a staged run, the error is logged and the
                                    // steps go on as if the push had succeeded.
                                    if (_runningStagedFirmwareUpdate)
                                    {
                                        nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.SETTING_ACCESS_MODE_REQUEST;
                                        HandleKnownFaultingFirmware(nextACUInChannel);
                                        break;
                                    }

                                    _logger.ErrorFormat("ACU {0}, Error while putting firmware: {1}", nextACUInChannel.Address, e);
                                }
                                
                                // After the push the channel is closed and the unit marked offline
                                // so it can reboot. The next call reconnects and sends the accept
                                // message.
                                nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.ACU_WAIT_ACCEPT_FIRMWARE_MODE;
                                
                                commsChannelStatus = CommsChannelStatus.DISCONNECT;
                                CloseChannel();

                                nextACUInChannel.ForceOnlineStatus(false);

                                //Allow the acu some time to boot.
                                App.SafeSleep(ACU_BOOT_SLEEP_TIME);

                                break;
                            }


                            case FirmwareUpdateMode.FIRMWARE_VERSION_REQUEST:
                                _logger.InfoFormat("CC:[{0}] Sending device state/version request acu {1}", ID, nextACUInChannel.Address);
                                // A return of 0 is treated as no reply and handled after this
                                // block.
                                var version = ReadACUFirmwareVersion(nextACUInChannel.Address, FirmwareMsgSendAttempts, PauseBetweenReadAttemptsFwUpdate);
                                if (version != 0 && nextACUInChannel.Revision.HasValue)
                                {
                                    // A version that still differs from the file counts as a
                                    // failed attempt.
                                    if (firmwareUpdateFile.IsFirmwareVersionDifferent(version))
                                    {
                                        if (_runningStagedFirmwareUpdate)
                                        {
                                            nextACUInChannel.FirmwareUpdateMode =
                                                FirmwareUpdateMode.SETTING_ACCESS_MODE_REQUEST;
                                            // With a stored status, the access-mode request has
                                            // already put the unit in ERROR_MODE. With no status
                                            // it returns false, and the retry count below applies.
                                            if (HandleKnownFaultingFirmware(nextACUInChannel))
                                            {
                                                break;
                                            }
                                        }

                                        // Counter 0 to 5 re-marks the unit and increments, giving
                                        // six retries. On the seventh mismatch the counter is 6,
                                        // and the unit goes to ERROR_MODE with no update pending.
                                        if (_PrimaryFirmwareUpdateAttempts >= 6)
                                        {
                                            _logger.InfoFormat("CC: ACU:{0}, Setting firmware as non updatable",
                                                nextACUInChannel.Address);
                                            _PrimaryFirmwareUpdateAttempts = 0;
                                            nextACUInChannel.FirmwareUpdateMode =
                                                FirmwareUpdateMode.ERROR_MODE;
                                            nextACUInChannel.FirmwareUpdatePending =
                                                FirmwareUpdateRequiredMode.FIRMWARE_NOT_REQUIRED;
                                        }
                                        else
                                        {
                                            _logger.InfoFormat("CC: ACU:{0}, Primary after retries:{1}",
                                                nextACUInChannel.Address, _PrimaryFirmwareUpdateAttempts);
                                            _PrimaryFirmwareUpdateAttempts++;
                                            nextACUInChannel.FirmwareUpdateMode =
                                                FirmwareUpdateMode.SUCCESSFULLY_UPDATED;
                                            nextACUInChannel.FirmwareUpdatePending =
                                                FirmwareUpdateRequiredMode.FIRMWARE_UPDATE_REQUIRED;
                                        }


                                        commsChannelStatus = CommsChannelStatus.DISCONNECT;
                                        CloseChannel();
                                        break;
                                    }

                                    // A matching version in a staged run removes the unit from the
                                    // staged set and clears the flag, when the stored status is
                                    // still Init.
                                    if (_runningStagedFirmwareUpdate)
                                    {
                                        nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.SETTING_ACCESS_MODE_COMPLETE;
                                        HandleKnownFaultingFirmware(nextACUInChannel);
                                    }
                                    
                                    //Device is now running updated firmware.
                                    nextACUInChannel.Version       = version;
                                    ACUDAO.UpdateDatabaseRecord(nextACUInChannel);
                                    nextACUInChannel.ForceOnlineStatus(true); //ensure acu is marked online.

                                    //Reset polling parameters to the correct values after a fw update.
                                    SetPollingConfig(nextACUInChannel.Address,
                                        nextACUInChannel.PollingSlot);
                                    var notice = new Net2Event(nextACUInChannel.Address)
                                    {
                                        EventType = Net2EventTypes.FIRMWARE_VERSION_UPDATE
                                    };
                                    // A failed event write is only logged; the update still counts
                                    // as complete.
                                    if (!Net2EventDAO.WriteEventToDB(notice))
                                    {
                                        _logger.Error("Network 2 DB not updated with firmware version update");
                                    }

                                    eventLog.NotificationType = NOTIFICATION_TYPE.FIRMWARE_UPDATE;
                                    _eventNotificationPipe.AddNotification(eventLog);
                                    PostFirmwareUpdateDbRefresh(nextACUInChannel);

                                    // ACCEPTED_FIRMWARE with no update pending makes the decision
                                    // above skip this unit on later calls.
                                    commsChannelStatus = CommsChannelStatus.FIRMWARE_COMPLETE;
                                    nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.ACCEPTED_FIRMWARE; 
                                    nextACUInChannel.FirmwareUpdatePending = FirmwareUpdateRequiredMode.FIRMWARE_NOT_REQUIRED;
                                    break;
                                }

                                // No version reply: the unit is re-marked as needing an update and
                                // the channel is closed.
                                _logger.InfoFormat("CC: ACU:{0}, channel:{1}, firmware version request, recv NULL, keep retrying", nextACUInChannel.Address, ID);
                                nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.SUCCESSFULLY_UPDATED;
                                nextACUInChannel.FirmwareUpdatePending = FirmwareUpdateRequiredMode.FIRMWARE_UPDATE_REQUIRED;
                                commsChannelStatus = CommsChannelStatus.DISCONNECT;
                                CloseChannel();

                                break;


                            case FirmwareUpdateMode.ACU_WAIT_READY_MODE:
                            {
                                try
                                {
                                    // Sends the update records. Success moves the unit to
                                    // UPDATING_FIRMWARE.
                                    SendSRecords(firmwareUpdateFile,
                                        nextACUInChannel, FirmwareMsgSendAttempts);
                                    nextACUInChannel.FirmwareUpdateMode =
                                        FirmwareUpdateMode.UPDATING_FIRMWARE;
                                }
                                catch (FirmwareUpdateException ex)
                                {
                                    //legacy encryption bootloader does not support the combined messages so
                                    //try to put the ACU into update mode with the previous send messages
                                    var tryCount = 3;
                                    // Returns the tries left. A value above 0 means the unit
                                    // entered update mode and the records are sent again. 0 puts
                                    // the unit in ERROR_MODE.
                                    tryCount = PutAcuIntoFirwareUpdateMode(nextACUInChannel, tryCount);

                                    if (tryCount > 0)
                                    {
                                        // try to send firmware records once the acu has been put into update mode
                                        SendSRecords(firmwareUpdateFile,
                                            nextACUInChannel, FirmwareMsgSendAttempts);
                                        nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.UPDATING_FIRMWARE;
                                    }
                                    else
                                    {
                                        _logger.WarnFormat("CC:[{0}] Update failed: {1}", ID, ex);
                                        nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                                    }
                                }
                                catch (Exception e)
                                {
                                    _logger.ErrorFormat("Unknown error on this channel: {0}", e);
                                    CloseChannel();
                                }

                                break;
                            }

                            // Both modes send the same firmware message with a retry count of 5
                            // and wait in ACU_WAIT_ACCEPT_FIRMWARE_MODE until something else
                            // changes the mode.
                            case FirmwareUpdateMode.ACU_DEVICE_READY_REQUEST:
                            case FirmwareUpdateMode.ACU_WAIT_ACCEPT_FIRMWARE_MODE:
                                var firmwareMsgToSend = new Net2FirmwareMessage(Net2FirmwareMessageType.INTERSECTOR_CAT)
                                {
                                    RequestedRetryCount = 5
                                };
                                SendFirmwareMessage(firmwareMsgToSend, FirmwareMsgSendAttempts);
                                nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.ACU_WAIT_ACCEPT_FIRMWARE_MODE;
                                break;

                            case FirmwareUpdateMode.UPDATING_FIRMWARE:
                                // In a staged run this step takes the access-mode request path
                                // rather than a version check. With a stored status that puts the
                                // unit in ERROR_MODE, and records Failed if the status was Init.
                                if (_runningStagedFirmwareUpdate)
                                {
                                    nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.SETTING_ACCESS_MODE_REQUEST;
                                    HandleKnownFaultingFirmware(nextACUInChannel);
                                    break;
                                }
                                
                                // Outside a staged run, the next call reads the unit's version to
                                // confirm the update.
                                nextACUInChannel.FirmwareUpdateMode = FirmwareUpdateMode.FIRMWARE_VERSION_REQUEST;
                                break;

                            default:
                                // Any mode not listed above throws. The finally blocks still run:
                                // they re-enable polling and log.
                                throw new ArgumentOutOfRangeException();
                        }

                        //Only do one acu at a time.
                        break;
                    }

                    // Only reached without an exception. Otherwise the caller's value stays as
                    // passed in.
                    lastUpdatedACUAddress = nextACUToBeUpdated;

                }
                finally
                {
                    // Polling is turned back on only while _stream is non-null.
                    if (_stream != null)
                    {
                        EnablePolling();
                    }
                }
            }
            finally
            {
                var message = $"Disable Acu Access Mode: [{deviceStateCheckResult}, {deviceAccessModeSetResult}], last acu '{lastUpdatedACUAddress}'";
                Console.WriteLine(message);
                _logger.Info(message);
                // The base update runs only when the loop stopped at a unit needing nothing, a
                // unit outside SUCCESSFULLY_UPDATED was seen, and no unit address was handed back.
                // Its result replaces the status, and the request flag is cleared.
                if (deviceStateCheckResult && deviceAccessModeSetResult && lastUpdatedACUAddress == 0)
                {
                    commsChannelStatus = base.HandleUpdateACUFirmware(ref lastUpdatedACUAddress, associatedACUs, commsChannelType);
                    _firmwareUpdateRequested = false;
                }
            }
            
            return commsChannelStatus;
        }

        /// <summary>
        /// Only revisions 2 and 3 are queried. Any other revision, or none, leaves ActiveBank
        /// unchanged. If the device info reply cannot be parsed, ActiveBank also stays as it was.
        /// </summary>
        private void SetDeviceActiveBank(ACU acu)
        {
            switch (acu.Revision)
            {
                case 2: //PlusV2 type PCBs and CP3Plus
                case 3: //Net2Plus
                    break;
                default:
                    return;
            }

            var request = new Net2Message()
            {
                Address = acu.Address,
                FunctionCode = FunctionCodes.REQUEST_DEVICE_INFO,
                Data = null
            };

            var response = SendMessage(request);

            var deviceDetail = new DeviceDetail();
            if (deviceDetail.ExtractDetailFromMessage(response))
            {
                // The bank value is derived from the reported bootloader version.
                // DeriveFirmwareFileName compares it with the MK1 and MK2 bootloader types.
                acu.ActiveBank = deviceDetail.GetRevision(deviceDetail.DeviceInfo.BootloaderVersion);
            }
        }
        /// <summary>
        /// If the ACU has responded to a firmware update request, the ACUs firmware version will be changed
        /// If acus reply to firmware requests but they have different firmware version, ensure it gets updated.
        /// </summary>
        /// <param name="acu">The acu information.</param>
        /// <param name="acuHasResponded">True if it has correctly responded.</param>
        /// <param name="firmwareUpdateFile">The firmware version of the file in comms servers folder.</param>
        protected override void MarkForUpdateIfRequired(ACU acu, bool acuHasResponded, FirmwareUpdateFile firmwareUpdateFile)
        {
            // A unit that has responded, differs from the file and is not ACCEPTED_FIRMWARE is
            // marked as needing an update. Any other unit that has responded is marked as not
            // needing one and made accessible. A unit with no response is left unchanged.
            var bMustUpdate = firmwareUpdateFile.IsFirmwareVersionDifferent(acu.Version);
            _logger.InfoFormat(
                "CC:ACU:{0}, MarkForUpdateIfRequired acu version:{1}, MustUpdate:{2}",
                acu.Address, acu.Version, bMustUpdate);
            if (acuHasResponded && bMustUpdate && acu.FirmwareUpdateMode != FirmwareUpdateMode.ACCEPTED_FIRMWARE)
            {
                acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.FIRMWARE_UPDATE_REQUIRED;
                return;
            }

            if (acuHasResponded)
            {
                acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.FIRMWARE_NOT_REQUIRED;
                acu.SetAccessible();
            }
        }
        
        /// <summary>
        /// Get the known faulting firmware status.
        /// </summary>
        /// <returns>Known faulting firmware status.</returns>
        private static byte[] GetFaultingFirmwareStatus()
        {
            // Callers treat a null result as no status stored yet.
            lock (_faultingFirmwareStatusObjectLock)
            {
                return DataProvider.GetApplicationSetting("Comms", _faultingFirmwareSettingName, string.Empty);
            }
        }

        /// <summary>
        /// Set known faulting firmware status.
        /// </summary>
        /// <param name="status">Faulting firmware status to set.</param>
        private static void SetFaultingFirmwareStatus(PlusFaultingFirmwareStatus status)
        {
            lock (_faultingFirmwareStatusObjectLock)
            {
                // Stored as four bytes in BitConverter's platform byte order, which is the order
                // GetFaultingFirmwareStatus's callers read back with ToInt32.
                var value = BitConverter.GetBytes((int) status);
                DataProvider.SaveApplicationSetting("Comms", _faultingFirmwareSettingName, string.Empty, value);
            }
        }

        /// <summary>
        /// Handle the known faulting firmware.
        /// </summary>
        /// <param name="acu">Control unit.</param>
        /// <returns>True if event occurred.</returns>
        private bool HandleKnownFaultingFirmware(ACU acu)
        {
            // Acts only on units on version 14203, and only by their current mode. A true result
            // tells the caller to stop this step, because the unit's mode and pending flag have
            // already been set here.
            if (acu.Version != 14203)
            {
                return false;
            }

            var status = GetFaultingFirmwareStatus();
            switch (acu.FirmwareUpdateMode)
            {
                case FirmwareUpdateMode.ACU_START_UPDATE_MODE_REQUEST_SENT:
                {
                    if (status == null)
                    {
                        // Only the first unit, found while the staged set is empty, writes the
                        // Init status; the lock keeps two channels from both doing so. A unit
                        // that finds the set already holding units joins the staged run the
                        // first one started, as Init.
                        lock (_stagedMasterObjectLock)
                        {
                            if (_stagedUpdateControlUnits.Count == 0)
                            {
                                SetFaultingFirmwareStatus(PlusFaultingFirmwareStatus.Init);
                                status = BitConverter.GetBytes((int) PlusFaultingFirmwareStatus.Init);
                                _logger.InfoFormat("[{0}] Upload firmware to all ACU's that have version 5.4.6.5 first", _verPrefix);
                            }
                        }
                    }

                    // Status Init, or still null because a run already holds units, lets the unit
                    // join. Up to six units join, each once. A seventh unit, or an address already
                    // held, is reset so it is picked up on a later call.
                    if (status == null || BitConverter.ToInt32(status, 0) == (int) PlusFaultingFirmwareStatus.Init)
                    {
                        lock (_stagedMasterObjectLock)
                        {
                            if (_stagedUpdateControlUnits.Count < 6)
                            {
                                if (_stagedUpdateControlUnits.TryAdd(acu.Address, acu))
                                {
                                    _runningStagedFirmwareUpdate = true;
                                    _logger.InfoFormat("Staged update of ACU:{0} because of firmware: {1}", acu.Address, _verPrefix);
                                    return false;
                                }
                            }
                        }
                        
                        acu.FirmwareUpdateMode = FirmwareUpdateMode.SUCCESSFULLY_UPDATED;
                        acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.FIRMWARE_UPDATE_REQUIRED;
                        _logger.InfoFormat("[{0}] ACU:{1} resetting in upper bank to update again later", _verPrefix, acu.Address);
                        return true;
                    }

                    // Failed means the staged units did not take the update, so this unit is
                    // accepted as it is. Any other value falls through and returns false, so the
                    // push goes ahead.
                    if (BitConverter.ToInt32(status, 0) == (int) PlusFaultingFirmwareStatus.Failed)
                    {
                        acu.FirmwareUpdateMode = FirmwareUpdateMode.ACCEPTED_FIRMWARE;
                        acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.FIRMWARE_NOT_REQUIRED;
                        _logger.InfoFormat("[{0}] ACU:{1} firmware update not required", _verPrefix, acu.Address);
                        return true;
                    }

                    break;
                }
                case FirmwareUpdateMode.ACU_WAIT_ACCEPT_FIRMWARE_MODE:
                {
                    if (status == null)
                    {
                        return false;
                    }

                    // Init and Success let the accept step continue. Failed marks the unit
                    // accepted with no update. Any other stored value throws.
                    var mode = BitConverter.ToInt32(status, 0);
                    switch (mode)
                    {
                        case (int) PlusFaultingFirmwareStatus.Init:
                        case (int) PlusFaultingFirmwareStatus.Success:
                            return false;
                        case (int) PlusFaultingFirmwareStatus.Failed:
                            _logger.InfoFormat("[{0}] Setting ACU:{1} firmware update not required", _verPrefix, acu.Address);
                            acu.FirmwareUpdateMode = FirmwareUpdateMode.ACCEPTED_FIRMWARE;
                            acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.FIRMWARE_NOT_REQUIRED;
                            return true;
                        default:
                            _logger.InfoFormat("[{0}] Unknown mode for verion 14201", _verPrefix);
                            throw new ArgumentOutOfRangeException();
                    }
                }
                
                case FirmwareUpdateMode.SETTING_ACCESS_MODE_REQUEST:
                {
                    // With no stored status, nothing is recorded and the caller carries on.
                    if (status == null)
                    {
                        return false;
                    }

                    // Only the first failure seen while the run is Init records Failed. Later
                    // callers find Failed and just put their unit in ERROR_MODE.
                    if (BitConverter.ToInt32(status, 0) == (int) PlusFaultingFirmwareStatus.Init)
                    {
                        SetFaultingFirmwareStatus(PlusFaultingFirmwareStatus.Failed);
                        _logger.InfoFormat("[{0}] Setting ACU:{1} resetting to upper bank to update", _verPrefix, acu.Address);
                        _runningStagedFirmwareUpdate = false;
                    }

                    acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                    acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.FIRMWARE_NOT_REQUIRED;

                    // The unit leaves the staged set whatever the status, freeing a place in it.
                    _stagedUpdateControlUnits.TryRemove(acu.Address, out _);
                    return true;
                }
                
                case FirmwareUpdateMode.SETTING_ACCESS_MODE_COMPLETE:
                {
                    // A confirmed version while the run is Init removes the unit and ends this
                    // channel's staged run. The stored status itself is not changed here.
                    if (status != null && BitConverter.ToInt32(status, 0) == (int) PlusFaultingFirmwareStatus.Init)
                    {
                        _logger.InfoFormat("[{0}] Setting ACU:{1} failed", _verPrefix, acu.Address);
                        _stagedUpdateControlUnits.TryRemove(acu.Address, out _);
                        _runningStagedFirmwareUpdate = false;
                    }
                    return false;
                }
            }

            // Reached for Success at REQUEST_SENT and for modes not listed, which leave the unit
            // untouched.
            return false;
        }

        /// <summary>
        /// Check to see if the channel is primary.
        /// </summary>
        public static bool IsPrimaryNode(uint serialNumber, string channelMac)
        {
            var isPrimary = false;

            // The serial becomes an eight-digit hex string. For example, 1193046 gives
            // "0x00123456", which is then compared with the channel MAC after both pass through
            // MACAddress.CheckAndStrip.
            var acumacaddr = $"0x{serialNumber.ToString("X8", CultureInfo.InvariantCulture)}";
            isPrimary = MACAddress.CheckAndStrip(channelMac).Equals(MACAddress.CheckAndStrip(acumacaddr));
            _logger.InfoFormat("Acu Serial={0}, Primary={1}", serialNumber, isPrimary);

            return isPrimary;
        }

        /// <summary>
        /// Derive the firmware file name to use based upon bootloader and target version.
        /// </summary>
        /// <param name="target">Control unit.</param>
        private string DeriveFirmwareFileName(ACU target)
        {
            var updateFile = "";
            // The image folder is FirmwareUpdate under the SourcePath value read from the
            // service's registry key.
            var key   = RegistryFunctions.GetRegistryKey(@"Software\Zalleren\Net2\n2ce_service");
            var baseFilename = RegistryFunctions.ReadStringFromRegistry(key, "SourcePath") + @"\FirmwareUpdate\";
            var revisionNumber = target.Revision;

            // Revision 1 uses one file whatever the bank. Revisions 2 and 3 pick a file by bank,
            // MK2 or MK1. Any other bank or revision leaves updateFile empty.
            switch (revisionNumber)
            {
                case 1: //Net2+ PCBs
                    updateFile = "AcuV2hex_Update.src";
                    break;
                case 2: //PlusV2 type PCBs and CP3Plus
                    switch (target.ActiveBank)
                    {
                        case (int) AcuBootloaderTypes.MK2:
                            updateFile = String.Format("AcuBL4MkII_update.EBUP");
                            break;
                        case (int) AcuBootloaderTypes.MK1: //or FEK
                            updateFile = String.Format("AcuBL4Mk1_update.EBUP");
                            break;
                    }
                    break;
                case 3: //Net2Plus
                    switch (target.ActiveBank)
                    {
                        case (int) AcuBootloaderTypes.MK2:
                            updateFile = String.Format("AcuBL6MkII_update.EBUP");
                            break;
                        case (int) AcuBootloaderTypes.MK1: //or FEK
                            updateFile = String.Format("AcuBL6Mk1_update.EBUP");
                            break;
                    }
                    break;
                default:
                    _logger.WarnFormat("Unsupported Firmware File. Revision: '{0}' on ACU:{1}",
                        target.ActiveBank, target.Address);
                    break;
            }

            // An empty name is returned unchanged, without the folder, when no file matched.
            if (updateFile.Length <= 0)
            {
                return updateFile;
            }

            return string.Format("{0}\\{1}", baseFilename, updateFile);
        }

        /// <summary>
        /// Check to see if device is an encrypted device and if the firmware supports it
        /// </summary>
        /// <param name="acu">The device to check</param>
        /// <returns>Returns if device should be encrypted</returns>
        protected override bool IsEncryptionRequiredByDevice(ACU acu)
        {
            // Signatures ending in Enabled always use encryption. JuniorEva2, SEva2 and SucPegasus
            // use it only when their firmware version is high enough. Any other signature is
            // logged and gets no encryption.
            switch (acu.Signature)
            {
                case DeviceSignatureEnum.SEva2Enabled:
                case DeviceSignatureEnum.CompactSEva2Enabled:
                case DeviceSignatureEnum.CompactSucPegasusEnabled:
                    return true;

                case DeviceSignatureEnum.JuniorEva2:
                    return CheckForSupportedEncytptionFirmware(acu);

                case DeviceSignatureEnum.SEva2:
                    return CheckForSupportedEncytptionFirmware(acu);

                case DeviceSignatureEnum.SucPegasus:
                    return CheckForSupportedEncytptionFirmware(acu);

                default:
                    _logger.DebugFormat(
                        "Encryption for device: {0}, type: {1} cannot be determined. Encryption is disabled by default",
                        acu.Address, acu.Signature);
                    return false;
            }
        }

        /// <summary>
        /// Check to see if this device is ready for encrypted updates
        /// </summary>
        /// <param name="acu">The device to check</param>
        /// <returns>Returns if device is ready for encrypted updates</returns>
        private bool CheckForSupportedEncytptionFirmware(ACU acu)
        {
            // Version 5599 gives false; 5600 and above give true.
            return (acu.Version < MinSupportedEncryptionVersion) ? false : true;
        }
    }
}
