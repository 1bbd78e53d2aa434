/*
 * Finds control units that answer on a channel's default address and records them in the channel's
 * _associatedACUs map. Both methods broadcast WAKE_UP, pause four seconds, then send WHOS_THERE to
 * address 0 in rounds and read five-byte replies that carry a version and a type. Each unit that
 * is accepted is sent SHUT_UP. A patience counter ends the rounds once five in a row bring no
 * accepted unit. QosOpenChannel only adds units to the map, while DoDetect also checks
 * authorisation and device type, queries extended detail, and writes database rows, polling slots
 * and notifications before it finishes with channel-wide steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServer.Exceptions;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer {
    public abstract partial class CommsChannel : ICommsChannel, IDisposable {
        /// <summary>
        /// Returns PortOpen after CreateCommunicationChannel; detection runs only when the port is
        /// open and detect is true. New units get only Address, Type and Version, with no revision,
        /// database write or polling setup. Any valid reply resets patience, even when AllowNewACUs
        /// is false.
        /// </summary>
        public bool QosOpenChannel(bool detect) {
            _logger.Info("QosOpenChannel");
            CreateCommunicationChannel();
            if (PortOpen & detect) {
                Net2Messages replies;
                // Decremented once per round and reset to 5 by each valid reply, so the loop ends
                // after five rounds in a row with no valid reply, e.g. 5, 4, 3, 2, 1, 0.
                int patience = 5;
                int updates;
                int version;
                int type;
                // One message object is reused for the broadcast, the WHOS_THERE query and each
                // SHUT_UP, so Address, FunctionCode and Data are all set again before every send.
                INet2Message msg = new Net2Message();
                _logger.Info("...then broadcast");
                msg.FunctionCode = FunctionCodes.WAKE_UP;
                msg.Data = new byte[1] { 1 };
                BroadCast(msg);
                Thread.Sleep(4000);
                do {
                    _logger.Info("get default protocol");
                    msg.Address = 0;
                    msg.FunctionCode = FunctionCodes.WHOS_THERE;
                    msg.Data = new byte[1] { 8 };
                    Write(msg);
                    _logger.Info("waiting for default responses");
                    App.SafeSleep(250);
                    // Replies are filtered by function code 23, which is the same value as the
                    // 0x17 tested on each reply below.
                    replies = Read((FunctionCodes)23);
                    _logger.InfoFormat("got {0} default responses", replies.Count);
                    patience -= 1;
                    updates = 0;
                    foreach (INet2Message reply in replies) {
                        // The checksum and function code are tested before Data.Length, so the
                        // length is read only for replies that pass both. Five bytes means four
                        // version bytes plus one type byte.
                        if (reply.ChecksumOK && (int)reply.FunctionCode == 0x17 && reply.Data.Length == 5) {
                            patience = 5;
                            // The first byte is written in decimal and the next three as two-digit
                            // hex, then the whole string is parsed as a decimal integer, e.g.
                            // bytes 4, 0x22, 0x01, 0x07 give "4220107", so version is 4220107.
                            version = int.Parse(reply.Data[0].ToString(CultureInfo.InvariantCulture) + reply.Data[1].ToString("x2", CultureInfo.InvariantCulture) + reply.Data[2].ToString("x2", CultureInfo.InvariantCulture) + reply.Data[3].ToString("x2", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                            // The type is the fifth byte's plain numeric value, e.g. byte 3 gives
                            // type 3.
                            type = int.Parse(reply.Data[4].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                            _logger.InfoFormat("{0} responded with default protocol", reply.Address);
                            // SHUT_UP (function code 5) moves the unit off the default address. A failure
                            // here is logged and does not stop the unit being recorded.
                            msg.FunctionCode = FunctionCodes.SHUT_UP;
                            msg.Data = null;
                            msg.Address = reply.Address;
                            try {
                                SendMessage(msg);
                            } catch (AcuUnavailableException ex) {
                                _logger.Warn("AcuUnavailableException for address " + msg.Address + ".", ex);
                            }

                            // Units are counted and added only when AllowNewACUs is set; units
                            // already in the map are counted too but left unchanged.
                            if (AllowNewACUs) {
                                updates += 1;
                                if (_associatedACUs.ContainsKey(reply.Address) == false) {
                                    ACU newAcu = new ACU(reply.Address, false) {
                                        CommsChannel = this,
                                        Type = type,
                                        Version = version
                                    };
                                    // The encryption check runs on the unit after its initializer,
                                    // so whatever fields it reads already hold this reply's
                                    // values.
                                    if (IsEncryptionRequiredByDevice(newAcu))
                                        newAcu.EncryptionLibrary = new N2CEWrapper(newAcu.Address);

                                    _associatedACUs.Add(reply.Address, newAcu);
                                    _logger.InfoFormat("{0} set as default protocol", reply.Address);
                                } else {
                                    _logger.InfoFormat("{0} already set as default protocol", reply.Address);
                                }
                            }
                        }
                    }
                    // The count includes units already in the map as well as those just added.
                    _logger.InfoFormat("setting {0} possible ACUs to default", updates);
                } while (patience > 0);
                _logger.Info("...then ask them again to confirm...");
            }
            return PortOpen;
        }
        /// <summary>
        /// The list is rebuilt on every call. DeviceType.Classic (1) is the only entry, so only that type
        /// counts as unsupported.
        /// </summary>
        private bool IsUnsupportedDevice(DeviceType device) {
            List<DeviceType> unsupportedDevices = new List<DeviceType>() {
                DeviceType.Classic
            };

            return unsupportedDevices.Contains(device);
        }
        /// <summary>
        /// Runs the full detection pass. After the rounds end, it configures polling for rejected
        /// addresses, marks units that did not respond as offline, sets the polling wait, registers
        /// for events, sets the time and clears _detectRequested. Every one of these steps is
        /// skipped if shutdown interrupts a wait.
        /// </summary>
        private void DoDetect() {
            INet2Message msg;
            int patience;
            List<uint> newClassicACUs;
            List<uint> unsupportedACUs;
            int type;
            int revision;
            byte activeBank;
            int version;
            _logger.Info("Detect");
            msg = new Net2Message();
            // Patience works as in QosOpenChannel: it is reset to 5 only when a unit is handled
            // past the classic and unsupported checks. Replies from classic or
            // unsupported units alone do not extend detection.
            patience = 5;
            // Addresses that fail AuthoriseACUDealer.IsACUValid are collected here. Each address
            // is stored once, although a unit can answer in several rounds.
            newClassicACUs = new List<uint>();
            // Addresses whose type IsUnsupportedDevice rejects are collected here, also without
            // duplicates.
            unsupportedACUs = new List<uint>();
            // Runs before any reply is matched against _associatedACUs.
            CreateAssociatedACUs();
            _logger.Info("Detect: set default protocol");
            msg.FunctionCode = FunctionCodes.WAKE_UP;
            msg.Data = new byte[1] { 1 };
            BroadCast(msg);
            Thread.Sleep(4000);
            // Read once before the rounds, so its database query runs once per detection pass.
            bool classicACUsAllowed = CanAddClassicControlUnits();
            do {
                _logger.Info("Detect called");
                // msg is also used for the detail query and SHUT_UP inside the reply loop, so all
                // three fields must be reset before each WHOS_THERE.
                msg.Address = 0;
                msg.FunctionCode = FunctionCodes.WHOS_THERE;
                msg.Data = new byte[1] { 8 };
                Write(msg);
                _logger.Info("Detect: get default protocol");
                // The 700 ms wait is split into 100 ms steps so a shutdown can end detection
                // within one step. The return skips every step after the loop, so _detectRequested
                // is left as it was.
                for (int wait = 0; wait < 7; wait++) {
                    if (App.ShuttingDown)
                        return;

                    Thread.Sleep(100);
                }
                Net2Messages replies = Read((FunctionCodes)23);
                _logger.InfoFormat("Detect got {0} default responses", replies.Count);
                patience -= 1;
                int updates = 0;
                foreach (INet2Message defaultMessage in replies) {
                    if (defaultMessage.ChecksumOK && (int)defaultMessage.FunctionCode == 0x17 && defaultMessage.Data.Length == 5) {
                        version = int.Parse(defaultMessage.Data[0].ToString(CultureInfo.InvariantCulture) + defaultMessage.Data[1].ToString("x2", CultureInfo.InvariantCulture) + defaultMessage.Data[2].ToString("x2", CultureInfo.InvariantCulture) + defaultMessage.Data[3].ToString("x2", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                        type = int.Parse(defaultMessage.Data[4].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                        // Units that fail this check are only noted. They get no SHUT_UP and no
                        // ACU object, and they do not reset patience.
                        if (AuthoriseACUDealer.IsACUValid(defaultMessage.Address) == false) {
                            if (newClassicACUs.Contains(defaultMessage.Address) == false) {
                                newClassicACUs.Add(defaultMessage.Address);
                            }
                        } else {
                            // These defaults apply to every reply and remain when the unit is not
                            // type 1 or 3, or when all detail attempts fail.
                            activeBank = 0;
                            revision = 1;
                            if (IsUnsupportedDevice((DeviceType)type)) {
                                if (unsupportedACUs.Contains(defaultMessage.Address) == false) {
                                    unsupportedACUs.Add(defaultMessage.Address);
                                }
                            } else if ((App.ExtendedUserMode == false) || (type == 3)) {
                                // continue moves to the next reply, so a type 1 unit that is not
                                // allowed is never sent SHUT_UP and does not reset patience.
                                if (type == 1 && classicACUsAllowed == false)
                                    continue;

                                // Only types 1 and 3 get the extended detail query; other
                                // supported types go straight to SHUT_UP with the default revision
                                // and bank.
                                if (type == 1 || type == 3) {
                                    _logger.Info("new ACU");
                                    msg.Address = defaultMessage.Address;
                                    msg.FunctionCode = (FunctionCodes)140;
                                    msg.Data = null;
                                    // Up to five attempts. An exception, a bad checksum or an
                                    // unexpected function code moves to the next attempt, and so
                                    // does a reply whose detail cannot be extracted. Only a
                                    // successful extraction breaks out early. If all five fail,
                                    // the unit is still recorded with revision 1 and bank 0.
                                    for (int retry = 0; retry < 5; retry++) {
                                        INet2Message confReply;
                                        try {
                                            confReply = SendMessage(msg);
                                        } catch (AcuUnavailableException ex) {
                                            _logger.Warn("AcuUnavailableException for address " + msg.Address + ".", ex);
                                            continue;
                                        }
                                        if (confReply.ChecksumOK == false) {
                                            _logger.InfoFormat("ACU not available at {0}.", msg.Address);
                                            continue;
                                        }

                                        if ((int)confReply.FunctionCode != 0xad) {
                                            _logger.InfoFormat("Unexpected response (FC: {0}). ACU not available at {1}.", confReply.FunctionCode, msg.Address);
                                            continue;
                                        }

                                        DeviceDetail deviceDetail = new DeviceDetail();
                                        if (deviceDetail.ExtractDetailFromMessage(confReply)) {
                                            // A type 1 unit gets revision 2 and keeps bank 0,
                                            // because its detail is not inspected further.
                                            if (type == 1) {
                                                _logger.InfoFormat("Device is a legacy .CT. Revision: {0}", defaultMessage.Address);
                                                revision = 2;
                                            } else if (type == 3) {
                                                // A non-zero FPGA version number sets revision 1 and
                                                // bank 0. Otherwise the hardware major version
                                                // decides: for example 0x40 gives revision 2, 0xaf
                                                // gives revision 3, and 0x10 gives revision 2. All
                                                // three of these take the bank from the bootloader
                                                // version.
                                                if (deviceDetail.GetVersionNo(deviceDetail.DeviceInfo.FpgaVersion) != 0u) {
                                                    _logger.InfoFormat("Device at {0} is a legacy ACU or MOXV2. Revision: 0", defaultMessage.Address);
                                                    revision = 1;
                                                    activeBank = 0;
                                                } else {
                                                    // Enumerable.Range takes a start and a count, so
                                                    // this covers hardware major versions 0x3e through
                                                    // 0xeb (174 values). That range also includes 0xaf,
                                                    // which is excluded here so that the Wiegand test
                                                    // below can match it.
                                                    if (Enumerable.Range(0x3e, 0xae).Contains(deviceDetail.DeviceInfo.HardwareVersion.Major) && deviceDetail.DeviceInfo.HardwareVersion.Major != 0xaf) {
                                                        _logger.InfoFormat("Device at {0} is map type Tree and doesn't support sub module config.", defaultMessage.Address);
                                                        activeBank = deviceDetail.GetRevision(deviceDetail.DeviceInfo.BootloaderVersion);
                                                        revision = 2;
                                                    } else {
                                                        if (deviceDetail.DeviceInfo.HardwareVersion.Major == 0xaf) {
                                                            _logger.InfoFormat("Device at {0} is a Wiegand type device.", defaultMessage.Address);
                                                            activeBank = deviceDetail.GetRevision(deviceDetail.DeviceInfo.BootloaderVersion);
                                                            revision = 3;
                                                        } else {
                                                            _logger.InfoFormat("Device at {0} is non-Wiegand type device.", defaultMessage.Address);
                                                            _logger.InfoFormat("Device at {0} doesn't support NCPv2.", defaultMessage.Address);
                                                            activeBank = deviceDetail.GetRevision(deviceDetail.DeviceInfo.BootloaderVersion);
                                                            revision = 2;
                                                        }
                                                    }
                                                }

                                                // Only type 3 units store Ethernet details. A
                                                // failure is logged and does not stop the unit being
                                                // recorded.
                                                if (deviceDetail.StoreEthernetDetail(msg.Address) == false)
                                                    _logger.WarnFormat("Failed To Store Ethernet details for address:{0}", msg.Address);
                                            }

                                            break;
                                        } else {
                                            _logger.ErrorFormat("Detect Failed to process Extended detail message from {0}", defaultMessage.Address);
                                        }
                                    }
                                }

                                // Patience is reset only here, after the classic, unsupported and
                                // mode checks have passed.
                                patience = 5;
                                _logger.InfoFormat("Detect setting device at {0} to new address", defaultMessage.Address);
                                msg.FunctionCode = FunctionCodes.SHUT_UP;
                                msg.Data = null;
                                msg.Address = defaultMessage.Address;
                                try {
                                    SendMessage(msg);
                                } catch (AcuUnavailableException ex) {
                                    _logger.Warn("AcuUnavailableException for address " + msg.Address + ".", ex);
                                }

                                ACU activeControlUnit = null;
                                bool newAcuDiscovered = false;
                                // When new units are allowed, an unknown address creates an ACU. A
                                // known address has its entry refreshed and written back with
                                // UpdateDatabaseRecord.
                                if (AllowNewACUs) {
                                    updates += 1;
                                    if (_associatedACUs.ContainsKey(defaultMessage.Address) == false) {
                                        activeControlUnit = new ACU(defaultMessage.Address) {
                                            CommsChannel = this,
                                            Type = type,
                                            Revision = revision,
                                            Version = version,
                                            Online = true,
                                            ActiveBank = activeBank
                                        };
                                        if (IsEncryptionRequiredByDevice(activeControlUnit))
                                            activeControlUnit.EncryptionLibrary = new N2CEWrapper(activeControlUnit.Address);

                                        _associatedACUs.Add(defaultMessage.Address, activeControlUnit);
                                        _logger.InfoFormat("New ACU at {0} has a default address of {1} and is of type {2}, revision {3}", activeControlUnit.Address, defaultMessage.Address, activeControlUnit.Type, activeControlUnit.Revision);
                                    } else {
                                        activeControlUnit = _associatedACUs[defaultMessage.Address];
                                        activeControlUnit.CommsChannel = this;
                                        if (((activeControlUnit.Type != type) || (activeControlUnit.Revision != revision)) || (activeControlUnit.Version != version))
                                            _logger.WarnFormat("Type change: {0} {1}|{3} {2}|{4} {5}|{7} {6}|{8}", defaultMessage.Address, activeControlUnit.Type, type, activeControlUnit.Revision.GetValueOrDefault(-1), revision, activeControlUnit.Version, version);

                                        activeControlUnit.Type = type;
                                        activeControlUnit.Revision = revision;
                                        activeControlUnit.ActiveBank = activeBank;
                                        activeControlUnit.Version = version;
                                        activeControlUnit.Online = true;
                                        _logger.InfoFormat("Known device type {0}", activeControlUnit.Address);
                                        // An existing encryption library is kept; one is created
                                        // only when the unit has none.
                                        if (IsEncryptionRequiredByDevice(activeControlUnit)) {
                                            if (activeControlUnit.EncryptionLibrary == null)
                                                activeControlUnit.EncryptionLibrary = new N2CEWrapper(activeControlUnit.Address);
                                        }

                                        ACUDAO.UpdateDatabaseRecord(activeControlUnit);
                                    }
                                } else {
                                    // When new units are not allowed, the address must already
                                    // belong to this channel or be found among other channels'
                                    // units. Otherwise the unit is not recorded. The other
                                    // channels' set is fetched again for each accepted reply.
                                    ACUs acusFromOtherChannel = ACUDAO.GetACUsFromOtherChannels(ID);
                                    if (_associatedACUs.ContainsKey(defaultMessage.Address)) {
                                        activeControlUnit = _associatedACUs[defaultMessage.Address];
                                        activeControlUnit.CommsChannel = this;
                                        activeControlUnit.Type = type;
                                        activeControlUnit.Version = version;
                                        activeControlUnit.Revision = revision;
                                        activeControlUnit.ActiveBank = activeBank;
                                        activeControlUnit.Online = true;
                                        _logger.InfoFormat("ACU {0} responded on nominated channel", activeControlUnit.Address);
                                        ACUDAO.UpdateDatabaseRecord(activeControlUnit);
                                    } else if (acusFromOtherChannel.ContainsKey(defaultMessage.Address)) {
                                        // In this branch, updates counts only units taken over
                                        // from another channel, not units already on this one.
                                        updates += 1;
                                        activeControlUnit = acusFromOtherChannel[defaultMessage.Address];
                                        acusFromOtherChannel.Remove(defaultMessage.Address);
                                        activeControlUnit.CommsChannel = this;
                                        activeControlUnit.Type = type;
                                        activeControlUnit.Version = version;
                                        activeControlUnit.Revision = revision;
                                        activeControlUnit.ActiveBank = activeBank;
                                        // Firmware update mode is loaded only for units moved from
                                        // another channel.
                                        activeControlUnit.GetFirmwareUpdateModeFromDB();
                                        activeControlUnit.Online = true;
                                        if (IsEncryptionRequiredByDevice(activeControlUnit))
                                            activeControlUnit.EncryptionLibrary = new N2CEWrapper(activeControlUnit.Address);

                                        // The moved unit is added to this channel's map so later
                                        // rounds treat it as known.
                                        _associatedACUs.Add(defaultMessage.Address, activeControlUnit);
                                        _logger.InfoFormat("ACU at {0} responded on a different channel: {1} ", activeControlUnit.Address, activeControlUnit.CommsChannel.ID);
                                        ACUDAO.UpdateDatabaseRecord(activeControlUnit);
                                    } else {
                                        newAcuDiscovered = true;
                                        _logger.Info("New ACU on a new channel");
                                    }
                                }

                                // Every unit recorded here gets a polling slot, a database row,
                                // its polling config and an ACUStatus notification. The slot is
                                // assigned before SetPollingConfig because that call reads
                                // PollingSlot.
                                if (newAcuDiscovered == false) {
                                    activeControlUnit.RespondedToLastDetect = true;
                                    ACUDAO.AssignPollingSlot(activeControlUnit);
                                    ACUDAO.AddACUToDatabase(activeControlUnit);
                                    SetPollingConfig(activeControlUnit.Address, activeControlUnit.PollingSlot);
                                    _logger.InfoFormat("ACU {0} added to database", activeControlUnit.Address);
                                    Net2Notification detectedNotification = new Net2Notification(NOTIFICATION_TYPE.ACUStatus) {
                                        EventDateTime = DateTime.Now,
                                        Addrs = defaultMessage.Address,
                                        CommsChannelID = _channelId
                                    };
                                    // The notification carries local time and the unit's default
                                    // address for this channel.
                                    _eventNotificationPipe.AddNotification(detectedNotification);
                                } else {
                                    _logger.Info("non-QOS ACU existing or N3000 comms channel, not detected");
                                }
                            }
                        }
                    }
                }

                _logger.InfoFormat("{0} default responses", updates);
            } while (patience > 0);

            // Rejected addresses get polling config with 10000 in the argument that receives
            // PollingSlot above. They get no ACU object, database row or SHUT_UP.
            foreach (uint newACUAddress in newClassicACUs) {
                SetPollingConfig(newACUAddress, 10000u);
            }

            foreach (uint unsupportedDevice in unsupportedACUs) {
                SetPollingConfig(unsupportedDevice, 10000u);
                _logger.InfoFormat("Unsupported device at address: {0}", unsupportedDevice);
            }

            _logger.Info("...then ask to confirm addresses were set");
            MarkNonResponsiveACUsAsOfflineInDB();
            // The wait is 10000 when the map holds any unit and 0 when it is empty.
            _pollingWaitTime = (_associatedACUs.Count > 0)? 10000 : 0;
            _logger.InfoFormat("_pollingWaitTime {0}", _pollingWaitTime);
            RegisterForACUEvents();
            SetAcuTime(DateTime.Now, 0u);
            // Cleared only when detection reaches its end.
            _detectRequested = false;
        }
        /// <summary>
        /// For product type 2, classic units are allowed only when the count of distinct non-null
        /// CommsChannel values in tblACUConfig that match an ID in tblCommsChannel is zero. For
        /// example, two rows on existing channel 1 give a count of 1, so the result is false. Every
        /// other product type returns true.
        /// </summary>
        private bool CanAddClassicControlUnits() {
            if ((int)Zalleren.Net2.Utils.Licencing.GetProductType() == 2) {
                return (Zalleren.Net2.Utils.DataProvider.ExecuteScalar("SELECT COUNT(CommsChannel) FROM (SELECT DISTINCT CommsChannel FROM tblACUConfig WHERE CommsChannel IS NOT NULL) AS TempTble WHERE CommsChannel IN(SELECT ID FROM tblCommsChannel)", -1) == 0);
            } else {
                return true;
            }
        }
    }
}
