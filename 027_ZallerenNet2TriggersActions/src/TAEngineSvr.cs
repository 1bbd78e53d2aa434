/*
 * Hosts the trigger-and-action service on its own thread. Start launches a foreground worker that
 * wires an engine and three processors to the shared Net10Ctrl singleton and starts them; Stop
 * shuts them down. The class re-raises their notifications as its own public events, logging each
 * one and noting when nobody listens. Controller new-event notices and ActionProcess refreshes
 * both surface as RefreshEvent, command completion surfaces as Net2EventEvent, and run requests
 * from either processor surface as Net2RunAction or Net2RunWirelessAction.
 */
using System;
using System.Threading;
using log4net;
using System.Reflection;
using Zalleren.Net2.IOBoardInterface;
using Zalleren.Net2.TriggersActions;

namespace Zalleren.Net2.TriggersActions
{
    public class TAEngineSvr
    {

        private Thread _workerThread;
        /// <summary>
        /// Set once Start has launched the worker, so a second Start call returns without creating
        /// another thread.
        /// </summary>
        private bool _isRunning = false;
        private Net10Ctrl _net10Ctrl;
        private ActionProcess _actProcess;
        private TAActionProcessor _taactprocessor;
        private ActionProcessor _actionProcessor;
        private TAEngine _taEngine;

        #region Logger
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Delegates

        /// <summary>
        /// Net10 Refresh events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void Net10NewNet2EventHandler(object sender, EventArgs e);
        /// <summary>
        /// Net10 Refresh events
        /// </summary>
        public event Net10NewNet2EventHandler RefreshEvent;

        public event EventHandler Net2EventEvent;
        public event EventHandler<RunActionEventArgs> Net2RunAction;
        public event EventHandler<RunActionEventArgs> Net2RunWirelessAction;
        #endregion

        public void Start()
        {
            if (_isRunning) return;

            // IsBackground false makes this a foreground thread, so the process stays alive at
            // least until Worker returns.
            _workerThread = new Thread(Worker)
            {
                Name = "N2TriggerActionService",
                IsBackground = false
            };

            _isRunning = true;
            _workerThread.Start();
        }

        protected void Worker()
        {
            try
            {
                _net10Ctrl = Net10Ctrl.Instance;

                _taEngine = new TAEngine(_net10Ctrl);

                _actProcess = new ActionProcess(_net10Ctrl);
                // Each handler is attached before its part is started, so notices raised as soon
                // as that part starts still reach this class.
                _actProcess.CommandExecutedEvent += _actProcess_CommandExecutedEvent;

                _actionProcessor = new ActionProcessor(_net10Ctrl);
                _net10Ctrl.Net10NewEventEvent += net10Ctrl_Net10NewEventEvent;
                // The controller's new-event notice and ActionProcess refreshes share one handler,
                // so RefreshEvent subscribers can tell them apart only by the sender.
                _actProcess.RefreshEvent += net10Ctrl_Net10NewEventEvent;
                _actProcess.Start();
                _actionProcessor.RunActionEvent += RunActionEvent;
                _actionProcessor.RunWirelessActionEvent += RunWirelessActionEvent;
                _actionProcessor.Start();

                _taactprocessor = new TAActionProcessor(_net10Ctrl);

                // These are the same forwarders ActionProcessor uses, so Net2RunAction and
                // Net2RunWirelessAction subscribers receive requests from both processors.
                _taactprocessor.RunActionEvent += RunActionEvent;
                _taactprocessor.RunWirelessActionEvent += RunWirelessActionEvent;
                _taactprocessor.Start();

                _taEngine.start();


            }
            catch (Exception ex)
            {
                // A failure is only logged. Any part started before it keeps running, and Stop
                // still stops it because its field is already set.
                _logger.Warn(ex.ToString());
            }
        }

        /// <summary>
        /// Stops what Worker started, last started first. Not in the source; the engine manager
        /// calls it on shutdown. Parts that Worker never reached are skipped.
        /// </summary>
        public void Stop()
        {
            _taEngine?.stop();
            _taactprocessor?.Stop();
            _actionProcessor?.Stop();
            _actProcess?.Stop();
        }

        void _actProcess_CommandExecutedEvent(object sender, EventArgs e)
        {
            // Forwards the original sender and arguments unchanged. With no subscriber, the notice
            // is only logged and then dropped.
            if (Net2EventEvent != null)
            {
                _logger.Info("postCommands Executed");
                Net2EventEvent(sender, e);
            }
            else
            {
                _logger.Info("postCommands Executed with no refresh event subscriptions");
            }
        }
        /// <summary>
        /// Dispatch Net10 Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void net10Ctrl_Net10NewEventEvent(object sender, EventArgs e)
        {
            if (RefreshEvent != null)
            {
                _logger.Info("RefreshEvent");
                RefreshEvent(sender, e);
            }
            else
            {
                _logger.Info("RefreshEvent with no event subscriptions");
            }

        }

        void RunActionEvent(object sender, RunActionEventArgs e)
        {
            // Follows the same pattern as the other forwarders: a run request with no subscriber
            // is logged and goes no further from here.
            if (Net2RunAction != null)
            {
                _logger.Info("Net2RunActionEvent");
                Net2RunAction(sender, e);
            }
            else
            {
                _logger.Info("Net2RunActionEvent with no event subscriptions");
            }
        }

        void RunWirelessActionEvent(object sender, RunActionEventArgs e)
        {
            if (Net2RunWirelessAction != null)
            {
                _logger.Info("Net2RunWirelessAction");
                Net2RunWirelessAction(sender, e);
            }
            else
            {
                _logger.Info("Net2RunWirelessAction with no event subscriptions");
            }
        }
    }
}
