/*
 * Runs scheduled SQL Server maintenance for the Net2 databases: full backups of the system and the
 * three Net2 user databases, integrity checks, index rebuilds, shrinks, event archiving and
 * purging, and a size-triggered roll of Net2Archive into a dated copy. Each public maintenance
 * method wraps its work in a try/catch that logs through the injected logger and returns false or
 * a default instead of throwing, so a caller can run the steps in sequence and carry on past a
 * failed one. All SQL goes through the static DataProvider helper, and most private helpers escape
 * ']' and single quotes when building T-SQL from names and paths. The archive roll runs only from
 * ReportArchiveStatistics and depends on detach, copy, re-attach and truncate happening in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Zalleren.Net2.Utils;

namespace SQLMaintenance
{
    /// <summary>
    /// Contract for the maintenance steps; each bool result is true only when every database in
    /// that step finished without an exception.
    /// </summary>
    public interface INet2SQLMaintenance
    {
        void ArchiveEvents();
        void ArchiveLinkQualityStatistics();
        bool BackupSystemDatabases(string backupFolder, string reportFolder);
        bool BackupUserDatabases(string backupFolder, string reportFolder);
        bool CheckUserDatabases(string reportFolder);
        int GetHoursSinceLastBackup();
        void PurgeExpiredEvents();
        bool ReindexUserDatabases(string reportFolder);
        void RepairTimeAndAttendanceData();
        void ReportArchiveStatistics();
        bool ShrinkUserDatabases(string reportFolder);
        void UpdateLastBackupTime(string lastBackupTime);
        void WriteEvent(int eventType, int eventSubType);
    }
    public class Net2SQLMaintenance : INet2SQLMaintenance
    {
        /// <summary>
        /// Receives the error and status lines from the public methods; the private archive helpers
        /// write to the console instead.
        /// </summary>
        private readonly INet2SQLMaintenanceLogger logger;
        public Net2SQLMaintenance(INet2SQLMaintenanceLogger logger)
        {
            this.logger = logger;
        }
        public void UpdateLastBackupTime(string lastBackupTime)
        {
            try
            {
                // There is no WHERE clause, so every row of [System data] gets the current local
                // time, written in ISO 8601 form with milliseconds, which SQL Server parses the
                // same way under any language setting.
                string sql = $"UPDATE [System data] SET LastDBBackup = '{DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff")}'";
                DataProvider.ExecuteNonQuery(sql);
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Error updating last backup time: {e.Message}");
            }
        }
        public bool CheckUserDatabases(string reportFolder)
        {
            // The yyyyMMddHHmmss suffix gives runs in different seconds distinct report names.
            Net2SQLMaintenanceReport userIntegrity = new Net2SQLMaintenanceReport($"CheckDB_{DateTime.Now:yyyyMMddHHmmss}");
            try
            {
                userIntegrity.AppendTextToReport($"Database integrity check started at {DateTime.Now}");
                // Databases are checked one after another, so the first check that throws skips
                // the rest; a failure on Net2 leaves Net2Events and Net2Archive unchecked in this
                // run.
                CheckDatabaseIntegrity("Net2");
                userIntegrity.AppendTextToReport("Net2 database integrity check completed");
                CheckDatabaseIntegrity("Net2Events");
                userIntegrity.AppendTextToReport("Net2Events database integrity check completed");
                CheckDatabaseIntegrity("Net2Archive");
                userIntegrity.AppendTextToReport("Net2Archive database integrity check completed");
                userIntegrity.AppendTextToReport($"All database integrity checks completed successfully at {DateTime.Now}");
                return true;
            }
            catch (Exception e)
            {
                // The message goes both to the shared log and into this run's report.
                logger.Log($"ERROR: - Error checking user databases: {e.Message}");
                userIntegrity.AppendTextToReport($"Error checking user databases: {e.Message}");
                return false;
            }
        }
        public bool BackupSystemDatabases(string backupFolder, string reportFolder)
        {
            Net2SQLMaintenanceReport systemBackupReport = new Net2SQLMaintenanceReport($"SystemBackup_{DateTime.Now:yyyyMMddHHmmss}");
            try
            {
                // Backup system databases
                string masterBackupPath = Path.Combine(Path.Combine(backupFolder, "master"), $"master_FullDBBackup_{DateTime.Now:yyyyMMddHHmmss}.BAK");
                // Each path is backupFolder\<db>\<db>_FullDBBackup_<timestamp>.BAK, and
                // DateTime.Now is read separately for each, so files from one run can carry
                // timestamps a second apart; the per-database subfolder is not created here and
                // must already exist where SQL Server writes.
                BackupDatabase("master", masterBackupPath);

                string msdbBackupPath = Path.Combine(Path.Combine(backupFolder, "msdb"), $"msdb_FullDBBackup_{DateTime.Now:yyyyMMddHHmmss}.BAK");
                BackupDatabase("msdb", msdbBackupPath);

                string modelBackupPath = Path.Combine(Path.Combine(backupFolder, "model"), $"model_FullDBBackup_{DateTime.Now:yyyyMMddHHmmss}.BAK");
                BackupDatabase("model", modelBackupPath);

                // Report lines are added only after all three backups succeed; a failure part way
                // leaves earlier .BAK files on disk but reports just the error.
                systemBackupReport.AppendTextToReport($"System database backup completed at {DateTime.Now}");
                systemBackupReport.AppendTextToReport($"Master database backed up to: {masterBackupPath}");
                systemBackupReport.AppendTextToReport($"MSDB database backed up to: {msdbBackupPath}");
                systemBackupReport.AppendTextToReport($"Model database backed up to: {modelBackupPath}");

                return true;
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Error backing up system databases: {e.Message}");
                systemBackupReport.AppendTextToReport($"Error backing up system databases: {e.Message}");
                return false;
            }
        }
        public bool BackupUserDatabases(string backupFolder, string reportFolder)
        {
            Net2SQLMaintenanceReport userBackupReport = new Net2SQLMaintenanceReport($"UserBackup_{DateTime.Now:yyyyMMddHHmmss}");
            try
            {
                // Backup user databases
                string net2BackupPath = Path.Combine(Path.Combine(backupFolder, "Net2"), $"Net2_FullDBBackup_{DateTime.Now:yyyyMMddHHmmss}.BAK");
                // Same layout as the system backups, in the order Net2, Net2Events, Net2Archive;
                // an exception on one skips the ones after it.
                BackupDatabase("Net2", net2BackupPath);

                string net2EventsBackupPath = Path.Combine(Path.Combine(backupFolder, "Net2Events"), $"Net2Events_FullDBBackup_{DateTime.Now:yyyyMMddHHmmss}.BAK");
                BackupDatabase("Net2Events", net2EventsBackupPath);

                string net2ArchiveBackupPath = Path.Combine(Path.Combine(backupFolder, "Net2Archive"), $"Net2Archive_FullDBBackup_{DateTime.Now:yyyyMMddHHmmss}.BAK");
                BackupDatabase("Net2Archive", net2ArchiveBackupPath);

                userBackupReport.AppendTextToReport($"User database backup completed at {DateTime.Now}");
                userBackupReport.AppendTextToReport($"Net2 database backed up to: {net2BackupPath}");
                userBackupReport.AppendTextToReport($"Net2Events database backed up to: {net2EventsBackupPath}");
                userBackupReport.AppendTextToReport($"Net2Archive database backed up to: {net2ArchiveBackupPath}");

                return true;
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Error backing up user databases: {e.Message}");
                userBackupReport.AppendTextToReport($"Error backing up user databases: {e.Message}");
                return false;
            }
        }
        public int GetHoursSinceLastBackup()
        {
            try
            {
                // Retrieve the last backup time from the database
                object scalarValue = DataProvider.ExecuteScalar("SELECT DATEDIFF(hh, LastDBBackup, GETDATE()) FROM [System data]", typeof(int));
                // DATEDIFF(hh) counts hour boundaries crossed rather than elapsed hours, so 10:59
                // to 11:01 gives 1; a value that does not parse as an int (for example a NULL
                // LastDBBackup) or is negative (a time in the future) falls through to the 24-hour
                // default.
                if (scalarValue != null && int.TryParse(scalarValue.ToString(), out int hoursDifference) && hoursDifference >= 0)
                {
                    return hoursDifference;
                }
                else
                {
                    logger.Log("INFO: Last backup time is not set or invalid, assuming 24 hours.");
                }
            }
            catch (Exception ex)
            {
                // Any database error also ends in the 24-hour default below, so callers cannot
                // tell a failure from a backup made a day ago.
                logger.Log($"ERROR: Failed to retrieve hours since last backup: {ex.Message}");
            }

            // Default value in case of error or incomplete data (assuming a conservative approach)
            return 24; // By default assume a day has passed since last backup
        }
        public void ReportArchiveStatistics()
        {
            try
            {
                int dataSize = 0;
                int rows = 0;
                // sys.database_files reports size in 8 KB pages, so multiplying by 8 gives KB, and
                // type 0 keeps only data files, leaving the log out; USE switches context for this
                // batch only.
                dataSize = DataProvider.ExecuteScalar(@"USE Net2Archive SELECT SUM([size]) * 8 FROM sys.database_files WHERE[type] = 0");
                rows = DataProvider.ExecuteScalar(@"USE Net2Archive SELECT COUNT(*) FROM Events");
                logger.Log($"Net2Archive data size: {dataSize}Kb, Rows: {rows}");
                // The threshold is 3 × 1,048,576 = 3,145,728 KB, which is 3 GB; for example
                // 400,000 pages give 3,200,000 KB and trigger the roll, while exactly 3 GB does
                // not.
                if (dataSize > 3 * (1024 * 1024))
                {
                    // The return value is ignored; an exception from the roll lands in the catch
                    // below and is only logged.
                    ArchiveNet2Archive();
                }
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Error reporting archive statistics: {e.Message}");
            }
        }
        public void ArchiveLinkQualityStatistics()
        {
            try
            {
                // Runs the stored procedure with no parameters on the master connection string and
                // a 30-second command timeout.
                DataProvider.ExecuteNonQuery("nsp_ArchiveLinkQualityStatistics", new SqlParameter[] { }, DataProvider.ConnectionStringNet2Master, 30);
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Archive LinkQualityStatistics failed: {e.Message}");
            }
        }
        public void RepairTimeAndAttendanceData()
        {
            try
            {
                // The scalar result is discarded, so only an exception counts as a failure here.
                DataProvider.ExecuteScalar("psp_RepairTimeAndAttendanceData");
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Repairing time and attendance data failed: {e.Message}");
            }
        }
        public void ArchiveEvents()
        {
            // 1200 seconds is 20 minutes, compared with 30 seconds for the link-quality archive.
            int commandTimeoutSeconds = 1200;
            try
            {
                DataProvider.ExecuteNonQuery("nsp_ArchiveEvents", new SqlParameter[] { }, DataProvider.ConnectionStringNet2Master, commandTimeoutSeconds);
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Archive events failed: {e.Message}");
            }
        }
        public void PurgeExpiredEvents()
        {
            try
            {
                string appSettingGroupKey = "Net2Server";
                string appSettingGroupIdentity = "SYSTEM";
                string appSettingFieldLabel = "EventRetentionPeriod";
                int eventRetentionPeriod = 0;

                // The setting arrives as raw bytes; when it is null nothing is purged and nothing
                // is logged.
                byte[] eventRetentionPeriodBytes = DataProvider.GetApplicationSetting(appSettingGroupKey, appSettingFieldLabel, appSettingGroupIdentity);
                if (eventRetentionPeriodBytes != null)
                {
                    // The bytes are reversed because BitConverter reads them in machine order; on
                    // a little-endian machine 00 00 00 1E becomes 1E 00 00 00 and decodes to 30.
                    Array.Reverse(eventRetentionPeriodBytes);
                    eventRetentionPeriod = BitConverter.ToInt32(eventRetentionPeriodBytes, 0);

                    // The procedure takes no parameters, so the decoded period appears only in the
                    // log message; a return of 0 means success.
                    int purgeResult = DataProvider.ExecuteScalar("psp_PurgeNonRetentionUserEvents");
                    if (purgeResult != 0)
                    {
                        logger.Log("ERROR: - Event maintenance failed");
                    }
                    else
                    {
                        logger.Log($"Event maintenance completed purging user events outside of the {eventRetentionPeriod} day retention period");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log($"ERROR: - Error purging events: {ex.Message}");
            }
        }

        public bool ShrinkUserDatabases(string reportFolder)
        {
            Net2SQLMaintenanceReport shrinkDatabaseReport = new Net2SQLMaintenanceReport($"ShrinkDB_{DateTime.Now:yyyyMMddHHmmss}");
            try
            {
                shrinkDatabaseReport.AppendTextToReport($"Database shrinking started at {DateTime.Now}");
                // For DBCC SHRINKDATABASE the 10 is the free space to leave, about 10% of each
                // file, not a target of 10% of the current size.
                ShrinkDatabase("Net2", 10);
                shrinkDatabaseReport.AppendTextToReport("Net2 database shrunk to target 10%");
                ShrinkDatabase("Net2Events", 10);
                shrinkDatabaseReport.AppendTextToReport("Net2Events database shrunk to target 10%");
                ShrinkDatabase("Net2Archive", 10);
                shrinkDatabaseReport.AppendTextToReport("Net2Archive database shrunk to target 10%");
                shrinkDatabaseReport.AppendTextToReport($"All database shrinking completed successfully at {DateTime.Now}");
                return true;
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Error shrinking user databases: {e.Message}");
                shrinkDatabaseReport.AppendTextToReport($"Error shrinking user databases: {e.Message}");
                return false;
            }
        }
        /// <summary>
        /// Returns 0 on success; every failure reaches the caller as an Exception wrapping the
        /// original, after the console has logged each step.
        /// </summary>
        private int ArchiveNet2Archive()
        {
            // # Archives the Net2Archive database and creates a new empty copy
            // #  -- Assumption: The database name is going to the format [DatabaseName]_Data.mdf & [DatabaseName]_Log.ldf
            try
            {
                // The suffix is date only, so a second roll on the same day finds the files from
                // the first and stops at the existence check.
                string dtToday = DateTime.Now.ToString("yyyyMMdd");
                // Paths are built in .NET from Net2Settings.DataPath, so this folder must be where
                // SQL Server keeps the Net2Archive files and this process needs file access to it.
                string dbDataPath = Net2Settings.DataPath;
                Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Archive ID: {dtToday}");

                // Generate file paths
                string currentDataFilePath = Path.Combine(dbDataPath, "Net2Archive_Data.MDF");
                string currentLogFilePath = Path.Combine(dbDataPath, "Net2Archive_Log.LDF");
                string archiveDataFilePath = Path.Combine(dbDataPath, "Net2Archive" + dtToday + "_Data.MDF");
                string archiveLogFilePath = Path.Combine(dbDataPath, "Net2Archive" + dtToday + "_Log.LDF");

                // Check if the archive file destination already exists
                if (File.Exists(archiveDataFilePath) || File.Exists(archiveLogFilePath))
                {
                    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Error: Archive file already exists");
                    // The clash is checked before detaching, so it leaves the live database
                    // attached.
                    throw new IOException("Archive file already exists");
                }

                // Detach Net2Archive
                Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Detaching Net2Archive");
                // Detaching makes SQL Server release the MDF and LDF so File.Copy can read them;
                // Net2Archive stays offline until the re-attach below.
                if (!DetachDatabase("Net2Archive"))
                    throw new Exception("Failed to detach Net2Archive database");

                try
                {
                    // Copy database files
                    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Creating copy of Net2Archive");
                    // File.Copy is called without overwrite, so it throws if a target file
                    // appeared after the check.
                    File.Copy(currentDataFilePath, archiveDataFilePath);
                    File.Copy(currentLogFilePath, archiveLogFilePath);

                    // Re-attach Net2Archive
                    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Re-attaching Net2Archive");
                    // The originals come back under their own name first, so the live archive is
                    // online again before the copy is touched.
                    if (!AttachDatabase("Net2Archive", currentDataFilePath, currentLogFilePath))
                        throw new InvalidExpressionException("Failed to re-attach Net2Archive database");

                    // Attach Net2Archive copy
                    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Attaching new Net2Archive{dtToday}");
                    // The copy is attached under the dated name, e.g. Net2Archive plus yyyyMMdd,
                    // so the old rows stay queryable after the live tables are emptied.
                    if (!AttachDatabase("Net2Archive" + dtToday, archiveDataFilePath, archiveLogFilePath))
                        throw new InvalidExpressionException("Failed to re-attach Net2Archive copy with new name");

                    // Purge Net2Archive
                    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Truncating tables in Net2Archive");
                    // Truncation comes only after the copy is attached, so the rows are already
                    // kept in the dated database.
                    if (!TruncateArchiveTables())
                        throw new Exception("Failed to truncate tables in Net2Archive");

                    // Shrink Net2Archive
                    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Shrinking Net2Archive database");
                    // A target of 1 leaves about 1% free space, returning what the truncation
                    // freed; a failure here reaches the catch below as an exception.
                    if (!ShrinkDatabase("Net2Archive", 1))
                        throw new Exception("Failed to shrink Net2Archive database");

                    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Archive completed successfully");
                    return 0;
                }
                catch (Exception exFileCopy)
                {
                    // Tries to restore the original attachment; AttachDatabase returns false
                    // instead of throwing, for instance when the failure came after the re-attach
                    // and the database is already attached, and this branch then throws whatever
                    // the outcome, with the original message reaching only the console.
                    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Error during archive process: {exFileCopy.Message}");

                    // Attempt to re-attach in case of failure
                    AttachDatabase("Net2Archive", currentDataFilePath, currentLogFilePath);
                    throw new Exception("Failed to attach Net2Archive database after error");
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the IOException from the existence check, is wrapped in
                // one Exception with the original as InnerException; ReportArchiveStatistics logs
                // only the outer message.
                Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} Unhandled error: {ex.Message}");
                Console.WriteLine("Stack Trace: " + ex.StackTrace);
                throw new Exception("Unhandled error during archive process", ex);
            }
        }

        private static bool ShrinkDatabase(string databaseName, int targetPercent)
        {
            try
            {
                // Single quotes in the name are doubled for the N'' literal, and targetPercent
                // goes in as a plain integer.
                string sql = $"DBCC SHRINKDATABASE (N'{databaseName.Replace("'", "''")}', {targetPercent}) WITH NO_INFOMSGS";
                DataProvider.ExecuteScalar(sql);
                return true;
            }
            catch (Exception)
            {
                // Rethrowing keeps the stack trace, so this method either returns true or throws.
                throw;
            }
        }

        #region Net2Archive Rolling
        private bool AttachDatabase(string databaseName, string dataFile, string logFile)
        {
            try
            {
                // CREATE DATABASE ... FOR ATTACH reuses existing files; ']' is doubled inside the
                // bracketed name and quotes are doubled in the file literals.
                string sql = $"CREATE DATABASE [{databaseName.Replace("]", "]]")}] ON (FILENAME = N'{dataFile.Replace("'", "''")}'), (FILENAME = N'{logFile.Replace("'", "''")}') FOR ATTACH";
                DataProvider.ExecuteNonQuery(sql);
                return true;
            }
            catch (Exception e)
            {
                // Failure is reported as false plus a console line, not through the logger.
                Console.WriteLine($"ERROR: - Error attaching database {databaseName}: {e.Message}");
                return false;
            }
        }

        private bool TruncateArchiveTables()
        {
            try
            {
                // Each statement is its own batch with its own USE and there is no transaction, so
                // if one truncate fails the ones before it stay done.
                DataProvider.ExecuteNonQuery("USE Net2Archive TRUNCATE TABLE [Event log]");
                DataProvider.ExecuteNonQuery("USE Net2Archive TRUNCATE TABLE [Events]");
                DataProvider.ExecuteNonQuery("USE Net2Archive TRUNCATE TABLE [Timesheet]");
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine($"ERROR: - Error truncating tables: {e.Message}");
                return false;
            }
        }

        private bool DetachDatabase(string databaseName)
        {
            try
            {
                // sp_detach_db fails while other sessions are using the database, and that failure
                // comes back here as false.
                DataProvider.ExecuteNonQuery($"EXEC sp_detach_db @dbname = N'{databaseName.Replace("'", "''")}'");
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine($"ERROR: - Error detaching database {databaseName}: {e.Message}");
                return false;
            }
        }
        #endregion

        private void BackupDatabase(string databaseName, string backupFile)
        {
            // FORMAT and INIT overwrite any existing media header and backup sets in the file,
            // SKIP skips the expiry check, and STATS = 10 reports progress in 10% steps.
            string backupCommand = $"BACKUP DATABASE [{databaseName.Replace("]", "]]")}] TO DISK = '{backupFile.Replace("'", "''")}' WITH FORMAT, INIT, NAME = N'Full Backup', SKIP, STATS = 10";
            DataProvider.ExecuteNonQuery(backupCommand);
        }

        private void CheckDatabaseIntegrity(string databaseName)
        {
            // The result is discarded, so CheckUserDatabases counts a database as failed only when
            // this call throws.
            DataProvider.ExecuteScalar($"DBCC CHECKDB([{databaseName.Replace("]", "]]")}]) WITH NO_INFOMSGS");
        }
        /// <summary>
        /// Rebuilds every user-table index in Net2, Net2Events and Net2Archive in turn; the first
        /// database that throws stops the rest.
        /// </summary>
        public bool ReindexUserDatabases(string reportFolder)
        {
            Net2SQLMaintenanceReport userReindex = new Net2SQLMaintenanceReport($"Reindex_{DateTime.Now:yyyyMMddHHmmss}");
            try
            {
                userReindex.AppendTextToReport($"Database reindexing started at {DateTime.Now}");
                ReindexDatabase("Net2");
                userReindex.AppendTextToReport("Net2 database reindexed");
                ReindexDatabase("Net2Events");
                userReindex.AppendTextToReport("Net2Events database reindexed");
                ReindexDatabase("Net2Archive");
                userReindex.AppendTextToReport("Net2Archive database reindexed");
                userReindex.AppendTextToReport($"All database reindexing completed successfully at {DateTime.Now}");
                return true;
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Error reindexing user databases: {e.Message}");
                userReindex.AppendTextToReport($"Error reindexing user databases: {e.Message}");
                return false;
            }
        }
        private void ReindexDatabase(string databaseName)
        {
            string quotedDatabaseName = databaseName.Replace("]", "]]");
            // A three-part name reads the target database's catalog without a USE, and
            // is_ms_shipped = 0 leaves out tables shipped with SQL Server.
            DataSet dataSet = DataProvider.GetDataSet($"SELECT name FROM [{quotedDatabaseName}].sys.tables WHERE is_ms_shipped = 0");
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                string tableName = row["name"].ToString();
                // Rebuilds every index on the table, addressed under the dbo schema, with ']' in
                // the table name doubled.
                DataProvider.ExecuteScalar($"ALTER INDEX ALL ON [{quotedDatabaseName}].dbo.[{tableName.Replace("]", "]]")}] REBUILD");
            }
        }
        public void WriteEvent(int eventType, int eventSubType)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                {
                                            new SqlParameter("@EventType", SqlDbType.Int) { Value = eventType },
                                            new SqlParameter("@EventSubType", SqlDbType.Int, 50) { Value = eventSubType }
                };

                // Both values go as typed parameters to nsp_WriteEvent2; errors are only logged.
                DataProvider.ExecuteNonQuery("nsp_WriteEvent2", parameters);
            }
            catch (Exception e)
            {
                logger.Log($"ERROR: - Error writing event: {e.Message}");
            }
        }
    }
}
