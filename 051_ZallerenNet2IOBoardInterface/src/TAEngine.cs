/*
 * Moves hardware events from a Net10Ctrl controller into SQL Server through stored procedures,
 * using a background worker so the controller's event handlers only enqueue. start subscribes the
 * handlers and launches the worker, which wakes every transactionDelay and drains the shared
 * synchronized queue over one connection per batch. Each event writes an input or output state row
 * and then a general event row. The worker calls cleanup whenever it exits, so handlers stay
 * attached only while it runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using log4net;

namespace Zalleren.Net2.IOBoardInterface
{
    public class TAEngine
    {
        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        private static readonly ILog _logger =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Thread _processQueuedEventsThread;

        private Net10Ctrl _net10Ctrl;

        /// <summary>
        /// Stored procedure run once for every dequeued event, after the matching state update.
        /// </summary>
        private string _nsp_HandleIOBoardEvent = "NPGNet_Add50011Ev";
        /// <summary>
        /// Run only for Input and Tamper events.
        /// </summary>
        private string _nsp_UpdateInputState = "NPGNet_AddInputState";

        /// <summary>
        /// Run only for Output and OutputIndicator events.
        /// </summary>
        private string _nsp_UpdateOutputState = "NPGNet_AddOutputState";

        /// <summary>
        /// Loop condition for the worker; init sets it and stop clears it so the current cycle ends
        /// after its sleep or batch.
        /// </summary>
        private bool _runProcessQueuedEventsThread;

        /// <summary>
        /// Written by controller event threads and read by the worker; the worker is the only
        /// consumer, so a positive Count before Dequeue leaves an item to take.
        /// </summary>
        private Queue _eventQueue = Queue.Synchronized(new Queue());

        /// <summary>
        /// Primary initialisation of the TA Engine.
        /// </summary>
        public TAEngine(Net10Ctrl net10Ctrl)
        {
            _net10Ctrl = net10Ctrl;
        }

        public void start()
        {
            // A new worker is created only if none exists or the previous one has stopped or was
            // aborted; calling start on a live worker does nothing.
            if (_processQueuedEventsThread == null || (_processQueuedEventsThread.ThreadState & (ThreadState.Aborted | ThreadState.Stopped)) != 0)
            {
                init();
            }
        }

        private void init()
        {
            _logger.Debug("Start called");

            // The worker is started before the handlers are attached, so any event queued
            // afterwards has a running consumer.
            _processQueuedEventsThread = new Thread(ProcessQueuedEvents);
            // A new thread's Name starts as null, so this yields the plain prefix "TAEngine: ".
            _processQueuedEventsThread.Name = "TAEngine: " + _processQueuedEventsThread.Name;
            // As a background thread it does not keep the process alive if stop is never called.
            _processQueuedEventsThread.IsBackground = true;
            _runProcessQueuedEventsThread = true;

            _processQueuedEventsThread.Start();

            _net10Ctrl.Net10DeviceInputPressedEvent += QueueNewEvent;
            _net10Ctrl.Net10DeviceInputReleasedEvent += QueueNewEvent;
            _net10Ctrl.Net10DeviceOutputEnergisedEvent += QueueNewEvent;
            _net10Ctrl.Net10DeviceOutputDeenergisedEvent += QueueNewEvent;
            _net10Ctrl.Net10DeviceGoneOnlineEvent += net10Ctrl_Net10DeviceGoneOnlineEvent;
        }

        /// <summary>
        /// Runs from the worker's finally block, so it is reached on a normal stop, on an abort and
        /// on an unexpected exit alike.
        /// </summary>
        private void cleanup()
        {
            _logger.Info("Cleanup Thread!");

            _net10Ctrl.Net10DeviceInputPressedEvent -= QueueNewEvent;
            _net10Ctrl.Net10DeviceInputReleasedEvent -= QueueNewEvent;
            _net10Ctrl.Net10DeviceOutputEnergisedEvent -= QueueNewEvent;
            _net10Ctrl.Net10DeviceOutputDeenergisedEvent -= QueueNewEvent;
            _net10Ctrl.Net10DeviceGoneOnlineEvent -= net10Ctrl_Net10DeviceGoneOnlineEvent;
        }

        public void stop()
        {
            _logger.Info("Stop called!");

            if (_processQueuedEventsThread != null)
            {
                _runProcessQueuedEventsThread = false;

                // Gives the worker one commandRetryDelay to finish its sleep or current batch
                // before forcing it to end.
                if (!_processQueuedEventsThread.Join(OnLineSensing.Settings.commandRetryDelay))
                    _processQueuedEventsThread.Abort();
            }
        }

        /// <summary>
        /// Copies Index, ID, Type, SubType and IOBoardID into a new HardwareEventArgs, so the
        /// queued item does not share the instance the controller passed in.
        /// </summary>
        private void QueueNewEvent(object sender, HardwareEventArgs e)
        {
            // Holding SyncRoot keeps the enqueue and the logged Count together as one step against
            // other producers.
            lock (_eventQueue.SyncRoot)
            {
                HardwareEventArgs queuedEvent = new HardwareEventArgs(e.Index, e.ID);

                queuedEvent.Type = e.Type;
                queuedEvent.SubType = e.SubType;
                queuedEvent.IOBoardID = e.IOBoardID;

                _eventQueue.Enqueue(queuedEvent);

                _logger.Info("Current Queue Size " + _eventQueue.Count + " Queued new ID " + queuedEvent.ID);
            }
        }

        private void ProcessQueuedEvents()
        {
            try
            {
                while (_runProcessQueuedEventsThread)
                {
                    try
                    {
                        Thread.Sleep(OnLineSensing.Settings.transactionDelay);
                        // The connection is opened only when events are waiting; when the queue is
                        // empty it stays null and using skips disposal.
                        using (SqlConnection connection = (_eventQueue.Count > 0) ? new SqlConnection(_net10Ctrl.Source) : null)
                        {
                            if (null != connection)
                            {
                                connection.Open();

                                // The three commands and their parameters are built once per batch
                                // and reused for each item by overwriting parameter values.
                                using (SqlCommand state = new SqlCommand(_nsp_UpdateOutputState, connection),
                                                  stateArg = new SqlCommand(_nsp_UpdateInputState, connection))
                                using (SqlCommand ev = new SqlCommand(_nsp_HandleIOBoardEvent, connection))
                                {
                                    ev.CommandType = CommandType.StoredProcedure;
                                    ev.Parameters.Add(new SqlParameter("@inputID", SqlDbType.Int));
                                    ev.Parameters.Add(new SqlParameter("@pn_ioBoardID", SqlDbType.Int));
                                    ev.Parameters.Add(new SqlParameter("@outputID", SqlDbType.Int));
                                    ev.Parameters.Add(new SqlParameter("@pn_EventTypeIndex", SqlDbType.Int));
                                    ev.Parameters.Add(new SqlParameter("@pn_SubEventTypeIndex", SqlDbType.Int));

                                    stateArg.CommandType = CommandType.StoredProcedure;
                                    stateArg.Parameters.Add(new SqlParameter("@inputID", SqlDbType.Int));
                                    stateArg.Parameters.Add(new SqlParameter("@inputState", SqlDbType.Bit));

                                    state.CommandType = CommandType.StoredProcedure;
                                    state.Parameters.Add(new SqlParameter("@outputID", SqlDbType.Int));
                                    state.Parameters.Add(new SqlParameter("@outputState", SqlDbType.Bit));

                                    // Items queued during the batch are drained in the same pass.
                                    while (_eventQueue.Count > 0)
                                    {
                                        _logger.Info("Processing Queue... Current Queue Size " + _eventQueue.Count);

                                        HardwareEventArgs queueItem = (HardwareEventArgs)_eventQueue.Dequeue();

                                        _logger.Info("De-Queued new ID " + queueItem.ID);

                                        ev.Parameters["@pn_ioBoardID"].Value = queueItem.IOBoardID;

                                        // Example: Input with ID 5 calls the input procedure with
                                        // (5, true) and the event procedure with inputID 5,
                                        // outputID -1; Tamper sends false instead.
                                        if (queueItem.Type == EventType.Input || queueItem.Type == EventType.Tamper)
                                        {
                                            ev.Parameters["@inputID"].Value = queueItem.ID;

                                            stateArg.Parameters["@inputID"].Value = queueItem.ID;
                                            
                                            stateArg.Parameters["@inputState"].Value = (queueItem.Type == EventType.Input);
                                            stateArg.ExecuteNonQuery();

                                            // -1 marks the side that does not apply to this event.
                                            ev.Parameters["@outputID"].Value = -1;
                                        }
                                        else if (queueItem.Type == EventType.Output || queueItem.Type == EventType.OutputIndicator)
                                        {
                                            ev.Parameters["@inputID"].Value = -1;

                                            state.Parameters["@outputID"].Value = queueItem.ID;
                                            ev.Parameters["@outputID"].Value = queueItem.ID;
                                            
                                            // Output sends true and OutputIndicator sends false.
                                            state.Parameters["@outputState"].Value = (queueItem.Type == EventType.Output);
                                            state.ExecuteNonQuery();
                                        }
                                        else
                                        {
                                            _logger.Warn("Unsupported Event Type...");
                                            // The inner catch logs this and ends the batch; items
                                            // still queued are handled on the next cycle.
                                            throw new InvalidEnumArgumentException("Event.Type", (int)queueItem.Type, typeof(EventType));
                                        }

                                        // The enum values are cast to ushort and passed to the Int
                                        // parameters.
                                        ev.Parameters["@pn_EventTypeIndex"].Value = (ushort)queueItem.Type;
                                        ev.Parameters["@pn_SubEventTypeIndex"].Value = (ushort)queueItem.SubType;

                                        ev.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps one failed batch, for example a database error, from
                        // ending the worker loop.
                        _logger.Error("Exception CRASH!", ex);
                    }
                }
            }
            catch (Exception exmain)
            {
                _logger.Error(exmain.ToString());
            }
            finally
            {
                _logger.Warn("TAEngine::ProcessQueuedEvents finished. Server offline? Calling cleanup()");
                cleanup();
            }
        }

        private void net10Ctrl_Net10DeviceGoneOnlineEvent(object sender, EventArgs e)
        {
            IOBoard ioBoard = (IOBoard)sender;
        }
    }
}
