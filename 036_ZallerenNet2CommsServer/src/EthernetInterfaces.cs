/*
 * Loads the configured Ethernet interfaces from the database into a static cache keyed by virtual
 * port, and answers per-port queries from that cache. PopulateEthernetInterfaces must run first:
 * each row becomes an EthernetDevice, and every Get method indexes the dictionary directly, so an
 * unknown port throws KeyNotFoundException unless the caller checks IsTcpPort first.
 * CompleteEthernetMigration does not use the cache; it removes registry entries for adapters
 * already marked as migrated. GetDeviceType can fall back to a database lookup by MAC address when
 * the stored type is zero.
 */
using log4net;
using Microsoft.Win32;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// One row of the interface query, read once in the constructor; the properties are set only
    /// there.
    /// </summary>
    internal class EthernetDevice
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CommsChannelType ChannelType { get; private set; }
        public bool IsActive { get; private set; }
        public int VirtualPortId { get; private set; }
        public int NetworkLatency { get; private set; }
        public string RemoteAddress { get; private set; }
        public int RemotePort { get; private set; }
        public string MacAddress { get; private set; }
        public string GatewayAddress { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string DeviceName { get; private set; }
        public byte DeviceType { get; private set; }
        public bool DownloadEvents { get; private set; }

        /// <summary>
        /// Columns are read by name, so their order in the result set doesn't matter, but each
        /// named column must exist and hold the expected type. If any read throws, the error is
        /// logged and the object is still created, with that property and every later one left at
        /// its default; for example, VirtualPortId stays 0 if the VirtualPort read fails.
        /// </summary>
        public EthernetDevice(IDataReader dr)
        {
            try
            {
                int ordinal = dr.GetOrdinal("ChannelType");
                ChannelType = (CommsChannelType)dr.GetByte(ordinal);

                ordinal = dr.GetOrdinal("IsActive");
                IsActive = dr.GetBoolean(ordinal);

                ordinal = dr.GetOrdinal("VirtualPort");
                VirtualPortId = dr.GetInt32(ordinal);

                ordinal = dr.GetOrdinal("NetworkLatency");
                // NetworkLatency is stored as text; a value such as "25" becomes 25, while
                // anything unparsable, such as "abc", becomes 0 instead of failing the row.
                bool resultParsedSuccessfully = int.TryParse(dr.GetString(ordinal), out int intToSet);

                NetworkLatency = resultParsedSuccessfully ? intToSet : 0;

                ordinal = dr.GetOrdinal("RemoteAddress");
                RemoteAddress = dr.GetString(ordinal);

                ordinal = dr.GetOrdinal("RemotePort");
                RemotePort = dr.GetInt32(ordinal);

                ordinal = dr.GetOrdinal("MacAddress");
                MacAddress = dr.GetString(ordinal);

                ordinal = dr.GetOrdinal("GatewayAddress");
                GatewayAddress = dr.GetString(ordinal);

                ordinal = dr.GetOrdinal("FirmwareVersion");
                FirmwareVersion = dr.GetString(ordinal);

                ordinal = dr.GetOrdinal("DeviceName");
                DeviceName = dr.GetString(ordinal);

                ordinal = dr.GetOrdinal("DeviceType");
                DeviceType = dr.GetByte(ordinal);

                ordinal = dr.GetOrdinal("DownloadEvents");
                DownloadEvents = dr.GetBoolean(ordinal);
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex);
            }
        }
    }

    internal static class EthernetInterfaces
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Cache shared by all the methods below, keyed by VirtualPortId; only
        /// PopulateEthernetInterfaces fills it, and no lock guards it.
        /// </summary>
        private static readonly Dictionary<int, EthernetDevice> _devices = new Dictionary<int, EthernetDevice>();

        /// <summary>
        /// Walks the registry subkeys NetBox1, NetBox2 and onward under the NetBox key and deletes
        /// each one whose MigrationStatus is "Migrated". The scan stops at the first missing
        /// number, so with NetBox1 and NetBox3 but no NetBox2, NetBox3 is never visited. Any
        /// exception is logged and ends the scan.
        /// </summary>
        internal static void CompleteEthernetMigration()
        {
            RegistryKey rootKey = null;
            RegistryKey subKey = null;

            try
            {
                string netBoxSubKey = RegistryFunctions.GetRegistryKey("NetBox");

                if (netBoxSubKey == null)
                {
                    return;
                }

                // CreateSubKey opens the key writable, creating it if absent, which
                // DeleteSubKeyTree below needs; a key opened read-only would not allow the delete.
                rootKey = Registry.LocalMachine.CreateSubKey(netBoxSubKey);

                if (rootKey == null)
                {
                    return;
                }

                bool moreAdaptors = true;
                uint cont = 1;

                while (moreAdaptors)
                {
                    string thisSubKey = @"NetBox" + cont;

                    // Do we have n further NetBoxes?
                    subKey = rootKey.OpenSubKey(thisSubKey);
                    if (subKey != null)
                    {
                        string subKeyValue = subKey.GetValue(@"MigrationStatus").ToString();
                        // The child handle is closed and cleared before its tree is deleted, and
                        // clearing it keeps the finally block from closing it a second time.
                        subKey.Close();
                        subKey = null;
                        if (subKeyValue == @"Migrated")
                        {
                            rootKey.DeleteSubKeyTree(thisSubKey);
                        }
                    }
                    else
                    {
                        moreAdaptors = false;
                    }

                    // The counter advances even after a delete, because deleting a subkey doesn't
                    // renumber the ones after it.
                    cont++;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                rootKey?.Close();
                subKey?.Close();
            }
        }

        /// <summary>
        /// Reads the first table of the Dealer.EthernetInterfaceGet result and adds one
        /// EthernetDevice per row. Dictionary.Add throws on a repeated VirtualPortId; the catch
        /// logs it and stops loading, keeping the rows already added.
        /// </summary>
        internal static void PopulateEthernetInterfaces()
        {
            try
            {
                DataSet dataToLoad = DataProvider.GetDataSet("Dealer.EthernetInterfaceGet");
                if (dataToLoad != null && dataToLoad.Tables.Count >= 1)
                {
                    DataTableReader dataReader = new DataTableReader(dataToLoad.Tables[0]);
                    while (dataReader.Read())
                    {
                        EthernetDevice interfaceToLoad = new EthernetDevice(dataReader);
                        _devices.Add(interfaceToLoad.VirtualPortId, interfaceToLoad);
                    }
                }
                else
                {
                    _logger.Warn("No data returned from checking for ethernet devices");
                }
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception);
            }
        }
        /// <summary>
        /// True when the port was loaded from the database; callers should check this before using
        /// the Get methods below, which throw KeyNotFoundException for ports not in the cache.
        /// </summary>
        internal static bool IsTcpPort(int virtualPort)
        {
            bool returnValue = _devices.ContainsKey(virtualPort);
            return returnValue;
        }
        internal static IEnumerable<int> ExtractActiveReal(bool logicalSense, int virtualPortOffset)
        {
            // Keeps devices whose IsActive equals logicalSense and shifts each port by the offset:
            // with active ports 1 and 3 and an offset of 100, passing true yields 101 and 103. The
            // query is lazy, so it reads the dictionary when enumerated, not when called.
            return _devices.Values.Where(ed => ed.IsActive == logicalSense).Select(ed => ed.VirtualPortId + virtualPortOffset);
        }
        internal static CommsChannelType GetPortType(int virtualPort)
        {
            return _devices[virtualPort].ChannelType;
        }
        internal static string GetRemoteAddress(int virtualPort)
        {
            return _devices[virtualPort].RemoteAddress;
        }
        internal static uint GetRemotePort(int virtualPort)
        {
            // RemotePort is held as an int; Convert.ToUInt32 throws OverflowException if it is
            // negative.
            return (System.Convert.ToUInt32(_devices[virtualPort].RemotePort));
        }
        internal static string GetMacAddress(int virtualPort)
        {
            return _devices[virtualPort].MacAddress;
        }
        internal static string GetGatewayAddress(int virtualPort)
        {
            return _devices[virtualPort].GatewayAddress;
        }
        internal static string GetFirmwareVersion(int virtualPort)
        {
            return _devices[virtualPort].FirmwareVersion;
        }
        internal static string GetDeviceName(int virtualPort)
        {
            return _devices[virtualPort].DeviceName;
        }
        internal static bool GetActiveState(int virtualPort)
        {
            return _devices[virtualPort].IsActive;
        }
        internal static int GetNetworkLatency(int virtualPort)
        {
            return _devices[virtualPort].NetworkLatency;
        }
        internal static byte GetDeviceType(int virtualPort)
        {
            byte deviceType = _devices[virtualPort].DeviceType;
            // Zero is treated as an unset type. Only a ServerInterface result from the MAC lookup
            // replaces it; any other result, or a lookup that throws, returns 0.
            if (deviceType == 0)
            {
                try
                {
                    if (GetDeviceTypeFromPort(virtualPort) == Zalleren.Net2.CommsServerUtils.DeviceType.ServerInterface)
                    {
                        _logger.Info("Server Interface Found");
                        deviceType = (byte)DeviceType.ServerInterface;
                    }
                }
                catch (System.Exception exception)
                {
                    _logger.Error("Unable to find interface in arp table.", exception);
                }
            }
            return deviceType;
        }
        internal static bool GetDownloadEvents(int virtualPort)
        {
            return _devices[virtualPort].DownloadEvents;
        }
        public static Zalleren.Net2.CommsServerUtils.DeviceType GetDeviceTypeFromPort(int virtualPort)
        {

            // Drops the first six characters of the MAC text, strips the dashes and parses the
            // rest as hex: "00-11-22-33-44-55" becomes "22334455", which is 573785173. That
            // integer is what the query matches against the MacAddress column.
            var macAddress = int.Parse(_devices[virtualPort].MacAddress.Remove(0, 6).Replace("-", ""), System.Globalization.NumberStyles.HexNumber);

            // The scalar result is cast straight to DeviceType, so whatever number the query
            // returns becomes the enum value.
            Zalleren.Net2.CommsServerUtils.DeviceType deviceType = (Zalleren.Net2.CommsServerUtils.DeviceType)DataProvider.ExecuteScalar($"SELECT DeviceType FROM [Controller.NetworkDetails] WHERE (MacAddress = {macAddress})", -1);
            return deviceType;
        }
    }
}
