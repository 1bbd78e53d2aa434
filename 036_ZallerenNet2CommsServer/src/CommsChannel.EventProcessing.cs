/*
 * Parses a batch of events sent by an access control unit and takes each one through filtering,
 * checkpoint rights checks, notification queuing and the side effects tied to particular event
 * types. ProcessControlUnitEvents splits the message text with two regexes and builds either a
 * plain Net2Event or an extended event header that gathers the part records following it. When an
 * extended event is complete, ProcessExtendedEvent first fills its details text and, for some
 * types, writes a monitoring row; then the header goes down the same path as a plain event. The
 * local header variable carries state from one event to the next within a batch, and the helper
 * predicates decide which types count as alarm, denied, permitted or entry events.
 */
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Language;
using Zalleren.Net2.Queues;
using Zalleren.Net2.Telemetry;
using Zalleren.Net2.Utils;
using log4net;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using Zalleren.Net2.OccurrenceController;

namespace Zalleren.Net2.CommsServer
{
    public abstract partial class CommsChannel : ICommsChannel, IDisposable
    {
        /// <summary>
        /// Converts a set of standard events from the ACU into a Net2 event or Net2ExtendedEvent
        /// and passes them on for processing.
        /// </summary>
        /// <param name="eventsMsg">ACU message holding the events.</param>
        private void ProcessControlUnitEvents(INet2Message eventsMsg)
        {
            // extendedEventHeader holds the last new extended event, ready for its sub events to be added
            Net2ExtendedEventHeader extendedEventHeader = null;

            // The whole data buffer is turned into text so that both regexes can work on it.
            string inString= Net2Message.ConvertBufferToString(eventsMsg.Data, eventsMsg.Data.Length);
            // If the envelope regex fails, no event is processed and no fcGetEvents reply is sent,
            // because the reply sits inside this branch.
            Match envelopeCheck = _eventEnvelopeRegex.Match(inString);

            if (envelopeCheck.Success)
            {
                // Group 1 repeats once for each event, so each capture holds the text of one
                // event, which is matched again on its own below.
                CaptureCollection eventCaptures = envelopeCheck.Groups[1].Captures;

                // Captures are walked in order, and extended parts must follow their header in
                // that order, because the header lives in a local variable between iterations.
                for (int i = 0; i < eventCaptures.Count; i++)
                {
                    try
                    {
                        Match eventMatch = _eventsRegex.Match(eventCaptures[i].Value);
                        // The type number comes from the two characters of group 2: the first
                        // character minus '1', times 33, plus the character code of the second.
                        // For example, "2A" gives (50 - 49) * 33 + 65 = 98.
                        var net2EventType = (Net2EventTypes)((eventMatch.Groups[2].Value[0] - '1')*33 + (eventMatch.Groups[2].Value[1]));

                        // if the event type is an extended event type, put a header on it
                        // and stick it in the eventHeader
                        if (Enum.IsDefined(typeof (Net2ExtendedEventTypes), (int) net2EventType))
                        {
                            // A new header replaces any earlier one. A header with a positive
                            // expected size waits here while its parts are collected, because
                            // continue skips the reset at the end of the loop body.
                            extendedEventHeader = new Net2ExtendedEventHeader(eventsMsg.Address, eventMatch);

                            // if an expected size is available, move onto the next event and come back to complete the event. 
                            // if it returns with a size of zero it is an 'unknown' extended event to the system; process right away.
                            if (extendedEventHeader.ExtensionExpectedSize > 0)
                                continue;
                        }

                        // Each part record is added to the pending header. Once the current size
                        // reaches the expected size, ProcessExtendedEvent completes the header,
                        // which then falls through and is handled like any other event.
                        if (net2EventType == Net2EventTypes.ExtendedEventPart)
                        {
                            if (extendedEventHeader != null)
                            {
                                // append this event to the header.
                                extendedEventHeader.AddExtendedEvent(new Net2ExtendedEvent(eventMatch));

                                // if its the last part that we're looking for, process the event.
                                if (extendedEventHeader.ExtensionCurrentSize == extendedEventHeader.ExtensionExpectedSize)
                                    ProcessExtendedEvent(extendedEventHeader);
                                else
                                    continue; // onto the next one, we need to keep searching for the rest of our events
                            }
                            else
                            {
                                // A part with no pending header is logged and skipped; nothing is
                                // queued for it.
                                _logger.Warn("Received an extended event part on address " + eventsMsg.Address +
                                             " which was not expected.");
                                continue;
                            }
                        }

                        // if we have a header, check that the number of extended events we currently
                        // have satisfy the number of events we expect.
                        if (extendedEventHeader != null)
                        {
                            // Arriving here with a header whose part count is short means a
                            // non-part event came before all the parts. The header is dropped and
                            // the loop moves to the next capture without processing the current
                            // one.
                            if (extendedEventHeader.ExtensionExpectedSize != extendedEventHeader.ExtensionCurrentSize)
                            {
                                _logger.Warn("Received an incomplete extended event for the address " + eventsMsg.Address + ". Discarding the event and moving onto the next one in the batch.");
                                extendedEventHeader = null;
                                continue;
                            }
                        }

                        // A completed header is itself a Net2Event and stands for the whole
                        // extended event; otherwise a plain event is built from the match. From
                        // here on, both kinds take the same path.
                        Net2Event net2Event = extendedEventHeader ?? new Net2Event(eventsMsg.Address, eventMatch);

                        // Called before filtering and every later step, so any change it makes to
                        // the event is seen by all of them.
                        ValidateAndCorrectEventTime(net2Event);

                        // Filter events and do not process them if they match filtering criteria.
                        if (FilterEvent(net2Event) == false)
                        {
                            // Rewriting menuContactSet to after is what later lets this event
                            // reach the fire alarm auto reset check, which tests only for the
                            // after subtype.
                            if (net2Event.EventType == Net2EventTypes.eventConfigurationChange &&
                                net2Event.EventSubType == Net2EventSubTypes.menuContactSet)
                                net2Event.EventSubType = Net2EventSubTypes.after;

                            // Validate user rights
                            if (CheckpointControlSingleton.Instance.FeatureEnabled)
                            {
                                // First checkpoint pass: only denied-access types whose subtype is
                                // outside the excluded list are checked. A denial due to
                                // validation turns the subtype into InvalidRights before the event
                                // is queued.
                                if (CheckpointControlCheckValidRights(net2Event))
                                {
                                    if (CheckpointControlSingleton.Instance.DeniedDueToValidation(net2Event, null))
                                    {
                                        net2Event.EventSubType = Net2EventSubTypes.InvalidRights;
                                    }
                                }
                            }

                            if (CheckpointControlSingleton.Instance.FeatureEnabled)
                            {
                                // Second checkpoint pass, for permitted access events: the user's
                                // checkpoint settings are fetched from the event. When
                                // IsCheckpointAndCheckValidation returns false, the subtype
                                // becomes InvalidRights unless the user is missing, disabled or
                                // validated.
                                if (isValidAccessEvent(net2Event))
                                {
                                    CheckpointControlUserConfiguration userCPControl = CheckpointControlSingleton.Instance
                                        .GetCheckpointControlUserConfigurationFromEvent(net2Event);

                                    if (!CheckpointControlSingleton.Instance.IsCheckpointAndCheckValidation(net2Event, userCPControl))
                                    {
                                        if (!CheckpointControlUserValidated(userCPControl))
                                        {
                                            net2Event.EventSubType = Net2EventSubTypes.InvalidRights;
                                        }
                                    }
                                }
                            }

                            // the raw net2 event is added to a pipe (a class that acts like a 
                            // synchronized queue) to be dealt with when the listen is ready.
                            _eventNotificationPipe.AddNotification(net2Event, _channelId, out bool added);

                            // added reports whether the pipe took the event. Anti-passback
                            // raising, occupancy queuing and the secondary notification below all
                            // depend on it.
                            if (added)
                            {
                                if (IsAntiPassback(net2Event))
                                {
                                    // Raised only for events the pipe accepted and that
                                    // IsAntiPassback selects.
                                    RaiseAntiPassbackEvent(net2Event);
                                }
                            }
                            
                            //Fire Alarm Event
                            if (net2Event.EventType == Net2EventTypes.eventIOAftereffect)
                            {
                                // Every IO aftereffect event sets the fire state on all units. A
                                // one-byte payload of 1 is broadcast with address 0, and the
                                // extended function code is used when the app runs in extended
                                // user mode.
                                var fireStateMessage = new Net2Message(0, 0,
                                    App.ExtendedUserMode ? FunctionCodes.fcSetFireStateExtended : FunctionCodes.fcSetFireState,
                                    new byte[1] { 1 });

                                BroadCast(fireStateMessage);

                                // The reporting unit is asked for events again at once, on top of
                                // the reply sent after the whole batch.
                                SendMessage(new Net2Message(eventsMsg.Address, 0, FunctionCodes.fcGetEvents));

                                RaiseFireAlarmEvent(net2Event);
                            }

                            // Generate Occurrence Control Event
                            if (isValidAccessEvent(net2Event) && added)
                            {
                                // Only permitted access events that the pipe accepted go to the
                                // occupancy queue, so a rejected event is not counted.
                                OccupancyManagementSingleton.Instance.AddEventToQueue(net2Event);
                            }

                            if (net2Event.EventType == Net2EventTypes.eventACUOnline)
                            {
                                // When a unit reports that it is online, its lock state is
                                // restored from the occupancy cache.
                                OccupancyManagementSingleton.Instance.RefreshACULockFromCache(net2Event);
                            }

                            if (net2Event.EventType == Net2EventTypes.eventAntiPassBackNoTokenReturn)
                            {
                                // A card number of 0xFFFFFFFF selects clearing by the unit's
                                // address instead of clearing a single token.
                                if (net2Event.CardNumber != 0xFFFFFFFF)
                                {
                                    AntiPassbackVerification.ClearToken(net2Event.CardNumber);
                                }
                                else
                                {
                                    AntiPassbackVerification.ClearArea(net2Event.Addrs);
                                }
                            }
                            
                            // send secondary notifications
                            if (((net2Event.EventType == Net2EventTypes.eventOpenTimedOut) ||
                                 (net2Event.EventType == Net2EventTypes.eventRequestToExitTimedOut) ||
                                 (net2Event.EventType == Net2EventTypes.eventLocalLockdownSet) ||
                                 (net2Event.EventType == Net2EventTypes.eventLocalLockdownResetSet)))
                            {
                                // only when the event was not added to the pipe above.
                                if (!added)
                                {
                                    // These four types are offered to the pipe again through the
                                    // overload without the out flag, and only when the first call
                                    // reported them as not added.
                                    _eventNotificationPipe.AddNotification(net2Event, _channelId);
                                }
                            }

                            // If event set/unset local lockdown update the status
                            if (net2Event.EventType == Net2EventTypes.eventLocalLockdownSet || net2Event.EventType == Net2EventTypes.eventLocalLockdownResetSet)
                            {
                                // Both lockdown set and lockdown reset events update the unit's
                                // stored lockdown status.
                                LockdownProcessor.UpdateACULockdownStatus(net2Event);
                            }

                            // Track an invalid PIN event if PIN retry checking is enabled.
                            if (net2Event.EventType == Net2EventTypes.eventDeniedAccessIllegalPIN ||
                                net2Event.EventType == Net2EventTypes.eventConfigurationNote)
                            {
                                // The reader mode is looked up for the event's address, sub
                                // address and time. PIN retry counting runs only when the setting
                                // is on and that reader is in citizen id mode.
                                int readerMode = ACUDAO.CurrentReaderOperatingMode((int) net2Event.Addrs, net2Event.SubAddrs, net2Event.EventDateTime);

                                if (Settings.IsPINRetryCheckEnabled &&
                                    readerMode == (int) Net2ReaderMode.ReaderCitizenIdMode)
                                {
                                    CheckInvalidPINEntries(net2Event);
                                }
                            }

                            // Send a health message if required.
                            if ((net2Event.EventType == Net2EventTypes.eventAccessDeniedUnknownCard ||
                                 net2Event.EventType == Net2EventTypes.eventAccessDeniedExpiredCard ||
                                 net2Event.EventType == Net2EventTypes.eventAccessDeniedDisabledCard ||
                                 net2Event.EventType == Net2EventTypes.eventAccessDeniedNotYetValidCard ||
                                 net2Event.EventType == Net2EventTypes.eventAccessDeniedGroup ||
                                 net2Event.EventType == Net2EventTypes.eventDeniedAccessIllegalPIN ||
                                 net2Event.EventType == Net2EventTypes.eventDeniedAccessDoorFault ||
                                 net2Event.EventType == Net2EventTypes.eventDeniedAccessInvalidKeypad) &&
                                (
                                    net2Event.EventSubType != Net2EventSubTypes.sevtUnknownCard &&
                                    net2Event.EventSubType != Net2EventSubTypes.cardrejectOutsideTimezone &&
                                    net2Event.EventSubType != Net2EventSubTypes.cardrejectPINholiday &&
                                    net2Event.EventSubType != Net2EventSubTypes.cardrejectTimezone) ||
                                    net2Event.EventSubType == Net2EventSubTypes.controllerResetPIN
                            )
                            {
                                // Because && binds tighter than ||, the controllerResetPIN subtype
                                // triggers this on any event type, while the listed denied types
                                // need a subtype outside the four excluded ones. This differs from
                                // CheckpointControlCheckValidRights, which excludes
                                // controllerResetPIN.
                                CheckHealerMessagesRequired(net2Event);
                            }

                            // Process DoorBypass events and send a notification
                            if (net2Event.EventType == Net2EventTypes.eventDoorBypassSet)
                            {
                                // The reader's stored configuration is updated first. Then a
                                // notification, stamped with local time, tells listeners to
                                // refresh the associated readers recordset.
                                ACUDAO.UpdateReaderConfig(net2Event.Addrs, net2Event.SubAddrs);

                                var notification =
                                    new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_ASSOC_CONFIG_CHANGED)
                                    {
                                        EventDateTime = DateTime.Now,
                                        RefreshRecordsets = DC_Notifications.DC_ASSOC_READERS
                                    };

                                _eventNotificationPipe.AddNotification(notification);
                            }

                            // Process keypad configuration events and send a notification
                            if (net2Event.EventType == Net2EventTypes.eventCardReaderKeypadConfiguration)
                            {
                                // Follows the same pattern as door bypass, but for keypad
                                // configuration; both refresh the same recordset.
                                ACUDAO.UpdateKeypadConfig(net2Event.Addrs, net2Event.SubAddrs);

                                var notification = new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_ASSOC_CONFIG_CHANGED)
                                {
                                    EventDateTime = DateTime.Now,
                                    RefreshRecordsets = DC_Notifications.DC_ASSOC_READERS
                                };

                                _eventNotificationPipe.AddNotification(notification);
                            }

                            // Process fire alarm auto reset
                            if ((net2Event.EventType == Net2EventTypes.eventConfigurationChange) && (net2Event.EventSubType == Net2EventSubTypes.after))
                            {
                                // Short-circuit evaluation means FireAlarmAutoReset is called only
                                // when the unit has auto reset. A return value of 1 raises the
                                // reset event on that unit's entry in AssociatedACUs.
                                if (ACUDAO.HasFireAlarmAutoReset((int) net2Event.Addrs) && (ACUDAO.FireAlarmAutoReset((int) net2Event.Addrs, true) == 1))
                                {
                                    AssociatedACUs[net2Event.Addrs].RaiseACUFireAlarmResetEvent();
                                }
                            }
                        }
                    }
                    catch (FormatException ex)
                    {
                        // Only FormatException is caught here. The batch goes on with the next
                        // capture, and any pending header is cleared just below.
                        _logger.WarnFormat("Unexpected event content from device id {0} event content", eventsMsg.Address);
                        _logger.Warn("Event content could not be parsed", ex);
                    }

                    // Reached after each event that was processed or failed to parse, but not
                    // after a continue, so a header waiting for parts survives only through the
                    // continue paths.
                    extendedEventHeader = null;
                }

                // download complete, respond
                SendMessage(new Net2Message(eventsMsg.Address, 0,
                    FunctionCodes.fcGetEvents));
            }
        }

        /// <summary>
        /// Returns true when the event must not be processed further; alarm suppression is the only
        /// filter it applies.
        /// </summary>
        private bool FilterEvent(Net2Event net2Event)
        {
            if (SuppressAlarmEvent(net2Event))
                return true;

            return false;
        }

        /// <summary>
        /// For alarm set and alarm cleared events, reads the AlarmSuppressionSearch rows for the
        /// unit's address, keeps the rows for the matching search type, and suppresses the event
        /// when the first remaining row has ConnectivityResetMode false. Any other event type is
        /// never suppressed.
        /// </summary>
        private static bool SuppressAlarmEvent(Net2Event net2Event)
        {
            // See if this is an alarm event
            if (net2Event.EventType == Net2EventTypes.eventAlarmSet ||
                net2Event.EventType == Net2EventTypes.eventAlarmCleared)
            {
                var addressParam = new[]
                {
                    new SqlParameter("@addrs", SqlDbType.Int) {Value = (int) net2Event.Addrs}
                };

                // Only the first table of the result is used. The row filter keeps 103 rows for
                // alarm set and 104 rows for alarm cleared, and only the first row left is read.
                var alarmDataSet = DataProvider.GetDataSet("AlarmSuppressionSearch", addressParam);
                DataView alarmView = alarmDataSet.Tables[0].DefaultView;
                alarmView.RowFilter = net2Event.EventType == Net2EventTypes.eventAlarmSet
                    ? "SearchType=103"
                    : "SearchType=104";

                if (!(bool) alarmView[0]["ConnectivityResetMode"])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks rights for this event
        /// </summary>
        /// <param name="net2Event"></param>
        /// <returns></returns>
        private bool CheckpointControlCheckValidRights(Net2Event net2Event)
        {
            // Decides whether the first checkpoint pass applies. Only the eight denied-access
            // types qualify, and only when the subtype is none of the five excluded ones; any
            // other type returns false.
            switch (net2Event.EventType)
            {
                case Net2EventTypes.eventAccessDeniedUnknownCard:
                case Net2EventTypes.eventAccessDeniedExpiredCard:
                case Net2EventTypes.eventAccessDeniedDisabledCard:
                case Net2EventTypes.eventAccessDeniedNotYetValidCard:
                case Net2EventTypes.eventAccessDeniedGroup:
                case Net2EventTypes.eventDeniedAccessIllegalPIN:
                case Net2EventTypes.eventDeniedAccessDoorFault:
                case Net2EventTypes.eventDeniedAccessInvalidKeypad:
                    return net2Event.EventSubType != Net2EventSubTypes.sevtUnknownCard &&
                           net2Event.EventSubType != Net2EventSubTypes.cardrejectOutsideTimezone &&
                           net2Event.EventSubType != Net2EventSubTypes.cardrejectPINholiday &&
                           net2Event.EventSubType != Net2EventSubTypes.cardrejectTimezone &&
                           net2Event.EventSubType != Net2EventSubTypes.controllerResetPIN;
            }

            return false;
        }

        /// <summary>
        /// Returns the validation state of an enabled checkpoint user, otherwise true
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private bool CheckpointControlUserValidated(CheckpointControlUserConfiguration user)
        {
            // A missing or disabled user counts as validated, so only an enabled user with
            // Validated false leads the caller to set InvalidRights.
            if ((user != null) && user.Enabled)
            {
                return user.Validated;
            }

            return true;
        }

        /// <summary>
        /// support method to determine whether an event is a valid access event.
        /// </summary>
        /// <param name="evt">The event in question (or Net2Event with Extended details)</param>
        /// <returns>True if valid</returns>
        private bool isValidAccessEvent(Net2Event evt)
        {
            // Treats the six permitted-access types as access events unless the subtype is
            // doorNotOpened. Used for the second checkpoint pass and for occupancy queuing.
            switch (evt.EventType)
            {
                case Net2EventTypes.eventAccessPermitted:
                case Net2EventTypes.eventAccessPermittedPIN:
                case Net2EventTypes.eventAccessPermittedTokenPIN:
                case Net2EventTypes.eventAccessPermittedButton:
                case Net2EventTypes.eventAccessPermittedEscort:
                case Net2EventTypes.eventAccessPermittedDualToken:
                    return evt.EventSubType != Net2EventSubTypes.doorNotOpened;
            }

            return false;
        }

        private bool IsEntryEvent(Net2EventTypes eventType)
        {
            // Selects which extended event types get entry details: the denied-access types and
            // the successful egress variants return true, and every other type returns false.
            switch (eventType)
            {
                case Net2EventTypes.eventDeniedAccessIllegalPIN:
                case Net2EventTypes.eventConfigurationNote:
                case Net2EventTypes.eventAccessDeniedGroup:
                case Net2EventTypes.eventAccessDeniedTimezone:
                case Net2EventTypes.eventAccessDeniedOutsideTimezone:
                case Net2EventTypes.eventAccessDeniedTimezoneNotUsed:
                case Net2EventTypes.eventAccessDeniedGroupNotUsed:
                case Net2EventTypes.eventDeniedAccessDuplicateDetected:
                case Net2EventTypes.eventDeniedAccessAPBViolation:
                case Net2EventTypes.eventDeniedAccessInvalidKeypad:
                case Net2EventTypes.eventDeniedAccessDoorFault:
                case Net2EventTypes.eventDeniedAccessIllegalSlave:
                case Net2EventTypes.eventEgressSuccessfulNoRorsNoSupervisorOpen:
                case Net2EventTypes.eventEgressSuccessfulDuressRorsNoSupervisorOpen:
                case Net2EventTypes.eventEgressSuccessfulNoRorsSupervisorOpen:
                case Net2EventTypes.eventEgressSuccessfulDuressRorsSupervisorOpen:
                case Net2EventTypes.eventEgressSuccessfulNoRorsNoSupervisorLift:
                case Net2EventTypes.eventEgressSuccessfulDuressRorsNoSupervisorLift:
                case Net2EventTypes.eventEgressSuccessfulNoRorsSupervisorLift:
                case Net2EventTypes.eventEgressSuccessfulDuressRorsSupervisorLift:
                case Net2EventTypes.eventEgressSuccessfulNoRorsNoSupervisorSecond:
                case Net2EventTypes.eventEgressSuccessfulDuressRorsNoSupervisorSecond:
                case Net2EventTypes.eventEgressSuccessfulNoRorsSupervisorSecond:
                case Net2EventTypes.eventEgressSuccessfulDuressRorsSupervisor:
                case Net2EventTypes.eventEgressSuccessfulNoRorsNoSupervisorOther:
                case Net2EventTypes.eventEgressSuccessfulDuressRorsNoSupervisorOther:
                case Net2EventTypes.eventEgressSuccessfulNoRorsSupervisorOther:
                case Net2EventTypes.eventEgressSuccessfulDuressRorsSupervisorOther:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Processes an extended event from the ACU, formats its details and performs SQL
        /// as required.  This method is the sister to ProcessControlUnitEvents
        /// </summary>
        /// <param name="exNet2Event">Inbound extended event to process</param>
        private void ProcessExtendedEvent(Net2ExtendedEventHeader exNet2Event)
        {
            string sDetails = null;
            Net2EventTypes eType; // event type to determine source devices
            try
            {
                // Only entry types are handled; any other extended event passes through unchanged.
                // The caller runs this before the header enters the shared pipeline, so later
                // steps see the DetailsEx text and the cleared card number.
                if (IsEntryEvent(exNet2Event.EventType))
                {
                    // The entry view is built from the header and supplies the values written to
                    // the monitoring table.
                    Net2EntryExtendedEvent entryEvent = new Net2EntryExtendedEvent(exNet2Event);

                    // The Details data item, when present and not empty, is appended in brackets
                    // to the text built below.
                    sDetails = exNet2Event.GetData(TlvType.Details);
                    eType = exNet2Event.EventType;

                    // The first six types write a raw monitoring row; the remaining entry types
                    // build area text instead.
                    switch (eType)
                    {
                        case Net2EventTypes.eventDeniedAccessIllegalPIN:
                        case Net2EventTypes.eventConfigurationNote:
                        case Net2EventTypes.eventAccessDeniedGroup:
                        case Net2EventTypes.eventAccessDeniedTimezone:
                        case Net2EventTypes.eventAccessDeniedOutsideTimezone:
                        case Net2EventTypes.eventAccessDeniedTimezoneNotUsed:
                            // LoadString("Cardholder:");
                            exNet2Event.DetailsEx = Lang.LoadString(62);

                            // A card number above zero appends a space, a second text, a space and
                            // the number. For example, card 1234 ends the text with that second
                            // text followed by " 1234".
                            if (exNet2Event.CardNumber > 0)
                                exNet2Event.DetailsEx = exNet2Event.DetailsEx + " " + Lang.LoadString(63) + " " +
                                                        Convert.ToString(exNet2Event.CardNumber);

                            if (!string.IsNullOrEmpty(sDetails))
                                exNet2Event.DetailsEx = exNet2Event.DetailsEx + " (" + sDetails + ")";

                            // Add the event...
                            using (SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
                            {
                                // A new connection is opened for each event and closed by the
                                // using block when the insert finishes.
                                connection.Open();
                                using (
                                    SqlCommand cmd = new SqlCommand(
                                        "evt_Monitoring_Raw_Insert", connection))
                                {
                                    cmd.CommandType = CommandType.StoredProcedure;
                                    cmd.Parameters.Add(new SqlParameter("@sourceType", SqlDbType.Int));
                                    // Monitor id and device id are converted to int for the stored
                                    // procedure, and the media filename parameter is declared with
                                    // size 255.
                                    cmd.Parameters["@sourceType"].Value = Convert.ToInt32(entryEvent.MonitorId);
                                    cmd.Parameters.Add(new SqlParameter("@sourceId", SqlDbType.Int));
                                    cmd.Parameters["@sourceId"].Value = Convert.ToInt32(entryEvent.DeviceId);
                                    cmd.Parameters.Add(new SqlParameter("@mediaFilename", SqlDbType.VarChar, 255));
                                    cmd.Parameters["@mediaFilename"].Value = entryEvent.MediaFilename;
                                    cmd.Parameters.Add(new SqlParameter("@timeStamp", SqlDbType.DateTime));
                                    cmd.Parameters["@timeStamp"].Value = entryEvent.EventDateTime;
                                    // The insert returns no rows. Any SQL failure falls to the
                                    // catch at the end of the method and is logged.
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;
                        default:
                            string deviceString = exNet2Event.GetData(TlvType.AreaName);

                            // The area name is shown as Server only when it equals Unknown
                            // exactly, using a case-sensitive comparison.
                            if (deviceString.Equals("Unknown", StringComparison.InvariantCulture))
                            {
                                deviceString = "Server";
                            }

                            // LoadString("Timezone name:" + " " + "Area:");
                            exNet2Event.DetailsEx = Lang.LoadStringParam(85, deviceString) + " " +
                                                    Lang.LoadString(55) + ", ";

                            // LoadString("Cardholder:");
                            exNet2Event.DetailsEx = exNet2Event.DetailsEx + Lang.LoadString(62);

                            // Appends the same card number and details suffix as the first branch,
                            // after the area text.
                            if (exNet2Event.CardNumber > 0)
                                exNet2Event.DetailsEx = exNet2Event.DetailsEx + " " + Lang.LoadString(63) + " " +
                                                        Convert.ToString(exNet2Event.CardNumber);

                            if (!string.IsNullOrEmpty(sDetails))
                                exNet2Event.DetailsEx = exNet2Event.DetailsEx + " (" + sDetails + ")";
                            break;
                    }

                    // Zeroed after the text is built, so the number is kept only inside DetailsEx
                    // when the event moves on.
                    exNet2Event.CardNumber = 0; // Don't want to send card number to client
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the caller still processes the header
                // with whatever DetailsEx had been set.
                _logger.ErrorFormat("Error: Processing an extended event: {0}", ex);
            }
        }
    }
}
