using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Ionic.Zip;
using Microsoft.Win32;
using Xunit;
using Zalleren.LogCollector;

public class CollectorTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "LogCollectorTests_" + Guid.NewGuid().ToString("N"));
    private readonly string dataPath;
    private readonly string tempPath;

    public CollectorTests()
    {
        dataPath = Directory.CreateDirectory(Path.Combine(root, "data")).FullName;
        tempPath = Directory.CreateDirectory(Path.Combine(root, "temp")).FullName;
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    // Net2Diagnostics' constructor asks ServiceController for CoreHostService, which Mono does not
    // implement (NotImplementedException), so the fields it sets are set here instead.
    private Net2Diagnostics NewDiagnostics()
    {
        var d = (Net2Diagnostics)FormatterServices.GetUninitializedObject(typeof(Net2Diagnostics));
        GC.SuppressFinalize(d);
        Set(d, "files", new Collection<string>());
        Set(d, "mainPath", root);
        Set(d, "appPath", Path.Combine(root, "Access Control"));
        Set(d, "dataPath", dataPath);
        Set(d, "tempPath", tempPath + Path.DirectorySeparatorChar);
        Set(d, "sysInfoFileName", Path.Combine(tempPath, "Zalleren.SystemInfo.txt"));
        Set(d, "eventLogFileName", Path.Combine(tempPath, "Zalleren.EventLog.txt"));
        Set(d, "firewallFileName", Path.Combine(tempPath, "Zalleren.Firewall.txt"));
        Set(d, "registryFileName", Path.Combine(tempPath, "Zalleren.RegistryExport.reg"));
        return d;
    }

    private static void Set(object o, string field, object value)
    {
        typeof(Net2Diagnostics).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
    }

    private string Touch(string folder, string name)
    {
        var path = Path.Combine(folder, name);
        File.WriteAllText(path, name);
        return path;
    }

    [Fact]
    public void FindLogFiles_ListsReportFilesDataTextFilesAndKnownTempLogs()
    {
        var d = NewDiagnostics();
        var sysInfo = Touch(tempPath, "Zalleren.SystemInfo.txt");
        var registry = Touch(tempPath, "Zalleren.RegistryExport.reg");
        var dataText = Touch(dataPath, "Net2Log.txt");
        Touch(dataPath, "other.log");
        var nac = Touch(tempPath, "NT_AC_LOG_12-34.txt");
        var errorLog = Touch(tempPath, "errorlog.2");
        Touch(tempPath, "unrelated.txt");

        d.FindLogFiles();

        // The report files come first (event log, registry, system info, firewall; missing ones
        // skipped), then the data folder's .txt files, then the temp logs that match.
        Assert.Equal(new[] { registry, sysInfo, dataText }, d.Files.Take(3));
        Assert.Equal(new[] { nac, errorLog }.OrderBy(f => f), d.Files.Skip(3).Take(2).OrderBy(f => f));
        Assert.DoesNotContain(d.Files, f => f.EndsWith("unrelated.txt") || f.EndsWith("other.log"));
    }

    [Fact]
    public void FindLogFiles_ListsCommDebugLogsOfTheProcessUserProfile()
    {
        var d = NewDiagnostics();
        var profile = Directory.CreateDirectory(Path.Combine(root, "profile")).FullName;
        var commDebug = Touch(profile, "PxCommDebug1.txt");
        var saved = Environment.GetEnvironmentVariable("USERPROFILE");
        Environment.SetEnvironmentVariable("USERPROFILE", profile);
        try
        {
            d.FindLogFiles();
        }
        finally
        {
            Environment.SetEnvironmentVariable("USERPROFILE", saved);
        }

        Assert.Contains(commDebug, d.Files);
    }

    [Fact]
    public void FindLogFiles_ListsInstallLogsOfTheInstallDirUnderTheNetVersionKey()
    {
        var d = NewDiagnostics();
        var profile = Directory.CreateDirectory(Path.Combine(root, "profile")).FullName;
        Directory.CreateDirectory(Path.Combine(root, "Access Control"));
        Directory.CreateDirectory(Path.Combine(dataPath, "DebugData", "Upload"));
        var installLog = Touch(Directory.CreateDirectory(Path.Combine(root, "install", "Installed Files")).FullName, "Setup.log");
        var versionKey = "LogCollectorTests_" + Guid.NewGuid().ToString("N");
        var saved = Environment.GetEnvironmentVariable("USERPROFILE");
        object savedVersion;
        using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Zalleren\Net2"))
        {
            savedVersion = key.GetValue("NetVersion");
            key.SetValue("NetVersion", versionKey);
        }
        try
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + versionKey + @"\Net2"))
            {
                key.SetValue("InstallDir", Path.Combine(root, "install"));
            }
            Environment.SetEnvironmentVariable("USERPROFILE", profile);

            d.FindLogFiles();
        }
        finally
        {
            Environment.SetEnvironmentVariable("USERPROFILE", saved);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\" + versionKey, false);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Zalleren\Net2"))
            {
                if (savedVersion == null) key.DeleteValue("NetVersion", false);
                else key.SetValue("NetVersion", savedVersion);
            }
        }

        Assert.Contains(installLog, d.Files);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FindDatabaseFiles_AddsExistingDatabaseFilesOnlyWhenIncluded(bool include)
    {
        var d = NewDiagnostics();
        var bak = Touch(dataPath, "Net2.bak");
        var mdf = Touch(dataPath, "Net2.mdf");
        d.IncludeDatabase = include;

        d.FindDatabaseFiles();

        Assert.Equal(include ? new[] { bak, mdf } : new string[0], d.Files);
    }

    [Fact]
    public void CreateRegistryFile_WritesTheRegeditHeaderOfItsUtf16HexValuesInUnicode()
    {
        var d = NewDiagnostics();
        var registryWriter = typeof(Net2Diagnostics).GetField("registryWriter", BindingFlags.NonPublic | BindingFlags.Static);
        var saved = registryWriter.GetValue(null);
        registryWriter.SetValue(null, new StringWriter());
        try
        {
            d.CreateRegistryFile();
        }
        finally
        {
            registryWriter.SetValue(null, saved);
        }

        var path = Path.Combine(tempPath, "Zalleren.RegistryExport.reg");
        Assert.Equal(new byte[] { 0xff, 0xfe }, File.ReadAllBytes(path).Take(2));
        Assert.Equal("Windows Registry Editor Version 5.00", File.ReadAllLines(path)[0]);
    }

    [Fact]
    public void SavingFilesPage_WritesZipWithCommentReportFilesInRootAndOtherFilesWithTheirPath()
    {
        var d = NewDiagnostics();
        var sub = Directory.CreateDirectory(Path.Combine(dataPath, "Debug Version")).FullName;
        d.Files.Add(Touch(tempPath, "Zalleren.SystemInfo.txt"));
        d.Files.Add(Touch(dataPath, "crash.dump"));
        d.Files.Add(Touch(sub, "ConnectionMonitor.txt"));
        d.ZipFilename = Path.Combine(root, "out.zip");
        d.ZipComment = "site comment";

        using (var page = new SavingFilesPage(d))
        {
            var doWork = typeof(SavingFilesPage).GetMethod("SaveFiles_DoWork", BindingFlags.NonPublic | BindingFlags.Instance);
            var args = new DoWorkEventArgs(null);
            doWork.Invoke(page, new object[] { page, args });
            Assert.False(args.Cancel);
        }

        using (var zip = ZipFile.Read(d.ZipFilename))
        {
            var names = zip.Entries.Select(e => e.FileName).ToList();
            Assert.Equal("site comment", zip.Comment);
            Assert.Equal(4, names.Count);
            Assert.Contains("comment.txt", names);
            Assert.Contains("Zalleren.SystemInfo.txt", names);
            Assert.Contains("crash.dump", names);
            Assert.Contains(names, n => n.EndsWith("data/Debug Version/ConnectionMonitor.txt"));
        }
    }
}
