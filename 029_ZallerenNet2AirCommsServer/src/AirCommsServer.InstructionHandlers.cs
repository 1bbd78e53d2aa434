/*
 * Applies parsed XML instructions to the shared Nanos.Instance collection and the airsystem
 * database tables, and starts the server. Each handler selects child nodes, parses their text as
 * numeric serials or ids, and acts on the matching Nano or runs SQL. Most handlers log problems
 * and return false instead of throwing. Delete, add and open-door read children of the node they
 * are given, while reinstate, delete-cards, delete-users and set-user-record select a path that
 * starts with the instruction's own element name, so they expect its parent. Init reads a registry
 * limit, hooks Nano notifications, loads the event queue and Nanos singletons, and starts a 250 ms
 * refresh timer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using log4net;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.OccurrenceController;
using Zalleren.Net2.Queues;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer
{
    public partial class AirCommsServer
    {
        #region InstructionHandlers

        /// <summary>
        /// Removes each listed serial from the Nano collection. Serials that are not present are
        /// only logged and do not count as failures. A removal that returns false sets the result
        /// to false but the loop goes on. An exception, such as a serial that uint.Parse rejects,
        /// ends the loop and returns false.
        /// </summary>
        private static bool HandleDeleteNano(XmlNode xmlCommandNode)
        {
            if (xmlCommandNode == null)
            {
                throw new ArgumentNullException("xmlCommandNode");
            }

            var blRetVal = true;

            try
            {
                var serialNumbers = xmlCommandNode.SelectNodes("serial");
                if (serialNumbers == null)
                {
                    _logger.WarnFormat("No Serial Node list in: {0}", xmlCommandNode);
                    return true;
                }

                foreach (XmlNode nd in serialNumbers)
                {
                    var mac = new EUI64MAC {SerialNumber = uint.Parse(nd.InnerText)};

                    if (Nanos.Instance.ContainsKey(mac.Value))
                    {
                        // The cast to IDictionary gives access to the Remove overload that reports
                        // success as a bool.
                        if (!((IDictionary<ulong, INano>)Nanos.Instance).Remove(mac.Value))
                        {
                            _logger.ErrorFormat("Failed to remove Nano {0}", mac.FormattedValue);
                            blRetVal = false;
                        }
                    }
                    else
                    {
                        _logger.InfoFormat("{0} is not present in Nano collection", mac.FormattedValue);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to Delete the Nanos", ex);
                blRetVal = false;
            }

            return blRetVal;
        }

        /// <summary>
        /// Adds each listed Nano and binds it to an air channel. Unlike the other handlers it has
        /// no try/catch, so parse and database exceptions reach the caller, and serials after a
        /// failing one are never processed.
        /// </summary>
        private static void HandleAddNano(XmlNode xmlCommandNode)
        {
            if (xmlCommandNode == null)
            {
                throw new ArgumentNullException("xmlCommandNode");
            }

            var serialNodeList = xmlCommandNode.SelectNodes("serial");

            if (serialNodeList == null)
            {
                _logger.WarnFormat("No Serial Node list in: {0}", xmlCommandNode);
                return;
            }

            EUI64MAC mac = null;
            SqlParameter[] prms = null;

            foreach (XmlNode nd in serialNodeList)
            {
                mac = new EUI64MAC {SerialNumber = uint.Parse(nd.InnerText)};
                prms = new[]
                {
                    new SqlParameter("@serial_number", SqlDbType.BigInt) {Value = mac.SerialNumber}
                };

                // Clears the request flag for this serial before the Nano is added or bound.
                DataProvider.ExecuteNonQuery(
                    "update airsystem_nanos set nano_requested = 0 where serial_number = @serial_number", prms);

                // A serial that is already in the collection is not added again, but it still goes
                // through the binding loop below.
                if (Nanos.Instance.ContainsKey(mac.Value))
                {
                    _logger.InfoFormat("Nano {0} Already Added", mac.FormattedValue);
                }
                else
                {
                    Nanos.Instance.Add(mac, GetSiteId());
                }

                // You need to let any new Nano have knowledge of it's AirChannels
                lock (AirChannels.InstanceModificationLock)
                {
                    foreach (var ac in AirChannels.Instance)
                    {
                        // The loop breaks on the first channel whose Bind returns true, so each
                        // call binds the Nano to at most one channel.
                        if (Nanos.Instance[mac.Value].Bind(ac.Value))
                        {
                            _logger.InfoFormat("Binding {0} to {1}", mac.SerialNumber, EUI64MAC.MacAddressToSerialNumber(ac.Key));
                            break;
                        }
                    }
                }
            }

            // This runs after every serial has been handled and has no WHERE clause, so it resets
            // the flag on every row in the table.
            DataProvider.ExecuteNonQuery("update airsystem_nanos set nano_requested = 0");
        }

        /// <summary>
        /// Opens doors for each target. The instruction child gives the device id and the
        /// deviceNumber child gives the Nano serial. The result is true only if every target
        /// opened; a missing deviceNumber, an unknown Nano, a false from OpenDoor or the time limit
        /// each count as a failure.
        /// </summary>
        private static bool HandleCommandOpenDoors(XmlNode xmlCommandNode)
        {
            if (xmlCommandNode == null)
            {
                throw new ArgumentNullException("xmlCommandNode");
            }

            var deviceNodes = xmlCommandNode.SelectNodes("target");
            if (deviceNodes == null)
            {
                _logger.WarnFormat("OpenDoor Instruction Target Node Invalid: {0}", xmlCommandNode.InnerText);
                return true;
            }

            // One EUI64MAC is reused for all targets. If a target has no deviceNumber, the serial
            // from the previous target stays in it and is what the failure log prints.
            var serialNumber = new EUI64MAC();

            var failures = 0;
            _logger.Info("Processing OpenDoor Instruction");
            // A single start time covers the whole instruction, so all targets share the 10-second
            // budget. For example, if the first three targets take 4 s each, the fourth sees 12 s
            // elapsed and is skipped, as is every later target, and each is counted as a failure.
            var start = DateTime.UtcNow;

            foreach (XmlNode nd in deviceNodes)
            {
                var blDoorOpened = false;

                var instruction = nd.SelectSingleNode("instruction");
                uint deviceId = 0;

                if (instruction == null)
                {
                    _logger.WarnFormat("OpenDoor Instruction Invalid in: {0}", nd.InnerText);
                }
                else
                {
                    // If the instruction child is missing, deviceId stays 0 and OpenDoor is still
                    // called with 0.
                    deviceId = uint.Parse(instruction.InnerText);
                }

                var devIdNode = nd.SelectSingleNode("deviceNumber");

                if (devIdNode == null)
                {
                    _logger.WarnFormat("OpenDoor Target Device Invalid in: {0}", nd.InnerText);
                }
                else
                {
                    serialNumber.SerialNumber = uint.Parse(devIdNode.InnerText);

                    try
                    {
                        var deltaInSeconds = DateTime.UtcNow - start;
                        if (deltaInSeconds.TotalSeconds > 10)
                        {
                            _logger.InfoFormat("Nano {0} OpenDoor (Took Too Long: {1})", serialNumber.SerialNumber, deltaInSeconds.TotalSeconds);
                            _logger.WarnFormat("Nano {0} OpenDoor: CheckConnection Skipped Due To Delay", serialNumber.SerialNumber);
                        }
                        else
                        {
                            blDoorOpened = Nanos.Instance[serialNumber.Value].OpenDoor(deviceId);
                            _logger.InfoFormat("Nano OpenDoor: {0}", blDoorOpened);
                        }
                    }
                    catch (KeyNotFoundException)
                    {
                        _logger.ErrorFormat("Nano {0} was not found in collection.", serialNumber.FormattedValue);
                    }
                }

                if (blDoorOpened)
                {
                    continue;
                }

                failures++;
                _logger.ErrorFormat("Could not open door for '{0}'", serialNumber.ToString());
            }

            return failures == 0;
        }

        private void Init()
        {
            // The registry value overrides _maxParallelActions only when it is positive. Zero or a
            // negative value keeps the existing setting.
            var val = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey(@"SOFTWARE\Zalleren\Net2"), "AirActionsSimultaneous");
            if (val > 0)
            {
                _maxParallelActions = val;
            }
            _logger.InfoFormat("Max Parallel Air Server Actions {0}", _maxParallelActions);

            // Share the connection string so all threads sending results to have their own connection.
            PersistentSQLQueue.DbConnectionString = DataProvider.ConnectionString;

            _logger.Info("Initialising Air Comms Server");
            // Nano notifications are passed on to this server's own subscribers through
            // HandleNet2EventNotificationEvent.
            Nanos.Instance.Net2EventNotificationEvent += HandleNet2EventNotificationEvent;

            Thread.CurrentThread.Name = "Air Server Main Thread";
            
            // Load the Event Queue
            #pragma warning disable S1854 // Unused assignments should be removed
            #pragma warning disable S1481 // Unused local variables should be removed
            var eventQueue = PersistentSQLQueue.Instance;
            #pragma warning restore S1854 // Unused assignments should be removed
            #pragma warning restore S1481 // Unused local variables should be removed

            // Load the Nanos
            _ = Nanos.Instance;

            // Create the Event Timer
            _refreshThrottleTimer = new Timer(HandlerRefreshThrottleTimer);
            // A due time of 0 makes the first callback run at once, and the callback then repeats
            // every 250 ms on a thread-pool thread. Storing the timer in a field keeps it
            // referenced.
            _refreshThrottleTimer.Change(0, 250);
        }

        /// <summary>
        /// Only the notification payload is passed on; the sender is dropped.
        /// </summary>
        private void HandleNet2EventNotificationEvent(object sender, Net2NotificationEventArgs e)
        {
            RaiseNet2EventNotificationEvent(e.Notification);
        }

        private static bool HandleCommandReinstate(XmlNode xmlInstructionDoc)
        {
            var serialNodes = xmlInstructionDoc.SelectNodes("Reinstate/target/serialNumber");
            if (serialNodes == null)
            {
                _logger.WarnFormat("No Serial Nodes found inside: {0}", xmlInstructionDoc);
                return true;
            }

            // Each serial is parsed with the invariant culture and converted to a MAC-address key.
            // No try/catch is present, so a parse error reaches the caller before Reinstate is
            // called.
            var deviceKeys = serialNodes.Cast<XmlNode>().Select(nd => EUI64MAC.SerialNumberToMacAddress(uint.Parse(nd.InnerText, CultureInfo.InvariantCulture))).ToList();

            return Nanos.Instance.Reinstate(deviceKeys);
        }

        /// <summary>
        /// Deletes every listed card from every Nano in the collection, running one statement per
        /// pair. For example, 3 Nanos and 2 cards give 6 deletes. Any exception makes the result
        /// false.
        /// </summary>
        private static bool HandleDeleteCards(XmlNode xmlInstructionNode)
        {
            var retVal = true;

            try
            {
                var xnlSerialNodes = xmlInstructionNode.SelectNodes("DeleteCards/target/serialNumber");
                if (xnlSerialNodes == null)
                {
                    _logger.WarnFormat("No Serial Nodes found inside: {0}", xmlInstructionNode.InnerText);
                    return retVal;
                }

                // All card numbers are parsed before any delete runs, so one bad value ends the
                // method before the database is changed.
                var cardNumbers = xnlSerialNodes.Cast<XmlNode>().Select(cn => uint.Parse(cn.InnerText)).ToList();
                
                try
                {
                    # pragma warning disable S1854 // Unused assignments should be removed
                    # pragma warning disable S1481 // Unused local variables should be removed
                    foreach (var nano in Nanos.Instance)
                    # pragma warning restore S1854 // Unused assignments should be removed
                    # pragma warning restore S1481 // Unused local variables should be removed
                    {
                        foreach (var card in cardNumbers)
                        {
                            DataProvider.ExecuteNonQuery(string.Format("delete from airsystem_nano_cards where card_number={0} and nano_serial={1}", card, nano.Value.Eui64Mac.SerialNumber));
                        }
                    }
                }
                finally
                {
                    // ClearLockRequest runs even when a delete throws. The exception then reaches
                    // the outer catch, which returns false.
                    Nanos.Instance.ClearLockRequest();
                }
            }
            catch(Exception ex)
            {
                _logger.Error("Failed to Delete Cards from the Nano", ex);
                retVal = false;
            }

            return retVal;
        }

        private static bool HandleDeleteUsers(XmlNode xmlInstructionNode)
        {
            var retVal = true;

            try
            {
                var xmlSerialNodes = xmlInstructionNode.SelectNodes("DeleteUsers/target/serialNumber");
                if (xmlSerialNodes == null)
                {
                    _logger.WarnFormat("No Serial Nodes found inside: {0}", xmlInstructionNode.InnerText);
                    return retVal;
                }

                var userNames = xmlSerialNodes.Cast<XmlNode>().Select(cn => cn.InnerText).ToList();
                
                try
                {
                    # pragma warning disable S1854 // Unused assignments should be removed
                    # pragma warning disable S1481 // Unused local variables should be removed
                    foreach (var nano in Nanos.Instance)
                    # pragma warning restore S1854 // Unused assignments should be removed
                    # pragma warning restore S1481 // Unused local variables should be removed
                    {
                        foreach (var user in userNames)
                        {
                            // The user name goes in as a parameter, and a null maps to DBNull. The
                            // Nano serial is formatted into the SQL text.
                            DataProvider.ExecuteNonQuery(
                                string.Format("delete from airsystem_nano_users where user_name=@user_name and nano_serial={0}", nano.Value.Eui64Mac.SerialNumber),
                                new[] {new SqlParameter("@user_name", (object)user ?? DBNull.Value)});
                        }
                    }
                }
                finally
                {
                    Nanos.Instance.ClearLockRequest();
                }
            }
            catch(Exception ex)
            {
                _logger.Error("Failed to Delete Users from the Nano", ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Reloads each listed user id from the database into the Nanos. With no Nanos present it
        /// returns true without reading the XML.
        /// </summary>
        private static bool HandleSetUserRecord(XmlNode xmlCommandNode)
        {
            var blResult = true;

            try
            {
                if(Nanos.Instance.Count <= 0)
                {
                    _logger.Info("No Nanos Present");
                    return blResult;
                }

                var users = xmlCommandNode.SelectNodes("SetUserRecord/target/user_id");
                if (users == null)
                {
                    _logger.WarnFormat("No User Nodes found inside: {0}", xmlCommandNode.InnerText);
                    return true;
                }

                foreach (XmlNode node in users)
                {
                    // A false result marks the whole call as failed but the remaining users are
                    // still processed. An int.Parse failure ends the loop and returns false
                    // through the catch.
                    if (!Nanos.Instance.SetUserRecordFromDatabase(int.Parse(node.InnerText)))
                    {
                        _logger.ErrorFormat("Nano User Update to:{0} Failed", int.Parse(node.InnerText));
                        blResult = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error Updating Nano User", ex);
                blResult = false;
            }

            return blResult;
        }

        #endregion
    }
}
