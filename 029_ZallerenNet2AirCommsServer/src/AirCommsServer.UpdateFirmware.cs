using System;
using System.Xml;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Members of AirCommsServer that its callers use and the other pieces lack.
    /// </summary>
    public partial class AirCommsServer
    {
        /// <summary>Parallel actions allowed until the registry gives another number.</summary>
        private const int DefaultMaxParallelActions = 10;

        /// <summary>
        /// Updates the firmware of each listed lock from the command's file, as the bridges are
        /// updated (HandleUpdateBridgeFirmware): a failed or busy lock sets the result to false and
        /// the rest are still tried.
        /// </summary>
        private static bool HandleUpdateFirmware(XmlNode xmlCommand)
        {
            var pass = true;
            try
            {
                var fileNameNode = xmlCommand.SelectSingleNode(CommandXmlFields.FileNameFieldName);
                var fileName = fileNameNode == null ? "" : fileNameNode.InnerText;

                var serialNumberNodeList = xmlCommand.SelectNodes(CommandXmlFields.SerialNumberListFieldName);
                if (serialNumberNodeList == null)
                {
                    _logger.WarnFormat("Failed to find serial numbers : {0}", xmlCommand.InnerText);
                    return true;
                }

                foreach (XmlNode serialNumberNode in serialNumberNodeList)
                {
                    var macAddress = new EUI64MAC { SerialNumber = UInt32.Parse(serialNumberNode.InnerText) };
                    if (!Nanos.Instance.ContainsKey(macAddress.Value))
                    {
                        _logger.WarnFormat("Nano not found for firmware update : {0}", macAddress.FormattedValue);
                        continue;
                    }

                    var nano = Nanos.Instance[macAddress.Value];
                    if (!nano.RequestProcessingCommandLock())
                    {
                        _logger.WarnFormat("Cannot update firmware of {0}: command processing lock in use", macAddress.FormattedValue);
                        pass = false;
                        continue;
                    }

                    try
                    {
                        if (!nano.FirmwareUpdate(fileName))
                        {
                            _logger.WarnFormat("Failed to update nano : {0}", macAddress.FormattedValue);
                            pass = false;
                        }
                    }
                    finally
                    {
                        nano.ClearProcessingCommandLock();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("UPDATE NANO FIRMWARE COMMAND ERROR (MAIN LOOP). ", ex);
                pass = false;
            }
            return pass;
        }
    }
}
