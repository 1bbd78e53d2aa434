using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace Zalleren.CustomAction.Tests
{
    /// <summary>
    /// The actions run on a session of the msi.dll stand-in (stubs/msi): its properties are all the
    /// installer state there is.
    /// </summary>
    public class CustomActionTests
    {
        private static Session NewSession() => Session.FromHandle((IntPtr)1, false);

        [Fact]
        public void Search_and_replace_rewrites_each_scheduled_file()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "Server=[SQLSERVER];Port=[SQLSERVER]");
            var entry = new CustomActionData();
            entry["File"] = file;
            entry["Search"] = "[SQLSERVER]";
            entry["Replace"] = "db01";
            var data = new CustomActionData();
            data["SAR1"] = entry.ToString();
            var session = NewSession();
            session["CustomActionData"] = data.ToString();

            Assert.Equal(ActionResult.Success, FileCustomActions.ExecSearchAndReplace(session));
            Assert.Equal("Server=db01;Port=db01", File.ReadAllText(file));
        }

        [Fact]
        public void Search_and_replace_fails_on_a_missing_file()
        {
            var entry = new CustomActionData();
            entry["File"] = Path.Combine(Path.GetTempPath(), "no-such-config.xml");
            entry["Search"] = "a";
            entry["Replace"] = "b";
            var data = new CustomActionData();
            data["SAR1"] = entry.ToString();
            var session = NewSession();
            session["CustomActionData"] = data.ToString();

            Assert.Equal(ActionResult.Failure, FileCustomActions.ExecSearchAndReplace(session));
        }

        [Theory]
        [InlineData(null, "0")]
        [InlineData("", "1")]
        [InlineData("not/made/yet", "1")]
        public void Data_path_check(string underTemp, string valid)
        {
            // No folder given is refused; a folder not made yet is judged by its nearest existing parent.
            var session = NewSession();
            session["DATABASEDIR"] = underTemp == null ? "" : Path.Combine(Path.GetTempPath(), underTemp);
            session["DataPathValid"] = "";

            Assert.Equal(ActionResult.Success, CustomActions.IsValidDataPath(session));
            Assert.Equal(valid, session["DataPathValid"]);
        }

        [Fact]
        public void A_newer_install_with_a_shorter_build_part_reads_as_newer()
        {
            // The version that first made the symmetric key, then a later one with a four-digit build part.
            const string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Zalleren Access\Access Control";
            var read = typeof(EncWarning).GetMethod("GetInstalledVersion", BindingFlags.NonPublic | BindingFlags.Static);
            var saved = Registry.GetValue(key, "Version", null);
            try
            {
                Registry.SetValue(key, "Version", "6.07.14023.5015");
                var reference = (IComparable)read.Invoke(null, null);
                Registry.SetValue(key, "Version", "6.08.1234.0000");

                Assert.True(reference.CompareTo(read.Invoke(null, null)) < 0);
            }
            finally
            {
                if (saved != null) Registry.SetValue(key, "Version", saved);
                else Registry.LocalMachine.OpenSubKey(key.Substring(19), true).DeleteValue("Version");
            }
        }
    }
}
