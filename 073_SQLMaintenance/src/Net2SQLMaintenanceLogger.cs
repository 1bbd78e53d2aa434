/*
 * Writes maintenance messages to Net2Maintenance.log in the Backup folder under
 * Net2Settings.DataPath and echoes them to the console, and also creates or appends to other text
 * files in that folder. The log path is a static field set by the constructor, so all instances
 * share it and one must be constructed before any method runs.
 */
using System;
using System.IO;
using Zalleren.Net2.Utils;

namespace SQLMaintenance
{
    public interface INet2SQLMaintenanceLogger
    {
        void AppendToLogFile(string logFile, string text);
        void ClearLog();
        string CreateLogFile(string reportName);
        void CreateReport(string reportFile, string data);
        void Log(string message);
    }
    public class Net2SQLMaintenanceLogger : INet2SQLMaintenanceLogger
    {
        private static string Net2MaintenanceLogPath;
        public Net2SQLMaintenanceLogger()
        {
            Net2MaintenanceLogPath = Path.Combine(Net2Settings.DataPath, "Backup", "Net2Maintenance.log");
        }
        public void Log(string message)
        {
            // Main logs before EnsureBackupFoldersExists runs, so the Backup folder is made here
            // on a first run.
            Directory.CreateDirectory(Path.GetDirectoryName(Net2MaintenanceLogPath));
            // Log lines end in \n only, while CreateReport ends its single line in \r\n.
            File.AppendAllText(Net2MaintenanceLogPath, $@"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}" + "\n");
            Console.WriteLine($@"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}");
        }
        public void ClearLog()
        {
            // ClearLog removes the whole file; the next Log call creates it again.
            if (File.Exists(Net2MaintenanceLogPath))
            {
                File.Delete(Net2MaintenanceLogPath);
            }
        }
        public void CreateReport(string reportFile, string data)
        {
            File.WriteAllText(reportFile, $"{data} {DateTime.Now}" + "\r\n");
        }

        public void DeleteReport(string reportFile)
        {
        }

        public string CreateLogFile(string reportName)
        {
            // Combines onto the folder that holds the log file.
            string logFile = Path.Combine(Path.GetDirectoryName(Net2MaintenanceLogPath), reportName);
            if (!File.Exists(logFile))
            {
                // Disposing releases the handle at once, so later appends are not blocked.
                File.Create(logFile).Dispose();
            }
            return logFile;
        }
        public void AppendToLogFile(string logFile, string text)
        {
            // A missing file throws instead of being created, so CreateLogFile has to run first.
            if (File.Exists(logFile))
            {
                File.AppendAllText(logFile, text + "\n");
            }
            else
            {
                throw new FileNotFoundException("Log file not found.", logFile);
            }
        }
    }
}
