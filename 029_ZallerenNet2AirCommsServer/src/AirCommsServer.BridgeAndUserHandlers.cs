/*
 * Handles XML commands that set up or change air bridges and nano devices, plus one pass that sets
 * up an unbound bridge from database settings. Each handler reads its fields from the command
 * node, turns serial numbers into MAC addresses, and acts on the entry found under that key in the
 * shared AirChannels.Instance or Nanos.Instance collection. Each returns true or false and logs
 * problems rather than throwing, because every handler catches its own exceptions. The nano
 * handlers take that device's processing command lock before acting and release it in a finally
 * block, so a device that is already busy is skipped.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer {
    public partial class AirCommsServer {

        /// <summary>
        /// Returns true only when the database holds exactly one row for this bridge's serial
        /// number, that row is marked unbound, and the bridge connects and accepts its new static
        /// IP settings. Any other outcome returns false.
        /// </summary>
        private static bool ConfigureUnboundBridge(ulong macAddress) {
            try {
                // The MAC address is turned into the serial number, which serves as both the
                // database key and the value checked against the row.
                var serialNumber = EUI64MAC.MacAddressToSerialNumber(macAddress);

                #region Get config from database
                var parameters = new[] {
                    new SqlParameter("@serial_no", SqlDbType.BigInt) { Value = serialNumber }
                };

                // A null result or a result with no tables counts as "nothing configured" and is
                // rejected below.
                DataSet unbindBridgeDataSet = DataProvider.GetDataSet("uspGetUnboundBridgeInfoServerConfigFile", parameters);

                if (unbindBridgeDataSet == null || unbindBridgeDataSet.Tables.Count <= 0 ) {
                    _logger.ErrorFormat("[{0}] No rows to read from the database, exiting", serialNumber);
                    return false;
                }

                // Zero rows pass this check and fall through to the dbRecord null check. More than
                // one row is refused because the code cannot tell which record to use.
                if (unbindBridgeDataSet.Tables[0].Rows.Count > 1 ) {
                    // just stop. Too many to choose from?
                    _logger.ErrorFormat("[{0}] Fetched more than four rows to read from the database, exiting", serialNumber);
                    return false;
                }

                //Loop the reader looking for matching MAC addresses
                var reader = new DataTableReader(unbindBridgeDataSet.Tables[0]);

                AirBridgeDbRecord dbRecord = null;
                // Both hold their last values across iterations, but the loop never goes past its
                // first row: it either returns or breaks.
                int serialNoOrdinal = 0, checkSerialNumber = 0;


                // This reads at most one row. Each branch inside either returns false or builds
                // the record and breaks.
                while (reader.Read()) {
                    serialNoOrdinal = reader.GetOrdinal("serial_no");

                    checkSerialNumber = reader.GetInt32(serialNoOrdinal);

                    
                    // The serial_no column is read as a 32-bit int and must equal the serial
                    // number taken from the MAC. If it does not, the row is rejected.
                    if (checkSerialNumber != serialNumber) {
                        // Exit loop without finishing
                        _logger.ErrorFormat("[{0}] Failed unbound bridge criteria checks : {1}", serialNumber, checkSerialNumber);
                        return false;
                    }

                    var isUnboundOrdinal = reader.GetOrdinal("is_unbound");
                    var isUnbound = reader.GetBoolean(isUnboundOrdinal);

                    // A bridge that is still bound is refused, so the flow below only ever
                    // reconfigures bridges the database marks as unbound.
                    if (isUnbound == false ) {
                        _logger.ErrorFormat("[{0}] Rejected unbound bridge because unbound flag is false", serialNumber);
                        return false;
                    }

                    // The record is built from the reader while it is still positioned on the
                    // validated row.
                    dbRecord = new AirBridgeDbRecord(reader);
                    break;
                }

                #endregion

                // The record is still null here when the table had no rows.
                if ( dbRecord == null ) {
                    return false;
                }


                // The default bridge channel from the registry is the transport used to reach the
                // bridge in the connect call below.
                var airBridgeChannel = AirChannel.GetRegistryBridgeChannelDefault();

                // This must run before connecting. The connect step pushes the switched (static)
                // address while still reaching the bridge at its current DHCP address, as the
                // following comment explains.
                dbRecord.SwitchIpAddress();


                // AirBridge used it's DCHP address to connect to dbserver, then we have switched it to static IP in the line above
                // but still need to connect at the DHCP IP address. This re-connects it to dbserver and pushes the configuration
                // AirBridge will re-connect to dbserver using static IP and verify the connection
                if (AirChannels.ConnectBridgeAndAddToCollection(airBridgeChannel, dbRecord, macAddress)
                    // Sanity check
                    && AirChannels.Instance.ContainsKey(macAddress)) {

                    // Check the configuration on the bridges matches what we've been sent
                    if (AirChannels.Instance[macAddress].ConfigureIpBridgeSettings(serialNumber)) {
                        return true;
                    }

                    // This is reached only when the bridge connected and is in the collection but
                    // ConfigureIpBridgeSettings failed. Control then falls through to the cleanup
                    // below.
                    _logger.ErrorFormat("AIR BRIDGE SWITCHED IP ADDRESS FROM OLD ADDRESS = {0}, NEW ADDRESS = {1}", dbRecord.OldIpAddress, serialNumber);
                }

                // Every non-exception failure after the connect attempt comes here, so a bridge
                // that was partly set up does not stay in AirChannels.Instance. An exception
                // thrown above goes straight to the catch and skips this call.
                AirChannels.CloseBridgeAndRemoveFromCollection(macAddress);
            } catch (Exception ex) {
                _logger.Error(ex);
            }
            return false;
        }
        /// <summary>
        /// Needs serial number, channel and power level nodes; a missing node returns false at
        /// once. A bridge not in the collection is logged and treated as success.
        /// </summary>
        private static bool HandleConfigureBridge(XmlNode xmlCommand) {
            var pass = false;
            try {
                var serialNumberNode = xmlCommand.SelectSingleNode(CommandXmlFields.SerialNumberFieldName);
                if (serialNumberNode == null) {
                    _logger.ErrorFormat(" Failed to find configure bridge command's serial number node: {0}", xmlCommand.InnerText);
                    return false;
                }

                var channelNumberNode = xmlCommand.SelectSingleNode(CommandXmlFields.ChannelNumberFieldName);
                if (channelNumberNode == null) {
                    _logger.ErrorFormat("Failed to find configure bridge command's channel node: {0}", xmlCommand.InnerText);
                    return false;
                }

                var powerLevelNode = xmlCommand.SelectSingleNode(CommandXmlFields.PowerLevelFieldName);
                if (powerLevelNode == null) {
                    _logger.ErrorFormat("Failed to find configure bridge command's power node: {0}", xmlCommand.InnerText);
                    return false;
                }

                // Parse errors throw and land in the catch, which returns false. For example, a
                // channel of "300" overflows Byte.Parse, which only accepts 0 to 255.
                var  serialNumber = UInt32.Parse(serialNumberNode.InnerText);
                byte channelNumber = Byte.Parse(channelNumberNode.InnerText);
                int powerLevel = Int32.Parse(powerLevelNode.InnerText);

                // The parsed serial number is used directly as the AirChannels key, with no MAC
                // conversion.
                if (AirChannels.Instance.ContainsKey(serialNumber)) {
                    pass = AirChannels.Instance[serialNumber].ConfigureBridge(channelNumber, powerLevel);
                    _logger.InfoFormat("AIR BRIDGE CONFIG SUCCESS={0}", pass);
                } else {
                    _logger.InfoFormat("AIR BRIDGE, IP NOT FOUND={0}", serialNumber);
                    // An unknown bridge is not an error for this command.
                    pass = true;
                }
            
            } catch (Exception ex) {
                _logger.Error("CONFIGURE AIR BRIDGE COMMAND ERROR (MAIN LOOP). ", ex);
            }
            return pass;
        }

        /// <summary>
        /// Returns true only when the bridge is present and its shared key update succeeds. Unlike
        /// the configure handler, a bridge that is not found yields false.
        /// </summary>
        private static bool HandleUpdateBridgeKey(XmlNode xmlCommandDoc) {
            var pass = false;
            try {
                var serialNode = xmlCommandDoc.SelectSingleNode(CommandXmlFields.SerialNumberFieldName);
                if (serialNode == null) {
                    _logger.ErrorFormat("Failed to find update bridge sharedkey command's serial number node: {0}", xmlCommandDoc.InnerText);
                    return false;
                }

                // The serial number node is converted to the MAC address that keys
                // AirChannels.Instance.
                var macAddress = EUI64MAC.SerialNumberToMacAddress(UInt32.Parse(serialNode.InnerText));
                if (AirChannels.Instance.ContainsKey(macAddress)) {
                    pass = AirChannels.Instance[macAddress].UpdateSharedKeyToLatest(macAddress);
                }
            } catch (Exception ex) {
                _logger.Warn("Could not update sharedkey on bridge channel", ex);
            }
            return pass;
        }
        /// <summary>
        /// Every listed bridge is attempted. The result starts as true and becomes false when any
        /// present bridge fails its update or an exception is thrown.
        /// </summary>
        private static bool HandleUpdateBridgeFirmware(XmlNode xmlCommand) {
            var pass = true;
            try {

                var firmwareFilenameNode = xmlCommand.SelectSingleNode(CommandXmlFields.FileNameFieldName);

                if (firmwareFilenameNode == null) {
                    _logger.ErrorFormat("Failed to find update bridge firmware command's file name node: {0}", xmlCommand.InnerText);
                    return false;
                }

                var fileName = firmwareFilenameNode.InnerText;

                var firmwareVersionNode = xmlCommand.SelectSingleNode(CommandXmlFields.FirmwareVersionFieldName);
                if (firmwareVersionNode == null) {
                    _logger.ErrorFormat("Failed to find update bridge firmware command's version node: {0}", xmlCommand.InnerText);
                    return false;
                }
                var versionString = firmwareVersionNode.InnerText;

                // A null node list is logged as a warning and treated as success, since there is
                // nothing to update.
                var serialNumberNodeList = xmlCommand.SelectNodes(CommandXmlFields.SerialNumberListFieldName);
                if ( serialNumberNodeList == null ) {
                    _logger.WarnFormat("Failed to find serial numbers : {0}", xmlCommand.InnerText);
                    return true;
                }

                foreach (XmlNode serialNumberNode in serialNumberNodeList) {
                    // Setting SerialNumber on a new EUI64MAC gives the MAC key in Value and a
                    // printable form in FormattedValue.
                    var macAddress = new EUI64MAC { SerialNumber = UInt32.Parse(serialNumberNode.InnerText) };

                    if (AirChannels.Instance.ContainsKey(macAddress.Value)) {
                        // A failed bridge does not stop the loop; the remaining serial numbers are
                        // still processed.
                        if ( AirChannels.Instance[macAddress.Value].UpdateBridgeFirmare(fileName, versionString) == false ) {
                            _logger.WarnFormat("Failed to update bridge : {0}", macAddress.FormattedValue);
                            pass = false;
                        } else {
                            _logger.InfoFormat("Bridge firmware has been updated : {0}", macAddress.FormattedValue);
                        }
                    } else {
                        // Bridges that are not connected are only warned about and do not change
                        // the result.
                        _logger.WarnFormat("AIR BRIDGE, IP NOT FOUND={0}", macAddress.FormattedValue);
                    }
                }

            } catch (Exception ex) {
                _logger.Error("UPLOAD FIRMWARE TO AIR BRIDGE COMMAND ERROR (MAIN LOOP). ", ex);
                pass = false;
            }

            return pass;
        }

        /// <summary>
        /// Command to upload access levels from the database
        /// </summary>
        /// <param name="xmlCommandNode">XML object containing command info</param>
        /// <returns>Success or fail</returns>
        private static bool HandleAccessLevelsModifiedOnNano(XmlNode xmlCommandNode) {
            // This flag is passed on unchanged to SetAccessLevelsFromDatabase for every device.
            var uploadByteArrayToPtrOnly = true;
            var retVal = true;
            // One EUI64MAC instance is reused for all loop iterations; only its SerialNumber is
            // reset each time.
            var macAddress = new EUI64MAC();

            try {
                var macAddressNodeList = xmlCommandNode.SelectNodes(CommandXmlFields.MacAddressFieldName);

                if ( macAddressNodeList == null ) {
                    _logger.WarnFormat("Failed to find mac addresses : {0}", xmlCommandNode.InnerText);
                    return true;
                }

                foreach (XmlNode macAddressNode in macAddressNodeList ) {
                    // A parse failure or an exception inside the loop jumps to the outer catch, so
                    // addresses later in the list are not processed.
                    macAddress.SerialNumber = UInt32.Parse(macAddressNode.InnerText);

                    // A device already holding its lock is skipped and makes the overall result
                    // false, but the loop continues with the next address.
                    if (Nanos.Instance[macAddress.Value].RequestProcessingCommandLock()) {
                        try {
                            // The upload goes through the Nanos collection with the MAC, while the
                            // lock is taken and cleared on the device entry itself.
                            if (!Nanos.Instance.SetAccessLevelsFromDatabase(uploadByteArrayToPtrOnly, macAddress.Value)) {
                                _logger.WarnFormat("Failed to upload Access Levels to : {0}", macAddress.FormattedValue);
                                retVal = false;
                            }
                        } finally {
                            // The lock is cleared in finally, so a failed or throwing upload never
                            // leaves the device marked busy.
                            Nanos.Instance[macAddress.Value].ClearProcessingCommandLock();
                        }

                    } else {
                        retVal = false;
                        _logger.Warn("Skipping UploadAccessLevelsFromDatabase, busy executing other commands");
                    }
                }
            } catch ( Exception e ) {
                retVal = false;
                _logger.Error("Could not handle UploadAccessLevelsFromDatabase", e);
            }
            
            return retVal;
        }

        /// <summary>
        /// Needs both the user ID node and the MAC address node. The user is deleted from the nano
        /// only when its command lock can be taken.
        /// </summary>
        private static bool HandleDeleteUserOnNano(XmlNode xmlCommandNode) {
            var pass = true;
            try {
                var userIdNode = xmlCommandNode.SelectSingleNode(CommandXmlFields.UserIdFieldName);
                if (userIdNode == null) {
                    _logger.ErrorFormat("Failed to find delete user on nano's user ID node: {0}", xmlCommandNode.InnerText);
                    return false;
                }

                var macAddressNode = xmlCommandNode.SelectSingleNode(CommandXmlFields.MacAddressFieldName);
                if (macAddressNode == null) {
                    _logger.ErrorFormat("Failed to find delete user on nano's mac address node: {0}", xmlCommandNode.InnerText);
                    return false;
                }

                // This variable holds the user ID text, not a MAC address. It is converted to
                // UInt32 for DeleteUser below.
                var macAddressString = userIdNode.InnerText;
                var macAddress = EUI64MAC.SerialNumberToMacAddress(UInt32.Parse(macAddressNode.InnerText));

                if (Nanos.Instance[macAddress].RequestProcessingCommandLock()) {
                    try {

                        // The true argument and the converted user ID go to the device's
                        // DeleteUser. A non-numeric ID throws inside the try, the finally still
                        // clears the lock, and the outer catch returns false.
                        if (!Nanos.Instance[macAddress].DeleteUser(true, Convert.ToUInt32(macAddressString))) {
                            pass = false;
                            _logger.ErrorFormat("DELETE USER COMMAND FAILED ID={0}", macAddressString);
                        }
                    } finally {
                        Nanos.Instance[macAddress].ClearProcessingCommandLock();
                    }
                } else {
                    pass = false;
                    _logger.Warn("Skipping DeleteUser, busy executing other commands");
                }
            } catch (Exception ex) {
                _logger.Error("DELETE USER ON NANO COMMAND ERROR (MAIN LOOP). ", ex);
                pass = false;
            }
            return pass;
        }

        /// <summary>
        /// Deletes one card number from one nano under that device's command lock. A missing node,
        /// a parse error, a busy device or a failed delete all return false.
        /// </summary>
        private static bool HandleDeleteCardOnNano(XmlNode xmlCommandNode) {
            var passed = true;
            try {
                var cardNumberNode = xmlCommandNode.SelectSingleNode(CommandXmlFields.CardNumberFieldName);
                if (cardNumberNode == null) {
                    _logger.ErrorFormat("Failed to find delete card on nano's card number node: {0}", xmlCommandNode.InnerText);
                    return false;
                }

                var macAddressNode = xmlCommandNode.SelectSingleNode(CommandXmlFields.MacAddressFieldName);
                if (macAddressNode == null) {
                    _logger.ErrorFormat("Failed to find delete card on nano's mac address node: {0}", xmlCommandNode.InnerText);
                    return false;
                }

                var cardNumber = UInt32.Parse(cardNumberNode.InnerText);
                var serialNumber = UInt32.Parse(macAddressNode.InnerText);
                // The raw serial number is kept so the failure log can show it next to the card
                // number.
                var macAddress = EUI64MAC.SerialNumberToMacAddress(serialNumber);

                if (Nanos.Instance[macAddress].RequestProcessingCommandLock()) {
                    try {
                        if (!Nanos.Instance.DeleteCard(cardNumber, macAddress)) {
                            _logger.ErrorFormat("DELETE CARD COMMAND FAILED CARD NUMBER ={0}, MACADDRESS={1}", cardNumber, serialNumber);
                            passed = false;
                        }
                    } finally {
                        Nanos.Instance[macAddress].ClearProcessingCommandLock();
                    }
                } else {
                    passed = false;
                    _logger.Warn("Skipping DeleteCard, busy executing other commands");
                }
            } catch (Exception ex) {
                _logger.Error("DELETE CARD ON NANO COMMAND ERROR (MAIN LOOP). ", ex);
                passed = false;
            }
            return passed;
        }

        /// <summary>
        /// Runs bridge detection with all keys through the AirChannels collection. It returns false
        /// only when that call throws.
        /// </summary>
        private static bool HandleDetectBridges()
        {
            bool retVal = true;
            try {
                AirChannels.Instance.DetectAirBridgesUsingAllKeys();
            } catch ( Exception e ) {
                retVal = false;
                _logger.Error("Could not handle HandleDetectBridges", e);
            }
            return retVal;
        }

        /// <summary>
        /// Update user on nano from the database
        /// </summary>
        /// <param name="xmlCommandNode">XML containing command info</param>
        /// <returns>Success or fail</returns>
        private static bool HandleUpdateUserOnNano(XmlNode xmlCommandNode) {
            var passed = true;
            try {
                var userIdNode = xmlCommandNode.SelectSingleNode(CommandXmlFields.UserIdFieldName);
                if (userIdNode == null) {
                    _logger.ErrorFormat("Failed to find update user on nano's user ID node: {0}", xmlCommandNode.InnerText);
                    return false;
                }

                var macAddressNode = xmlCommandNode.SelectSingleNode(CommandXmlFields.MacAddressFieldName);
                if (macAddressNode == null) {
                    _logger.ErrorFormat("Failed to find update user on nano's mac address node : {0}", xmlCommandNode.InnerText);
                    return false;
                }

                // The user ID is parsed as a signed int, while the MAC node is parsed as UInt32
                // before conversion; a bad value in either goes to the catch.
                var userId = int.Parse(userIdNode.InnerText);
                var utmp = UInt32.Parse(macAddressNode.InnerText);
                var macAddress = EUI64MAC.SerialNumberToMacAddress(utmp);

                // A busy device causes the update to be skipped and reported as failed, without
                // waiting for the lock.
                if (Nanos.Instance[macAddress].RequestProcessingCommandLock()) {
                    try {                
                        // The true argument and the user ID are handed to the collection, which
                        // loads the user record from the database for this MAC.
                        if (!Nanos.Instance.SetUserRecordFromDatabase(true, userId, macAddress)) {
                            _logger.ErrorFormat("UPDATE USER COMMAND FAILED USER ID={0}, MACADDRESS={1}", userId, utmp);
                        passed = false;
                    }
                } finally {
                    Nanos.Instance[macAddress].ClearProcessingCommandLock();
                }

                } else {
                    passed = false;
                    _logger.Warn("Skipping UpdateUser, busy executing other commands");
                }
            } catch (Exception ex) {
                _logger.Error("UPDATE USER ON NANO COMMAND ERROR (MAIN LOOP). ", ex);
                passed = false;
            }
            return passed;
        }
    }
}
