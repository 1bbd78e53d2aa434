using System;

namespace Zalleren.APIData.Net2.Net2Server
{
    // Constant tables the first commit uses but does not hold. None of them is an obfuscator
    // table: each value is the plain name of the column, parameter or code it stands for, read
    // from the SQL and the callers beside it. Texts whose wording is not in the source hold their
    // own name (no prose is invented).

    /// <summary>Command-service message texts; the wording is not in the source, so each holds its name.</summary>
    public static class echo2SDK_CS
    {
        public const string WORD_UNKNOWN = "WORD_UNKNOWN";
        public const string WORD_SEMI_COLON = "WORD_SEMI_COLON";
        public const string WORD_SPECIFY_VALID_DOOR_ID = "WORD_SPECIFY_VALID_DOOR_ID";
        public const string WORD_SPECIFY_VALID_USER_ID = "WORD_SPECIFY_VALID_USER_ID";
        public const string WORD_UNABLE_TO_CLOSE_DOOR = "WORD_UNABLE_TO_CLOSE_DOOR";
        public const string WORD_UNABLE_TO_HOLD_DOOR_OPEN = "WORD_UNABLE_TO_HOLD_DOOR_OPEN";
        public const string WORD_UNABLE_TO_REINSTATE_DOOR = "WORD_UNABLE_TO_REINSTATE_DOOR";
        public const string WORD_UNABLE_TO_RESET_ANTI_PASSBACK_ON_USER = "WORD_UNABLE_TO_RESET_ANTI_PASSBACK_ON_USER";
        public const string WORD_UNABLE_TO_TRIGGER_ACCESS_DENIED_ON_READER = "WORD_UNABLE_TO_TRIGGER_ACCESS_DENIED_ON_READER";
        public const string WORD_UNABLE_TO_TRIGGER_ACCESS_PERMITTED_ON_READER = "WORD_UNABLE_TO_TRIGGER_ACCESS_PERMITTED_ON_READER";
        public const string WORD_UNABLE_TO_TRIGGER_CONTROL_DOOR = "WORD_UNABLE_TO_TRIGGER_CONTROL_DOOR";
        public const string WORD_UNABLE_TO_TRIGGER_LOCKDOWN = "WORD_UNABLE_TO_TRIGGER_LOCKDOWN";
        public const string WORD_UNABLE_TO_TRIGGER_OPEN_DOOR = "WORD_UNABLE_TO_TRIGGER_OPEN_DOOR";
        public const string WORD_UNABLE_TO_TRIGGER_OPEN_DOOR_ALARM_ACTIVE = "WORD_UNABLE_TO_TRIGGER_OPEN_DOOR_ALARM_ACTIVE";
        public const string WORD_UNABLE_TO_TRIGGER_OPEN_DOOR_USER_NOT_PERMITTED = "WORD_UNABLE_TO_TRIGGER_OPEN_DOOR_USER_NOT_PERMITTED";
        public const string WORD_UNABLE_TO_TRIGGER_OPEN_ON_DOOR_OFFLINE = "WORD_UNABLE_TO_TRIGGER_OPEN_ON_DOOR_OFFLINE";
    }

    /// <summary>Columns of an event row read by EventMappingProfile (names as the event queries give them).</summary>
    public static class ReaderColumnNames
    {
        public const string EVENTIDCOLUMN = "EventID";
        public const string MESSAGECOLUMN = "EventDetails";
        public const string DATECOLUMN = "TSInLocalFormat";
        public const string TOKENNOCOLUMN = "Badge";
        public const string USERIDCOLUMN = "UserD";
        public const string EVENTTYPEIDCOLUMN = "EventType";
        public const string EVENTDESCRIPTIONCOLUMN = "EventDesc";
        public const string EVENTSUBTYPEIDCOLUMN = "SubType";
        public const string EVENTSUBTYPEDESCRIPTIONCOLUMN = "EventSubTypeDescription";
        public const string FIRSTNAMECOLUMN = "FirstName";
        public const string MIDDLENAMECOLUMN = "MiddleName";
        public const string LASTNAMECOLUMN = "LastName";
        public const string PRIORITYCOLUMN = "PriorityOfEvent";
        public const string LINKEDEVENTIDCOLUMN = "EventLogRelatedId";
    }

    /// <summary>SQL parameter names of the user queries.</summary>
    public static class BindingNames
    {
        public static class Repeated
        {
            public const string UserId = "@UserID";
        }

        public static class User
        {
            public const string FirstName = "@FirstName";
            public const string LastName = "@LastName";
            public const string MiddleName = "@MiddleName";
            public const string PIN = "@PIN";
            public const string Telephone = "@Telephone";
            public const string Extension = "@Extension";
            public const string Fax = "@Fax";
            public const string IsAntiPassbackUser = "@IsAntiPassbackUser";
            public const string IsAlarmUser = "@IsAlarmUser";
            public const string IsLockdownExempt = "@IsLockdownExempt";
            public const string IsIndividualPermissionsSet = "@IsIndividualPermissionsSet";
            public const string SitePrefix = "@SitePrefix";
            public const string SiteNumber = "@SiteNumber";
        }

        public static class UserTokens
        {
            public const string TokenId = "@TokenID";
            public const string TokenValue = "@TokenValue";
            public const string UTokenType = "@TokenType";
            public const string UserTokenWiegandFacility = "@WiegandFacility";
            public const string UserTokenWiegandCardNumber = "@WiegandCardNumber";
        }
    }

    /// <summary>Columns of a roll-call report row.</summary>
    public static class SQLConstants
    {
        public const string nonPersonnelId = "nonPersonnelId";
        public const string F_nonprive = "F_nonprive";
        public const string F_nonum = "F_nonum";
        public const string LastAccessTime = "LastAccessTime";
        public const string PassName = "PassName";
        public const string TelNo = "TelNo";
        public const string MusteredTime = "MusteredTime";
    }

    /// <summary>Columns of a door-with-status row (Sql.Doors selects DoorID, Description and DoorStatusFlagsID).</summary>
    public static class DatabaseColumnConstants
    {
        public const string DatabaseColumnDoorId = "DoorID";
        public const string DatabaseColumnDoorComment = "Description";
        public const string DatabaseColumnDoorStatus = "DoorStatusFlagsID";
    }

    /// <summary>Parameter names of the filtered event query (Sql.Events).</summary>
    public static class Parameters
    {
        public const string MaxRows = "@MaxRows";
        public const string StartDate = "@StartDate";
        public const string EndDate = "@EndDate";
        public const string StartDateShort = "@StartDateShort";
        public const string EndDateShort = "@EndDateShort";
        public const string LastEventId = "@LastEventID";
        public const string SupportAlarmLogging = "@SupportAlarmLogging";
        public const string SupportDoorEvents = "@SupportDoorEvents";
        public const string SupportAreaEvents = "@SupportAreaEvents";
        public const string SupportLiftEvents = "@SupportLiftEvents";
        public const string SupportAlarmInputEvents = "@SupportAlarmInputEvents";
        public const string SupportAlarmOutputEvents = "@SupportAlarmOutputEvents";
        public const string SupportSystemEvents = "@SupportSystemEvents";
        public const string SupportInterlockEvents = "@SupportInterlockEvents";
    }

    /// <summary>Date formats of the event query's date parameters.</summary>
    public static class Formats
    {
        public const string LongDateAndTime = "yyyy-MM-dd HH:mm:ss";
        public const string ShortDate = "yyyy-MM-dd";
    }

    /// <summary>Columns of the alarm rows (EventManager's Event_NA query, v_AuditReport).</summary>
    public static class Fields
    {
        public const string ID = "EventID";
        public const string AcuAddr = "ControllerID";
        public const string EvSubtype = "EventSubType";
        public const string _SubType = "_SubType";
    }

    /// <summary>
    /// MFA error codes. DataServiceValidationErrors.Exception accepts only its standard codes, so
    /// each MFA case is one of them.
    /// </summary>
    public static class ErrorCodesMFA
    {
        public const string MfaChallengeToken = DataServiceValidationErrors.InvalidOrExpiredChallengeToken;
        public const string MfaChallengeWrongToken = DataServiceValidationErrors.InvalidOrExpiredChallengeToken;
        public const string TooManyChallengeAttempts = DataServiceValidationErrors.MfaChallengeRejected;
        public const string MfaCodeVerificationFailed = DataServiceValidationErrors.MfaChallengeRejected;
        public const string MfaUserLockedOut = DataServiceValidationErrors.TooManyFailedLoginAttempts;
        public const string MfaNotAuthorizedToSendMfaToNoEmail = DataServiceValidationErrors.OperatorEmailMissing;
        public const string MfaAlreadyRegistered = DataServiceValidationErrors.OperatorNotValid;
    }

    /// <summary>Keys and texts of the data-service errors; texts not in the source hold their name.</summary>
    public static class ServiceConstants
    {
        public const string DataValidationKey = "DataValidation";
        public const string EntityNotFound = "EntityNotFound";
        public const string ExistingUpdatePendingMessage = "ExistingUpdatePendingMessage";
    }

    /// <summary>Texts the stored procedures raise, matched in their messages.</summary>
    public static class ExceptionConstants
    {
        public const string NonUniqueUserPin = "NonUniqueUserPin";
        public const string InUse = "InUse";
    }

    /// <summary>Error numbers the stored procedures raise (user-defined, from 50000 up) and the generic database error text.</summary>
    public static class DataConstants
    {
        public const int EntityWithIdentifierDoesNotExistCode = 50001;
        public const int OtherOperationInProgressCode = 50002;
        public const string AccessToDatabaseErrorText = "AccessToDatabaseErrorText";
    }

    /// <summary>Day and week bounds the report date ranges use (weeks start on Monday).</summary>
    public static class DateTimeExtensions
    {
        public static DateTime BeginningOfDay(this DateTime value) => value.Date;

        public static DateTime EndOfDay(this DateTime value) => value.Date.AddDays(1).AddTicks(-1);

        public static DateTime BeginningOfWeek(this DateTime value) => value.Date.AddDays(-(((int)value.DayOfWeek + 6) % 7));

        public static DateTime EndOfWeek(this DateTime value) => value.BeginningOfWeek().AddDays(7).AddTicks(-1);
    }

    /// <summary>An operator row read at sign-in (Sql.Authentication).</summary>
    public class Operator
    {
        public int UserID { get; set; }
        public int EncryptionType { get; set; }
        public string OperatorRightsHash { get; set; }
        public string Username { get; set; }
        public string PasswordHash { get; set; }
        public bool ViewEventsOverride { get; set; }
        public int CustomTemplateId { get; set; }
    }
}

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>Account the timesheet's manual clock records are written under; its number is not in the source.</summary>
    public static class Access
    {
        public enum OperatorAccount
        {
            Manual = 0
        }
    }
}
