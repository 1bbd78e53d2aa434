using System;
using System.Data;
using System.Threading;
using log4net;
using System.Reflection;
using Zalleren.Net2.Utils;
using System.ComponentModel;
using System.Data.SqlClient;
namespace Zalleren.Net2.CommsServer
{
	/// <summary>
	/// Runs the queued database background tasks on a worker thread
	/// </summary>
    public static class DbBackgroundTasks
	{
		/// <summary>
		/// log4net object
		/// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// The Thread that runs the background tasks
		/// </summary>
		private static Thread _dbBackroundTasksThread;

		/// <summary>
		/// Request Counter, set by incoming 'request' 
		/// </summary>
		private static long _requestCounter;

		/// <summary>
		/// Flag to indicate thread is running
		/// </summary>
		private static volatile bool _isThreadRunning;
		/// <summary>
		/// Start the background tasks thread, or request another run of the tasks
		/// </summary>
		public static void Start()
		{
			// The first call only starts the thread and does not raise the counter, so the
			// worker's first pass takes the counter below zero.
			try
			{
				// The thread reference stays set after the worker returns. It is cleared only by
				// Stop, so a new thread is created only after Stop has run.
				if (_dbBackroundTasksThread == null)
				{
					_isThreadRunning = true;
					_dbBackroundTasksThread = new Thread(DbTasksBackgroundWorker)
					{
						Name = "DbBackgroundTasks Thread",
						IsBackground = true
					};
					_dbBackroundTasksThread.Start();
					_logger.Info("Started DbBackgroundTasks Thread");
				}
				else if (!_isThreadRunning)
				{
					// The worker has finished or failed. This call just clears the
					// old thread, and the next Start call launches a fresh one.
					Stop();

				} else if (Interlocked.Read(ref _requestCounter) < Int64.MaxValue)
				{
					// The check above keeps the counter from overflowing past Int64.MaxValue.
					Interlocked.Increment(ref _requestCounter);
                    _logger.InfoFormat("Requested background data refresh [{0}]", Interlocked.Read(ref _requestCounter));
				}
			}
			catch (Exception ex)
			{
                _logger.Error("Failed to start DbBackroundTasksThread: ", ex);
			}
		}

		/// <summary>
		/// Stop the background tasks thread
		/// <remarks>it will reset the request counter and allow the thread to exit</remarks>
		/// </summary>
		public static void Stop()
		{
			// Clearing the flag makes the worker leave its loop at the next check. Zeroing the
			// counter drops any requests that have not yet run.
			_isThreadRunning = false;
			_requestCounter = 0;
			if (_dbBackroundTasksThread != null)
			{
				//force immediate wake up on Sleep
				if (_dbBackroundTasksThread.ThreadState == System.Threading.ThreadState.WaitSleepJoin)
				{
					// Interrupt makes the pending Thread.Sleep throw ThreadInterruptedException.
					// The worker's catch block then ends the thread.
					_dbBackroundTasksThread.Interrupt();
				}

				// This waits at most 5 seconds. The reference is cleared even if the thread is
				// still inside a long SQL command.
				_dbBackroundTasksThread.Join(5000);
				_dbBackroundTasksThread = null;
				_logger.Info("Stopped DbBackgroundTasks Thread");
			}
		}

		/// <summary>
		/// The main tasks that the thread (DbBackroundTasksThread) performs
		/// <remarks>check the DbBackgroundTasks table and executes based on requests</remarks>  
		/// </summary>
        private static void DbTasksBackgroundWorker()
        {
            try
            {
                while (_isThreadRunning && !App.ShuttingDown)
                {
                    // The stored procedure decides which commands are still pending. The loop
                    // keeps going while it returns rows, even when no requests remain.
                    DataSet ds = DataProvider.GetDataSet("EXECUTE DbBackgroundTasks_GetCommands");

                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        var typeDescription = GetEnumDescription((DbBackgroundTaskTypes)Convert.ToInt32(row["Type"]));

                        int requestNumber;
                        // A null ExecutionMaximum means run once. Zero or a negative value skips
                        // execution but still takes the 100 ms pause.
                        if (!DBNull.Value.Equals(row["ExecutionMaximum"]))
                        {
                            requestNumber = Convert.ToInt32(row["ExecutionMaximum"]);
                            _logger.InfoFormat("{1} executing supplied SQL [{0}]", requestNumber, typeDescription);
                        }
                        else
                        {
                            _logger.InfoFormat("{0} executing supplied SQL", typeDescription);
                            requestNumber = 1;
                        }

                        if (requestNumber > 0)
                        {
                            using (SqlConnection cn = new SqlConnection(DataProvider.ConnectionString))
                            {
                                cn.Open();
                                //we specify the value (number) here, as a parameter) to allow it to be genericised and reduce future config changes
                                using (var command = new SqlCommand(
                                        string.Format(
                                            Convert.ToString(row["CommandSql"]),
                                            Convert.ToInt32(row["ExecutionIncrement"])),
                                            cn))
                                {
                                    // A timeout of zero means the command may run without a time
                                    // limit.
                                    command.CommandTimeout = 0;
                                    command.ExecuteNonQuery();
                                }
                            }
                        }

                        //this should mean we update the DB slowly, so not to overload the server
                        Thread.Sleep(100);
                    }

                    // Each pass consumes one request, whether or not it returned rows.
                    Interlocked.Decrement(ref _requestCounter);

                    // The thread exits only when the queue is empty and no requests are
                    // outstanding. It sets the flag itself so the next Start can detect that it
                    // finished.
                    if (ds.Tables[0].Rows.Count == 0 && Interlocked.Read(ref _requestCounter) <= 0)

                    {
                        _logger.Info("Background requests complete, thread sleeping");
                        _isThreadRunning = false;
                        return;
                    }

                    //This should mean its non-blocking for commsserver shutdown
                    Thread.Sleep(100);
                }

                _logger.Info("Comms Thread bailed for some reason");
            }
            catch (Exception ex)
            {
                // Any failure, including an interrupt from Stop, ends the worker. The next Start
                // call runs Stop, and the one after it starts a new thread.
                _isThreadRunning = false;
                _logger.Error("Background task failure", ex);
            }
		}

		/// <summary>
		/// This returns the enum member's Description attribute if one exists, otherwise the member
		/// name.
		/// </summary>
		private static string GetEnumDescription(Enum value)
		{
			DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
			return attributes.Length > 0 ? attributes[0].Description : value.ToString();
		}
	}
}
