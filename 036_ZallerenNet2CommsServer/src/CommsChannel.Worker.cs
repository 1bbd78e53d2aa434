/*
 * Runs a comms channel's worker thread as a state machine: ChannelWorker reads _status on each
 * pass, calls the matching handler, and stores the status that handler returns as the next state.
 * The firmware update path goes from HandleUpdateACUFirmware, which returns RequestReinstate when
 * an ACU was written, to HandleReinstate, which picks UpdateACUFirmware, DetectACUs or Idle from
 * the ACUs' firmware flags. SendMessages drains either the urgent or the pending queue through
 * SendMessage and Write. Write clears the shared input buffer before every send so later reads see
 * only new replies. Any exception reaching the worker loop sends the channel back to OpenPort.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServer.Exceptions;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    public abstract partial class CommsChannel : ICommsChannel, IDisposable
    {
        /// <summary>
        /// Handles the update ACU firmware.
        /// </summary>
        /// <param name="lastUpdatedACUAddress">The last updated ACU address.</param>
        /// <param name="associatedACUs">The associated ACUs.</param>
        /// <param name="commsChannelType">Type of the communication channel.</param>
        /// <returns>New state of the comms channel.</returns>
        protected virtual CommsChannelStatus HandleUpdateACUFirmware(ref uint lastUpdatedACUAddress, ACUs associatedACUs, CommsChannelType commsChannelType)
        {
            // Stays UpdateACUFirmware unless the batch wait times out below, which is the only
            // place it becomes OpenPort.
            CommsChannelStatus newStatus = CommsChannelStatus.UpdateACUFirmware;
            try
            {
                // Polling stays off for the whole update; the finally block turns it back on even
                // when an exception escapes.
                DisablePolling();
                // The counter starts at 1 and grows after each 100 ms sleep, so it reaches 500
                // after 499 sleeps, about 50 seconds. Because it keeps rising past 500, the reset
                // branch fires once, while the wait continues until the batch limit clears.
                int idleSleepCounter = 1;
                const int idleTimeOutValue = 500;
                // Runs exactly one pass; the break at its end always leaves the loop.
                while (true)
                {
                    while (MiscFunctions.IsUpdateBatchSizeReached())
                    {
                        if (idleSleepCounter == 1)
                        {
                            _logger.InfoFormat("Maximum ACU firmware update batch size reached on comms channel no. {0}", ID);
                        }
                        else if (idleSleepCounter == idleTimeOutValue)
                        {
                            _logger.InfoFormat("Firmware update page paused without ACU response. Forcing a comms channel reset for channel {0}", ID);
                            newStatus = CommsChannelStatus.OpenPort;
                            CloseChannel();
                        }

                        App.SafeSleep(100);
                        ++idleSleepCounter;

                    }

                    // Reads the AssociatedACUs property rather than the parameter; firmware is
                    // written only when no ACU is still PENDING and the wait did not time out.
                    bool noAssociatedACUsPendingUpdate = AssociatedACUs.Values.Count((acu) => acu.FirmwareUpdatePending == FirmwareUpdateRequiredMode.PENDING) == 0;
                    if (newStatus != CommsChannelStatus.OpenPort && noAssociatedACUsPendingUpdate)
                    {
                        // An address of 0 is read further down as nothing left to update. When
                        // this call is skipped, the ref argument keeps whatever value the caller
                        // already held.
                        lastUpdatedACUAddress = DoUpdateFirmware();
                        if (lastUpdatedACUAddress != 0 && Net2Settings.SecurityLockDownConfigured)
                        {
                            LockdownProcessor.UpdateACULockdownStatus(lastUpdatedACUAddress, 0);
                        }
                    }
                    break;
                }
            }
            finally
            {
                EnablePolling();
            }

            // Uses the parameter collection, and the event is raised only for XNeoSerial channels.
            if (associatedACUs.Count == 0)
            {
                if (commsChannelType == CommsChannelType.XNeoSerial)
                {
                    _logger.InfoFormat("No ACUs detected on serial comms channel No. {0}", ID);
                    if (NoACUsDetected != null)
                    {
                        NoACUsDetected(this, new EventArgs());
                    }
                }
            }

            // After a timeout, returns without touching the database or the channel-ready flag.
            if (newStatus == CommsChannelStatus.OpenPort)
            {
                return newStatus;
            }

            // Zero means no ACU was written, so the channel goes Idle and is marked ready.
            if (lastUpdatedACUAddress == 0)
            {
                newStatus = CommsChannelStatus.Idle;
                _channelReady = true;
                _logger.InfoFormat("Firmware update information successfully written for comms channel No. {0}", ID);
            }
            else
            {
                _logger.InfoFormat("Updating ACU configuration details for ACU Address No. {0}", lastUpdatedACUAddress);
                associatedACUs[lastUpdatedACUAddress].SetAccessible();
                // For example, LEDStyle 10 with HideLED true stores LED as "0A0A1": the two-digit
                // hex style twice, then the hidden flag. The empty CATCH block means a failing
                // UPDATE raises no error here.
                DataProvider.ExecuteNonQuery(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        @"BEGIN TRY
                          UPDATE [ACU] SET [Alarmintegrated]={1},
                                           [LED]={2},
                                           [Multizone]={3}
                                     WHERE [ACUID]={0}
                          END TRY
                          BEGIN CATCH
                          END CATCH",
                        lastUpdatedACUAddress, Settings.IsAlarmIntegrated,
                        Settings.LEDStyle.ToString("X2", CultureInfo.InvariantCulture) + Settings.LEDStyle.ToString("X2", CultureInfo.InvariantCulture) + (Settings.HideLED ? "1" : "0"),
                        Settings.IsMultizoneAlarmsEnabled
                        ));
                // The worker then waits in RequestReinstate for the rebooting ACU.
                newStatus = CommsChannelStatus.RequestReinstate;
            }
            return newStatus;
        }


        /// <summary>
        /// Handles the request reinstate.
        /// </summary>
        private void HandleRequestReinstate()
        {
            // The worker does not assign _status for this state, so this 5 second wait repeats on
            // each pass until _status is changed elsewhere.
            _logger.InfoFormat("No response from ACU No. {0}, await power cycle.", ID);
            Thread.Sleep(5000);// The ACU is rebooting, no point asking it to reinstate
        }


        /// <summary>
        /// Requests the encryption key.
        /// </summary>
        /// <param name="acuAddress">Used to form the the message address.</param>
        /// <returns>
        ///   The encryption key, or an empty array if it could not be obtained.
        /// </returns>
        public byte[] RequestEncryptionKey(uint acuAddress)
        {
            byte[] key;
            try
            {
                // Asks one ACU, identified by its address, for its port information reply, which
                // carries the key.
                Net2Message req = new Net2Message(FunctionCodes.OLREG_PORT_INFO_0) { Address = acuAddress };

                _logger.Info(string.Format("Requesting encryption key from ACU {0}", acuAddress));

                Write(req);

                // Waits a fixed 200 ms plus the channel's network delay, then reads once with no
                // retry.
                App.SafeSleep(200 + _networkDelayCoefficientMs);

                Net2Messages replies = Read(FunctionCodes.OLREG_PORT_INFO_0);

                // The NAK exception is caught below, so callers get an empty array both when
                // encryption is unsupported and on any other failure during the read.
                if (replies.First.Value.FunctionCode.Equals(FunctionCodes.B_NAK))
                {
                    throw new MessageEncryptionNotSupportedException();
                }
                else
                {
                    _logger.Info("Key received");
                    key = replies.First.Value.Data;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception requesting encryption key.", ex);
                key = new byte[0];
            }
            finally
            {
                // Runs on every path so leftover reply bytes cannot be mistaken for the next
                // response.
                ClearInBuffer();
            }
            return key;
        }

        /// <summary>
        /// Handles the reinstate.
        /// </summary>
        /// <param name="lastUpdatedACUAddress">The last updated ACU address.</param>
        /// <returns>An updated CommsChannelStatus</returns>
        private CommsChannelStatus HandleReinstate(uint lastUpdatedACUAddress)
        {
            // Sends the urgent queue if it has messages, otherwise the pending one.
            SendMessages();

            // The flag is cleared before the checks so this ACU is not counted. DURING is checked
            // before PENDING: any ACU still DURING resumes the update, else a PENDING one triggers
            // detection, else the channel goes Idle.
            _associatedACUs[lastUpdatedACUAddress].FirmwareUpdatePending = FirmwareUpdateRequiredMode.NOT_REQUIRED;
            if (IsItemsAtStatus(FirmwareUpdateRequiredMode.DURING))
            {
                return CommsChannelStatus.UpdateACUFirmware;
            }
            else
            {
                return IsItemsAtStatus(FirmwareUpdateRequiredMode.PENDING) ? CommsChannelStatus.DetectACUs : CommsChannelStatus.Idle;
            }
        }


        /// <summary>
        /// Handles the exit.
        /// </summary>
        /// <param name="detectRequested">if set to <c>true</c> [detect requested].</param>
        /// <param name="runWorker">if set to <c>true</c> [run worker].</param>
        private void HandleExit(ref bool detectRequested, ref bool runWorker)
        {
            // Disposes the channel before the flags are cleared; clearing runWorker ends the
            // worker loop after this pass.
            DisposeCommunicationChannel();

            detectRequested = false;
            runWorker = false;
        }


        /// <summary>
        /// Loops until HandleExit clears runWorker, each pass handling a single state.
        /// </summary>
        private void ChannelWorker()
        {
            CommsChannelStatus currentCommsChannelStatus = CommsChannelStatus.Idle;
            bool runWorker = true;
            while (runWorker)
            {
                try
                {
                    _logger.DebugFormat("ChannelWorker Loop Top State: {0}", _status);
                    // Only the listed values are copied. Any other _status leaves
                    // currentCommsChannelStatus at its previous value, so the previous handler
                    // runs again.
                    switch (_status)
                    {
                        case CommsChannelStatus.Idle:
                        case CommsChannelStatus.OpenPort:
                        case CommsChannelStatus.DelayPriorToPortReopenAttempt:
                        case CommsChannelStatus.SendMessages:
                        case CommsChannelStatus.Poll:
                        case CommsChannelStatus.DetectACUs:
                        case CommsChannelStatus.UpdateACUFirmware:
                        case CommsChannelStatus.RequestReinstate:
                        case CommsChannelStatus.Reinstate:
                        case CommsChannelStatus.Exit:
                        case CommsChannelStatus.ReadyToDispose:
                        case CommsChannelStatus.QosTest:
                        case CommsChannelStatus.PauseUpdateACUBatch:
                            currentCommsChannelStatus = _status;
                            break;

                        default:
                            break;
                    }

                    switch (currentCommsChannelStatus)
                    {
                        case CommsChannelStatus.Idle:
                            // The Idle handler gets the polling timers and both message queues by
                            // reference, so it can change them in place.
                            _status = HandleIdleState(_exitThread,
                                                      _pollingWaitTime,
                                                      ref _nextPollDueAtTickCount,
                                                      ref _pollingInterleavePeriod,
                                                      _channelReady,
                                                      _detectRequested,
                                                      _firmwareUpdateRequested,
                                                      ref _pendingMessages,
                                                      ref _urgentMessages);
                            break;

                        case CommsChannelStatus.OpenPort:
                            _status = HandleOpenPortState(ref _detectRequested);
                            break;

                        case CommsChannelStatus.DelayPriorToPortReopenAttempt:
                            _status = HandleDelayPriorToPortReopenAttempt(
                                _portReopenDelay,
                                _detectRequested);
                            break;

                        case CommsChannelStatus.SendMessages:
                            _status = HandleSendMessages();
                            break;

                        case CommsChannelStatus.Poll:
                            _status = HandlePollState(ref _nextPollDueAtTickCount, _pollingInterleavePeriod, _detectRequested);
                            break;

                        case CommsChannelStatus.DetectACUs:
                            _status = HandleDetectACUs(ref _associatedACUs);
                            break;

                        case CommsChannelStatus.UpdateACUFirmware:
                            _status = HandleUpdateACUFirmware(ref _lastUpdatedACUAddress, _associatedACUs, _commsChannelType);
                            break;

                        case CommsChannelStatus.PauseUpdateACUBatch:
                            _status = HandlePauseUpdateACUBatch();
                            break;

                        case CommsChannelStatus.RequestReinstate:
                            // No new status is assigned here.
                            HandleRequestReinstate();
                            break;

                        case CommsChannelStatus.Reinstate:
                            _status = HandleReinstate(_lastUpdatedACUAddress);
                            break;

                        // Test mode for generating traffic on the wire for QoS High testing
                        case CommsChannelStatus.QosTest:
                            // QosTest only switches straight back to Idle.
                            _status = CommsChannelStatus.Idle;
                            break;

                        case CommsChannelStatus.Exit:
                            HandleExit(ref _detectRequested, ref runWorker);
                            break;

                        case CommsChannelStatus.ReadyToDispose:
                            // Does nothing; the loop keeps going until runWorker becomes false.
                            break;

                        default:
                            break;
                    }
                } // Default catch-all exception handling:
                catch (System.IO.IOException ioe)
                {
                    _logger.Warn("IOException caught, try to reset the port on channel " + ID, ioe);
                    _detectRequested = false;
                    // Both catch blocks clear the detect request, return to OpenPort and report
                    // the error to the error state machine; they differ only in log level.
                    _status = CommsChannelStatus.OpenPort;
                    _errorStateMachine.CommunicationErrorDetected();
                }
                catch (Exception e)
                {
                    // Connection break (or anything else that affects the ports or the 
                    // line - simply re-attempt to reconnect.
                    _logger.Error("Exception caught in ChannelWorker", e);
                    _detectRequested = false;
                    _status = CommsChannelStatus.OpenPort;
                    _errorStateMachine.CommunicationErrorDetected();
                }
            }
            // Runs once the loop has ended after Exit.
            _detectRequested = false;
            // Do not mark-off as offline if we are performing FW Updates:
            if (MarkOfflineOnShutDown)
            {
                // Passing false marks the ACUs offline without raising the UI notification.
                MarkAssociatedACUsOffline(false);
            }
            _logger.InfoFormat("CommsChannelWorker for channel {0} has finished.");

            // Only channels with an ID below 10 move on to ReadyToDispose; the rest keep the Exit
            // status.
            if (ID < 10)
            {
                _status = CommsChannelStatus.ReadyToDispose;
            }
        }
        /// <summary>
        /// Sends the queued messages, urgent messages first.
        /// </summary>
        private void SendMessages()
        {
            PrioritisedQueue<Net2Message> currentQueue;
            bool foregroundSend = false;

            // Each call serves one queue only, and urgent messages take precedence. The urgent
            // read pointer is reset to the head so every queued urgent message is read.
            if (_urgentMessages.Count > 0)
            {
                // use the urgent messages queue
                _logger.InfoFormat("{0} urgent messages ready to send, there are also {1} which are due for sending", _urgentMessages.Count, _pendingMessages.Count);
                currentQueue = _urgentMessages;
                foregroundSend = true;
                _urgentMessages.MsgPointer = _urgentMessages.First;
            }
            else // use the pending messages list
            {
                _logger.InfoFormat("{0} urgent messages ready to send, {1} messages are due for sending", _urgentMessages.Count, _pendingMessages.Count);
                currentQueue = _pendingMessages;
                foregroundSend = false;
            }

            Net2Message msg;
            // Read returns null once the queue has no more messages for this pass.
            while ((msg = currentQueue.Read()) != null)
            {
                #region Send
                _logger.InfoFormat("Processing Message, Message Function Code = {0}, Target Add. = {1}", msg.FunctionCode, msg.Address);
                INet2Message net2Response = null;
                try
                {
                    net2Response = SendMessage(msg);
                    // On an ack the message is marked sent and the ACU's offline counter is reset.
                    // _msgsToSendCount is decremented only while it and the pending count are
                    // above zero, so it never goes below zero.
                    if (net2Response.AckReceived)
                    {
                        msg.Sent = true;

                        if (_associatedACUs.ContainsKey(net2Response.Address))
                        {
                            _associatedACUs[net2Response.Address].ResetOfflineCounter();
                        }

                        if (_pendingMessages.Count > 0 && _msgsToSendCount > 0)
                        {
                            // We have successfully resent the item, starting at _msgsToSendCount
                            --_msgsToSendCount;
                        }
                    }
                    else
                    {
                        // A message that gets no ack leads the queue to skip that message's
                        // address.
                        currentQueue.SkipAddress(msg.Address);
                    }

                }
                catch (AcuUnavailableException acuUEx)
                {
                    // net2Response is still null when SendMessage itself threw, which is why the
                    // log has a fallback text. Exceptions of any other type leave this method and
                    // reach the worker loop's catch.
                    _logger.WarnFormat("Error code received while sending {0} to ACU {1}: {2}", msg.FunctionCode, acuUEx.AcuAddress, net2Response != null ? net2Response.FunctionCode.ToString() : "no Net2ReadMessage received");
                    msg.SendFailed = true;

                    // Marking an urgent message sent lets RemoveSentMessages drop it, so it is not
                    // retried while the ACU is unavailable.
                    if (foregroundSend)
                    {
                        _logger.Warn("Message marked as sent to prevent further attempts to resend while the ACU is unavailable");
                        msg.Sent = true;
                    }

                    Net2Event newEvent = new Net2Event(msg.Address)
                    {
                        EventType = Net2EventTypes.CommunicationRunSendError
                    };

                    // A failed event write is only logged; sending goes on.
                    if (!Net2EventDAO.WriteEventToDB(newEvent))
                    {
                        _logger.Warn("Error while writing send error event to the DB, following exception was thrown");
                    }

                    currentQueue.SkipAddress(msg.Address);
                }

                // Urgent messages are removed after a single attempt, whatever the outcome.
                if (foregroundSend)
                {
                    currentQueue.RemoveMessage(msg);
                }

                // The stored response can be null if the send threw.
                if (msg.ResponseRequired)
                {
                    _lastResponse = net2Response;
                }
                #endregion Send

                // Only background sending is cut short, when urgent messages arrive or a cancel
                // was requested. The cancel flag is reset and the pending queue cancelled, so the
                // next call serves the urgent queue.
                if (!foregroundSend && _pendingMessages.Count > 0 && (_urgentMessages.Count > 0 || _cancelSendingRemainingMessages))
                {
                    _logger.InfoFormat(
                        "Abandoning sending rest of low-priority messages; {0} urgent messages waiting to be sent, there are also {1} messages which are due for sending",
                        _urgentMessages.Count,
                        _pendingMessages.Count);
                    _cancelSendingRemainingMessages = false;  // Abandoning sending rest of low-priority messages
                    _pendingMessages.Cancel();
                    break;
                }
            }

            // Clears out urgent messages that were marked sent during this pass.
            if (foregroundSend)
            {
                _urgentMessages.RemoveSentMessages();
                _logger.Info("Foreground messages cleared");
            }
        }

        /// <summary>
        /// Marks the associated ACUs as offline.
        /// </summary>
        /// <param name="raiseNotification"><c>true</c> to raise main system UI status icon notification.</param>
        private void MarkAssociatedACUsOffline(bool raiseNotification)
        {
            // Existing notifications are cleared first, so when raiseNotification is true the
            // AcuOffline entry is the only one left.
            _eventNotificationPipe.ClearNotifications();

            foreach (var acu in _associatedACUs.Values)
            {
                // Each ACU goes offline without raising its own event.
                acu.SetOnlineStatusNoEventRaised(false);
            }

            if (raiseNotification)
            {
                var notification = new Net2Notification(NOTIFICATION_TYPE.AcuOffline)
                {
                    EventDateTime = DateTime.Now
                };
                _eventNotificationPipe.AddNotification(notification);
            }
        }

        protected void ClearInBuffer()
        {
            // Zeroes the buffer and resets the byte count and end-of-text flag together, so a
            // partial earlier frame cannot carry over into the next read.
            Array.Clear(_inBuffer, 0, _inBuffer.Length);
            _totalBytesRead = 0;
            _receivedETX = false;
        }

        public virtual void Write(INet2Message net2Msg)
        {
            if (net2Msg == null)
                throw new ArgumentNullException(nameof(net2Msg), "The message to write cannot be null.");

            // Any address above 0 sets the single-response expectation; address 0 clears it.
            _expectingSingleResponse = net2Msg.Address > 0;

            // THis is needed to purge orphaned incoming messages from the previous ACU on the same channel
            ClearInBuffer();
            // Hands the message's raw bytes to the byte-level Write overload.
            Write(net2Msg.Message);
        }

        public INet2Message SendMessage(INet2Message outboundMsg)
        {
            // Discards the overload's out value and returns only the response.
            return SendMessage(outboundMsg, out _);
        }
    }
}
