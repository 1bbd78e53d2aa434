using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

using log4net;

using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.OccurrenceController;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Allows an inquiry on the present collection of nanos identified by EUI64MAC.
    /// </summary>
    public sealed partial class Nanos : Dictionary<ulong, INano>, INanos
    {
        /// <summary>
        /// The actual nano represented by a 64bit address
        /// </summary>
        private partial class Nano : INano
        {
            /// <summary>
            /// Ping a given nano with some given data. We expect it to echo the data back.
            /// </summary>
            /// <param name="outboundEchoPattern">Data to echo</param>
            public bool Ping(byte[] outboundEchoPattern)
            {
                byte[] responseData;

                Byte responseSequence;

                // SendCommand fills responseData and responseSequence. The send result is what
                // this method returns, whether or not the echo matches.
                bool sent = SendCommand(Commands.EchoRequest, outboundEchoPattern, this.UsingAirChannel, this.UsingAirChannel, _macAddress, out responseData, out responseSequence); //! always returns true

                // A null reply means nothing came back, so the ping fails here before any length
                // check runs.
                if (responseData == null)
                {
                    _logger.WarnFormat("Ping response from Nano address {0:X} was null", this.Eui64Mac.SerialNumber);
                    return false;
                }

                // The reply must be one length byte followed by the echoed pattern. For example, a
                // 4-byte pattern should come back as 5 bytes, with responseData[0] equal to 4.
                if (sent && ((outboundEchoPattern.Length + 1) == responseData.Length)) // '1' is the length byte preceding the echo data
                {
                    // compare the data in the response with the data in the request.
                    bool comparison = outboundEchoPattern.Where((t, i) => (responseData[i + 1] == t) == true).Any();

                    // The comparison result is only written to the log. It does not change the
                    // return value.
                    _logger.InfoFormat("Comparison between response and request was '{0}' - For Nano: {1:X}", comparison, this.Eui64Mac.SerialNumber);

                    // the byte preceding the echoed data should be the length of the data sent
                    if (responseData[0] == outboundEchoPattern.Length)
                    {
                        return sent;
                    }
                }

                // Reached when the reply length or the leading length byte is wrong. The send
                // result is still returned.
                _logger.InfoFormat("Responce timeout or length error For Nano: {0:X}", this.Eui64Mac.SerialNumber);

                return sent;
            }

            /// <summary>
            /// Sound the alarm on a given nano. We don't care if we don't get a response. 
            /// </summary>
            public bool SoundAlarm()
            {
                byte[] request = new byte[1];
                // A value of 1 in the single request byte asks for the alarm to sound.
                request[0] = 1;

                return this.SendCommand(Commands.AlarmSoundNano, request);
            }

            /// <summary>
            /// Silence the alarm on the given nano. We don't care if we don't get a response. 
            /// </summary>
            public bool SilenceAlarm()
            {
                // The single request byte is left at zero. It is sent with the same command that
                // SoundAlarm uses.
                byte[] request = new byte[1];
                return this.SendCommand(Commands.AlarmSoundNano, request);
            }

            public void UpdateNanoTime()
            {
                int retry = 0;
                bool success = false;
                RealTimeClockRecord rtc;

                // Up to 4 attempts are made, with App.SafeSleep(256) between failures.
                while ((!success) && (retry < 4))
                {
                    success = UpdateRtc(out rtc);
                    // rtc holds the record built on the latest attempt, so the logged time is what
                    // was sent.
                    _logger.InfoFormat("Nano UpdateRTC was {0} retry {1}, Current date '{2}' Hours '{3}' Mins '{4}' Seconds '{5}'", success, retry, Convert.ToString(rtc._date), Convert.ToString(rtc._hours), Convert.ToString(rtc._minutes), Convert.ToString(rtc._seconds));

                    if (!success)
                    {
                        retry += 1;
                        App.SafeSleep(256);
                    }
                }

                // TimeSetOnBind is set only after a successful send. It is never cleared here.
                if (success) TimeSetOnBind = true;
            }

            public bool UpdateRtc()
            {
                // Now create the record.
                RealTimeClockRecord rtcr = new RealTimeClockRecord();

                // This sends a record built at the moment of the call, using its
                // SummerTimeByteArray form.
                return this.SendCommand(Commands.SetDateAsync, rtcr.SummerTimeByteArray());
            }

            /// <summary>
            /// Sends the current time & date to the nano.
            /// </summary>
            /// <param name="rtc">The sent date and time</param>
            /// <returns>Indication of success or failure</returns>
            private bool UpdateRtc(out RealTimeClockRecord rtc)
            {
                // Now create the record.
                rtc = new RealTimeClockRecord();

                bool sent = this.SendCommand(Commands.SetDateAsync, rtc.SummerTimeByteArray());
                
                return sent;
            }

            public RealTimeClockRecord RtClockRead()
            {
                RealTimeClockRecord rtc = null;

                // The empty array is replaced by the reply through the ref parameter.
                byte[] data = new byte[0];

                SendReadCommand((Byte)Commands.ReadDate, ref data);

                // Only an exact 2-byte reply is parsed. Any other length makes this method return
                // null.
                if (data.Length == 2)
                {
                    rtc = new RealTimeClockRecord();

                    rtc.SetFromByteArray(data);
                }

                return rtc;
            }

            public bool GetAcuDetail(ref AcuDetails details)
            {
                var ok = false;

                // The same buffer carries the request and is replaced by the reply. The first two
                // bytes are 1 and 0, and the rest are zero.
                var request = new byte[5];

                request[0] = 1;
                request[1] = 0;

                if (SendReadCommandPlusData((Byte)Commands.DeviceDetailsSingle, ref request))
                {
                    // Replies shorter than 14 bytes are rejected without touching details.
                    if (request.Length >= 14)
                    {
                        details.SetFromByteArray(request);

                        ok = true;
                    }
                    else
                    {
                        _logger.ErrorFormat("ACU Details request was {0} bytes from nano", request.Length);
                    }
                }
                else
                {
                    _logger.Error("ACU details request returned false");
                }

                return ok;
            }

            /// <summary>
            /// Is this nano message a new message or an old message. We check via the supplied sequenceId and timestamp.
            /// </summary>
            /// <param name="timestamp">Time of the supplied event</param>
            /// <param name="sequenceId">Number of the supplied event</param>
            /// <returns>true if its a new event. Otherwise false - its one we have already seen and stored for sure</returns>
            public bool IsNewEvent(uint timestamp, byte sequenceId)
            {
                // Each event gets the key timestamp * 256 + sequenceId. For example, timestamp
                // 1000 with sequence 5 gives 256005, so the sequence byte orders events that share
                // a timestamp.
                bool isNewEvent = false;

                // A stored key of zero means no event has been seen yet, so the first event is
                // always accepted.
                if (_lastEventId != 0)
                {
                    var thisEventId = ((ulong)timestamp * 256) + (ulong)sequenceId;

                    // A key above the last one is new and becomes the reference for later events.
                    if (thisEventId > _lastEventId)
                    {
                        isNewEvent = true;
                        _lastEventId = thisEventId;
                    }
                    else
                    {
                        // A key more than 3 below the last one is taken as a counter restart or
                        // wrap. It is accepted and becomes the new reference, so the device is not
                        // locked out after a reset. For example, a last key of 256005 and a new
                        // key of 256001 differ by 4, so the event is accepted.
                        if ((_lastEventId - thisEventId) > 3)
                        {
                            _logger.InfoFormat("Overflow ID {0} last ID {1} difference {2}", thisEventId, _lastEventId, _lastEventId - thisEventId);

                            _lastEventId = thisEventId;
                            isNewEvent = true;
                        }
                        else
                        {
                            // A key equal to the last one, or at most 3 below it, is treated as a
                            // repeat and dropped without changing the reference.
                            _logger.InfoFormat("Skipping: new {0}, timer ticks {1}, sequence id {2}, ID {3} last ID {4}", false, timestamp, sequenceId, thisEventId, _lastEventId);
                        }
                    }
                }
                else
                {
                    _logger.Info("First message");
                    isNewEvent = true; // First message
                    // Record the first key so the next event is compared against it.
                    _lastEventId = (uint)((timestamp * 256) + sequenceId);
                }

                return isNewEvent;
            }

            #region For performance statistics
            /// <summary>
            /// After an AirCommsServer restart, did this nano request the current time and date?
            /// </summary>
            public bool TimeSetOnBind { get; set; }

            public uint RebindFailureCount { get; set; }

            /// <summary>
            /// The signal strengths are in this format: 255 - [81 -> 2] where -31 is the minimum RSSI (rubbish) and -1 is the maximum (amazing)
            /// and 0 is a communication problem
            /// </summary>
            /// <param name="signalStrength">The reported signal strength</param>
            /// <param name="evtTime">Time of the event (local). Generally, can be assumed to be 'now' unless logging old data.</param>
            public void HeartbeatReceived(byte signalStrength, DateTime evtTime)
            {
                // The sample is stored only when the channel has a bound address, because that
                // address keys the sample.
                if (UsingAirChannel.Eui64MacAddress != null)
                {
                  SignalStrengthStats.SubmitSample(this.Eui64Mac.SerialNumber, signalStrength, UsingAirChannel.Eui64MacAddress.SerialNumber, evtTime);
                }
                else
                {
                    _logger.Info("Invalid device");
                }
            }
            #endregion

            /// <summary>
            /// n > 0 then counter positive. n == 0 negative. n == uint.maxvalue not valid but may be ignored.
            /// </summary>
            public uint OnlineStatusCountdown
            {
                get
                {
                    return _onlineStatusCountdown;
                }
            }

            /// <summary>
            /// Update the "online" status countdown.
            ///
            /// 0 = device is offline/trouble
            /// >0 = device is online.
            ///
            /// If set to >0 for the first time then a set mode ensues.
            /// </summary>
            /// <param name="countdownValue">The new countdown value from the heartbeat message</param>
            /// <param name="received">Time we received the message over the air</param>
            public void SetOnlineStatusCountdown(uint countdownValue, DateTime received)
            {
                // The receive time is recorded before the update, and this path always writes the
                // change to the database.
                _lastMessageIn = received;

                this.UpdateOnlineStatusCountdown(countdownValue, true);
            }

            public uint AsleepStatusCountdown
            {
                get
                {
                    return _asleepStatusCountdown;
                }

                set
                {
                    UpdateAsleepStatusCountdown(value, true);
                }
            }

            /// <summary>
            /// Update the "onlin" status countdown.
            /// </summary>
            /// <param name="newOnlineStatusCountdown">Countdown value</param>
            /// <param name="updateStatusInDb">Should we reflect this change in the database?</param>
            public void UpdateOnlineStatusCountdown(uint newOnlineStatusCountdown, bool updateStatusInDb)
            {
                // Peripherals allow counts up to OnlineStatusCountdownMaximum, and other types
                // allow at most 3. Any larger value is forced to 0, which marks the device offline
                // or in trouble.
                if (newOnlineStatusCountdown > (Type == DeviceType.Peripheral ? OnlineStatusCountdownMaximum : 3u))
                {
                    _logger.ErrorFormat("Nano OS countdown {0} - Clamping", OnlineStatusCountdown);

                    newOnlineStatusCountdown = 0;
                }

                // Only a real change is processed, so a repeated heartbeat with the same count
                // writes nothing.
                if ((newOnlineStatusCountdown >= 0) && (newOnlineStatusCountdown != _onlineStatusCountdown))
                {
                    // If need to write to the db.
                    if (updateStatusInDb)
                    {
                        // The countdown is stored on every change, not only on online/offline
                        // transitions.
                        SignalStrengthStats.SubmitNanoCountdown(this.Eui64Mac.SerialNumber, newOnlineStatusCountdown, false);
                    }

                    // Getting back online
                    // Or going offline
                    // Or at a set mode from scratch
                    if ((_onlineStatusCountdown == 0 && newOnlineStatusCountdown > 0) ||
                        (_onlineStatusCountdown > 0 && newOnlineStatusCountdown == 0) ||
                        (!_setInitialStatus))
                    {
                        // Log it and check it into the db
                        #region Log it

                        if (_type == DeviceType.Peripheral)
                        {
                            Net2Notification notification = new Net2Notification()
                            {
                                NotificationType = NOTIFICATION_TYPE.Net2Comms
                            };

                            RaiseStatusChangeNotificationEvent(notification);
                        }

                        // On the first pass _setInitialStatus is still false, so the initial state
                        // raises a notification but stores no online or trouble event.
                        if (_setInitialStatus)
                        {
                            Net2Event evt = new Net2Event(this.Eui64Mac.SerialNumber)
                            {
                                EventType = (_onlineStatusCountdown == 0 && newOnlineStatusCountdown > 0) ? Net2EventTypes.PeripheralOnline : Net2EventTypes.PeripheralTrouble
                            };

                            if (_type == DeviceType.Peripheral)
                            {   // Only log nano states.
                                if (!Net2EventDAO.WriteEventToDB(evt))
                                {
                                    _logger.Warn("Error when storing status change event");
                                }
                            }
                        } 
                        #endregion

                        // After this point, only real 0 ↔ positive transitions reach the logging
                        // block.
                        _setInitialStatus = true;

                        _logger.InfoFormat("Nano {0:X} ACU Online countdown '{1}'", this.Eui64Mac.SerialNumber, newOnlineStatusCountdown);
                    }

                    _onlineStatusCountdown = newOnlineStatusCountdown;
                }
            }

            /// <summary>
            /// Lists the device types that count as this variant. All other types return false.
            /// </summary>
            public bool IsPaxlockVariant()
            {
                switch (this.Type)
                {
                    case DeviceType.SiteWireless:
                    case DeviceType.EasyProx:
                    case DeviceType.SiteWIFI:
                    case DeviceType.EasyProxWIFI:
                    case DeviceType.SiteWIFIPOE:
                    case DeviceType.Site:
                        return true;

                    default:
                        return false;
                }
            }

            /// <summary>
            /// Update the EasyProx asleep "wake now" countdown status. When the device falls asleep or wakes up
            /// the change is notified and stored as an event.
            /// </summary>
            /// <param name="newAsleepStatusCountdownValue">Countdown value</param>
            /// <param name="updateStatusInDb">Should we update the status in the database as well?</param>
            public void UpdateAsleepStatusCountdown(uint newAsleepStatusCountdownValue, bool updateStatusInDb)
            {
                // Peripherals have no asleep countdown, so calls for them are ignored.
                if (Type == DeviceType.Peripheral)
                {
                    _logger.Warn("Called UpdateAsleepStatusCountdown on a Paxlock - ignored");

                    return;
                }

                // The limit depends on LowPowerMode. Values above it are forced to 0.
                if (newAsleepStatusCountdownValue > (LowPowerMode ? AsleepProxOneStatusCountdownMaximum : EasyproxNanoAsleepCountdownMaximum))
                {
                    _logger.ErrorFormat("Nano Asleep countdown {0} - Clamping", newAsleepStatusCountdownValue);

                    newAsleepStatusCountdownValue = 0;
                }

                if (updateStatusInDb)
                {
                    // This runs on every call, even when the value is unchanged. A count of 0 is
                    // stored as offline, and 3 is passed as a number of hours.
                    NanoDAO.UpdateEasyproxOffline(newAsleepStatusCountdownValue == 0, Eui64Mac.SerialNumber, 3); // hours
                }

                if (newAsleepStatusCountdownValue != _asleepStatusCountdown)
                {
                    // Getting asleep
                    // Or going awake
                    if ((_asleepStatusCountdown == 0 && newAsleepStatusCountdownValue > 0) ||
                        (_asleepStatusCountdown > 0 && newAsleepStatusCountdownValue == 0))
                    {   // Log it and check it into the db
                        #region Log it

                        Net2Notification notification = new Net2Notification()
                        {
                            NotificationType = NOTIFICATION_TYPE.Net2Comms
                        };

                        RaiseStatusChangeNotificationEvent(notification);

                        _logger.InfoFormat("Nano {0} ACU Awake countdown updated to {1}", this.Eui64Mac.SerialNumber, newAsleepStatusCountdownValue);

                        Net2Event evt = new Net2Event(this.Eui64Mac.SerialNumber)
                        {
                            EventType = (_asleepStatusCountdown == 0) && newAsleepStatusCountdownValue > 0 ? Net2EventTypes.PeripheralOnline : Net2EventTypes.PeripheralTrouble
                        };

                        if (!Net2EventDAO.WriteEventToDB(evt))
                        {
                            _logger.Warn("Error when storing status change event");
                        }

                        #endregion
                    }
                }

                // The new value is stored even when it did not change, after the transition checks
                // have read the old value.
                _asleepStatusCountdown = newAsleepStatusCountdownValue;
            }

            /// <summary>
            /// An enumerated description of the state of the nano peripheral. A change is notified,
            /// stored in the database and passed on to the occurrence controller.
            /// </summary>
            public byte Status
            {
                set
                {
                    // Only a changed value is acted on.
                    if (value != _status)
                    {
                        _status = value;

                        // The online flag comes from the online countdown, not from the status
                        // byte.
                        bool bOnline = (OnlineStatusCountdown > 0);

                        // The first notification carries the converted ACU status, and that status
                        // is also written to PERIPHERAL.ACUONLINE.
                        Net2Notification notification = new Net2Notification(NOTIFICATION_TYPE.Net2Comms)
                        {
                            EventDateTime = DateTime.Now,
                            AcuStatusChanged = true,
                            Online = bOnline,
                            Addrs = this.Eui64Mac.SerialNumber,
                            AcuStatus = ConvertToNet2ClassicStatus(_status)
                        };

                        RaiseStatusChangeNotificationEvent(notification);

                        // Update the AcuOnline flag in the SQL table. This is checked by various methods including the AccessEventService
                        // to decide whether to display the Panel online or PANEL IS OFFLINE message on the output window
                        ulong nanoMac = this.Eui64Mac.SerialNumber;
                        DataProvider.ExecuteNonQuery(string.Format("UPDATE dbo.PERIPHERAL SET ACUONLINE = {0} WHERE ADDRS = {1}", notification.AcuStatus, nanoMac));

                        // A second AirComms notification carries only the online state. This one
                        // is raised and also handed to the occurrence controller.
                        notification = new Net2Notification(NOTIFICATION_TYPE.AirComms)
                        {
                            EventDateTime = DateTime.Now,
                            Online = bOnline,
                            Addrs = this.Eui64Mac.SerialNumber
                        };

                        RaiseStatusChangeNotificationEvent(notification);

                        OccurrenceControllerSingleton.Instance.AddNotification(notification);
                    }

                    _status = value;
                }
            }

            /// <summary>
            /// The nano's bound 64 bit address.
            /// </summary>
            public EUI64MAC Eui64Mac
            {
                get
                {
                    return _eui64Mac;
                }
            }

            /// <summary>
            /// Is this Nano being subject to a reinstatement?
            /// </summary>
            public bool Reinstating
            {
                get
                {
                    return _reinstating;
                }
            }

            /// <summary>
            /// Create the images and request reinstatement.
            /// </summary>
            private void CreateDefaultImagesAndRequestReinstate()
            {
                // Both images are created before reinstatement is requested, so the request has
                // images to work from.
                _flash.CreateImage();
                _eeprom.CreateImage();
                RequestReinstate();
            }
        }
    }
}
