/*
 * Periodically checks whether an HTTP HEAD request to a public web site succeeds, and stores the
 * result as an OEM setting through DataProvider. Start launches a background thread that runs
 * UpdateStatus about once an hour, and Dispose clears the shared running flag so that loop ends.
 */
using log4net;
using Zalleren.Net2.Utils;
using System;
using System.Net;
using System.Reflection;
using System.Threading;

namespace Zalleren.Net2.CommsServer
{
	public class AdministerNet2Services
	{
		private static bool _running;
		private static Thread _updateStatusThread;

		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private const string NET2SERVICES_INTERNET_CONNECTIVITY = "Net2Services_InternetConnectivity";

		private static Object _lock = new Object();

		public static void Start()
		{
			_running = true;
			_updateStatusThread = new Thread(UpdateStatusThread) { IsBackground = true };
			_updateStatusThread.Start();
		}

		public static void Dispose()
		{
			_logger.Info("Administer stopping...");
			_running = false;
		}

		private static bool UpdateStatus()
		{
			bool ret = false;
			try
			{
				lock (_lock)
				{
					// The boolean result is stored as the bytes from BitConverter.
					DataProvider.UpdateOemSetting(NET2SERVICES_INTERNET_CONNECTIVITY, BitConverter.GetBytes(HasInternetConnectivity()));
				}
				ret = true;
			}
			catch (Exception ex)
			{
				// Errors are logged and reported as false rather than thrown, so the polling
				// thread keeps running.
				_logger.Error(string.Format("UpdateStatus()"), ex);
			}
			return ret;
		}

		private static void UpdateStatusThread()
		{
			Int32 rehost_counter = 0;
			Int32 rehost_originalResolution = 10;
			while (_running)
			{
				// Each pass sleeps 30 seconds plus up to ten more 30-second steps, about 330
				// seconds. The first update waits for 11 passes, roughly 3630 seconds.
				if (rehost_counter > rehost_originalResolution)
				{
					UpdateStatus();
					rehost_counter = 0;
				}

				rehost_counter += 1;

				Thread.Sleep(1000 * 30);

				// Checking the flag between sleeps lets Dispose end the thread within about a
				// minute.
				for (var count = 0; count < rehost_originalResolution && _running; count += 1)
				{
					Thread.Sleep(1000 * 30);
				}
			}
			_logger.Info("Administer stopped.");
		}

		private static bool HasInternetConnectivity()
		{
			try
			{
				WebRequest request = WebRequest.Create(new Uri(@"http://www.google.com/"));
				request.Method = "HEAD";
				// Any failure, such as DNS, timeout or an HTTP error status, reaches the catch and
				// counts as no connectivity.
				using (WebResponse response = request.GetResponse())
				{
					// Used just to trigger any exception
					return true;
				}
			}
			catch
			{
				return false;
			}
		}
	}
}
