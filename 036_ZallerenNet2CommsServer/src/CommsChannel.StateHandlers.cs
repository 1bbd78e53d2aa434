/*
 * Runs one step of a comms channel's state machine per call: each status-returning handler does
 * the work for its state and returns the next CommsChannelStatus. Opening the port leads to IDLE
 * or RESTARTING, idle picks the next state, polling falls back to IDLE, OFFLINE or RESTARTING, the
 * reopen delay leads to OPENING_PORT, and detection to POLLING or RESTARTING. Firmware updates
 * move through each associated ACU's FirmwareUpdatePending flag, from PENDING to REQUIRED. The
 * handlers share _associatedACUs, the message queues, the error state machine and the next
 * time-broadcast tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using log4net;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.OccurrenceController;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    public abstract partial class CommsChannel : ICommsChannel, IDisposable
    {
        /// <summary>
        /// Queues a FIRE_ALARM notification stamped with local time, this channel's id and the
        /// ACU's address. The sender must be an ACU, because the cast yields null otherwise and
        /// reading its address would then throw.
        /// </summary>
        private void HandleACUFireAlarmAutoResetEvent (
            object sender ,
            EventArgs e )
        {
            ACU
                acu = sender as ACU;

            Net2Notification
                fireAlarmNotification = new Net2Notification ( NOTIFICATION_TYPE.FIRE_ALARM );
            fireAlarmNotification.EventDateTime = DateTime.Now;
            fireAlarmNotification.CommsChannelID = this._channelId;
            fireAlarmNotification.Addrs = acu.Address;

            this._eventNotificationPipe.AddNotification ( fireAlarmNotification );
        }

        /// <summary>
        /// Returns UPDATING while any ACU is PENDING or REQUIRED, otherwise IDLE. The 100 ms wait
        /// loop has no timeout and blocks until MiscFunctions reports the update batch clearing.
        /// Pending ACUs are promoted only when none is already REQUIRED, so a running batch is not
        /// enlarged.
        /// </summary>
        private CommsChannelStatus HandlePauseUpdateACUBatch ()
        {
            if ( this.IsItemsAtStatus ( FirmwareUpdateRequiredMode.PENDING )
              || this.IsItemsAtStatus ( FirmwareUpdateRequiredMode.REQUIRED ) )
            {
                while ( ! MiscFunctions.IsUpdateBatchClearing () )
                {
                    Thread.Sleep ( 100 );
                }

                if ( ! this.IsItemsAtStatus ( FirmwareUpdateRequiredMode.REQUIRED ) )
                {
                    this.UpdatePendingACUsToRequired ();
                }

                return CommsChannelStatus.UPDATING;
            }

            return CommsChannelStatus.IDLE;
        }

        /// <summary>
        /// Broadcasts the time once nowInTicks passes the stored tick, then schedules the next
        /// broadcast for the whole minute five minutes ahead. For example, at 10:02:37 the seconds
        /// are dropped from 10:07:37, so the next broadcast is due at 10:07:00.
        /// </summary>
        private void UpdateACUTimeIfRequired ( long nowInTicks )
        {
            if ( nowInTicks > this._broadcastTimeUpdateAt )
            {
                this.SetAcuTime ( new DateTime ( nowInTicks ) , 0 );

                DateTime
                    fiveMinutesAhead = DateTime.Now.AddMinutes ( 5 );

                DateTime
                    syncTime = new DateTime ( fiveMinutesAhead.Year , fiveMinutesAhead.Month ,fiveMinutesAhead.Day , fiveMinutesAhead.Hour , fiveMinutesAhead.Minute , 0 );
                this._broadcastTimeUpdateAt = syncTime.Ticks;
            }
        }

        /// <summary>
        /// Sets the firmware flag from the last response. A responding ACU whose version differs
        /// from the file and that is not downloading becomes REQUIRED. Any other responding ACU is
        /// only marked accessible, with its flag left as it was. A silent ACU is cleared to
        /// NOT_REQUIRED unless it is confirmed to be in download mode, which keeps the flag of a
        /// unit that is mid-download.
        /// </summary>
        protected virtual void MarkForUpdateIfRequired (
            ACU acu ,
            bool acuHasResponded ,
            FirmwareUpdateFile firmwareUpdateFile )
        {
            bool
                firmwareIsDifferent = firmwareUpdateFile.IsFirmwareVersionDifferent ( acu.Version );

            _logger.InfoFormat ( "ACU:{0} -> VER: {1} is different: {2}" , acu.Address , acu.Version , firmwareIsDifferent );
            if ( acuHasResponded && firmwareIsDifferent && acu.FirmwareUpdateMode != FirmwareUpdateMode.DOWNLOADING )
            {
                acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.REQUIRED;
            }
            else
            {
                if ( acuHasResponded == true )
                {
                    acu.SetAccessible ();
                }
                else
                {
                    if ( !this.IsACUReallyInDownloadMode ( acu.Address ) )
                    {
                        acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.NOT_REQUIRED;
                    }
                }
            }
        }

        /// <summary>
        /// True if at least one associated ACU has this flag. An empty collection gives false.
        /// </summary>
        private bool IsItemsAtStatus ( FirmwareUpdateRequiredMode status )
        {
            return this._associatedACUs.Values.Any ( acu => acu.FirmwareUpdatePending == status );
        }

        /// <summary>
        /// Promotes PENDING ACUs to REQUIRED in collection order. The batch-size check runs before
        /// each ACU, so the loop stops as soon as MiscFunctions reports the batch full. There is a
        /// 100 ms pause after each promotion.
        /// </summary>
        protected void UpdatePendingACUsToRequired ()
        {
            foreach ( var acu in this._associatedACUs.Values )
            {
                if ( MiscFunctions.IsUpdateBatchSizeReached () )
                {
                    break;
                }

                if ( acu.FirmwareUpdatePending == FirmwareUpdateRequiredMode.PENDING )
                {
                    acu.FirmwareUpdatePending = FirmwareUpdateRequiredMode.REQUIRED;
                    Thread.Sleep ( 100 );
                }
            }
        }

        private CommsChannelStatus HandleOpenPortState ( ref bool detectRequested )
        {
            // A random 0–300 ms delay before opening, so that channels do not all open at the same
            // moment.
            App.SafeSleep ( RandomSingleton.Instance.Next ( 0 , 300 ) );

            // Read before the poll counter is reset and before the channel is recreated.
            bool
                portFailed = this.HasChannelGoneSilent () == false;

            this._pollsWithoutResponse = 0;

            this.CreateCommunicationChannel ();

            // If creation failed, the error is recorded and detection is dropped so that the
            // restart does not carry it over.
            if ( ! this.PortOpen )
            {
                this._errorStateMachine.CreationError ();
                detectRequested = false;
                return CommsChannelStatus.RESTARTING;
            }

            _logger.InfoFormat ( "Channel #{0} >>> HandleOpenPortState" , this.ID );

            List<FunctionCodes>
                removalOnFailureToOpenChannelList = new List<FunctionCodes>
                {
                    FunctionCodes.ReadAcCs , FunctionCodes.UpdatePcConnectionStatus , FunctionCodes.TimeZoneSet
                };

            // Queued reads, PC-connection updates and time-zone sets are purged from both queues
            // before normal traffic resumes.
            this._urgentMessages.RemoveMessagesOfType ( removalOnFailureToOpenChannelList );
            this._pendingMessages.RemoveMessagesOfType ( removalOnFailureToOpenChannelList );

            this._errorStateMachine.CreationSuccess ();

            // When this flag is set, a one-byte detect broadcast goes out, SetStat normally or
            // ReadStat in extended user mode, and the comms-already-in-use alert is raised.
            if ( portFailed )
            {
                if ( App.ExtendedUserMode == false )
                {
                    Net2Message
                        detectMessage = new Net2Message ( 0 , 0 , FunctionCodes.SetStat ,
                                                          new byte[]
                                                          {
                                                              0x01
                                                          } );

                    this.BroadCast ( detectMessage );
                }
                else
                {
                    Net2Message
                        detectMessage = new Net2Message ( 0 , 0 , FunctionCodes.ReadStat ,
                                                          new byte[]
                                                          {
                                                              0x01
                                                          } );

                    this.BroadCast ( detectMessage );
                }

                Net2Notification
                    alreadyInUseNotification = new Net2Notification ( NOTIFICATION_TYPE.ALERT_COMMS_ALREADY_IN_USE );

                this._eventNotificationPipe.AddNotification ( alreadyInUseNotification );
            }

            _logger.InfoFormat ( "Channel #{0} <<< HandleOpenPortState" , this.ID );

            return CommsChannelStatus.IDLE;
        }

        /// <summary>
        /// Checks in a fixed order: exit, a due poll, then offline (channel not ready or detection
        /// requested), firmware update, queued messages, and finally POLLING as the default. The
        /// time sync and the poll schedule run only when pollingWaitTime is positive; otherwise the
        /// method sleeps 1 ms. The interleave period is re-read from Settings on each pass and
        /// handed back by ref for HandlePollState.
        /// </summary>
        private CommsChannelStatus HandleIdleState (
            bool exitThread ,
            int pollingWaitTime ,
            ref long nextPollDueAtTickCount ,
            ref long pollingInterleavePeriod ,
            bool channelReady ,
            bool detectRequested ,
            bool firmwareUpdateRequested ,
            ref Net2Messages pendingMessages ,
            ref Net2Messages urgentMessages )
        {
            if ( exitThread || App.ShuttingDown )
            {
                return CommsChannelStatus.EXITING;
            }

            if ( pollingWaitTime > 0 )
            {
                long
                    nowInTicks = DateTime.Now.Ticks;
                this.UpdateACUTimeIfRequired ( nowInTicks );

                pollingInterleavePeriod = Settings.PollingInterleavePeriod;
                if ( nowInTicks >= nextPollDueAtTickCount )
                {
                    // Ticks are 100 ns units, so a period of 10,000,000 puts the next poll one
                    // second from now.
                    nextPollDueAtTickCount = DateTime.Now.Ticks + pollingInterleavePeriod;
                    return CommsChannelStatus.POLLING;
                }
            }
            else
            {
                App.SafeSleep ( 1 );
            }
            if ( channelReady == false || detectRequested )
            {
                return CommsChannelStatus.OFFLINE;
            }

            if ( firmwareUpdateRequested == true )
            {
                return CommsChannelStatus.UPDATING;
            }

            if ( pendingMessages.UnsentMessages () || urgentMessages.Count > 0 )
            {
                return CommsChannelStatus.SENDING_MESSAGES;
            }

            return CommsChannelStatus.POLLING;
        }

        /// <summary>
        /// With no associated ACUs (null or empty), they are created first. In both cases every ACU
        /// is then marked offline.
        /// </summary>
        protected void HandleRemedialEvent (
            object sender ,
            EventArgs e )
        {
            if ( this._associatedACUs == null || this._associatedACUs.Count <= 0 )
            {
                this.CreateAssociatedACUs ();
                this.MarkAssociatedACUsOffline ( true );
            }
            else
            {
                this.MarkAssociatedACUsOffline ( true );
            }
        }

        private CommsChannelStatus HandleDelayPriorToPortReopenAttempt (
            int portReopenDelay ,
            bool detectRequested )
        {
            if ( this._exitThread || App.ShuttingDown )
            {
                this.CloseChannel ();
                return CommsChannelStatus.EXITING;
            }

            // The delay is slept in four quarters so that a shutdown is noticed within about a
            // quarter of it. For example, 2000 ms gives four 500 ms sleeps. Integer division makes
            // any delay under 4 ms sleep zero.
            for ( uint i = 0 ; i < 4 ; i++ )
            {
                if ( this._exitThread || App.ShuttingDown )
                {
                    break;
                }

                Thread.Sleep ( portReopenDelay/4 );
            }

            if ( _exitThread || App.ShuttingDown )
            {
                this.CloseChannel ();
                return CommsChannelStatus.EXITING;
            }

            // With detection requested and the port still open, the port is closed and OFFLINE is
            // returned. With the port already closed, the ACU set is rebuilt and non-responders
            // are marked offline in the database before reopening.
            if ( detectRequested )
            {
                if ( this.PortOpen )
                {
                    this.CloseChannel ();
                    return CommsChannelStatus.OFFLINE;
                }

                _logger.Info ( "Channel >>> HandleDelayPriorToPortReopenAttempt" );

                this.CreateAssociatedACUs ();
                this.MarkNonResponsiveACUsAsOfflineInDB ();
            }

            // The channel is closed on every path that reaches OPENING_PORT, so the port is always
            // recreated from scratch.
            this.CloseChannel ();
            return CommsChannelStatus.OPENING_PORT;
        }

        private CommsChannelStatus HandleSendMessages ()
        {
            this.SendMessages ();
            return CommsChannelStatus.IDLE;
        }

        private CommsChannelStatus HandlePollState ( ref long nextPollDueAtTickCount , long pollingInterleavePeriod , bool detectRequested )
        {
            bool
                success;

            _logger.Debug ( "Channel >>> HandlePollState" );
            // The next poll is rescheduled from now before polling, so a slow poll does not cause
            // an immediate repoll.
            nextPollDueAtTickCount = DateTime.Now.Ticks + pollingInterleavePeriod;
            success = DoPoll ();

            if ( this.HasChannelGoneSilent () || success )
            {
                // A true result from DoPoll returns OFFLINE even when the channel is not silent. A
                // silent channel without success goes OFFLINE when detection is requested and
                // RESTARTING otherwise.
                if ( success )
                {
                    _logger.Info ( "Channel >>> HandlePollState  -> EXEC  OPENING_PORT" );
                    return CommsChannelStatus.OFFLINE;
                }

                CommsChannelStatus
                    status;

                if ( detectRequested )
                {
                    status = CommsChannelStatus.OFFLINE;
                    _logger.WarnFormat ( "Channel #{0} >>> HandlePollState -> channel silent, detecting" , this.ID );
                }
                else
                {
                    status = CommsChannelStatus.RESTARTING;
                    _logger.WarnFormat ( "Channel #{0} >>> HandlePollState -> channel silent, restarting" , this.ID );
                }

                return status;
            }

            return CommsChannelStatus.IDLE;
        }

        /// <summary>
        /// Polling is disabled around detection and re-enabled in the finally block on every path.
        /// After DoDetect, only ACUs with a Revision value are checked, against the firmware file
        /// keyed by their Signature. Any exception, including one from that lookup, leads to
        /// RESTARTING.
        /// </summary>
        private CommsChannelStatus HandleDetectACUs ( ref ACUs associatedACUs )
        {
            try
            {
                this.DisablePolling ();

                DoDetect ();

                foreach ( ACU acu in associatedACUs.Values )
                {
                    if ( acu.Revision.HasValue )
                    {
                        MarkForUpdateIfRequired ( acu , acu.RespondedToLastDetect , FirmwareFiles[acu.Signature] );
                    }
                }

                return CommsChannelStatus.POLLING;
            } catch ( Exception )
            {
                _logger.InfoFormat ( "Channel #{0} <<< HandleDetectACUs" , this.ID );
                return CommsChannelStatus.RESTARTING;
            } finally
            {
                this.EnablePolling ();
            }
        }
    }
}
