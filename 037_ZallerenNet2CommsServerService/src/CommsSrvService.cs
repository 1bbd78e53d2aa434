/*
 * Runs a Windows service that, when started, logs details about the host and starts the shared
 * engine instance, and stops that same instance on stop or system shutdown. The constructor sets
 * the service name and enables power-event and shutdown notifications, which is what makes the
 * power and shutdown overrides get called. Power events are only logged. Failures during
 * construction or start are logged and rethrown so the service does not start, while a failure
 * during stop is logged and swallowed.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.ServiceProcess;
using Zalleren.Remoting.Engine;
using System.Windows.Forms;
using log4net;

namespace Zalleren.Net2.CommsServerService
{
	public class CommsSrvService : ServiceBase
	{
		#region Private properties

		private EngineSingleton _engineSingleton;

		private IContainer components;

		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		#region Public methods
		public CommsSrvService()
		{
			try
			{
				// Sets ServiceName and the capability flags; if this throws, the error is logged
				// and rethrown so the service object is never created.
				InitializeComponent();
			}
			catch (Exception ex)
			{
				_logger.Error(@"Check the .NET versions available.", ex);
				throw;
			}
		}

        protected override void OnStart(string[] args)
        {
            _logger.Info(@"Start");

            _logger.InfoFormat(@"Application version: {0}", Application.ProductVersion);
            _logger.InfoFormat(@"Current server OS: {0}", Environment.OSVersion);
            _logger.Info(@"Log file started.");
            _logger.InfoFormat(@"Date started: {0} - time started: {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
            _logger.Info(@"Start");
            _logger.InfoFormat(@"This machine is called '{0}'", Environment.MachineName);
            _logger.InfoFormat(@"Number of processors = {0}", Environment.ProcessorCount);
            _logger.Info(@"Start");

            try
            {
                //Create our singletons.
                _engineSingleton = EngineSingleton.Instance;

                _logger.Info(@"Start Engine");

                // A failure here is rethrown below, so the start fails and the service controller
                // reports the service as not started.
                _engineSingleton.Start();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to start Engine", ex);
                throw;
            }
        }
        
        protected override void OnStop()
        {
            _logger.Info(@"Stop");
            _logger.Info(@"ON STOP - CommsSrvService - CALLED");
            _logger.Info(@"Stop");

            try
            {
                 // Fetches the instance again rather than relying on the field assigned in
                 // OnStart.
                 _engineSingleton = EngineSingleton.Instance;

                 _logger.Info(@"Release Engine");

                _engineSingleton.Stop();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to correctly release the engine, there may be some invalid licences", ex);
            }
        }

		protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
		{
			_logger.InfoFormat(@"[OnPowerEvent] Power changed: {0}", powerStatus);
			if (powerStatus != PowerBroadcastStatus.QuerySuspend)
			{
				if (powerStatus == PowerBroadcastStatus.PowerStatusChange)
				{
					try
					{
						_logger.Warn(@"[OnPowerEvent] Power status change");
					}
					catch (Exception ex)
					{
						_logger.Error(@"[OnPowerEvent] OnPowerStatus Stack Dump.", ex);
					}
				}
			}
			else
			{
				_logger.Warn(@"[OnPowerEvent] QuerySuspend!");
			}

			// Returning true lets a QuerySuspend request go ahead; no power event changes the
			// engine's state.
			return true;
		}

		protected override void OnShutdown()
		{
			_logger.Info(@"[OnShutdown] - Shutdown");
			// Uses the field assigned in OnStart and, unlike OnStop, lets any exception from Stop
			// propagate.
			_engineSingleton.Stop();
		}

		protected override void Dispose(bool disposing)
		{
			// The component container is released only on explicit disposal; base disposal runs in
			// both cases.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Component Designer generated code
		private void InitializeComponent()
		{
			ServiceName = @"Zalleren.Net2.CommsServerService";
			CanHandlePowerEvent = true;
			CanShutdown = true;
			AutoLog = true;
		}


		#endregion
	}
}
