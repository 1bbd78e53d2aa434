using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Security.Permissions;
using System.Security.Principal;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Data.SqlTypes;
using System.ServiceProcess;
using System.Timers;
using log4net;

using Zalleren.Comms;
using Zalleren.Net2.Interfaces;
using Zalleren.Net2.BusinessFunctionality;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.Net2.Net2SvrComms;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Core;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.OccurrenceController;

namespace Zalleren.Remoting.Engine
{
    [VerifyPermissions]
    public partial class RemotingLayer : ContextBoundObject, IRemotingLayer, IOEMServices, IDisposable
    {
        /// <summary>
        /// Static, so every RemotingLayer instance in the process shares one engine manager. Its
        /// CommsSvr is what the door, alarm-flash and anti-passback calls talk to, and it also
        /// answers Connect, Disconnect and permission lookups. Dispose(bool) on any instance
        /// disposes it and sets it to null for all of them.
        /// </summary>
        private static EngineManager _remoteEngineManager;
        private static readonly log4net.ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static lock shared by all instances, guarding the hand-off of notifications through
        /// _eventsQueue into _validAccessEvents. Every acquire here passes a timeout in
        /// milliseconds. When the timeout expires, ReaderWriterLock throws ApplicationException,
        /// which each caller in this class catches, so a busy lock makes the operation fail instead
        /// of wait.
        /// </summary>
        private static readonly System.Threading.ReaderWriterLock _rwLock = new System.Threading.ReaderWriterLock();

        /// <summary>
        /// Instance lock taken only by RegisterDeviceInterest, so registrations against one
        /// instance run one at a time. It does not guard the monitoring dictionaries, which other
        /// methods touch without it.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Set at the end of Dispose(bool) so that a second call returns at once instead of
        /// disposing the shared engine manager again.
        /// </summary>
        private bool _alreadyDisposed = false;
        /// <summary>
        /// Together with _serverLastStarted, passed to EngineStatus.GetStatus by both
        /// ViewServerStatus overloads to describe the running server in the status XML.
        /// </summary>
        private string _hostName;
        private DateTime _serverLastStarted;
        /// <summary>
        /// Handler attached to CommsSvr.Net2NotificationEvent. StopMonitoringAcu detaches it once
        /// no ACU is monitored, and Dispose(bool) detaches it on teardown. Both set the field to
        /// null afterwards, so null means no subscription is held through this field.
        /// </summary>
        private Net2NotificationEventHandler _notificationDelegate;

        /// <summary>
        /// Keyed by the ACU address a notification carries in Addrs; each value lists the tickets
        /// of clients monitoring that ACU. ViewServerStatus copies each queued notification to
        /// every listed ticket. StopMonitoringAcu drops a key as soon as its list becomes empty, so
        /// after that call no key is left mapping to an empty list.
        /// </summary>
        private Dictionary<uint, List<Guid>> _monitoredAcus;
        /// <summary>
        /// Reverse of _monitoredAcus: for each client ticket, the ACU serial numbers it watches.
        /// Disconnect walks this list to stop every monitor a client still holds, and
        /// StopMonitoringAcu removes the ticket once its list is empty.
        /// </summary>
        private Dictionary<Guid, List<uint>> _clientInterest;
        /// <summary>
        /// Pending notifications per client ticket, waiting for that client's next
        /// ViewServerStatus(Guid) call, which reports them and then removes them. Changes here take
        /// _rwLock, and RegisterDeviceInterest hands this dictionary to the registrar together with
        /// that lock.
        /// </summary>
        private Dictionary<Guid, List<INet2Notify>> _validAccessEvents;
        /// <summary>
        /// Notifications accepted by the event callback but not yet copied to per-ticket lists. The
        /// callback enqueues under the writer lock and ViewServerStatus(Guid) drains the whole
        /// queue, so one client's poll distributes events for all monitoring clients.
        /// </summary>
        private Queue<Net2Notification> _eventsQueue;

        /// <summary>
        /// Stores XML device interests per client and removes them by interest id or by client
        /// ticket; after a rejected registration, its LastValidationReport holds the reason.
        /// </summary>
        private OccurrenceRegistrar _notificationsRegister;
        /// <summary>
        /// Holds occurrences addressed to a client ticket; ViewServerStatus(Guid) collects them and
        /// merges them into that client's pending list.
        /// </summary>
        private OccurrencePostBox _notificationsPostBox;
        private OccurrenceDistributor _notificationsDistributor;

        private System.Threading.Timer _occurrenceThrottleTimer;

        /// <summary>
        /// Returning null means .NET Remoting gives this object no lease, so it never expires
        /// through lease timeout. Its fields, including the monitoring dictionaries and
        /// LastErrorMessage, therefore persist across client calls for as long as the host keeps
        /// the object.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Runs on whatever thread raises the notification event. It queues only notifications with
        /// a positive Addrs whose NotificationType is SlotEvent or PcsEvent, and only while at
        /// least one ACU is monitored. Everything else is logged on arrival and then dropped.
        /// </summary>
        private void _remoteEngineManager_Net2Event(object sender, Net2NotificationEventArgs e)
        {
            _logger.InfoFormat("Net2Event Notification Received: {0}, card number {1}", e.Notification.EventType, e.Notification.CardNumber);

            try
            {
                // An Addrs of zero is never queued; only notifications that name a device address
                // can later be matched against the keys of _monitoredAcus.
                if (e.Notification.Addrs > 0)
                {
                    // Filtering reads NotificationType; SlotEvent and PcsEvent are the only kinds
                    // that pass on to the queue.
                    if ((e.Notification.NotificationType == EventType.SlotEvent) || (e.Notification.NotificationType == EventType.PcsEvent))
                    {
                        // With nothing monitored, ViewServerStatus would discard a queued
                        // notification anyway, because it only forwards notifications whose Addrs
                        // is a key of _monitoredAcus. Skipping the enqueue keeps the queue from
                        // growing while no ACU is watched.
                        if (_monitoredAcus.Count > 0)
                        {
                            // Waits at most 10 ms. If the lock stays busy longer,
                            // ApplicationException is thrown and the catch below logs it, so this
                            // notification is lost rather than retried.
                            _rwLock.AcquireWriterLock(10);
                            _eventsQueue.Enqueue(e.Notification);
                            _rwLock.ReleaseLock();
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Logs only the exception message, at Info level; the source of the notification
                // never sees the error.
                _logger.InfoFormat("Error on Net2 Notification Callback: {0}", x.Message);
            }
        }

        /// <summary>
        /// The signature matches TimerCallback, so it fits _occurrenceThrottleTimer. Each tick asks
        /// the OccurrenceThrottle singleton to process its notify queue, and being static the
        /// method touches no instance state.
        /// </summary>
        private static void OccurrenceThrottleTimerEvent(Object state)
        {
            OccurrenceThrottle.Instance.ThrottleNotifyQueue();
        }

        /// <summary>
        /// Return the default user department id
        /// held in OEMSettings
        /// </summary>
        /// <returns></returns>
        private static int DefaultDepartment
        {
            get
            {
                // The OEM setting comes back as a raw byte blob, and its first four bytes become
                // an Int32 in the machine's byte order: on a little-endian host the blob 05 00 00
                // 00 gives 5. A missing setting gives 0. A blob shorter than four bytes makes
                // BitConverter throw, and nothing in this property catches it.
                byte[] blob = DataProvider.GetOemSetting("DefaultDepartment");
                if (blob != null)
                {
                    return BitConverter.ToInt32(blob, 0);
                }
                else
                {
                    return 0;
                }
            }

        }

        private static int DefaultAccessLevel
        {
            get
            {
                // Same encoding and fallback as DefaultDepartment: the first four bytes of the
                // blob read as an Int32, or 0 when the setting is absent.
                byte[] blob = DataProvider.GetOemSetting("DefaultAccessLevel");
                if (blob != null)
                {
                    return BitConverter.ToInt32(blob, 0);
                }
                else
                {
                    return 0;
                }
            }

        }

        #region IRemotingLayer Members

        /// <summary>
        /// Written by almost every method when it fails, from the exception text or a fixed
        /// message, so a remoting client can ask why a call returned false, null or zero. Only this
        /// class can set it. A successful call leaves it unchanged, except
        /// RequestEasyproxDiagnostics, so after a success it can still hold the text of an earlier
        /// failure.
        /// </summary>
        public string LastErrorMessage { get; private set; }


        public string EncryptedConnectionString
        {
            get
            {
                // Computed on every read by passing DataProvider.ConnectionString through
                // Net2Encryption.RijndaelEncrypt. There is no try block, so an encryption or
                // settings error reaches the remoting client as an exception.
                return Net2Encryption.RijndaelEncrypt(DataProvider.ConnectionString);
            }
        }

        /// <summary>
        /// Requests the engine OpenDoor method for the Net2 TDoor class
        /// </summary>
        /// <param name="serialNumber">identifies the door to be operated</param>
        /// <returns></returns>
        public bool OpenDoor(uint serialNumber)
        {
            bool success = false;

            try
            {
                // The acting user comes from the call context, not from an argument. If the
                // permission check refuses the door, the method returns false without touching
                // LastErrorMessage, so the caller sees false with no new message.
                int UserId = GetContextUserId();

                if (DoorManager.IsUserPermittedThroughDoor((uint)UserId, serialNumber, 4, DateTime.Now))
                {   // 4 == default passage mode for engine "OpenDoor"
                    // The trailing 0 is passed through unchanged to DoorManager.OpenDoor, along
                    // with the shared CommsSvr and the acting user id.
                    success = DoorManager.OpenDoor(_remoteEngineManager.CommsSvr, serialNumber, UserId, 0);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:OpenDoor().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool OpenDoor(uint[] serialNumber)
        {
            bool success = false;
            try
            {
                int userId = GetContextUserId();

                // Keeps only the doors this user may pass right now, using passage mode 4. For
                // serials {10, 11, 12} where only 11 is permitted, the array {11} is sent on.
                // Denied doors are left out without any message.
                var PermittedSerialNumbers = serialNumber.Where(delegate(uint sn) { return DoorManager.IsUserPermittedThroughDoor((uint)userId, sn, 4, DateTime.Now); }).ToArray();

                // GetContextUserId is read a second time here; within one call it names the same
                // user as userId above.
                success = DoorManager.OpenDoor(_remoteEngineManager.CommsSvr, PermittedSerialNumbers, GetContextUserId());

            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:OpenDoor().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool InitiateLockdown()
        {
            bool success = false;

            try
            {
                // Lockdown runs only when Net2Settings reports it configured. Throwing inside the
                // try routes the refusal through the catch, so it is logged as an error and lands
                // in LastErrorMessage like any other failure.
                if (Net2Settings.SecurityLockDownConfigured)
                {
                    success = EventManager.InitiateLockdown();
                }
                else
                {
                    throw new Exception("Requested lockdown function has not been configured");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:InitiateLockdown().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool EndLockdown()
        {
            bool success = false;

            try
            {
                if (Net2Settings.SecurityLockDownConfigured)
                {
                    success = EventManager.EndLockdown();
                }
                else
                {
                    // Unlike InitiateLockdown, this refusal is stored in LastErrorMessage directly
                    // and is not logged.
                    LastErrorMessage = "Requested end lockdown function has not been configured";
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:EndLockdown().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public string[] ViewOemSettings()
        {
            string[] oemSettingNames = null;
            try
            {
                // Returns the setting names from StorageManager, or null when that call throws.
                oemSettingNames = StorageManager.ViewOemSettings();
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:ViewOemSettings().", ex);
                LastErrorMessage = ex.Message;
            }

            return oemSettingNames;
        }

        public byte[] GetOemSetting(string name)
        {
            byte[] blob = null;
            try
            {
                // The raw blob from DataProvider, or null if the call throws. The
                // DefaultDepartment and DefaultAccessLevel properties read their values through
                // the same DataProvider method.
                blob = DataProvider.GetOemSetting(name);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:GetOemSetting().", ex);
            }

            return blob;
        }

        public int UpdateOemSetting(string name, byte[] data)
        {
            int nRecords = 0;
            try
            {
                // Returns the record count from DataProvider. Zero is returned both when nothing
                // was updated and when the call throws, so only the log and LastErrorMessage tell
                // these cases apart.
                nRecords = DataProvider.UpdateOemSetting(name, data);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:UpdateOemSetting().", ex);
            }

            return nRecords;
        }

        public bool DeleteOemSetting(string name)
        {
            bool blnSuccess = false;
            try
            {
                // False both on exception and when DataProvider itself reports that nothing was
                // deleted.
                blnSuccess = DataProvider.DeleteOemSetting(name);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:DeleteOemSetting().", ex);
            }

            return blnSuccess;
        }

        public byte[] GetApplicationSetting(string applicationName, string settingName, string userName)
        {
            byte[] blob = null;
            try
            {
                // Looks the blob up by application, setting and user name; null if the call
                // throws.
                blob = DataProvider.GetApplicationSetting(applicationName, settingName, userName);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:GetApplicationSetting().", ex);
            }

            return blob;
        }

        public bool SetApplicationSetting(string applicationName, string settingName, string userName, byte[] valueBlob)
        {
            bool success = false;
            try
            {
                // SaveApplicationSetting returns nothing, so success means only that it completed
                // without throwing.
                DataProvider.SaveApplicationSetting(applicationName, settingName, userName, valueBlob);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:SetApplicationSetting().", ex);
            }

            return success;
        }

        // Used in older clients
        public bool SetFieldname(int fieldId, string value)
        {
            bool success = false;
            try
            {
                // Both values go in as typed parameters. The NVarChar parameter has no declared
                // size, so SqlClient sizes it from the value.
                SqlParameter[] sqlParams = {new SqlParameter("@FieldNameID", SqlDbType.Int) {Value = fieldId}, 
                                            new SqlParameter("@Fieldname", SqlDbType.NVarChar) {Value = value}
                                           };

                // The scalar result of Net2Sdk_SetFieldname is discarded, so success means only
                // that the procedure ran without throwing. The two catch blocks below handle
                // SqlException and other exceptions identically.
                DataProvider.ExecuteScalar("Net2Sdk_SetFieldname", sqlParams);
                success = true;
            }
            catch (SqlException ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:SetFieldname().", ex);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:SetFieldname().", ex);
            }


            return success;
        }

        public bool ControlDoorEx(Int32 address, byte relay, byte function, UInt32 doorOpenTime, byte ledFlash)
        {
            bool success = false;
            try
            {
                int UserId = GetContextUserId();

                // Only functions 1 and 2 require the context user to be permitted through the
                // door; any other function value skips the check and counts as permitted. For
                // example, function 3 goes straight to ControlDoorEx, while function 1 for a user
                // without rights stops here. The signed address is cast to uint and used as the
                // door serial number in the check.
                bool isUserPermitted = function == 2 || function == 1 ? DoorManager.IsUserPermittedThroughDoor((uint)UserId, (uint)address, 4, DateTime.Now) : true;

                if (isUserPermitted)
                {   // 4 == default passage mode for engine "OpenDoor"
                    success = DoorManager.ControlDoorEx(_remoteEngineManager.CommsSvr, address, relay, function, doorOpenTime, ledFlash);
                }
                else
                {
                    // Set when the permission check refuses function 1 or 2; the method then
                    // returns false without sending anything to the door.
                    LastErrorMessage = "User is not permitted through the door. ControlDoorEx may have fail since it for pulse,momentary close and open.";
                }
            }
            catch (Exception ex)
            {
                // The log line records every argument of the call; the exception text itself goes
                // to LastErrorMessage.
                _logger.ErrorFormat("Error in RemotingLayer:ControlDoorEx() address : {0}, relay :  {1}, function : {2}, doorOpenTime :{3}, ledFlash : {4})", address, relay, function, doorOpenTime, ledFlash);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool OpenDoor(string doorName)
        {

            // The name lookup runs before OpenDoor(uint) enters its try block. A name with no
            // matching ACU therefore raises an exception out of this method instead of returning
            // false with LastErrorMessage set.
            return OpenDoor(GetSerialNumberForDoorName(doorName));
        }

        public bool OpenDoor(uint serialNumber, uint doorOpenTime)
        {
            bool success = false;

            try
            {
                int UserId = GetContextUserId();

                if (DoorManager.IsUserPermittedThroughDoor((uint)UserId, serialNumber, 4, DateTime.Now))
                {   // 4 == default passage mode for engine "OpenDoor"
                    // This overload passes DoorManager the whole engine manager and the requested
                    // open time, rather than the CommsSvr and trailing 0 used by the
                    // single-argument OpenDoor.
                    success = DoorManager.OpenDoor(_remoteEngineManager, serialNumber, doorOpenTime, UserId);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:OpenDoor().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool OpenDoor(uint serialNumber, Guid operatorId)
        {
            bool success = false;

            try
            {
                // The acting user is resolved from the operator ticket argument through the
                // OPERATORS table rather than from the call context. Both the permission check and
                // the door command then run as that operator's UserID.
                SqlParameter[] prms = new SqlParameter[] { new SqlParameter("@operatorTicket", SqlDbType.UniqueIdentifier) { Value = operatorId } };
                int userId = Convert.ToInt32(DataProvider.ExecuteScalar("SELECT UserID FROM OPERATORS WHERE TICKET = @operatorTicket", prms));

                if (DoorManager.IsUserPermittedThroughDoor((uint)userId, serialNumber, 4, DateTime.Now))
                {   // 4 == default passage mode for engine "OpenDoor"
                    success = DoorManager.OpenDoor(_remoteEngineManager.CommsSvr, serialNumber, userId, 0);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:OpenDoor().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        private uint GetSerialNumberForDoorName(string doorName)
        {
            // Finds the ACU whose description equals doorName, sent as NVarChar(32). If several
            // ACUs share that description, the first row returned is used.
            using (var ds = DataProvider.GetDataSet(
                "select serialnumber from acus where description = @doorName", 
                    new SqlParameter[] { 
                        new SqlParameter("@doorName", SqlDbType.NVarChar, 32) { Value = doorName } }))
            {
                // The column must hold an int for the unboxing cast to succeed; the value is then
                // reinterpreted as uint. With no matching row, Rows[0] throws
                // IndexOutOfRangeException, and the using block still disposes the DataSet.
                return (uint)(int)ds.Tables[0].Rows[0]["serialnumber"]; 
            }
        }

        /// <summary>
        /// Begins detection of new devices added to the Net2 network from 
        /// any of the communication ports (Serial, TCP/IP) configured.
        /// </summary>
        /// <returns>Returns true if successful</returns>
        public bool Detect()
        {
            bool success = false;
            try
            {
                // Detection is requested through the shared CommsSvr; the catch below also forces
                // success back to false.
                success = DoorManager.Detect(_remoteEngineManager.CommsSvr);
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:Detect().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Add a new ACU to the Net2 installation - device will be added 
        /// to the default door group - main.
        /// </summary>
        /// <param name="serialNumber">the serial number of the ACU to add</param>
        /// <param name="deviceType">The type of the ACU to add</param>
        /// <returns>Returns true if successful</returns>
        public bool AddACU(int serialNumber, int deviceType)
        {
            bool success = false;
            try
            {
                // The cast from int to DeviceType accepts any integer, including values with no
                // named member, and passes it on unchecked.
                success = DoorManager.AddAcu(_remoteEngineManager, serialNumber, (DeviceType)deviceType);
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:AddACU().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Add a new ACU to the Net2 installation
        /// </summary>
        /// <param name="serialNumber">the serial number of the ACU to add</param>
        /// <param name="deviceType">The type of the ACU to add</param>
        /// <param name="doorGroupId">The doorgroup to put the ACU into</param>
        /// <returns>Returns true if successful</returns>
        public bool AddACU(int serialNumber, int deviceType, int doorGroupId)
        {
            bool success = false;
            try
            {
                // Same as the two-argument form, but places the ACU in doorGroupId instead of the
                // default group.
                success = DoorManager.AddAcu(_remoteEngineManager, serialNumber, (DeviceType)deviceType, doorGroupId);
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:AddACU().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Delete an ACU from the Net2 installation
        /// </summary>
        /// <param name="serialNumber">the serial number of the ACU to delete</param>
        /// <returns>Returns true if successful</returns>
        public bool DeleteACU(int serialNumber)
        {
            bool success = false;
            try
            {
                // Passes the context user id along with the serial number, where AddACU passes the
                // engine manager instead.
                success = DoorManager.DeleteAcu(serialNumber, GetContextUserId());
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:DeleteACU().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool AreDoorsBeingSynchronised()
        {
            bool handle = false;
            try
            {
                // Reports whether DoorManager is currently synchronising doors. An exception
                // yields false, the same value as "not synchronising".
                handle = DoorManager.AreDoorsBeingSynchronised();
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:AreDoorsBeingSynchronised().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
                handle = false;
            }

            return handle;
        }

        /// <summary>
        /// Method to set the door open time of a specific ACU
        /// </summary>
        /// <param name="acuAddress">ACU Address</param>
        /// <param name="doorOpenTime">New door open time</param>
        /// <returns></returns>
        public bool SetDoorOpenTime(int acuAddress, int doorOpenTime)
        {
            bool success = false;

            try
            {
                // No permission check is made here, unlike the OpenDoor overloads; the address and
                // time go straight to DoorManager.
                success = DoorManager.SetDoorOpenTime(acuAddress, doorOpenTime);
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:SetDoorOpenTime().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Requests the engine ClosDoor method for the Net2 TDoor class
        /// </summary>
        /// <param name="serialNumber">identifies the door to be operated</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool CloseDoor(uint serialNumber)
        {
            bool success = false;

            try
            {
                // Closing needs no permission check; in this class only opening, holding open and
                // ControlDoorEx functions 1 and 2 test the context user.
                success = DoorManager.CloseDoor(_remoteEngineManager.CommsSvr, serialNumber);
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:CloseDoor().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Requests the engine HoldDoorOpen method for the Net2 TDoor class
        /// </summary>
        /// <param name="serialNumber">identifies the door to be operated</param>
        /// <returns></returns>
        public bool HoldDoorOpen(uint serialNumber)
        {
            bool success = false;

            try
            {
                // Uses the same passage mode 4 check as OpenDoor, then asks CommsSvr to hold the
                // door open.
                if (DoorManager.IsUserPermittedThroughDoor((uint)GetContextUserId(), serialNumber, 4, DateTime.Now))
                {   // 4 == default passage mode for engine "OpenDoor"
                    success = DoorManager.HoldDoorOpen(_remoteEngineManager.CommsSvr, serialNumber);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:HoldDoorOpen().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Requests access through an auxiliary device. In practice for ACU's this means providing information on the 
        /// location of an input device connected to that acu.
        /// Not visible to external clients
        /// </summary>
        /// <param name="identity">Device identifier, driver specific</param>
        /// <param name="userToken">User token, driver specific string</param>
        /// <returns>True if Successfull, False otherwise</returns>
        public bool RequestAccess(string readerIdentity, string userToken, string readerType)
        {
            bool bSuccess =false;

            try
            {
                // Enum.Parse matches readerType against the member names of AuxiliaryDeviceTypes,
                // case-sensitively, or accepts a numeric string. An unknown name throws
                // ArgumentException, which the catch turns into false.
                var readerTypeEnumVal = (AuxiliaryDeviceManager.AuxiliaryDeviceTypes)Enum.Parse(typeof(AuxiliaryDeviceManager.AuxiliaryDeviceTypes), readerType);

                var doorAccessResult = AuxiliaryDeviceManager.IsAuxiliaryDeviceAccessValid(readerIdentity, 
                    readerTypeEnumVal, 
                    userToken);

                // AuxiliaryDeviceManager decides access from the reader identity, reader type and
                // token, and returns the serial number of the door to open.
                if (doorAccessResult.accessPermitted)
                {
                    // No call-context user is involved: -1 is passed as the user id, with the same
                    // trailing 0 as OpenDoor(uint).
                    bSuccess = DoorManager.OpenDoor(_remoteEngineManager.CommsSvr, doorAccessResult.deviceSerialNo, -1, 0);
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return bSuccess;
        }

        public bool SilenceAlarm(uint[] serialNos)
        {
            bool success = false;
            try
            {
                // AcknowledgeAlarm and both AcknowledgeAlarms overloads also call this method;
                // they ignore its result and rely only on its side effect.
                success = DoorManager.SilenceAlarm(serialNos);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }
            return success;
        }


        /// <summary>
        /// Checks whether a user is permitted through a door.
        /// Not visible to external clients.
        /// </summary>
        /// <param name="userId">The ID of the user to check</param>
        /// <param name="acuSerialNumber">The serial number of the ACU to check</param>
        /// <param name="acuSubAddress">The sub address of the ACU to check</param>
        /// <param name="dateTime">The date and time to use to check the user permission</param>
        /// <returns>Returns true if the user is permitted or false otherwise</returns>
        public bool IsUserPermittedThroughDoor(uint userID, uint acuSerialNumber, uint acuSubAddress, DateTime dateTime)
        {
            bool success = false;
            try
            {
                // Plain forwarder for a numeric user id; the Guid overload below resolves the id
                // first and then makes the same DoorManager call.
                success = DoorManager.IsUserPermittedThroughDoor(userID, acuSerialNumber, acuSubAddress, dateTime);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        /// <summary>
        /// Checks whether a user is permitted through a door.
        /// </summary>
        /// <param name="userGUID">The GUID of the user to check</param>
        /// <param name="acuSerialNumber">The serial number of the ACU to check</param>
        /// <param name="acuSubAddress">The sub address of the ACU to check</param>
        /// <param name="dateTime">The date and time to use to check the user permission</param>
        /// <returns>Returns true if the user is permitted or false otherwise</returns>
        public bool IsUserPermittedThroughDoor(Guid userGUID, uint acuSerialNumber, uint acuSubAddress, DateTime dateTime)
        {
            bool success = false;
            try
            {
                var dsUsers = DataProvider.GetDataSet("SELECT * FROM Users WHERE UserToken = @userToken",
                    new SqlParameter[] { new SqlParameter("@userToken", SqlDbType.UniqueIdentifier) { Value = userGUID } });

                // Only a unique match proceeds. No row, or more than one row for the same token,
                // returns false without setting LastErrorMessage.
                if (dsUsers.Tables[0].Rows.Count == 1)
                {
                    // UserID goes through Convert.ToInt32 and is then cast to uint for the check.
                    success = DoorManager.IsUserPermittedThroughDoor(
                        (uint)Convert.ToInt32(dsUsers.Tables[0].Rows[0]["UserID"]), acuSerialNumber, acuSubAddress, dateTime);
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public DataSet GetEventDescriptions(uint fromEventID, uint toEventID)
        {
            DataSet eventDescriptions = null;
            try
            {
                // Both bounds are widened from uint to long and sent as BigInt, so the whole uint
                // range up to 4294967295 fits. The range is inclusive at both ends, and when
                // fromEventID is above toEventID the table comes back empty.
                eventDescriptions = DataProvider.GetDataSet(
                    "SELECT * FROM DictionaryEvent WHERE (EVENT_ID >= @fromEventID) AND (EVENT_ID <= @toEventID)",
                    new SqlParameter[] {
                        new SqlParameter("@fromEventID", SqlDbType.BigInt) { Value = (long)fromEventID },
                        new SqlParameter("@toEventID", SqlDbType.BigInt) { Value = (long)toEventID } });
            }
            catch (Exception ex)
            {
                _logger.Error("Error in RemotingLayer:GetEventDescriptions().", ex);

                // Give the ability of getting a better error message back from the real
                // exception to the remoting client.
                LastErrorMessage = ex.Message;
            }

            return eventDescriptions;
        }


        /// <summary>
        /// End user is no longer interested in monitoring the specified acu. In addition to 
        /// using the more specific global controller actual monitoring interest is withdrawn. 
        /// However interest in receiving linked event descriptions is maintained.
        /// </summary>
        /// <param name="userTicket">This is a system assigned value - do not use local value</param>
        /// <param name="serialNo">The serial number of the acu in use</param>
        /// <returns></returns>
        public bool StopMonitoringAcu(Guid userTicket, uint serialNo)
        {
            bool success = false;

            try
            {
                // Step one removes this ticket from the ACU's monitor list and drops the ACU key
                // once nobody watches it. An unknown serial number or ticket is not an error; the
                // method still returns true.
                if (_monitoredAcus.ContainsKey(serialNo))
                {
                    List<Guid> controllers = _monitoredAcus[serialNo];

                    // first note which user is being removed from this acu monitor list
                    if (controllers.Contains(userTicket))
                    {
                        controllers.Remove(userTicket);
                    }

                    // and if there are no further users interested then remove the whole acu list
                    if (controllers.Count <= 0)
                    {
                        _monitoredAcus.Remove(serialNo);
                    }
                }

                // Being defensive in shutting off Net2 monitoring - stops events such as 
                //  CommsListAccessEvent being processed as remote clients disconnect.
                if (_monitoredAcus.Count <= 0)
                {
                    // Once no ACU is monitored by anyone, the handler is detached from CommsSvr
                    // and cleared. Removing a delegate that is null or not attached leaves the
                    // event unchanged, so repeating this on later calls does nothing further.
                    _remoteEngineManager.CommsSvr.Net2NotificationEvent -= _notificationDelegate;
                    _notificationDelegate = null;
                }

                // whether 'Named monitoring' interest or not remove the registered interest if present
                if (_clientInterest.ContainsKey(userTicket))
                {
                    // Step two works on the reverse map: the serial number leaves this client's
                    // list, and once that list is empty the client's entry is removed from
                    // _clientInterest.
                    List<uint> acusOfConcern = _clientInterest[userTicket];

                    if (acusOfConcern.Contains(serialNo))
                    {
                        acusOfConcern.Remove(serialNo);
                    }

                    if (acusOfConcern.Count <= 0)
                    {
                        _clientInterest.Remove(userTicket);

                        if (_validAccessEvents.ContainsKey(userTicket))
                        {
                            // The client's pending notification list is discarded only when the
                            // client has no ACU left. The removal is made under the writer lock
                            // with a 10 second wait, and it is the only change in this method made
                            // under _rwLock.
                            _rwLock.AcquireWriterLock(10000);
                            _validAccessEvents.Remove(userTicket);
                            _rwLock.ReleaseLock();
                        }
                    }
                }

                // we have here successfully remove a registered monitoring interest in an ACU
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool RegisterDeviceInterest(string deviceInterestXml)
        {
            // Serialises registrations on this instance. The registrar receives _validAccessEvents
            // together with _rwLock, the same lock that ViewServerStatus uses for those lists.
            lock (_lock)
            {
                bool success = false;

                try
                {
                    // The context user id, an int, is what is passed as userTicket here, not the
                    // Guid ticket used by UnregisterDeviceInterest().
                    int userTicket = GetContextUserId();

                    success = _notificationsRegister.AddDeviceInterest(deviceInterestXml, _validAccessEvents, _rwLock, userTicket);

                    if (!success)
                    {
                        // A rejected registration is logged as a warning, and the registrar's
                        // validation report becomes the error message.
                        LastErrorMessage = _notificationsRegister.LastValidationReport;
                        _logger.Warn(LastErrorMessage);
                    }
                }
                catch (Exception ex)
                {
                    LastErrorMessage = ex.Message;
                    _logger.Error(ex);
                }

                return success;
            }
        }

        public bool UnregisterDeviceInterest(Guid interestId)
        {
            bool success = false;
            try
            {
                // Removes a single interest by its id. Failures set LastErrorMessage but are not
                // logged; the parameterless overload below behaves the same way.
                success = _notificationsRegister.RemoveDeviceInterest(interestId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool UnregisterDeviceInterest()
        {
            bool success = false;

            try
            {
                // Removes every interest of the calling client, identified by the Guid ticket from
                // the call context. Disconnect makes the same registrar call for the ticket it is
                // given.
                Guid userTicket = GetContextUserTicket();
                success = _notificationsRegister.RemoveClientInterest(userTicket);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Requests flashing access permitted.
        /// Not visible to external clients
        /// </summary>
        /// <param name="serialNumber">Serial number of controller to send request</param>
        /// <param name="readerId">Reader identification number</param>
        /// <returns>Returns true if the reader has been flashed, false otherwise</returns>
        public bool FlashAccessPermitted(uint serialNumber, uint readerId)
        {
            bool success = false;
            try
            {
                // Sends the request through CommsSvr; readerId selects the reader on the
                // controller with that serial number.
                success = DoorManager.FlashAccessPermitted(_remoteEngineManager.CommsSvr, serialNumber, readerId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        /// <summary>
        /// Requests flashing access denied.
        /// Not visible to external clients
        /// </summary>
        /// <param name="serialNumber">Serial number of controller to send request</param>
        /// <param name="readerId">Reader identification number</param>
        /// <returns>Returns true if the reader has been flashed, false otherwise</returns>
        public bool FlashAccessDenied(uint serialNumber, uint readerId)
        {
            bool success = false;
            try
            {
                // Counterpart of FlashAccessPermitted, sent through the same CommsSvr route.
                success = DoorManager.FlashAccessDenied(_remoteEngineManager.CommsSvr, serialNumber, readerId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public IPermissionLevel GetPermissionsForUser(string userId)
        {
            IPermissionLevel perm = null;
            try
            {
                // Looks up the permission level for the user id string through the shared engine
                // manager; null on failure.
                perm = _remoteEngineManager.GetPermissionsForUser(userId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return perm;
        }

        /// <summary>
        /// This method is being depreciated, consider using the function 
        /// string ViewUserRecords(string sqlWhereClause)
        /// </summary>
        /// <returns>The XML document string containing the UserView XSD view</returns>
        public string ViewUserRecords()
        {
            string usersXML = null;

            try
            {
                // The parameterless form asks UserManager for all user records; it returns null if
                // that call throws.
                usersXML = UserManager.ViewUserRecords();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return usersXML;
        }

        /// <summary>
        /// A method to view the user records in the user table without images
        /// </summary>
        /// <param name="sqlWhereClause">The Sql Where Clause to use in order to filter the records returned.</param>
        /// <returns>The XML document string containing the specified UserView XSD view</returns>
        public string ViewUserRecords(string sqlWhereClause)
        {
            // Same as the two-argument form with includeImages set to false.
            return this.ViewUserRecords(sqlWhereClause, false);
        }

        /// <summary>
        /// A method to view the user records in the user table with an option to include images
        /// </summary>
        /// <param name="sqlWhereClause">The Sql Where Clause to use in order to filter the records returned.</param>
        /// <param name="includeImages">Whether to retrieve images from the database</param>
        /// <returns>The XML document string containing the specified UserView XSD view</returns>
        public string ViewUserRecords(string sqlWhereClause, bool includeImages)
        {
            string usersXML = null;

            try
            {
                // The where clause text is passed to UserManager as given.
                usersXML = UserManager.ViewUserRecords(sqlWhereClause, includeImages);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return usersXML;
        }

        public NewOemEntityResult AddUserRecord(string userClassXml)
        {
            // Starts from a default NewOemEntityResult, which is what the client receives if
            // UserManager throws.
            var result = new NewOemEntityResult();

            try
            {
                // The context user id is passed to UserManager with the XML, as the user
                // performing the addition.
                int userId = GetContextUserId();
                result = UserManager.AddUserRecord(userClassXml, userId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return result;
        }

        public NewOemEntityResult AddUserRecord(string userClassXml, byte[] imageData)
        {
            var result = new NewOemEntityResult();

            try
            {
                // Same as the single-argument form, with the image bytes passed along.
                int userId = GetContextUserId();
                result = UserManager.AddUserRecord(userClassXml, imageData, userId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return result;
        }

        public bool UpdateUserRecord(string userClassXml)
        {
            bool success = false;
            try
            {
                // Forwards the XML unchanged; false on exception or when UserManager reports
                // failure.
                success = UserManager.UpdateUserRecord(userClassXml);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool UpdateUserRecord(string userClassXml, byte[] imageData, bool deleteImage)
        {
            bool success = false;
            try
            {
                // deleteImage is passed through with the image bytes; how the two interact is
                // decided in UserManager.
                success = UserManager.UpdateUserRecord(userClassXml, imageData, deleteImage);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool AddCard(uint cardNo, uint cardTypeId, uint userId)
        {
            bool success = false;
            try
            {
                // Links the card number and card type to the user; false on exception.
                success = UserManager.AddCard(cardNo, cardTypeId, userId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool DeleteCard(uint cardNo)
        {
            bool success = false;
            try
            {
                success = UserManager.DeleteCard(cardNo);

                if (success)
                {
                    // Background database tasks are started only after a successful delete, never
                    // after a failed one.
                    DbBackgroundTasks.Start();
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool AddVehicleRegistration(int userId, string regMark, int vehicleId, int  wiegandVehicleId)
        {
            bool success = false;
            try
            {
                // Passes both vehicle ids through unchanged; false on exception.
                success = UserManager.AddVehicleRegistration(userId, regMark, vehicleId, wiegandVehicleId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }
            return success;
        }

        public bool DeleteVehicleRegistration(int userId, string regMarkKey)
        {
            bool success = false;
            try
            {
                // Removes the registration identified by the user id and regMarkKey.
                success =UserManager.DeleteVehicleRegistration(userId, regMarkKey);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }
            return success;
        }

        public bool PurgeUser(uint userId)
        {
            bool success = false;
            try
            {
                // PurgeUser returns nothing, so true means only that it completed without
                // throwing.
                UserManager.PurgeUser(userId);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public string ViewCameras(int address)
        {
            string cameras = null;

            try
            {
                // Camera XML for the given address, or null on failure.
                cameras = CameraManager.ViewCameras(address);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return cameras;
        }

        public string ViewCameraAuthentications()
        {
            string authentications = null;

            try
            {
                authentications = CameraManager.ViewCameraAuthentications();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return authentications;
        }

        public string ViewEvents(ulong maxRecordCount, string sortDirection)
        {
            string events = null;

            try
            {
                // Every ViewEvents overload in this class passes this extra true to EventManager.
                events = EventManager.ViewEvents(maxRecordCount, sortDirection, true);

            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewEvents().", ex);
            }

            return events;
        }

        public string ViewEvents(ulong maxEventCount, string whereClause, string orderBy)
        {
            string events = null;

            try
            {
                // whereClause and orderBy go to EventManager as given, and maxEventCount limits
                // the number of rows.
                events = EventManager.ViewEvents(maxEventCount, whereClause, orderBy, true);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewEvents().", ex);
            }

            return events;
        }

        /// <summary>
        /// EventView() is used to show the events that are saved in the datbase 
        /// in the Viewer window of the presentation cliet 'Net2.exe'.
        /// </summary>
        /// <param name="maxEventCount">the maximum quantity of events to be reported</param>
        /// <returns>A string containing the collected events in Xml schema'd 'EventView' format
        /// </returns>
        public string ViewEvents(ulong maxEventCount, DateTime startDate, DateTime endDate, string startTime, string endTime, bool accessEvents, bool infoEvents, bool alarmEvents, bool systemEvents, bool warningEvents, string firstName, string surname, string evnt, string evntDetail, string deviceName, int minEventID)
        {
            string events = null;
            try
            {
                // Every filter argument is forwarded in order, followed by the same true flag as
                // the other overloads.
                events = EventManager.ViewEvents(maxEventCount, startDate, endDate, startTime, endTime, accessEvents, infoEvents, alarmEvents, systemEvents, warningEvents, firstName, surname, evnt, evntDetail, deviceName, minEventID, true);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewEvents().", ex);
            }

            return events;
        }

        public string GetWrittenEvent(int EventID)
        {
            // Starts as String.Empty, so a failure returns an empty string rather than null.
            string EventText = String.Empty;

            try
            {
                EventText = EventManager.GetWrittenEvent(EventID);
            }

            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:GetWrittenEvent().", ex);
            }

            return EventText;
        }

        /// <summary>
        /// AddNewEvent() is used to add events to the EventLog Table, and return an XML String
        /// containing the EventView summary details of the Event, used to display the Event in the
        /// Viewer window of the presentation client 'Net2.exe'.
        /// </summary>
        /// <param name="EventClassXml">
        /// EventClassXml, an XML String containing the details of the event to be added, and used to 
        /// generate the returned (EventView Schema) XML string.
        /// </param>
        /// <returns>
        /// An XML String containing the details of the event to be added, and used to 
        /// generate the  (EventView schema) XML string.
        /// </returns>
        public string AddNewEvent(string eventClassXml)
        {
            string EventText = String.Empty;

            try
            {
                // Returns the EventView XML produced by EventManager, or String.Empty if that call
                // throws.
                EventText = EventManager.AddNewEvent(eventClassXml);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:AddNewEvent().", ex);
            }

            return EventText;
        }

        /// <summary>
        /// General method for adding other events to the log.
        /// </summary>
        /// <param name="EventClassXml">String consisting of an XML representation of a <see cref="Zalleren.Net2.Utils.NewEventData"/> object.</param>
        /// <returns>Boolean state: <c>True</c> if successful, <c>False</c> otherwise.</returns>
        public bool AddEventRecord(string eventClassXml)
        {
            bool success = false;
            try
            {
                // EventManager parses and stores the event; false on exception.
                success = EventManager.AddEventRecord(eventClassXml);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool AddEventRecord(int eventType, int eventSubType, int UserId, DateTime eventDateTime, String eventDetail)
        {
            bool success = false;
            try
            {

                success = EventManager.AddEventRecord(eventType, eventSubType, UserId, eventDateTime, eventDetail);

                if (success)
                {
                    if (eventType == (int)Net2EventTypes.ClientEvent)
                    {
                        // Client events also set ClientMsgReceived to 1 in ServerControl, but only
                        // after the event record was stored. The statement has no WHERE clause, so
                        // every row of that table is updated.
                        DataProvider.ExecuteNonQuery("UPDATE ServerControl SET ClientMsgReceived = 1");
                    }
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public string ViewStorages()
        {
            string storages = null;

            try
            {
                // Only SqlException is caught here. Any other exception propagates to the remoting
                // client without setting LastErrorMessage. ViewStorageExitPoints, both ViewDoors
                // overloads, ViewCardTemplates and ViewCards(uint) catch the same way.
                storages = StorageManager.ViewStorages();
            }
            catch (SqlException ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return storages;
        }

        public int SaveStorage(int storageId, string name, int capacity, int capacityAlmostReached, int currentlyTaken, string description, int storageType)
        {
            int nStorageId = 0;

            try
            {
                // Returns the storage id from StorageManager, or 0 when that call throws.
                nStorageId = StorageManager.SaveStorage(storageId, name, capacity, capacityAlmostReached, currentlyTaken, description, storageType);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:SaveStorage().", ex);
            }

            return nStorageId;
        }

        public bool DeleteStorage(int storageId)
        {
            bool success = false;

            try
            {
                // DeleteStorage returns nothing, so true means only that no exception occurred;
                // DeleteStorageExitPoint below follows the same rule.
                StorageManager.DeleteStorage(storageId);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:DeleteStorage().", ex);
            }

            return success;
        }

        public string ViewStorageExitPoints(int storageId)
        {
            string exitPoints = null;

            try
            {
                // Catches SqlException only, as ViewStorages does.
                exitPoints = StorageManager.ViewStorageExitPoints(storageId);
            }
            catch (SqlException ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return exitPoints;
        }

        public int SaveStorageExitPoint(int exitPointID, int storageID, int acuAddress, bool controlled)
        {
            int exitPointId = 0;

            try
            {
                // Returns the exit point id from StorageManager, or 0 if that call throws.
                exitPointId = StorageManager.SaveStorageExitPoint(exitPointID, storageID, acuAddress, controlled);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:SaveStorageExitPoint().", ex);
            }

            return exitPointId;
        }

        public bool DeleteStorageExitPoint(int storageExitPointId)
        {
            bool success = false;

            try
            {
                StorageManager.DeleteStorageExitPoint(storageExitPointId);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:DeleteStorageExitPoint().", ex);
            }

            return success;
        }

        public string ViewDoors()
        {
            string doors = null;
            try
            {
                // Catches SqlException only, as ViewStorages does; returns null on a caught
                // failure.
                doors = DoorManager.ViewDoors();
            }
            catch (SqlException ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return doors;
        }

        public string ViewDoors(int serialNo)
        {
            string doors = null;
            try
            {
                doors = DoorManager.ViewDoors(serialNo);
            }
            catch (SqlException ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return doors;
        }

        public string ViewDepartments()
        {
            string departments = null;

            try
            {
                // Department XML, or null on failure.
                departments = DepartmentManager.ViewDepartments();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewDepartments().", ex);
            }

            return departments;
        }

        public bool AddDepartment(string deptName)
        {
            bool success = false;

            try
            {
                // AddDepartment, UpdateDepartment and DeleteDepartment all return nothing, so each
                // of these wrappers reports true whenever no exception was thrown.
                DepartmentManager.AddDepartment(deptName);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:AddDepartment().", ex);
            }

            return success;
        }

        public bool UpdateDepartment(int deptId, string deptName)
        {
            bool success = false;

            try
            {
                DepartmentManager.UpdateDepartment(deptId, deptName);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:UpdateDepartment().", ex);
            }

            return success;
        }

        public bool DeleteDepartment(int deptId)
        {
            bool success = false;

            try
            {
                DepartmentManager.DeleteDepartment(deptId);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:DeleteDepartment().", ex);
            }

            return success;
        }

        public string ViewUserIndividualAccessAdvancedPermissions(uint userId)
        {
            string exitPoints = null;

            try
            {
                // Forwards the user id and returns the XML from AccessLevelManager; null on
                // failure.
                exitPoints = AccessLevelManager.ViewUserIndividualAccessAdvancedPermissions(userId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewUserIndividualAccessAdvancedPermissions().", ex);
            }

            return exitPoints;
        }

        public string ViewAccessLevels()
        {
            string accessLevels = null;

            try
            {
                accessLevels = AccessLevelManager.ViewAccessLevels();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewAccessLevels().", ex);
            }

            return accessLevels;
        }

        public string ViewAccessLevels(uint userId)
        {
            string accessLevels = null;

            try
            {
                accessLevels = AccessLevelManager.ViewAccessLevels(userId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewAccessLevels().", ex);
            }

            return accessLevels;
        }

        public string ViewUserAccessLevelsAdvancedPermissions(uint userId)
        {
            string advancedPerms = null;

            try
            {
                // Returns the advanced permission XML for the user's access levels, or null on
                // failure.
                advancedPerms = AccessLevelManager.ViewUserAccessLevelsAdvancedPermissions(userId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewAccessLevels().", ex);
            }

            return advancedPerms;
        }

        public string ViewAccessLevelDetail(uint accessLevelId)
        {
            string accessLevel = null;

            try
            {
                // Details of a single access level; null on failure.
                accessLevel = AccessLevelManager.ViewAccessLevelDetail(accessLevelId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewAccessLevels().", ex);
            }

            return accessLevel;
        }

        public bool AddAccessLevel(string accessLevelName, string areaReaderZones, int updatingUserId)
        {
            bool success = false;

            try
            {
                // The updating user id comes from the argument, not from the call context.
                success = AccessLevelManager.AddAccessLevel(accessLevelName, areaReaderZones, updatingUserId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewAccessLevels().", ex);
            }

            return success;
        }

        public bool UpdateAccessLevel(uint accessLevelId, string accessLevelName, string areaReaderZones, int updatingUserId)
        {
            bool success = false;

            try
            {
                success = AccessLevelManager.UpdateAccessLevel(accessLevelId, accessLevelName, areaReaderZones, updatingUserId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewAccessLevels().", ex);
            }

            return success;
        }

        public bool DeleteAccessLevel(uint accessLevelId, int updatingUserId)
        {
            bool success = false;

            try
            {
                // The id of the user making the change is again taken from the argument.
                success = AccessLevelManager.DeleteAccessLevel(accessLevelId, updatingUserId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ViewAccessLevels().", ex);
            }

            return success;
        }

        public string ViewCardTemplates()
        {
            string cardTemplates = null;

            try
            {
                cardTemplates = UserManager.ViewCardTemplates();
            }
            catch (SqlException ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return cardTemplates;
        }


        public string ViewCards(uint userId)
        {
            string cards = null;

            try
            {
                cards = UserManager.ViewCards(userId);
            }
            catch (SqlException ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return cards;
        }

        public string ViewCards(string sqlWhereClause, string sqlOrderByClause)
        {
            string cards = null;

            try
            {
                // Unlike ViewCards(uint), this overload catches every exception type. Both clauses
                // are passed to UserManager as given.
                cards = UserManager.ViewCards(sqlWhereClause, sqlOrderByClause);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return cards;
        }

        public string ViewCardTypes()
        {
            string cardTypes = null;

            try
            {
                cardTypes = UserManager.ViewCardTypes();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }
            return cardTypes;
        }

        public bool UpdateCard(string cardClassXml)
        {
            bool success = false;

            try
            {
                // Forwards the card XML to UserManager; false on exception.
                success = UserManager.UpdateCard(cardClassXml);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public string ViewTimezones()
        {
            string timezonesXml = null;

            try
            {
                // Equivalent to ViewTimezones(false), which returns the full timezone information.
                timezonesXml = AccessLevelManager.ViewTimezones(false);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return timezonesXml;
        }

        /// <summary>
        /// The time zone information can be limited to time slots or year periods only to reduce the amount of information transmitted
        /// </summary>
        /// <param name="tzOnly"></param>
        /// <returns>The timezones XML, or null on failure. LastErrorMsg available on failure.</returns>
        public string ViewTimezones(bool tzOnly)
        {
            string timezonesXml = null;

            try
            {
                // tzOnly is passed through to AccessLevelManager to limit what is returned.
                timezonesXml = AccessLevelManager.ViewTimezones(tzOnly);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return timezonesXml;
        }

        /// <summary>
        /// Pass specific timezone IdValues to retrieve information about a specific period. Optionally extract time slots only.
        /// </summary>
        /// <param name="tzId"></param>
        /// <param name="tzOnly"></param>
        /// <returns></returns>
        public string ViewTimezones(int tzId, bool tzOnly)
        {
            string timezonesXml = null;

            try
            {
                // Restricts the result to the timezone with id tzId, with tzOnly applied as in the
                // single-argument form.
                timezonesXml = AccessLevelManager.ViewTimezones(tzId, tzOnly);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return timezonesXml;
        }

        public bool ConnectTimesheetClient(int operatorId)
        {
            bool success = false;
            try
            {
                // Records the timesheet client connection for operatorId through TimesheetManager.
                success = TimesheetManager.LogTimesheetClientConnection(operatorId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public string ViewTimesheetCategories()
        {
            string categories = null;

            try
            {
                categories = TimesheetManager.ViewTimesheetCategories();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return categories;
        }

        public string ViewStaffCategories()
        {
            string categories = null;

            try
            {
                categories = TimesheetManager.ViewStaffCategories();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return categories;
        }

        public bool AddTimesheetCategories(string categoryDescription)
        {
            bool success = false;

            try
            {
                // The timesheet and staff category methods from here on all forward a description
                // or an id list to TimesheetManager and return false on exception.
                success = TimesheetManager.AddTimesheetCategories(categoryDescription);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool UpdateTimesheetCategories(string categoryDescription)
        {
            bool success = false;

            try
            {
                success = TimesheetManager.UpdateTimesheetCategories(categoryDescription);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool DeleteTimesheetCategories(string categoryIdList)
        {
            bool success = false;

            try
            {
                success = TimesheetManager.DeleteTimesheetCategories(categoryIdList);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool AddStaffCategories(string categoryDescription)
        {
            bool success = false;

            try
            {
                success = TimesheetManager.AddStaffCategories(categoryDescription);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool UpdateStaffCategories(string categoryDescription)
        {
            bool success = false;

            try
            {
                success = TimesheetManager.UpdateStaffCategories(categoryDescription);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool DeleteStaffCategories(string categoryIdList)
        {
            bool success = false;

            try
            {
                success = TimesheetManager.DeleteStaffCategories(categoryIdList);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool AddTimesheetEntryOwnRecord(uint categoryId, int userId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends)
        {
            bool success = false;

            try
            {
                // Adds a timesheet entry for one user over the period; includeWeekends is passed
                // through.
                success = TimesheetManager.AddTimesheetEntryOwnRecord(categoryId, userId, startDateTime, endDateTime, includeWeekends);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool AddTimesheetEntryOwnDept(uint categoryId, uint deptId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends)
        {
            bool success = false;

            try
            {
                // Same as the own-record form, but applies the entry to a whole department.
                success = TimesheetManager.AddTimesheetEntryOwnDept(categoryId, deptId, startDateTime, endDateTime, includeWeekends);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public string ViewTimesheetDetail(string userId, DateTime startDate, DateTime endDate)
        {
            string detail = null;

            try
            {
                // userId is a string here and is passed through unchanged.
                detail = TimesheetManager.ViewTimesheetDetail(userId, startDate, endDate);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return detail;
        }

        public string ViewTimesheetSummary(uint deptId, DateTime startDate, DateTime endDate, DateTime holsStartDate, DateTime holsEndDate)
        {
            string summary = null;

            try
            {
                // Both the period dates and the holiday period dates go to TimesheetManager
                // unchanged; null on failure.
                summary = TimesheetManager.ViewTimesheetSummary(deptId, startDate, endDate, holsStartDate, holsEndDate);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return summary;
        }

        public string ViewTimesheetUsersDetail(int timesheetYear)
        {
            string detail = null;

            try
            {
                detail = TimesheetManager.ViewTimesheetUsersDetail(timesheetYear);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return detail;
        }

        public bool UpdateTimesheetUsersDetail(int yearOfReference, string updateContents)
        {
            bool success = false;

            try
            {
                success = TimesheetManager.UpdateTimesheetUsersDetail(yearOfReference, updateContents);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool AddTimesheetEntryToAll(uint categoryId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends)
        {
            bool success = false;

            try
            {
                // Adds the category entry for every user over the period.
                success = TimesheetManager.AddTimesheetEntryToAll(categoryId, startDateTime, endDateTime, includeWeekends);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool AddTimesheetEntryMultiple(string delimitedEntryList)
        {
            bool success = false;

            try
            {
                // The entries arrive as one delimited string, which TimesheetManager parses.
                success = TimesheetManager.AddTimesheetEntryMultiple(delimitedEntryList);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool UpdateTimesheetEntries(int operatorId, string delimitedEntryList)
        {
            bool success = false;

            try
            {
                // operatorId and the delimited list are forwarded; the delete variant below works
                // the same way.
                success = TimesheetManager.UpdateTimesheetEntries(operatorId, delimitedEntryList);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool DeleteTimesheetEntries(int operatorId, string delimitedEntryList)
        {
            bool success = false;

            try
            {
                success = TimesheetManager.DeleteTimesheetEntries(operatorId, delimitedEntryList);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }


        public string ViewTimesheetEventLogs(DateTime startDate, DateTime endDate)
        {
            string corrections = null;

            try
            {
                corrections = TimesheetManager.ViewTimesheetEventLogs(startDate, endDate);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return corrections;
        }

        public bool TransferHoliday(int operatorId, int yearOfAdjustment, DateTime priorHolidayYearStart, DateTime priorHolidayYearEnd)
        {
            bool success = false;

            try
            {
                // Forwards the operator, the adjustment year and the prior holiday-year bounds to
                // TimesheetManager.
                success = TimesheetManager.TransferHoliday(operatorId, yearOfAdjustment, priorHolidayYearStart, priorHolidayYearEnd);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool ImportPublicHolidays()
        {
            bool success = false;

            try
            {
                // Takes no arguments; TimesheetManager performs the whole import.
                success = TimesheetManager.ImportPublicHolidays();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public string ViewIOBoards()
        {
            string boards = null;

            try
            {
                // I/O board XML, or null on failure.
                boards = IoBoardManager.ViewIOBoards();
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }
            return boards;
        }

        public string ViewIOBoardInputs(uint ioBoardId)
        {
            string boardInputs = null;

            try
            {
                boardInputs = IoBoardManager.ViewIoBoardInputs(ioBoardId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return boardInputs;
        }

        public string ViewIOBoardOutputs(uint ioBoardId)
        {
            string boardOutputs = null;

            try
            {
                boardOutputs = IoBoardManager.ViewIoBoardOutputs(ioBoardId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return boardOutputs;
        }

        public bool ActivateIoBoardRelays(uint ioBoardId, string relaySettings)
        {
            bool success = false;

            try
            {
                // relaySettings is forwarded as given to set the relays of board ioBoardId.
                success = IoBoardManager.ActivateIoBoardRelays(ioBoardId, relaySettings);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool AddTimezone(string tzName, string tzSlotList, int userId)
        {
            bool success = false;

            try
            {
                // AddTimezone returns nothing, so success means no exception; UpdateTimezone and
                // DeleteTimezone follow the same rule.
                AccessLevelManager.AddTimezone(tzName, tzSlotList, userId);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool UpdateTimezone(int tzId, string tzName, string tzSlotList, int userId)
        {
            bool success = false;

            try
            {
                // An empty slot list becomes null before the call, so "" and null reach
                // AccessLevelManager alike.
                AccessLevelManager.UpdateTimezone(tzId, tzName, (tzSlotList == string.Empty?null:tzSlotList), userId);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool DeleteTimezone(int tzId, int userId)
        {
            bool success = false;

            try
            {
                AccessLevelManager.DeleteTimezone(tzId, userId);
                success = true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return success;
        }

        public bool RequestEasyproxDiagnostics(uint SerialNumber)
        {
            bool Success = false;

            try
            {
                Success = DoorManager.RequestEasyproxDiagnostics(SerialNumber);
                // The only method in this class that clears LastErrorMessage after a successful
                // call.
                LastErrorMessage = null;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return Success;
        }

        public string ViewServerStatus()
        {
            // Builds status XML with no notifications and takes no lock, so it neither drains
            // _eventsQueue nor touches any client's pending list.
            return EngineStatus.GetStatus(_serverLastStarted, _hostName);
        }

        /// <summary>
        /// Polling entry point for notifications. Any client's call first distributes queued
        /// notifications to all monitoring clients. It then returns this client's pending ones in
        /// the status XML and removes exactly those.
        /// </summary>
        public string ViewServerStatus(Guid userTicket)
        {
            string statusXml = string.Empty;
            _logger.DebugFormat("Server Status Requested from ticket: {0}", userTicket);

            try
            {
                // Reader lock with a 10 ms wait; a timeout throws, and the catch then returns an
                // empty string.
                _rwLock.AcquireReaderLock(10);

                // Drains the whole queue, including notifications for ACUs that other clients
                // monitor.
                while (_eventsQueue.Count > 0)
                {
                    // The upgrade is repeated for each dequeued notification; ReleaseLock later
                    // releases every level the thread holds in one call.
                    _rwLock.UpgradeToWriterLock(10);
                    Net2Notification notification = _eventsQueue.Dequeue();

                    // Notifications for ACUs nobody monitors are dequeued and discarded. Each
                    // monitoring ticket needs an entry in _validAccessEvents. A missing entry
                    // makes the indexer throw, which ends the call in the catch with an empty
                    // result.
                    if (_monitoredAcus.ContainsKey(notification.Addrs))
                    {
                        foreach (Guid monitoringUserId in _monitoredAcus[notification.Addrs])
                        {
                            _validAccessEvents[monitoringUserId].Add(notification);
                        }
                    }
                }

                // Occurrences from the post box for this ticket join the same pending list, so the
                // XML reports both kinds together.
                foreach (INet2Notify notification in _notificationsPostBox.CollectPostBoxContent(userTicket))
                {
                    _validAccessEvents[userTicket].Add(notification);
                }

                // A copy is taken so the XML can be built after the lock is released, while the
                // live list keeps accepting additions.
                List<INet2Notify> reported = new List<INet2Notify>(_validAccessEvents[userTicket]);

                _rwLock.ReleaseLock();

                // sleep for 1/10th of a second
                System.Threading.Thread.Sleep(100);

                // Built from the copy without holding the lock, so the event callback can queue
                // new notifications in the meantime.
                statusXml = EngineStatus.GetStatus(_serverLastStarted, _hostName, reported);
                _logger.DebugFormat("Server Status Sent to DB for ticket: {0}", statusXml);

                // The lock is taken again, with the same 10 ms wait, to remove what was reported.
                _rwLock.AcquireReaderLock(10);

                if (reported.Count > 0)
                {
                    _rwLock.UpgradeToWriterLock(10);
                    foreach (INet2Notify reportedNotification in reported)
                    {
                        // Only reported items are removed, each once. If the list held A and B
                        // when copied and C arrived during the pause, it holds just C afterwards,
                        // and C is reported on the next poll.
                        _validAccessEvents[userTicket].Remove(reportedNotification);
                    }
                }

                _rwLock.ReleaseLock();
            }
            catch (Exception)
            {
                // Releases whatever level of the lock the failing step left held. statusXml is
                // returned as it stands: empty if the failure came before GetStatus, or the full
                // XML if only the later removal failed. In that second case the reported items
                // stay pending and appear again next time.
                if (_rwLock.IsReaderLockHeld || _rwLock.IsWriterLockHeld)
                {
                    _rwLock.ReleaseLock();
                }
                _logger.DebugFormat("Exception encountered whilst obtaining server status for ticket: {0}", userTicket);
            }

            return statusXml;
        }

        #endregion

        // This function returns the context user id.  The context is set by the VerifyPermissionProperty class
        internal static int GetContextUserId()
        {
            // Reads the "VerifyPermissions" property of the current thread's remoting context and
            // returns the UserId of the permission level it holds for the current user.
            return ((VerifyPermsProperty)Thread.CurrentContext.GetProperty("VerifyPermissions")).GetPermLevelForCurrentUser().UserId;
        }

        // This function returns the context user name.  The context is set by the VerifyPermissionProperty class
        private static string GetContextUserName()
        {
            // Display name from the same context property; the acknowledge methods pass it with
            // the linked events.
            return ((VerifyPermsProperty)Thread.CurrentContext.GetProperty("VerifyPermissions")).GetPermLevelForCurrentUser().UserDisplayName;
        }

        // This function returns the context user ticket.  The context is set by the VerifyPermissionProperty class
        private static Guid GetContextUserTicket()
        {
            // The Guid ticket from the same property, used where device interests are keyed by
            // ticket.
            return ((VerifyPermsProperty)Thread.CurrentContext.GetProperty("VerifyPermissions")).GetPermLevelForCurrentUser().UserTicket;
        }

        /// <summary>
        /// Registry a new user
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <returns>true on success</returns>
        public bool Connect(string userId)
        {
            // Registration is handled entirely by the shared engine manager. There is no try
            // block, so failures reach the client as exceptions.
            return _remoteEngineManager.Connect(userId);
        }


        /// <summary>
        /// Disconnect a user
        /// </summary>
        /// <param name="userTicket">A unique id returned by Connection</param>
        /// <returns></returns>
        public Guid Disconnect(Guid userTicket)
        {
            // The engine manager is told first; the monitoring state kept in this instance is
            // cleared afterwards.
            _remoteEngineManager.Disconnect(userTicket);

            if (_clientInterest != null)
            {
                if (_clientInterest.ContainsKey(userTicket))
                {
                    List<uint> clientInterestAcu = _clientInterest[userTicket];

                    while (clientInterestAcu.Count > 0)
                    {
                        uint serialNo = clientInterestAcu[0];
                        // Each StopMonitoringAcu call removes the serial number from this same
                        // list instance, so the loop shrinks the list to empty and ends. Once the
                        // list is empty, the ticket's entry and its pending notifications are
                        // dropped too.
                        StopMonitoringAcu(userTicket, serialNo);
                    }
                }
            }

            // Device interests held by the registrar are removed whether or not the client
            // monitored any ACU.
            _notificationsRegister.RemoveClientInterest(userTicket);

            return userTicket;
        }

        public List<string> RollCall()
        {
            // Thrown outside any try block, so the remoting client always receives this exception.
            throw new Exception("CommsServer no longer exposes RollCall()");
        }

        public int AddThirdPartyApplication(string newName)
        {
            try
            {
                // Returns the new application id from UserManager, or 0 when that call throws.
                return UserManager.AddThirdPartyApplication(newName);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return 0;
        }

        public bool UpdateThirdPartyApplication(int appId, string newName)
        {
            try
            {
                // UpdateThirdPartyApplication, DeleteThirdPartyApplication,
                // AttachThirdPartyUserRef and DetachThirdPartyUserRef all return nothing, so these
                // wrappers return true whenever no exception occurs.
                UserManager.UpdateThirdPartyApplication(appId, newName);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool DeleteThirdPartyApplication(int appId)
        {
            try
            {
                UserManager.DeleteThirdPartyApplication(appId);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public DataSet ViewThirdPartyApplications()
        {
            try
            {
                // null is returned if UserManager throws.
                return UserManager.ViewThirdPartyApplications();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return null;
        }

        public bool AttachThirdPartyUserRef(int net2UserId, string tpRef, int applicationId)
        {
            try
            {
                UserManager.AttachThirdPartyUserRef(net2UserId, tpRef, applicationId);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool DetachThirdPartyUserRef(int net2UserId, string tpRef, int applicationId)
        {
            try
            {
                UserManager.DetachThirdPartyUserRef(net2UserId, tpRef, applicationId);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public DataSet ViewThirdPartyUserRefs(int net2UserId, bool anyUser, string tpRef)
        {
            try
            {
                // anyUser replaces the user id with null, so UserManager receives no user filter;
                // with anyUser false, user 42 is passed as 42.
                int? net2UserParameter = (anyUser ? null : (int?)net2UserId);
                // An empty reference also becomes null. A null tpRef throws on .Length, and the
                // catch turns that into an empty DataSet.
                string tpRefParameter = (tpRef.Length == 0 ? null : tpRef);

                return UserManager.ViewThirdPartyUserRefs(net2UserParameter, tpRefParameter);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            // Failure yields an empty DataSet rather than null, unlike ViewThirdPartyApplications.
            return new DataSet();
        }

        public DataSet QueryDb(string sqlText)
        {
            try
            {
                // The SQL text is handed to DataProvider.ExecuteSdkQuery as given. Failures set
                // LastErrorMessage but are not logged.
                var data = DataProvider.ExecuteSdkQuery(sqlText);
                // Binary remoting format makes the DataSet serialise in binary, not the default
                // XML form, when it is returned across the remoting boundary.
                data.RemotingFormat = SerializationFormat.Binary;
                return data;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return null;
        }

        public DataSet QueryDb(string storedProcName, DataSqlParamDescriptor[] prms)
        {
            try
            {
                // create prm array and add indentity parm
                SqlParameter[] sqlPrms = new SqlParameter[prms.Length + 1];
                // The array has one more slot than the caller's descriptors, and each descriptor
                // converts itself into a SqlParameter in the same order.
                for (int i = 0; i < prms.Length; i++)
                {
                    sqlPrms[i] = prms[i].GetSqlParameter();
                }

                // add user context to prms
                int userContext = GetContextUserId();
                // The last slot always carries the context user id as @EngineUserContext; with two
                // descriptors the array has three entries and this one is at index 2. The stored
                // procedure therefore has to declare that parameter.
                sqlPrms[prms.Length] = new SqlParameter("@EngineUserContext", SqlDbType.Int) { Value = userContext };

                DataSet ds = DataProvider.ExecuteSdkQuery(storedProcName, sqlPrms);
                _logger.DebugFormat("QueryDb() using {0} returned {1} tables", storedProcName, ds.Tables.Count);

                // Binary remoting format, as in the text overload.
                ds.RemotingFormat = SerializationFormat.Binary;

                return ds;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Start SDK import process - do some house keeping
        /// </summary>
        /// <returns>True if success</returns>
        public bool ImportStartBatch()
        {
            try
            {
                // The import methods keep no batch state in this class. Each forwards one step to
                // UserManager and returns false, with LastErrorMessage set, if that step throws.
                UserManager.ImportStartBatch();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// Add a stack of records as xml text to be imported
        /// </summary>
        /// <param name="usersXml">xml data stream to be imported</param>
        /// <returns>True if success</returns>
        public bool ImportAddUsersToBatch(string usersXml)
        {
            try
            {
                // Returns false from the catch and true otherwise.
                UserManager.ImportAddUsersToBatch(usersXml);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add validated records to the database
        /// </summary>
        /// <returns>True if success</returns>
        public bool ImportAddValidUsersToDatabase()
        {
            try
            {
                // The context user id is passed as the user adding the validated records.
                UserManager.ImportAddValidUsersToDatabase(GetContextUserId());
                return true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return false;
        }

        public bool ImportValidateUserData()
        {
            try
            {
                // Validation is done entirely by UserManager; this wrapper only reports whether it
                // threw.
                UserManager.ImportValidateUserData();
                return true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return false;
        }

        public string ImportGetBatchResults(bool invalidOnly = false)
        {
            try
            {
                // invalidOnly defaults to false; an empty string is returned on failure.
                return UserManager.ImportGetBatchResults(invalidOnly);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Complete import task do some house keeping
        /// </summary>
        /// <returns>True if success </returns>
        public bool ImportEndBatch()
        {
            try
            {
                // Final housekeeping step, forwarded to UserManager.
                UserManager.ImportEndBatch();
                return true;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error(ex);
            }

            return false;
        }

        public int AddDoorGroup(string doorGroupName)
        {
            int doorGroupID = 0;

            try
            {
                doorGroupID = DoorManager.AddDoorGroup(doorGroupName);

                // An id of 0 is treated as failure and gets a fixed message; any other value is
                // returned as the new group's id.
                if (doorGroupID == 0)
                {
                    LastErrorMessage = "Add Door Group(through addDoorGroup method) had failed. Database may have locked due to parallel entry of item.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return doorGroupID;
        }

        public bool RemoveDoorGroup(int doorGroupID)
        {
            bool success = false;

            try
            {
                success = DoorManager.RemoveDoorGroup(doorGroupID);

                // A false result from DoorManager gets a fixed message about doors still in the
                // group.
                if (!success)
                {
                    LastErrorMessage = "Remove Door Group operation failed, as there were doors exist under this door group. Remove these doors from the door group, and try again.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool RenameDoorGroup(int doorGroupID, string doorGroupName)
        {
            bool success = false;

            try
            {
                // A false result from DoorManager gets a fixed message; an exception replaces it
                // with the exception text.
                success = DoorManager.RenameDoorGroup(doorGroupID, doorGroupName);

                if (!success)
                {
                    LastErrorMessage = "Door group add operation may have been failed. Door group may already exist, or name must be unique.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool UpdateDoorGroupForDoor(int serialNumber, int doorGroupID)
        {
            bool success = false;

            try
            {
                // Same pattern: a false result gets a fixed message, and an exception replaces it
                // with the exception text.
                success = DoorManager.UpdateDoorGroupForDoor(serialNumber, doorGroupID);

                if (!success)
                {
                    LastErrorMessage = "Failed to update door group for device. Door group you selected for device may not be existed in database.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public string ViewDoorGroups()
        {
            string doorGroups = string.Empty;

            try
            {
                doorGroups = DoorManager.ViewDoorGroups();

                // An empty result counts as failure and gets a fixed message. A null result throws
                // on .Length, and the catch stores the exception text instead.
                if (doorGroups.Length == 0)
                {
                    LastErrorMessage = "Failed to retrieve door group information. Door group may already exist or name must be unique.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return doorGroups;
        }

        public bool SetUserTemporaryAccess(int userId, int accessLevelId, DateTime expiryDateTime)
        {
            try
            {
                // The context user id is what is passed as userTicket, while the userId argument
                // names the user receiving access. The other temporary-access methods below pass
                // the context user the same way.
                int userTicket = GetContextUserId();

                bool success = UserManager.SetUserTemporaryAccess(userId, accessLevelId, expiryDateTime, userTicket);

                if (!success)
                {
                    LastErrorMessage = "Failed to set user temporary access to assigned area reader zone.";
                }

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool RevokeUserTemporaryAccess(int userId)
        {
            try
            {
                int userTicket = GetContextUserId();

                bool success = UserManager.RevokeUserTemporaryAccess(userId, userTicket);

                if (!success)
                {
                    LastErrorMessage = "Failed to revoke user temporary access.";
                }

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool SetUserTemporaryAccess(List<int> userIds, int accessLevelId, DateTime expiryDateTime)
        {
            try
            {
                int userTicket = GetContextUserId();

                // The list form sends all user ids in a single UserManager call.
                bool success = UserManager.SetUserTemporaryAccess(userIds, accessLevelId, expiryDateTime, userTicket);

                if (!success)
                {
                    LastErrorMessage = "Failed to set user temporary access to assigned area reader zone.";
                }

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool RevokeUserTemporaryAccess(List<int> userIds)
        {
            try
            {
                int userTicket = GetContextUserId();

                bool success = UserManager.RevokeUserTemporaryAccess(userIds, userTicket);

                if (!success)
                {
                    LastErrorMessage = "Failed to revoke user temporary access.";
                }

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool SetDepartmentTemporaryAccess(int departmentId, int accessLevelId, DateTime expiryDateTime)
        {
            try
            {
                int userTicket = GetContextUserId();

                // Applies the access level to the department's members through UserManager.
                bool success = UserManager.SetDepartmentTemporaryAccess(departmentId, accessLevelId, expiryDateTime, userTicket);

                if (!success)
                {
                    LastErrorMessage = "Failed to set members of department's temporary access to assigned area reader zone.";
                }

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool RevokeDepartmentTemporaryAccess(int departmentId)
        {
            try
            {
                int userTicket = GetContextUserId();

                bool success = UserManager.RevokeDepartmentTemporaryAccess(departmentId, userTicket);

                if (!success)
                {
                    LastErrorMessage = "Failed to revoke temporary access for department members.";
                }

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool RevokeAllTemporaryAccessAssignments()
        {
            try
            {
                // Revokes all temporary access, with the context user recorded as the one acting.
                bool success = UserManager.RevokeAllTemporaryAccessAssignments(GetContextUserId());

                if (!success)
                {
                    LastErrorMessage = "Failed to revoke all temporary access.";
                }

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool UserHasTemporaryAccess(int userId)
        {
            try
            {
                // Returns false both when the user has no temporary access and when the check
                // throws.
                return UserManager.UserHasTemporaryAccess(userId);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        #region Custom Operator Management Support

        private static bool CustomOperatorTemplateInUse(int templateID)
        {
            bool isInUse = false;
            using (SqlConnection cn = new SqlConnection(DataProvider.ConnectionString))
            {
                cn.Open();
                using (SqlCommand cmd = new SqlCommand("CO_TemplateInUse", cn) { CommandType = CommandType.StoredProcedure })
                {
                    var prms = new SqlParameter[]
                                {
                                    new SqlParameter("@templateID", SqlDbType.Int){Value = templateID}, 
                                    new SqlParameter("@retVal", SqlDbType.Int){Direction = ParameterDirection.ReturnValue}
                                };

                    cmd.Parameters.AddRange(prms);
                    cmd.ExecuteNonQuery();
                    // Only a return value of exactly 1 means "in use"; 0, 2 or -1 all give false.
                    isInUse = (((int)cmd.Parameters["@retVal"].Value) == 1);
                }
            }

            return isInUse;
        }

        /// <summary>
        /// Same pattern with CO_TemplateNameInUse, checking the name alone;
        /// AddCustomOperatorTemplate uses it.
        /// </summary>
        private static bool CustomOperatorTemplateNameInUse(string templateName)
        {
            bool isInUse = false;

            using (SqlConnection cn = new SqlConnection(DataProvider.ConnectionString))
            {
                cn.Open();
                using (SqlCommand cmd = new SqlCommand("CO_TemplateNameInUse", cn) { CommandType = CommandType.StoredProcedure })
                {
                    var prms = new SqlParameter[]
                                {
                                    new SqlParameter("@templateName", SqlDbType.NVarChar){Value = templateName}, 
                                    new SqlParameter("@retVal", SqlDbType.Int){Direction = ParameterDirection.ReturnValue}
                                };

                    cmd.Parameters.AddRange(prms);
                    cmd.ExecuteNonQuery();
                    isInUse = (((int)cmd.Parameters["@retVal"].Value) == 1);
                }
            }

            return isInUse;
        }

        /// <summary>
        /// Adds the template id to the call to CO_TemplateNameInUseEx; UpdateCustomOperatorTemplate
        /// calls this form with the id of the template being updated.
        /// </summary>
        private static bool CustomOperatorTemplateNameInUse(string templateName, int templateID)
        {
            bool isInUse = false;

            using (SqlConnection cn = new SqlConnection(DataProvider.ConnectionString))
            {
                cn.Open();
                using (SqlCommand cmd = new SqlCommand("CO_TemplateNameInUseEx", cn) { CommandType = CommandType.StoredProcedure })
                {
                    var prms = new SqlParameter[]
                                {
                                    new SqlParameter("@templateName", SqlDbType.NVarChar){Value = templateName}, 
                                    new SqlParameter("@templateId", SqlDbType.Int){Value = templateID}, 
                                    new SqlParameter("@retVal", SqlDbType.Int){Direction = ParameterDirection.ReturnValue}
                                };

                    cmd.Parameters.AddRange(prms);
                    cmd.ExecuteNonQuery();
                    isInUse = (((int)cmd.Parameters["@retVal"].Value) == 1);
                }
            }

            return isInUse;
        }

        #endregion

        public int AddCustomOperatorTemplate(string templateName, string departmentList, string accessLevelList, bool showEvents)
        {
            int newTemplateId=0;
            try
            {
                // The name check runs first. When the name is in use, the method returns 0 without
                // calling AccessLevelManager.
                if (CustomOperatorTemplateNameInUse(templateName))
                {
                    LastErrorMessage = "The name already in use by another template.";
                }
                else
                {
                    newTemplateId = AccessLevelManager.AddCustomOperatorTemplate(templateName, departmentList, accessLevelList, showEvents);

                    // An id of 0 from AccessLevelManager means the insert failed; the message is
                    // set and 0 is returned.
                    if (newTemplateId == 0)
                    {
                        LastErrorMessage = "Failed to insert custom operator template to database. Please make sure database is valid and the template is not already exist.";
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
                return 0;
            }

            return newTemplateId;
        }

        public bool UpdateCustomOperatorTemplate(int templateId, string templateName, string departmentList, string accessLevelList, bool showEvents)
        {
            try
            {
                // The name check uses the id-aware procedure, and only then does
                // AccessLevelManager perform the update.
                if (CustomOperatorTemplateNameInUse(templateName, templateId))
                {
                    LastErrorMessage = "The name already in use by another template.";
                    return false;
                }

                bool updateSucceeded = AccessLevelManager.UpdateCustomOperatorTemplate(templateId, templateName, departmentList, accessLevelList, showEvents);

                if (!updateSucceeded)
                {
                    LastErrorMessage = "Failed to update custom operator template. Please make sure database is valid, or the template ID is valid (Unable to find in database).";
                }

                return updateSucceeded;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool DeleteCustomOperatorTemplate(int templateId)
        {
            try
            {
                // A template still in use is refused before any deletion is attempted.
                if (CustomOperatorTemplateInUse(templateId))
                {
                    LastErrorMessage = "The template is beeing used by at least one user, please remove all users from the template to be able to delete it.";
                    return false;
                }

                bool success = AccessLevelManager.DeleteCustomOperatorTemplate(templateId);

                if (!success)
                {
                    LastErrorMessage = "Delete custom operator template was unsuccessful.";
                }

                return success;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool AdvancedPermissionsEnabled()
        {
            // No try block: an exception from AccessLevelManager reaches the client directly.
            return AccessLevelManager.AdvancedPermissionsEnabled();
        }

        public string ValidateAccessLevels(string accessLevelList)
        {
            string rejectedAccessLevels = null;

            try
            {
                // Returns the access levels that AccessLevelManager rejected from the list, or
                // null on failure.
                rejectedAccessLevels = AccessLevelManager.ValidateAccessLevels(accessLevelList);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                _logger.Error("Error in RemotingLayer:ValidateAccessLevels().", ex);
            }

            return rejectedAccessLevels;
        }

        public bool AcknowledgeAlarm(int EventID)
        {
            bool success;

            Net2EventTypes eventType = Net2EventTypes.AccessEvent;
            uint nSerialNumber;
            // Both context lookups run before the try, so a failure there reaches the caller as an
            // exception rather than as false.
            int userId = GetContextUserId();
            string userName = GetContextUserName();
            DataSet ds;
            int ackEventID;
            List<int> events;

            try
            {
                // The DictionaryEvent row for EventID supplies the event type and, from
                // SUPPRESS_SOUNDER_ON_UNACK, the value used here as the device serial number. With
                // no row, the method returns false with a fixed message.
                using (ds = DataProvider.GetDataSet("SELECT EVENT_ID, EVENT_TYPE, SUPPRESS_SOUNDER_ON_UNACK FROM DictionaryEvent WHERE EVENT_ID = @eventId",
                    new SqlParameter[] { new SqlParameter("@eventId", SqlDbType.Int) { Value = EventID } }))
                {
                    // test if row count is greter than 0
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Convert event type
                        eventType = (Net2EventTypes)Convert.ToInt32(ds.Tables[0].Rows[0]["EVENT_TYPE"]);

                        // Convert serial number return 0 if no info (this could happen if the event is not a device specific alarm event)
                        nSerialNumber = System.Convert.ToUInt32(ds.Tables[0].Rows[0]["SUPPRESS_SOUNDER_ON_UNACK"]);

                        // A zero value means the event has no device and ends in false with a
                        // fixed message. For a non-zero value, one acknowledge event is written
                        // under the context user id first, and its id is what the acknowledged
                        // event is linked to.
                        if (nSerialNumber != 0) //test if serial number <> 0
                        {
                            // write acknowledge event
                            ackEventID = EventManager.WriteEvent(userId, Net2EventTypes.AcknowledgeAlarmEvent, Net2EventSubTypes.AcknowledgeAlarmNone, -1, -1, -1, -1, string.Empty, -1);

                            // Doors are being acknowledged takes more code to go through and clear fire finctions on doors.
                            if (eventType == Net2EventTypes.DoorEvent)
                            {
                                // Door events also queue a close-fire-doors action for that
                                // device.
                                CloseFireDoors(nSerialNumber);
                            }

                            events = new List<int> { EventID };
                            // Links EventID to the acknowledge event under the context user's
                            // name. This result is what the method returns, whatever happens with
                            // the silencing below.
                            success = EventManager.UpdateLinkedEvent(userName, ackEventID, events);

                            //Check for any remaining alarms on the same device
                            if (EventManager.GetUnacknowledgedAlarmEvents((int)nSerialNumber).Count == 0)
                            {
                                // The remaining-alarm check runs after the link is made, so it
                                // sees the state after this acknowledgement. The sounder is
                                // silenced only when no unacknowledged alarm is left on the
                                // device, and SilenceAlarm's result is ignored.
                                uint[] SerialNo = { nSerialNumber };
                                SilenceAlarm(SerialNo);
                            }

                            return success;
                        }
                        // Reached when the DictionaryEvent row exists but its serial value is 0.
                        LastErrorMessage = "No device associated with the selected alarm.";
                        return false;
                    }
                    LastErrorMessage = "The selected event does not exist in database.";
                    return false;
                }
            }

            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return false;
        }

        public bool AcknowledgeAlarms(int Address)
        {
            bool success;

            string userName;
            List<int> events;
            uint[] deviceList = new uint[0];
            bool silenceAllAlarms = false;
            bool closeFireDoors = false;
            int userId = GetContextUserId();

            userName = GetContextUserName();
            events = new List<int>();

            try
            {
                // Each pair is an unacknowledged alarm for Address: Key is used as the event id to
                // link, and Value is compared with AlarmType.Fire.
                List<KeyValuePair<int, int>> values = EventManager.GetUnacknowledgedAlarmEvents(Address);

                if (values.Count > 0)
                {
                    // One acknowledge event is written for the whole batch before the loop, and
                    // every alarm id is linked to it at the end.
                    var ackEventID = EventManager.WriteEvent(userId, Net2EventTypes.AcknowledgeAlarmEvent, Net2EventSubTypes.AcknowledgeAlarmNone, -1, -1, -1, -1, string.Empty, -1);

                    foreach (KeyValuePair<int, int> value in values)
                    {
                        events.Add(value.Key);

                        // deviceList acts only as a first-time marker: the first non-fire alarm
                        // fills it and sets silenceAllAlarms, and later non-fire alarms skip the
                        // branch. For pairs (101, Fire), (102, other), (103, other), events
                        // becomes {101, 102, 103}, and closeFireDoors and silenceAllAlarms are
                        // both true.
                        if (value.Value == (int)AlarmType.Fire)
                        {
                            closeFireDoors = true;
                        }
                        else if (deviceList.Length == 0)
                        {
                            deviceList = new uint[1];
                            deviceList[0] = (uint)value.Key;
                            silenceAllAlarms = true;
                        }
                    }

                    if (silenceAllAlarms)
                    {
                        uint[] SerialNo = new uint[1];
                        // Silencing targets Address itself, not the ids collected in the loop. It
                        // runs before the fire doors are closed and before the link is written.
                        SerialNo[0] = Convert.ToUInt32(Address);

                        SilenceAlarm(SerialNo);
                    }

                    if (closeFireDoors)
                    {
                        CloseFireDoors((uint)Address);
                    }

                    // The method returns the link result; SilenceAlarm's return value is ignored.
                    success = EventManager.UpdateLinkedEvent(userName, ackEventID, events);
                }
                else
                {
                    // An Address with no unacknowledged alarms returns false, with its number in
                    // the message, and no event is written.
                    LastErrorMessage = "No Alarms to be acknowledged for serial number " + Address;
                    return false;
                }
            }

            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
                return false;
            }

            return success;
        }


        public bool AcknowledgeAlarms()
        {
            bool success;

            string userName = null;

            List<int> events = null;

            List<uint> deviceList = null;
            int ackEventID = 0;
            // As in the other acknowledge methods, the context lookups happen before the try.
            int userID = GetContextUserId();

            userName = GetContextUserName();
            events = new List<int>();
            deviceList = new List<uint>();
            List<uint> silenceSounderList = new List<uint>();

            try
            {
                //Get all events that belong to Alarms that have not yet been acknowledged.
                var ds = EventManager.GetUnacknowledgeAlarmEventsWithSerialNo().Tables[0];

                // Handles every unacknowledged alarm in the system; each row gives EVENT_ID,
                // EVENT_TYPE and SUPPRESS_SOUNDER_ON_UNACK, the last used as the device serial
                // number. With no rows, the method returns false with a fixed message.
                if (ds.Rows.Count > 0)
                {

                    // write acknowledge event
                    ackEventID = EventManager.WriteEvent(userID, Net2EventTypes.AcknowledgeAlarmEvent, Net2EventSubTypes.AcknowledgeAlarmNone, -1, -1, -1, -1, string.Empty, -1);


                    // Door events collect distinct serials for closing fire doors, and all other
                    // events collect distinct serials for silencing. With rows (E1, door, 5), (E2,
                    // door, 5), (E3, other, 7), deviceList is {5}, silenceSounderList is {7} and
                    // events holds all three ids.
                    foreach (DataRow row in ds.Rows)
                    {
                        events.Add(Convert.ToInt32(row["EVENT_ID"]));

                        //Close the Fire Door if the alarm was a door.
                        if (Convert.ToInt32(row["EVENT_TYPE"]) == (int)Net2EventTypes.DoorEvent)
                        {
                            if (!deviceList.Exists(delegate(uint x) { return x == Convert.ToUInt32(row["SUPPRESS_SOUNDER_ON_UNACK"]); }))
                                deviceList.Add(System.Convert.ToUInt32(row["SUPPRESS_SOUNDER_ON_UNACK"]));

                        }
                        //Build a list of Acus that need specific silencing.
                        else
                        {
                            if (!silenceSounderList.Exists(delegate(uint x) { return x == Convert.ToUInt32(row["SUPPRESS_SOUNDER_ON_UNACK"]); }))
                                silenceSounderList.Add(Convert.ToUInt32(row["SUPPRESS_SOUNDER_ON_UNACK"]));
                        }
                    }

                    // Each door serial gets its own close-fire-doors action.
                    foreach (uint value in deviceList)
                    {
                        CloseFireDoors(value);
                    }

                    if (silenceSounderList.Count > 0)
                    {
                        // All non-door serials are silenced in one call, and only when there is at
                        // least one.
                        uint[] SerialNo = silenceSounderList.ToArray();
                        SilenceAlarm(SerialNo);
                    }

                    // update linked record
                    success = EventManager.UpdateLinkedEvent(userName, ackEventID, events);
                }
                else
                {
                    // No unacknowledged alarms means no acknowledge event is written, and the
                    // method returns false with this message.
                    LastErrorMessage = "There are no alarms to acknowledge.";
                    return false;
                }
            }

            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
                // Unlike the other two acknowledge methods, this one rethrows after logging, so
                // the client receives the exception as well as the stored message.
                throw;
            }
            return success;
        }

        /// <summary>
        /// Queues one user-priority action to close fire doors on a single ACU, using a new
        /// ActionsManager each time. DeleteCurrent is set on the action, and ActionsManager decides
        /// what that does.
        /// </summary>
        private static void CloseFireDoors(uint Address)
        {
            ActionsManager ActionMgr = new ActionsManager();

            Net2Action actionFireDoor = new Net2Action
                                            {
                                                ActionType = ActionTypeEnum.actCloseFireDoors,
                                                ActionPriority = ActionPriorityEnum.User,
                                                DeleteCurrent = true,
                                                AcuAddr = new List<uint> { Address }
                                            };

            ActionMgr.AddAction(actionFireDoor);
        }

        public Licencing.ProductType GetProductType()
        {
            // No try block; the product type comes straight from Licencing.
            return Licencing.GetProductType();
        }

        public Dictionary<int, string> ViewFieldNames()
        {
            Dictionary<int, string> fieldNames = null;
            try
            {
                // Returns the map from field id to field name, or null on failure.
                fieldNames = UserManager.GetFieldNames();

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }
            return fieldNames;
        }

        public bool ResetUserAPB(int userID)
        {
            bool success = false;

            try
            {
                // The per-user reset goes through CommsSvr; the parameterless overload below
                // resets without it.
                success = UserManager.ResetAntiPassback(_remoteEngineManager.CommsSvr, userID);

                if (!success)
                {
                    LastErrorMessage = "User Antipassback reset failed.";
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool ResetUserAPB()
        {
            bool success = false;

            try
            {
                // A false result gets a fixed message; an exception replaces it with the exception
                // text.
                success = UserManager.ResetAntiPassback();

                if (!success)
                {
                    LastErrorMessage = "User Antipassback reset failed";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }


        public bool AddReportGroup(string name)
        {
            bool success = false;
            try
            {
                // The report group methods forward to ReportManager and turn a false result into a
                // fixed message.
                success = ReportManager.AddReportGroup(name);

                if (!success)
                {
                    LastErrorMessage = "Report group adding failed.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool DeleteReportGroup(int id)
        {
            bool success = false;
            try
            {
                success = ReportManager.DeleteReportGroup(id);

                if (!success)
                {
                    LastErrorMessage = "Report group deletion failed.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool DeleteReportGroup(string name)
        {
            bool success = false;
            try
            {
                success = ReportManager.DeleteReportGroup(name);

                if (!success)
                {
                    LastErrorMessage = "Report group deletion failed.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool RenameReportGroup(int id, string name)
        {
            bool success = false;
            try
            {
                success = ReportManager.RenameReportGroup(id, name);

                if (!success)
                {
                    LastErrorMessage = "Report group add operation may have been failed.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public string ViewReportGroups()
        {
            string groups = string.Empty;

            try
            {
                groups = ReportManager.ViewReportGroups();

                // An empty string counts as failure, as in ViewDoorGroups, and a null one throws
                // into the catch.
                if (groups.Length == 0)
                {
                    LastErrorMessage = "Failed to retrieve report group information.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return groups;
        }

        public bool AddReportToReportGroup(int reportID, int groupID)
        {
            bool success = false;
            try
            {
                success = ReportManager.AddReportToGroup(reportID, groupID);

                if (!success)
                {
                    LastErrorMessage = "Failed to add report to report group .";
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool RemoveReportFromReportGroup(int reportID)
        {
            bool success = false;
            try
            {
                success = ReportManager.RemoveReportFromGroup(reportID);

                if (!success)
                {
                    LastErrorMessage = "Failed to remove report from report group.";
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Gate for every custom day method. Custom days are allowed only for the Ensemble product
        /// type when AreClassicsinUse returns false. Ensemble with classics in use, or any other
        /// product type, returns false. Each refusal sets LastErrorMessage, so callers that skip
        /// their work still leave a reason behind.
        /// </summary>
        private bool CustomDaysAvailable()
        {
            if (GetProductType() == Licencing.ProductType.Ensemble)
            {
                if (AreClassicsinUse())
                {
                    LastErrorMessage = "Custom days are allowed only for Enterprise and Professional clients.";
                    return false;
                }
                return true;
            }

            LastErrorMessage = "Prestige clients do now allow use of custom days.";
            return false;

        }

        private static bool AreClassicsinUse()
        {
            // Runs CUSTOMDAYSAVAILABLEFORCLIENT, passing -1 as the second argument to
            // ExecuteScalar; any non-zero result counts as in use.
            return DataProvider.ExecuteScalar("CUSTOMDAYSAVAILABLEFORCLIENT", -1) != 0;
        }

        public bool AddCustomDayType(string name)
        {
            bool success = false;
            try
            {

                if (CustomDaysAvailable())
                {
                    // Checks run in order: the product gate, the type limit, then name uniqueness
                    // with -1 as the id, and only then the insert. The first refusal returns false
                    // with its message.
                    if (CustomDayManager.CustomDayTypeLimitReached())
                    {
                        LastErrorMessage = "Cannot add more than 128 custom day types.";
                        return false;
                    }

                    if (CustomDayManager.IsCustomDayTypeNameInUse(-1,name))
                    {
                        LastErrorMessage = "This name has already been used.";
                        return false;
                    }

                    success = CustomDayManager.AddCustomDayType(name);
                }

            }
            catch(Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool RemoveCustomDayType(int id)
        {
            bool success = false;
            try
            {
                if (CustomDaysAvailable())
                {
                    int userId = GetContextUserId();
                    // Ids of zero or below are rejected, as are types that CustomDayManager
                    // reports in use; the removal is recorded with the context user id.
                    if(id<=0)
                    {
                        LastErrorMessage = "Cannot remove custom day types greater than 0.";
                        return false;
                    }

                    if (CustomDayManager.IsCustomDayTypeInUse(id))
                    {
                        LastErrorMessage = "Cannot remove unused custom day type.";
                        return false;
                    }

                    success = CustomDayManager.RemoveCustomDayType(id, userId);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool RemoveCustomDayType(string name)
        {
            bool success = false;
            try
            {
                // The name is placed in the SQL text with every single quote doubled, so O'Neil
                // becomes 'O''Neil', and a null name searches for an empty name. Whatever id comes
                // back, including -1 or 0, goes to the int overload, which rejects ids at or below
                // zero.
                int id = DataProvider.ExecuteScalar(String.Format("SELECT ID FROM CUSTOMDAYTYPE WHERE NAME='{0}'", (name ?? string.Empty).Replace("'", "''")), -1);
                return RemoveCustomDayType(id);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool RenameCustomDayType(int id, string name)
        {
            bool success = false;
            try
            {
                if (CustomDaysAvailable())
                {
                    // The name check passes the type's own id, where AddCustomDayType passes -1.
                    if (CustomDayManager.IsCustomDayTypeNameInUse(id, name))
                    {
                        LastErrorMessage = "This name has already been used.";
                        return false;
                    }
                    success = CustomDayManager.RenameCustomDayType(id, name);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public string ViewCustomDayTypes(bool showAll)
        {
            var dayTypes = string.Empty;

            try
            {
                if (CustomDaysAvailable())
                {
                    // Empty string when the gate refuses or the call throws.
                    dayTypes = CustomDayManager.ViewCustomDayTypes(showAll);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return dayTypes;
        }

        public bool AddCustomDay(DateTime dte, String name, int customDayType, bool repeating)
        {
            bool success = false;
            try
            {
                if (CustomDaysAvailable())
                {
                    // Refusals come in order: a custom day already on that date, the limit check
                    // with a count of one, then a date before today. Only after those is the
                    // context user id read and the day added.
                    if (CustomDayManager.CustomDayExists(dte))
                    {
                        LastErrorMessage = "Custom day already exist at given date.";
                        return false;
                    }

                    if (CustomDayManager.CustomDaysLimitReached(1))
                    {
                        LastErrorMessage = "Cannot add more than 32 custom days.";
                        return false;
                    }

                    if (dte < DateTime.Today)
                    {
                        LastErrorMessage = "Cannot add custom days to past dates.";
                        return false;
                    }

                    int userId = GetContextUserId();

                    success = CustomDayManager.AddCustomDay(dte, name, customDayType, repeating, userId);
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool AddCustomDay(DateTime dteStart, DateTime dteEnd, String name, int customDayType, bool repeating)
        {
            bool success = false;
            try
            {
                if (CustomDaysAvailable())
                {
                    int userId = GetContextUserId();
                    // The day count is the whole-day difference: a start on the 1st and an end on
                    // the 3rd gives 2, and that number goes to the limit check. An end before the
                    // start gives a negative count.
                    int daysCount = (dteEnd - dteStart).Days;

                    // Existence is checked across the whole interval, before the limit and
                    // past-date checks.
                    if (CustomDayManager.CustomDayExists(dteStart,dteEnd))
                    {
                        LastErrorMessage = "Custom day already exists at given date interval.";
                        return false;
                    }

                    // CustomDaysLimitReached receives daysCount here, against 1 in the single-date
                    // overload.
                    if (CustomDayManager.CustomDaysLimitReached(daysCount))
                    {
                        LastErrorMessage = "Cannot add more than 32 custom days.";
                        return false;
                    }

                    // Only the start date is compared with today.
                    if (dteStart < DateTime.Today)
                    {
                        LastErrorMessage = "Cannot add custom days to past dates";
                        return false;
                    }

                    success = CustomDayManager.AddCustomDay(dteStart, dteEnd, name, customDayType, repeating, userId);
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool RemoveCustomDay(string whereClause)
        {
            bool success = false;

            try
            {
                if (CustomDaysAvailable())
                {
                    int userId = GetContextUserId();
                    // The where clause text is passed to CustomDayManager as given, together with
                    // the context user id.
                    success = CustomDayManager.RemoveCustomDay(whereClause, userId);
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public bool RenameCustomDay(int id, string name)
        {
            bool success = false;
            try
            {
                if (CustomDaysAvailable())
                {
                    // Renames without a uniqueness check, unlike RenameCustomDayType.
                    success = CustomDayManager.RenameCustomDay(id, name);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        public string ViewCustomDays()
        {
            try
            {
                if (CustomDaysAvailable())
                {
                    // Returns the manager's XML only when the gate allows; otherwise, or on
                    // failure, an empty string.
                    return CustomDayManager.ViewCustomDays();
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                LastErrorMessage = ex.Message;
            }

            return string.Empty;
        }

        #region IDisposable implementation


        public void Dispose()
        {
            // Public entry point; the teardown itself is in Dispose(bool).
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Guards against a second teardown.
            if (_alreadyDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                // The application-wide shutdown flag is raised first, before anything is released.
                Zalleren.Net2.Utils.App.ShuttingDown = (true);

                // The handler is detached before the engine manager is disposed, because detaching
                // goes through that manager's CommsSvr.
                if (_notificationDelegate != null)
                {
                    if (_remoteEngineManager != null)
                    {
                        _remoteEngineManager.CommsSvr.Net2NotificationEvent -= _notificationDelegate;
                    }
                    _notificationDelegate = null;
                }

                if (_remoteEngineManager != null)
                {
                    // _remoteEngineManager is static, so disposing one instance disposes the
                    // engine manager that all instances share and leaves it null for each of them.
                    _remoteEngineManager.Dispose();
                    _remoteEngineManager = null;
                }

                // The monitoring collections are emptied and dropped. After this, Disconnect skips
                // its monitoring cleanup because _clientInterest is null.
                if (_monitoredAcus != null)
                {
                    _monitoredAcus.Clear();
                    _monitoredAcus = null;
                }

                if (_validAccessEvents != null)
                {
                    _validAccessEvents.Clear();
                    _validAccessEvents = null;
                }

                if (_clientInterest != null)
                {
                    _clientInterest.Clear();
                    _clientInterest = null;
                }

                if (_eventsQueue != null)
                {
                    _eventsQueue.Clear();
                    _eventsQueue = null;
                }

                _logger.Info("Disposed of the RemotingService");
            }

            // Set even when isDisposing is false, so a later call with true does nothing.
            _alreadyDisposed = (true);
        }

        #endregion

        #region IOEMServices Members

        public void Dispose(IPermissionLevel ePerms)
        {
            Guid UserGuid = ePerms.UserTicket;

            // Disposal through this overload happens only for a user whose permission level lists
            // Disconnect among its allowable methods; for anyone else the call does nothing.
            if (_remoteEngineManager.GetPermissionsForUser(UserGuid).AllowableMethods.ContainsKey("Disconnect"))
            {
                Dispose(true);
                // After disposal, finalization is suppressed for this object.
                GC.SuppressFinalize(this);
            }
        }

        #endregion
    }
}
