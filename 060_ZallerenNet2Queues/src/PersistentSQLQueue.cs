/*
 * Keeps a process-wide queue of SQL statements that outlives restarts by writing each statement to
 * its own numbered file in a data folder before queueing it in memory. A single instance is
 * created on first access. It reloads any leftover files in ascending number order and registers a
 * thread-pool wait on an auto-reset event. Each enqueue writes the file, adds the message and sets
 * the event. The callback then runs the queue over one connection, tries each statement up to
 * three times, and removes the head message and its file whether or not it ran. Message numbers
 * come from a shared counter that the reload moves past the highest number found on disk.
 */
namespace Zalleren.Net2.Queues
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using log4net;
    using Zalleren.Net2.OccurrenceController;
    using Zalleren.Net2.Utils;

    public sealed class PersistentSQLQueue : IDisposable
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created lazily by Instance under _instanceCreationLock.
        /// </summary>
        private static PersistentSQLQueue instance;

        private static readonly object _instanceCreationLock = new object();

        private static readonly object _msgIDLock = new object();

        /// <summary>
        /// Lets only one callback service the queue at a time: the wait repeats, and each Set can
        /// start a callback on any pool thread.
        /// </summary>
        private static readonly object _callbackLock = new object();

        private const string _DATA_FILE_SUFFIX = ".dat";

        private string _dataPath;

        /// <summary>
        /// Synchronized wrapper holding SQLMessage items in id order. The head stays in place while
        /// it runs (Peek) and is removed only by DeleteFileFromQueueAndDisk.
        /// </summary>
        private Queue _sqlQueue;

        private RegisteredWaitHandle _waitHandle;

        /// <summary>
        /// Auto-reset, so one Set releases one callback and the event clears itself. Several Sets
        /// before a callback runs can merge into one wake-up, which is why ServiceSqlQueue drains
        /// the whole queue.
        /// </summary>
        private readonly AutoResetEvent _triggerConsumption = new AutoResetEvent(false);

        /// <summary>
        /// Id placeholder template: id 7 gives "&lt;data folder&gt;\7.dat".
        /// </summary>
        private string _dataFilePathTemplate;

        /// <summary>
        /// Must be non-empty before the first Instance read, or the constructor throws.
        /// </summary>
        private static string _dbConnectionString = string.Empty;

        public static string DbConnectionString { get => _dbConnectionString; set => _dbConnectionString = value; }

        private static ulong _msgID;

        /// <summary>
        /// Set true by Init and false by Dispose. It is checked by the callback and between
        /// statements in the servicing loop.
        /// </summary>
        private static bool _runConsumeCallback;

        /// <summary>
        /// Hands out the current value and then increments it under the lock, so each read gets a
        /// distinct number: with _msgID at 5 the caller gets 5 and the next reader gets 6.
        /// </summary>
        public static ulong MsgID
        {
            get
            {
                lock (_msgIDLock)
                {
                    var retVal = _msgID;
                    ++_msgID;
                    return retVal;
                }
            }
        }

        /// <summary>
        /// Init runs before the wait is registered. With Timeout.Infinite and repeating set, the
        /// callback fires only when the event is set. The event starts unsignalled, so reloaded
        /// messages wait for the first enqueue or Dispose.
        /// </summary>
        private PersistentSQLQueue()
        {
            if (string.IsNullOrEmpty(_dbConnectionString))
            {
                throw new InvalidOperationException("The database connection string must be provided");
            }

            this.Init();

            this._waitHandle = ThreadPool.RegisterWaitForSingleObject(
                this._triggerConsumption,
                ConsumeQueueCallback,
                this,
                Timeout.Infinite,
                false);
        }

        /// <summary>
        /// Initialise queue stored on disk
        /// </summary>
        private void Init()
        {
            this._sqlQueue = Queue.Synchronized(new Queue());
            this._dataPath = Path.Combine(RegistryFunctions.ReadDataPathFromRegistry(), "Server Data");

            if (!Directory.Exists(this._dataPath))
            {
                FileFunctions.CreateHiddenDirectory(this._dataPath);
            }

            // Reset here, then raised past the highest file id in the loop below.
            _msgID = 0;
            var sqlFileNames = Directory.GetFiles(this._dataPath, "*" + _DATA_FILE_SUFFIX);
            // Keyed by id, so replay follows numeric order rather than directory order (where
            // "10.dat" can sort before "9.dat").
            var toRead = new SortedList<ulong, SQLMessage>();
            string toSql;
            ulong id;
            this._dataFilePathTemplate = Path.Combine(this._dataPath, "{0}" + _DATA_FILE_SUFFIX);

            foreach (var f in sqlFileNames)
            {
                // File names must parse as unsigned integers; a name that does not throws out of
                // Init and so out of the constructor.
                id = ulong.Parse(Path.GetFileNameWithoutExtension(f), CultureInfo.InvariantCulture);
                toSql = File.ReadAllText(f);

                // Files with text are queued; empty files are deleted in the else branch.
                if (!string.IsNullOrEmpty(toSql))
                {
                    _logger.InfoFormat("File {0} ignored because contains a null SQL statement", f, toSql);

                    if (!toRead.ContainsKey(id))
                    {
                        // With files 3.dat and 8.dat, the counter ends at 9, so new ids never
                        // reuse a file name.
                        if (id >= _msgID)
                        {
                            _msgID = id + 1;
                        }

                        toRead.Add(id, new SQLMessage(id, toSql));
                    }

                    continue;
                }
                else
                {
                    File.Delete(f);
                    _logger.WarnFormat("Not queued file {0}{1}", id, _DATA_FILE_SUFFIX);
                }
            }

            foreach (var message in toRead.Values)
            {
                this._sqlQueue.Enqueue(message);
                _logger.WarnFormat("Enqueued file {0}{1}", message.MsgID, _DATA_FILE_SUFFIX);
            }

            // Enables the callback only after the queue has been filled.
            _runConsumeCallback = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed = false;

        /// <summary>
        /// Setting the event before clearing the flag wakes a callback that can then see the flag
        /// cleared and unregister the wait. A statement already running finishes, and the loop
        /// stops before the next one.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    this._triggerConsumption.Set();
                    _runConsumeCallback = false;
                    this._triggerConsumption.Close();
                }
            }

            this._disposed = true;
        }

        /// <summary>
        /// If construction throws, for example because no connection string is set, instance stays
        /// null and the next read tries again.
        /// </summary>
        public static PersistentSQLQueue Instance
        {
            get
            {
                lock (_instanceCreationLock)
                {
                    if (instance == null)
                    {
                        instance = new PersistentSQLQueue();
                    }

                    return instance;
                }
            }
        }

        public RegisteredWaitHandle QueueWaitHandle
        {
            get
            {
                return this._waitHandle;
            }
        }

        /// <summary>
        /// The file is written before the memory enqueue, so a statement on disk is replayed by
        /// Init after a restart. If the folder is missing, it is recreated, but this statement's
        /// file is not written and the statement lives only in memory.
        /// </summary>
        public void EnqueueExecuteNonQuery(string sqlStatement)
        {
            if (string.IsNullOrEmpty(sqlStatement))
            {
                throw new ArgumentException("available only to pass a not empty sql statement");
            }

            // Reading the property takes the next id.
            var id = MsgID;
            _logger.DebugFormat("Enqueuing message with id: {0}", id);

            try
            {
                File.WriteAllText(string.Format(
                    CultureInfo.InvariantCulture,
                    this._dataFilePathTemplate,
                    id),
                    sqlStatement);
            }
            catch (DirectoryNotFoundException e)
            {
                _logger.Error("Directory does not exist", e);
                FileFunctions.CreateHiddenDirectory(this._dataPath);
            }

            this._sqlQueue.Enqueue(new SQLMessage(id, sqlStatement));
            _logger.DebugFormat("Enqueued message with id: {0}", id);

            try
            {
                // Once Dispose has closed the event, Set throws ObjectDisposedException. That is
                // logged here, and the message stays both queued and on disk.
                this._triggerConsumption.Set();
            }
            catch (ObjectDisposedException ode)
            {
                _logger.Info("Queue was destroyd before this message could be sent...", ode);
            }
        }

        /// <summary>
        /// Runs on a pool thread each time the event is signalled.
        /// </summary>
        private static void ConsumeQueueCallback(object state, bool timedOut)
        {
            lock (_callbackLock)
            {

                var persistSqlQueue = (PersistentSQLQueue)state;

                if (!_runConsumeCallback)
                {
                    // Unregister with null does not wait for running callbacks; it stops the pool
                    // from waiting on the closed event.
                    if (persistSqlQueue.QueueWaitHandle != null)
                    {
                        persistSqlQueue.QueueWaitHandle.Unregister(null);
                    }

                    return;
                }

                if (persistSqlQueue._sqlQueue.Count > 0)
                {
                    try
                    {
                        ServiceSqlQueue(persistSqlQueue);
                    }
                    catch (Exception e)
                    {
                        // Errors outside the per-statement retry, such as failing to open the
                        // connection, end this pass. The remaining messages stay queued until the
                        // next Set.
                        _logger.Error("Error servicing the SQL queue", e);
                    }
                }
            }
        }

        private static void ServiceSqlQueue(PersistentSQLQueue persistSqlQueue)
        {
            SQLMessage toProcess;
            int attempts;
            var executed = false;
            var filledDataSet = default(DataSet);

            // One connection serves the whole drain.
            using (var dbConnection = new SqlConnection(_dbConnectionString))
            {
                dbConnection.Open();

                // as long as there are messagges in the queue and this should not stop
                while (persistSqlQueue._sqlQueue.Count > 0 && _runConsumeCallback)
                {
                    // Peek rather than Dequeue keeps the message at the head until its file is
                    // deleted.
                    toProcess = (SQLMessage)persistSqlQueue._sqlQueue.Peek();

                    attempts = 0;
                    executed = false;
                    do
                    {
                        try
                        {
                            var aDataAdapter = new SqlDataAdapter();
                            using (var command = new SqlCommand(toProcess.Sql, dbConnection))
                            {
                                // Statements containing this text run as a query. The result set
                                // is filled into a DataSet and passed with the SQL to
                                // OccurrenceControllerSingleton. All other statements run as
                                // non-queries.
                                if (toProcess.Sql.Contains(
                                    "nsp_WriteEvent"))
                                {
                                    aDataAdapter.SelectCommand = command;
                                    filledDataSet = new DataSet();
                                    filledDataSet.Locale = CultureInfo.InvariantCulture;
                                    aDataAdapter.Fill(filledDataSet);
                                    Zalleren.Net2.OccurrenceController.OccurrenceControllerSingleton.Instance.NotifyPersistentDbQueue(
                                        toProcess.Sql,
                                        filledDataSet);
                                }
                                else
                                {
                                    command.ExecuteNonQuery();
                                }
                            }

                            aDataAdapter.Dispose();
                            executed = true;
                        }
                        catch (SqlException e)
                        {
                            // Each SqlException counts one attempt and waits one second. After
                            // three attempts a failing statement has cost about three seconds
                            // before it is dropped.
                            ++attempts;
                            _logger.WarnFormat(
                                "Exception on executing INSERT/UPDATE/DELETE statement ({0}) on attempt number {1}: {2}",
                                toProcess.Sql,
                                attempts,
                                e.ToString());

                            // wait for a second, retry
                            Thread.Sleep(1000);

                            // here goes nothing
                            continue;
                        }
                    } while (!executed && attempts < 3);

                    // after that, the statement gets lost
                    if (executed)
                    {
                        persistSqlQueue.DeleteFileFromQueueAndDisk(toProcess.MsgID);
                    }
                    else
                    {
                        var aMessage = string.Format(
                            CultureInfo.InvariantCulture,
                            "Error sending the following SQL statement\r\n\t\t\"{0}\"\r\nto the DB.",
                            toProcess.Sql);
                        _logger.Error(aMessage);
                        // Both branches remove the message and its file, so a statement that
                        // failed three times is only logged and is never replayed.
                        persistSqlQueue.DeleteFileFromQueueAndDisk(toProcess.MsgID);
                    }
                }

            }
        }

        /// <summary>
        /// Deletes the file for msgID and dequeues the head, which is that message because only
        /// this path dequeues and it runs under _callbackLock. An IOException is retried up to
        /// three times, one second apart. The return value reports whether the file went; callers
        /// ignore it.
        /// </summary>
        private bool DeleteFileFromQueueAndDisk(ulong msgID)
        {
            var aFileDeleted = false;
            var retries = 0;
            do
            {
                try
                {
                    File.Delete(string.Format(
                        CultureInfo.InvariantCulture,
                        this._dataFilePathTemplate,
                        msgID));
                    aFileDeleted = true;
                    this._sqlQueue.Dequeue();
                }
                catch (IOException e)
                {
                    ++retries;
                    _logger.WarnFormat(
                        "Exception on deleting file {0} : attempt number {1}, exception {2}",
                        string.Format(
                        CultureInfo.InvariantCulture,
                        this._dataFilePathTemplate,
                        msgID),
                        retries,
                        e.ToString());

                    // wait for a second, retry
                    Thread.Sleep(1000);

                    // here goes nothing
                    continue;
                }
            } while (!aFileDeleted && retries < 3);

            if (!aFileDeleted)
            {
                // The head is dequeued even when the file could not be deleted, so the queue moves
                // on. The leftover file is picked up again by Init on the next start.
                this._sqlQueue.Dequeue();
                _logger.ErrorFormat(
                        "Error deleting file {0}",
                        string.Format(
                        CultureInfo.InvariantCulture,
                        this._dataFilePathTemplate,
                        msgID));
            }

            return aFileDeleted;
        }
    }
}
