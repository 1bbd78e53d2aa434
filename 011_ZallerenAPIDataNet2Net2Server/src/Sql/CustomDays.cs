/*
 * Holds the SQL statements for custom day types, the dated custom days that belong to them, and
 * public holidays. Most statements are literal strings. GetCustomDayByName and GetPublicCustomDays
 * are made by splicing an extra condition into GetCustomDays just before its ORDER BY text. Static
 * field initialisers run in textual order, so both must stay below GetCustomDays; if moved above
 * it, they would call Replace on a null field when the class initialises.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class CustomDays
    {
        /// <summary>
        /// The left join gives one row per custom day, so a type with three days appears three
        /// times. A type with no days appears once, with a null CustomDayID.
        /// </summary>
        public static readonly string GetCustomDayTypesWithDays = @"SELECT DayType.CustomDayTypeID, DayType.Name, DayType.OpID, DayType.DateTimeOfEntry, DayType.Timestamp, DayType.TsSchedule, operator.LoginName, CustomDay.CustomDayID FROM DayType LEFT OUTER JOIN customday ON customday.CustomDayTypeID = DayType.CustomDayTypeID INNER JOIN operator ON operator.opid = DayType.OpID ORDER BY DayType.Name;";
        public static readonly string GetAllDayTypes = @"SELECT DayType.CustomDayTypeID, DayType.Name, DayType.OpID, DayType.DateTimeOfEntry, DayType.Timestamp, DayType.TsSchedule,  operator.LoginName FROM DayType INNER JOIN operator ON operator.opid = DayType.OpID ORDER BY DayType.Name;";
        public static readonly string GetCustomDays = @"SELECT customday.CustomDayTypeID, customday.CustomDayID, customday.Name AS customdayName, customday.Date, customday.DateTimeOfEntry, customday.Timestamp,customday.TsSchedule,  DayType.Name, DayType.OpID, DayType.DateTimeOfEntry AS Expr1, DayType.Timestamp AS Expr2, DayType.TsSchedule AS Expr3, operator.LoginName 
FROM customday INNER JOIN DayType ON customday.CustomDayTypeID = DayType.CustomDayTypeID INNER JOIN operator ON operator.OpID = DayType.OpID WHERE (customday.Date >= @FromDateGTE)  ORDER BY customday.Date";
        public static readonly string AddNewCustomDayType = @"INSERT INTO [DayType] ([Name],[OpID]) VALUES (@Name,@OpID);SELECT @StdSp=SCOPE_IDENTITY();";
        /// <summary>
        /// Removes only the type row. Its days are deleted separately by DeleteCustomDayByTypeId.
        /// </summary>
        public static readonly string DeleteCustomDayType = @"DELETE FROM DayType WHERE CustomDayTypeID = @CustomDayTypeID;";
        public static readonly string RenameCustomDayType = @"UPDATE DayType SET Name = @Name WHERE CustomDayTypeID = @CustomDayTypeID;";
        /// <summary>
        /// Uses an exact name match, unlike the LIKE filter that GetCustomDayByName uses for day
        /// names.
        /// </summary>
        public static readonly string GetCustomDayTypeByName = @"SELECT DayType.CustomDayTypeID, DayType.Name, DayType.OpID, DayType.DateTimeOfEntry, DayType.Timestamp, DayType.TsSchedule, operator.LoginName FROM DayType INNER JOIN Operator ON DayType.OpID = Operator.OpID WHERE (DayType.Name = @CustomDayTypeName)";
        public static readonly string GetCustomDayByName = GetCustomDays.Replace("ORDER BY customday.Date", @"AND(customday.Name LIKE @CustomDayName) ORDER BY customday.Date") + ";";
        /// <summary>
        /// An empty result means the name is free. Otherwise each row holds the id of a type
        /// already using that exact name.
        /// </summary>
        public static readonly string IsCustomDayTypeNameInUse = @"SELECT CustomDayTypeID FROM DayType WHERE (Name = @CustomDayTypeName)";
        public static readonly string GetPublicHolidays = @"SELECT * FROM PublicHoliday WHERE (PublicHolidayDate >= @FromDateGTE) ORDER BY PublicHolidayDate";
        /// <summary>
        /// Spliced the same way as GetCustomDayByName, here restricting the rows to CustomDayTypeID
        /// 2.
        /// </summary>
        public static readonly string GetPublicCustomDays = GetCustomDays.Replace("ORDER BY customday.Date", "AND(customday.CustomDayTypeID = 2) ORDER BY customday.Date");
        public static readonly string DeleteCustomDayById = @"DELETE FROM CustomDay WHERE CustomDayID = @CustomDayID;";
        public static readonly string DeleteCustomDayByTypeId = @"DELETE FROM customday WHERE customday.CustomDayTypeID = @CustomDayTypeID;";
    }
}
