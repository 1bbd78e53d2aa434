/*
 * Runs firmware updates for ACUs on this channel as a state machine keyed on each ACU's
 * FirmwareUpdateMode. UpdateFirmware loops until a state sets updateCompleted. On each pass it
 * sends Net2 or firmware messages, probes whether the ACU answers in normal or download mode, and
 * moves the mode forward (ACU_FIRMWARE_MODE, UPDATE_START, SEND_SIZE, RESET, FIRMWARE_COMPLETE) or
 * into ERROR_MODE. ERROR_MODE gets one recovery attempt before the update is aborted. A single
 * retryCounter is threaded through the states and PutAcuIntoFirwareUpdateMode, and is reset when a
 * state succeeds. Timing and retry settings come from registry-backed properties, and progress is
 * reported through notifications, the database and per-ACU pending flags.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using log4net;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.CommsServer.Exceptions;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.DisclosureService;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    public abstract partial class CommsChannel : ICommsChannel, IDisposable
    {
        #region Firmware Specific Methods

        /// <summary>
        /// Checks if ACU is really in normal mode by checking if communications works
        /// </summary>
        /// <param name="acuAddress">The ACU bus address.</param>
        /// <param name="maxAttempts">The maximum attempts.</param>
        /// <returns>True if ACU responds to commands</returns>
        private bool IsACUReallyInNormalMode(uint acuAddress, int maxAttempts)
        {
            // Probes the ACU with an AssortedReset message and reports normal mode only when an
            // Acknowledge comes back from the same bus address. A null reply, a different function
            // code or a reply from another address all give false. One message is sent per call.
            bool isInNormalFirmwareMode = false;

            _logger.InfoFormat("ACU {0} is not in normal mode, was in download mode", acuAddress);

            INet2Message messageToSend = new Net2Message(FunctionCodes.AssortedReset) { Address = acuAddress };
            INet2Message reply = SendMessage(messageToSend);

            // make sure we are talking to the right acu
            if (reply != null &&
                reply.FunctionCode == FunctionCodes.Acknowledge &&
                reply.Address == acuAddress)
            {
                isInNormalFirmwareMode = true;
                _logger.InfoFormat("ACU {0} is really in normal mode", acuAddress);
            }
            else
            {
                _logger.InfoFormat("Failed to get acknowledge from ACU {0}", acuAddress);
            }

            return isInNormalFirmwareMode;
        }

        /// <summary>
        /// Read the ACU's firmware version
        /// </summary>
        /// <param name="acuAddress"></param>
        /// <returns>The version, or 0 in case of failure</returns>
        protected virtual int ReadACUFirmwareVersion(uint acuAddress)
        {
            // 0 doubles as the failure value. It is returned when the reply is missing, malformed
            // or from the wrong address, or when any step throws. The retrying overload below
            // relies on this to decide whether to try again.
            int acuFirmwareVersion = 0;
            try
            {
                INet2Message postGetVersionMessage = new Net2Message(FunctionCodes.GetFirmwareVersion)
                {
                    Address = acuAddress
                };

                // write the message and read the response
                Write(postGetVersionMessage);
                _logger.Info("Reading ACU firmware version");
                // The pause gives the ACU time to answer before Read collects replies.
                // _networkDelayCoefficientMs lengthens it for slower links, so a coefficient of 50
                // waits 150 ms.
                App.SafeSleep(100 + _networkDelayCoefficientMs);
                Net2Messages replies = Read(FunctionCodes.AcuVersion);

                // Exactly one AcuVersion reply from the addressed ACU is accepted; zero or several
                // replies leave the version at 0.
                if (replies != null && replies.Count == 1 && 
                    replies.First.Value.FunctionCode == FunctionCodes.AcuVersion &&
                    replies.First.Value.Address == acuAddress)
                {
                    // Element 6 is read, so at least seven data elements are required.
                    if (replies.First.Value.Data != null && replies.First.Value.Data.Length > 6)
                    {
                        var versionReply = replies.First.Value;
                        // The version is built as decimal text and then parsed: element 0
                        // unpadded, then elements 1, 2 and 6 each as at least two digits. For
                        // Data[0]=4, Data[1]=2, Data[2]=15, Data[6]=3 the text is "4021503",
                        // giving 4021503. A component of 100 or more adds a third digit. A result
                        // too large for int makes int.Parse throw, which the catch turns into 0.
                        acuFirmwareVersion = int.Parse(versionReply.Data[0].ToString(CultureInfo.InvariantCulture) +
                                                       versionReply.Data[1].ToString("00", CultureInfo.InvariantCulture) +
                                                       versionReply.Data[2].ToString("00", CultureInfo.InvariantCulture) +
                                                       versionReply.Data[6].ToString("00", CultureInfo.InvariantCulture), 
                                                       CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Write, Read or parsing are logged and swallowed, so callers
                // never see them and only get 0.
                _logger.Error("Error reading ACU version", ex);
            }

            return acuFirmwareVersion;
        }

        /// <summary>
        /// Read the ACUs firmware version
        /// </summary>
        /// <param name="acuAddress"></param>
        /// <param name="maxAttempts"></param>
        /// <param name="pauseBetweenAttempts"></param>
        /// <returns></returns>
        protected virtual int ReadACUFirmwareVersion(uint acuAddress, uint maxAttempts, int pauseBetweenAttempts)
        {
            // Repeats the single read up to maxAttempts times and stops at the first positive
            // version. The pause follows every failed attempt, including the last. With
            // maxAttempts 3 and all failures, the call makes three reads and three pauses before
            // returning 0. With maxAttempts 0 it returns 0 without sending anything.
            int acuFirmwareVersion = 0;
            
            for (uint i = 0 ; i < maxAttempts; i++ )
            {
                acuFirmwareVersion = ReadACUFirmwareVersion(acuAddress);
                if (acuFirmwareVersion > 0)
                {
                    break;
                }
                Thread.Sleep(pauseBetweenAttempts);
            }

            _logger.InfoFormat("[VERSION] for {0} is {1}", acuAddress, acuFirmwareVersion);

            return acuFirmwareVersion;
        }

        #region FirmwareConfiguration
        /// <summary>
        /// Gets a value indicating whether this instance [updating firmware].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [updating firmware]; otherwise, <c>false</c>.
        /// </value>
        public bool UpdatingFirmware
        {
            // Set to true by UpdateFirmware when an update starts.
            get { return _updatingFirmware; }
        }

        /// <summary>
        /// Number of times that the firmware logic will attempt a firmware message
        /// </summary>
        public uint FirmwareMsgSendAttempts
        {
            get
            {
                // The registry is read on every get, so a changed value takes effect on the next
                // access. A stored 0 is raised to 1 below.
                _firmwareMsgSendAttempts = (uint)RegistryFunctions.ReadIntFromRegistry(
                    RegistryFunctions.GetRegistryKey("FirmwareConfiguration"),
                    "Message_Send_Attempts");
                //  if the _firmwareMsgSendAttempts less than the min allowed, 1, then use 1.
                if (_firmwareMsgSendAttempts < 1)
                {
                    _firmwareMsgSendAttempts = 1;
                }
                return _firmwareMsgSendAttempts;
            }
        }

        /// <summary>
        /// The pause priorty to check in download mode. 
        /// Increase this value for COMMSSERVER binhex slow communications.
        /// </summary>
        public int PausePriorToFirmwareModeCheck
        {
            get
            {
                // Read fresh on each get. PutAcuIntoFirwareUpdateMode uses it as a Thread.Sleep
                // duration in milliseconds after the ACU acknowledges the download command. Zero
                // or negative values fall back to 500.
                _pausePriorToFirmwareModeCheck = RegistryFunctions.ReadIntFromRegistry(
                        RegistryFunctions.GetRegistryKey("FirmwareConfiguration"),
                        "PausePriorToFWModeCheck");
                if (_pausePriorToFirmwareModeCheck < 1)
                {
                    _pausePriorToFirmwareModeCheck = 500;
                }
                return _pausePriorToFirmwareModeCheck;
            }
        }

        /// <summary>
        /// The pause between FW download mode checks. 
        /// This allows time to identify that the ACU is in download mode
        /// </summary>
        public int PauseBetweenFirmwareModeCheck
        {
            get
            {
                // Read fresh on each get; zero or negative values fall back to 12.
                _pauseBetweenFirmwareModeCheck = RegistryFunctions.ReadIntFromRegistry(
                            RegistryFunctions.GetRegistryKey("FirmwareConfiguration"),
                            "PauseBetweenFWModeCheck");
                if (_pauseBetweenFirmwareModeCheck < 1)
                {
                    _pauseBetweenFirmwareModeCheck = 12;
                }
                return _pauseBetweenFirmwareModeCheck;
            }
        }

        /// <summary>
        /// Number of times that the firmware will attempt to release and reset the ACU in 
        /// an attempt to confirm that it is in download mode.
        /// </summary>
        public uint AttemptsToConfirmInDownloadMode
        {
            get
            {
                // Unlike the other settings, this one is cached. The registry is read only while
                // the field is 0, so once a value is held, later registry changes are ignored. A
                // registry value of 0 becomes the default 20, which then stays cached.
                if (_attemptsToConfirmInDownloadMode == 0)
                {
                    _attemptsToConfirmInDownloadMode = (uint) RegistryFunctions.ReadIntFromRegistry(
                         RegistryFunctions.GetRegistryKey("FirmwareConfiguration"),
                         "AttemptsToConfirmDownloadMode");
                }
                if (_attemptsToConfirmInDownloadMode < 1)
                {
                    _attemptsToConfirmInDownloadMode = 20;
                }
                return _attemptsToConfirmInDownloadMode;
            }
        }

        #endregion
        #region coldfire specific verification

        /// <summary>
        /// Sends a "ColdFire Echo Test" handshake up to five times and reports download mode as
        /// soon as a reply's Data contains "FE &amp;". A null reply just moves on to the next
        /// attempt. Any exception ends the checks and the method returns false, so failures read as
        /// normal mode.
        /// </summary>
        private bool IsDeviceInDownloadModeColdfire()
        {
            bool isInDownloadMode = false;

            try
            {
                for (int i = 0; i < 5; i++)
                {
                    // send out the message to determine if it is in firmware mode
                    var fwReply = SendFirmwareMessage(
                       new Net2FirmwareMessage(
                            Net2FirmwareMessageType.Handshake,
                            "ColdFire Echo Test"
                        ));
                    
                    if (fwReply != null)
                    {
                        if (fwReply.Data.Contains("FE &"))
                        {
                            isInDownloadMode = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Caught exception trying to determine the ACU's mode.  Assuming that it is in normal mode.", ex);
            }

            return isInDownloadMode;
        }
        #endregion

        /// <summary>
        /// Handles the firmware update logic
        /// </summary>
        /// <param name="acu">The acu that firmware is being updated on</param>
        private void UpdateFirmware(ACU acu)
        {
            //number of retrys in putting ACU in firmware mode
            int retryCounter = 0;

            // Set only by the successful FIRMWARE_COMPLETE branch and by ERROR_MODE; setting it
            // ends the while loop below.
            bool updateCompleted = false;
            // Limits ERROR_MODE to one recovery attempt; the next time ERROR_MODE handles a pass
            // after that, the update is aborted.
            bool resetAttempted = false;
            bool isInFwMode;
            bool isInNormalMode;
            Net2Notification networkStatusNotification;
            FirmwareUpdateMode initialMode;
            FirmwareUpdateFile firmwareFile;
            Net2FirmwareMessage firmwareMessage;
            Net2FirmwareMessage firmwareReply;

            _updatingFirmware = true;

            // Marks the ACU as needing an update before any message is sent. Here only the
            // successful completion path sets it back to None; CancelPendingUpdatesForChannel
            // clears it on abort.
            acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.Required;
            networkStatusNotification = new Net2Notification(NOTIFICATION_TYPE.Status)
                {
                    EventDateTime = DateTime.Now,
                    Addrs = acu.Address,
                    CommsChannelID = _channelId
                };

            // Both probes run up front so the stored mode can be checked against what the ACU
            // actually answers to. Each probe sends its own message on the bus.
            isInNormalMode = IsACUReallyInNormalMode(acu.Address);
            isInFwMode = IsACUReallyInDownloadMode(acu.Address);
            initialMode = acu.FirmwareUpdateMode;
            // The firmware file is chosen by the ACU's device signature, and its update version
            // goes into the initial Status notification.
            firmwareFile = FirmwareFiles[acu.Signature];
            networkStatusNotification.UpdateVersion = firmwareFile.GetUpdateVersion();
            // The same notification object is reused later, with its type changed to
            // FirmwareUpdated or Free.
            _eventNotificationPipe.AddNotification(networkStatusNotification);

            // align the firmware mode with the state the ACU is really in
            if (initialMode != FirmwareUpdateMode.FIRMWARE_COMPLETE)
            {
                // An update counts as in progress when the stored mode's enum value is greater
                // than ACU_FIRMWARE_MODE, or when it is UPDATE_FAILED. This relies on the enum's
                // numeric ordering.
                bool wasUpdating = initialMode > FirmwareUpdateMode.ACU_FIRMWARE_MODE ||
                                   initialMode == FirmwareUpdateMode.UPDATE_FAILED;

                // A stored mid-update mode is corrected only when the probes disagree with it.
                // Answering only in download mode restarts at the handshake (UPDATE_START);
                // answering only in normal mode restarts from the beginning. If both or neither
                // probe succeeds, the stored mode is kept.
                if (wasUpdating && isInFwMode && !isInNormalMode)
                {
                    acu.FirmwareUpdateMode = FirmwareUpdateMode.UPDATE_START;
                    _logger.WarnFormat("WARNING: ACU Firmware mode is unexpected. " +
                          "[BUS:{0}]  Set to {1}.",
                          acu.Address, acu.FirmwareUpdateMode);
                }
                else if (wasUpdating && !isInFwMode && isInNormalMode)
                {
                    acu.FirmwareUpdateMode = FirmwareUpdateMode.ACU_FIRMWARE_MODE;
                    _logger.WarnFormat("WARNING: ACU Firmware mode is unexpected. " +
                          "[BUS:{0}]  Set to {1}.",
                          acu.Address, acu.FirmwareUpdateMode);
                }
            }

            #region Pre firmware check CancelUpdate Test

            // The cancel flag is checked once, before the loop. Returning here leaves
            // FirmwareUpdatePending as Required, and the Status notification has already been
            // queued.
            if (_cancelFirmwareUpdate)
            {
                return;
            }
            #endregion Pre firmware check CancelUpdate Test

            // Each pass runs the handler for the current mode. Handlers change
            // acu.FirmwareUpdateMode for the next pass, so a state that leaves the mode unchanged
            // is simply repeated.
            while (!updateCompleted)
            {
                try
                {
                    _logger.InfoFormat("INFO: Firmware update mode: {0}", acu.FirmwareUpdateMode);

                    switch (acu.FirmwareUpdateMode) //check status
                    {
                        case FirmwareUpdateMode.ACU_FIRMWARE_MODE:
                            // An invalid file sends the ACU straight to ERROR_MODE without any
                            // message to the device.
                            if (firmwareFile.IsFileValid(acu))
                            {
                                _logger.Info("Firmware file is valid, putting ACU into firmware update mode");
                                // The returned counter carries offline retries between passes. The
                                // mode stays ACU_FIRMWARE_MODE while the ACU is offline, so this
                                // branch runs again.
                                retryCounter = PutAcuIntoFirwareUpdateMode(acu, retryCounter);
                            }
                            else
                            {
                                _logger.Error("ERROR: Firmware file is not valid for the ACU");
                                acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                            }
                            break;

                        case FirmwareUpdateMode.UPDATE_START:
                            // ColdFire (MCF5373) devices get the extra echo-test check before the
                            // common Status handshake. Failing it goes to ERROR_MODE without
                            // counting a retry.
                            if (acu.Signature == DeviceSignatureEnum.MCF5373)
                            {
                                if (!IsDeviceInDownloadModeColdfire())
                                {
                                    _logger.WarnFormat("WARNING: ColdFire ACU [BUS:{0}] is not in download mode.", acu.Address);
                                    acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                                    break;
                                }
                            }

                            firmwareMessage = new Net2FirmwareMessage(Net2FirmwareMessageType.Handshake, "Status");
                            // The handshake send is given FirmwareMsgSendAttempts attempts, and
                            // the one-second pause runs whether or not a reply arrived.
                            firmwareReply = SendFirmwareMessage(firmwareMessage, FirmwareMsgSendAttempts);
                            App.SafeSleep(1000);

                            // Only a reply whose Data is exactly "OK" advances to SEND_SIZE and
                            // clears the shared retry counter.
                            if (firmwareReply != null && firmwareReply.Data != null && firmwareReply.Data.Equals("OK"))
                            {
                                _logger.InfoFormat("ACU [BUS:{0}] confirmed in download mode.", acu.Address);
                                acu.FirmwareUpdateMode = FirmwareUpdateMode.SEND_SIZE;
                                retryCounter = 0;
                                break;
                            }

                            _logger.WarnFormat("WARNING: No valid handshake reply from ACU [BUS:{0}].", acu.Address);
                            // The post-increment compares the old value, so counts 0 to 5 pass.
                            // The seventh consecutive failure (counter already 6) switches to
                            // ERROR_MODE; until then the mode stays UPDATE_START and the handshake
                            // repeats. The counter is not cleared on entry from ERROR_MODE
                            // recovery, so fewer retries may remain then.
                            Thread.Sleep(300);

                            // abort, retry attempts exceeded
                            if (retryCounter++ > 5)
                            {
                                _logger.ErrorFormat("ERROR: Handshake retry attempts exceeded for ACU [BUS:{0}].", acu.Address);
                                acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                            }
                            break;

                        case FirmwareUpdateMode.SEND_SIZE:
                            try
                            {
                                // Success moves to RESET and clears the counter. Only
                                // FirmwareUpdateException is handled here. AcuUnavailableException
                                // reaches the outer catch, and other exception types leave
                                // UpdateFirmware.
                                SendSRecords(firmwareFile, acu, FirmwareMsgSendAttempts);
                                acu.FirmwareUpdateMode = FirmwareUpdateMode.RESET;
                                retryCounter = 0;
                            }
                            catch (FirmwareUpdateException fue)
                            {
                                _logger.WarnFormat("WARNING: Firmware update failed on channel {0}: {1}", ID, fue);
                                acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                            }
                            break;

                        case FirmwareUpdateMode.RESET:
                            // The reset reply is not examined. The mode moves to FIRMWARE_COMPLETE
                            // regardless, and the next state checks success by probing for normal
                            // mode.
                            firmwareMessage = new Net2FirmwareMessage(Net2FirmwareMessageType.Reset)
                                {
                                    RequestedRetryCount = 4
                                };
                            SendFirmwareMessage(firmwareMessage, FirmwareMsgSendAttempts);
                            acu.FirmwareUpdateMode = FirmwareUpdateMode.FIRMWARE_COMPLETE;
                            // Non-AD200 units pause one second before that probe; AD200 units
                            // instead wait five seconds in the FIRMWARE_COMPLETE retry path.
                            if (acu.Type != (int)ACUTypes.AD200)
                            {
                                App.SafeSleep(1000);
                            }
                            break;

                        //completed firmware update, should be in normal mode here, cleanup
                        case FirmwareUpdateMode.FIRMWARE_COMPLETE: 
                            {
                                // Success requires the ACU to acknowledge in normal mode. Setting
                                // the mode back to ACU_FIRMWARE_MODE readies the ACU for a future
                                // update and also tells the check below that this pass was
                                // verified.
                                if (IsACUReallyInNormalMode(acu.Address))
                                {
                                    acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.None;

                                    acu.FirmwareUpdateMode = FirmwareUpdateMode.ACU_FIRMWARE_MODE;

                                    // Uses the single-attempt read, so a failed read stores
                                    // version 0.
                                    acu.Version = ReadACUFirmwareVersion(acu.Address);

                                    acu.ForceOnlineStatus( true );

                                    // Update references to ACU
                                    ACUDAO.UpdateDatabaseRecord(acu);

                                    updateCompleted = true;

                                    // Polling is reconfigured for the ACU's slot after the
                                    // database record is updated.
                                    SetPollingConfig(acu.Address, acu.PollingSlot);

                                    // Store the flags in the datastore
                                    Net2Event firmwareUpdatedEvent = new Net2Event(acu.Address)
                                    {
                                        EventType = Net2EventTypes.ACU_FIRMWARE_UPDATED
                                    };
                                    // A failed event write is only logged; it does not undo the
                                    // completed update.
                                    if (!Net2EventDAO.WriteEventToDB(firmwareUpdatedEvent))
                                    {
                                        _logger.Warn("Unable to store Firmware Updated in data store");
                                    }

                                    // Reuses the Status notification object, now reporting
                                    // FirmwareUpdated.
                                    networkStatusNotification.NotificationType = NOTIFICATION_TYPE.FirmwareUpdated;
                                    _eventNotificationPipe.AddNotification(networkStatusNotification);
                                }
                                else
                                {
                                    App.SafeSleep(500);
                                }
                              
                               // After success the mode is ACU_FIRMWARE_MODE and this block is
                               // skipped; otherwise the pass counts as a retry. retryCounter was
                               // cleared by SEND_SIZE, so with the same post-increment rule the
                               // seventh failed verification goes to ERROR_MODE. Each failed pass
                               // waits 500 + 300 ms, plus 5 s for AD200 units.
                               if (acu.FirmwareUpdateMode != FirmwareUpdateMode.ACU_FIRMWARE_MODE)
                                {
                                    _logger.WarnFormat("WARNING: Unable to verify that FW update complete for ACU at address {0}." +
                                        "Maybe it requires a reset or it has never been updated for firmware.",
                                        acu.Address);
                                    Thread.Sleep(300);
                                 
                                      if (acu.Type == (int)ACUTypes.AD200)
                                      {
                                          // Pause to make sure that $31 has been processed.
                                          App.SafeSleep(5000);
                                      }

                                    // abort, retry attempts exceeded
                                    if (retryCounter++ > 5)
                                    {
                                        _logger.ErrorFormat("ERROR: FW Update Retry attempts exceeded for ACU at version {0}.  " +
                                                                "COMMS Server restart required.",
                                                                acu.Address);
                                        acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                                    }
                                }
                            }
                            break;

                        case FirmwareUpdateMode.ERROR_MODE:
                            {
                                // something went wrong so abort the firmware update process.
                                _logger.WarnFormat("WARNING: ACU Firmware mode is UPDATE_FAILED. " +
                                "[BUS:{0}] Attempting a reset",
                                acu.Address);

                                // The first ERROR_MODE visit probes the ACU to choose a recovery
                                // route; later visits abort.
                                if (!resetAttempted)
                                {
                                    _logger.WarnFormat("[BUS:{0}] Sending $20 Net2Reset in case firmware failed and is hung.", acu.Address);

                                    // A device still in download mode goes back to the handshake,
                                    // with retryCounter left as it is.
                                    if (IsACUReallyInDownloadMode(acu.Address))
                                    {
                                        _logger.WarnFormat("Fimware is hung - releasing from download mode [BUS:{0}]", acu.Address);

                                        acu.FirmwareUpdateMode = FirmwareUpdateMode.UPDATE_START;
                                    }
                                    else if (IsACUReallyInNormalMode(acu.Address))
                                    {
                                        _logger.WarnFormat("Flag not changed by $4F - normal mode {0}? Resetting.", acu.Address);

                                        // This ends the loop without the success steps of
                                        // FIRMWARE_COMPLETE, so FirmwareUpdatePending stays
                                        // Required and the version is not read again.
                                        acu.FirmwareUpdateMode = FirmwareUpdateMode.ACU_FIRMWARE_MODE;
                                        updateCompleted = true;
                                    }
                                    else
                                    {
                                        // If neither probe succeeds, the ACU is forced offline and
                                        // the mode stays ERROR_MODE. The next pass, with
                                        // resetAttempted now true, aborts.
                                        _logger.WarnFormat("Flag not changed by $4F - IsACUReallyInNormalMode(): {0}?", acu.Address);

                                        //Try connecting the ACU using ForceOnlineStatus
                                        acu.ForceOnlineStatus( false );
                                    }

                                    // Set on every route through the first visit, so at most one
                                    // recovery is tried per UpdateFirmware call.
                                    resetAttempted = true;
                                }
                                else
                                {
                                    // The abort clears pending flags on every ACU in
                                    // _associatedACUs, not only this one, and reports the
                                    // notification as Free.
                                    _logger.WarnFormat("WARNING: Firmware update aborted for ACU [BUS:{0}].", acu.Address);
                                    updateCompleted = true;

                                    // Abort all other Firmware under this channel NOT Just this one.
                                    CancelPendingUpdatesForChannel();

                                    networkStatusNotification.NotificationType = NOTIFICATION_TYPE.Free;
                                    _eventNotificationPipe.AddNotification(networkStatusNotification);
                                }
                            }
                            break;

                        case FirmwareUpdateMode.UPDATE_FAILED:
                            {
                                // Cancels the channel's pending updates and sends Free at once;
                                // the next pass then enters ERROR_MODE, which still makes its
                                // recovery attempt. If that attempt ends in an abort, another Free
                                // notification is sent.
                                acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                                CancelPendingUpdatesForChannel();
                                networkStatusNotification.NotificationType = NOTIFICATION_TYPE.Free;
                                _eventNotificationPipe.AddNotification(networkStatusNotification);
                            }
                            break;

                        default:
                            // Unknown modes throw out of the loop. The catch below handles only
                            // AcuUnavailableException, so this exception leaves UpdateFirmware.
                            throw new InvalidEnumArgumentException(
                                "Error, Firmware update mode invalid", 
                                (int) acu.FirmwareUpdateMode,
                                typeof(FirmwareUpdateMode));
                    }
                }
                catch (AcuUnavailableException aue)
                {
                    // An ACU that drops off mid-update sends the loop to ERROR_MODE instead of
                    // ending it, so the recovery and abort logic still runs.
                    _logger.Warn("ACU unavailable during firmware update on channel " + ID.ToString(), aue);
                    acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                }
            }

            _logger.InfoFormat("INFO: Firmware update has completed for ACU[Bus:{0}]: Mode: {1}", acu.Address, acu.FirmwareUpdateMode);
        }

        /// <summary>
        /// Puts the firmware update mode in download mode from normal mode
        /// </summary>
        /// <param name="acu">The acu.</param>
        /// <param name="retryCounter">Number of times the process is repeated if possible poor connection</param>
        internal int PutAcuIntoFirwareUpdateMode(ACU acu, int retryCounter)
        {
            // ACU is in normal mode, needs to be put into download mode
            Net2Message msgDownloadFirmware = new Net2Message
            {
                FunctionCode = FunctionCodes.AssortedSetDownloadFirmwareMode,
                Data = null,
                Address = acu.Address
            };

            // Returns the retry counter for UpdateFirmware to keep between passes. Offline ACUs
            // are not messaged; the mode stays ACU_FIRMWARE_MODE, so the caller invokes this again
            // on its next pass.
            if (acu.Online)
            {
                INet2Message reply = SendMessage(msgDownloadFirmware); 
                // Only the reply's function code is checked here.
                if (reply != null && reply.FunctionCode == FunctionCodes.Acknowledge)
                {
                    // Waits PausePriorToFirmwareModeCheck milliseconds (500 by default) so the ACU
                    // can switch before the download-mode probe.
                    Thread.Sleep(PausePriorToFirmwareModeCheck);

                    if (IsACUReallyInDownloadMode(acu.Address))
                    {
                        // Confirmed download mode advances to UPDATE_START and clears the counter.
                        acu.FirmwareUpdateMode = FirmwareUpdateMode.UPDATE_START;
                        retryCounter = 0;
                    }
                    else
                    {
                        _logger.ErrorFormat("ERROR: ACU was not in download Mode.  Try to increase timeout in binhex.exe.   " +
                                                            "{0}.",
                                                            acu.Address);
                        // A failed probe goes straight to ERROR_MODE without using the retry
                        // counter.
                        acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                    }
                }
                else
                {
                    _logger.ErrorFormat("Error getting ACK, Possible connection error.   " +
                                                        "{0}.",
                                                        acu.Address);
                    // A missing or non-Acknowledge reply also goes straight to ERROR_MODE without
                    // counting a retry.
                    acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                }
            }
            else
            {
                _logger.WarnFormat("WARNING: ACU was not ONLINE.   " +
                                           "{0}.",
                                           acu.Address);

                // increase the retry counter
                Thread.Sleep(300);

                // Same post-increment rule as the handshake: counts 0 to 5 let the caller try
                // again, and the seventh consecutive offline call (counter already 6) sets
                // ERROR_MODE. Each call waits 300 ms first.
                if (retryCounter++ > 5)
                {
                    _logger.ErrorFormat("ERROR: ERROR_MODE Retry attempts exceeded for ACU at version {0}.  " +
                                        "COMMS Server restart required.",
                                        acu.Address);
                    acu.FirmwareUpdateMode = FirmwareUpdateMode.ERROR_MODE;
                }
            }
            return retryCounter;
        }

        /// <summary>
        /// Clears the pending firmware update flag of all the ACUs on this channel
        /// </summary>
        protected void CancelPendingUpdatesForChannel()
        {
            // Clears the pending flag on every ACU associated with the channel, including the one
            // being updated. Their FirmwareUpdateMode values are left unchanged, and an empty
            // collection does nothing.
            foreach (ACU acu in _associatedACUs.Values)
            {
                acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.None;
            }
        }

        #endregion Firmware Specific Methods

    }
}
