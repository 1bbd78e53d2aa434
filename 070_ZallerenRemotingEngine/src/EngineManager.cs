/*
 * Hosts the Net2 remoting engine. StartEngine first makes sure the SQL Server service is running
 * and the database is ready. It then builds the connection manager, comms server, trigger/action
 * server, air bridge, optional Central Activation server, Net2 Online services and local web API,
 * wires their events together and starts them in dependency order. Nearly all state is held in
 * static fields, so every EngineManager instance shares the same servers, token sources and
 * connected-user list. Comms and trigger/action notifications become XML commands that reach the
 * connection manager through SafeNetSvrDoCommand, and the connection manager's own command
 * requests are answered by the comms server. Net2 Online services are rebuilt under a lock on
 * registration events and on a backoff retry timer, and Dispose stops everything in roughly
 * reverse order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using log4net;
using Net2OnlineLibrary;
using Zalleren.Comms;
using Zalleren.Net2.AirCommsServer;
using Zalleren.Net2.BusinessFunctionality;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Core;
using Zalleren.Net2.Interfaces;
using Zalleren.Net2.LocalWebApi;
using Zalleren.Net2.Net2Server.Events;
using Zalleren.Net2.Net2SvrComms;
using Zalleren.Net2.Net2SvrComms.EventHandlers;
using Zalleren.Net2.TriggersActions;
using Zalleren.Net2.Utils;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.RemotingLayer.Channel;

namespace Zalleren.Remoting.Engine
{
    /// <summary>
    /// Implements IEngineManager. Its public members cover engine start and stop, the
    /// connected-user list and permission lookups; the servers it drives are static and so are
    /// shared between instances.
    /// </summary>
    public class EngineManager : IEngineManager
    {
        #region Members

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created in CreateServers. Its AirNotificationEvent and DoCommandEvent are the ways the
        /// Net2 side calls into this engine, and every outgoing Net2 command goes through its
        /// DoCommand.
        /// </summary>
        private static ConnectionManager _connMgr;
        private static ICommsServer _commsSvr;
        private static TAEngineSvr _triggerActionsSvr;
        private static AirBridgeSrv _airBridgeSrv;
        /// <summary>
        /// Stays null until settings exist for a registration id. CreateNet2OnlineServices assigns
        /// it and the events proxy together, and StartNet2OnlineServices runs it only when it is
        /// non-null.
        /// </summary>
        private static IRunnable _net2OnlineServer;
        private static EventsProxyServer _net2OnlineEventsServer;
        private static IRunnable _net2OnlineNotificationQueue;
        /// <summary>
        /// This token source is handed to the Net2 Online server, its events proxy and the
        /// notification queue. Stopping them cancels it and puts a fresh one in its place, so the
        /// services created afterwards run.
        /// </summary>
        private static CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Handed to the local web API server and the local events server; cancelled when they stop
        /// and then replaced, so the next start runs.
        /// </summary>
        private static CancellationTokenSource _cancellationTokenApi = new CancellationTokenSource();
        /// <summary>
        /// Tasks returned by RunAsync. StopNet2OnlineServices cancels the shared token and then
        /// waits on each of them, so the old services have ended before new ones are created.
        /// </summary>
        private static Task _runningNet2OnlineServer = null;
        private static Task _runningNet2OnlineEventsServer = null;
        private static Task _runningNet2OnlineNotificationQueue = null;
        /// <summary>
        /// Serialises creating, starting and stopping the Net2 Online services, which can be
        /// reached from StartServers, the registration event and the retry timer's thread-pool
        /// callback.
        /// </summary>
        private static object _net2OnlineLock = new object();
        /// <summary>
        /// Running total, in milliseconds, of the retry intervals already waited; it picks the
        /// backoff step in CreateNet2OnlineServices and is not reset in this class.
        /// </summary>
        private static int _net2OnlineRetryTimeElapsed = 0;
        /// <summary>
        /// A single shared timer. TriggerRetryTimerNet2Online arms it with the Elapsed handler
        /// attached, and the handler detaches itself and stops the timer before it retries.
        /// </summary>
        private static System.Timers.Timer _net2OnlineRetryTimer = new System.Timers.Timer();
        /// <summary>
        /// Read in CreateServers from the stored registration and reused by the retry timer;
        /// registration events pass their own id and do not update this field.
        /// </summary>
        private static string _net2OnlineRegistrationId = null;
        private static string _localWebAPIUrl = string.Empty;
        private static string _localWebEventsUrl = string.Empty;
        private static LocalWebApiServer _localWebAPIServer;
        private static EventsProxyServer _localEventsServer;
        private static Task _runningLocalEventsServer = null;
        /// <summary>
        /// Reset to empty at each StartEngine and exposed through LastErrorMessage; no shown code
        /// assigns it a message.
        /// </summary>
        private string _lastErrorMessage;
        /// <summary>
        /// Returns the static comms server, so every instance sees the same object, and null after
        /// Dispose(true).
        /// </summary>
        public ICommsServer CommsSvr => _commsSvr;
        /// <summary>
        /// Display names of connected users. StartEngine creates it holding the starting user,
        /// Connect and Disconnect edit it, and Dispose(true) clears it and sets it to null.
        /// </summary>
        private static List<string> _connectedUsers;

        /// <summary>
        /// Replacement function to safeguard against attempted simultaneous calls to the DoCommand method, as the server can only handle one at a time.
        /// </summary>
        /// <param name="command">The DoCommand to be relayed onto the net2 server.</param>
        /// <returns>The response of the net2 server after attempting to issue the given command.</returns>
        private static string SafeNetSvrDoCommand(string command)
        {
            // The lock object is static, so commands from all instances and threads, including
            // thread-pool callbacks, reach the connection manager one at a time.
            lock (_netSvrDoCommandLock)
            {
                return _connMgr.DoCommand(command);
            }
        }
        
        /// <summary>
        /// Static readonly, so it is initialised with the type before any handler can call
        /// SafeNetSvrDoCommand, even though it is declared below that method.
        /// </summary>
        private static readonly object _netSvrDoCommandLock = new object();
        /// <summary>
        /// Created only when the Central Activation Enabled registry flag is set; otherwise it
        /// stays null and the air paths check for that.
        /// </summary>
        private static AirCommsServer _airSvr;
        
        public AirCommsServer AirCommsSvr => _airSvr;
        /// <summary>
        /// Per-instance status: StartEngine sets PreparingToRun and then Running, and Dispose(true)
        /// sets Stopping and then Stopped.
        /// </summary>
        private EngineStatusEnum _engineStatus;
        public EngineStatusEnum EngineStatus => _engineStatus;
        public string LastErrorMessage => _lastErrorMessage;

        /// <summary>
        /// Finalizer
        /// </summary>
        ~EngineManager()
        {
            // The finalizer path skips stopping servers and unhooking events; it only disposes
            // SocketConnection.
            Dispose(false);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The order of steps matters. The database must be up before events are written or servers
        /// are built, and handlers are hooked before servers start. Sessions are purged last. Any
        /// exception propagates and leaves the status at PreparingToRun.
        /// </summary>
        public void StartEngine(IPermissionLevel ePerms)
        {
            _logger.Info("Starting Net2 Remoting Engine");

            _lastErrorMessage = "";
            // Replaces any earlier list, so users connected before a restart are forgotten; the
            // user who started the engine counts as connected.
            _connectedUsers = new List<string>() { ePerms.UserDisplayName };
            _engineStatus = EngineStatusEnum.PreparingToRun;
            StartNet2SqlServer();
            EventManager.WriteServerStartedEvent();
            CreateServers();
            SubscribeToEvents();
            StartServers();
            PurgeOperatorSessions();
            
            _engineStatus = EngineStatusEnum.Running;
        }

        /// <summary>
        /// Makes sure the MSSQL$Net2 service is running and the Net2 database reports ready,
        /// throwing InvalidOperationException at the first check that fails. StartService runs
        /// twice, and each call can wait about 15 seconds in its polling loop plus up to 15 more in
        /// WaitForStatus.
        /// </summary>
        public static void StartNet2SqlServer()
        {
            _logger.Info("Attempting to start Net2 SQL Server");

            var serviceCtl = StartService("MSSQL$Net2");
            if (serviceCtl == null || serviceCtl.Status != ServiceControllerStatus.Running)
            {
                _logger.Error("Net2 SQL Server is not running.");

                throw new InvalidOperationException("Net2 SQL Server is not running.");
            }

            _logger.Info("Net2 SQL Server found to be stopped - attempting to start server.");

            serviceCtl = StartService("MSSQL$Net2");

            if (serviceCtl == null || serviceCtl.Status != ServiceControllerStatus.Running)
            {
                _logger.Error("Failed to initialise Net2 Service.");

                throw new InvalidOperationException("Failed to start Zalleren Net2 Service.");
            }

            // A running service is not enough: the database itself must report ready before
            // StartEngine writes the server-started event.
            if (!DataProvider.DatabaseReady())
            {
                throw new InvalidOperationException("Net2 database is not ready.");
            }
        }

        /// <summary>
        /// Start the specified service and wait for it to be ready.
        /// </summary>
        /// <param name="name">The name of the service to be ready.</param>
        static private ServiceController StartService(string name)
        {
            // bReady ends polling once Running is seen; bStarted ends it on an unrecognised
            // status.
            bool bReady = false, bStarted = false;
            ServiceController sc;

            // One 15-second deadline is shared by the outer polling loop and by the inner waits
            // after Continue or Start.
            DateTime endTime = DateTime.Now.AddSeconds(15);

            _logger.InfoFormat("Waiting for {0} service", name);

            sc = new ServiceController(name);

            do
            {
                // ServiceController caches Status until Refresh is called, so each pass reads the
                // live state.
                sc.Refresh();

                switch (sc.Status)
                {
                    case ServiceControllerStatus.ContinuePending:
                        _logger.Info("Continue Pending");
                        break;

                    case ServiceControllerStatus.PausePending:
                        _logger.Info("Pause Pending");
                        break;

                    case ServiceControllerStatus.Paused:
                        _logger.Info("Paused");
                        try
                        {
                            _logger.Info("Continuing");
                            // Continue can throw InvalidOperationException; the catch logs it as a
                            // warning and polling carries on.
                            sc.Continue();

                            // Leaves as soon as the status moves off Paused or the deadline
                            // passes, and the outer loop then acts on the new status.
                            do
                            {
                                _logger.Info("Waiting for Running");

                                if (DateTime.Now >= endTime || sc.Status != ServiceControllerStatus.Paused)
                                {
                                    break;
                                }

                                Net2.Utils.App.SafeSleep(500);
                                sc.Refresh();
                            } while (true);
                        }
                        catch (InvalidOperationException ex)
                        {
                            _logger.Warn(ex.Message);
                        }
                        break;

                    case ServiceControllerStatus.StartPending:
                        _logger.Info("Start Pending");
                        break;

                    case ServiceControllerStatus.Running:
                        _logger.Info("Running");
                        bReady = true;
                        break;

                    case ServiceControllerStatus.Stopped:
                        _logger.Info("Stopped");
                        try
                        {
                            _logger.Info("Starting");
                            // Start can throw InvalidOperationException as well; it is logged as a
                            // warning, and the outer loop keeps polling until the deadline.
                            sc.Start();

                            // Polls every 500 ms until the status leaves Stopped, normally moving
                            // to StartPending, or until the deadline passes.
                            do
                            {
                                _logger.Info("Waiting for Running");

                                Net2.Utils.App.SafeSleep(500);
                                sc.Refresh();

                                if (sc.Status != ServiceControllerStatus.Stopped || DateTime.Now >= endTime)
                                {
                                    break;
                                }
                            } while (true);
                        }
                        catch (InvalidOperationException ex)
                        {
                            _logger.Warn(ex.Message);
                        }
                        break;

                    case ServiceControllerStatus.StopPending:
                        _logger.Info("Stop Pending");
                        break;

                    default:
                        _logger.ErrorFormat("Unknown service status found. ({0})", sc.Status);
                        // An unrecognised status ends polling without marking the service ready.
                        bStarted = true;
                        break;
                }

                // if it hasn't decided what it wants to do until now, lets do a short sleep
                Net2.Utils.App.SafeSleep(500);

            } while (!(DateTime.Now >= endTime || bReady || bStarted));   //until we're past the end time, or the service is running or in an unknown state, loop

            // Waits up to 15 more seconds. WaitForStatus throws
            // System.ServiceProcess.TimeoutException if Running is not reached in that time, and
            // that exception leaves StartNet2SqlServer unhandled.
            sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 15));
            
            return sc;
        }

        /// <summary>
        /// Stops MSSQL$Net2 if it is running and then waits up to 15 seconds for Stopped; a failed
        /// Stop call is logged as a warning instead of being thrown.
        /// </summary>
        public static void StopNet2SqlServer()
        {
            using ( var serviceCtl = new ServiceController("MSSQL$Net2") )
            {
                if (serviceCtl.Status == ServiceControllerStatus.Running)
                {
                    _logger.Info("Stopping Net2 Server");

                    try
                    {
                        serviceCtl.Stop();
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn("Attempt to stop Net2 Server failed - possibly already stopped.", ex);
                    }
                }
                else
                {
                    _logger.Info("Net2 Server is already stopped.");
                }

                // Also runs when the service is already stopped, in which case it returns at once;
                // a timeout makes WaitForStatus throw out of this method.
                serviceCtl.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 15));

                if (serviceCtl.Status != ServiceControllerStatus.Stopped)
                {
                    _logger.Error("Failed to stop Net2 Server.");
                }
            }
        }

        /// <summary>
        /// Tidy up left over operator sessions of non-existent processes to aviod incorrectly being denied access to application.
        /// </summary>
        private void PurgeOperatorSessions()
        {
            // Closes every open session (StopDateTime null) whose HostName appears as a client
            // machine URL or as the Net2 server name, stamping the current UTC time; sessions of
            // other hosts are left open. Errors are logged and swallowed, so engine start still
            // completes.
            _logger.Info("Purging operator sessions.");
            
            try
            {
                DataProvider.ExecuteNonQuery(
                    @"update OperatorSession
                      set 
                      StopDateTime=GETUTCDATE()
                      where StopDateTime is null
                      and (
                      HostName in ( select ClientUrl from ClientMachine )
                      or HostName in ( NULL ) 
                      or HostName in ( Select Net2ServerName from Net2ServerDetails ) 
                      )"
                    );

                _logger.Info("Operator sessions purged succesfully.");
            }
            catch (Exception ex)
            {
                _logger.Error("Error purging in-active operator sessions");
                _logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Set up server threads ready for startup
        /// </summary>
        private static void CreateServers()
        {
            // Only constructs and initialises the servers; nothing runs until StartServers. The
            // connection manager's handlers are attached before Initialise is called.
            _logger.Info("Preparing to create servers.");

            _connMgr = new ConnectionManager();
            _connMgr.AirNotificationEvent += _connMgr_AirNotificationEvent;
            _connMgr.DoCommandEvent += _connMgr_DoCommandEvent;
            _logger.Info("Initialising Connection Manager");
            _connMgr.Initialise();

            _commsSvr = new CommsServer();

            _logger.Info("Initialising Trigger Action Server");
            _triggerActionsSvr = new TAEngineSvr();

            // The Net2 Online queue and services are built only when a registration id is stored;
            // otherwise they wait for a Network registration event.
            _net2OnlineRegistrationId = Net2OnlineFunctions.GetRegistrationId();
            if (!string.IsNullOrEmpty(_net2OnlineRegistrationId))
            {
                CreateAndRunNet2OnlineNotificationQueue(_net2OnlineRegistrationId);
                CreateNet2OnlineServices(_net2OnlineRegistrationId);
            }

            // The OEM setting is raw bytes. BitConverter reads the first byte as a bool, so the
            // message is logged only when the setting exists and that byte is non-zero.
            var net2OnlineAddRes = DataProvider.GetOemSetting("SI_NET2ONLINE_ADD_RES");
            if (net2OnlineAddRes != null && BitConverter.ToBoolean(net2OnlineAddRes, 0))
            {
                _logger.Info("AxxessBuilder_net2online_addin is not registered. Host is NOT running elsewhere.");
            }

            _logger.Info("Initialising Air Bridge Server");
            _airBridgeSrv = new AirBridgeSrv();
            _logger.Info("Air Bridge Server initialised");
            // The Central Activation server is gated on a registry flag. When the flag is off,
            // _airSvr stays null and StartServers, StopServers and the notification handler skip
            // it.
            if (RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(@"SYSTEM\CurrentControlSet\Control\Net2\"), "Central Activation Enabled"))
            {
                _logger.Info("Initialising AirCommsServer");
                _airSvr = new AirCommsServer();
                _logger.Info("Finished Initialising AirCommsServer");
            }
            else
            {
                _logger.Warn("Central Activation Server is not enabled. Not initialising AirCommsServer.");
            }
            
            //local webapi server
            CreateWebApiServices(8866);
        }

        /// <summary>
        /// Triggered when the connection manager raises an air notification; the notification is passed on to the Central Activation server.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">The notification event.</param>
        private static void _connMgr_AirNotificationEvent(object sender, NotificationEventArgs e)
        {
            // Work is handed to the thread pool so the thread raising the event is not held by the
            // Central Activation call. When _airSvr is null, the notification is only logged.
            string notification = e.Notification;
            _logger.DebugFormat("Event Notification Received from domain '{0}'", notification);

            if (_airSvr != null)
            {
                //process on other thread to avoid blocking main net2 server
                ThreadPool.QueueUserWorkItem(QueueAirNotification, notification);
            }

            _logger.DebugFormat("Event Notification Sent from domain '{0}'", notification);
        }

        /// <summary>
        /// Runs on a pool thread; the state object is the notification string passed to
        /// QueueUserWorkItem.
        /// </summary>
        private static void QueueAirNotification(object airCommand)
        {
            if (_airSvr != null)
            {
                AirCommsServer.DoCommand(airCommand as string);
            }
        }

        /// <summary>
        /// Runs the command requested by the connection manager on the comms server and hands the response back.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">The command event.</param>
        private static void _connMgr_DoCommandEvent(object sender, CommandEventArgs e)
        {
            //Execute the command that the notification contains on our project server
            _connMgr.SetDoCommandResponse(_commsSvr.DoCommand(e.Command));
        }

        /// <summary>
        /// Server threads startup
        /// </summary>
        private static void StartServers()
        {
            // The air bridge is required only in extended user mode; the Central Activation server
            // is optional.
            if (_connMgr == null || _commsSvr == null || _triggerActionsSvr == null
                || (App.ExtendedUserMode && _airBridgeSrv == null))
            {
                throw new InvalidOperationException("Servers don't exist.");
            }

            // Dealer authorisation is initialised before any server is started.
            AuthoriseACUDealer.Initialise();

            // Start order: the Net2 connection first, then the comms server that answers its
            // commands, then the trigger/action engine, whose handlers send to both.
            _logger.Info("Starting Net2 Connection");
            _connMgr.StartServer();

            _logger.Info("Starting Comms Server");
            _commsSvr.Start();

            _logger.Info("Starting Sustem TA Server");
            _triggerActionsSvr.Start();

            if (_airBridgeSrv != null)
            {
                _logger.Info("Starting Air Bridge Server");
                // An air bridge failure is logged and rethrown, so StartEngine aborts before
                // Central Activation, Roll Call and Net2 Online start.
                try
                {
                    _airBridgeSrv.Start();
                }
                catch (Exception ex)
                {
                    _logger.Error("Failed to start Air Bridge Server", ex);
                    throw;
                }
            }

            if (_airSvr != null)
            {
                _logger.Info("Starting Central Activation Server");
                try
                {
                    // Polls in 15 ms steps until the bridge reports ready; the Central Activation
                    // server starts only after that, or at once if there is no bridge.
                    while (_airBridgeSrv != null && !_airBridgeSrv.AirBridgeSrvReady)
                    {
                        Thread.Sleep(15);
                    }

                    _airSvr.Start();
                }
                catch (Exception ex)
                {
                    _logger.Error("Failed to start Central Activation Server", ex);
                    throw;
                }
            }
            else
            {
                _logger.Info("Not running Central Activation Server");
            }

            // Works on the Rollcall folder under the registry data path: an initial scan, then
            // clearing the temp folder, then importing the XML documents into SQL.
            FolderWatch.InitialRun(RegistryFunctions.ReadDataPathFromRegistry() + "\\Rollcall");
            FolderWatch.ClearTempFolder();
            RollCallConversion.ImportXMLDocumentsToSQLTable(RegistryFunctions.ReadDataPathFromRegistry() + "\\Rollcall");

            // Runs whatever CreateServers built; nothing starts when no registration id was
            // stored.
            StartNet2OnlineServices();

            #region local webapi server

            // The local web API and websocket events start only when Roll Call is enabled, even
            // though the API server object is always created.
            if (RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(@"SYSTEM\CurrentControlSet\Control\Net2\"), "Roll Call Enabled"))
            {
                StartWebApiServices();
            }

            #endregion
        }

        /// <summary>
        /// Stops in roughly reverse dependency order: Net2 Online and local web services, the air
        /// bridge, Central Activation, trigger/action, comms and, last, the connection manager. Air
        /// errors are logged so the remaining servers still stop.
        /// </summary>
        private static void StopServers()
        {
            _logger.Info("Stopping Servers");

            #region local webapi server
            
            // Cancels and waits for the Net2 Online tasks before the comms server they were given
            // is stopped.
            StopNet2OnlineServices();            

            StopWebApiServices();

            _logger.Info(@"Finished Stopping Servers\Sockets");

            #endregion

            _logger.Info("Stopping AirBridge Server");
            
            if (_airBridgeSrv != null)
            {
                try
                {
                    _airBridgeSrv.Stop();
                }
                catch (Exception ex)
                {
                    _logger.Error("Error in/during StopAirBridgeSrv()", ex);
                }
            }

            if (_airSvr != null)
            {
                _logger.Info("Stopping AirServer");
                try
                {
                    if (_airSvr != null)
                    {
                        _airSvr.Stop();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Error in/during StopAirSvr()", ex);
                }
            }

            _logger.Info("Stopping Trigger Action Server");
            _triggerActionsSvr?.Stop();
            
            _logger.Info("Stopping Comms Server Thread");
            _commsSvr?.Stop();
            
            _logger.Info("Stopping Connection Manager");
            if (_connMgr != null)
            { _connMgr.StopServer(); }
            
            _logger.Info(@"Finished Stopping Servers\Sockets");
        }

        #endregion

        /// <summary>
        /// Hook into events
        /// </summary>
        private void SubscribeToEvents()
        {
            // Throws if CreateServers has not built the core servers.
            if (_connMgr == null || _commsSvr == null || _triggerActionsSvr == null)
            {
                throw new InvalidOperationException("Hooking up to events: One or more servers does not exist.");
            }

            _logger.Info("Subscribing to events");

            // Comms server notifications are forwarded to the Net2 server as XML through
            // SafeNetSvrDoCommand.
            _commsSvr.Net2NotificationEvent += _commsSvr_Net2NotificationEventHandler;
            _triggerActionsSvr.Net2RunAction += _triggerActionsSvr_Net2RunAction;
            _triggerActionsSvr.Net2RunWirelessAction += _triggerActionsSvr_Net2RunWirelessAction;
            // RefreshEvent and Net2EventEvent share one handler, and both send RefreshEngineValues
            // to the Net2 server.
            _triggerActionsSvr.RefreshEvent += _triggerActionsSvr_Net2EventEvent;
            _triggerActionsSvr.Net2EventEvent += _triggerActionsSvr_Net2EventEvent;

            // A static event: registration changes arrive here to rebuild, start or stop the Net2
            // Online services.
            Net2OnlineFunctions.Net2OnlineRegistrationEvent += _net2Online_Net2OnlineNotification;

            // Outside extended user mode, Central Activation notifications take the same path as
            // comms server notifications.
            if (!App.ExtendedUserMode && _airSvr != null)
            {
                _airSvr.Net2EventNotificationEvent += _commsSvr_Net2NotificationEventHandler;
            }
        }

        private static void _airSvr_Net2EventNotificationEvent(Object sender, Net2NotificationEventArgs e)
        {
            // Throws on every call.
            throw new Exception("Event not valid in client.");
        }

        /// <summary>
        /// Unhook events
        /// </summary>
        private static void UnsubscribeFromEvents()
        {
            // Throws when any core server is already null, so Dispose calls this before it nulls
            // _commsSvr and _triggerActionsSvr.
            if (_connMgr == null || _commsSvr == null || _triggerActionsSvr == null)
            {
                throw new InvalidOperationException("Unhooking events: One or more servers does not exist.");
            }

            _logger.Info("Unsubscribing from events");

            _commsSvr.Net2NotificationEvent -= _commsSvr_Net2NotificationEventHandler;
            _triggerActionsSvr.Net2RunAction -= _triggerActionsSvr_Net2RunAction;
            _triggerActionsSvr.Net2RunWirelessAction -= _triggerActionsSvr_Net2RunWirelessAction;
            _triggerActionsSvr.RefreshEvent -= _triggerActionsSvr_Net2EventEvent;
            _triggerActionsSvr.Net2EventEvent -= _triggerActionsSvr_Net2EventEvent;

            // Detaches the same static registration handler that SubscribeToEvents attached.
            Net2OnlineFunctions.Net2OnlineRegistrationEvent -= _net2Online_Net2OnlineNotification;

            if (!App.ExtendedUserMode && _airSvr != null)
            {
                _airSvr.Net2EventNotificationEvent -= _airSvr_Net2EventNotificationEvent;
            }
        }

        /// <summary>
        /// Handles the Net2RunAction event of the _triggerActionsSvr control.
        /// Sends the contents of RunActionEventArgs to the net2 server.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Net2.TriggersActions.RunActionEventArgs"/> instance containing the event data.</param>
        private static void _triggerActionsSvr_Net2RunAction(object sender, RunActionEventArgs e)
        {
            // A null argument is ignored. The action's XML document is sent as text to the comms
            // server, not to the Net2 connection.
            if (e != null)
            {
                _commsSvr.DoCommand(e.xmldoc.InnerXml);
            }
        }

        /// <summary>
        /// Handles the Net2RunWirelessAction event of the _triggerActionsSvr control.
        /// Sends the contents of RunActionEventArgs to the Central Activation server.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Net2.TriggersActions.RunActionEventArgs"/> instance containing the event data.</param>
        private static void _triggerActionsSvr_Net2RunWirelessAction(object sender, RunActionEventArgs e)
        {
            if (e != null)
            {
                // Calls the static AirCommsServer.DoCommand, which does not depend on an _airSvr
                // instance having been created.
                AirCommsServer.DoCommand(e.xmldoc.InnerXml);
            }
        }

        /// <summary>
        /// Called by the trigger and action server in charge of interpreting events when a new net2event happens
        /// forwards this notification to the net2server
        /// </summary>
        private static void _commsSvr_Net2NotificationEventHandler(object sender, Net2NotificationEventArgs e)
        {
            // ToXMLCommand turns the notification into the command text sent to the Net2 server,
            // and that text is also logged.
            var formattedNotification = e.Notification.ToXMLCommand();
            _logger.InfoFormat("NET2 Event: {0}", formattedNotification);
            try
            {
                // Goes through the lock so that concurrent notifications and refresh requests
                // reach the connection one at a time.
                SafeNetSvrDoCommand(formattedNotification);
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to write event Notification to server.", ex);
                // On failure the connection manager's COM error recovery runs, and business
                // functionality is still checked afterwards.
                _connMgr.COMErrorRecovery();
            }

            _logger.Info("Network Notification Sent");

            //BusinessFunctionality section of the Remoting Server
            FunctionalityManager.CheckForBusinessFunctionality(e.Notification);
        }
        /// <summary>
        /// Tries to start network comms server if the activate flag is set by the messaging bus.
        /// </summary>
        /// <param name="e"></param>
        private static void _net2Online_Net2OnlineNotification(Net2OnlineRegistrationEventArgs e)
        {
            // Error rebuilds only the notification queue. Network keeps an existing queue or
            // creates one, then rebuilds and starts the services. Disconnect stops them, and other
            // types are ignored.
            if (e.NotificationType == NotificationType.Error)
            {
                CreateAndRunNet2OnlineNotificationQueue(e.RegistrationId); ;
                return;
            }

            if (e.NotificationType == NotificationType.Network)
            {
                if (_net2OnlineNotificationQueue == null)
                {
                    CreateAndRunNet2OnlineNotificationQueue(e.RegistrationId);
                }

                // Creating the services stops the running ones first, so Start here never leaves
                // two sets running.
                CreateNet2OnlineServices(e.RegistrationId);
                StartNet2OnlineServices();
            }
            else if (e.NotificationType == NotificationType.Disconnect)
            {
                // Stops the server, events proxy and queue tasks, but only when a server object
                // exists.
                StopNet2OnlineServices();
            }
        }

        #region Net2 Online Specific

        private static void OnNet2OnlineRetryTimerElapsedEvent(object source, ElapsedEventArgs e)
        {
            // Adds the interval just waited. For example, after four 15-second retries the total
            // is 60000 ms, still under five minutes, so the next failure schedules another
            // 15-second retry.
            _net2OnlineRetryTimeElapsed += Convert.ToInt32(_net2OnlineRetryTimer.Interval);

            // Disarmed before the retry, so a failed retry's re-arm stays in force.
            _net2OnlineRetryTimer.Elapsed -= OnNet2OnlineRetryTimerElapsedEvent;
            _net2OnlineRetryTimer.Stop();
            // Uses the id stored at startup, not one from a registration event.
            CreateNet2OnlineServices(_net2OnlineRegistrationId);
            StartNet2OnlineServices();
        }

        private static void TriggerRetryTimerNet2Online(int interval)
        {
            // Interval in milliseconds. AutoReset keeps its default of true, so the timer would
            // keep firing if the handler did not stop it.
            _net2OnlineRetryTimer.Interval = interval;
            _net2OnlineRetryTimer.Elapsed += OnNet2OnlineRetryTimerElapsedEvent;
            _net2OnlineRetryTimer.Start();
        }

        private static void CreateAndRunNet2OnlineNotificationQueue(string registrationId)
        {
            // Both the processor and its RunAsync get the current shared token; if the processor
            // is null, the running task stays null.
            _net2OnlineNotificationQueue = Net2OnlineQueueHandlers.CreateNotificationQueueProcessor(registrationId, _cancellationTokenSource.Token);
            _runningNet2OnlineNotificationQueue = _net2OnlineNotificationQueue?.RunAsync(_cancellationTokenSource.Token);
        }

        /// <summary>
        /// Sets up the threads for IRunnable and relevant Net2Online serves that need to be started.
        /// No actual activation of server happens until it calls <see cref="StartNet2OnlineServices"/>.
        /// </summary>
        /// <param name="registrationId"></param>
        private static void CreateNet2OnlineServices(string registrationId)
        {
            // Stops any pending retry and the running services before replacing them.
            _net2OnlineRetryTimer.Stop();
            StopNet2OnlineServices();

            lock (_net2OnlineLock)
            {
                _logger.Info("Creating Net2Online services...");

                try
                {
                    //the servers are only created when settings are found for the registration
                    var net2OnlineSettings = Net2Online.Setup.GetNet2OnlineSettings(registrationId);
                    // With no settings, nothing is created and no retry is scheduled.
                    if (net2OnlineSettings.Count > 0)
                    {
                        _logger.Info("Detected settings for either Net2 Online AND/OR Net2 Online Proxy Event Server.");

                        // Both objects receive the current shared token, which a later
                        // StopNet2OnlineServices cancels to end them.
                        _net2OnlineServer = Net2Online.Setup.CreateNet2OnlineServer(net2OnlineSettings, _commsSvr, _cancellationTokenSource.Token);

                        _logger.Info("Are create using details specified in settings.");

                        _net2OnlineEventsServer = Net2Online.Setup.CreateNet2OnlineEventsProxyServerAsync(net2OnlineSettings, _commsSvr, _cancellationTokenSource.Token);
                    }
                }
                catch (Exception ex)
                {
                    // Backoff based on the elapsed total. Below 5 minutes it retries every 15 s,
                    // which gives 20 retries at totals 0 to 285000 ms. From 5 to 15 minutes it
                    // retries every 5 minutes, at totals of 5 and 10 minutes. From 15 minutes on
                    // it writes a NetworkIssue status event and gives up.
                    if (_net2OnlineRetryTimeElapsed < 5.MinutesAsMilliseconds())
                    {
                        TriggerRetryTimerNet2Online(15.SecondsAsMilliseconds());
                        _logger.Warn("Net2 Online Server not created. Will try again later.", ex);
                    }
                    else if (_net2OnlineRetryTimeElapsed >= 5.MinutesAsMilliseconds()
                             && _net2OnlineRetryTimeElapsed < 15.MinutesAsMilliseconds())
                    {
                        TriggerRetryTimerNet2Online(5.MinutesAsMilliseconds());
                        _logger.Warn("Net2 Online Server not created. Will try again later.", ex);
                    }
                    else
                    {
                        //sets a state on the Net2 server: network issue resulting in unable to contact net2 Online
                        EventManager.WriteEvent(0, Net2EventTypes.StatusEvent, Net2EventSubTypes.NetworkIssue, -1, -1, -1, -1, "NET2Online unable to make connection", -1);

                        // No timer is armed here, so only a registration event or a service
                        // restart tries again.
                        _logger.Error("Failed to start Net2 Online Server. The server will not retry again until service restarted or Net2 is configured to retry again.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Kicks-off the pre-configured threads etc for a server by actually starting them.
        /// </summary>
        private static void StartNet2OnlineServices()
        {
            // Runs the services that are non-null with the current token and keeps their tasks for
            // the stop path; exceptions are logged, not thrown.
            lock (_net2OnlineLock)
            {
                _logger.Info("Starting Net2 Online services...");

                try
                {
                    if (_net2OnlineServer != null)
                    {
                        _logger.Info("Server starting...");
                        // The returned task is not awaited here; StopNet2OnlineServices waits on
                        // it later.
                        _runningNet2OnlineServer = _net2OnlineServer.RunAsync(_cancellationTokenSource.Token);
                    }
                    else
                    {
                        _logger.Info("Server is not starting - see above for re-configuration.");
                    }

                    if (_net2OnlineEventsServer != null)
                    {
                        _logger.Info("Event proxy server starting...");
                        _runningNet2OnlineEventsServer = _net2OnlineEventsServer.RunAsync(_cancellationTokenSource.Token);
                    }
                    else
                    {
                        _logger.Info("Event proxy server is not starting - see above for re-configuration.");
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("An error occured while starting Net2 Online Server(s).", ex);
                }
            }
        }

        /// <summary>
        /// Stop and close off all the Net2 Online server(s)
        /// </summary>
        private static void StopNet2OnlineServices()
        {
            // Runs under the same lock as create and start, so it cannot overlap them.
            _logger.Warn("Stopping Net2Online services...");

            lock (_net2OnlineLock)
            {
                try
                {
                    if (_net2OnlineServer != null)
                    {
                        // Cancelling ends all three tasks that share this token. A new source is
                        // installed at once so that later create and run calls get a token that is
                        // not cancelled.
                        _cancellationTokenSource.Cancel();
                        _cancellationTokenSource = new CancellationTokenSource();

                        if (_runningNet2OnlineServer != null)
                        {
                            // Wait throws AggregateException when a task ends faulted or
                            // cancelled. The catch below logs it, the remaining waits are skipped
                            // and their task fields stay set.
                            _runningNet2OnlineServer.Wait();
                            _runningNet2OnlineServer = null;
                        }

                        if (_runningNet2OnlineEventsServer != null)
                        {
                            _runningNet2OnlineEventsServer.Wait();
                            _runningNet2OnlineEventsServer = null;
                        }

                        if (_runningNet2OnlineNotificationQueue != null)
                        {
                            _runningNet2OnlineNotificationQueue.Wait();
                            _runningNet2OnlineNotificationQueue = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("An error occured while stopping Net2OnlineServer and/or Net2OnlineEventsServer.", ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates the local web api server and builds the local web api and websocket urls.
        /// Creation of the servers is done only during the <see cref="StartEngine"/> method call.
        /// </summary>
        /// <param name="port"></param>
        private static void CreateWebApiServices(int port)
        {
            _localWebAPIUrl = $"http://localhost:{port}";
            _localWebAPIServer = new LocalWebApiServer(_localWebAPIUrl);
            _localWebEventsUrl = $"ws://localhost:{port}";

            var settings = new List<Net2OnlineSetting>();

            settings.Add(new Net2OnlineSetting() { Name = Net2OnlineConsts.NET2_ONLINE_SETTING_LOCAL_URL, Value = _localWebEventsUrl + "/events" });
            settings.Add(new Net2OnlineSetting() { Name = Net2OnlineConsts.NET2_ONLINE_SETTING_LOCAL_CLIENTID, Value = Environment.MachineName });
        }

        /// <summary>
        /// Starts the local web api server if it is not running, as well as a web socket server just to emit events on to anyone who may be connected.
        /// </summary>
        private static void StartWebApiServices()
        {
            try
            {
                // The API server starts only if it is not already running, while the events server
                // is recreated on every call.
                if (_localWebAPIServer.IsRunning() == false)
                {
                    _logger.Info("Starting WebApi server services...");
                    _localWebAPIServer.Start(_commsSvr, _cancellationTokenApi.Token);
                }

                // The local events endpoint is the websocket base plus /events/local, with the
                // machine name as client id, and it shares the API token.
                _localEventsServer = LocalEventsProxyServer.CreateServerAsync(new List<Net2OnlineSetting>()
                {
                    new Net2OnlineSetting() {Name = Net2OnlineConsts.NET2_ONLINE_SETTING_LOCAL_URL, Value = _localWebEventsUrl + "/events/local"},
                    new Net2OnlineSetting() {Name = Net2OnlineConsts.NET2_ONLINE_SETTING_LOCAL_CLIENTID, Value = Environment.MachineName}
                }, _commsSvr, _cancellationTokenApi.Token);
                if (_localEventsServer != null)
                {
                    _logger.Info("Starting Local WebSocket Events server services...");

                    //start server and forget about it
                    _runningLocalEventsServer = _localEventsServer.RunAsync(_cancellationTokenApi.Token);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged by message only, so engine start goes on.
                _logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Called from engine shutdown logic, stop both web api and local websocket event server.
        /// </summary>
        private static void StopWebApiServices()
        {
            // Stops the API server if it is running, cancels the API token that the events task
            // was started with, waits for that task, and installs a fresh source for the next
            // start.
            if (_localWebAPIServer.IsRunning())
            {
                _logger.Info("Stopping WebApi server services...");
                _localWebAPIServer.Stop();
            }

            // The events task was given this token, so it is cancelled before the Wait below.
            _cancellationTokenApi.Cancel();
            _cancellationTokenApi = new CancellationTokenSource();

            if (_localEventsServer != null)
            {
                if (_runningLocalEventsServer != null)
                {
                    _runningLocalEventsServer.Wait();
                    _runningLocalEventsServer = null;
                }
            }
        }

        /// <summary>
        /// Handles the Net2EventEvent event of the _triggerActionsSvr control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private static void _triggerActionsSvr_Net2EventEvent(object sender, EventArgs e)
        {
            try
            {
                _logger.Info("Updating EngineStatus");

                // The request goes through the lock; on failure, COM error recovery runs just as
                // it does for notifications.
                SafeNetSvrDoCommand("<Req><RefreshEngineValues></RefreshEngineValues></Req>");
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to update EngineStatus", ex);
                _connMgr.COMErrorRecovery();
            }
        }

        /// <summary>
        /// Cleanup stuff
        /// </summary>
        public void Dispose()
        {
            // Explicit disposal; the finalizer is suppressed because the servers have already been
            // stopped.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup stuff
        /// </summary>
        protected void Dispose(Boolean isDisposing)
        {
            // Only explicit disposal stops servers and unhooks events; the finalizer path skips
            // this block.
            if (isDisposing)
            {
                if (_connectedUsers != null)
                {
                    _connectedUsers.Clear();
                    _connectedUsers = null;
                }

                // Written before the servers stop.
                EventManager.WriteServerStoppedEvent();

                _logger.Info("Unhooking Events");

                _engineStatus = EngineStatusEnum.Stopping;

                // Status is Stopping while the servers shut down and Stopped afterwards, before
                // events are unhooked.
                StopServers();

                _engineStatus = EngineStatusEnum.Stopped;

                // Must run before the fields below are nulled, because it throws when any core
                // server is null.
                UnsubscribeFromEvents();

                // _connMgr, _airSvr and _airBridgeSrv keep their references after disposal; the
                // next CreateServers assigns new ones.
                _commsSvr.Dispose();
                _commsSvr = null;
                _triggerActionsSvr = null;

                _logger.Info("Cleaning up Connection Manager");
            }

            // Runs on both the explicit and the finalizer path.
            SocketConnection.Dispose();

            _logger.Debug("Checkpoint: after _connMgr Stopped");
        }

        /// <summary>
        /// Returns true only when the id was newly added; a duplicate returns false and changes
        /// nothing. The list is created by StartEngine.
        /// </summary>
        public bool Connect(string userId)
        {
            bool result = false;

            if ((_connectedUsers.Contains(userId) == false))
            {
                _connectedUsers.Add(userId);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns the user's ticket and removes both the name and the ticket from the
        /// VerifyPermissions context property; an unknown user returns Guid.Empty and nothing
        /// changes.
        /// </summary>
        public Guid Disconnect(string userId)
        {
            Guid result = Guid.Empty;

            if (_connectedUsers.Contains(userId))
            {
                // The permission entry is looked up before removal, because removal uses its
                // ticket.
                IPermissionLevel ePerms = GetPermissionsForUser(userId);

                result = ePerms.UserTicket;
                _connectedUsers.Remove(userId);
                ((VerifyPermsProperty)Thread.CurrentContext.GetProperty("VerifyPermissions")).RemoveUserWithTicket(ePerms.UserTicket);
            }
            return result;
        }


        public void Disconnect(Guid userTicket)
        {
            // Unlike the string overload, this one removes the ticket and writes a connection
            // event even when the display name is not in the list; the cast requires a
            // PaPermissionLevel.
            var iPerm = (PaPermissionLevel)GetPermissionsForUser(userTicket);
            if (_connectedUsers.Contains(iPerm.UserDisplayName))
            {
                _connectedUsers.Remove(iPerm.UserDisplayName);
            }

            ((VerifyPermsProperty)Thread.CurrentContext.GetProperty("VerifyPermissions")).RemoveUserWithTicket(iPerm.UserTicket);
            Net2.Core.EventManager.WriteConnectionEvent(iPerm.UserId, false);
        }
        public IPermissionLevel GetPermissionsForUser(Guid userTicket)
        {
            // Both lookups read the VerifyPermissions property from the calling thread's remoting
            // context, so they depend on that context carrying it.
            return ((VerifyPermsProperty)Thread.CurrentContext.GetProperty("VerifyPermissions")).GetPermLevelForGuid(userTicket);
        }

        public IPermissionLevel GetPermissionsForUser(string userId)
        {
            return ((VerifyPermsProperty)Thread.CurrentContext.GetProperty("VerifyPermissions")).GetPermLevelForUser(userId);
        }

        public void Dispose(IPermissionLevel ePerms)
        {
            // Disposes only when the caller's permissions list Dispose among the allowable
            // methods; otherwise it returns without doing anything.
            Guid userTicket = ePerms.UserTicket;

            if (GetPermissionsForUser(userTicket).AllowableMethods.ContainsKey("Dispose"))
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        #region Nested type: EngineStatusEnum

        /// <summary>
        /// Values follow the lifecycle order: StartEngine sets PreparingToRun and then Running, and
        /// Dispose(true) sets Stopping and then Stopped.
        /// </summary>
        public enum EngineStatusEnum
        {
            Stopped = 0,
            Stopping = 1,
            PreparingToRun = 2,
            Running = 3
        }

        #endregion
    }
}
