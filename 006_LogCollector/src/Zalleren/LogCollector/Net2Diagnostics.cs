/*
 * Gathers diagnostic material from a Windows machine running the access-control install: it lists
 * log, setup and database files worth collecting and builds text reports on the system, event
 * logs, firewall and registry. Initialize must run first, because it clears the file list and
 * creates the four static in-memory writers that every Read method appends to. The Create methods
 * then copy each writer's text to a fixed file in the temp folder. FindLogFiles adds only paths
 * that already exist, so it picks up those report files only if it runs after the Create methods.
 * Registry export, SQL configuration and SQL setup logs are skipped on a workstation install, and
 * the finalizer closes the writers and deletes the four temp files.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Zalleren.Net2.Utils;

namespace Zalleren.LogCollector
{
    public class Net2Diagnostics
    {
        /// <summary>
        /// Every public method logs an empty info line on entry, and the two recursive folder
        /// walkers log the folder they visit, so the log shows the order of calls.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Constant Parameters
        /// <summary>
        /// Subkey read for the install folder, data folder, site name and version, and the key
        /// exported and permission-tested under both HKLM and HKCU by ReadRegistryConfiguration.
        /// </summary>
        private const string RegistryRoot = @"SOFTWARE\Zalleren Access";
        #endregion

        #region Members
        /// <summary>
        /// Paths gathered for collection. AddToList appends a path only if a file exists there at
        /// the moment of the call, and it does not check for duplicates, so running a Find method
        /// twice without Initialize in between lists the same files twice.
        /// </summary>
        private readonly Collection<String> files = new Collection<string>();

        /// <summary>
        /// Both flags are set by the caller before the Find methods run: includeDatabase gates
        /// FindDatabaseFiles, and includeSqlLogs gates the SQL setup logs in FindLogFiles.
        /// </summary>
        private bool includeDatabase;
        private bool includeSqlLogs;

        /// <summary>
        /// These are fixed paths in the user's temp folder, so every instance writes to and deletes
        /// the same four files.
        /// </summary>
        private readonly String sysInfoFileName;
        private readonly String eventLogFileName;
        private readonly String firewallFileName;
        private readonly String registryFileName;

        /// <summary>
        /// siteName and versionString stay null until ReadNet2Info runs, and ReadSysInfo calls
        /// ReadNet2Info itself.
        /// </summary>
        private String siteName;
        private String versionString;
        /// <summary>
        /// Set from the service check in the constructor, and it can be overridden through
        /// WorkstationInstall before the Find, Read and Create methods run. When true, SQL logs,
        /// SQL configuration and the .reg export are skipped.
        /// </summary>
        private bool workstationInstall;

        /// <summary>
        /// mainPath always has a value after construction. dataPath and appDataPath come straight
        /// from the registry and may be empty, which is why later code tests them before use.
        /// </summary>
        private readonly String mainPath;
        private readonly String appPath;
        private readonly String dataPath;
        private readonly String appDataPath;
        private readonly String tempPath;

        /// <summary>
        /// The writers are static, so all instances share one set, and each Initialize call
        /// replaces them, dropping any text gathered before. They are in-memory buffers: the Read
        /// methods fill them and the Create methods copy them out to disk.
        /// </summary>
        private static StringWriter sysInfoWriter;
        private static StringWriter eventLogWriter;
        private static StringWriter firewallWriter;
        private static StringWriter registryWriter;
        #endregion

        #region Public Accessor Methods
        /// <summary>
        /// Returns the live collection, not a copy, so a later Initialize also clears what a caller
        /// is holding.
        /// </summary>
        public Collection<String> Files => files;

        public bool IncludeDatabase
        {
            get => includeDatabase;
            set => includeDatabase = value;
        }

        public bool IncludeSqlLogs
        {
            get => includeSqlLogs;
            set => includeSqlLogs = value;
        }

        public String SysInfoFileName => sysInfoFileName;

        public String EventLogFileName => eventLogFileName;

        public String FirewallFileName => firewallFileName;

        public String RegistryFileName => registryFileName;

        /// <summary>
        /// The raw registry version read by ReadNet2Info; VersionString is this value with a
        /// product-type prefix.
        /// </summary>
        public String Version { get; private set; }

        public String VersionString => versionString;

        public String SiteName => siteName;

        public String ZipFilename { get; set; }

        public String ZipComment { get; set; }

        public bool WorkstationInstall
        {
            get => workstationInstall;
            set => workstationInstall = value;
        }
        #endregion

        #region Constructors and Finalizers
        /// <summary>Customer Diagnostics constructor method.</summary>
        public Net2Diagnostics()
        {
            // The comparison against 0 decides the install type for the whole run. The getter and
            // setter below allow a caller to override it before collection starts.
            workstationInstall = ServiceFunctions.GetServiceStatus(@"CoreHostService") == 0;

            // When InstallDir is missing or empty, the code falls back to a folder under the
            // 32-bit Program Files. appPath is then derived from whichever value wins.
            mainPath = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, RegistryRoot, @"InstallDir");

            if (String.IsNullOrEmpty(mainPath))
            {
                mainPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Zalleren");
            }

            // For example, an InstallDir of C:\Apps gives C:\Apps\Access Control, the folder that
            // FindLogFiles and ReadApplicationFiles scan.
            appPath = Path.Combine(mainPath, "Access Control");
            dataPath = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, RegistryRoot, @"DBDIR");
            // This value is read from the top-level SOFTWARE key rather than from RegistryRoot.
            // ReadApplicationDataFiles reports "not found" when it is empty or the folder does not
            // exist.
            appDataPath = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"SOFTWARE", @"ZallerenApplications");
            tempPath = Path.GetTempPath();

            sysInfoFileName = Path.Combine(Path.GetTempPath(), "Zalleren.SystemInfo.txt");
            eventLogFileName = Path.Combine(Path.GetTempPath(), "Zalleren.EventLog.txt");
            firewallFileName = Path.Combine(Path.GetTempPath(), "Zalleren.Firewall.txt");
            registryFileName = Path.Combine(Path.GetTempPath(), "Zalleren.RegistryExport.reg");
        }

        /// <summary>
        /// Because the writers are static, closing them here closes them for every instance, not
        /// just this one. The report files are deleted only after the writers are closed.
        /// </summary>
        ~Net2Diagnostics()
        {
            try
            {
                if (sysInfoWriter != null)
                    sysInfoWriter.Close();

                if (eventLogWriter != null)
                    eventLogWriter.Close();

                if (firewallWriter != null)
                    firewallWriter.Close();

                if (registryWriter != null)
                    registryWriter.Close();

                // Each deletion is guarded by an Exists check. Any exception, for example from a
                // file still open elsewhere, is swallowed and ends the cleanup, so the files after
                // it stay on disk.
                if (File.Exists(sysInfoFileName))
                    File.Delete(sysInfoFileName);

                if (File.Exists(eventLogFileName))
                    File.Delete(eventLogFileName);

                if (File.Exists(firewallFileName))
                    File.Delete(firewallFileName);

                if (File.Exists(registryFileName))
                    File.Delete(registryFileName);
            }
            catch (Exception) { }
        }
        #endregion

        #region Public Methods
        public void Initialize()
        {
            _logger.Info(String.Empty);

            try
            {
                // Clearing the list and recreating the writers together starts a fresh collection.
                // Any Read or Find call made before this point is lost.
                files.Clear();

                // Writing through InvariantCulture makes dates and numbers passed as format
                // arguments culture-neutral. For example, a CreationTime prints as 02/01/2000
                // 13:23:43. Values that were already turned into strings, such as the culture
                // samples in ReadSysInfo, keep their own culture.
                sysInfoWriter = new StringWriter(CultureInfo.InvariantCulture);
                eventLogWriter = new StringWriter(CultureInfo.InvariantCulture);
                firewallWriter = new StringWriter(CultureInfo.InvariantCulture);
                registryWriter = new StringWriter(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to perform the initialization method.", ex);
            }
        }

        /// <summary>
        /// Builds the file list in a fixed order: the four report files, data-folder text files,
        /// matching temp-folder logs, user-profile logs, the SQL setup file in the application
        /// folder, debug files, installer logs, SQL setup logs and the device service log.
        /// Everything sits in one try block, so the first exception, usually a missing folder
        /// passed to Directory.GetFiles, ends the search and keeps only what was added before it.
        /// </summary>
        public void FindLogFiles()
        {
            _logger.Info(String.Empty);

            try
            {
                var fileName = String.Empty;

                // None of the patterns is anchored, so IsMatch succeeds on a match anywhere in the
                // name. NT_AC_LOG_3-14.txt matches, and so does old_NT_AC_LOG_3-14.txt.bak.
                // IgnoreCase also lets nt_ac_log_3-14.TXT match.
                var regexNac = new Regex(@"NT_AC_LOG_\d+-\d+\.txt", RegexOptions.IgnoreCase);
                var regexExclusionTool = new Regex(@"TNETExclusionUpdateTool\d+-\d+\.txt", RegexOptions.IgnoreCase);
                var regexOfflineUpdate = new Regex(@"Net2OfflineUpdate_\d+-\d+\.txt", RegexOptions.IgnoreCase);
                var regexMailLog = new Regex(@"Net2MailFailures\.txt", RegexOptions.IgnoreCase);
                var regexPxClusterSetup = new Regex(@"PxClusterHelper_\d+-\d+\.txt", RegexOptions.IgnoreCase);
                // The dots in this pattern are unescaped and match any character, so
                // PxCommDebug.txt and PxCommDebug_2.txt both match.
                var regexCommDebug = new Regex(@"PxCommDebug.*.txt", RegexOptions.IgnoreCase);
                var regexsqlInstallEngine = new Regex(@"sql_server\d+_esql_engineinstall.txt", RegexOptions.IgnoreCase);
                var regexsqlUpgradeList = new Regex(@"sql_server\d+_esql_upgradelist_\w+\.txt", RegexOptions.IgnoreCase);
                var regexsqlUpgrade = new Regex(@"sql_server\d+_esql_Setup_\w+\.log", RegexOptions.IgnoreCase);
                var regexsqlInstall = new Regex(@"sql_server\d+_esql_Install_\w+\.log", RegexOptions.IgnoreCase);
                var regexChromeInstall = new Regex(@"ChromeInstall\w+\.log", RegexOptions.IgnoreCase);
                var regexSetupFramework = new Regex(@"SetupFramework\.txt", RegexOptions.IgnoreCase);
                var regexSqlSetup = new Regex(@"SqlSetup\.txt", RegexOptions.IgnoreCase);

                // The four report files are listed only if they already exist, so the Create
                // methods must run before this call. CreateRegistryFile writes no file on a
                // workstation install, so no .reg file is listed then.
                AddToList(eventLogFileName);
                AddToList(registryFileName);
                AddToList(sysInfoFileName);
                AddToList(firewallFileName);

                // Only .txt files directly in the data folder are added here; its subfolders are
                // not searched at this step.
                if (!String.IsNullOrEmpty(dataPath))
                {
                    foreach (var file in Directory.GetFiles(dataPath, @"*.txt"))
                    {
                        AddToList(file);
                    }
                }

                // Each temp-folder file is tested against the patterns and exact names in turn.
                // The first hit adds the file and skips the remaining tests, so a file is added
                // once even if several patterns fit. Exact names use an ordinal, case-insensitive
                // comparison, so ErrorLog.1 matches but ERRORLOG.7 matches nothing.
                foreach (var logFile in Directory.GetFiles(tempPath))
                {
                    fileName = Path.GetFileName(logFile);

                    if (regexNac.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (regexExclusionTool.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (regexOfflineUpdate.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (regexMailLog.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (regexPxClusterSetup.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"ERRORLOG", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"ERRORLOG.1", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"ERRORLOG.2", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"ERRORLOG.3", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"ERRORLOG.4", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"ERRORLOG.5", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"ERRORLOG.6", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"errorlog.txt", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"ZallerenUpdater.log", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (regexsqlInstallEngine.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (regexsqlUpgradeList.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (regexsqlUpgrade.IsMatch(fileName) || regexsqlInstall.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (regexChromeInstall.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"SUHInfo.txt", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"SUHLog.txt", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                    else if (regexSetupFramework.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (regexSqlSetup.IsMatch(fileName))
                    {
                        AddToList(logFile);
                    }
                    else if (String.Compare(fileName, @"SDKLog.txt", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(logFile);
                    }
                }

                // Reads the process-level USERPROFILE variable; if that is unset the path is null,
                // GetFiles throws, and every later step of the search is skipped.
                foreach (var file in Directory.GetFiles(Environment.GetEnvironmentVariable(@"USERPROFILE", EnvironmentVariableTarget.Process), @"*.txt"))
                {
                    fileName = Path.GetFileName(file);

                    // Only .txt files at the top of the profile folder are tested, so the two .log
                    // SQL patterns used on the temp folder are never applied here.
                    if (regexCommDebug.IsMatch(fileName))
                    {
                        AddToList(file);
                    }
                    else if (regexsqlInstallEngine.IsMatch(fileName))
                    {
                        AddToList(file);
                    }
                    else if (regexsqlUpgradeList.IsMatch(fileName))
                    {
                        AddToList(file);
                    }
                    else if (String.Compare(fileName, @"PxDiagLog.txt", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddToList(file);
                    }
                }

                // Directory.GetFiles throws when the application folder is missing. That ends the
                // search before the debug, installer, SQL and device-log steps.
                foreach (var file in Directory.GetFiles(appPath))
                {
                    fileName = Path.GetFileName(file);

                    if (regexSqlSetup.IsMatch(fileName))
                    {
                        AddToList(file);
                    }
                }

                if (!String.IsNullOrEmpty(dataPath))
                {
                    // Debug Version
                    AddToList(Path.Combine(dataPath, @"Debug Version\ConnectionMonitor.txt"));

                    // ConnectionMonitor.txt is added only if present, but the Upload folder must
                    // exist, or GetFiles throws and the remaining steps are skipped.
                    foreach (var file in Directory.GetFiles(Path.Combine(dataPath, @"DebugData\Upload"), @"PxDebug*.txt"))
                    {
                        AddToList(file);
                    }
                }

                // The NetVersion value names the key under SOFTWARE that holds the install folder
                // and the SQL settings, as ReadSqlConfiguration reads it.
                var net2Version = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"SOFTWARE\Zalleren\Net2", @"NetVersion");
                var net2Path = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"SOFTWARE\" + net2Version + @"\Net2", @"InstallDir");

                if (!String.IsNullOrEmpty(net2Path))
                {
                    // Only .log files directly in the Installed Files folder under the recorded
                    // install directory are added.
                    foreach (var file in Directory.GetFiles(Path.Combine(net2Path, @"Installed Files"), @"*.log"))
                    {
                        AddToList(file);
                    }
                }

                // SQL setup logs are gathered only on a server install with includeSqlLogs set.
                if (!workstationInstall)
                {
                    if (includeSqlLogs)
                    {
                        var sqlName = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"SOFTWARE\" + net2Version + @"\Net2", @"SqlInstance");
                        // SqlInstance is parsed as a version number. 10.50 gives Major 10 and
                        // selects the 100 folder, 15.0 selects 150, and 9.0 selects 90; any other
                        // major adds nothing. Text that Version cannot parse, such as a bare 10,
                        // throws, and the outer catch then ends the search before the device
                        // service log is added.
                        var sqlVersion = string.IsNullOrEmpty(sqlName) ? new Version(@"0.0") : new Version(sqlName);
                        var sqlLogPath = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"SOFTWARE\" + net2Version + @"\Net2", @"SqlLogLocationPath");

                        if (string.IsNullOrEmpty(sqlName))
                        {
                            sqlLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Microsoft SQL Server");
                        }

                        // Under the 90 folder the .log files sit directly in the Log folder. Under
                        // 100 and 150 they sit in per-run subfolders, which the loops below walk.
                        if (sqlVersion.Major == 9)
                        {
                            AddToList(Path.Combine(sqlLogPath, "90\\Setup Bootstrap\\Log\\Summary.txt"));

                            foreach (var file in Directory.GetFiles(Path.Combine(sqlLogPath, @"90\Setup Bootstrap\Log"), @"*.log"))
                            {
                                AddToList(file);
                            }
                        }
                        if (sqlVersion.Major == 10)
                        {
                            AddToList(Path.Combine(sqlLogPath, @"100\Setup Bootstrap\Log\Summary.txt"));

                            // Only subfolders whose names begin with 2 are visited. Each one
                            // contributes its .log files plus ConfigurationFile.ini, Detail.txt
                            // and Summary.txt, each only if present.
                            foreach (var folder in Directory.GetDirectories(Path.Combine(sqlLogPath, @"100\Setup Bootstrap\Log"), @"2*"))
                            {
                                foreach (var file in Directory.GetFiles(folder, "*.log"))
                                {
                                    AddToList(file);
                                }

                                AddToList(Path.Combine(folder, @"ConfigurationFile.ini"));
                                AddToList(Path.Combine(folder, @"Detail.txt"));
                                AddToList(Path.Combine(folder, @"Summary.txt"));
                            }
                        }
                        if (sqlVersion.Major == 15)
                        {
                            AddToList(Path.Combine(sqlLogPath, @"150\Setup Bootstrap\Log\Summary.txt"));

                            foreach (var folder in Directory.GetDirectories(Path.Combine(sqlLogPath, @"150\Setup Bootstrap\Log"), @"2*"))
                            {
                                foreach (var file in Directory.GetFiles(folder, "*.log"))
                                {
                                    AddToList(file);
                                }

                                AddToList(Path.Combine(folder, @"ConfigurationFile.ini"));
                                AddToList(Path.Combine(folder, @"Detail.txt"));
                                AddToList(Path.Combine(folder, @"Summary.txt"));
                            }
                        }
                    }
                }

                if (!String.IsNullOrEmpty(dataPath))
                {
                    // DeviceIq Service interface logs
                    AddToList(Path.Combine(dataPath, @"DevIQ\DevIQ-Services.log"));
                }

                AddToList(Path.Combine(mainPath, @"Uploaded Files"));
                // This is a fixed path under the 64-bit Program Files and does not depend on
                // sqlLogPath or includeSqlLogs. Like every entry, it is added only if the file
                // exists.
                AddToList(@"C:\Program Files\Microsoft SQL Server\100\Setup Bootstrap\Log\Summary.txt");
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to locate the log files.", ex);
            }
        }

        /// <summary>
        /// Adds the database's backup, data and log files, each only if it exists, and only when
        /// includeDatabase is set. There is no try block here, so a null dataPath makes
        /// Path.Combine throw to the caller.
        /// </summary>
        public void FindDatabaseFiles()
        {
            _logger.Info(String.Empty);

            if (includeDatabase)
            {
                AddToList(Path.Combine(dataPath, @"Net2.bak"));
                AddToList(Path.Combine(dataPath, @"Net2Log.bak"));
                AddToList(Path.Combine(dataPath, @"Net2.mdf"));
                AddToList(Path.Combine(dataPath, @"Net2.ldf"));
            }
        }

        /// <summary>
        /// Appends a banner with the collector's file version to the system-info writer, then
        /// copies the writer's whole text to the temp file. The banner therefore lands after
        /// everything the Read methods wrote before this call. An existing file is deleted first,
        /// and File.CreateText writes UTF-8.
        /// </summary>
        public void CreateSysInfoFile()
        {
            _logger.Info(String.Empty);

            try
            {
                if (File.Exists(sysInfoFileName))
                {
                    File.Delete(sysInfoFileName);
                }

                // This is the FileVersion of the running assembly's file. It is null when the file
                // has no version resource, and the banner then shows an empty version after the v.
                var AssemblyVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

                WriteTitle(sysInfoWriter, String.Format(CultureInfo.InvariantCulture, @"Log Collector v{0}", AssemblyVersion));

                using (var sw = File.CreateText(sysInfoFileName))
                {
                    // You should not have to flush the StringBuilder as
                    // it has no buffer just a big string
                    sw.Write(sysInfoWriter.ToString());
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to create the system information file.", ex);
            }
        }

        /// <summary>
        /// Uses the same steps as CreateSysInfoFile on the event-log writer. The title lands below
        /// whatever ReadEventLog has already added, so ReadEventLog must run first for its entries
        /// to reach the file.
        /// </summary>
        public void CreateEventLogFile()
        {
            _logger.Info(String.Empty);

            try
            {
                if (File.Exists(eventLogFileName))
                {
                    File.Delete(eventLogFileName);
                }

                WriteTitle(eventLogWriter, @"EVENT LOG");

                using (var sw = File.CreateText(eventLogFileName))
                {
                    // You should not have to flush the StringBuilder as
                    // it has no buffer just a big string
                    sw.Write(eventLogWriter.ToString());
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to create the event log file.", ex);
            }
        }

        /// <summary>
        /// Copies the firewall writer's text, ending with a title, to the firewall temp file.
        /// ReadFirewallConfiguration must run first for the netsh output to be included.
        /// </summary>
        public void CreateFirewallFile()
        {
            _logger.Info(String.Empty);

            try
            {
                if (File.Exists(firewallFileName))
                {
                    File.Delete(firewallFileName);
                }

                WriteTitle(firewallWriter, @"FIREWALL CONFIGURATION");

                using (var fw = File.CreateText(firewallFileName))
                {
                    // You should not have to flush the StringBuilder as
                    // it has no buffer just a big string
                    fw.Write(firewallWriter.ToString());
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to create the event log file.", ex);
            }
        }

        /// <summary>
        /// Writes a .reg file made of the header line that regedit expects, a blank line, and the
        /// export text that ReadRegistryConfiguration put in registryWriter. Encoding.Unicode
        /// writes UTF-16 with a byte-order mark, the encoding that version 5.00 header goes with.
        /// On a workstation install the old file is deleted and nothing replaces it.
        /// </summary>
        public void CreateRegistryFile()
        {
            _logger.Info(String.Empty);

            try
            {
                if (File.Exists(registryFileName))
                {
                    File.Delete(registryFileName);
                }

                if (!workstationInstall)
                {
                    using (var fw = new StreamWriter(registryFileName, false, Encoding.Unicode))
                    {
                        fw.WriteLine("Windows Registry Editor Version 5.00");
                        fw.WriteLine();

                        // You should not have to flush the StringBuilder as
                        // it has no buffer just a big string
                        fw.Write(registryWriter.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to create the registry file.", ex);
            }
        }

        /// <summary>
        /// Writes the main system report in sections: product, OS, memory, processor, .NET,
        /// culture, region, time, environment variables, disks and ipconfig. It calls ReadNet2Info
        /// itself, so calling both writes the product section twice. All sections share one try
        /// block, so an exception ends the sections after it.
        /// </summary>
        public void ReadSysInfo()
        {
            _logger.Info(String.Empty);

            try
            {
                #region SYSTEM INFORMATION
                // Argument {1}, the machine name, comes first and the time second. The result
                // looks like "SYSTEM INFORMATION for HOST01 02/01/2000 13:23:43", using the
                // invariant G pattern.
                WriteTitle(sysInfoWriter, string.Format(CultureInfo.InvariantCulture, @"SYSTEM INFORMATION for {1} {0}", DateTime.Now.ToString(@"G", CultureInfo.InvariantCulture), Environment.MachineName.ToUpper(CultureInfo.InvariantCulture)));
                #endregion

                #region NET2 INFORMATION
                ReadNet2Info();
                #endregion

                #region OPERATING SYSTEM
                var lpSystemInfo = new UnsafeNativeMethods.SYSTEM_INFO();
                var ver = Environment.OSVersion.Version;

                // GetNativeSystemInfo reports the real processor architecture even for a 32-bit
                // process on 64-bit Windows; GetSystemInfo is used only for versions before 5. The
                // same structure feeds the OS name and the processor count.
                if (ver.Major >= 5)
                {
                    UnsafeNativeMethods.GetNativeSystemInfo(ref lpSystemInfo);
                }
                else
                {
                    UnsafeNativeMethods.GetSystemInfo(ref lpSystemInfo);
                }

                WriteOperatingSystemInformation(sysInfoWriter, ver, lpSystemInfo);
                #endregion

                #region MEMORY STATUS
                WriteMemoryInformation(sysInfoWriter);
                #endregion

                #region PROCESSORS
                WriteProcessorInformation(sysInfoWriter, lpSystemInfo);
                #endregion

                #region Microsoft.Net Information
                // This is the version of the full .NET Framework 4.x install, taken from the
                // Setup\NDP key. Only that family is reported.
                var version = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", @"Version");
                sysInfoWriter.WriteLine(@"Microsoft.Net Version: {0}", version);
                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
                #endregion

                #region CULTURE INFORMATION
                WriteTitle(sysInfoWriter, @"CULTURE INFORMATION");
                sysInfoWriter.WriteLine(@"ICU Current UI Culture: {1} ({0})", CultureInfo.CurrentUICulture.DisplayName, CultureInfo.CurrentUICulture.EnglishName);
                sysInfoWriter.WriteLine(@"ICU User Culture: {1} ({0})", CultureInfo.CurrentCulture.DisplayName, CultureInfo.CurrentCulture.EnglishName);
                sysInfoWriter.WriteLine(@"ICU User Interface: {1} ({0})", CultureInfo.InstalledUICulture.DisplayName, CultureInfo.InstalledUICulture.EnglishName);
                #endregion

                #region CULTURE SETTINGS
                // The sample date is 1 February, so day and month differ and the output shows
                // their order: en-GB gives 01/02/2000 and en-US gives 2/1/2000. The sample time
                // 13:23:43 shows 12-hour against 24-hour clocks, for example 1:23 PM against
                // 13:23.
                sysInfoWriter.WriteLine(@"Short Date Format: {0}", new DateTime(2000, 2, 1).ToString(@"d", CultureInfo.CurrentCulture));
                sysInfoWriter.WriteLine(@"Long Date Format: {0}", new DateTime(2000, 2, 1).ToString(@"D", CultureInfo.CurrentCulture));
                sysInfoWriter.WriteLine(@"Month Day Format: {0}", new DateTime(2000, 2, 1).ToString(@"M", CultureInfo.CurrentCulture));
                sysInfoWriter.WriteLine(@"Short Time Format: {0}", new DateTime(2000, 2, 1, 13, 23, 43).ToString(@"t", CultureInfo.CurrentCulture));
                sysInfoWriter.WriteLine(@"Long Time Format: {0}", new DateTime(2000, 2, 1, 13, 23, 43).ToString(@"T", CultureInfo.CurrentCulture));

                // With N, en-US shows 1,234,567.89 and de-DE shows 1.234.567,89. C adds the
                // culture's currency symbol and placement.
                var sampleNumber = 1234567.891;
                sysInfoWriter.WriteLine(@"Number Format: {0}", sampleNumber.ToString(@"N", CultureInfo.CurrentCulture));
                sysInfoWriter.WriteLine(@"Currency Format: {0}", sampleNumber.ToString(@"C", CultureInfo.CurrentCulture));
                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
                #endregion

                #region REGION INFORMATION
                WriteTitle(sysInfoWriter, @"REGION INFORMATION");
                sysInfoWriter.WriteLine(@"License Exempt Region: {0}", Zalleren.Net2.Utils.Licencing.IsExemptRegion());

                // GetUserGeoID with the nation class returns the user's region as a numeric geo
                // ID. It is written in decimal and in hex, and the three lines below query
                // friendly names for that ID.
                var userId = UnsafeNativeMethods.GetUserGeoID(UnsafeNativeMethods.GEOCLASS_NATION);
                sysInfoWriter.WriteLine(@"Current Region: {0} ({1})", userId.ToString(), userId.ToString(@"X"));

                sysInfoWriter.WriteLine(@"Geo Friendly Name Type 0x00000001: {0}", GetGeoFriendlyName(userId, UnsafeNativeMethods.GEOFRIENDLYNAME));
                sysInfoWriter.WriteLine(@"Geo Friendly Name Type 0x80000000: {0}", GetGeoFriendlyName(userId, 4));
                sysInfoWriter.WriteLine(@"Geo Friendly Name Type 0x80000002: {0}", GetGeoFriendlyName(userId, 5));
                // RegionInfo.CurrentRegion follows the current culture, so it can differ from the
                // Windows geo setting written above.
                sysInfoWriter.WriteLine(@"ICU Region ID: {0} ({1})", RegionInfo.CurrentRegion.GeoId.ToString(), RegionInfo.CurrentRegion.GeoId.ToString(@"X"));
                #endregion

                #region ICU REGION INFORMATION
                sysInfoWriter.WriteLine(@"ICU Region English Name: {0}", RegionInfo.CurrentRegion.EnglishName);
                sysInfoWriter.WriteLine(@"ICU Region Display Name: {0}", RegionInfo.CurrentRegion.DisplayName);
                sysInfoWriter.WriteLine(@"ICU Region Native Name: {0}", RegionInfo.CurrentRegion.NativeName);
                sysInfoWriter.WriteLine(@"ICU Region Two Letter ISO: {0}", RegionInfo.CurrentRegion.TwoLetterISORegionName);
                sysInfoWriter.WriteLine(@"ICU Region Three Letter ISO: {0}", RegionInfo.CurrentRegion.ThreeLetterISORegionName);
                sysInfoWriter.WriteLine(@"ICU Region Three Letter Windows: {0}", RegionInfo.CurrentRegion.ThreeLetterWindowsRegionName);
                #endregion

                #region TIME INFORMATION
                // GetUtcOffset for the current moment includes any daylight-saving shift in
                // effect; for example, a zone at UTC+0 with DST shows 01:00:00 in summer.
                sysInfoWriter.WriteLine(@"UTC Offset: {0}", TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString());
                sysInfoWriter.WriteLine(@"DST: {0}", TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now).ToString());
                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
                #endregion

                #region ENVIRONMENT VARIABLES
                WriteTitle(sysInfoWriter, @"Environment Variables (User)");
                // Each scope is listed in the order the returned dictionary gives, which is not
                // sorted.
                foreach (DictionaryEntry de in Environment.GetEnvironmentVariables(EnvironmentVariableTarget.User))
                {
                    sysInfoWriter.WriteLine(@"{0} = {1}", de.Key, de.Value);
                }
                sysInfoWriter.WriteLine();

                WriteTitle(sysInfoWriter, @"Environment Variables (System)");
                foreach (DictionaryEntry de in Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Machine))
                {
                    sysInfoWriter.WriteLine(@"{0} = {1}", de.Key, de.Value);
                }
                sysInfoWriter.WriteLine();

                WriteTitle(sysInfoWriter, @"Environment Variables (Process)");
                foreach (DictionaryEntry de in Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Process))
                {
                    sysInfoWriter.WriteLine(@"{0} = {1}", de.Key, de.Value);
                }
                sysInfoWriter.WriteLine();
                #endregion

                #region HARD DISK INFORMATION
                WriteTitle(sysInfoWriter, @"HARD DISK INFORMATION");
                foreach (var di in DriveInfo.GetDrives())
                {
                    // TotalSize and AvailableFreeSpace throw for a drive that is not ready, such
                    // as an empty optical drive, so such drives get only name and type.
                    if (di.IsReady)
                    {
                        sysInfoWriter.WriteLine(@"{0} {1}, Size = {2} bytes, Free Space = {3}", di.Name, di.DriveType.ToString(), FormatFileSize(di.TotalSize), FormatFileSize(di.AvailableFreeSpace));
                    }
                    else
                    {
                        sysInfoWriter.WriteLine(@"{0}, {1}", di.Name, di.DriveType.ToString());
                    }
                }
                sysInfoWriter.WriteLine();
                #endregion

                #region NETWORK CONFIGURATION
                WriteTitle(sysInfoWriter, @"NETWORK INFORMATION");
                // RunCommand appends ipconfig's output directly under the title. A missing
                // executable throws and ends ReadSysInfo's remaining steps.
                RunCommand(sysInfoWriter, @"Ipconfig.exe", @"/all");
                #endregion

                #region End Of Document    
                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
                #endregion
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the system information.", ex);
            }
        }

        /// <summary>
        /// Reads the site name and version from the install's registry root, then writes the
        /// product line, product key and per-application licence flags to the system report. The
        /// Lite and Pro product types get their own prefix and any other type gets the plain one,
        /// so a Pro product with Version 6.6 gives the Pro prefix followed by 6.6.
        /// </summary>
        public void ReadNet2Info()
        {
            _logger.Info(String.Empty);

            try
            {
                // This literal is the same path as RegistryRoot, so both reads use the same key as
                // the constructor.
                siteName = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"SOFTWARE\Zalleren Access", @"SecondaryServer");

                Version = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"SOFTWARE\Zalleren Access", @"Version");
                var NetProductType = Zalleren.Net2.Utils.Licencing.GetProductType();

                if (NetProductType == Zalleren.Net2.Utils.Licencing.ProductType.Net2Lite)
                {
                    versionString = string.Format(CultureInfo.InvariantCulture, @"Net2 Lite {0}", Version);
                }
                else if (NetProductType == Zalleren.Net2.Utils.Licencing.ProductType.Net2Pro)
                {
                    versionString = string.Format(CultureInfo.InvariantCulture, @"Net2 Pro {0}", Version);
                }
                else
                {
                    versionString = string.Format(CultureInfo.InvariantCulture, @"Net2 {0}", Version);
                }

                sysInfoWriter.WriteLine(versionString);
                sysInfoWriter.WriteLine(@"Product Key: {0}", Zalleren.Net2.Utils.Licencing.GetProductKey());
                sysInfoWriter.WriteLine(@"ZkAccess is licenced: {0}", Zalleren.Net2.Utils.Licencing.IsApplicationLicenced(@"Net2.exe"));
                sysInfoWriter.WriteLine(@"ZkAccess is are licenced: {0}", Zalleren.Net2.Utils.Licencing.IsApplicationLicenced(@"Net2.exe"));
                sysInfoWriter.WriteLine(@"Alarm Monitor is licenced: {0}", Zalleren.Net2.Utils.Licencing.IsApplicationLicenced(@"AlarmMonitor.exe"));
                sysInfoWriter.WriteLine(@"Server Watcher is licenced: {0}", Zalleren.Net2.Utils.Licencing.IsApplicationLicenced(@"Net2Server.exe"));
                sysInfoWriter.WriteLine(@"Remote HTTP Server is licenced: {0}", Zalleren.Net2.Utils.Licencing.IsApplicationLicenced(@"WebAccessStandalone.exe"));
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the Net2 information.", ex);
            }
        }

        /// <summary>
        /// Reports creation date and version information for a fixed list of file names, looked up
        /// only in the Windows system folder. Each name produces either a detail line or "Not
        /// Found". The region names only group the list; every name goes through the same check.
        /// </summary>
        public void ReadSystemFiles()
        {
            _logger.Info(String.Empty);

            try
            {
                var filesInfo = new ArrayList();

                #region AUTHORIZATION FILES LIST
                filesInfo.Add(@"oleaut32.dll");
                filesInfo.Add(@"ole32.dll");
                filesInfo.Add(@"kernel32.dll");
                filesInfo.Add(@"advapi32.dll");
                #endregion

                #region NT SERVICE FILES LIST
                filesInfo.Add(@"ciodbc.dll");
                filesInfo.Add(@"certcli.dll");
                filesInfo.Add(@"dao2535.dll");
                #endregion

                #region ZK FILES LIST
                filesInfo.Add(@"adoint.dll");
                filesInfo.Add(@"expat.exe");
                filesInfo.Add(@"gdiplus.dll");
                filesInfo.Add(@"gpsvc.dll");
                filesInfo.Add(@"lib_mysql.dll");
                filesInfo.Add(@"libmysql.dll");
                #endregion

                #region ICU FILES LIST
                filesInfo.Add(@"gpapi.dll");
                filesInfo.Add(@"gpkcsp.dll");
                filesInfo.Add(@"gpkrr.dll");
                filesInfo.Add(@"IanaLib.dll");
                #endregion

                #region OFFICE FILES LIST
                filesInfo.Add(@"jet40.dll");
                filesInfo.Add(@"msado15.dll");
                filesInfo.Add(@"msador15.dll");
                filesInfo.Add(@"msajet40.dll");
                #endregion

                #region P2F FILES LIST
                filesInfo.Add(@"gppcrypt.dll");
                filesInfo.Add(@"gppkcs7.dll");
                filesInfo.Add(@"gppkey.dll");
                filesInfo.Add(@"vbajet32.dll");
                #endregion

                #region SQL FILES LIST
                filesInfo.Add(@"rpcns4.dll");
                filesInfo.Add(@"regsvr32.exe");
                filesInfo.Add(@"rpcrt4.dll");
                filesInfo.Add(@"scrptadm.dll");
                filesInfo.Add(@"sqlsac.dll");
                filesInfo.Add(@"sqlsqm.dll");
                #endregion

                #region ZALLEREN FILES LIST
                filesInfo.Add(@"qt_ac.dll");
                filesInfo.Add(@"pxmvid.dll");
                filesInfo.Add(@"pxmvid64.dll");
                #endregion

                #region UTILITIES FILES LIST
                filesInfo.Add(@"dbghelp.dll");
                filesInfo.Add(@"regedt32.exe");
                filesInfo.Add(@"sqldiag.exe");
                filesInfo.Add(@"feclient.exe");
                filesInfo.Add(@"feclientclean.exe");
                #endregion

                WriteTitle(sysInfoWriter, @"SYSTEM FILE INFORMATION");

                sysInfoWriter.WriteLine(@"{0,-30}{1,-25}{2,-20}{3}", @"File Name", @"Created", @"Product Version", @"File Version");

                // For a 32-bit process on 64-bit Windows, file system redirection maps this
                // System32 path to SysWOW64, so which copies are reported depends on the process
                // bitness.
                var sysFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);

                foreach (string filename in filesInfo)
                {
                    var fi = new FileInfo(Path.Combine(sysFolder, filename));

                    if (fi.Exists)
                    {
                        var fvi = FileVersionInfo.GetVersionInfo(fi.FullName);

                        // CreationTime is formatted through the writer's invariant culture.
                        // Product and file versions come from the version resource and print empty
                        // when it has none.
                        sysInfoWriter.WriteLine(@"{0} created on {1} product version {2} file version {3}", fi.Name, fi.CreationTime, fvi.ProductVersion, fvi.FileVersion);
                    }
                    else
                    {
                        sysInfoWriter.WriteLine(@"{0} Not Found", fi.Name);
                    }
                }

                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the Windows operating system files.", ex);
            }
        }

        /// <summary>
        /// Writes one line per file directly in the application folder, giving the assembly version
        /// for managed files and the resource product version for everything else.
        /// </summary>
        public void ReadApplicationFiles()
        {
            _logger.Info(String.Empty);

            try
            {
                WriteTitle(sysInfoWriter, @"APPLICATION FILE INFORMATION (Location: """ + appPath + @""")");

                if (Directory.Exists(appPath))
                {
                    sysInfoWriter.WriteLine(@"{0,-30}{1,10} {2,8} {3,10}", @"EXE/DLL Name", @"Created", @"Ver:", @"File:");

                    foreach (var file in Directory.GetFiles(appPath))
                    {
                        var fi = new FileInfo(file);
                        var versionInfo = FileVersionInfo.GetVersionInfo(file);
                        string fileVersion;

                        try
                        {
                            // GetAssemblyName throws BadImageFormatException for files that are
                            // not .NET assemblies, such as native DLLs or text files, and the
                            // resource product version is used instead. Any other exception type
                            // ends the listing through the outer catch.
                            fileVersion = AssemblyName.GetAssemblyName(file).Version.ToString();
                        }
                        catch (BadImageFormatException)
                        {
                            fileVersion = versionInfo.ProductVersion;
                        }

                        // {1,10:d} writes the short date in the invariant culture, for example
                        // 02/01/2000, right-aligned in 10 characters.
                        sysInfoWriter.WriteLine(@"{0,-30}{1,10:d} {2,8} {3,10}", fi.Name, fi.CreationTime, fileVersion, versionInfo.FileVersion);
                    }
                }
                else
                {
                    sysInfoWriter.WriteLine(@"Application folder not found.");
                }

                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the application files.", ex);
            }
        }

        /// <summary>
        /// Writes a title naming the data folder, then either the recursive listing or "Data folder
        /// not found". An empty dataPath makes Directory.Exists false, so only the title and that
        /// notice are written.
        /// </summary>
        public void ReadDatabaseFiles()
        {
            _logger.Info(String.Empty);

            try
            {
                WriteTitle(sysInfoWriter, @"DATABASE DIRECTORY INFORMATION (Location: """ + dataPath + @""")");

                if (Directory.Exists(dataPath))
                {
                    GetDatabaseFileInfo(dataPath);
                }
                else
                {
                    sysInfoWriter.WriteLine(@"Data folder not found.");
                }

                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the database files.", ex);
            }
        }

        /// <summary>
        /// Writes a subtitle for the folder, one line per file in it, then recurses into
        /// subfolders. The catch is per call, so a failure inside one subfolder is logged and the
        /// parent goes on with its next subfolder.
        /// </summary>
        private void GetDatabaseFileInfo(String path)
        {
            _logger.Info(path);

            try
            {
                WriteSubTitle(sysInfoWriter, path);

                // write the file informations as files may be different
                foreach (var file in Directory.GetFiles(path))
                {
                    var fi = new FileInfo(file);

                    sysInfoWriter.WriteLine(@"{0} created on {1} size {2}", fi.Name, fi.CreationTime, FormatFileSize(fi.Length));
                }

                // recursive call incase there are other folders
                foreach (var dir in Directory.GetDirectories(path))
                {
                    // A subfolder with no files directly in it is skipped along with everything
                    // below it, so files that sit only in deeper folders are not listed. An access
                    // error in this GetFiles call falls to this level's catch and ends the
                    // parent's loop.
                    if (Directory.GetFiles(dir).Length <= 0)
                        continue;

                    GetDatabaseFileInfo(dir);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to get the database file information.", ex);
            }
        }

        /// <summary>
        /// Does for the app-data folder what ReadDatabaseFiles does for the data folder, with the
        /// same title, notice and blank lines.
        /// </summary>
        public void ReadApplicationDataFiles()
        {
            _logger.Info(String.Empty);

            try
            {
                WriteTitle(sysInfoWriter, @"COMMON APP DATA FILE INFORMATION (Location: """ + appDataPath + @""")");

                if (Directory.Exists(appDataPath))
                {
                    GetApplicationDataFileInfo(appDataPath);
                }
                else
                {
                    sysInfoWriter.WriteLine(@"Application data folder not found.");
                }

                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the application data files.", ex);
            }
        }

        /// <summary>
        /// Walks folders the same way as GetDatabaseFileInfo, with the same skip rule and per-call
        /// catch, but prints rows in fixed-width columns with the short date.
        /// </summary>
        private void GetApplicationDataFileInfo(String path)
        {
            _logger.Info(path);

            try
            {
                WriteSubTitle(sysInfoWriter, path);

                // write the file informations as files may be different
                foreach (var file in Directory.GetFiles(path))
                {
                    var fi = new FileInfo(file);

                    sysInfoWriter.WriteLine(@"{0,-30}{1,10:d} {2,12}", fi.Name, fi.CreationTime, FormatFileSize(fi.Length));
                }

                // recursive call incase there are other folders
                foreach (var dir in Directory.GetDirectories(path))
                {
                    if (Directory.GetFiles(dir).Length <= 0)
                        continue;

                    GetApplicationDataFileInfo(dir);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to get the application data file information.", ex);
            }
        }

        /// <summary>
        /// Lists installed programs from the Uninstall registry key, sorted by display name. A
        /// program is kept only when SystemComponent is 0, DisplayName is non-empty and the key's
        /// default value is empty; duplicates by name are logged and dropped. The finally block
        /// adds the closing blank lines even after a failure.
        /// </summary>
        public void ReadInstalledPrograms()
        {
            _logger.Info(String.Empty);

            try
            {
                WriteTitle(sysInfoWriter, @"INSTALLED PROGRAMS");

                var installedPrograms = new SortedList<String, String>();
                // A 32-bit process reads the WOW6432Node view of this key, so the list depends on
                // process bitness. OpenSubKey returns null for a missing key, the next call then
                // throws, and the catch logs it.
                var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");

                sysInfoWriter.WriteLine(@"{0,-100} {1,20} {2,20}", @"Name", @"Version", @"Installation Date");

                var keyNames = key.GetSubKeyNames();
                for (var i = 0; i < keyNames.Length; i++)
                {
                    var name = keyNames[i];
                    var subKey = key.OpenSubKey(name);
                    var displayName = (string)subKey.GetValue(@"DisplayName");
                    var displayVersion = (string)subKey.GetValue(@"DisplayVersion");
                    var installDate = (string)subKey.GetValue(@"InstallDate");
                    var keyExecutable = (string)subKey.GetValue(null);
                    // GetValue with a default of 0 covers a missing SystemComponent. A value
                    // stored as another type makes the cast throw, which ends the whole listing.
                    var systemComponent = (int)subKey.GetValue(@"SystemComponent", 0);

                    if (systemComponent == 0)
                    {
                        if (!String.IsNullOrEmpty(displayName))
                        {
                            if (String.IsNullOrEmpty(keyExecutable))
                            {
                                if (!installedPrograms.ContainsKey(displayName))
                                {
                                    // The value joins version and install date with a space, and
                                    // missing parts become empty, so version 1.2.0 with no
                                    // InstallDate gives "1.2.0 ".
                                    installedPrograms.Add(displayName, String.Format(CultureInfo.InvariantCulture, @"{0} {1}", displayVersion, installDate));
                                }
                                else
                                {
                                    _logger.InfoFormat(@"Skipped the product with subkey {0} and name {1} because it already exists in the list", name, displayName);
                                }

                                continue;
                            }
                        }
                    }

                    // Every entry that was not added reaches this line, including those skipped
                    // because the key's default value is set, so the logged reason is the same in
                    // all these cases.
                    if (!String.IsNullOrEmpty(displayName))
                    {
                        _logger.InfoFormat(@"Skipped the product with name {0} because it is a system component", displayName);
                    }
                }

                // SortedList orders by display name with the default string comparer, so the
                // output is alphabetical regardless of subkey order.
                foreach (var entry in installedPrograms)
                {
                    sysInfoWriter.WriteLine(@"{0,-100} {1,20}", entry.Key, entry.Value);
                }

                // {0,3} pads the count to three characters, so 7 prints as "  7".
                sysInfoWriter.WriteLine(@"{0,3} programs are currently in scope.", installedPrograms.Count);
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the installed program.", ex);
            }
            finally
            {
                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
            }
        }

        /// <summary>
        /// Writes a ping to localhost, the net view listing of network computers, and the location
        /// of the hosts file. Each step is appended to the system report under its own subtitle.
        /// </summary>
        public void ReadNetworkConfiguration()
        {
            _logger.Info(String.Empty);

            try
            {
                WriteTitle(sysInfoWriter, @"Net2 SERVER'S NETWORK CONFIGURATION");

                WriteSubTitle(sysInfoWriter, @"PING");

                // Ten echoes one second apart take about nine seconds, which fits inside
                // RunCommand's 15-second wait.
                RunCommand(sysInfoWriter, @"Ping.exe", @"-n 10 localhost");

                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();

                WriteSubTitle(sysInfoWriter, @"ADDRESSES");

                RunCommand(sysInfoWriter, @"Net.exe", @"view");

                sysInfoWriter.WriteLine();

                WriteSubTitle(sysInfoWriter, @"HOSTS FILE");

                // Only the location of the hosts file is written, built from SystemRoot:
                // C:\Windows gives C:\Windows\system32\drivers\etc\hosts. The file itself is not
                // read.
                var strWinSysLocation = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", @"SystemRoot", String.Empty);

                if (strWinSysLocation.Length > 0)
                {
                    sysInfoWriter.WriteLine(@"Hosts file location: {0}\system32\drivers\etc\hosts", strWinSysLocation);
                }
                else
                {
                    sysInfoWriter.WriteLine(@"Failed to read the hosts file");
                }

                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the network configuration registry keys.", ex);
            }
        }

        /// <summary>
        /// Chooses the netsh syntax by OS version and writes its output to the firewall writer,
        /// which CreateFirewallFile saves.
        /// </summary>
        public void ReadFirewallConfiguration()
        {
            _logger.Info(String.Empty);

            try
            {
                WriteTitle(firewallWriter, @"Net2 SERVER'S FIREWALL CONFIGURATION");

                var ver = Environment.OSVersion.Version;

                // Version 5.1 with build 2600 or later, Windows XP, only has the older netsh
                // firewall context, while 6.x and later use advfirewall. Anything else, including
                // 5.2, gets "Firewall not applicable".
                if (ver.Major == 5 && ver.Minor == 1 && ver.Build >= 2600)
                {
                    firewallWriter.WriteLine();

                    WriteSubTitle(firewallWriter, @"CURRENT PROFILE");

                    RunCommand(firewallWriter, @"netsh.exe", @"firewall show currentprofile verbose = enable");

                    WriteSubTitle(firewallWriter, @"ALL PROFILES");

                    RunCommand(firewallWriter, @"netsh.exe", @"firewall show allprofiles verbose = enable");
                }
                else if (ver.Major >= 6)
                {
                    firewallWriter.WriteLine();

                    WriteSubTitle(firewallWriter, @"FIREWALL RULES");

                    RunCommand(firewallWriter, @"netsh.exe", @"advfirewall firewall show rule name = all verbose");
                }
                else
                {
                    firewallWriter.WriteLine(@"Firewall not applicable");
                }

                firewallWriter.WriteLine();
                firewallWriter.WriteLine();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the firewall configuration.", ex);
            }
        }

        /// <summary>
        /// For each installed printer, writes its default page settings from PrintDocument and its
        /// driver name from WMI. "No printers found" is written when the printer list is empty.
        /// </summary>
        public void ReadPrinterConfiguration()
        {
            _logger.Info(String.Empty);

            try
            {
                WriteTitle(sysInfoWriter, @"Net2 ZkAccess PRINTER CONFIGURATION");

                var bPrintersFound = false;

                foreach (string prnPrinterName in PrinterSettings.InstalledPrinters)
                {
                    bPrintersFound = true;

                    var doc = new PrintDocument();
                    try
                    {
                        doc.PrinterSettings.PrinterName = prnPrinterName;

                        // WQL string literals need backslashes and single quotes escaped, so a
                        // printer named \\srv\lab's becomes \\\\srv\\lab\'s inside the query.
                        var escapedPrinterName = prnPrinterName.Replace(@"\", @"\\").Replace(@"'", @"\'");
                        var strQuery = string.Format(CultureInfo.InvariantCulture, @"SELECT * FROM Win32_Printer WHERE Name='{0}'", escapedPrinterName);

                        try
                        {
                            var mgmtObjSearcher = new ManagementObjectSearcher(strQuery);
                            var mgmtObjCol = mgmtObjSearcher.Get();

                            PropertyDataCollection props = null;
                            // When several objects match, the last one's properties are used. With
                            // no match, props stays null and the driver line says no driver was
                            // found.
                            foreach (ManagementObject mgmtObj in mgmtObjCol)
                            {
                                props = mgmtObj.Properties;
                            }

                            // Any exception in this block, including one from the WMI query,
                            // writes its message into the report in place of the printer's
                            // details, and the loop moves on to the next printer.
                            sysInfoWriter.WriteLine(@" Printer: {0}{1}", doc.PrinterSettings.PrinterName, (doc.PrinterSettings.IsDefaultPrinter ? " (Default)" : string.Empty));
                            sysInfoWriter.WriteLine(@"  Driver: {0}", (props != null ? props[@"DriverName"].Value.ToString() : @"No driver found"));
                            sysInfoWriter.WriteLine(@"  Paper: {0}", doc.PrinterSettings.DefaultPageSettings.PaperSize.Kind.ToString());
                            sysInfoWriter.WriteLine(@"  Width: {0}", doc.PrinterSettings.DefaultPageSettings.PaperSize.Width.ToString(CultureInfo.InvariantCulture));
                            sysInfoWriter.WriteLine(@"  Height: {0}", doc.PrinterSettings.DefaultPageSettings.PaperSize.Height.ToString(CultureInfo.InvariantCulture));
                            sysInfoWriter.WriteLine(@"  Landscape: {0}", doc.PrinterSettings.DefaultPageSettings.Landscape.ToString());
                            sysInfoWriter.WriteLine(@"  Printable Area Top: {0}", doc.PrinterSettings.DefaultPageSettings.PrintableArea.Top.ToString(CultureInfo.InvariantCulture));
                            sysInfoWriter.WriteLine(@"  Printable Area Bottom: {0}", doc.PrinterSettings.DefaultPageSettings.PrintableArea.Bottom.ToString(CultureInfo.InvariantCulture));
                            sysInfoWriter.WriteLine(@"  Printable Area Left: {0}", doc.PrinterSettings.DefaultPageSettings.PrintableArea.Left.ToString(CultureInfo.InvariantCulture));
                            sysInfoWriter.WriteLine(@"  Printable Area Right: {0}", doc.PrinterSettings.DefaultPageSettings.PrintableArea.Right.ToString(CultureInfo.InvariantCulture));
                            sysInfoWriter.WriteLine(@"  PrinterResolution X: {0}", doc.PrinterSettings.DefaultPageSettings.PrinterResolution.X.ToString(CultureInfo.InvariantCulture));
                            sysInfoWriter.WriteLine(@"  PrinterResolution Y: {0}", doc.PrinterSettings.DefaultPageSettings.PrinterResolution.Y.ToString(CultureInfo.InvariantCulture));
                            sysInfoWriter.WriteLine();
                        }
                        catch (Exception ex)
                        {
                            sysInfoWriter.WriteLine(ex.Message);
                        }
                    }
                    finally
                    {
                        // The PrintDocument is disposed on every path, including after a failure
                        // above.
                        doc.Dispose();
                    }
                }

                if (bPrintersFound)
                {
                    sysInfoWriter.WriteLine();
                }
                else
                {
                    sysInfoWriter.WriteLine(@"No printers found");
                    sysInfoWriter.WriteLine();
                    sysInfoWriter.WriteLine();
                }

            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the printer configuration.", ex);
            }
        }

        /// <summary>
        /// Writes the HKLM and HKCU exports of the install key into the system report, tests write
        /// access to the HKCU key, stores a second HKLM export in registryWriter for the .reg file,
        /// and finally tests write access to the HKLM key.
        /// </summary>
        public void ReadRegistryConfiguration()
        {
            _logger.Info(String.Empty);

            try
            {
                WriteTitle(sysInfoWriter, @"REGISTRY INFORMATION");

                String data;

                sysInfoWriter.WriteLine();
                WriteSubTitle(sysInfoWriter, @"LOCAL MACHINE");
                data = RegistryFunctions.ExportKey(Registry.LocalMachine, RegistryRoot);

                // An empty export becomes an empty placeholder element naming the hive and key, so
                // the report still shows which key was looked at.
                if (String.IsNullOrEmpty(data))
                {
                    data = string.Format(CultureInfo.InvariantCulture, @"<Repoting.RegistryExport Hive=""HKEY_LOCAL_MACHINE"" Key=""{0}""></Repoting.RegistryExport>", RegistryRoot);
                }

                sysInfoWriter.WriteLine(data);

                sysInfoWriter.WriteLine();
                WriteSubTitle(sysInfoWriter, @"CURRENT USER");
                data = RegistryFunctions.ExportKey(Registry.CurrentUser, RegistryRoot);

                if (String.IsNullOrEmpty(data))
                {
                    data = string.Format(@"<Repoting.RegistryExport Hive=""HKEY_CURRENT_USER"" Key=""{0}""></Repoting.RegistryExport>", RegistryRoot);
                }

                sysInfoWriter.WriteLine(data);
                sysInfoWriter.WriteLine();

                // This check writes and deletes real values in the user's key; see
                // TestRegistryPermissions.
                TestRegistryPermissions(Registry.CurrentUser, RegistryRoot);
                sysInfoWriter.WriteLine();

                // This second HKLM export goes only to registryWriter, which CreateRegistryFile
                // saves as the .reg file, so it must run before that method.
                registryWriter.Write(RegistryFunctions.ExportKey(Registry.LocalMachine, RegistryRoot));
                sysInfoWriter.WriteLine();

                WriteTitle(sysInfoWriter, @"REGISTRY PERMISSIONS");
                // As with HKCU, the test writes to the key itself. Without write access to HKLM it
                // reports registry security in use.
                TestRegistryPermissions(Registry.LocalMachine, RegistryRoot);
                sysInfoWriter.WriteLine();
                sysInfoWriter.WriteLine();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the registry configuration.", ex);
            }

        }

        /// <summary>
        /// Skips everything on a workstation install. Otherwise it exports the SQL registry keys
        /// and the key named by NetVersion, then queries the local server's version and collation.
        /// </summary>
        public void ReadSqlConfiguration()
        {
            _logger.Info(String.Empty);

            try
            {
                if (workstationInstall)
                {
                    return;
                }

                WriteTitle(sysInfoWriter, @"SQL SERVER INFORMATION");

                const String registryPath = @"SOFTWARE\Zalleren\Net2";

                // An export that returns nothing still writes an empty line, so the report keeps
                // its spacing.
                sysInfoWriter.WriteLine(RegistryFunctions.ExportKey(Registry.LocalMachine, registryPath + @"\SQL Server"));
                sysInfoWriter.WriteLine();

                sysInfoWriter.WriteLine(RegistryFunctions.ExportKey(Registry.LocalMachine, registryPath + @"\SQL"));
                sysInfoWriter.WriteLine();

                var version = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, registryPath, @"NetVersion");

                // An empty NetVersion ends the method after the two exports, before the connection
                // test.
                if (version.Length <= 0)
                {
                    return;
                }

                sysInfoWriter.WriteLine(RegistryFunctions.ExportKey(Registry.LocalMachine, @"SOFTWARE\" + version));

                #region SQL SERVER HOSTS CLIENT
                WriteTitle(sysInfoWriter, @"SQL SERVER HOST CONFIGURATION (" + version + @")");

                sysInfoWriter.WriteLine();

                try
                {
                    // This connects to the default SQL Server instance on this machine with
                    // Windows authentication, so the result reflects the account running the
                    // collector. A named instance is not reached by this connection string.
                    using (var sqlConnection = new SqlConnection(@"Data Source=localhost;Initial Catalog=tempdb;Integrated Security= SSPI;Application Name=LogCollector;"))
                    {
                        using (var sqlCommand = new SqlCommand(@"xp_msver", sqlConnection))
                        {
                            var dataset = new DataSet();

                            sqlCommand.CommandType = CommandType.StoredProcedure;
                            new SqlDataAdapter(sqlCommand).Fill(dataset);

                            // The version block is written only when the result has exactly one
                            // table with exactly one row, and only that row's first cell is
                            // printed.
                            if (dataset != null && dataset.Tables.Count == 1 && dataset.Tables[0].Rows.Count == 1)
                            {
                                WriteTitle(sysInfoWriter, @"Version");

                                sysInfoWriter.WriteLine(dataset.Tables[0].Rows[0][0].ToString());
                                sysInfoWriter.WriteLine();
                                sysInfoWriter.WriteLine();
                            }
                        }

                        using (var sqlCommand = new SqlCommand(@"sp_helpsort", sqlConnection))
                        {
                            var dataset = new DataSet();

                            dataset.Locale = CultureInfo.InvariantCulture;
                            sqlCommand.CommandType = CommandType.Text;
                            // Each row's first four columns are written under fixed-width headers.
                            new SqlDataAdapter(sqlCommand).Fill(dataset);

                            if (dataset != null && dataset.Tables.Count == 1)
                            {
                                WriteTitle(sysInfoWriter, @"Collation");
                                sysInfoWriter.WriteLine(@"{0,-30} {1,-10} {2,-25} {3,-15}", @"Name", @"ID", @"Compare", @"Status");

                                foreach (DataRow dr in dataset.Tables[0].Rows)
                                {
                                    sysInfoWriter.WriteLine(@"{0,-30} {1,-10} {2,-25} {3,-15}", dr[0], dr[1], dr[2], dr[3]);
                                }

                                sysInfoWriter.WriteLine();
                                sysInfoWriter.WriteLine();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Connection and query failures are caught here, so they go into the report as
                    // the exception message rather than into the log.
                    sysInfoWriter.WriteLine(ex.Message);
                }
                #endregion
            }
            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the SQL configuration.", ex);
            }
        }

        /// <summary>
        /// Appends recent Application and System event log entries, newest first, to the event-log
        /// writer, one line each with time, type, source, event ID and message.
        /// </summary>
        public void ReadEventLog()
        {
            _logger.Info(String.Empty);

            try
            {
                var eventLog = new EventLog(@"Application");

                WriteTitle(eventLogWriter, @"EVENT LOG FOR APPLICATION");

                // The loop walks from the newest entry down and stops once i reaches Math.Max(0,
                // Count - 500), which is not itself read. With 1200 entries, i runs from 1199 to
                // 701, giving 499 entries; with 300 it runs from 299 to 1; an empty log starts at
                // -1 and reads nothing.
                for (var i = eventLog.Entries.Count - 1; i > Math.Max(0, eventLog.Entries.Count - 500); --i)
                {
                    var entry = eventLog.Entries[i];
                    eventLogWriter.WriteLine(@"{0} {1}: {2} [{3}] {4}", entry.TimeWritten, entry.EntryType.ToString(), entry.Source, GetEventID(entry.InstanceId), entry.Message);
                }

                eventLogWriter.WriteLine();
                eventLogWriter.WriteLine();

                WriteTitle(eventLogWriter, @"EVENT LOG FOR SYSTEM");

                eventLog = new EventLog(@"System");

                for (var i = eventLog.Entries.Count - 1; i > Math.Max(0, eventLog.Entries.Count - 500); --i)
                {
                    var entry = eventLog.Entries[i];
                    eventLogWriter.WriteLine(@"{0} {1}: {2} [{3}] {4}", entry.TimeWritten, entry.EntryType.ToString(), entry.Source, GetEventID(entry.InstanceId), entry.Message);
                }

                eventLogWriter.WriteLine();
                eventLogWriter.WriteLine();
            }

            catch (Exception ex)
            {
                _logger.Error(@"Failed to read the Windows event log.", ex);
            }
        }
        #endregion

        #region Private Static Methods
        /// <summary>
        /// Reduces a 64-bit InstanceId to an Int32 that keeps the sign and the low 31 bits of the
        /// magnitude. 3221225477 (0xC0000005) becomes 1073741829, 4294967297 becomes 1, and -5
        /// stays -5.
        /// </summary>
        internal static Int32 GetEventID(Int64 instanceID)
        {
            // Masking with Int32.MaxValue keeps the value between 0 and 2147483647, so the cast to
            // int cannot overflow; the sign is restored on the next line.
            Int32 eventID = (int)(((instanceID < 0) ? -instanceID : instanceID) & (Int32.MaxValue));

            return (instanceID >= 0) ? eventID : -eventID;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A folder path, or any path that has no file, is ignored. This check is the only filter
        /// every collected path passes through.
        /// </summary>
        private void AddToList(String filenameAndPath)
        {
            if (File.Exists(filenameAndPath))
            {
                files.Add(filenameAndPath);
            }
        }

        /// <summary>
        /// Writes a report of whether the key can be opened for writing and whether its default
        /// value and a "test" value can be written and deleted. Any failure prints the exception
        /// message and makes the summary report registry security in use.
        /// </summary>
        private static void TestRegistryPermissions(RegistryKey key, String subkey)
        {
            var resultRead = true;

            sysInfoWriter.WriteLine("Checking permissions for registry key {0}/{1}.", key.ToString(), subkey);

            try
            {
                // OpenSubKey with writable true returns null for a missing key and throws when
                // write access is denied. The exception goes to the outer catch, which then tries
                // a read-only open.
                if (key.OpenSubKey(subkey, true) != null)
                {
                    try
                    {
                        // The key's default value is overwritten with "test" and then deleted, so
                        // a default value present before the check does not survive it.
                        RegistryFunctions.WriteStringToRegistry(key, subkey, String.Empty, @"test");
                        sysInfoWriter.WriteLine(@"Able to write default value to registry.");
                        try
                        {
                            RegistryFunctions.DeleteRegistryValue(key, subkey, String.Empty);
                            sysInfoWriter.WriteLine(@"Able to delete default value from registry.");
                        }
                        catch (Exception ex)
                        {
                            sysInfoWriter.WriteLine(@"Unable to delete default value from registry.  Error reported is '{0}'.", ex.Message);

                            resultRead = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        sysInfoWriter.WriteLine(@"Unable to write default value to registry.  Error reported is '{0}'.", ex.Message);

                        resultRead = false;
                    }

                    try
                    {
                        RegistryFunctions.WriteStringToRegistry(key, subkey, @"test", @"test");
                        sysInfoWriter.WriteLine(@"Able to write other value to registry.");

                        try
                        {
                            RegistryFunctions.DeleteRegistryValue(key, subkey, @"test");
                            sysInfoWriter.WriteLine(@"Able to delete other value from registry.");
                        }
                        catch (Exception ex)
                        {
                            sysInfoWriter.WriteLine(@"Unable to delete other value from registry. Error reported is '{0}'.", ex.Message);

                            resultRead = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        sysInfoWriter.WriteLine(@"Unable to write other value to registry.  Error reported is '{0}'.", ex.Message);

                        resultRead = false;
                    }
                }
                else
                {
                    sysInfoWriter.WriteLine(@"Unable to read registry. Maybe the key is missing?");
                    sysInfoWriter.WriteLine();
                    return;
                }
            }
            catch (Exception ex)
            {
                resultRead = false;
                sysInfoWriter.WriteLine(@"Unable to read registry.  Error reported is '{0}'.", ex.Message);

                try
                {
                    // A read-only open that returns null for a missing key still prints success
                    // here; only an exception marks read access as failed.
                    key.OpenSubKey(subkey, false);
                    sysInfoWriter.WriteLine(@"Able to access registry for read only operation.");
                }
                catch (Exception ex2)
                {
                    sysInfoWriter.WriteLine(@"Unable to read from registry. Error reported is '{0}'.", ex2.Message);

                    resultRead = false;
                }
            }

            // Success depends only on the write and delete steps, so a key that is readable but
            // not writable reports registry security in use.
            if (!resultRead)
            {
                sysInfoWriter.WriteLine(@"Registry security in use (i.e. the user is a Standard User).");
            }
            else
            {
                sysInfoWriter.WriteLine(@"No registry security in place (i.e. the user is an Administrator Or the permissions on the registry give requested access).");
            }

            sysInfoWriter.WriteLine();
        }

        /// <summary>
        /// Runs a console program hidden, with output and error redirected, and appends its output
        /// to the given writer. If the executable cannot be started, Process.Start throws to the
        /// caller.
        /// </summary>
        private static void RunCommand(StringWriter sw, String filename, String arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                FileName = filename,
                Arguments = arguments,
                CreateNoWindow = true,
                RedirectStandardError = true
            }))
            {
                // Standard output is read to the end before waiting. ReadToEnd returns only once
                // the child closes its output, so the 15-second wait starts after that point.
                sw.WriteLine(process.StandardOutput.ReadToEnd());

                // On timeout only a note is written; the process is not stopped, and disposing the
                // Process object does not end it.
                if (process.WaitForExit(15 * 1000))
                {
                    var errorOutput = process.StandardError.ReadToEnd();

                    // If anything was written to standard error, it is reported together with the
                    // file and arguments.
                    if (errorOutput.Length != 0)
                    {
                        sw.WriteLine(@"File:{0}, Arguments:{1}, Message:{2}", filename, arguments, errorOutput);
                    }
                    else
                    {
                        sw.WriteLine(process.StandardOutput.ReadToEnd());
                    }

                    // A non-zero exit code is noted after the output, whether or not standard
                    // error had text.
                    if (process.ExitCode != 0)
                    {
                        sw.WriteLine(@"* * Exited with non-zero status: {0}", process.ExitCode);
                    }
                }
                else
                {
                    sw.WriteLine(@"* * Command '{0}' Did Not Exit Within 15 Seconds.", filename);
                }
            }
        }

        /// <summary>
        /// Every title has the same 52-character border of = signs above and below.
        /// </summary>
        private static void WriteTitle(StringWriter sw, String title)
        {
            var border = new string('=', 52);

            sw.WriteLine(border);
            sw.WriteLine(title);
            sw.WriteLine(border);
        }

        private static void WriteSubTitle(StringWriter sw, String title)
        {
            // The border is four characters longer than the title, so PING gets eight = signs
            // around the line "[Test] PING".
            var border = new string('=', title.Length + 4);

            sw.WriteLine(border);
            sw.WriteLine(@"[Test] {0}", title);
            sw.WriteLine(border);
        }

        /// <summary>
        /// Turns a byte count into text with a unit of bytes, Kb, Mb or Gb, using 1024 steps and at
        /// most two decimals, in the invariant culture. Each step has three bands; only the first
        /// band of a unit omits thousands grouping, and in practice grouping appears only in the
        /// top Gb band. A negative count falls in the bytes band.
        /// </summary>
        private static String FormatFileSize(Double bytes)
        {
            Double ONE_KILOBYTE = 1024;
            Double ONE_MEGABYTE = ONE_KILOBYTE * ONE_KILOBYTE;
            Double ONE_GIGABYTE = ONE_MEGABYTE * ONE_KILOBYTE;

            var result = string.Empty;

            #region Byte
            // Exactly 0 gives "0 bytes". Below 1024, the count is printed as is, for example 512
            // gives "512 bytes".
            if (bytes == 0)
            {
                result = @"0 bytes";
            }
            else if (bytes < ONE_KILOBYTE)
            {
                result = bytes.ToString(@"##0.##", CultureInfo.InvariantCulture) + " bytes";
            }
            #endregion

            #region Kilobyte
            else if ((bytes / ONE_KILOBYTE) < 10)
            {
                var kbDouble = bytes / ONE_KILOBYTE;
                result = kbDouble.ToString(@"##0.##", CultureInfo.InvariantCulture) + " Kb";
            }
            else if ((bytes / ONE_KILOBYTE) < 100)
            {
                var kbDouble = bytes / ONE_KILOBYTE;
                result = kbDouble.ToString(@"##,##0.##", CultureInfo.InvariantCulture) + " Kb";
            }
            else if ((bytes / ONE_KILOBYTE) < ONE_KILOBYTE)
            {
                var kbDouble = bytes / ONE_KILOBYTE;
                result = kbDouble.ToString(@"##,##0.##", CultureInfo.InvariantCulture) + " Kb";
            }
            #endregion

            #region Megabyte
            else if ((bytes / ONE_KILOBYTE) < 10 * ONE_KILOBYTE)
            {
                var mbDouble = bytes / ONE_MEGABYTE;
                result = mbDouble.ToString(@"##0.##", CultureInfo.InvariantCulture) + " Mb";
            }
            else if ((bytes / ONE_KILOBYTE) < 100 * ONE_KILOBYTE)
            {
                var mbDouble = bytes / ONE_MEGABYTE;
                result = mbDouble.ToString(@"##,##0.##", CultureInfo.InvariantCulture) + " Mb";
            }
            else if ((bytes / ONE_KILOBYTE) < ONE_MEGABYTE)
            {
                var mbDouble = bytes / ONE_MEGABYTE;
                result = mbDouble.ToString(@"##,##0.##", CultureInfo.InvariantCulture) + " Mb";
            }
            #endregion

            #region Gigabyte
            else if ((bytes / ONE_KILOBYTE) < 10 * ONE_MEGABYTE)
            {
                var gbDouble = bytes / ONE_GIGABYTE;
                result = gbDouble.ToString(@"##0.##", CultureInfo.InvariantCulture) + " Gb";
            }
            else
            {
                var gbDouble = bytes / ONE_GIGABYTE;
                result = gbDouble.ToString(@"##,##0.##", CultureInfo.InvariantCulture) + " Gb";
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Writes the OS name line from GetOperatingSystem, then the raw version, service pack and
        /// the version string that .NET reports.
        /// </summary>
        private static void WriteOperatingSystemInformation(StringWriter sw, Version ver, UnsafeNativeMethods.SYSTEM_INFO psi)
        {
            #region CPU ARCHITECTURE
            sw.WriteLine(GetOperatingSystem(ver, psi));
            #endregion

            #region OS VERSIONS
            sw.WriteLine(@"OS Version: " + ver.ToString());
            sw.WriteLine(@"Service Pack Version: " + Environment.OSVersion.ServicePack);
            sw.WriteLine(@"Version String: {0}", Environment.OSVersion.VersionString);
            #endregion
        }

        /// <summary> Returns the system's operating system name </summary>
        private static String GetOperatingSystem(Version ver, UnsafeNativeMethods.SYSTEM_INFO psi)
        {
            // Builds the name from Environment.OSVersion and, for versions 5 and above, from the
            // product type that GetVersionEx returns. Versions without a branch, such as 10.0,
            // fall through to the Unknown text with the version, suffix and product type number.
            var OS = string.Empty;

            var osVersionInfo = new UnsafeNativeMethods.OSVERSIONINFOEX();

            if (ver.Major >= 5)
            {
                // GetVersionEx needs dwOSVersionInfoSize set to the structure size before the
                // call. Below version 5 the structure stays zeroed, and its wProductType is then
                // 0.
                osVersionInfo.dwOSVersionInfoSize = (UInt32)Marshal.SizeOf(typeof(UnsafeNativeMethods.OSVERSIONINFOEX));
                UnsafeNativeMethods.GetVersionEx(ref osVersionInfo);
            }

            // Architecture value 9 is the x64 (AMD64) processor, the only case that gets the
            // 64-bit suffix.
            var is64Bit = psi.uProcessorInfo.wProcessorArchitecture == 9;
            var architectureSuffix = (is64Bit ? " (64-bit)" : string.Empty);

            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32NT:
                    {
                        if (ver.Major == 3 && ver.Minor == 51)
                        {
                            OS = "Microsoft " + "Windows NT 3.51";
                        }
                        else if (ver.Major == 4 && ver.Minor == 0)
                        {
                            OS = "Microsoft " + "Windows NT 4.0";
                        }
                        else if (ver.Major == 5 && ver.Minor == 0)
                        {
                            OS = "Microsoft " + "Windows 2000";
                        }
                        else if (ver.Major == 5 && ver.Minor == 1)
                        {
                            OS = string.Format(CultureInfo.InvariantCulture, @"Microsoft Windows XP{0}", architectureSuffix);
                        }
                        else if (ver.Major == 5 && ver.Minor == 2 && osVersionInfo.wProductType == UnsafeNativeMethods.VER_NT_WORKSTATION && is64Bit)
                        {
                            OS = "Microsoft " + "Windows XP Professional x64 Edition";
                        }
                        else if (ver.Major == 5 && ver.Minor == 2 && osVersionInfo.wProductType != UnsafeNativeMethods.VER_NT_WORKSTATION)
                        {
                            OS = string.Format(CultureInfo.InvariantCulture, @"Microsoft Windows Server 2003{0}", architectureSuffix);
                        }
                        else if (ver.Major == 6 && ver.Minor == 0 && osVersionInfo.wProductType == UnsafeNativeMethods.VER_NT_WORKSTATION)
                        {
                            OS = string.Format(CultureInfo.InvariantCulture, @"Microsoft Windows Vista{0}", architectureSuffix);
                        }
                        else if (ver.Major == 6 && ver.Minor == 0 && osVersionInfo.wProductType != UnsafeNativeMethods.VER_NT_WORKSTATION)
                        {
                            OS = string.Format(CultureInfo.InvariantCulture, @"Microsoft Windows Server 2008{0}", architectureSuffix);
                        }
                        else if (ver.Major == 6 && ver.Minor == 1 && osVersionInfo.wProductType == UnsafeNativeMethods.VER_NT_WORKSTATION)
                        {
                            OS = string.Format(CultureInfo.InvariantCulture, @"Microsoft Windows 7{0}", architectureSuffix);
                        }
                        else if (ver.Major == 6 && ver.Minor == 1 && osVersionInfo.wProductType != UnsafeNativeMethods.VER_NT_WORKSTATION)
                        {
                            OS = string.Format(CultureInfo.InvariantCulture, @"Microsoft Windows Server 2008 R2{0}", architectureSuffix);
                        }
                        else if (ver.Major == 6 && ver.Minor == 2 && osVersionInfo.wProductType == UnsafeNativeMethods.VER_NT_WORKSTATION)
                        {
                            OS = string.Format(CultureInfo.InvariantCulture, @"Microsoft Windows 8{0}", architectureSuffix);
                        }
                        else if (ver.Major == 6 && ver.Minor == 2 && osVersionInfo.wProductType != UnsafeNativeMethods.VER_NT_WORKSTATION)
                        {
                            OS = string.Format(CultureInfo.InvariantCulture, @"Microsoft Windows Server 2012{0}", architectureSuffix);
                        }
                        else
                        {
                            OS = string.Format(CultureInfo.InvariantCulture, @"Unknown: {0} {1} {2}", ver.ToString(), architectureSuffix, osVersionInfo.wProductType);
                        }

                        break;
                    }

                case PlatformID.Win32S:
                    {
                        OS = "Windows 3.1";
                        break;
                    }

                case PlatformID.Win32Windows:
                    {
                        if (ver.Major == 4 && ver.Minor == 0)
                        {
                            OS = "Microsoft " + "Windows 95";
                        }
                        else if (ver.Major == 4 && ver.Minor == 10)
                        {
                            OS = "Microsoft " + "Windows 98";
                        }
                        else if (ver.Major == 4 && ver.Minor == 90)
                        {
                            OS = "Microsoft " + "Windows Me";
                        }
                        else
                        {
                            OS = String.Format(CultureInfo.InvariantCulture, @"Unknown: {0}", ver.ToString());
                        }

                        break;
                    }

                default:
                    {
                        OS = "Unknown";
                        break;
                    }
            }

            return OS;
        }

        private static void WriteMemoryInformation(StringWriter sw)
        {
            var memoryStatus = new UnsafeNativeMethods.MEMORYSTATUSEX();

            // GlobalMemoryStatusEx fills the structure passed in; when it returns false, nothing
            // is written for memory.
            if (UnsafeNativeMethods.GlobalMemoryStatusEx(memoryStatus))
            {
                // dwMemoryLoad is a percentage from 0 to 100. The byte counts below are turned
                // into text by FormatFileSize, for example 8 GB of RAM gives "8 Gb".
                sw.WriteLine(@"Memory Load: {0} percent in use", memoryStatus.dwMemoryLoad);
                sw.WriteLine(@"Total Physical Memory: " + FormatFileSize(memoryStatus.ullTotalPhys));
                sw.WriteLine();
                sw.WriteLine(@"Available Physical Memory: " + FormatFileSize(memoryStatus.ullAvailPhys));
                sw.WriteLine(@"Total Virtual Memory: " + FormatFileSize(memoryStatus.ullTotalVirtual));
                sw.WriteLine(@"Available Virtual Memory: " + FormatFileSize(memoryStatus.ullAvailVirtual));
                sw.WriteLine(@"Total Page File: " + FormatFileSize(memoryStatus.ullTotalPageFile));
                sw.WriteLine(@"Available Page File: " + FormatFileSize(memoryStatus.ullAvailPageFile));
                sw.WriteLine();
            }
        }

        private static void WriteProcessorInformation(StringWriter sw, UnsafeNativeMethods.SYSTEM_INFO psi)
        {
            WriteTitle(sw, @"PROCESSOR & BIOS INFORMATION");

            // Name, type, speed and vendor come from the registry entry of the first processor
            // only, CentralProcessor\0. The processor count comes from SYSTEM_INFO.
            sw.WriteLine(@"Processor Name: " + RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", @"ProcessorNameString"));

            sw.WriteLine(@"Processor Type: " + RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", @"Identifier"));

            sw.WriteLine(@"Total processors : " + psi.dwNumberOfProcessors.ToString(CultureInfo.InvariantCulture));

            var clockSpeed = RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", @"~MHz");
            var processorSpeed = clockSpeed.ToString(CultureInfo.InvariantCulture);

            // A speed of 0 is written as Unknown instead of 0 MHz.
            if (processorSpeed != @"0")
            {
                sw.WriteLine(@"Processor Speed: " + processorSpeed + @" MHz");
            }
            else
            {
                sw.WriteLine(@"Processor Speed: Unknown");
            }

            sw.WriteLine(@"Processor Vendor: " + RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", @"VendorIdentifier"));
        }

        /// <summary>
        /// Asks Windows for the given type of name for a geo ID, in the user's default locale, into
        /// a 256-character buffer.
        /// </summary>
        private static String GetGeoFriendlyName(Int32 geoId, Int32 geoType)
        {
            var userLCID = (Int32)UnsafeNativeMethods.GetUserDefaultLCID();
            var geoInformation = new StringBuilder(256);

            // The call's return value is not checked. The result is whatever the buffer holds
            // afterwards, and an empty string if nothing was written.
            UnsafeNativeMethods.GetGeoInfo(geoId, geoType, geoInformation, geoInformation.Capacity, userLCID);

            return geoInformation.ToString();
        }
        #endregion
    }
}
