/*
 * Console entry point that runs one maintenance pass. It builds the logger, file-system and SQL
 * helpers and runs the event and archive steps. It then runs the backup chain only when the last
 * recorded backup is at least 24 hours old or -ForceBackup was given. Each chain step is attempted
 * even after an earlier one fails, and any failure sets maintenanceFailed, which decides the event
 * written and the exit code. The last backup time is stored only after a fully successful chain,
 * so a failed run leaves the next run due to back up again.
 */
using System;
using System.IO;
using System.Threading;
using Zalleren.Net2.Utils;

namespace SQLMaintenance
{
    class Program
    {
        /// <summary>
        /// Set by any failing backup-chain step and never cleared.
        /// </summary>
        private static bool maintenanceFailed = false;
        private static string backupFolder;
        private static string reportFolder;
        /// <summary>
        /// Seconds to wait before starting; 0 means no wait.
        /// </summary>
        private static int executionDelay;
        private static bool forceBackup = false;

        private static INet2SQLMaintenanceLogger logger;                // passed in to utilities for logging
        private static INet2SQLMaintenanceFileSystem backupFileSystem;
        private static INet2SQLMaintenance sqlMaintenance;

        private static void Initialise(string[] args)
        {
            string rootBackupFolder = Net2Settings.DataPath;
            backupFolder = Path.Combine(rootBackupFolder, "Backup");
            reportFolder = Path.Combine(rootBackupFolder, "Backup", "Reports");
            logger = new Net2SQLMaintenanceLogger();
            backupFileSystem = new Net2SQLMaintenanceFileSystem(logger);
            sqlMaintenance = new Net2SQLMaintenance(logger);
            // Arguments may come in any order. A repeated delay overwrites the earlier one, and
            // anything else is only logged.
            foreach (string arg in args)
            {
                if (string.Equals(arg, "-ForceBackup", StringComparison.OrdinalIgnoreCase))
                {
                    forceBackup = true;
                }
                else if (int.TryParse(arg, out int delay) && delay > 0) // Check if it's a valid positive integer
                {
                    executionDelay = delay;
                    logger.Log($"Execution Delay: {delay} seconds.");
                }
                else
                {
                    logger.Log($"Invalid input: '{arg}' is not a valid positive integer.");
                }
            }
        }

        static void Main(string[] args)
        {
            Initialise(args);
            // For example, an argument of 300 holds the run for five minutes before anything
            // touches the database.
            if (executionDelay != 0) { Thread.Sleep(TimeSpan.FromSeconds(executionDelay)); }
            try
            {
                logger.ClearLog();
                logger.Log($"DailyMaintenance started by: " + System.Environment.UserName);
                backupFileSystem.EnsureBackupFoldersExists(backupFolder);
                sqlMaintenance.PurgeExpiredEvents();
                sqlMaintenance.ArchiveEvents();
                sqlMaintenance.ArchiveLinkQualityStatistics();
                sqlMaintenance.RepairTimeAndAttendanceData();
                // These steps handle their own errors, so they never set maintenanceFailed.
                sqlMaintenance.ReportArchiveStatistics();

                // GetHoursSinceLastBackup returns 24 when the time can't be read, which fails the
                // < 24 test, so an unreadable time leads to a backup. With -ForceBackup the &&
                // short-circuits and the query is not run.
                if (!forceBackup && sqlMaintenance.GetHoursSinceLastBackup() < 24)
                {
                    logger.Log($"Last backup less than 24 hours ago, abort.");
                    System.Environment.Exit(0);
                }

                // Process:
                logger.Log("Backup system databases");
                // Backups run before the integrity check, reindex and shrink.
                if (!sqlMaintenance.BackupSystemDatabases(backupFolder, reportFolder))
                {
                    logger.Log("System backup failed");
                    maintenanceFailed = true;
                }

                logger.Log("Backup Net2 databases");
                if (!sqlMaintenance.BackupUserDatabases(backupFolder, reportFolder))
                {
                    logger.Log("Net2 backup failed");
                    maintenanceFailed = true;
                }

                logger.Log("Check Net2 databases");
                if (!sqlMaintenance.CheckUserDatabases(reportFolder))
                {
                    logger.Log("CheckDB failed");
                    maintenanceFailed = true;
                }

                logger.Log("Reindex Net2 databases");
                if (!sqlMaintenance.ReindexUserDatabases(reportFolder))
                {
                    logger.Log("Reindex failed");
                    maintenanceFailed = true;
                }

                logger.Log("Shrink Net2 databases");
                if (!sqlMaintenance.ShrinkUserDatabases(reportFolder))
                {
                    logger.Log("ShrinkDB failed");
                    maintenanceFailed = true;
                }

                logger.Log("Deleting Old Backups");
                if (!backupFileSystem.CleanUpBackups())
                {
                    logger.Log("DeleteOldBackups failed");
                    maintenanceFailed = true;
                }

                // Only a clean chain moves the last backup time forward.
                if (!maintenanceFailed)
                {
                    string lastBackupTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff");
                    logger.Log($"Update backup time: {lastBackupTime}");
                    sqlMaintenance.UpdateLastBackupTime(lastBackupTime);
                    logger.Log("DailyMaintenance complete");
                    // Success and failure write different event types before exiting with 0 or 1.
                    sqlMaintenance.WriteEvent(552, 0);
                    System.Environment.Exit(0);
                }
                else
                {
                    logger.Log("DailyMaintenance completed with errors");
                    sqlMaintenance.WriteEvent(553, 0);
                    System.Environment.Exit(1);
                }
            }

            catch (Exception ex)
            {
                // Catches exceptions from calls that do not handle their own, such as logging or
                // folder creation, and exits with 1 without writing an event.
                logger.Log("ERROR: " + ex.Message);
                logger.Log(ex.StackTrace);
                System.Environment.Exit(1);
            }
        }
    }
}
