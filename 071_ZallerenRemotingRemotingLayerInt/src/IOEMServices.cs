/*
 * Declares the operations a remote client can call on the access-control server: settings blobs,
 * door and controller commands, users, cards, events, access levels, timezones, timesheets,
 * storage, bulk user import and temporary access. Results come back only through return values and
 * two read-only properties. Most of these are bool flags, ints, strings (some documented as
 * XML-serialised classes) or DataSet tables. IRemotingLayer extends this contract with IDisposable
 * and a ticket-based Disconnect. The import members run from ImportStartBatch to ImportEndBatch,
 * but an interface cannot enforce that order, so any ordering rule belongs to the implementer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Zalleren.Net2.Utils;
using static Zalleren.Net2.Utils.Licencing;

namespace Zalleren.Remoting.RemotingLayerInterfaces
{
    /// <summary>
    /// No events or callbacks are declared here. Identifier types switch between int, uint, UInt32
    /// and Guid from one member to the next, so callers converting between them need to watch
    /// signed and unsigned ranges.
    /// </summary>
    public interface IOEMServices
    {
        #region Schlage
        /// <summary>
        /// The name is the key shared by all four calls. The payload is an opaque byte array whose
        /// format the interface does not fix, and UpdateOemSetting returns an int where its
        /// siblings return bool.
        /// </summary>
        string[] ViewOemSettings();
        byte[] GetOemSetting(string name);
        int UpdateOemSetting(string name, byte[] data);
        bool DeleteOemSetting(string name);
        #endregion

        #region Application Settings
        /// <summary>
        /// A value is addressed by three names: application, setting and user.
        /// SetApplicationSetting takes the same three, so reading a value back means passing the
        /// same names to GetApplicationSetting.
        /// </summary>
        byte[] GetApplicationSetting(string applicationName, string settingName, string userName);
        bool SetApplicationSetting(string applicationName, string settingName, string userName, byte[] valueBlob);
        #endregion

        #region  Field Names
        /// <summary>
        /// Field ids are ints, the same keys as the dictionary ViewFieldNames returns, so an id
        /// read from it can be passed straight back to SetFieldname.
        /// </summary>
        bool SetFieldname(int fieldId, string value);
        Dictionary<int, string> ViewFieldNames();
        #endregion

        #region DeviceCommunication
        /// <summary>
        /// ControlDoorEx and SetDoorOpenTime take a signed int address, while the other door calls
        /// take uint. A uint address above int.MaxValue, such as 3000000000, cannot reach the int
        /// members without an explicit cast.
        /// </summary>
        bool ControlDoorEx(int address, byte relay, byte function, uint dooropenTime, byte ledFlash);
        /// <summary>
        /// The argument types pick the OpenDoor overload. OpenDoor(5u, 10u) binds to the serial
        /// number and open time overload. OpenDoor(5) with a constant int binds to the uint
        /// overload through C#'s implicit constant conversion, but an int variable will not compile
        /// there.
        /// </summary>
        bool OpenDoor(uint acuAddress, Guid operatorId);
        bool OpenDoor(uint acuAddress);
        bool OpenDoor(uint[] acuAddress);
        bool OpenDoor(string doorName);
        /// <summary>
        /// This method opens a door by establishing the serial number and sub address instead of simply the serial number
        /// This means you can open a number of door releases fed from the single SynLock controller
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="doorOpenTime"></param>
        bool OpenDoor(uint serialNumber, uint doorOpenTime);
        string EncryptedConnectionString { get; }
        bool Detect();
        /// <summary>
        /// Both the serial number and doorGroupId are ints here, unlike the uint serial numbers in
        /// the OpenDoor and monitoring calls. The int matches what AddDoorGroup returns.
        /// </summary>
        bool AddACU(int serialNumber, int deviceType);
        bool AddACU(int serialNumber, int deviceType, int doorGroupId);
        bool DeleteACU(int serialNumber);
        bool SetDoorOpenTime(int acuAddress, int doorOpenTime);
        bool CloseDoor(uint acuAddress);
        bool HoldDoorOpen(uint acuAddress);
        bool AreDoorsBeingSynchronised();
        bool RequestAccess(string readerIdentity, string userToken, string readerType);
        bool SilenceAlarm(uint[] serialNos);
        /// <summary>
        /// Both overloads name the door by serial number plus sub address and take the moment to
        /// test as a caller-supplied DateTime. They differ only in whether the user is a uint id or
        /// a Guid.
        /// </summary>
        bool IsUserPermittedThroughDoor(uint userID, uint acuSerialNumber, uint acuSubAddress, DateTime dateTime);
        bool IsUserPermittedThroughDoor(Guid userGUID, uint acuSerialNumber, uint acuSubAddress, DateTime dateTime);
        #endregion

        #region Event Descriptions
        /// <summary>
        /// The range is given by two uint bounds, and the answer is a DataSet rather than a string.
        /// </summary>
        DataSet GetEventDescriptions(uint fromEventID, uint toEventID);
        string LastErrorMessage { get; }
        #endregion

        #region Storage

        string ViewStorages();
        /// <summary>
        /// The capacity, almost-reached and currently-taken figures are plain ints with no range
        /// fixed by the signature.
        /// </summary>
        int SaveStorage(int storageId, string name, int capacity, int capacityAlmostReached, int currentlyTaken, string description, int storageType);
        bool DeleteStorage(int storageId);
        string ViewStorageExitPoints(int storageId);
        int SaveStorageExitPoint(int exitPointID, int storageID, int acuAddress, bool controlled);
        bool DeleteStorageExitPoint(int storageExitPointId);

        #endregion
 
        #region Doors

        string ViewDoors();
        string ViewDoors(int serialNo);
        #endregion //Doors
 
        #region ViewUsers
        /// <summary>
        /// The overloads add parameters step by step: no filter, then a caller-written SQL where
        /// clause, then that clause plus the image flag.
        /// </summary>
        string ViewUserRecords();
        string ViewCameras(int address);
        string ViewCameraAuthentications();
        string ViewUserRecords(string sqlWhereClause);
        //View User Records to include an option to return Images 
        string ViewUserRecords(string sqlWhereClause, bool includeImages);

        #endregion

        #region User Get & Update funcs
        /// <summary>
        /// Both overloads take the user as XML and return a NewOemEntityResult instead of a bool.
        /// The second also carries raw image bytes.
        /// </summary>
        NewOemEntityResult AddUserRecord(string userClassXml);

        NewOemEntityResult AddUserRecord(string userClassXml, byte[] imageData);

        bool UpdateUserRecord(string userClassXml);

        //Update with Image Data
        bool UpdateUserRecord(string userClassXml, byte[] imageData, bool deleteImage);

        /// <summary>
        /// Adding a card needs the card type and owning user as well, all as UInt32, while deletion
        /// uses the card number alone.
        /// </summary>
        bool AddCard(UInt32 cardNo, UInt32 cardTypeId, UInt32 userId);
        bool DeleteCard(UInt32 cardNo);
        bool AddVehicleRegistration(int userId, string regMark, int vehicleId, int wiegandVehicleId);
        bool DeleteVehicleRegistration(int userId, string regMarkKey);

        /// <summary>
        /// The user id is uint here, but the vehicle calls above take it as int.
        /// </summary>
        bool PurgeUser(uint userId);
        #endregion //User Get & Update funcs
 
        #region ViewEvents

        /// <summary>
        /// maxEventCount is UInt64 in all three overloads. The second takes caller-written where
        /// and order-by clauses.
        /// </summary>
        string ViewEvents(UInt64 maxEventCount, string sortDirection);

        string ViewEvents(UInt64 maxEventCount, string whereClause, string orderBy);

        /// <summary>
        /// Dates and times are split: the dates are DateTime values while startTime and endTime are
        /// strings. Five flags select event categories, and minEventID is an int although the
        /// GetEventDescriptions bounds are uint.
        /// </summary>
        string ViewEvents(UInt64 maxEventCount, 
                                        DateTime startDate, 
                                        DateTime endDate, 
                                        string startTime, 
                                        string endTime,
                                        bool accessEvents, 
                                        bool infoEvents,
                                        bool alarmEvents, 
                                        bool systemEvents, 
                                        bool warningEvents,
                                        string firstName, 
                                        string surname,
                                        string evnt, 
                                        string evntDetail,
                                        string deviceName,
                                        int minEventID);
        #endregion //ViewEvents

        #region Add Event Records 
        /// <summary>
        /// An event can be added as one XML-serialised record or from separate type, subtype, user,
        /// time and detail values.
        /// </summary>
        bool AddEventRecord(string eventClassXml);
        bool AddEventRecord(int eventType, int eventSubType, int UserId, DateTime eventDateTime, string eventDetail);
        #endregion

        #region Department Views etc.
        string ViewDepartments();
        /// <summary>
        /// AddDepartment returns only a bool, so the new int id that UpdateDepartment and
        /// DeleteDepartment need is not returned. ViewDepartments lists the departments.
        /// </summary>
        bool AddDepartment(string deptName);
        bool UpdateDepartment(int deptId, string deptName);
        bool DeleteDepartment(int deptId);
        #endregion // Department views 

        #region ViewUserIndividualAccessAdvancedPermissions

        string ViewUserIndividualAccessAdvancedPermissions(UInt32 userId);

        #endregion

        #region ViewAccessLevels
        string ViewAccessLevels();
        string ViewAccessLevels(UInt32 userId);
        string ViewAccessLevelDetail(UInt32 accessLevelId);
        string ViewUserAccessLevelsAdvancedPermissions(uint userId);
        #endregion

        #region EditAccessLevels
        /// <summary>
        /// Each change records an int updatingUserId, and the zones travel as one string.
        /// AddAccessLevel returns a bool, not the UInt32 id the update and delete calls take.
        /// </summary>
        bool AddAccessLevel(string accessLevelName, string areaReaderZones, int updatingUserId);
        bool UpdateAccessLevel(UInt32 accessLevelId, string accessLevelName, string areaReaderZones, int updatingUserId);
        bool DeleteAccessLevel(UInt32 accessLevelId, int updatingUserId);
        #endregion //EditAccessLevels
 
        #region Cards
        string ViewCardTemplates();

        string ViewCards(UInt32 userId);
        string ViewCardTypes();
        /// <summary>
        /// Get cards
        /// </summary>
        /// <param name="sqlWhereClause">SQL where clause - do not include the "WHERE" prefix</param>
        /// <param name="sqlOrderByClause">SQL order by clause - do not include the "ORDER BY" prefix</param>
        /// <returns>XML serialised CardClass elements</returns>
        string ViewCards(string sqlWhereClause, string sqlOrderByClause);
        /// <summary>
        /// The card arrives as an XML string, the same kind of serialised record the two-clause
        /// ViewCards overload returns.
        /// </summary>
        bool UpdateCard(string cardClassXml);
        #endregion
  
        #region ViewServerStatus
        string ViewServerStatus();
        string ViewServerStatus(Guid userTicket);

        #endregion 

        #region Monitor ACU's

        /// <summary>
        /// Stopping takes the same ticket and serial number pair used to start monitoring.
        /// </summary>
        bool MonitorAcu(Guid userTicket, UInt32 serialNo);
        
        bool StopMonitoringAcu(Guid userTicket, UInt32 serialNo);
        #endregion  //Monitoring 

        #region Register Device Interest
        /// <summary>
        /// Registration returns a bool, not the Guid the first UnregisterDeviceInterest overload
        /// needs. The parameterless overload takes no id at all.
        /// </summary>
        bool RegisterDeviceInterest(string deviceInterestXml);
        bool UnregisterDeviceInterest(Guid interestId);
        bool UnregisterDeviceInterest();
        #endregion //Register Device Interest

        #region Reader Flash
        bool FlashAccessPermitted(uint serialNumber, uint readerId);
        bool FlashAccessDenied(uint serialNumber, uint readerId);
        #endregion //Reader Flash
 
        string ViewTimezones();
        string ViewTimezones(bool tzOnly);
        string ViewTimezones(int tzId, bool tzOnly);

        #region Timesheets

        bool ConnectTimesheetClient(int operatorId);
                
        /// <summary>
        /// Deletions take an id list as a single string, and the update calls take only a
        /// description with no separate id.
        /// </summary>
        string ViewTimesheetCategories();
        string ViewStaffCategories();
        bool AddStaffCategories(string categoryDescription);
        bool UpdateStaffCategories(string categoryDescription);
        bool DeleteStaffCategories(string categoryIdList);
        
        bool AddTimesheetCategories(string categoryDescription);
        bool UpdateTimesheetCategories(string categoryDescription);
        bool DeleteTimesheetCategories(string categoryIdList);

        /// <summary>
        /// The user id is a string here, while the entry calls below take an int.
        /// </summary>
        string ViewTimesheetDetail(string userId, DateTime startDate, DateTime endDate);
        /// <summary>
        /// Two date ranges are passed: the reporting period and a separate holiday period.
        /// </summary>
        string ViewTimesheetSummary(uint deptId, DateTime startDate, DateTime endDate, DateTime holsStartDate, DateTime holsEndDate);

        string ViewTimesheetUsersDetail(int timesheetYear);

        bool UpdateTimesheetUsersDetail(int yearOfReference, string updateContents);
        
        /// <summary>
        /// The add calls widen in scope from one user to a department to everyone, each with start
        /// and end times and an includeWeekends flag. AddTimesheetEntryMultiple instead takes one
        /// delimited string.
        /// </summary>
        bool AddTimesheetEntryOwnRecord(UInt32 categoryId, int userId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends);       
        bool AddTimesheetEntryOwnDept(UInt32 categoryId, UInt32 deptId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends);        
        bool AddTimesheetEntryToAll(UInt32 categoryId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends);
        bool AddTimesheetEntryMultiple(string delimitedEntryList);

        bool UpdateTimesheetEntries(int operatorId, string timesheetEntryXml);        
        bool DeleteTimesheetEntries(int operatorId, string delimitedEntryList);

        string ViewTimesheetEventLogs(DateTime startDate, DateTime endDate);

        bool TransferHoliday(int operatorId, int yearOfAdjustment, DateTime priorHolidayYearStart, DateTime priorHolidayYearEnd);
        bool ImportPublicHolidays();
        #endregion // Timesheets

        #region ViewIOBoard

        /// <summary>
        /// The relay, input and output calls below all address a board by UInt32 id.
        /// </summary>
        string ViewIOBoards();

        //Controls the IoBoard Relays
        bool ActivateIoBoardRelays(UInt32 ioBoardId, string relaySettings);

        //Get IoBoard Input States
        //Returns bytes as a base64 encoded string
        string ViewIOBoardInputs(UInt32 ioBoardId);

        //Get IoBoard Output States
        //Returns bytes as a base64 encoded string
        string ViewIOBoardOutputs(UInt32 ioBoardId);

        #endregion

        #region ViewModifyTimezones

        /// <summary>
        /// Each edit records an int userId, and the slots travel as one string. Adding returns a
        /// bool rather than the tzId that update and delete need.
        /// </summary>
        bool AddTimezone(string tzName, string tzSlotList, int userId);
        
        bool UpdateTimezone(int tzId, string tzName, string tzSlotList, int userId);
        
        bool DeleteTimezone(int tzId, int userId);
        #endregion // ViewModifyTimezones

        #region EasyProx Diagnosis
        /// This method send a command to the server to request an Easyprox device to return diagnostic data
        /// This method returns true if the server received the request, or false if an error occured
        bool RequestEasyproxDiagnostics(uint SerialNumber);
        #endregion //EasyProx Diagnosis

        #region Device Roll Call
        /// <summary>
        /// Called by remote client to begin a device roll call.  
        /// This command is used to retrieve the details of all devices of interest currently available.
        /// </summary>
        /// <returns>Returns a list of strings where each string contains an xml serialised deviceClass representing a device</returns>
        List<string> RollCall();
        #endregion Device Roll Call

        #region ThirdPartyAppUsers

        /// <summary>
        /// Adding returns an int, matching the int appId that update, delete and the user-reference
        /// calls take.
        /// </summary>
        int AddThirdPartyApplication(string newName);
        bool UpdateThirdPartyApplication(int appId, string newName);
        bool DeleteThirdPartyApplication(int appId);
        DataSet ViewThirdPartyApplications();

        bool AttachThirdPartyUserRef(int net2UserId, string tpRef, int applicationId);
        bool DetachThirdPartyUserRef(int net2UserId, string tpRef, int applicationId);
        DataSet ViewThirdPartyUserRefs(int net2UserId, bool anyUser, string tpRef);

        #endregion //ThirdPartyAppUsers

        #region Query db
        /// <summary>
        /// Both overloads return a DataSet. One runs caller-written SQL text; the other runs a
        /// stored procedure name with DataSqlParamDescriptor values.
        /// </summary>
        DataSet QueryDb(string sqlText);
        DataSet QueryDb(string storedProcName, DataSqlParamDescriptor[] prms);
        #endregion //Query db

        #region Lockdown
        bool InitiateLockdown();
        bool EndLockdown();
        #endregion Lockdown

        #region Product Type
        ProductType GetProductType();
        #endregion //Product Type

        #region Begin/EndImportUsers
        bool ImportStartBatch();
        bool ImportAddUsersToBatch(string usersXml);
        bool ImportAddValidUsersToDatabase();
        bool ImportValidateUserData();
        /// <summary>
        /// The default is compiled into the caller. A call through this interface therefore passes
        /// false even if an implementing class declares another default.
        /// </summary>
        string ImportGetBatchResults(bool invalidOnly = false);
        bool ImportEndBatch();
        #endregion Begin/EndImportUsers

        #region Door Groups
        /// <summary>
        /// The int returned matches the int id that the remove, rename and update calls take.
        /// </summary>
        int AddDoorGroup(string doorGroupName);
        bool RemoveDoorGroup(int doorGroupID);
        bool RenameDoorGroup(int doorGroupID, string doorGroupName);
        bool UpdateDoorGroupForDoor(int serialNumber, int doorGroupID);
        string ViewDoorGroups();
        #endregion Door Groups

        #region Temporary Access

        /// <summary>
        /// Each set overload takes an access level id and an expiry time for one user, a List of
        /// users or a department. The matching revoke takes only the target.
        /// </summary>
        bool SetUserTemporaryAccess(int userId, int accessLevelId, DateTime expiryDateTime);
        bool RevokeUserTemporaryAccess(int userId);

        bool SetUserTemporaryAccess(List<int> userIds, int accessLevelId, DateTime expiryDateTime);
        bool RevokeUserTemporaryAccess(List<int> userIds);

        bool SetDepartmentTemporaryAccess(int departmentId, int accessLevelId, DateTime expiryDateTime);
        bool RevokeDepartmentTemporaryAccess(int departmentId);

        bool RevokeAllTemporaryAccessAssignments();

        bool UserHasTemporaryAccess(int userId);
        #endregion //Temporary Access

        #region Acknowledge Alarms
        /// <summary>
        /// Alarms are acknowledged all at once, by an int device address, or by a single int event
        /// id.
        /// </summary>
        bool AcknowledgeAlarms();
        bool AcknowledgeAlarms(int Address);
        bool AcknowledgeAlarm(int EventID);
        #endregion Acknowledge Alarms

        #region Custom Operator
        int AddCustomOperatorTemplate(string templateName, string departmentList, string accessLevelList, bool showEvents);
        bool UpdateCustomOperatorTemplate(int templateId, string templateName, string departmentList, string accessLevelList, bool showEvents);
        bool DeleteCustomOperatorTemplate(int templateId);
        #endregion //Custom Operator
  
        // APB Administration
        /// <summary>
        /// Method for resetting the given user APB count
        /// </summary>
        /// <param name="userID"></param>
        /// <returns>bool: True if success</returns>
        bool ResetUserAPB(int userID);

        /// <summary>
        /// Method for resetting the APB count for all users
        /// </summary>
        /// <returns>bool: True if success</returns>
        bool ResetUserAPB();

        /// <summary>
        /// Groups can be deleted by name or id, but renaming and adding reports need the int id.
        /// Removal takes only the report id.
        /// </summary>
        bool AddReportGroup(string name);
        bool DeleteReportGroup(string name);
        bool DeleteReportGroup(int id);
        bool RenameReportGroup(int id, string name);
        string ViewReportGroups();
        bool AddReportToReportGroup(int reportID, int groupID);
        bool RemoveReportFromReportGroup(int reportID);

        #region Timezone Calendar

        bool AddCustomDayType(string name);
        bool RemoveCustomDayType(int id);
        bool RemoveCustomDayType(string name);
        bool RenameCustomDayType(int id, string name);
        string ViewCustomDayTypes(bool showAll);

        /// <summary>
        /// A day is added for one date or a start-to-end range. Removal takes a where clause string
        /// rather than an id.
        /// </summary>
        bool AddCustomDay(DateTime dte, string name, int customDayType, bool repeating);
        bool AddCustomDay(DateTime dteStart, DateTime dteEnd, string name, int customDayType, bool repeating);
        bool RemoveCustomDay(string whereClause);
        bool RenameCustomDay(int id, string name);
        string ViewCustomDays();
        #endregion Timezone Calendar

        #region Advanced Permissions
        /// <summary>
        /// Lets the caller know whether this installation has the advanced permissions option enabled
        /// </summary>
        bool AdvancedPermissionsEnabled();

        /// <summary>
        /// Validate a list of access levels to see whether they can be used together
        /// </summary>
        /// <param name="accessLevelList">Comma-separated list of access level ids</param>
        string ValidateAccessLevels(string accessLevelList);
        #endregion
    }
}
