using System;
using System.Net;
using Microsoft.Win32;

namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Settings of this Net2 install, held as values of the Net2 key (root + Net2SoftwareRegKey)
    /// in HKLM under the property's name. ConnectionString is held for the process only.
    /// </summary>
    public static class Net2Settings
    {
        private static string _connectionString;

        private static string Net2Key
        {
            get { return RegistryFunctions.GetRegistryKey(RegistryFunctions.Net2SoftwareRegKey); }
        }

        /// <summary>
        /// The Net2 server this program connects to; "localhost" until one is chosen.
        /// </summary>
        public static string HostName
        {
            get { return RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, Net2Key, "HostName", "localhost"); }
            set { RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, Net2Key, "HostName", value); }
        }

        /// <summary>
        /// The connection string of the database this program works on; DataProvider's until one is set.
        /// </summary>
        public static string ConnectionString
        {
            get { return string.IsNullOrEmpty(_connectionString) ? DataProvider.ConnectionString : _connectionString; }
            set { _connectionString = value; }
        }

        public static string DataPath
        {
            get { return RegistryFunctions.ReadDataPathFromRegistry(); }
        }

        public static string LastOperator
        {
            get { return RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, Net2Key, "LastOperator"); }
            set { RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, Net2Key, "LastOperator", value); }
        }

        public static int LastOperatorID
        {
            get { return RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, Net2Key, "LastOperatorID"); }
            set { RegistryFunctions.WriteIntToRegistry(Registry.LocalMachine, Net2Key, "LastOperatorID", value); }
        }

        /// <summary>True on a client-only install.</summary>
        public static bool Client
        {
            get { return RegistryFunctions.ReadBooleanFromRegistry(Net2Key, "Client"); }
        }

        public static bool SecurityLockDownConfigured
        {
            get { return RegistryFunctions.ReadBooleanFromRegistry(Net2Key, "SecurityLockDownConfigured"); }
        }

        public static bool MultizoneAlarmConfigured
        {
            get { return RegistryFunctions.ReadBooleanFromRegistry(Net2Key, "MultizoneAlarmConfigured"); }
        }

        public static bool IsAlarmIntegrated
        {
            get { return RegistryFunctions.ReadBooleanFromRegistry(Net2Key, "IsAlarmIntegrated"); }
        }

        /// <summary>Roll call reporting period.</summary>
        public static int RollCallPeriod
        {
            get { return RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, Net2Key, "RollCallPeriod"); }
        }

        /// <summary>The longest working day, in seconds.</summary>
        public static int MaxWorkingDay
        {
            get { return RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, Net2Key, "MaxWorkingDay"); }
        }

        /// <summary>First day of the week, 0 (Sunday) to 6 (Saturday).</summary>
        public static int FirstDayOfWeek
        {
            get { return RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, Net2Key, "FirstDayOfWeek"); }
        }

        /// <summary>Port of the server's client master socket.</summary>
        public static int ClientMasterPort
        {
            get { return RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, Net2Key, "ClientMasterPort"); }
        }

        /// <summary>This machine's password for the server's challenge (the installer's Machine_GUID_ID).</summary>
        public static string AuthenticationPassword
        {
            get { return RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, RegistryFunctions.GetRegistryKey(@"Software\Net2"), @"Machine_GUID_ID"); }
        }

        /// <summary>Version of the Net2 software, for example "7.0.0.0".</summary>
        public static string Version
        {
            get { return typeof(Net2Settings).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// True when HostName names this machine.
        /// </summary>
        public static bool IsLocalServer()
        {
            string host = HostName;
            if (string.IsNullOrEmpty(host) || host == "." || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            IPAddress address;
            return IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address);
        }
    }
}
