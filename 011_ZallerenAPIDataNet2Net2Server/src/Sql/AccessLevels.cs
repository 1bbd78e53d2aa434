/*
 * Holds the SQL Server statements for access levels, each a static readonly string: reads of one
 * level, all levels, the areas active for a level and its full area and zone detail, plus insert,
 * rename and delete. Every statement is parameterised by name, mostly @Id for the access level id,
 * and the caller supplies the values. The insert hands the new identity back through the @StdSp
 * variable.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class AccessLevels
    {
        /// <summary>
        /// Returns every accesslevel column plus the operator's login name. Because Operator is
        /// inner-joined, a level whose Opid has no Operator row is not returned at all.
        /// </summary>
        public static readonly string GetById = @"SELECT  accesslevel.*, Operator.LoginName, accesslevel.Timestamp, accesslevel.TimestampSchedule FROM accesslevel INNER JOIN Operator ON accesslevel.Opid = Operator.OpID WHERE (accesslevel.AccLevelID = @Id); ";

        /// <summary>
        /// Lists all access levels with a chosen set of columns and the creating operator's login
        /// name. It has no ORDER BY, so row order is whatever SQL Server produces.
        /// </summary>
        public static readonly string GetAll = @"SELECT alvl.AccLevelID,alvl.Name,alvl.Description, alvl.Timestamp, alvl.TimestampSchedule, operator.LoginName FROM accesslevel AS alvl INNER JOIN Operator ON alvl.Opid = Operator.OpID";

        public static readonly string GetActiveAreas = @"SELECT arealist.LSetTimeZone, arealist.Timestamp,AlvlArea.AreaID AS Id, arealist.Name, arealist.Address1, arealist.Address2, arealist.Address3, AlvlArea.TimeZoneId, Operator.LoginName, AlvlArea.timezoneSchedule
                 FROM AlvlArea INNER JOIN arealist ON AlvlArea.AreaID = arealist.AreaID INNER JOIN operator ON AlvlArea.Opid = Operator.OpID
                 WHERE (AlvlArea.AccLevelId = @Id) AND (AlvlArea.TimeZoneId > 0) OR (AlvlArea.AccLevelId = @Id) AND (AlvlArea.TimeZoneId = 0) AND (arealist.DateTimeOfEntry IS NULL)";

        public static readonly string GetAccessLevelDetail = @"SELECT accesslevel.AccLevelID, arealist.AreaID,arealist.Name AS AreaName, AlvlArea.TimeZoneId, alvlZones.ZoneID, 
                  Zone.Name As ZoneName,accesslevel.Name, accesslevel.Description, accesslevel.Timestamp, accesslevel.TimestampSchedule,
                   COALESCE  (arealist.Readerlist, 0) AS ReaderID, COALESCE (arealist.PublicHolidayTimezone, 0) AS PublicHolidayTimeZoneID, COALESCE (arealist.DateTimeOfEntry, 0) AS DateTimeOfEntry, COALESCE (arealist.LSetTimeZone, 0) AS LSetTimeZone, 
                   alvlZones.TimezoneId AS ZoneTZ, alvlZones.TimezoneScheduleId AS ZoneTzScheduleId, alvlZones.Timestamp As ZoneTimestamp, arealist.Timestamp as AreaTimestamp, AlvlArea.timezoneSchedule AS ActiveAreaTimezoneSchedule, AlvlArea.timezoneScheduleId AS ActiveAreaTimeZoneScheduleId, arealist.timeZoneSchedule as ReaderTimeZoneSchedule
                 FROM AlvlArea INNER JOIN arealist ON AlvlArea.AreaID = arealist.AreaID INNER JOIN accesslevel ON AlvlArea.AccLevelID = accesslevel.AccLevelID LEFT OUTER JOIN alvlZones INNER JOIN Zone ON alvlZones.ZoneID = Zone.ID ON alvlZones.AlvlId = accesslevel.AccLevelID
                 WHERE (AlvlArea.AccLevelId = @Id) AND (AlvlArea.TimeZoneId >= 0) AND (alvlZones.TimezoneId > 0) OR
                   (AlvlArea.AccLevelId = @Id) AND (AlvlArea.TimeZoneId >= 0) AND (arealist.DateTimeOfEntry IS NULL) AND (alvlZones.TimezoneId = 0) OR
                   (AlvlArea.AccLevelId = @Id) AND (AlvlArea.TimeZoneId >= 0) AND (alvlZones.TimezoneId IS NULL)";

        public static readonly string AddNewAccessLevel = @"INSERT INTO accesslevel (Name, Description, OpId, Timestamp) VALUES(@Name, @Description, @OpID, getutcdate());"+ @"SELECT @StdSp = @@IDENTITY FROM AccessLevel;";

        /// <summary>
        /// Matches anywhere in the name: "Main" finds "Main Door" and "Side Main". Wildcard
        /// characters in the supplied text act as LIKE wildcards, and several rows can come back.
        /// </summary>
        public static readonly string GetAccessLevelByName = @"SELECT AccLevelID AS AccessLevelId, Name, TIMESTAMP, TimestampSchedule FROM accesslevel WHERE name LIKE '%' + @AccessLevelName + '%';";

        /// <summary>
        /// Changes only the name. Description, operator and timestamps are left as they were.
        /// </summary>
        public static readonly string UpdateAccesslevel = @"UPDATE accesslevel 
                                                           SET name=@Name WHERE AccLevelID=@Id";

        /// <summary>
        /// Runs as one batch. The area links and zone links are deleted before the level itself, so
        /// no link row is left naming a removed AccLevelID.
        /// </summary>
        public static readonly string DeleteAccessLevelByID = "DELETE FROM ALVLAREA WHERE ALVLAREA.AccLevelID = @Id;" +
                                                          "DELETE FROM alvlzones WHERE AlvlId = @Id; " +
                                                          "DELETE FROM accesslevel WHERE accesslevel.AccLevelID = @Id;";
}
}
