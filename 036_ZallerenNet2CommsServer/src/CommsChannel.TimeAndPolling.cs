/*
 * Runs the time-related messaging and the polling cycle for the ACUs held in _associatedACUs.
 * DoPoll calls PeriodicCheck, then InvokePoll, which raises every ACU's offline counter, writes
 * the poll frame, waits and parses the replies into _pollMessages; each valid reply resets its
 * ACU's counter, may pass through CheckAccessibility and may drain that ACU's events.
 * ValidateAndCorrectEventTime replaces implausible event times and stamps _broadcastTimeUpdateAt.
 * SetAcuTime packs a formatted date into decimal byte pairs, and the SetDaylightSavingTimes
 * overloads push DST data to all online ACUs with retries or to chosen addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using log4net;
using Zalleren.Net2.Utils;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.CommsServer.Exceptions;

namespace Zalleren.Net2.CommsServer
{
    public abstract partial class CommsChannel : ICommsChannel, IDisposable
    {
        /// <summary>
        /// Card-list and terminal-mode changes clear all anti-passback verification state first;
        /// the clearing happens even during shutdown, while the write itself is skipped once
        /// App.ShuttingDown is set.
        /// </summary>
        private void BroadCast(INet2Message msg)
        {
            _logger.InfoFormat(global::bm.mp(235835), msg.FunctionCode);
            switch (msg.FunctionCode)
            {
                case FunctionCodes.AddCardToAllowedList:
                case FunctionCodes.RemoveCardFromAllowedList:
                case FunctionCodes.ClearAllowedCardlist:
                case FunctionCodes.SetterminalMode:
                    AntiPassbackVerification.ClearAll();
                    break;
            }

            if (!App.ShuttingDown)
            {
                Write(msg);
            }
        }

        /// <summary>
        /// The event's absolute time is EventTimeOrigin plus EventTime seconds; if that is more
        /// than 60 s ahead of now, or EventTime is zero, EventTime is replaced by the seconds from
        /// origin to now. Example: now is origin + 1000 s and EventTime is 1200, so 1200 &gt; 1060
        /// and EventTime becomes 1000.
        /// </summary>
        protected void ValidateAndCorrectEventTime(Net2Event net2Event)
        {
            if (net2Event == null)
            {
                throw new ArgumentNullException(global::bm.mp(235813), global::bm.mp(235867));
            }

            var timeNow = DateTime.Now;

            var timeErrorTreshold = timeNow.AddSeconds(60);
            if (net2Event.EventTimeOrigin.AddSeconds(net2Event.EventTime) > timeErrorTreshold || net2Event.EventTime == 0)
            {
                _logger.InfoFormat(global::bm.mp(235840), net2Event.Addrs, net2Event.EventType, net2Event.EventTime, timeNow.Ticks);

                // EventTime is held in seconds since the origin, so the elapsed time since the
                // origin is stored in whole seconds; e.g. 2 seconds since origin is stored as 2.
                net2Event.EventTime = (long)(timeNow - net2Event.EventTimeOrigin).TotalSeconds;

                // Records, in DateTime ticks, when the last correction happened.
                this._broadcastTimeUpdateAt = timeNow.Ticks;
            }
        }

        /// <summary>
        /// The formatted date is treated as ASCII digits, and each pair of digits becomes one byte
        /// holding its decimal value, so the characters "23" give (50-48)*10 + (51-48) = 23.
        /// </summary>
        private void SetAcuTime(DateTime now, uint acuAddrs)
        {
            String dateString;
            byte[] dateStringAsBytes;
            byte[] message;

            // DayOfWeek counts Sunday as 0, so this yields Sunday = 1 through Saturday = 7.
            int dayOfWeek = ((int)now.DayOfWeek) + 1;

            dateString = now.ToString(String.Format(CultureInfo.InvariantCulture, global::bm.mp(235681), dayOfWeek), CultureInfo.InvariantCulture);
            dateStringAsBytes = System.Text.Encoding.ASCII.GetBytes(dateString);

            // Two characters become one byte, so the formatted string has to contain an even
            // number of digit characters only.
            message = new byte[dateStringAsBytes.Length / 2];

            for (int i = 0; i < dateStringAsBytes.Length; i += 2)
            {
                message[i / 2] = (byte)((dateStringAsBytes[i] - 48) * 10);
                message[i / 2] += (byte)(dateStringAsBytes[i + 1] - 48);
            }

            // No idea why the time is being sent in such an archaic format,
            // To keep platform compatibility we must leave it as it is.
            SendMessage(new Net2Message(acuAddrs, 0, FunctionCodes.SetRemoteTime, message));
        }

        /// <summary>
        /// One message object is reused, with only its Address changed per ACU. Each online ACU
        /// that is not in firmware update mode gets up to five attempts, stopping at the first
        /// acknowledgement. An exception ends the loop for all remaining ACUs and is only logged.
        /// </summary>
        public void SetDaylightSavingTimes(byte[] data)
        {
            INet2Message response;
            // Captured before filtering, so offline ACUs and ACUs in update mode count as
            // unacknowledged in the summary below.
            int acuCount = this._associatedACUs.Count;
            var dstMessage = new Net2Message
            {
                FunctionCode = FunctionCodes.SetDSTStatus,
                Data = data
            };

            var acknowledgedAddresses = new List<uint>();

            try
            {
                IEnumerable<ACU> onlineAcus = this._associatedACUs.Values.Where(acu => acu.Online && acu.FirmwareUpdateMode == 0);

                foreach (var acu in onlineAcus)
                {
                    dstMessage.Address = acu.Address;
                    for (int attempts = 0; attempts < 5; attempts++)
                    {
                        response = this.SendMessage(dstMessage);

                        if (response.AckReceived)
                        {
                            // The address is taken from the reply, and the unacknowledged list
                            // below is matched against these reply addresses.
                            acknowledgedAddresses.Add(response.Address);
                            break;
                        }
                    }
                }
                if (acuCount > acknowledgedAddresses.Count)
                {
                    StringBuilder withNoAck = new StringBuilder();

                    var unacknowledgedAcus = _associatedACUs.Values.Where(acu => !acknowledgedAddresses.Contains(acu.Address));

                    foreach (var acu in unacknowledgedAcus)
                    {
                        withNoAck.Append(acu.Address);
                        withNoAck.Append(global::bm.mp(235726));
                    }

                    // Drops the final character, which was appended after the last address.
                    withNoAck.Remove(withNoAck.Length - 1, 1);

                    _logger.Info(global::bm.mp(235724) + (acuCount - acknowledgedAddresses.Count) + global::bm.mp(235752) + withNoAck + global::bm.mp(235551));
                }
                else
                {
                    _logger.Info(global::bm.mp(235549));
                }
            }
            catch (AcuUnavailableException e)
            {
                _logger.InfoFormat(global::bm.mp(235561), e.AcuAddress);
            }
            catch (Exception e)
            {
                _logger.InfoFormat(global::bm.mp(235637), e.Message);
            }
        }

        /// <summary>
        /// Each address is handled separately, so a failure for one address is logged and the rest
        /// still get the data.
        /// </summary>
        public void SetDaylightSavingTimes(byte[] data, List<uint> addrs)
        {
            foreach (var addr in addrs)
            {
                this.SetDaylightSavingTimes(data, addr);
            }
        }

        /// <summary>
        /// An unknown address makes the dictionary indexer throw, which is caught and logged. The
        /// same DST data is sent immediately and also queued as a very urgent message, so the ACU
        /// receives it twice.
        /// </summary>
        public void SetDaylightSavingTimes(byte[] data, uint address)
        {
            try
            {
                ACU acu = this._associatedACUs[address];

                this.SendMessage(new Net2Message(acu.Address, 0, FunctionCodes.SetDSTStatus, data));
                this.AddVeryUrgentMessage(new Net2Message(acu.Address, 0, FunctionCodes.SetDSTStatus, data));
            }
            catch (Exception)
            {
                _logger.ErrorFormat(global::bm.mp(231320), address);
            }
        }
        /// <summary>
        /// By default the channel never exits for being idle.
        /// </summary>
        protected virtual bool ExitIfIdle()
        {
            return false;
        }

        /// <summary>
        /// Empty hook, invoked at the start of every DoPoll.
        /// </summary>
        protected virtual void PeriodicCheck()
        {

        }

        /// <summary>
        /// Every ACU's offline counter is raised here and reset in DoPoll only for ACUs that reply,
        /// so the counter tracks consecutive unanswered polls. The input buffer is cleared so that
        /// only bytes arriving after this poll are parsed, after waiting the polling time plus the
        /// network delay.
        /// </summary>
        protected virtual void InvokePoll()
        {
            foreach (ACU acu in this._associatedACUs.Values)
            {
                acu.IncrementOfflineCounter();
            }

            _logger.Debug(global::bm.mp(231332));
            ClearInBuffer();
            Write(POLL_MESSAGE_ARRAY);
            App.SafeSleep(_pollingWaitTime + _networkDelayCoefficientMs);
            _pollMessages.CreateList(_inBuffer, _totalBytesRead, this.CreateEncryptedAcuDictionary());
        }

        protected virtual void EnablePolling()
        {
        }

        protected virtual void DisablePolling()
        {
        }

        /// <summary>
        /// Returns detectRequired unchanged when the ACU is already accessible or detection is
        /// already required. Otherwise it reads the firmware version. For a type 1 ACU with an
        /// undefined signature it also queries version detail, setting Revision to 2 if the reply
        /// carries SendACUVersionDetail and to 1 otherwise. A signature that is still undefined
        /// returns true, and bootloader mode returns false. A differing firmware version returns
        /// true, and a matching version marks the ACU accessible.
        /// </summary>
        private bool CheckAccessibility(uint serialNumber, bool detectRequired)
        {
            INet2Message message;
            ACU acu = _associatedACUs[serialNumber];
            if (!acu.IsAccessible)
            {
                if (!detectRequired)
                {
                    _logger.InfoFormat(global::bm.mp(231381), serialNumber);
                    int firmwareVersion = ReadACUFirmwareVersion(serialNumber, 5, 10);

                    if (acu.Signature == DeviceSignatureEnum.Undefined && (acu.Type == 1))
                    {
                        message = new Net2Message(FunctionCodes.GetACUVersionDetail) { Address = serialNumber };
                        var acuDetailVersion = SendMessage(message);
                        if (acuDetailVersion.ChecksumOK)
                            acu.Revision = acuDetailVersion.FunctionCode == FunctionCodes.SendACUVersionDetail ? 2 : 1;
                    }
                    if (acu.Signature == DeviceSignatureEnum.Undefined)
                    {
                        _logger.WarnFormat(global::bm.mp(231169), serialNumber, acu.Type, acu.Revision);
                        return true;
                    }

                    if (acu.FirmwareUpdateMode == FirmwareUpdateMode.Bootloader)
                        return false;

                    // A version of zero is treated as a failed read, and the ACU stays
                    // inaccessible.
                    if (firmwareVersion != 0)
                    {
                        if (FirmwareFiles[acu.Signature].IsFirmwareVersionDifferent(firmwareVersion))
                        {
                            _logger.InfoFormat(global::bm.mp(231289), serialNumber);
                            detectRequired = true;
                        }
                        else
                        {
                            _logger.InfoFormat(global::bm.mp(231126), serialNumber);
                            acu.SetAccessible();
                        }
                    }
                    else
                    {
                        _logger.ErrorFormat(global::bm.mp(230935), serialNumber);
                    }
                }
            }

            return detectRequired;
        }

        /// <summary>
        /// Returns whether any responding ACU needs detection. When _pollingWaitTime is zero, only
        /// PeriodicCheck runs and the result is false. _pollsWithoutResponse counts consecutive
        /// polls that got no replies.
        /// </summary>
        protected bool DoPoll()
        {
            bool detectRequired = false;
            PeriodicCheck();

            if (_pollingWaitTime != 0)
            {
                InvokePoll();

                if (_pollMessages.Count == 0)
                {
                    _pollsWithoutResponse += 1;
                }

                _logger.DebugFormat(global::bm.mp(230951) + _pollMessages.Count);

                foreach (var item in _pollMessages)
                {
                    try
                    {
                        switch (item.FunctionCode)
                        {
                            case FunctionCodes.Add8Events:

                                _logger.Info(global::bm.mp(230999));

                                if (item.ChecksumOK)
                                {
                                    _logger.InfoFormat(global::bm.mp(231032), item.Address);

                                    if (_associatedACUs.ContainsKey(item.Address))
                                    {
                                        _associatedACUs[item.Address].ResetOfflineCounter();
                                        // The flag is passed in and returned, so once it is true
                                        // it stays true for the remaining replies.
                                        detectRequired = CheckAccessibility(item.Address, detectRequired);
                                    }
                                    else
                                    {
                                        _logger.WarnFormat(global::bm.mp(231010), item.Address);
                                    }

                                    // Events are requested repeatedly, and only acknowledged
                                    // replies from the same address are processed. The loop ends
                                    // when a reply has no more data flagged or comes from another
                                    // address. An unacknowledged reply from the same address that
                                    // still flags more data causes another request.
                                    if (_portSettings.DownloadEvents)
                                    {
                                        INet2Message message;
                                        do
                                        {
                                            message = SendMessage(new Net2Message(item.Address, 0, FunctionCodes.GetAndUpdateEvents)); // Get Event rom ACU
                                            if (message.AckReceived && message.Address == item.Address)
                                            {
                                                ProcessControlUnitEvents(message);
                                            }

                                            if (!message.MoreDataAvailable)
                                            {
                                                break;
                                            }

                                        } while (message.Address == item.Address);
                                    }
                                }
                                break;

                            // Unlike Add8Events, this case downloads nothing and ignores unknown
                            // addresses silently; it refreshes the offline counter and
                            // accessibility and stores the first data byte as the ACU status.
                            case FunctionCodes.EventsAvailable:

                                _logger.DebugFormat(global::bm.mp(230831), item.Address);

                                if (item.ChecksumOK)
                                {
                                    if (_associatedACUs.ContainsKey(item.Address))
                                    {
                                        _associatedACUs[item.Address].ResetOfflineCounter();
                                        detectRequired = CheckAccessibility(item.Address, detectRequired);

                                        if (item.Data.Length > 0)
                                        {
                                            _associatedACUs[item.Address].Status = item.Data[0];
                                        }
                                    }
                                }
                                break;

                            default:
                                _logger.InfoFormat(global::bm.mp(230855), item.FunctionCode.ToString(), item.Address);
                                break;
                        }
                    }
                    catch (AcuUnavailableException e)
                    {
                        _logger.Warn(global::bm.mp(230684) + item.Address + global::bm.mp(230717), e);
                    }
                }


                // Any reply at all resets the consecutive no-response count.
                if (_pollMessages.Count > 0)
                {
                    _pollsWithoutResponse = 0;
                }
            }
            return detectRequired;
        }

    }
}
