/*
 * Holds SQL for reading, creating, updating and deleting time zone definitions, with their day
 * types, time slots and usage rows. The read queries share one column list and a left join to
 * AutoUnlockZones that turns the presence of a row into IsAutoUnlock 1. AddTimezone and
 * UpdateTimezone end by appending GetTimezoneById, so each write returns the time zone in the same
 * batch. That works only because both are declared after GetTimezoneById, as static readonly
 * fields initialise in textual order.
 */
using System.Linq;

namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class Timezones
    {
        /// <summary>
        /// If AutoUnlockZones held two rows for one time zone, that time zone would be returned
        /// twice.
        /// </summary>
        public static readonly string GetAllTimezones =
            "SELECT tz.TimeZoneID, " +
                "tz.Description, " +
                "tz.JoinTimeZoneID, " +
                "tz.JoinDayOption, " +
                "tz.JoinWeekOption, " +
                "tz.JoinTimeSlot, " +
                "date().time withExpiry, " +
                "date().time blockIfUses, " +
                "CASE WHEN auz.TimeZoneID IS NULL THEN 0 ELSE 1 END AS IsAutoUnlock " +
            "FROM TimeZoneDefinition tz " +
            "LEFT JOIN AutoUnlockZones auz ON auz.TimeZoneID = tz.TimeZoneID";

        public static readonly string GetTimezoneById =
            "SELECT tz.TimeZoneID, " +
                "tz.Description, " +
                "tz.JoinTimeZoneID, " +
                "tz.JoinDayOption, " +
                "tz.JoinWeekOption, " +
                "tz.JoinTimeSlot, " +
                "date().time withExpiry, " +
                "date().time blockIfUses, " +
                "CASE WHEN auz.TimeZoneID IS NULL THEN 0 ELSE 1 END AS IsAutoUnlock " +
            "FROM TimeZoneDefinition tz " +
            "LEFT JOIN AutoUnlockZones auz ON auz.TimeZoneID = tz.TimeZoneID " +
            "WHERE tz.TimeZoneID = @TimezoneID";

        /// <summary>
        /// Returns every slot row of the time zone; AddTimezone creates slots 0 to 9, so a new time
        /// zone has ten.
        /// </summary>
        public static readonly string GetTimeslotsByTimezoneID =
            "SELECT * FROM TimeZoneTimeSlot WHERE TimeZoneID = @TimezoneID";

        /// <summary>
        /// Adds a synthetic 'All' row with ID 0 covering 00:00:00 to 23:59:59. The ORDER BY applies
        /// to the whole UNION ALL, so that row sorts before any day type with a positive ID.
        /// </summary>
        public static readonly string GetDayTypes =
            "SELECT tzdt.TimeZoneDayTypeID, tzdt.TimeZoneID, tzdt.Description, date().time StartTime, date().time EndTime " +
            "FROM TimeZoneDefinitionTypes tzdt WHERE TimeZoneID = @TimezoneID " +
            "UNION ALL SELECT 0, 0, 'All', '00:00:00', '23:59:59' " +
            "ORDER BY TimeZoneDayTypeID ASC";

        /// <summary>
        /// Looks up a day type by its own ID with no TimeZoneID test, and cannot return the
        /// synthetic 'All' row, which exists only in GetDayTypes.
        /// </summary>
        public static readonly string GetDayType =
            "SELECT tzdt.TimeZoneDayTypeID, " +
                "tzdt.TimeZoneID, tzdt.Description, " +
                "date().time StartTime, " +
                "date().time EndTime " +
            "FROM TimeZoneDefinitionTypes tzdt " +
            "WHERE TimeZoneDayTypeID = @TimezoneDayTypeID";

        /// <summary>
        /// The statement names only TimeZoneDefinition; the day types, usage rows and slots that
        /// AddTimezone created for the same ID are not part of it.
        /// </summary>
        public static readonly string DeleteTimezone =
            "DELETE from TimeZonedefinition where TimeZoneID = @TimezoneID";

        /// <summary>
        /// Returns at most one row, and an empty result means no usage row with a type other than 0
        /// names the time zone. AddTimezone inserts usage types 2, 3 and 4, so a newly created time
        /// zone already counts as in use.
        /// </summary>
        public static readonly string IsTimezoneInUse =
            "SELECT TOP 1 TimeZoneID FROM TimeZoneUsageList WHERE TimezoneUsageTypeID !=0 and TimeZoneID =@TimezoneID";

        /// <summary>
        /// Matches Description by equality, and returns several rows if descriptions repeat, since
        /// nothing here makes them unique.
        /// </summary>
        public static readonly string GetTimezoneByName =
            "SELECT tz.TimeZoneID, " +
                "tz.Description, " +
                "tz.JoinTimeZoneID, " +
                "tz.JoinDayOption, " +
                "tz.JoinWeekOption, " +
                "tz.JoinTimeSlot, " +
                "date().time withExpiry, " +
                "date().time blockIfUses, " +
                "CASE WHEN auz.TimeZoneID IS NULL THEN 0 ELSE 1 END AS IsAutoUnlock " +
            "FROM TimeZoneDefinition tz " +
            "LEFT JOIN AutoUnlockZones auz ON auz.TimeZoneID = tz.TimeZoneID " +
            "WHERE description = @Description";

        /// <summary>
        /// Builds a full time zone in one batch: the definition row, seven blank day types, usage
        /// rows of types 2, 3 and 4, and ten slots numbered 0 to 9 with BeginTime 1, EndTime 0,
        /// StartTime 00:00:01 and FinishTime 00:00:00. SCOPE_IDENTITY is read immediately after the
        /// definition insert, before any later insert can change it. No transaction is opened here,
        /// so a failure partway leaves the earlier inserts unless the caller's connection has one.
        /// </summary>
        public static readonly string AddTimezone =
            "INSERT INTO TimeZoneDefinition (Description, JoinTimeZoneID, JoinDayOption, JoinWeekOption, " +
                "JoinTimeSlot, withExpiry, blockIfUses) " +
            "VALUES(@Description, @JoinTimeZoneID, @JoinDayOption, @JoinWeekOption, " +
                "@JoinTimeSlot, @WithExpiry, @BlockIfUses); " +

            "DECLARE @TimeZoneID int; SET @TimeZoneID = SCOPE_IDENTITY(); " +

            "INSERT INTO TimeZoneDefinitionTypes (TimeZoneID, Description, StartTime, EndTime) values(@TimezoneID, '', '00:00:00.000', '00:00:00.000'); " +
            "INSERT INTO TimeZoneDefinitionTypes (TimeZoneID, Description, StartTime, EndTime) values(@TimezoneID, '', '00:00:00.000', '00:00:00.000'); " +
            "INSERT INTO TimeZoneDefinitionTypes (TimeZoneID, Description, StartTime, EndTime) values(@TimezoneID, '', '00:00:00.000', '00:00:00.000'); " +
            "INSERT INTO TimeZoneDefinitionTypes (TimeZoneID, Description, StartTime, EndTime) values(@TimezoneID, '', '00:00:00.000', '00:00:00.000'); " +
            "INSERT INTO TimeZoneDefinitionTypes (TimeZoneID, Description, StartTime, EndTime) values(@TimezoneID, '', '00:00:00.000', '00:00:00.000'); " +
            "INSERT INTO TimeZoneDefinitionTypes (TimeZoneID, Description, StartTime, EndTime) values(@TimezoneID, '', '00:00:00.000', '00:00:00.000'); " +
            "INSERT INTO TimeZoneDefinitionTypes (TimeZoneID, Description, StartTime, EndTime) values(@TimezoneID, '', '00:00:00.000', '00:00:00.000'); " +

            "INSERT INTO TimeZoneUsageList(TimeZoneID, TimeZoneUsageTypeID) values(@TimezoneID, 2); " +
            "INSERT INTO TimeZoneUsageList(TimeZoneID, TimeZoneUsageTypeID) values(@TimezoneID, 3); " +
            "INSERT INTO TimeZoneUsageList(TimeZoneID, TimeZoneUsageTypeID) values(@TimezoneID, 4);" +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 0, 1, 0, '00:00:01', '00:00:00', 0, 0); " +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 1, 1, 0, '00:00:01', '00:00:00', 0, 0); " +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 2, 1, 0, '00:00:01', '00:00:00', 0, 0); " +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 3, 1, 0, '00:00:01', '00:00:00', 0, 0); " +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 4, 1, 0, '00:00:01', '00:00:00', 0, 0); " +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 5, 1, 0, '00:00:01', '00:00:00', 0, 0); " +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 6, 1, 0, '00:00:01', '00:00:00', 0, 0); " +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 7, 1, 0, '00:00:01', '00:00:00', 0, 0); " +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 8, 1, 0, '00:00:01', '00:00:00', 0, 0); " +

            "INSERT INTO TimeZoneTimeSlot (TimeZoneID, SlotNum, BeginTime, EndTime, StartTime, FinishTime, SiteID, BlockIfUses) " +
            "VALUES(@TimezoneID, 9, 1, 0, '00:00:01', '00:00:00', 0, 0); " +
            GetTimezoneById;

        public static readonly string UpdateTimezone =
            "UPDATE TimeZoneDefinition SET " +
                "Description = @Description, " +
                "JoinTimeZoneID = @JoinTimeZoneID, " +
                "JoinDayOption = @JoinDayOption, " +
                "JoinWeekOption = @JoinWeekOption, " +
                "JoinTimeSlot = @JoinTimeSlot, " +
                "BlockIfUses = @BlockIfUses, " +
                "withExpiry = @WithExpiry " +
            "WHERE TimeZoneID = @TimezoneID; " +
            GetTimezoneById;
    }
}
