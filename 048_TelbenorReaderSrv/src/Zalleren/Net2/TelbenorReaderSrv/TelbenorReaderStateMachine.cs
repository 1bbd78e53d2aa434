/*
 * Queues fingerprint enrolment, commit, user-delete and template-propagation requests and works
 * them off one at a time. The public enqueue methods add work items to _scanningQueue under
 * _scanningLock. While the state is Idle, ProcessCurrentState hands over to ServiceQueueItems,
 * which dequeues a single item, reloads the reader list and Wiegand number from the configuration
 * files, and dispatches on the work type. The handlers talk to readers through ReaderComms and
 * record outcomes with stored procedures on the database named in the item's ClientContext. They
 * report back through EnrollmentCompleteEvent or DeleteUserCompleteEvent. StartMachine creates the
 * runner thread and the watchdog timer; StopMachine only sets the stop flag, which takes effect
 * once the state is Idle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Threading;
using log4net;
using Zalleren.Net2.TelbenorReaderComms;
using Zalleren.Net2.TelbenorReaderInterfaces;

namespace Zalleren.Net2.TelbenorReaderSrv
{
    public partial class TelbenorReaderStateMachine : IDisposable
    {
        //
        // Configuration data
        //
        private string _configPath;
        /// <summary>
        /// Rebuilt from the config file for every dequeued item, so edits to that file apply from
        /// the next request on; every caller of DefaultEthernetReader relies on it holding at least
        /// one entry, which ServiceQueueItems checks before it dispatches.
        /// </summary>
        private readonly List<TelbenorReaderInfo> _readerList = new List<TelbenorReaderInfo>();
        /// <summary>
        /// Overwritten by each EnrollUser call with the context's Ethernet reader timeout; 200 is
        /// the value until the first enrolment request arrives.
        /// </summary>
        private volatile int _lastReaderTimeoutSetting = 200;
        /// <summary>
        /// Shared between the threads calling the enqueue methods and the thread servicing the
        /// queue; every access goes through _scanningLock, and items are served first in, first
        /// out.
        /// </summary>
        private readonly Queue<TelbenorReaderWorkItem> _scanningQueue = new Queue<TelbenorReaderWorkItem>();
        private readonly object _scanningLock = new object();

        //
        // State Machine Control
        //
        private readonly object _StateMachineLockControl = new object();
        /// <summary>
        /// Changed only through SetNewState; ProcessCurrentState services the queue only while this
        /// is Idle and sets it back to Idle after each pass.
        /// </summary>
        private TelbenorMachineState _currentState;
        private Thread _stateMachineRunner;
        private bool _stopRequested;
        private bool _stateMachineRunning;
        /// <summary>
        /// Zeroed when the machine starts and again before each unit of reader work. StartMachine
        /// passes it to the timer as its state, but an int is boxed at that moment, so the
        /// callback's state argument stays 0 and later resets are visible only through this field.
        /// </summary>
        private volatile int _stateMachineAliveCheck;
        private TimerCallback _timerDelegate;
        private Timer _watchDogTimer;
        /// <summary>
        /// Recomputed by GetWiegandNo for each dequeued item and copied onto that item before
        /// dispatch.
        /// </summary>
        private int _wiegand;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);



        /// <summary>
        /// Raised after each enrolment attempt with its outcome, and also with Error when deleting
        /// a user's templates throws.
        /// </summary>
        public event EventHandler<TelbenorActionCompleteStatusEventArgs> EnrollmentCompleteEvent;

        /// <summary>
        /// Raised with Ok only after a user's slot deletes, propagation queuing and database
        /// cleanup have all run without an exception.
        /// </summary>
        public event EventHandler<TelbenorActionCompleteStatusEventArgs> DeleteUserCompleteEvent;

        /// <summary>
        /// Subscriptions are forwarded to ReaderComms.FingerPrintImageReady, so the handlers are
        /// stored and invoked there rather than on this instance.
        /// </summary>
        public event EventHandler<TelbenorFingerprintImageArgs> FingerprintImageAvailableEvent
        {
            add
            {
                _logger.Debug($"FingerprintImageAvailableEvent add");
                ReaderComms.FingerPrintImageReady += value;
            }
            remove
            {
                _logger.Debug($"FingerprintImageAvailableEvent remove");
                ReaderComms.FingerPrintImageReady -= value;
            }
        }

        /// <summary>
        /// Sets the stop flag and releases the watchdog timer without waiting for the runner
        /// thread. ProcessCurrentState clears _stateMachineRunning only when it sees the flag while
        /// the state is Idle, so a stop requested during a work item is noticed on a later pass.
        /// </summary>
        public void StopMachine()
        {
            
            _logger.Info("Stop machine called");
            lock (_StateMachineLockControl)
            {
                _stopRequested = true;

                _watchDogTimer?.Dispose();
             }
         }

         public void StartMachine()
        {
            // The lock is held for the whole start, so it cannot interleave with StopMachine or
            // with another StartMachine.
            lock (_StateMachineLockControl)
            {
                // A running machine is left alone; clearing _stopRequested here cancels a stop
                // that was requested but has not yet been acted on.
                if (_stateMachineRunner != null && _stateMachineRunning)
                {
                    //
                    // Already started and running, quit
                    //
                    _stopRequested = false;
                    _logger.Info("Start machine called on running machine, flag stop not requested and exiting");
                    return;
                }

                _logger.InfoFormat("Forcing stop on existing thread, if it exists");
                // A thread that exists but is no longer flagged as running is joined first, so
                // only one runner thread is alive when the new one is created; the lock stays held
                // while waiting.
                if (_stateMachineRunner != null)
                {
                    _stateMachineRunner.Join();
                }
                //
                // Otherwise fall through to start...
                //
                _stateMachineRunner = new Thread(StateMachineRunner) { IsBackground = true, Name = "TelbenorStateMachine" };
                // The running flag is set before the thread starts, so a second StartMachine call
                // right after this one takes the early-return path instead of creating another
                // thread.
                _stateMachineRunning = true;
                _stateMachineRunner.Start();
                if (!SetNewState(TelbenorMachineState.Idle))
                {
                    _logger.ErrorFormat("Unable to set the state machine to state {0}", TelbenorMachineState.Idle);
                }

                _stateMachineAliveCheck = 0;
                _timerDelegate = CheckProcessStatus;

                _logger.Info("Watchdog timer created");
                // The watchdog calls CheckProcessStatus after one second and then every second,
                // until StopMachine or Dispose disposes the timer.
                _watchDogTimer = new Timer(_timerDelegate, _stateMachineAliveCheck, 1000, 1000);
            }
        }

        /// <summary>
        /// Reports whether a file exists at the install path from Utils; nothing is opened or read.
        /// </summary>
        public static bool IsTelbenorInstalled()
        {
            return File.Exists(Utils.GetInstallPath());
        }

        /// <summary>
        /// Multiplies the number on the first line of the Wiegand data file by the enrolment device
        /// id from the config file; for example, a file starting with 5 and a device id of 3 give
        /// 15.
        /// </summary>
        public static int GetWiegandNo()
        {
            uint enrollmentDeviceId = GetEnrollmentDeviceId();

            string wiegandNoFile = Utils.GetWiegandDataPath();
            // A missing file, or a first line that does not parse as an unsigned integer, falls
            // back to the fixed 0x1A multiple of the device id.
            if (!File.Exists(wiegandNoFile))
            {
                return 0x1A * (int)enrollmentDeviceId;
            }

            uint numericWiegand;
            if (!uint.TryParse(File.ReadAllLines(wiegandNoFile)[0], out numericWiegand))
            {
                return 0x1A * (int)enrollmentDeviceId;
            }

            // The product is computed as a uint; a value above int.MaxValue makes Convert.ToInt32
            // throw, and in ServiceQueueItems that exception is logged and the dequeued item is
            // dropped.
            return Convert.ToInt32(numericWiegand * enrollmentDeviceId);
        }

        /// <summary>
        /// Only queues the request and always returns true; the outcome arrives later through
        /// EnrollmentCompleteEvent. The finger index and TELBENOR id set here are reassigned by
        /// ProcessFingerprintEnrollment.
        /// </summary>
        public bool EnrollUser(uint userId, ClientContext context)
        {
            _lastReaderTimeoutSetting = context.EthernetReaderTimeout;

            TelbenorReaderWorkItem workItem = new TelbenorReaderWorkItem();
            workItem.UserId = userId;
            workItem.FingerIdx = 0;
            workItem.TelbenorId = 0;
            workItem.WorkType = TelbenorWorkType.Enrol;
            // Whether a USB reader is present is sampled when the item is queued, not when it is
            // serviced.
            workItem.UseUSBReaderForFingerScan = ReaderComms.IsLumiUSBDevicePresent();            
            workItem.ClientContext = context;
            lock (_scanningLock)
            {
                _scanningQueue.Enqueue(workItem);
            }
            return true;
        }

        /// <summary>
        /// Queues a commit for the user and always returns true; when serviced it runs
        /// CommitUserToNet2Server with the context's database connection string.
        /// </summary>
        public bool CommitUser(uint userId, ClientContext context)
        {           
            TelbenorReaderWorkItem workItem = new TelbenorReaderWorkItem();
            workItem.UserId = userId;
            workItem.WorkType = TelbenorWorkType.Commit;            
            workItem.ClientContext = context;

            lock (_scanningLock)
            {
                _scanningQueue.Enqueue(workItem);
            }
            return true;
        }
        /// <summary>
        /// Queues removal of all the user's templates and always returns true. The outcome arrives
        /// through DeleteUserCompleteEvent, or through EnrollmentCompleteEvent with Error if the
        /// work throws.
        /// </summary>
        public bool DeleteUser(uint userId, ClientContext context)
        {
            TelbenorReaderWorkItem workItem = new TelbenorReaderWorkItem();
            workItem.UserId = userId;
            workItem.WorkType = TelbenorWorkType.DeleteUser;
            workItem.ClientContext = context;
             
             lock (_scanningLock)
            {
                _scanningQueue.Enqueue(workItem);
             }
             return true;
        }
        /// <summary>
        /// Queues a caller-built item unchanged; an item of any other work type than DeleteTemplate
        /// gets false and never reaches the queue. ProcessTemplatePropagation later uses the item's
        /// ClientContext and Net2ServerQueueId to settle its database entry.
        /// </summary>
        public bool DeleteTemplate(TelbenorReaderWorkItem workItem)
        {
            if (workItem.WorkType != TelbenorWorkType.DeleteTemplate)
            {
                _logger.Info($"Incorrect work item type provided to the queue method for delete Template");
                return false;
            }

            lock (_scanningLock)
            {
                _scanningQueue.Enqueue(workItem);
            }
            return true;
        }

        /// <summary>
        /// Same gate as DeleteTemplate, but only AddTemplate items are accepted; every other work
        /// type returns false.
        /// </summary>
        public bool EnrollTemplate(TelbenorReaderWorkItem workItem)
        {
            if (workItem.WorkType != TelbenorWorkType.AddTemplate)
            {
                _logger.Info($"Incorrect work item type provided to the queue method for delete Template");
                return false;
            }

            lock (_scanningLock)
            {
                _scanningQueue.Enqueue(workItem);
            }
            return true;
        }

        /// <summary>
        /// One pass of the machine. A pending stop is honoured only in Idle, and at most one queued
        /// item is serviced. The state is always put back to Idle afterwards, even when a handler
        /// left it in Committing or CommitDelete or an exception was swallowed inside
        /// ServiceQueueItems.
        /// </summary>
        private void ProcessCurrentState()
        {
            //
            // Look for requests to stop
            //
            if (_stopRequested && _currentState == TelbenorMachineState.Idle)
            {
                _stateMachineRunning = false;
            }

            //
            // If we are idle check for new work from our scan queue.  Any new work will
            // kick off the enrollment process
            //
            if (_currentState == TelbenorMachineState.Idle)
            {
                ServiceQueueItems();
            }

            SetNewState(TelbenorMachineState.Idle);
        }

        /// <summary>
        /// Moves to Notify while subscribers run and back to Idle afterwards. The handler is copied
        /// into a local first, so a concurrent unsubscribe cannot make it null between the check
        /// and the call. Each subscriber gets its own try block, so one failing handler does not
        /// stop the rest.
        /// </summary>
        private void NotifyEnrollmentCompleteEvent(uint userId, TelbenorReaderStatus outcome, System.Guid clientId)
        {
            SetNewState(TelbenorMachineState.Notify);
            EventHandler<TelbenorActionCompleteStatusEventArgs> handler = this.EnrollmentCompleteEvent;
            if (handler != null)
            {
                var delegates = handler.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    var synchronizer = delegates[i].Target as ISynchronizeInvoke;
                    try
                    {
                        // A subscriber whose target implements ISynchronizeInvoke and reports
                        // InvokeRequired is called synchronously on its owning thread through
                        // Invoke; every other subscriber runs on the calling thread.
                        if (synchronizer != null && synchronizer.InvokeRequired)
                        {
                            // Only delegates[i] is invoked, so each subscriber receives the event
                            // once.
                            synchronizer.Invoke(delegates[i], new object[] { this, new TelbenorActionCompleteStatusEventArgs(userId, outcome, clientId) });
                        }
                        else
                        {
                            ((EventHandler<TelbenorActionCompleteStatusEventArgs>)delegates[i])(this, new TelbenorActionCompleteStatusEventArgs(userId, outcome, clientId));
                        }
                    }
                    catch (Exception)
                    {
                        //
                        // Likely a disconnected event handler  
                        //
                        _logger.Info($"Disconnected event handler but we couldn't remove it?");
                    }

                }
            }
            SetNewState(TelbenorMachineState.Idle);
        }

        /// <summary>
        /// Delivers the same way as NotifyEnrollmentCompleteEvent, with per-subscriber marshalling
        /// and exception isolation, but leaves the machine state unchanged.
        /// </summary>
        private void NotifyDeleteCompleteEvent(uint userId, TelbenorReaderStatus outcome, System.Guid clientId)
        {
            EventHandler<TelbenorActionCompleteStatusEventArgs> handler = this.DeleteUserCompleteEvent;
            if (handler != null)
            {
                var delegates = handler.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    var synchronizer = delegates[i].Target as ISynchronizeInvoke;
                    try
                    {
                        if (synchronizer != null && synchronizer.InvokeRequired)
                        {
                            synchronizer.Invoke(delegates[i], new object[] { this, new TelbenorActionCompleteStatusEventArgs(userId, outcome, clientId) });
                        }
                        else
                        {
                            // As with enrolment, only the current delegate is invoked, so each
                            // subscriber is called once.
                            ((EventHandler<TelbenorActionCompleteStatusEventArgs>)delegates[i])(this, new TelbenorActionCompleteStatusEventArgs(userId, outcome, clientId));
                        }
                    }
                    catch (Exception)
                    {
                        //
                        // Likely a disconnected event handler  
                        //
                        _logger.Info($"Disconnected event handler but we couldn't remove it?");
                    }

                }
            }
        }


        /// <summary>
        /// Services exactly one item. The item is removed under the lock, and from then on any
        /// early return or exception drops it, with no retry or requeue. The Wiegand number and
        /// reader list are reloaded from disk before each dispatch.
        /// </summary>
        private void ServiceQueueItems()
        {
            try
            {
                TelbenorReaderWorkItem enrolmentReaderWorkItem;
                lock (_scanningLock)
                {
                    // Empty queue: return without reading configuration or changing state.
                    if (_scanningQueue.Count <= 0)
                    {
                        return;
                    }

                    enrolmentReaderWorkItem = _scanningQueue.Dequeue();
                }

                _wiegand = GetWiegandNo();
                _configPath = Utils.GetConfigPath();
                // Without a config file the item is discarded, and the previous reader list is
                // left as it was.
                if (!File.Exists(_configPath))
                {
                    _logger.ErrorFormat("No app config exists at {0}", _configPath);
                    return;
                }

                // Each line that TelbenorReaderInfo.TryParse accepts becomes one reader and other
                // lines are skipped; the order of accepted lines sets the indexes that
                // GetDefaultEnrollmentReaderIndex refers to.
                string[] lines = File.ReadAllLines(_configPath);
                if (_readerList.Count > 0)
                {
                    _readerList.Clear();
                }

                foreach (string readerInfo in lines)
                {
                    TelbenorReaderInfo info;
                    if (TelbenorReaderInfo.TryParse(readerInfo, out info))
                    {
                        _readerList.Add(info);
                    }
                }

                // This check guarantees a non-empty _readerList for DefaultEthernetReader, which
                // reads element 0 unconditionally.
                if (_readerList.Count <= 0)
                {
                    _logger.Info("Failed to load any readers - please configure some - stopping now");
                    return;
                }

                _stateMachineAliveCheck = 0;
                enrolmentReaderWorkItem.Wiegand = _wiegand;

                switch (enrolmentReaderWorkItem.WorkType)
                {
                    // Enrol and DeleteUser items are pointed at the default reader here. Commit
                    // items look the reader up inside CommitUserToNet2Server, and template items
                    // keep whatever reader their creator set.
                    case TelbenorWorkType.Enrol:
                        SetNewState(TelbenorMachineState.Initialising);
                        enrolmentReaderWorkItem.TargetReader = DefaultEthernetReader();
                        ProcessFingerprintEnrollment(enrolmentReaderWorkItem);
                        break;

                    case TelbenorWorkType.Commit:
                        SetNewState(TelbenorMachineState.Committing);
                        CommitUserToNet2Server(enrolmentReaderWorkItem.UserId, enrolmentReaderWorkItem.ClientContext.DatabaseConnection);
                        break;

                    case TelbenorWorkType.DeleteUser:
                        SetNewState(TelbenorMachineState.CommitDelete);
                        enrolmentReaderWorkItem.TargetReader = DefaultEthernetReader();
                        ProcessDeleteUserTemplates(enrolmentReaderWorkItem);
                        break;

                    // Both template work types share one handler, which picks the reader operation
                    // from the work type.
                    case TelbenorWorkType.DeleteTemplate:
                    case TelbenorWorkType.AddTemplate:
                        ProcessTemplatePropagation(enrolmentReaderWorkItem);
                        break;

                    default:
                        _logger.Info("ProcessCurrentState - Unknown work type recevied (not AddTemplate, DeleteTemplate, Enrol, or Commit)");
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Reads only the first line of the config file and takes its fifth comma-separated field
        /// as the device id, defaulting to 1. A missing or empty file keeps 1. A first line with
        /// fewer than five fields yields a null field, which Convert.ToUInt32 turns into 0. A
        /// non-numeric field throws, is logged, and leaves 1.
        /// </summary>
        private static uint GetEnrollmentDeviceId()
        {
            string configPath = Utils.GetConfigPath();
            uint enrollmentDeviceId = 1;
            if (!File.Exists(configPath))
            {
                return enrollmentDeviceId;
            }

            StreamReader enrollmentReader = null;
            try
            {
                enrollmentReader = File.OpenText(configPath);
                string line = enrollmentReader.ReadLine();
                if (line != null)
                {
                    enrollmentDeviceId = Convert.ToUInt32(line.Split(new char[] { ',' }).ElementAtOrDefault(4));
                }
            }
            catch (Exception exception)
            {
                _logger.ErrorFormat("Failed to get enrollment device info: should data have been configured? ({0})", exception.Message);
            }
            finally
            {
                // The reader is closed whether parsing succeeded or threw.
                if (enrollmentReader != null)
                {
                    enrollmentReader.Close();
                }
            }

            return enrollmentDeviceId;
        }

        /// <summary>
        /// Syncs the reader list to the database first. Then, when more than one reader is
        /// configured, it runs the commit stored procedure with the user id and the default
        /// reader's address. With a single reader it returns to Idle without calling the procedure.
        /// Exceptions are logged, not rethrown, and no completion event is raised.
        /// </summary>
        private void CommitUserToNet2Server(uint userId, string dbCnn)
        {
            try
            {
                //
                // Keep our opinion of the reader list in sync with net2. This is important
                // for reset scenario where readers are removed from net2 server.
                //
                SyncReadersWithNet2Server(dbCnn);

                if (_readerList.Count <= 1)
                {
                    SetNewState(TelbenorMachineState.Idle);
                    return;
                }

                SetNewState(TelbenorMachineState.Committing);

                // If a USB device is present, DefaultEthernetReader yields the first reader here
                // rather than the configured default.
                IPAddress enrollmentReader = DefaultEthernetReader().ReaderIpAddress;
                using (SqlConnection cn = new SqlConnection(dbCnn))
                {
                    using (var cmd = new SqlCommand("dbo.AccessControl_CommitTelbenorEnrolment2", cn) { CommandType = System.Data.CommandType.StoredProcedure })
                    {
                        var commandResult = new SqlParameter
                        {
                            ParameterName = "@CommandResult",
                            SqlDbType = System.Data.SqlDbType.Int,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = 1
                        };
                        var userIdParameter = new SqlParameter
                        {
                            ParameterName = "@UserId",
                            SqlDbType = System.Data.SqlDbType.Int,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = userId
                        };
                        // Size 15 fits the longest dotted IPv4 string, such as 255.255.255.255.
                        var ethernetReaderAddress = new SqlParameter
                        {
                            ParameterName = "@EthernetReaderAddress",
                            SqlDbType = System.Data.SqlDbType.VarChar,
                            Size = 15,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = enrollmentReader.ToString()
                        };
                        var readerTypeFilter = new SqlParameter
                        {
                            ParameterName = "@ReaderTypeFilter",
                            SqlDbType = System.Data.SqlDbType.Int,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = 2
                        };
                        cmd.Parameters.AddRange(new SqlParameter[] { commandResult, userIdParameter, ethernetReaderAddress, readerTypeFilter });

                        // The connection is opened through the command, and the using blocks close
                        // it whether or not the procedure succeeds.
                        cmd.Connection.Open();
                        cmd.ExecuteNonQuery();
                    }
                }

                SetNewState(TelbenorMachineState.Idle);
            }
            catch (Exception e)
            {
                _logger.Error("Failed to execute stored procedure dbo.AccessControl_CommitTelbenorEnrolment2", e);
            }
        }

        /// <summary>
        /// Sends the whole in-memory reader list to the database as one XML parameter. Database and
        /// lookup failures are logged and swallowed here, so callers carry on even when the
        /// database was not updated.
        /// </summary>
        private void SyncReadersWithNet2Server(string dbCnn)
        {
            // 
            // This keeps our reader config inline with net2 database. We do this because users can remove
            // a reader at any time from the client.
            // 
            _logger.Info("SyncReadersWithNet2Server");
            try
            {
                using (SqlConnection cn = new SqlConnection(dbCnn))
                {
                    //
                    // The default ethernet reader is flagged as the enrolment reader in the reader list
                    //
                    IPAddress enrollmentReader = DefaultEthernetReader().ReaderIpAddress;
                    using (SqlCommand cmd = new SqlCommand("dbo.AccessControl_SENroTelbenorGetEnrolmentReader", cn) { CommandType = System.Data.CommandType.StoredProcedure })
                    {
                        var commandResult = new SqlParameter
                        {
                            ParameterName = "@CommandResult",
                            SqlDbType = System.Data.SqlDbType.Int,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = 1
                        };
                        // Each reader becomes a Reader element with the enrolment usage type, its
                        // address, port, password and device id. IsDefaultReader is true only
                        // where the address string equals the default reader's; with three readers
                        // and the third as default, only the third element gets true.
                        XElement readerList = new XElement("Readers",
                             _readerList.Select(reader => new XElement("Reader",
                                    new XAttribute("RdrUsageType", (int)ReaderUsageTypes.Enrolment),
                                    new XAttribute("Address", reader.ReaderIpAddress),
                                    new XAttribute("Port", reader.ReaderPort),
                                    new XAttribute("Password", reader.ReaderPassword),
                                    new XAttribute("UseHostPackets", 0),
                                    new XAttribute("IsDefaultReader", enrollmentReader.ToString().Equals(reader.ReaderIpAddress.ToString())),
                                    new XAttribute("DeviceId", reader.DeviceId))));

                        var readerListSP = new SqlParameter
                        {
                            ParameterName = "@ReaderList",
                            SqlDbType = System.Data.SqlDbType.Xml,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = readerList.ToString()
                        };

                        cmd.Parameters.AddRange(new SqlParameter[] { commandResult, readerListSP });

                        cmd.Connection.Open();
                        cmd.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception e)
            {
                _logger.Error("Unable to locate the enrollment reader", e);
            }

        }

        /// <summary>
        /// Applies one template add or delete through ReaderComms and then settles the item's
        /// database queue entry. Ok or RardError deletes the entry by Net2ServerQueueId; any other
        /// result marks it as errored. outcome starts as Error, so a work type outside the two
        /// cases is recorded as an error. An exception from the reader or the database is logged
        /// with the last outcome, and no further database call is made.
        /// </summary>
        private void ProcessTemplatePropagation(TelbenorReaderWorkItem workItem)
        {
            var outcome = TelbenorReaderStatus.Error;
            
            try
            {
                //
                // Enroll or delete the template from each reader. 
                //

                switch (workItem.WorkType)
                {
                    case TelbenorWorkType.AddTemplate:
                        SetNewState(TelbenorMachineState.Committing);
                        outcome = ReaderComms.EnrollTemplate(workItem);
                        break;
                    case TelbenorWorkType.DeleteTemplate:
                        SetNewState(TelbenorMachineState.CommitDelete);
                        outcome = ReaderComms.DeleteTemplate(workItem);
                        break;
                }

                if (outcome == TelbenorReaderStatus.Ok || outcome == TelbenorReaderStatus.RardError)
                {
                    //
                    // RardError means that there are no fingerprints currently on the reader,
                    // this would be a normal event for us so return an ok state so it's treated in the same
                    // way even when caused by being told to delete it.
                    //
                    if (outcome == TelbenorReaderStatus.RardError)
                    {
                        _logger.Info(
                            $"Ethernet reader at address: {workItem.TargetReader.ReaderIpAddress} had no fingerprints to delete");
                    }

                    //
                    // Remove the completed work item from the queue
                    //
                    var dmlNet2ServerSql =
                        "exec dbo.AccessControl_DTelbenorWorkItemDelete @Net2ServerQueueId";

                    using (SqlConnection cn = new SqlConnection(workItem.ClientContext.DatabaseConnection))
                    {
                        cn.Open();
                        using (SqlCommand cmd = new SqlCommand(dmlNet2ServerSql, cn))
                        {
                            cmd.CommandType = System.Data.CommandType.Text;
                            // The queue id comes from the item exactly as it was passed to
                            // EnrollTemplate or DeleteTemplate.
                            cmd.Parameters.AddWithValue("@Net2ServerQueueId", workItem.Net2ServerQueueId);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                else
                {
                    //
                    // Record this failure so we can investigate
                    //
                    var dmlNet2ServerSqlError =
                        "exec dbo.AccessControl_UTelbenorWorkItemAssignError @Net2ServerQueueId";
                    using (SqlConnection cn = new SqlConnection(workItem.ClientContext.DatabaseConnection))
                    {
                        cn.Open();
                        using (SqlCommand cmd = new SqlCommand(dmlNet2ServerSqlError, cn))
                        {
                            cmd.CommandType = System.Data.CommandType.Text;
                            cmd.Parameters.AddWithValue("@Net2ServerQueueId", workItem.Net2ServerQueueId);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

            }
            catch (Exception e)
            {
                _logger.Error($"Unable to process work type: {workItem.WorkType.ToString()} with status: {outcome.ToString()}",
                    e);
            }
        }

        //
        // Delete a template (either deleting the card or template when deleting a user)
        //
        private void ProcessDeleteUserTemplates(TelbenorReaderWorkItem enrolmentReaderWorkItem)
        {
            // Removes all of a user's fingerprints. Slot ids come from the enrolment reader, and
            // each slot is deleted there. The deletion is queued for the other readers when any
            // slots were found, and then the user's template rows are removed from the database. A
            // failed slot is only logged and the loop moves on. An exception anywhere raises
            // EnrollmentCompleteEvent with Error and skips DeleteUserCompleteEvent.
            try
            {
                //
                // Firstly get the meta data for the user and get the TELBENOR IDs, each slot has a unique
                // TELBENOR ID ie slot 1: 1 slot 2: 2 etc. This allows us to then request the reader to
                // delete by specifying the reader and TELBENOR id.
                //
                var telbenorIdsFromNet2Server = ReaderComms.GetSlotIdsByUserId(enrolmentReaderWorkItem);

                //
                // Keep our opinion of the reader list in sync with net2. This is important
                // for reset scenario where readers are removed from net2 server.
                //
                SyncReadersWithNet2Server(enrolmentReaderWorkItem.ClientContext.DatabaseConnection);

                SetNewState(TelbenorMachineState.CommitDelete);

                // Each slot gets its own work item carrying its TELBENOR id, so slots 1 and 2 mean
                // two reader calls and up to two single-row database deletes.
                for (int c = 0; c < telbenorIdsFromNet2Server.Length; c++)
                {
                    var telbenorId = telbenorIdsFromNet2Server[c];
                    var workItem = new TelbenorReaderWorkItem
                    {
                        UserId = enrolmentReaderWorkItem.UserId,
                        FingerIdx = 0,
                        TelbenorId = telbenorId,
                        TargetReader = enrolmentReaderWorkItem.TargetReader, // We always delete from the enrollment reader
                        WorkType = TelbenorWorkType.DeleteUser,
                        ClientContext = enrolmentReaderWorkItem.ClientContext
                    };

                    if (!ProcessDeleteWorkItem(workItem))
                    {
                        _logger.ErrorFormat("Failed to delete user {0}, TELBENOR ID {1}", enrolmentReaderWorkItem.UserId, telbenorId);
                    }
                }

                //
                // Queue the deletion so it is propagated to the other readers
                //
                if (telbenorIdsFromNet2Server.Length > 0)
                {
                    // Called only with a non-empty list, so the propagation procedure never gets
                    // an empty slot string from this path.
                    AddTemplateDeleteWorkItemsToPropagationQueue(enrolmentReaderWorkItem.UserId, telbenorIdsFromNet2Server, enrolmentReaderWorkItem.ClientContext.DatabaseConnection);
                }

                //
                // Remove the user's fingerprint template records from net2 server
                //                
                var dmlSql =
                    "exec dbo.AccessControl_DTelbenorUserTelbenorFingerprintTemplate_ByUserId @UserId = @UserId";

                // Runs after the per-slot loop whatever the individual slot outcomes were.
                using (SqlConnection cn = new SqlConnection(enrolmentReaderWorkItem.ClientContext.DatabaseConnection))
                {
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand(dmlSql, cn))
                    {
                        cmd.Parameters.Add("@UserId", System.Data.SqlDbType.Int).Value = enrolmentReaderWorkItem.UserId;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to delete user {enrolmentReaderWorkItem.UserId}", e);
                NotifyEnrollmentCompleteEvent(enrolmentReaderWorkItem.UserId, TelbenorReaderStatus.Error, enrolmentReaderWorkItem.ClientContext.ClientId);
                return;
            }

            // Reached only when the whole try completed, so Ok here means every step ran without
            // an exception, not that every slot delete returned Ok.
            NotifyDeleteCompleteEvent(enrolmentReaderWorkItem.UserId, TelbenorReaderStatus.Ok, enrolmentReaderWorkItem.ClientContext.ClientId);
        }

        /// <summary>
        /// Does nothing unless more than one reader is configured. Otherwise it calls the
        /// propagation stored procedure once with the user, the enrolment reader's address, the
        /// DeleteUser work type and the slots as a comma-separated list; slots 2 and 5, for
        /// example, become "2,5". Exceptions are not caught here and reach the caller's handler.
        /// </summary>
        private void AddTemplateDeleteWorkItemsToPropagationQueue(uint userId, ushort[] slots, string dbCnn)
        {
            if (_readerList.Count > 1)
            {
                IPAddress enrollmentReader = DefaultEthernetReader().ReaderIpAddress;
                using (SqlConnection cn = new SqlConnection(dbCnn))
                {
                    using (var cmd = new SqlCommand("dbo.AccessControl_CDTelbenorWorkItemForPropagationOnDelete", cn) { CommandType = System.Data.CommandType.StoredProcedure })
                    {
                        var userIdParameter = new SqlParameter
                        {
                            ParameterName = "@UserId",
                            SqlDbType = System.Data.SqlDbType.Int,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = userId
                        };
                        var commandResult = new SqlParameter
                        {
                            ParameterName = "@CommandResult",
                            SqlDbType = System.Data.SqlDbType.Int,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = 1
                        };
                        var ethernetReaderAddress = new SqlParameter
                        {
                            ParameterName = "@EthernetReaderAddress",
                            SqlDbType = System.Data.SqlDbType.VarChar,
                            Size = 15,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = enrollmentReader.ToString()
                        };
                        var workItemWorkType = new SqlParameter
                        {
                            ParameterName = "@WorkItemWorkType",
                            SqlDbType = System.Data.SqlDbType.Int,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = (int)TelbenorWorkType.DeleteUser
                        };
                        // Size -1 makes the parameter varchar(max), so the joined slot list is not
                        // cut off however many slots there are.
                        var slotList = new SqlParameter
                        {
                            ParameterName = "@LongList",
                            SqlDbType = System.Data.SqlDbType.VarChar,
                            Size = -1,
                            Direction = System.Data.ParameterDirection.Input,
                            Value = String.Join(",", slots)
                        };
                        cmd.Parameters.AddRange(new SqlParameter[] { commandResult, userIdParameter, ethernetReaderAddress, workItemWorkType, slotList });

                        cmd.Connection.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        //
        // Assuming we've hit an ethernet reader we enroll our users finger print on the finger print
        // once we have 100% success for the required enrollment cycle we generate a template and
        // save it to the database so it can be mapped to its physical location for syncing with
        // all readers.
        //
        private void ProcessFingerprintEnrollment(TelbenorReaderWorkItem enrollmentItem)
        {
            //
            // Can only assume we are working now - enroll the fingerprint
            // and then save it to the database for propagation
            //
            TelbenorReaderResponse resp;

            // Only Enrol items are handled; anything else is logged and dropped, and no event is
            // raised.
            if (enrollmentItem.WorkType != TelbenorWorkType.Enrol)
            {
                _logger.ErrorFormat("Processing unknown work type for finger print user id {0} work type enum {1}", enrollmentItem.UserId, enrollmentItem.WorkType);
                return;
            }

            // The finger index comes from the slots already on the enrolment reader.
            enrollmentItem.FingerIdx = GetNextFingerIndex(enrollmentItem.UserId);
            enrollmentItem.TelbenorId = 0;
            enrollmentItem.CreationDate = DateTime.Now;

            _stateMachineAliveCheck = 0;
            // Ok from the reader still needs StoreTemplate to succeed before Ok is reported; a
            // scan that cannot be saved is reported as Error.
            resp = ReaderComms.EnrollFingerprint(enrollmentItem);

            if (resp.Status == TelbenorReaderStatus.Ok)
            {
                if (ReaderComms.StoreTemplate(enrollmentItem))
                {
                    NotifyEnrollmentCompleteEvent(enrollmentItem.UserId, TelbenorReaderStatus.Ok, enrollmentItem.ClientContext.ClientId);
                    return;
                }

                _logger.ErrorFormat("Successfully enrolled user {0}, but an error ocurred while trying to save to the database", enrollmentItem.UserId);
                NotifyEnrollmentCompleteEvent(enrollmentItem.UserId, TelbenorReaderStatus.Error, enrollmentItem.ClientContext.ClientId);
                return;
            }

            if (resp.Status == TelbenorReaderStatus.RardError)
            {
                //
                // If we partially enroll by scanning n times for the required enrollment finger print n
                // we need to ensure we roll back and remove it, this rule must be followed (obviously)
                //
                ushort[] slotsInError = { Convert.ToUInt16(resp.SlotId) };
                // Only the slot named in the response is queued, and with a single configured
                // reader AddTemplateDeleteWorkItemsToPropagationQueue does nothing.
                AddTemplateDeleteWorkItemsToPropagationQueue(enrollmentItem.UserId, slotsInError, enrollmentItem.ClientContext.DatabaseConnection);
            }

            _logger.ErrorFormat("Error enrolling fingrepint finger print for user {0} because ...", enrollmentItem.UserId);
            // Every non-Ok status, RardError included, is passed through unchanged to subscribers.
            NotifyEnrollmentCompleteEvent(enrollmentItem.UserId, resp.Status, enrollmentItem.ClientContext.ClientId);
        }

        /// <summary>
        /// Derives the next finger index from how many slots the default reader already holds for
        /// the user: none gives 1 and two slots give 3. Convert.ToByte throws when more than 255
        /// slots are returned.
        /// </summary>
        private byte GetNextFingerIndex(uint userId)
        {
            var workItem = new TelbenorReaderWorkItem
            {
                TargetReader = DefaultEthernetReader(),
                UserId = userId
            };
            var slots = ReaderComms.GetSlotIdsByUserId(workItem);
            if (slots.Length != 0)
            {
                return (byte)(Convert.ToByte(slots.Length) + 1);
            }

            return 1;
        }

        /// <summary>
        /// Deletes one slot from the item's reader and, only on Ok, deletes its database row by
        /// TELBENOR id. The return value reflects only the reader outcome, so a database failure is
        /// logged and true is still returned.
        /// </summary>
        private bool ProcessDeleteWorkItem(TelbenorReaderWorkItem workItem)
        {
            var outcome = ReaderComms.DeleteTemplate(workItem);
            if (outcome == TelbenorReaderStatus.Ok)
            {
                //
                // Delete the telbenor id reference from the database
                //
                var dmlSql = "exec dbo.AccessControl_DTelbenorFingerprintTemplate_ByTelbenorId @TelbenorId = @TelbenorId";
                try
                {
                    using (SqlConnection cn = new SqlConnection(workItem.ClientContext.DatabaseConnection))
                    {
                        cn.Open();
                        using (SqlCommand cmd = new SqlCommand(dmlSql, cn))
                        {
                            // The TELBENOR id is sent as an Int. It is removed from the database only
                            // after the reader confirmed the delete, so a failed reader delete
                            // leaves the row in place.
                            cmd.Parameters.Add("@TelbenorId", System.Data.SqlDbType.Int).Value = (int)workItem.TelbenorId;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.Error("Something unexpected happened while deleting a fingerprintTemplate from the database", e);
                }
            }

            return outcome == TelbenorReaderStatus.Ok;
        }

        /// <summary>
        /// Returns the zero-based reader index on the first line of the default-reader file. It
        /// gives -1 when the file is missing, when the line does not parse, or when the value is -1
        /// or not below the reader count. With three readers a stored 2 gives 2; with two readers
        /// it gives -1. Exceptions are logged rather than thrown.
        /// </summary>
        private int GetDefaultEnrollmentReaderIndex()
        {
            int enrollmentReaderIndex = -1;
            try
            {
                //
                //  Try to get our DEFAULT READER index
                //
                string defaultReaderPath = Utils.GetDefaultEnrollmentReaderPath();
                if (File.Exists(defaultReaderPath))
                {
                    using (TextReader txtReader = File.OpenText(defaultReaderPath))
                    {
                        if ((!int.TryParse(txtReader.ReadLine(), out enrollmentReaderIndex)))
                        {
                            enrollmentReaderIndex = -1;
                        }
                    }

                    if (enrollmentReaderIndex == -1 || enrollmentReaderIndex >= _readerList.Count())
                    {
                        enrollmentReaderIndex = -1;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Unable to load default enrolment data", e);
            }

            return enrollmentReaderIndex;
        }

        /// <summary>
        /// Picks the enrolment reader: the first reader when a USB device is present or no default
        /// index is configured, otherwise the configured one. The first element is read outside the
        /// try, so an empty _readerList throws to the caller. An exception inside the try,
        /// including one from indexing, keeps the first reader.
        /// </summary>
        private TelbenorReaderInfo DefaultEthernetReader()
        {
            //
            // Get the default ethernet reader as selected by our configuration screen
            //
            int enrollmentReaderIndex = GetDefaultEnrollmentReaderIndex();
            TelbenorReaderInfo info = _readerList[0];
            try
            {
                if (!ReaderComms.IsLumiUSBDevicePresent())
                {
                    if (enrollmentReaderIndex != -1)
                    {
                        info = _readerList[enrollmentReaderIndex];
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Unable to read enrollment fall back information, the first reader in the list will be used instead", e);
            }

            return info;
        }

        //
        // Typical implementation of Dispose pattern
        //
        protected virtual void Dispose(bool disposing)
        {
            // Only the watchdog timer is released; the runner thread is a background thread and is
            // neither stopped nor joined here.
            if (disposing)
            {
                _watchDogTimer?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
