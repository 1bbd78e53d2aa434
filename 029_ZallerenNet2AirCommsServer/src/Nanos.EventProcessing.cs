/*
 * Handles an incoming event message from a wireless nano: it refreshes the device's online
 * tracking, checks its status byte and checksums, and may request a reinstate. It then decodes the
 * message's event records and turns each one into a Net2Event. Each record is de-duplicated
 * through the nano's IsNewEvent and its timestamp is clamped when it is zero or ahead of the
 * server clock. The card number is rewritten according to event type, and the event is either
 * filtered out or written to the database and raised as a notification. State is shared through
 * the dictionary entry keyed by MAC address, the heartbeat counter and privacy mode flags on each
 * nano. When more records remain, control loops back through ReadMoreNanoEvents on a background
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Language;
using log4net;
using System.Collections;
using System.Threading;
using Zalleren.Net2.Queues;
using Zalleren.Net2.OccurrenceController;
using Zalleren.Net2.CommsServer;

namespace Zalleren.Net2.AirCommsServer
{
    public sealed partial class Nanos : Dictionary < UInt64, INano >, INanos
    {
        /// <summary>
        /// The dictionary entry for macAddress must already exist, because every this[macAddress]
        /// access throws KeyNotFoundException otherwise; data must hold at least one byte, since
        /// data[0] is read as the status.
        /// </summary>
        private void HandleNewNanoEvents ( UInt64 macAddress , Byte[] data , UInt32 crcFlash , UInt32 crcEeeprom , DateTime received )
        {
            UInt32 serialNo = this[ macAddress ].Eui64Mac.SerialNumber;
            // Online tracking differs by reader type: any type other than net1 gets a restricted
            // online time of 3 via the air channel, while net1 nanos run their own countdown of
            // SEC_TO_OFFLINE_STATE from the received time.
            if(this[ macAddress ].Type != ConnectedReaderTypes.net1 )
            {
                _logger.InfoFormat ( @"SetRestrictedOnlineTime : {0} NanoSerialNo: {1}" , received , serialNo );
                AirChannel.SetRestrictedOnlineTime ( macAddress , received , 3 );
            }
            else
            {
                this[ macAddress ].SetOnlineStatusCountdown ( SEC_TO_OFFLINE_STATE , received );
            }

            // A nano that is reinstating has nothing processed and nothing written; its records
            // are only logged at debug level in the else branch below.
            if (!(this[ macAddress ].Reinstating))
            {
                Byte statusResponse = data[ 0 ];

                // The raw status byte is stored on the nano before any checks, so it is recorded
                // even when the checksum path requests a reinstate.
                this[ macAddress ].Status = statusResponse;
                // The flash and EEPROM checksums are compared only when status bit 0x80 or 0x04 is
                // set; for example, a status of 0x84 or 0x04 triggers the check, while 0x01 skips
                // it.
                if ( ( statusResponse & ( 0x80 | 0x04 ) ) != 0 )
                {
                    if ( !this[ macAddress ].CheckChecksums ( crcFlash , crcEeeprom ) )
                    {
                        if ( !this[ macAddress ].Reinstating )
                        {
                            _logger.DebugFormat(@"Reinstate CompletedReinstateTime : {0} NanoMacAddress : {1} check when received was :{2}", this[macAddress].CompletedReinstateTime, string.Format(@"{0}", macAddress), received);
                            // A reinstate is requested only for messages received after the last
                            // completed reinstate, so a message that was already in flight before
                            // the reinstate finished cannot start another one.
                            if ( received > this[ macAddress ].CompletedReinstateTime )
                            {
                                _logger.ErrorFormat ( @"Requesting reinstate on msg recevied at {0} time nano {1}" , this[ macAddress ].Eui64Mac.FormattedValue , serialNo );
                                this[ macAddress ].RequestReinstate ();
                                _logger.Debug ( @"Sent reinstate request" );
                            }
                            else
                            {
                                
                                    _logger.InfoFormat(@"Ignoring reinstate checksum {0}", string.Format(@"{0}", macAddress));
                                
                            }
                        }
                        else
                        {
                            _logger.InfoFormat ( @"Ignoring reinstate checksum when Reinstating {0}" , this[ macAddress ].Eui64Mac.FormattedValue );
                        }
                    }
                }

                // Counts the records after the first three bytes in 8-byte steps, using integer
                // division; for example, 19 bytes gives (19 - 3) / 8 = 2, and 10 bytes gives 0.
                Int32 readMessages = ( data.Length - 3 ) / 8;

                // The heartbeat counter is shared across all nanos and is used only for the debug
                // log line below.
                _numberOfHeartbeats += 1;
                _logger.DebugFormat ( "Processing nano:{0} heartbeats:{1}" , macAddress , _numberOfHeartbeats );

                IEnumerable < EventRecord > eventRecords = ExtractEventRecords ( data );
                // Records are processed before the sleep check, so the events in this message are
                // kept even if the nano has just gone to sleep.
                ProcessEventRecords ( macAddress , eventRecords );
                // A nano that is now asleep is not polled again, so the follow-up read thread is
                // never started for it.
                if (this[macAddress].IsNowAsleep())
                {
                    _logger.WarnFormat ( @"Not processing events for nano {0} when reinstating" , serialNo );
                    return;
                }

                // With readMessages of 2 or more, or any non-net1 reader, a background thread
                // calls ReadMoreNanoEvents so this handler returns without waiting; being a
                // background thread, it will not keep the process alive at shutdown.
                if ( readMessages > 1 || this[ macAddress ].Type != ConnectedReaderTypes.net1 )
                {
                    // there are more events after this one, get the chances out of the way and go again
                    new Thread ( state => ReadMoreNanoEvents ( macAddress , readMessages ) )
                    {
                        IsBackground = true
                    }.Start ();
                }
            }
            else
            {
                _logger.WarnFormat(@"Not processing events or online nano {0} {1} Time when Was received {2}", this[macAddress].Eui64Mac.FormattedValue, serialNo);
                if (_logger.IsDebugEnabled)
                {
                    // Records are decoded here only so they can appear in the debug log; nothing
                    // is de-duplicated, stored or raised for them.
                    IEnumerable<EventRecord> eventRecords = ExtractEventRecords(data);
                    foreach (EventRecord er in eventRecords)
                    {
                        _logger.DebugFormat(@"EventCode : {0} {1}", er._eventCode, er._timeEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Each record is handled independently: a failure inside the try logs an error and moves
        /// on to the next record, so one bad record does not stop the rest.
        /// </summary>
        private void ProcessEventRecords ( UInt64 macAddress , IEnumerable < EventRecord > eventRecords )
        {
            foreach ( EventRecord er in eventRecords )
            {
                Net2EventTypes _netEventType = er._eventCode;
                // IsNewEvent is asked with the event time and sequence ID, and any record it
                // rejects is skipped with continue before any other processing.
                Boolean isNewEvent = this[ macAddress ].IsNewEvent ( er._timeEvent , er._sequenceID );
                _logger.InfoFormat("EVENT TYPE: {0} MacAddress: {1} EventTimeReceived: {2} SequenceID: {3} Detail: {4} EventCode: {5} SubEvent: {6} UserOrCardNum: {7} Type: {8}", 
                    _netEventType, macAddress, er._timeEvent, er._sequenceID, er._detail, er._eventCode, er._subEvent, er._user_code_or_card, er.Type);

                if ( !isNewEvent )
                {
                    _logger.Info ( @"IsNewEvent returned false, enabling back online status and return" );

                    continue;
                }

                // A firmware version event clears the nano's pending version-check flag; the event
                // is still stored like any other event.
                if ( _netEventType == Net2EventTypes.EVENT_FIRMWARE_VERSION )
                {
                    _logger.Info ( @"Received EVENT_FIRMWARE_VERSION" );
                    this[ macAddress ].ClearFirmwareVersionCheckFlag ();
                }

                if ( _netEventType == Net2EventTypes.EVENT_DOOR_LATCH_OR_FORCED_PROP )
                {
                    // In privacy mode a forced door-latch record is reported as a plain
                    // door-forced event, and its sub-type is rewritten to the NO variant on the
                    // record itself.
                    if ( this[ macAddress ].PrivacyModeState )
                    {
                        if ( er._subEvent == Net2EventSubTypes.EVENT_DOOR_LATCH_OR_FORCED_PROP_FORCED )
                        {
                            _netEventType = Net2EventTypes.EVENT_DOOR_FORCED;
                            er._subEvent = Net2EventSubTypes.EVENT_DOOR_LATCH_OR_FORCED_PROP_NO;
                        }
                    }
                }


                try
                {
                    // The Net2Event address is the serial number taken from the MAC, and the
                    // sub-address is always 1 for nano events.
                    var net2Event = new Net2Event ( new EUI64MAC ( macAddress ).SerialNumber )
                    {
                        EventType    = _netEventType ,
                        EventSubType = er._subEvent     ,
                        EventTime    = er._timeEvent    ,
                        SubAddrs     = 1
                    };

                    DateTime now = DateTime.Now;
                    // The window from SantizeClockForComms lets event times run ahead of the
                    // server clock by that many seconds before they count as wrong.
                    DateTime nowCorrected = now.AddSeconds(SantizeClockForComms.GetMaxControllerClockWindowForComms);
                    DateTime net2EventDateTime = net2Event.EventTimeOrigin.AddSeconds ( net2Event.EventTime );
                    // A time of 0 or one beyond the window is replaced by the current server time,
                    // stated as whole seconds since EventTimeOrigin, and the nano is told to
                    // update its clock; for example, a time 90 seconds ahead with a 60-second
                    // window is replaced by now.
                    if ( ( net2EventDateTime > nowCorrected ) || ( net2Event.EventTime == 0 ) )
                    {
                        _logger.InfoFormat(@"Sanitize clock original value {0}", EUI64MAC.AddressToFormattedValue(net2Event.Addrs));

                        // Nano time is too high
                        this[ macAddress ].UpdateNanoTime();
                        // Net2EventDateTime, captured earlier, still holds the uncorrected time,
                        // and the invalid-user check below compares against that value.
                        net2Event.EventTime = ( Int64 ) ( ( now.Ticks - net2Event.EventTimeOrigin.Ticks ) / ( Double ) TimeSpan.TicksPerSecond );
                    }

                    _logger.DebugFormat ( @"Recorded nano event type {0} event sub type {1} and cardnumber {2} card number (hex) {3}" , net2Event.EventType , net2Event.EventSubType , er._user_code_or_card , er._user_code_or_card.ToString ( @"x8" ) );

                    if ( er._user_code_or_card == UInt32.MaxValue ||
                         net2Event.EventType == Net2EventTypes.EVENT_SYSTEM_JOURNAL_FULL_95 ||
                         net2Event.EventType == Net2EventTypes.EVENT_LIFTS_OVERRIDDEN_96 ||
                         net2Event.EventType == Net2EventTypes.EVENT_BCP_ENABLED_98 )
                    {
                        net2Event.CardNumber = 0; // For these event types we replace the invalid card number 0xFFFFFFFF with 0 so that SH Server can process them.
                    }
                    else
                    {
                        switch ( net2Event.EventType )
                        {
                            case Net2EventTypes.EVENT_VALID_USER:
                            case Net2EventTypes.EVENT_VALID_USER_TOO_EARLY:
                            case Net2EventTypes.EVENT_VALID_USER_TOO_LATE:
                            case Net2EventTypes.EVENT_VALID_USER_ANTI_PASSBACK_VIOLATION:
                            case Net2EventTypes.EVENT_VALID_USER_PIN_PRESENTED:
                            case Net2EventTypes.EVENT_FEATURE_OFF_100:
                                int cardHolderID = 0;
                                // The card value is formatted as eight hex digits, leading F
                                // characters are stripped when the top nibble is F, and the rest
                                // is parsed as decimal; for example, 0xF0012345 becomes
                                // "F0012345", then "0012345", then 12345. A digit from A to E
                                // makes Parse throw, and the catch at the end logs it and skips
                                // the event.
                                string s1 = String.Format ( @"{0:X8}" , er._user_code_or_card );
                                if ( ( er._user_code_or_card & 0xF0000000 ) == 0xF0000000 )
                                {
                                    s1 = s1.TrimStart ( 'F' );
                                }
                                net2Event.CardNumber = UInt32.Parse ( s1 );

                                var cardParameters = new[]
                                {
                                    new SqlParameter ( "@Addrs" , ( Int32 ) net2Event.Addrs ) ,
                                    new SqlParameter ( "@SubAddrs" , ( Int32 ) net2Event.SubAddrs ) ,
                                    new SqlParameter ( "@CardNumber" , unchecked((int)net2Event.CardNumber) ) ,
                                    new SqlParameter ( "@EventType" , net2Event.EventTypeAsInt )
                                };
                                // The cardholder ID is taken only when pCredentialCard returns
                                // exactly one row; with zero or several rows it stays 0, and that
                                // 0 is what is passed to the temporary access check.
                                DataSet ds = DataProvider.GetDataSet ( "pCredentialCard" , cardParameters );
                                if ( ds.Tables[ 0 ].Rows.Count == 1 )
                                {
                                    cardHolderID = Convert.ToInt32 ( ds.Tables[ 0 ].Rows[ 0 ][ "CardHolderID" ] );
                                }

                                var temporaryAccessProcessor = new TemporaryAccessProcessor();
                                // A holder with temporary access at the event time has the event's
                                // sub-type changed to the privacy-mode-enabled variant, while the
                                // event type stays as it was.
                                if ( temporaryAccessProcessor.UserHasTemporaryAccess (unchecked( (UInt32)cardHolderID), net2Event.EventDateTime ) )
                                {
                                    net2Event.EventSubType = Net2EventSubTypes.EVENT_FEATURE_OFF_PRIVACY_MODE_ENABLED_100;
                                }
                                break;
                            case Net2EventTypes.EVENT_INVALID_USER:
                                string s = String.Format ( @"{0:X8}" , er._user_code_or_card );
                                if ( ( er._user_code_or_card & 0xF0000000 ) == 0xF0000000 )
                                {
                                    s = s.TrimStart ( 'F' );
                                }
                                net2Event.CardNumber = UInt32.Parse ( s );

                                if ( net2EventDateTime < DateTime.Now.AddSeconds ( SantizeClockForComms.GetMaxControllerClockWindowForComms ) )
                                {
                                    _logger.WarnFormat ( @"Ignoring event {0} NanoMacAddress {1} EventTime {2}" , net2Event.CardNumber , net2Event.Addrs , net2EventDateTime );
                                    break;
                                }

                                _logger.InfoFormat ( @"PrivillegedCardIdentification found {0} NanoMacAddress {1}" , net2Event.CardNumber , net2Event.Addrs );
                                // Auto-enrolment runs only when the nano is not in privacy mode;
                                // the event still continues to the filter, the database write and
                                // the notification either way.
                                if ( !this[ macAddress ].PrivacyModeState )
                                {
                                    RunAutoHeal ( net2Event.Addrs , net2Event.CardNumber , net2Event.EventDateTime , net2Event.SubAddrs );
                                }

                                break;
                            case Net2EventTypes.EVENT_BATTERY_STATUS:
                                _logger.InfoFormat ( @"Battery level reported {0}" , er._user_code_or_card );
                                // Only the low nibble of the card field holds the battery level;
                                // for example, 0x32 stores 2. A level of 2 raises a separate
                                // battery-low event, and a level of 0 or 1 raises a critical one.
                                NanoDAO.UpdateBatteryLevel ( Convert.ToByte ( er._user_code_or_card & 0x0F ) , net2Event.Addrs );
                                if ( Convert.ToByte ( er._user_code_or_card & 0x0F ) == 2 )
                                {
                                    var batteryLowEvent = new Net2Event ( net2Event.Addrs )
                                    {
                                        EventType = Net2EventTypes.EVENT_BATTERY_LOW
                                    };
                                    // These derived battery events are written and raised
                                    // directly, because FilterEvent drops the BATTERY_LOW and
                                    // BATTERY_CRITICAL types when they go through the normal path.
                                    NanoDAO.WriteNanoEventToDb ( batteryLowEvent );
                                    RaiseNet2EventNotificationEvent ( new Net2Notification ( batteryLowEvent )
                                    {
                                        NotificationType = NOTIFICATION_TYPE.NET2_EVENT
                                    } );
                                }
                                else if ( Convert.ToByte ( er._user_code_or_card & 0x0F ) <= 1 )
                                {
                                    var batteryCriticalEvent = new Net2Event ( net2Event.Addrs )
                                    {
                                        EventType = Net2EventTypes.EVENT_BATTERY_CRITICAL
                                    };
                                    NanoDAO.WriteNanoEventToDb ( batteryCriticalEvent );
                                    RaiseNet2EventNotificationEvent ( new Net2Notification ( batteryCriticalEvent )
                                    {
                                        NotificationType = NOTIFICATION_TYPE.NET2_EVENT
                                    } );
                                }
                                break;
                            default:
                                // Types 128 and above keep the raw card field and are passed to
                                // the nano's ProcessEvent; multiple is true when any of the lower
                                // 24 bits is set, for example true for 0x01000001 and false for
                                // 0x05000000.
                                if ( net2Event.EventType >= ( Net2EventTypes )128 )
                                {
                                    net2Event.CardNumber = er._user_code_or_card;
                                    Boolean multiple = ( ( Int32 ) net2Event.CardNumber & 0b00000000_11111111_11111111_11111111 ) > 0;
                                    this[ macAddress ].ProcessEvent ( net2Event.EventType , net2Event.CardNumber , multiple );
                                    break;
                                }

                                string s2 = String.Format ( @"{0:X8}" , er._user_code_or_card );
                                if ( ( er._user_code_or_card & 0xF0000000 ) == 0xF0000000 )
                                {
                                    s2 = s2.TrimStart ( 'F' );
                                }
                                net2Event.CardNumber = UInt32.Parse ( s2 );
                                break;
                        }
                    }


                    // Events the filter keeps are checked for unusual conditions, stored, and
                    // raised as notifications, in that order.
                    if ( !FilterEvent ( net2Event ) )
                    {
                        ProcessAnyUnusualEvents ( net2Event );

                        NanoDAO.WriteNanoEventToDb ( net2Event );

                        var notification = new Net2Notification ( net2Event )
                        {
                            NotificationType = NOTIFICATION_TYPE.NET2_EVENT
                        };
                        RaiseNet2EventNotificationEvent ( notification );

                        // A log-off event (163) turns the nano's privacy mode on and a log-on
                        // event (164) turns it off; the flag changes only after the event has been
                        // stored and raised, so it affects later records, not this one.
                        if ( _netEventType == Net2EventTypes.EVENT_SYSTEM_LOG_OFF_163 || _netEventType == Net2EventTypes.EVENT_SYSTEM_LOG_ON_164 )
                        {
                            this[ macAddress ].PrivacyModeState = _netEventType == Net2EventTypes.EVENT_SYSTEM_LOG_OFF_163;
                        }
                    }
                }
                catch ( Exception ex )
                {
                    _logger.Error ( @"Couldn't write nano event to db: " , ex );
                }
            }
        }

        /// <summary>
        /// A return value of true means the event is dropped: either the alarm settings suppress
        /// it, or it is a battery low or critical event.
        /// </summary>
        private Boolean FilterEvent ( Net2Event net2Event )
        {
            if ( SuppressAlarmEvent ( net2Event ) )
            {
                return true;
            }

            return net2Event.EventType == Net2EventTypes.EVENT_BATTERY_LOW ||
                   net2Event.EventType == Net2EventTypes.EVENT_BATTERY_CRITICAL;
        }

        

        /// <summary>
        /// Mains failure is dropped when SuppressAlarms is true, and DC voltage low is dropped when
        /// ArmedEntryWarningConfiguration is false. The code assumes
        /// the sub-controller has at least one row; with no row, dataView[0] throws and the caller
        /// logs the error.
        /// </summary>
        private static Boolean SuppressAlarmEvent ( Net2Event net2Event )
        {
            if ( ( net2Event.EventType == Net2EventTypes.EVENT_SUB_MAINS_POWER_FAILURE_165 ) || ( net2Event.EventType == Net2EventTypes.EVENT_SUB_DC_VOLTAGE_LOW_166 ) )
            {
                // Both flags come from the same query, keyed by the event's address as the
                // sub-controller number; only the first row is read.
                const String SQL = "SELECT SuppressAlarms, ArmedEntryWarningConfiguration " +
                                   "FROM tbl_AirSubcontrollerInputExpanded AS SCIE " +
                                   "WHERE SCIE.SubControllerNumber = @SubAddrs";

                var parameters = new[] {new SqlParameter
                { ParameterName = "@SubAddrs" ,
                    SqlDbType = SqlDbType.Int,
                    Value = ( Int32 ) net2Event.Addrs }};

                DataView dataView = DataProvider.GetDataSet ( SQL , parameters ).Tables[ 0 ].DefaultView;

                if ( net2Event.EventType == Net2EventTypes.EVENT_SUB_MAINS_POWER_FAILURE_165 )
                {
                    if ( ( Boolean ) dataView[ 0 ][ "SuppressAlarms" ] )
                    {
                        return true;
                    }
                }

                if ( net2Event.EventType == Net2EventTypes.EVENT_SUB_DC_VOLTAGE_LOW_166 )
                {
                    if ( !( Boolean ) dataView[ 0 ][ "ArmedEntryWarningConfiguration" ] )
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Calls the pAutoEnroll stored procedure with the card, time, serial number and
        /// sub-address. Any failure, including an OverflowException from a serial or card number
        /// above Int32.MaxValue, is logged and not rethrown.
        /// </summary>
        private static void RunAutoHeal ( UInt32 serialNo , UInt32 cardNo , DateTime eventTime , Byte subAddr )
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                var parameters = new[]
                {
                    new SqlParameter ( "@CardNumber" ,SqlDbType.Int ) {Value = Convert.ToInt32 ( cardNo )},
                    new SqlParameter ( "@EventTime" ,SqlDbType.DateTime ) {Value = eventTime},
                    new SqlParameter ( "@SerialNumber" ,SqlDbType.Int ) {Value = Convert.ToInt32 ( serialNo )},
                    new SqlParameter ( "@SubAddress" ,SqlDbType.SmallInt ) {Value = Convert.ToInt16 ( subAddr )}
                };

                conn = new SqlConnection ( DataProvider.ConnectionString );
                conn.Open ();
                cmd = new SqlCommand ( "pAutoEnroll" , conn) { CommandType = CommandType.StoredProcedure };

                cmd.Parameters.AddRange ( parameters );
                cmd.ExecuteNonQuery ();
            }
            catch ( Exception ex )
            {
                _logger.Error ( ex );
            }
            finally
            {
                // The command is disposed and the connection closed on every path; the null checks
                // cover failures that happen before either object is created.
                cmd?.Dispose();
                conn?.Close();
            }

        }
    }
}
