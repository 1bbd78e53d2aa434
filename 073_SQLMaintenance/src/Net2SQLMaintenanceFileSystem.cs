/*
 * Keeps the on-disk backup tree under the Net2 data path in shape. It creates the subfolders that
 * backups and reports write into, and prunes each database's backup folder down to its newest five
 * .BAK files. Both operations log through the shared logger, and pruning turns any exception into
 * a false result.
 */
using System;
using System.IO;
using System.Linq;
using Zalleren.Net2.Utils;

namespace SQLMaintenance
{
    public interface INet2SQLMaintenanceFileSystem
    {
        bool CleanUpBackups();
        void EnsureBackupFoldersExists(string backupDIR);
    }

    public class Net2SQLMaintenanceFileSystem : INet2SQLMaintenanceFileSystem
    {
        /// <summary>
        /// Fixed to the data path's Backup folder, the same root Program passes to
        /// EnsureBackupFoldersExists.
        /// </summary>
        private readonly string backupFolder;
        private readonly INet2SQLMaintenanceLogger logger;
        public Net2SQLMaintenanceFileSystem(INet2SQLMaintenanceLogger log)
        {
            backupFolder = Path.Combine(Net2Settings.DataPath, "Backup");
            logger = log;
        }
        public void EnsureBackupFoldersExists(string backupDIR)
        {
            // The names match the subfolders the backup methods write to, plus the Reports folder
            // used by Net2SQLMaintenanceReport. Directory.CreateDirectory also creates backupDIR
            // itself if it is missing, and existing folders are left alone.
            string[] requiredFolders = new string[]
            {
                "Net2",
                "Net2Events",
                "Net2Archive",
                "master",
                "msdb",
                "model",
                "Reports"
            };
            foreach (string folder in requiredFolders)
            {
                string fullPath = Path.Combine(backupDIR, folder);
                if (!Directory.Exists(fullPath))
                {
                    Directory.CreateDirectory(fullPath);
                    logger.Log($"Created missing folder: {fullPath}");
                }
            }
        }

        public bool CleanUpBackups()
        {
            // The && chain stops at the first folder that fails, so later folders are not pruned
            // in that run. A missing folder counts as success.
            return  DeleteOldBackups(Path.Combine(backupFolder, "Net2")) &&
                    DeleteOldBackups(Path.Combine(backupFolder, "Net2Events")) &&
                    DeleteOldBackups(Path.Combine(backupFolder, "Net2Archive")) &&
                    DeleteOldBackups(Path.Combine(backupFolder, "master"))&&
                    DeleteOldBackups(Path.Combine(backupFolder, "msdb"))&&
                    DeleteOldBackups(Path.Combine(backupFolder, "model"));
        }
        private bool DeleteOldBackups(string folderPath)
        {
            try
            {
                if (!Directory.Exists(folderPath))
                {
                    logger.Log($"Backup folder does not exist: {folderPath}");
                    return true; // Nothing to do
                }
                // Only *.BAK files are considered, ordered newest first by last write time.
                var backupFiles = Directory.GetFiles(folderPath, "*.BAK")
                    .Select(f => new FileInfo(f)) // Convert to FileInfo
                    .OrderByDescending(f => f.LastWriteTime) // Sort by latest modified
                    .ToList();
                logger.Log($"Found {backupFiles.Count} backup files in {folderPath}");
                // With 8 files, Skip(5) keeps the five newest and deletes the 3 oldest; with 5 or
                // fewer files nothing is deleted.
                if (backupFiles.Count > 5)
                {
                    int deletedCount = 0;
                    foreach (var file in backupFiles.Skip(5)) // Skip the 5 most recent backups
                    {
                        logger.Log($"Deleting old backup: {file.Name}");
                        file.Delete(); // Delete the file
                        deletedCount++;
                    }

                    logger.Log($"Deleted {deletedCount} old backup files from {folderPath}");
                }
                return ( true);
            }
            catch (Exception ex)
            {
                // A failed delete stops the loop partway, so some old files may already be gone
                // when false is returned.
                logger.Log("Error deleting old backups from " + folderPath + ": " + ex.Message);
                return false;
            }
        }
    }
}
