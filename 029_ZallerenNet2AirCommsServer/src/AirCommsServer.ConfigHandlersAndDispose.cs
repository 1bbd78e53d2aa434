/*
 * Carries out nano configuration commands read from XML command documents, and shuts down the
 * server's worker thread on disposal. Each handler reads one or more serial numbers by XPath and
 * builds an EUI64MAC from each. It then takes that unit's processing command lock through
 * Nanos.Instance, runs the operation, and releases the lock in a finally block so an exception
 * cannot leave it held. Handlers log problems and return a boolean instead of throwing. ActionInfo
 * captures one requested action at the moment it is created, and Dispose stops the worker thread
 * by clearing _runWorker and joining the thread with a five-second limit.
 */
using System;
using System.Linq;
using System.Xml;
using Zalleren.Net2.CommsServerUtils;
using System.Reflection;
using System.Resources;
using System.Linq.Expressions;
using System.Security.Cryptography;

using Zalleren.Net2.OccurrenceController;
using Zalleren.Net2.Utils;

using Zalleren.Net2.Queues;
using log4net;
using System.Security.Policy;

namespace Zalleren.Net2.AirCommsServer
{
    public partial class AirCommsServer : IDisposable
    {
        
        #region Private Fields

        /// <summary>
        /// Starts at DefaultMaxParallelActions and can be changed per instance.
        /// </summary>
        private int _maxParallelActions = DefaultMaxParallelActions;

        /// <summary>
        /// Readonly, so the object used as a monitor stays the same for the life of the server.
        /// </summary>
        private readonly object _parallelActionsSync = new object();

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Reapplies the database configuration to every unit whose serial number is listed under
        /// the command node. It returns true only if every listed unit was locked and accepted
        /// SetConfigFromDatabase. A null node list only logs a warning and leaves the result true.
        /// </summary>
        private static bool HandleSetNanoConfig(XmlNode xmlCommandNode)
        {
            bool success = false;

            // Default success value is True and reset if failure occurs.
            success = true;

            // One EUI64MAC is reused for the whole loop, and Value is read only after SerialNumber
            // has been set for the current node.
            EUI64MAC eui64 = new EUI64MAC();

            try
            {
                // Define the xpath expression to use.
                XmlNodeList serialNumberNodeList = xmlCommandNode.SelectNodes(CommsConstants.CmdSetNanoConfigSerialNosXPathSerialNo);

                if (serialNumberNodeList != null)
                {
                    foreach (XmlNode serialNumberNode in serialNumberNodeList)
                    {
                        // Parse throws on text that is not a valid uint, for example "4294967296"
                        // or "". The catch below then ends the loop with false, and units already
                        // handled keep their new configuration.
                        eui64.SerialNumber = UInt32.Parse(serialNumberNode.InnerText);

                        // A busy lock marks this unit as failed, but the loop goes on to the
                        // remaining serial numbers.
                        if (Nanos.Instance[eui64.Value].RequestProcessingCommandLock ())
                        {
                            try
                            {
                                if (!Nanos.Instance.SetConfigFromDatabase(eui64))
                                {
                                    _logger.WarnFormat("Failed to SetConfig.  Device not found or in an invalid state. S/No = {0}", eui64.FormattedValue);

                                    success = false;
                                }
                            }
                            finally
                            {
                                // Runs even when SetConfigFromDatabase throws, so the unit is not
                                // left locked.
                                Nanos.Instance[eui64.Value].ClearProcessingCommandLock();
                            }
                        }
                        else
                        {
                            success = false;
                            _logger.Warn("Cannot set config with processing lock in use - likely processing target action");
                        }
                    }
                }
                else
                {
                    // Success is still true on this path, so the caller sees success although no
                    // unit was configured.
                    _logger.WarnFormat("CommandStore: Unable to retrieve Serial Numbers", xmlCommandNode);
                }
            }
            catch (Exception e)
            {
                success = false;
                _logger.Error("Unexpected exception has occurred ", e);
            }

            return success;
        }

        /// <summary>
        /// The handle set secondary channel index.
        /// </summary>
        /// <param name="xmlCommandDoc">
        /// The xml command doc.
        /// </param>
        /// <returns>A boolean indicating success or not.
        /// </returns>
        private static bool HandleSetSecondaryChannelIndex (XmlDocument xmlCommandDoc)
        {
            // Every input is checked before the unit's lock is requested, so a malformed command
            // never locks or changes a nano.
            bool success = false;

            try
            {
                // Both the serial number node and the channel index node must be present; a
                // missing node returns false without touching any unit.
                XmlNode serialNode = xmlCommandDoc.SelectSingleNode(CommsConstants.CmsSsciSN);
                if (serialNode == null)
                {
                    _logger.ErrorFormat("CommandData has no serial number {0}", xmlCommandDoc.InnerText);
                    success = false;
                    return success;
                }

                XmlNode channelIndexNode = xmlCommandDoc.SelectSingleNode(CommsConstants.CmdSsciSscinPath);
                if (channelIndexNode == null)
                {
                    _logger.ErrorFormat ("CommandData {0} is lacking expected node /ssci.", xmlCommandDoc.InnerText);
                    return false;
                }

                uint sno;

                // TryParse rejects malformed or out-of-range text with a log entry instead of an
                // exception.
                if (!uint.TryParse(serialNode.InnerText, out sno))
                {
                    _logger.ErrorFormat("ConfigurationData has invalid serial number{0}", serialNode);
                    success = false;
                    return success;
                }

                byte channelIndex;
                // Byte parsing already rejects negative values and anything above 255.
                if (!byte.TryParse(channelIndexNode.InnerText, out channelIndex))
                {
                    _logger.ErrorFormat ("ssci node {0} does not contain value parsable as byte", channelIndexNode);
                    success = false;
                    return success;
                }

                // Only indexes 1 and 2 pass: "2" is accepted, while "0" and "3" are rejected here.
                if (channelIndex >= (byte)3 || channelIndex == 0)
                {
                    _logger.ErrorFormat("Channel index {0} is not valid.", channelIndex);

                    success = false;
                    return success;
                }

                EUI64MAC eui = new EUI64MAC { SerialNumber = sno };

                // Try to acquire the command processing lock.
                // If we can acquire it, do so and ensure we release it no matter what happens.
                if (Nanos.Instance[eui.Value].RequestProcessingCommandLock())
                {
                    // The nano must accept the change before the database configuration is
                    // reapplied; if ModifySecondaryChannel fails, SetConfigFromDatabase is never
                    // called. The early returns inside this try still run the finally, which
                    // releases the lock.
                    try
                    {
                        // Pass the new configuration to the nano.
                        if (!Nanos.Instance[eui.Value].ModifySecondaryChannel(channelIndex))
                        {
                            _logger.ErrorFormat("Nano did not accept configuration change: s/no {0}, si {1}", sno, channelIndex);
                            success = false;
                            return success;
                        }

                        // If nano accepted the command, post it to the database.
                        if (!Nanos.Instance.SetConfigFromDatabase(eui))
                        {
                            _logger.WarnFormat("Failed to SetConfig.  Device not found or in an invalid state. S/No = {0}", eui.FormattedValue);
                            success = false;
                            return success;
                        }
                        else
                        {
                            success = true;
                        }
                    }
                    finally
                    {
                        Nanos.Instance[eui.Value].ClearProcessingCommandLock();
                    }
                }
                else
                {
                    _logger.Warn("Cannot change nano channel index when a nano command is in progress.");
                    // Returns at once instead of waiting for the command in progress to finish.
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the Nanos.Instance indexer, is logged and
                // reported as false.
                _logger.Error(e);
                return false; 
            }

            return success;
        }

        /// <summary>
        /// The handle erase inactive bank.
        /// </summary>
        /// <param name="xmlCommandDoc">
        /// The xml command doc.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool HandleEraseInactiveBank(XmlDocument xmlCommandDoc)
        {
            // Starts at false and turns true only when EraseInactiveBank succeeds, so a busy lock
            // or a missing serial number both give false.
            bool success = false;

            try
            {
                // Define the xpath expressions to use.
                XmlNode serialNode = xmlCommandDoc.SelectSingleNode(CommsConstants.CmsEibSN);

                if (serialNode == null)
                {
                    _logger.ErrorFormat("CommandData has no serial number {0}", xmlCommandDoc.InnerText);

                    return false;
                }

                uint sno;
                // Unlike the config and diagnostics handlers, a bad serial number here is logged
                // and returns false instead of throwing.
                if (!UInt32.TryParse(serialNode.InnerText, out sno))
                {
                    _logger.ErrorFormat("ConfigurationData has invalid serial number{0}", serialNode);

                    return false;
                }

                EUI64MAC eui = new EUI64MAC { SerialNumber = sno };

                if (Nanos.Instance[eui.Value].RequestProcessingCommandLock())
                {
                    try
                    {
                        if (Nanos.Instance[eui.Value].EraseInactiveBank())
                        {
                            _logger.InfoFormat("rewrote bank/device [{0}]", sno);

                            success = true;
                        }

                        // Success is set only when EraseInactiveBank returns true. A false result
                        // from the unit skips the log line and is reported to the caller.
                    }
                    finally
                    {
                        Nanos.Instance[eui.Value].ClearProcessingCommandLock();
                    }
                }
                else
                {
                    // Success is still false here, so the caller is told the erase did not happen.
                    _logger.Warn("Cannot clear firmware upgrade bank with command processing lock in use - target is already in use");
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return false;
            }

            return success;
        }

        /// <summary>
        /// The handle get easyprox diagnostics.
        /// </summary>
        /// <param name="xmlCommandNode">
        /// The xml command node.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private static bool HandleGetEasyproxDiagnostics(XmlNode xmlCommandNode)
        {
            // Works like HandleSetNanoConfig but asks each listed unit for its Easyprox diagnostic
            // values. A null node list only logs and still returns true.
            bool success = false;

            // Default success value is True and reset if failure occurs.
            success = true;

            EUI64MAC eui64 = new EUI64MAC();

            try
            {
                // Decode the xpath used to get the list of serial numbers.
                XmlNodeList serialNumberNodeList = xmlCommandNode.SelectNodes(CommsConstants.CmdGetEasyproxDiagnosticsPathSerialNo);

                if (serialNumberNodeList != null)
                {
                    foreach (XmlNode serialNumberNode in serialNumberNodeList)
                    {
                        // An unparsable serial number throws, ends the loop and gives false
                        // through the catch below.
                        eui64.SerialNumber = UInt32.Parse(serialNumberNode.InnerText);

                        if (Nanos.Instance[eui64.Value].RequestProcessingCommandLock())
                        {
                            try
                            {
                                // Each unit's result is combined into success, so an earlier
                                // failure, including a busy lock, is kept even if a later unit
                                // succeeds.
                                success &= Nanos.Instance[eui64.Value].DoGetEasyproxDiagnosticValues();
                            }
                            finally
                            {
                                Nanos.Instance[eui64.Value].ClearProcessingCommandLock();
                            }
                        }
                        else
                        {
                            // A busy unit counts as a failure, and the remaining serial numbers
                            // are still processed.
                            success = false;
                            _logger.Warn("Cannot get diagnostics with processing lock in use - likely processing target action");
                        }
                    }
                }
                else
                {
                    _logger.WarnFormat("CommandData: Unable to retrieve Serial Numbers", xmlCommandNode);
                }
            }
            catch (Exception e)
            {
                success = false;
                _logger.Error("Unexpected exception has occurred ", e);
            }

            return success;
        }

        /// <summary>
        /// The dispose method.
        /// </summary>
        public void Dispose()
        {
            // Do cleanup
            Dispose(true);

            // Ensure we do not get called twice.
            System.GC.SuppressFinalize(this);
        }

        #endregion Public Methods and Operators

        /// <summary>
        /// Immutable record of one requested action; every field is set once in the constructor.
        /// </summary>
        private class ActionInfo
        {
            public readonly string XmlCommand;

            public readonly int ActionId;

            public readonly UInt64 ChannelKey;

            public readonly UInt32 SerialNumber;

            public readonly DateTime ActionRequestedAt;

            public readonly bool IsRebind;

            public readonly bool IsLongRunning;

            public ActionInfo(string xmlCommand, int actionId, UInt64 channelKey, uint serialNumber, bool longRunning)
            {
                this.XmlCommand = xmlCommand;
                ActionId = actionId;
                ChannelKey = channelKey;
                SerialNumber = serialNumber;

                // Local time when the record was created, not when the action runs.
                ActionRequestedAt = DateTime.Now;

                // Case-insensitive substring test over the whole XML text, so "ReBind" anywhere in
                // it, in an element name or a value, sets the flag. A null xmlCommand throws here.
                IsRebind = (XmlCommand.ToLower().Contains("rebind"));

                IsLongRunning = longRunning;
            }
        }

        /// <summary>
        /// Static and shared by every instance. It is named after the type that declares this
        /// initializer.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);

        #region Methods
        /// <summary>
        /// The thread is stopped only when disposing is true, but _disposed is set on every call,
        /// so any later call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Only dispose once!
            if (_disposed == false)
            {
                // If disposing equals true, stop the worker thread.
                if (disposing)
                {
                    // Cleared before the join so that the wait below gives the worker thread up to
                    // five seconds after the flag changes.
                    _runWorker = false;

                    // Wait for worker thread to spin down
                    if (_workerThread != null)
                    {
                        const int WorkerThreadStopWaitMs = 5000;
                        // Join returns false when the thread is still running after 5000 ms, and
                        // only then is Abort used.
                        if (!_workerThread.Join (WorkerThreadStopWaitMs))
                        {
                            _workerThread.Abort();
                            _logger.ErrorFormat ("Failed to gracefully close the AIR comms server work thread - aborted");
                        }
                        // Clearing the reference stops the join from running again for the same
                        // thread.
                        _workerThread = null;
                    }
                }
            }

            _disposed = true;
        }

        #endregion

    }
}
