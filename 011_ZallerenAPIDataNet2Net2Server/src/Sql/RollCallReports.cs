/*
 * Builds the roll call report queries from one private SELECT template by swapping its WHERE
 * clause with string.Replace. It also holds an insert and a muster reader lookup.
 */
using System;

namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class RollCallReports
    {
        private static readonly string Get =
            "SELECT RollCallReportID, ReportName, SoundAlarm, " +
                "ReportTemplate, EventGroupID " +
            "FROM RollCallReports WHERE RollCallReportID = @RollCallReportID";

        public static readonly string GetAll =
            Get.Replace(" WHERE RollCallReportID = @RollCallReportID", "");

        public static readonly string GetById =
            Get.Replace(" WHERE RollCallReportID = @RollCallReportID", " WHERE RollCallReportID = @RollCallReportID");

        public static readonly string GetLiveReports =
            Get.Replace(" WHERE RollCallReportID = @RollCallReportID",
                    " WHERE " +
                        "(RollCallReportID IN " +
                            "(SELECT RollCallReportID " +
                             "FROM RollCallReportSafeUsers WHERE OperatorID = @OperatorID AND " +
                                "ReportID IS NULL)) " +
                        "OR " +
                        "(RollCallReportID IN " +
                            "(SELECT RollCallReportID FROM RollCallReportSafeUsers WHERE OperatorID = @OperatorID " +
                                "AND ReportID = @ReportId)) ");

        /// <summary>
        /// One batch with two result sets: the new RollCallReportID from OUTPUT, then the GetById
        /// select.
        /// </summary>
        public static readonly string Add =
            "INSERT INTO RollCallReports (ReportName, SoundAlarm, ReportTemplate)" +
            "OUTPUT Inserted.RollCallReportID " +
            "VALUES (@ReportName, @SoundAlarm, @ReportTemplate);" + GetById;

        public static readonly string GetReportMusterReaders =
            "SELECT * FROM RollCallReportReaders WHERE RollCallReportID = @RollCallReportID";
    }
}
