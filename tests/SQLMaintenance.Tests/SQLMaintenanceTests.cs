using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SqlServerStandIn;
using Xunit;
using Zalleren.Net2.Utils;

namespace SQLMaintenance.Tests
{
    // SQLMaintenance reads its data folder from HKLM (...\Authorise\Configuration "Data Path"); each
    // test points it at a new temporary folder and puts the old value back.
    public class SQLMaintenanceTests : IDisposable
    {
        private static readonly string ConfigurationKey = RegistryFunctions.GetRegistryKey(@"\Authorise\Configuration");
        private readonly string _oldDataPath = RegistryFunctions.ReadDataPathFromRegistry();
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "SQLMaintenance.Tests." + Guid.NewGuid().ToString("N"));

        public SQLMaintenanceTests()
        {
            // The log is written into the Backup folder, which an install already has.
            Directory.CreateDirectory(Path.Combine(_dataPath, "Backup"));
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, ConfigurationKey, "Data Path", _dataPath);
        }

        public void Dispose()
        {
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, ConfigurationKey, "Data Path", _oldDataPath ?? "");
            Directory.Delete(_dataPath, true);
        }

        private string Backup(string folder) => Path.Combine(_dataPath, "Backup", folder);

        // Runs SQLMaintenance.exe (copied beside a config naming the SQL Server stand-in) and returns its exit code.
        private int Run(string argument, out string[] log)
        {
            using (var server = new TdsServer(0))
            {
                server.Start();
                string exeFolder = Path.Combine(_dataPath, "exe");
                Directory.CreateDirectory(exeFolder);
                string here = Path.GetDirectoryName(typeof(SQLMaintenanceTests).Assembly.Location);
                foreach (string file in new[] { "SQLMaintenance.exe", "Zalleren.Net2.Utils.dll", "Zalleren.Net2.Language.dll", "log4net.dll" })
                    File.Copy(Path.Combine(here, file), Path.Combine(exeFolder, file), true);
                File.WriteAllText(Path.Combine(exeFolder, "SQLMaintenance.exe.config"),
                    "<configuration><connectionStrings><add name=\"Net2\" connectionString=\"Data Source=127.0.0.1," + server.Port +
                    ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5\" /></connectionStrings></configuration>");

                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(exeFolder, "SQLMaintenance.exe") + "\" " + argument)
                { UseShellExecute = false, RedirectStandardOutput = true };
                using (var process = Process.Start(start))
                {
                    process.StandardOutput.ReadToEnd();
                    Assert.True(process.WaitForExit(120000));
                    log = File.ReadAllLines(Path.Combine(Backup(""), "Net2Maintenance.log"));
                    return process.ExitCode;
                }
            }
        }

        private static int IndexOf(string[] log, string text)
        {
            int index = Array.FindIndex(log, line => line.Contains(text));
            Assert.True(index >= 0, "missing log line: " + text);
            return index;
        }

        [Fact]
        public void Run_DoesTheStepsInOrderAndExitsWith0()
        {
            Assert.Equal(0, Run("", out string[] log));

            string[] steps =
            {
                "DailyMaintenance started", "Last backup time is not set", "Backup system databases", "Backup Net2 databases",
                "Check Net2 databases", "Reindex Net2 databases", "Shrink Net2 databases", "Deleting Old Backups",
                "Update backup time", "DailyMaintenance complete"
            };
            int[] positions = steps.Select(step => IndexOf(log, step)).ToArray();
            Assert.Equal(positions.OrderBy(p => p), positions);
            Assert.True(Directory.Exists(Backup("Reports")));
        }

        [Fact]
        public void FirstRun_WithoutABackupFolder_CreatesTheFoldersAndExitsWith0()
        {
            Directory.Delete(Backup(""), true);

            Assert.Equal(0, Run("", out string[] log));

            IndexOf(log, "DailyMaintenance complete");
            Assert.True(Directory.Exists(Backup("Reports")));
        }

        [Fact]
        public void ForceBackup_SkipsThe24HourCheck_AndAnInvalidArgumentIsOnlyLogged()
        {
            Assert.Equal(0, Run("-forcebackup -5", out string[] log));

            Assert.DoesNotContain(log, line => line.Contains("Last backup time is not set"));
            Assert.True(IndexOf(log, "DailyMaintenance started") < IndexOf(log, "Backup system databases"));
        }

        [Fact]
        public void CreateLogFile_MakesTheFileBesideTheLog()
        {
            var logger = new Net2SQLMaintenanceLogger();
            logger.Log("started");

            string logFile = logger.CreateLogFile("Shrink.log");
            logger.AppendToLogFile(logFile, "done");

            Assert.Equal(Path.Combine(Backup(""), "Shrink.log"), logFile);
            Assert.Equal(new[] { "done" }, File.ReadAllLines(logFile));
        }

        [Fact]
        public void CleanUp_KeepsTheFiveNewestBackupsOfEachDatabase()
        {
            var logger = new Net2SQLMaintenanceLogger();
            var fileSystem = new Net2SQLMaintenanceFileSystem(logger);
            fileSystem.EnsureBackupFoldersExists(Backup(""));
            for (int i = 0; i < 8; i++)
            {
                string file = Path.Combine(Backup("Net2"), "Net2_" + i + ".BAK");
                File.WriteAllText(file, "");
                File.SetLastWriteTime(file, DateTime.Now.AddDays(-i));
            }

            Assert.True(fileSystem.CleanUpBackups());

            Assert.Equal(new[] { "Net2_0.BAK", "Net2_1.BAK", "Net2_2.BAK", "Net2_3.BAK", "Net2_4.BAK" },
                Directory.GetFiles(Backup("Net2")).Select(Path.GetFileName).OrderBy(n => n));
        }
    }
}
