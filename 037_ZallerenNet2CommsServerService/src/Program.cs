/*
 * Entry point that registers a process-wide crash logger, hands one CommsSrvService to the service
 * control manager, and synchronises auto-start settings after the service stops.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using Zalleren.Net2.Utils;
using log4net;

namespace Zalleren.Net2.CommsServerService
{
	public static class Program
	{
		#region Public Methods
		
		public static void Main()
		{
		    try
		    {
                // Subscribed first so that exceptions from constructing the service, or from other
                // threads, are also logged.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

		        ServiceBase[] servicesToRun = { new CommsSrvService() };

		        _logger.Info("Starting main Windows service: " + servicesToRun.GetValue(0));

		        // Blocks until the service has stopped; only then does the next line run.
		        ServiceBase.Run(servicesToRun);

		        MiscFunctions.SynchroniseAutoStartUp();
            }
		    catch (Exception ex)
		    {
		        // A failure while logging is swallowed so that Main still returns normally.
		        try
		        {
		            _logger.Fatal(ex);
		        }
		        catch 
		        {
		        }
		    }
        }

	    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
	    {
	        try
	        {
	            _logger.Fatal(e.ExceptionObject);
	            _logger.FatalFormat("Crash \"terminating\": {0}", e.IsTerminating);
	        }
	        catch 
	        {
	        }
	    }

	    #endregion

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
