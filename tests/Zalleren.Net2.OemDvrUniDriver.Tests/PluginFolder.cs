using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Zalleren.Net2.OemDvrInterfaces;

namespace Zalleren.Net2.OemDvrUniDriver.Tests
{
    /// <summary>
    /// A plug-in as a recorder supplier ships one: the unidriver finds it by the OemDvrMiniDriver in
    /// its type name. It knows one user, "admin"/"pw", and two cameras, and records what it is asked in the AppDomain.
    /// </summary>
    public class TestOemDvrMiniDriver : IOemDvrMiniDriver
    {

        public string GetSupplierIdentity() => "Test Recorders";

        public OemDvrStatus VerifyDvrCredentials(OemDvrConnection cnInfo) =>
            cnInfo.UserId == "admin" && cnInfo.Password == "pw" ? OemDvrStatus.Success : OemDvrStatus.Failed;

        public OemDvrStatus GetListOfCameras(OemDvrConnection cnInfo, List<OemDvrCamera> camList)
        {
            camList.Add(new OemDvrCamera("1", "Gate"));
            camList.Add(new OemDvrCamera("2", "Lobby"));
            return OemDvrStatus.Success;
        }

        public OemDvrStatus PlayFootage(OemDvrConnection cnInfo, OemDvrFootageRequest pbInfo, Panel pbSurface)
        {
            AppDomain.CurrentDomain.SetData("TestOemDvr.Request", pbInfo);
            return OemDvrStatus.Success;
        }

        public OemDvrStatus ControlFootage(OemDvrPlaybackFunction pbFunction, uint speed)
        {
            AppDomain.CurrentDomain.SetData("TestOemDvr.Control", pbFunction + ":" + speed);
            return OemDvrStatus.Success;
        }
    }

    /// <summary>
    /// An install folder whose net2\Video holds a copy of this assembly (so the plug-in above) and a
    /// library without one, with the registry's InstallPath pointing at it.
    /// </summary>
    public static class PluginFolder
    {
        public const string RegistryKey = @"SOFTWARE\Zalleren AccessSOFTWARE\ZenteNia\Net2\Client";

        public static string Create(out string pluginPath)
        {
            var root = Path.Combine(Path.GetTempPath(), "oemdvr-" + Guid.NewGuid().ToString("N"));
            var video = Path.Combine(root, "net2", "Video");
            Directory.CreateDirectory(video);
            pluginPath = Path.Combine(video, "TestSupplier.dll");
            File.Copy(typeof(TestOemDvrMiniDriver).Assembly.Location, pluginPath);
            File.Copy(typeof(IOemDvrMiniDriver).Assembly.Location, Path.Combine(video, "Zalleren.Net2.OemDvrInterfaces.dll"));
            File.Copy(typeof(log4net.LogManager).Assembly.Location, Path.Combine(video, "log4net.dll"));
            using (var key = Registry.LocalMachine.CreateSubKey(RegistryKey))
                key.SetValue("InstallPath", root);
            return root;
        }
    }
}
