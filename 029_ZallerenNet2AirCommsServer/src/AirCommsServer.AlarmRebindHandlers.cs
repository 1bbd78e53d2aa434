/*
 * Handles command documents whose parameters sit under /command/make-command/parameter-list. Each
 * serial-number parameter becomes an EUI64MAC whose Value keys the shared Nanos.Instance
 * collection. Per-nano actions (silence or sound alarm, rebind, memory dump, time-slot reload) run
 * only after RequestProcessingCommandLock succeeds on that nano, and ClearProcessingCommandLock is
 * called in a finally block so the lock is released even if the action throws. Alarm requests that
 * name several ACU serials are instead written to or removed from the [Item] table through
 * DataProvider, and the firmware helpers set each nano's FirmwareUpdateRequired mode, gated by
 * MiscFunctions.IsUpdateBatchSizeReached. Every handler reports success as a bool and logs
 * exceptions rather than rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Xml;
using System.Data.SqlClient;
using System.Threading;

using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System.Globalization;

namespace Zalleren.Net2.AirCommsServer
{
    public partial class AirCommsServer
    {
        /// <summary>
        /// Chooses by how many AcuSerialNumber parameters the command carries. Two or more delete
        /// the matching [Item] rows for each serial, exactly one sends a live silence command via
        /// HandleClearAlarmOutputOnNano, and none leaves the result false. Any exception, including
        /// a serial that uint.Parse rejects, is logged and returns false.
        /// </summary>
        private static bool HandleClearAlarmOutput(XmlNode xmlCommandDoc)
        {
            var ret = false;

            try
            {
                var xmlNodeList = xmlCommandDoc.SelectNodes("/command/make-command/parameter-list/parameter[@name='AcuSerialNumber']");
                if (xmlNodeList == null)
                {
                    _logger.WarnFormat("No AcuSerialNumber details were provided in the {0}", xmlCommandDoc);
                    return true;
                }

                // With several serials no nano is contacted. Each serial is parsed, passed through
                // EUI64MAC and used as the SerialNumber in its own ExecuteNonQuery delete call.
                if (xmlNodeList.Count > 1)
                {
                    foreach (XmlNode serialNode in xmlNodeList)
                    {
                        var nanoMac = new EUI64MAC
                        {
                            SerialNumber = uint.Parse(serialNode.InnerText)
                        };

                        DataProvider.ExecuteNonQuery(string.Format("delete from [Item] where SerialNumber = '{0}'", nanoMac.SerialNumber));
                    }
                    ret = true;
                }
                else if (xmlNodeList.Count == 1)
                {
                    // The single-serial path reads NanoSerialNumber, not AcuSerialNumber, so the
                    // document must also carry that parameter or the call returns false.
                    ret = HandleClearAlarmOutputOnNano(xmlCommandDoc);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("HandleClearAlarmOutput()", ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Sends SilenceAlarm to one nano found by the NanoSerialNumber parameter. Returns false if
        /// the parameter is missing, the lock cannot be taken, SilenceAlarm reports failure or
        /// anything throws, and true otherwise.
        /// </summary>
        private static bool HandleClearAlarmOutputOnNano(XmlNode xmlCommandDoc)
        {
            var ret = true;

            try
            {
                var xmlNode = xmlCommandDoc.SelectSingleNode("/command/make-command/parameter-list/parameter[@name='NanoSerialNumber']");
                if (xmlNode == null)
                {
                    _logger.ErrorFormat(
                        "Could not find the NanoSerialNumber parameter in the AcuSilenceAlarmRequest {0}",
                        xmlCommandDoc.InnerText);
                    return false;
                }

                var serialNumber = uint.Parse(xmlNode.InnerText);
                var mac = new EUI64MAC
                {
                    SerialNumber = serialNumber
                };

                // The processing-command lock serializes commands to the same nano. If it is not
                // granted, the request is dropped rather than queued.
                if (Nanos.Instance[mac.Value].RequestProcessingCommandLock())
                {
                    try
                    {
                        if (!Nanos.Instance[mac.Value].SilenceAlarm())
                        {
                            _logger.WarnFormat("Message to Nano {0} for silencing the alarm failed.", mac.FormattedValue);
                            ret = false;
                        }
                    }
                    finally
                    {
                        // Released in finally so that a throwing SilenceAlarm cannot leave the
                        // nano locked for later commands.
                        Nanos.Instance[mac.Value].ClearProcessingCommandLock();
                    }
                }

                else
                {
                    ret = false;
                    _logger.Warn("Unable to execute NANO_COMMAND_SILENCE_ALARM within 10 seconds. Request ignored");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("HandleClearAlarmOutputOnNano()", ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Mirrors HandleClearAlarmOutput. Two or more AcuSerialNumber parameters insert one [Item]
        /// row per serial with the fixed values 'IN', 'MAMT', 'ALRM' and two empty strings, one
        /// parameter sounds the alarm on a single nano, and none returns false.
        /// </summary>
        private bool HandleSetAlarmOutput(XmlNode xmlCommandDoc)
        {
            var ret = false;

            try
            {
                var xmlNodeList = xmlCommandDoc.SelectNodes("/command/make-command/parameter-list/parameter[@name='AcuSerialNumber']");
                if (xmlNodeList == null)
                {
                    _logger.WarnFormat("No AcuSerialNumber details were provided in the {0}", xmlCommandDoc);
                    return true;
                }

                if (xmlNodeList.Count > 1)
                {
                    foreach (XmlNode serialNode in xmlNodeList)
                    {
                        var nanoMac = new EUI64MAC
                        {
                            SerialNumber = uint.Parse(serialNode.InnerText)
                        };

                        // The insert supplies six positional values with no column list, so it
                        // depends on the [Item] column order.
                        DataProvider.ExecuteNonQuery(string.Format("insert into [Item] values( '{0}', 'IN', 'MAMT', 'ALRM', '', '')", nanoMac.SerialNumber));
                    }
                    ret = true;
                }
                else if (xmlNodeList.Count == 1)
                {
                    ret = HandleSetAlarmOutputOnNano(xmlCommandDoc);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("HandleSetAlarmOutput()", ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Follows the same lock, call and release sequence as HandleClearAlarmOutputOnNano but
        /// calls SoundAlarm. An exception here is logged under the HandleSetAlarmOutput name.
        /// </summary>
        private static bool HandleSetAlarmOutputOnNano(XmlNode xmlCommandDoc)
        {
            var ret = true;

            try
            {
                var xmlNode = xmlCommandDoc.SelectSingleNode("/command/make-command/parameter-list/parameter[@name='NanoSerialNumber']");
                if (xmlNode == null)
                {
                    _logger.ErrorFormat(
                        "Could not find the NanoSerialNumber parameter in the SoundAlarmRequest {0}",
                        xmlCommandDoc.InnerText);
                    return false;
                }

                var serialNumber = uint.Parse(xmlNode.InnerText);
                var mac = new EUI64MAC
                {
                    SerialNumber = serialNumber
                };

                if (Nanos.Instance[mac.Value].RequestProcessingCommandLock())
                {
                    try
                    {
                        if (!Nanos.Instance[mac.Value].SoundAlarm())
                        {
                            _logger.WarnFormat("Message to Nano {0} for sounding the alarm failed.", mac.FormattedValue);
                            ret = false;
                        }
                    }
                    finally
                    {
                        Nanos.Instance[mac.Value].ClearProcessingCommandLock();
                    }
                }

                else
                {
                    ret = false;
                    _logger.Warn("Unable to execute NANO_COMMAND_SOUND_ALARM within 10 seconds. Request ignored");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("HandleSetAlarmOutput()", ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Moves each nano listed in NanoSerialNumbers under the bridge given by
        /// BridgeSerialNumber, holding that nano's processing lock for the duration of its
        /// ChangeBridge call. A missing bridge parameter returns false before any nano is touched.
        /// </summary>
        private static bool HandleRebind(XmlNode xmlCommandDoc)
        {
            var ret = false;

            try
            {
                var xmlNodeList = xmlCommandDoc.SelectNodes("/command/make-command/parameter-list/parameter[@name='NanoSerialNumbers']");
                if (xmlNodeList == null)
                {
                    _logger.WarnFormat("Could not find the NanoSerialNumbers parameter in the RebindRequest {0}", xmlCommandDoc);
                    return true;
                }

                var xmlNode = xmlCommandDoc.SelectSingleNode("/command/make-command/parameter-list/parameter[@name='BridgeSerialNumber']");
                if (xmlNode == null)
                {
                    _logger.ErrorFormat("Could not find the BridgeSerialNumber parameter in the RebindRequest {0}", xmlCommandDoc.InnerText);
                    return false;
                }

                // The bridge MAC is built through SerialNumberToMacAddress and the constructor,
                // while nanos use the SerialNumber initializer. Both yield a Value that is used as
                // a key.
                var bridgeMac = new EUI64MAC(EUI64MAC.SerialNumberToMacAddress(uint.Parse(xmlNode.InnerText)));
                // Manual enumeration with a disposal check in finally matches what foreach does:
                // the enumerator is disposed only when it implements IDisposable.
                var enumerator = xmlNodeList.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var nanoNode = (XmlNode)enumerator.Current;
                        var nanoMac = new EUI64MAC
                        {
                            SerialNumber = uint.Parse(nanoNode.InnerText)
                        };

                        if (Nanos.Instance[nanoMac.Value].RequestProcessingCommandLock())
                        {
                            try
                            {
                                // If the bridge has no entry in AirChannels.Instance, a warning is
                                // logged and ChangeBridge is not called for this nano.
                                if (!AirChannels.Instance.ContainsKey(bridgeMac.Value))
                                {
                                    _logger.WarnFormat("Unable to rebind NANO {0} to {1}. The bridge has a pending respond packet", nanoMac.SerialNumber, nanoMac.FormattedValue, bridgeMac.SerialNumber, bridgeMac.FormattedValue);
                                    ret = true;
                                }
                                else if (Nanos.Instance[nanoMac.Value].ChangeBridge(bridgeMac.Value, false))
                                {
                                    _logger.InfoFormat("Rebinding NANO '{0}' to BRIDGE {1}", nanoMac.FormattedValue, bridgeMac.FormattedValue);
                                    ret = true;
                                }
                                else
                                {
                                    _logger.WarnFormat("Unable to rebind NANO {0}", nanoMac.FormattedValue);
                                    ret = false;
                                }
                            }
                            finally
                            {
                                Nanos.Instance[nanoMac.Value].ClearProcessingCommandLock();
                            }
                        }

                        else
                        {
                            ret = false;
                            _logger.Warn("Unable to acquire lock in RebindRequest to change the nano's parent bridge within 10 seconds. Request ignored");
                        }
                    }
                }
                finally
                {
                    if (enumerator is IDisposable)
                        ((IDisposable)enumerator).Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("HandleRebind()", ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Works as an overload chain: node list to a semicolon-joined string, string to individual
        /// uint serials, serial to a mode change. For nodes with text "12" and "034", uint.Parse
        /// gives 12 and 34 and the builder holds "12;34;". Removing the trailing semicolon gives
        /// "12;34", which the string overload splits back into "12" and "34". Re-formatting with
        /// InvariantCulture normalises text such as leading zeros before the split.
        /// </summary>
        private static void SetAcuFirmwareUpdateRequired(XmlNodeList nodeList, bool required)
        {
            var strAcuList = new StringBuilder();
            var enumerator = nodeList.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var xmlNode = (XmlNode)enumerator.Current;
                    strAcuList.Append(
                        uint.Parse(xmlNode.InnerText)
                        .ToString(CultureInfo.InvariantCulture));

                    strAcuList.Append(";");
                }
            }
            finally
            {
                if (enumerator is IDisposable)
                    ((IDisposable)enumerator).Dispose();
            }

            // Drops the separator appended after the last serial so that Split yields no empty
            // trailing entry.
            strAcuList.Remove(strAcuList.Length - 1, 1);
            SetAcuFirmwareUpdateRequired(strAcuList.ToString(), required);
        }

        private static void SetAcuFirmwareUpdateRequired(string acuList, bool required)
        {
            // Each piece is converted with Convert.ToUInt32 and applied in list order. A piece
            // that does not convert throws, and the serials after it are not updated.
            var serialNumbersList = acuList.Split(Convert.ToChar(";"));
            for (var i = 0; i < serialNumbersList.Length; i += 1)
            {
                SetAcuFirmwareUpdateRequired(Convert.ToUInt32(serialNumbersList[i]), required);
            }
        }

        /// <summary>
        /// When required is true, the mode becomes WAINTING if IsUpdateBatchSizeReached returns
        /// true and INITIATED otherwise, so a nano only starts an update while the batch has room.
        /// When required is false, the mode becomes NONE regardless of batch state.
        /// </summary>
        private static void SetAcuFirmwareUpdateRequired(uint serialNumber, bool required)
        {
            var nanoMac = new EUI64MAC
            {
                SerialNumber = serialNumber
            };
            if (required)
            {
                Nanos.Instance[nanoMac.Value].FirmwareUpdateRequired = MiscFunctions.IsUpdateBatchSizeReached() ?
                  FirmwareUpdateRequiredMode.WAINTING :
                  FirmwareUpdateRequiredMode.INITIATED;
            }
            else
            {
                Nanos.Instance[nanoMac.Value].FirmwareUpdateRequired = FirmwareUpdateRequiredMode.NONE;
            }
        }

        /// <summary>
        /// True when at least one nano in Nanos.Instance currently has the given
        /// FirmwareUpdateRequired mode, and false for an empty collection.
        /// </summary>
        private static bool IsItemsAtStatus(FirmwareUpdateRequiredMode status)
        {
            return Nanos.Instance.Any(keyvaluepair => keyvaluepair.Value.FirmwareUpdateRequired == status);
        }

        /// <summary>
        /// Promotes PENDING nanos one at a time until the batch size is reached or the collection
        /// runs out. The batch check comes before MoveNext, so once the limit is hit no further
        /// nanos are read.
        /// </summary>
        private static void UpdatePendingAcUsToRequired()
        {
            using (var enumerator = Nanos.Instance.GetEnumerator())
            {
                while (!MiscFunctions.IsUpdateBatchSizeReached() && enumerator.MoveNext())
                {
                    var keyvaluepair = enumerator.Current;
                    if (keyvaluepair.Value.FirmwareUpdateRequired == FirmwareUpdateRequiredMode.PENDING)
                    {
                        // Going through the required overload re-checks the batch size, so a
                        // promoted nano becomes INITIATED while there is room and WAINTING
                        // otherwise.
                        SetAcuFirmwareUpdateRequired(keyvaluepair.Value.Eui64Mac.SerialNumber, true);
                        // A 200 ms pause follows each promotion; nanos that are not PENDING are
                        // passed over without waiting.
                        Thread.Sleep(200);
                    }
                }
            }
        }

        /// <summary>
        /// Requests a memory dump from each nano in NanoSerialNumbers. A failure on one nano sets
        /// the result to false but does not stop the remaining nanos, and an empty list returns
        /// true.
        /// </summary>
        private static bool HandleNanoMemoryDump(XmlNode xmlCommandDoc)
        {
            var nanoMac = default(EUI64MAC);
            var ret = true;
            try
            {
                var xmlNodeList = xmlCommandDoc.SelectNodes("/command/make-command/parameter-list/parameter[@name='NanoSerialNumbers']");
                if (xmlNodeList != null)
                {
                    var enumerator = xmlNodeList.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var currentNode = (XmlNode)enumerator.Current;
                            nanoMac = new EUI64MAC
                            {
                                SerialNumber = uint.Parse(currentNode.InnerText)
                            };

                            _logger.WarnFormat("Memory dump requested for nano {0}", nanoMac.SerialNumber);

                            if (Nanos.Instance[nanoMac.Value].RequestProcessingCommandLock())
                            {
                                try
                                {
                                    // The inner catch keeps a DumpMemory exception local to this
                                    // nano so the loop moves on to the next serial. Exceptions
                                    // outside it, such as a serial that fails to parse, reach the
                                    // outer catch and end the loop.
                                    try
                                    {
                                        Nanos.Instance[nanoMac.Value].DumpMemory();
                                        _logger.WarnFormat("Dumping memory for nano {0}", nanoMac.SerialNumber);
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Error("handleNanoMemoryDump()", ex);
                                        ret = false;
                                    }
                                }
                                finally
                                {
                                    Nanos.Instance[nanoMac.Value].ClearProcessingCommandLock();
                                }
                            }

                            else
                            {
                                _logger.Warn("Unable to acquire lock in HandleNanoMemoryDump within 30 seconds. Request ignored");
                                ret = false;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator is IDisposable)
                            ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("handleNanoMemoryDump()", ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Sets LastNetTableSequenceNumber to 0 in the [Nano] table for every nano in
        /// Nanos.Instance, keyed by its serial number. Returns true after all updates, or logs a
        /// warning and returns false if one throws.
        /// </summary>
        private static bool HandleTimeSlotsModified()
        {
            try
            {
                try
                {
                    foreach (var keyvaluepair in Nanos.Instance)
                    {
                        DataProvider.ExecuteNonQuery(string.Format("update [Nano] set LastNetTableSequenceNumber = 0 where Eui64Mac = '{0}'", keyvaluepair.Value.Eui64Mac.SerialNumber));
                    }
                }
                finally
                {
                    // ClearLockRequest runs on the collection whether the updates finish or throw,
                    // before the outer catch logs the exception.
                    Nanos.Instance.ClearLockRequest();
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Warn("handleTimeSlotsModified()", ex);
            }
            return false;
        }

        /// <summary>
        /// Reloads time slots from the database for one nano named by NanoSerialNumber, under that
        /// nano's processing lock. A missing parameter, a refused lock, AddTimeSlotsFromDatabase
        /// returning false or an exception each give false.
        /// </summary>
        private static bool HandleTimeSlotsModifiedOnNano(XmlNode xmlCommandNode)
        {
            var result = true;
            try
            {
                var xmlNode = xmlCommandNode.SelectSingleNode("/command/make-command/parameter-list/parameter[@name='NanoSerialNumber']");
                if (xmlNode == null)
                {
                    _logger.ErrorFormat("Could not find the NanoSerialNumber parameter in the predicted nano request {0}", xmlCommandNode.InnerText);
                    return false;
                }
                var serialNumber = uint.Parse(xmlNode.InnerText);
                var nanoMac = new EUI64MAC
                {
                    SerialNumber = serialNumber
                };

                if (Nanos.Instance[nanoMac.Value].RequestProcessingCommandLock())
                {
                    try
                    {
                        if (!Nanos.Instance.AddTimeSlotsFromDatabase(true, nanoMac.Value))
                        {
                            _logger.WarnFormat("SetNetTablesSequenceNumberToNoDataForNanoFromDatabase {0} for provisioning network tables failed.", nanoMac.FormattedValue);
                            result = false;
                        }
                    }
                    finally
                    {
                        Nanos.Instance[nanoMac.Value].ClearProcessingCommandLock();
                    }
                }
                else
                {
                    result = false;
                    _logger.Warn("Unable to execute NANO_COMMAND_SET_NET_TABLES within 10 seconds. Request ignored");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("handleTimeSlotsModified()", ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Delegates wholly to Nanos.Instance.SetAccessLevelsFromDatabase and returns its result,
        /// with no lock or exception handling here.
        /// </summary>
        private static bool HandleAccessLevelsModified()
        {
            return Nanos.Instance.SetAccessLevelsFromDatabase();
        }
    }
}
