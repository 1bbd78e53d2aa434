/*
 * Runs the firmware-update cycle for one comms channel and keeps each controller's update flags in
 * step with the database. DoUpdateFirmware is the entry point. It first sorts the channel's ACUs
 * by their FirmwareUpdateMode. It then broadcasts to find devices sitting in download mode, and
 * picks at most one device to update through UpdateFirmware. SendSRecords streams S-record lines
 * one at a time and waits for each to be echoed back. The outcome is reported through
 * _eventNotificationPipe as progress or abort notifications, and the shared flags
 * _firmwareUpdateRequested, _updatingFirmware and _cancelFirmwareUpdate are reset or set along the
 * way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Data.SqlClient;
using System.Globalization;
using System.Data;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.CommsServer.Exceptions;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    public abstract partial class CommsChannel : ICommsChannel, IDisposable
    {
        /// <summary>
        /// Read from the registry on every access, not cached, so a change to the AllowNewACUs
        /// value under Software\Zalleren\CommsServer applies the next time the property is read.
        /// </summary>
        public virtual bool AllowNewACUs => RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(@"Software\Zalleren\CommsServer"), "AllowNewACUs");

        /// <summary>
        /// Always true here; being virtual, a derived channel can return a different value.
        /// </summary>
        public virtual bool MarkOfflineOnShutDown => true;

        /// <param name="firmwareSendAttempts"> Number of times to retry sending a message one at a time</param>
        public void SendSRecords(FirmwareUpdateFile updateFile, ACU acu, uint firmwareSendAttempts)
        {
            var address = acu.Address;

            _logger.DebugFormat($"Starting to send S-Records to address {address} ...");

            // The record list depends on the ACU passed in, and its count becomes TotalSRecords in
            // every progress notification.
            var sRecords = updateFile.GetSRecordLines(acu);

            // One notification object is reused for the whole transfer; only SentSRecords is
            // changed before each AddNotification call.
            var eventNotification = new Net2Notification(NOTIFICATION_TYPE.UploadNotice)
            {
                EventDateTime = DateTime.Now,
                Addrs = address,
                CommsChannelID = _channelId,
                TotalSRecords = (uint)sRecords.Count,
                SentSRecords = 0,
            };

            uint sRecordsSent = 0;
            foreach (string sRecord in sRecords)
            {
                // RequestedRetryCount is zero because retries are counted by the do-while loop
                // below.
                Net2FirmwareMessage sRecordMessage = new Net2FirmwareMessage(Net2FirmwareMessageType.SRecord, sRecord)
                {
                    RequestedRetryCount = 0
                };

                bool messageMatch = false;
                uint retries = 0;

                do
                {
                    _logger.DebugFormat($"Sending S-Record to address {address}, line: {sRecord}");

                    Net2FirmwareMessage response = SendFirmwareMessage(sRecordMessage, firmwareSendAttempts);
                    retries += 1;

                    if (response != null && response.Data != null)
                    {
                        // The first character of the line is dropped before comparing, so the
                        // response must echo the rest of the line. For the line "S1130000…", a
                        // response of "1130000" matches, case ignored.
                        messageMatch = sRecord.Substring(1).StartsWith(response.Data, StringComparison.OrdinalIgnoreCase);

                        if (messageMatch)
                        {
                            sRecordsSent += 1;
                        }
                        else
                        {
                            // After a mismatched echo, waits a quarter second before sending the
                            // same line again.
                            Thread.Sleep(250);
                        }

                        // Progress is posted when the confirmed count is a multiple of 250, e.g.
                        // at 250 and 500, giving the pipe a periodic update rather than one per
                        // line.
                        if (sRecordsSent % 250 == 0)
                        {
                            eventNotification.SentSRecords = sRecordsSent;
                            _eventNotificationPipe.AddNotification(eventNotification);
                            _logger.InfoFormat($"Sent Firmware Update progress event notification for Address: {eventNotification.Addrs}. SentSRecords {eventNotification.SentSRecords}/{eventNotification.TotalSRecords} (sent/total)");
                        }
                    }

                } while (!messageMatch && retries <= 12);

                // Each line gets at most 13 sends (retries counts 1 through 13). When this
                // condition holds, the exception stops the transfer and the remaining lines are
                // never sent.
                if (!messageMatch || retries > 12)
                {
                    throw new FirmwareUpdateException("updating firmware - retried sending message too many times");
                }
            }

            // A final notification carries the full confirmed count, which is also posted when the
            // file has no lines (0 of 0).
            eventNotification.SentSRecords = sRecordsSent;
            _logger.InfoFormat($"About to send Firmware Update progress event notification for Address: {eventNotification.Addrs}. SentSRecords {eventNotification.SentSRecords}/{eventNotification.TotalSRecords} (sent/total)");
            _eventNotificationPipe.AddNotification(eventNotification);
        }

        /// <summary>
        /// Collects the devices that answer a download-mode broadcast, keyed by serial number. It
        /// also reports, through corruptedResponseCount, how many replies arrived without data.
        /// </summary>
        private IDictionary<UInt32, AcuInDownloadMode> AddressOfACUsInDownloadMode(out uint corruptedResponseCount, uint maxAttempts)
        {
            _logger.Debug("Finding firmware mode addresses ...");

            IDictionary<UInt32, AcuInDownloadMode> result = new Dictionary<UInt32, AcuInDownloadMode>();
            corruptedResponseCount = 0;

            // Makes maxAttempts broadcast rounds so that a device missing one round can still be
            // found in a later one. The loop stops early once the application is shutting down.
            for (UInt32 i = 0; i < maxAttempts; i++)
            {
                if (App.ShuttingDown)
                {
                    break;
                }

                Net2FirmwareMessage message = new Net2FirmwareMessage(Net2FirmwareMessageType.NetworkBroadcast) { RequestedRetryCount = 0 };
                Net2FirmwareMessage response = SendFirmwareMessage(message);

                if (response != null)
                {
                    if (response.Data != null)
                    {
                        // The last four characters of the reply data are dropped and the rest is
                        // parsed as a decimal serial number. For example, a 10-character reply
                        // yields the serial number from its first 6 characters. Non-numeric text
                        // makes UInt32.Parse throw a FormatException.
                        UInt32 serialNumber = UInt32.Parse(response.Data.Substring(0, response.Data.Length - 4), CultureInfo.InvariantCulture);

                        // The same device normally answers several rounds, so only its first reply
                        // is recorded.
                        if (!result.ContainsKey(serialNumber))
                        {
                            AcuInDownloadMode acuInDownloadMode;

                            acuInDownloadMode.serialNumber = serialNumber;
                            // A reply that carries PlusData is classed as a reader; otherwise it
                            // is classed as an ACU.
                            acuInDownloadMode.acuType = string.IsNullOrEmpty(response.PlusData) ? DeviceType.ACU : DeviceType.Reader;
                            result.Add(serialNumber, acuInDownloadMode);
                        }
                    }
                    else
                    {
                        // indicates that there is some activity but we are not getting back the expected firmware message from ACU.
                        ++corruptedResponseCount;
                    }
                }

                // The pause also follows the last round, so the method takes at least maxAttempts
                // times PauseBetweenFirmwareModeCheck.
                Thread.Sleep(PauseBetweenFirmwareModeCheck);
            }

            if (corruptedResponseCount > 0)
            {
                _logger.WarnFormat($"there was some corrupted response messages detected while getting all addresses of ACUs in firmware mode. Total count: {corruptedResponseCount.ToString(CultureInfo.InvariantCulture)}");
            }

            return result;
        }
        
        public void CancelUpdateFirmware()
        {
            _logger.InfoFormat("Cancel Firmware Update requested. Updating Channel ID {0}", ID);
            // Only sets the flag; this method does not stop anything itself.
            _cancelFirmwareUpdate = true;
        }

        protected static bool ACUFirmwareUpdateRequired(UInt32 acuAddress)
        {
            SqlParameter[] parms = new SqlParameter[]
            {
                new SqlParameter("@acuAddr", SqlDbType.Int) {Value = (int)acuAddress},
            };

            // The result counts as true only when the scalar equals 1; any other value gives
            // false.
            return DataProvider.ExecuteScalar("GetFirmwareUpdateRequired", parms) == 1;
        }

        public static void SetACUFirmwareUpdateRequired(UInt32 acuAddress, bool required)
        {
            // Only setting the flag is logged, and clearing it is silent, but both values are
            // written to the database.
            if (required)
            {
                _logger.InfoFormat("Setting acu {0} firmware update required", acuAddress);
            }

            SqlParameter[] parms = new SqlParameter[]
            {
                new SqlParameter("@acuAddr", SqlDbType.Int) {Value = (int)acuAddress},
                new SqlParameter("@required", SqlDbType.Bit) {Value = required},
            };

            DataProvider.ExecuteNonQuery("SetFirmwareUpdateRequired", parms);
        }

        protected static ACUs FindAcusMarkedForUpdate(ACUs associatedACUs)
        {
            ACUs updateNeeded = new ACUs();

            foreach (ACU acu in associatedACUs.Values)
            {
                var firmwareUpdateMode = acu.FirmwareUpdateMode;
                // Mode zero means no update is in progress for that ACU, and ACUs in ERROR_MODE
                // are left out of the result.
                if (firmwareUpdateMode == 0 || firmwareUpdateMode == FirmwareUpdateMode.ERROR_MODE)
                {
                    continue;
                }

                // Gateway and download-mode ACUs are skipped as well. Every other non-zero mode is
                // added to the result, keyed by address.
                switch (firmwareUpdateMode)
                {
                    case FirmwareUpdateMode.IN_GATEWAY_PROGRESS:
                        _logger.WarnFormat("Gateway ACU with address {0} has been marked for update - this will not be processed this time around.", acu.Address);
                        continue;
                    case FirmwareUpdateMode.IN_DOWNLOAD_MODE:
                        continue;
                }

                updateNeeded.Add(acu.Address, acu);
            }

            return updateNeeded;
        }

        public virtual uint DoUpdateFirmware()
        {
            // Address zero is used because the abort is reported for the channel as a whole, not
            // for one ACU.
            var abortNotification = new Net2Notification(NOTIFICATION_TYPE.UploadAbort) { EventDateTime = DateTime.Now, Addrs = 0 };

            var updateInError = new ACUs();

            bool error = false;

            StringBuilder abortMessage;

            uint acuToReset = 0;

            _logger.Info("Starting Firmware Update Process ...");

            // check if any ACUs already requested Firmware Update
            foreach (ACU acu in _associatedACUs.Values)
            {
                // Non-zero modes other than IN_DOWNLOAD_MODE and ERROR_MODE count as an update
                // already under way. These ACUs drive the choice of branch below.
                var firmwareUpdateMode = acu.FirmwareUpdateMode;
                if (firmwareUpdateMode == 0 || firmwareUpdateMode == FirmwareUpdateMode.IN_DOWNLOAD_MODE || firmwareUpdateMode == FirmwareUpdateMode.ERROR_MODE)
                {
                    continue;
                }

                _logger.WarnFormat("acu address {0} have already requested firmware update", acu.Address);
                updateInError.Add(acu.Address, acu);
            }

            // if multiple ACUs in update error or being updated - we can not continue
            if (updateInError.Count > 1)
            {
                // With two or more such ACUs, no update is tried: all pending updates are
                // cancelled and each of these ACUs is logged.
                CancelPendingUpdatesForChannel();

                abortMessage = new StringBuilder();

                abortMessage.Append("One or several ACUs are in error.");
                abortMessage.Append("Firmware updates cannot continue while several ACUs are pending. ");
                abortMessage.Append("Aborted all pending firmware updates on these ACUs. ");
                abortMessage.Append("You can review & clear status of all updated ACUs using Net2 Update Status page. ");
                abortMessage.Append("Then, you can request firmware updates for ACUs in Net2 Firmware Updates page. ");
                abortMessage.Append("The ACUs concerned are listed below.");

                // The StringBuilder is logged as a single message before the ACUs are listed one
                // by one.
                _logger.Error(abortMessage);

                abortNotification.NotificationType = NOTIFICATION_TYPE.UploadAbort;
                _eventNotificationPipe.AddNotification(abortNotification);

                foreach (ACU acu in updateInError.Values)
                {
                    _logger.ErrorFormat("acu address {0} is currently in error state. mode {1} - ChannelID {2}",
                        acu.Address, acu.FirmwareUpdateMode, ID);
                }
            }
            else
            {
                try
                {
                    _logger.Info("Checking which ACU(s) is in download mode ...");
                    // This broadcast probe runs only when at most one ACU already has an update
                    // under way.
                    var inDownloadMode = AddressOfACUsInDownloadMode(out var corruptedResponseCount, AttemptsToConfirmInDownloadMode);

                    // getting none or just one file update request in Channel.
                    AcuInDownloadMode acuInDownloadMode = new AcuInDownloadMode();
                    // Takes the first entry, if any. The branches below use this device only when
                    // exactly one was found; when none is found, the value keeps its default.
                    foreach (var pair in inDownloadMode)
                    {
                        acuInDownloadMode = pair.Value;
                        _logger.InfoFormat($"Found one ACU in firmware mode. Serial number: {acuInDownloadMode.serialNumber}");
                        break;
                    }

                    // && binds tighter than ||. Example: no ACU already under way and serial 1001
                    // found alone gives the first case. One ACU already under way at 1001 with
                    // 2002 found fails ContainsKey and falls to the abort branch.
                    if (updateInError.Count == 0 && inDownloadMode.Count == 1 // there is only  one ACU in download mode and no update in pending state
                        || updateInError.Count == 1 && inDownloadMode.Count == 1 && updateInError.ContainsKey(acuInDownloadMode.serialNumber)) // there is only one ACU in download mode and one ACU with pending update in error and the serial number is the same
                    {
                        // with updateInError.Count == 1 the same ACU can be in update pending or in download mode state
                        // in either case update procedure should take care of it accordingly.
                        if(corruptedResponseCount <= _acceptableNumberCorruptedMsgs)
                        {
                            // A device that is not yet known is added under acu.Address. Later
                            // lookups use the serial number as the key, so this depends on Address
                            // being the serial number passed to the constructor.
                            if (!_associatedACUs.ContainsKey(acuInDownloadMode.serialNumber))
                            {
                                ACU acu = new ACU(acuInDownloadMode.serialNumber)
                                {
                                    CommsChannel = this,
                                    Type = (int)acuInDownloadMode.acuType,
                                    Online = true
                                };

                                if (IsEncryptionRequiredByDevice(acu))
                                {
                                    acu.EncryptionLibrary = new N2CEWrapper(acu.Address);
                                }
                                _associatedACUs.Add(acu.Address, acu);
                                _logger.WarnFormat($"There is a request to perform a firmware update on a controller that is not associated with this comms server. ACU address: {acu.Address}");
                                // The knock is coming from a device which is either:
                                // - not associated with this CommsChannel instance at all (the CommsServer address could have changed);
                                // - not associated with this Comms Server (configured in the comms server database). 
                            }
                            else
                            {
                                ACU acu = _associatedACUs[acuInDownloadMode.serialNumber];
                                acu.CommsChannel = this;
                                acu.Type = (int)acuInDownloadMode.acuType;
                                acu.Online = true;
                                _logger.WarnFormat($"Found a pending firmware update for ACU with address: { acu.Address}");
                            }

                            // Only type 3 devices with no revision get one here: 4 when the
                            // download-mode device reports as Coldfire, otherwise 3.
                            if (_associatedACUs[acuInDownloadMode.serialNumber].Revision == null)
                            {
                                if (_associatedACUs[acuInDownloadMode.serialNumber].Type == 3) // reader
                                {
                                    // this is a older reader that reports some generic DES_VERSION CENELEC:1.03 which is not distinctive
                                    _associatedACUs[acuInDownloadMode.serialNumber].Revision = IsDeviceInDownloadModeColdfire() ? 4 : 3;
                                }
                            }

                            _associatedACUs[acuInDownloadMode.serialNumber].RespondedToLastDetect = true;

                            // if this ACU has been found in Download - that means it needs firmware update
                            if (_associatedACUs[acuInDownloadMode.serialNumber].FirmwareUpdateMode == 0)
                            {
                                // Being found in download mode is treated as needing an update, so
                                // a zero mode is raised to IN_DOWNLOAD_MODE before UpdateFirmware
                                // runs.
                                _associatedACUs[acuInDownloadMode.serialNumber].FirmwareUpdateMode = FirmwareUpdateMode.IN_DOWNLOAD_MODE;
                            }

                            // The device gets a polling slot and a database record before the
                            // update starts, which also covers a device that was just added above.
                            ACUDAO.AssignPollingSlot(_associatedACUs[acuInDownloadMode.serialNumber]);
                            ACUDAO.AddACUToDatabase(_associatedACUs[acuInDownloadMode.serialNumber]);

                            UpdateFirmware(_associatedACUs[acuInDownloadMode.serialNumber]);
                            // Success or failure is read back from FirmwareUpdateMode after
                            // UpdateFirmware returns. ERROR_MODE means failure, and a return to
                            // zero below means the ACU is ready to be reset.
                            error = _associatedACUs[acuInDownloadMode.serialNumber].FirmwareUpdateMode == FirmwareUpdateMode.ERROR_MODE;

                            if (error)
                            {
                                _logger.ErrorFormat("Firmware Update failed for ACU {0}", _associatedACUs[acuInDownloadMode.serialNumber].Address);
                            }

                            if (_associatedACUs[acuInDownloadMode.serialNumber].FirmwareUpdateMode == 0)
                            {
                                // This address may still be replaced by the REQUIRE_UPDATE loop
                                // further down, which runs whenever no error was recorded.
                                acuToReset = _associatedACUs[acuInDownloadMode.serialNumber].Address;
                            }
                        }
                        else
                        {
                            _logger.ErrorFormat("Something is wrong with the firmware update - aborting. Counts are in error: {0}, in download mode: {1}, corrupted activity count: {2}",
                                updateInError.Count, inDownloadMode.Count, corruptedResponseCount);
                            error = true;
                        }
                    }
                    else if (updateInError.Count == 1 && inDownloadMode.Count == 0 && corruptedResponseCount <= _acceptableNumberCorruptedMsgs)
                    {
                        // updateInError holds exactly one ACU here; the loop body runs once and
                        // always breaks.
                        foreach (ACU acu in updateInError.Values)
                        {
                            _logger.InfoFormat("Only one acu address {0} is in error/firmware download mode - trying to complete update", acu.Address);
                            UpdateFirmware(acu);
                            error = acu.FirmwareUpdateMode == FirmwareUpdateMode.ERROR_MODE;

                            if (!error)
                            {
                                // On success the pending request is cleared and the ACU becomes
                                // the one to reset.
                                acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.NONE; // not in error and not in download mode anymore
                                acuToReset = acu.Address;
                                break;
                            }

                            _logger.ErrorFormat("Firmware update failed for acu address {0}", acu.Address);
                            break;
                        }

                    }
                    else if (updateInError.Count != 0 || inDownloadMode.Count != 0 || corruptedResponseCount > _acceptableNumberCorruptedMsgs)
                    {
                        // Covers several devices in download mode, a serial number mismatch, or
                        // too many corrupted replies. When every count is zero and corruption is
                        // within limits, no branch runs and error stays false.
                        _logger.ErrorFormat("Something is wrong with the firmware update - aborting. Counts are in error: {0}, in download mode: {1}, corrupted activity count: {2}",
                            updateInError.Count, inDownloadMode.Count, corruptedResponseCount);
                        error = true;
                    }

                    if (!error)
                    {
                        // Goes through the channel's ACUs that still have REQUIRE_UPDATE and
                        // updates each one that is in normal mode. It stops at the first update
                        // that returns to mode zero, at the first failure, or at the first ACU
                        // that is not in normal mode.
                        foreach (ACU acu in _associatedACUs.Values)
                        {
                            if (acu.FirmwareUpdatePending == FirmwareUpdateRequiredMode.REQUIRE_UPDATE)
                            {
                                _logger.InfoFormat("ACU with address {0} - FirmwareUpdteMode REQUIRED", acu.Address);

                                if (IsACUReallyInNormalMode(acu.Address))
                                {
                                    _logger.InfoFormat("No ACUs in firmware update mode - setting {0} to required", acu.Address);

                                    UpdateFirmware(acu);

                                    if (acu.FirmwareUpdateMode == 0)
                                    {
                                        acuToReset = acu.Address;
                                        break;
                                    }

                                    // An update that ends in neither mode zero nor ERROR_MODE
                                    // moves the loop on to the next ACU and keeps the current
                                    // acuToReset.
                                    if (acu.FirmwareUpdateMode != FirmwareUpdateMode.ERROR_MODE)
                                    {
                                        continue;
                                    }

                                    acuToReset = 0;
                                    break;
                                }
                                else
                                {
                                    // Found a required update on a device that is not yet ready to take the update - just fail the whole process now
                                    _logger.WarnFormat("ACU {0} required firmware update, but not in correct firmware mode", acu.Address);
                                    // One ACU that is not ready cancels every pending update on
                                    // the channel, not only its own.
                                    acuToReset = 0;
                                    CancelPendingUpdatesForChannel();
                                    abortNotification.NotificationType = NOTIFICATION_TYPE.UploadAbort;
                                    _eventNotificationPipe.AddNotification(abortNotification);
                                    break;
                                }
                            }

                            _logger.DebugFormat("ACU with address {0} - FirmwareUpdteMode not set - ignoring ACU", acu.Address);
                        }
                    }
                    else
                    {
                        // Any recorded error cancels all pending updates on the channel, and the
                        // abort is reported once.
                        _logger.Warn("Firmware update failed - aborting all pending firmware updates for this channel");
                        acuToReset = 0;
                        CancelPendingUpdatesForChannel();
                        abortNotification.NotificationType = NOTIFICATION_TYPE.UploadAbort;
                        _eventNotificationPipe.AddNotification(abortNotification);
                    }
                }
                catch (FirmwareUpdateException fwue)
                {
                    // Catches the exception type that SendSRecords throws when a line is never
                    // confirmed, and turns it into the same cancel-and-abort result as the other
                    // failure paths.
                    _logger.Error("FirmwareUpdateException caught while updating ACUs in download mode", fwue);
                    CancelPendingUpdatesForChannel();
                    acuToReset = 0;
                    abortNotification.NotificationType = NOTIFICATION_TYPE.UploadAbort;
                    _eventNotificationPipe.AddNotification(abortNotification);
                }
            }

            // We are out of firmware update mode so all subsequent communications should be encrypted.
            this.SetAcuTime(DateTime.Now, 0);

            // This step and the SetAcuTime call above run on every path, including the early abort
            // when several ACUs were already under way.
            _firmwareUpdateRequested = false;
            _logger.InfoFormat($"ACU to Reset = {acuToReset} / _firmwareUpdateRequested = {_firmwareUpdateRequested}");

            // _updatingFirmware is cleared only when no ACU is waiting for a reset; when an
            // address is returned, the flag keeps its current value.
            if (acuToReset == 0)
            {
                _updatingFirmware = false;
            }

            // Returns the address of the ACU whose update finished with mode zero, or 0 when none
            // did or the cycle was aborted.
            return acuToReset;
        }
    }
}
