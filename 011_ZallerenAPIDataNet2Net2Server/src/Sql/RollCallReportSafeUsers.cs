/*
 * Holds SQL to add, delete and list the operator and report pairs stored in
 * RollCallReportSafeUsers.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class RollCallReportSafeUsers
    {
        /// <summary>
        /// The IF NOT EXISTS guard skips the INSERT when the same OperatorID and ReportID pair is
        /// already stored. OUTPUT then produces nothing, so the caller gets no new
        /// RollCallReportSafeUsersID back.
        /// </summary>
        public static readonly string AddRollCallReportSafeUserRecord =
            "IF NOT EXISTS(SELECT OperatorID FROM RollCallReportSafeUsers WHERE OperatorID = @OperatorID AND ReportID = @ReportID) " +
            "INSERT INTO RollCallReportSafeUsers (OperatorID, ReportID) " +
            "OUTPUT Inserted.RollCallReportSafeUsersID " +
            "VALUES(@OperatorID, @ReportID)";

        public static readonly string DeleteRollCallReportSafeUserRecord =
            "DELETE FROM RollCallReportSafeUsers WHERE RollCallReportSafeUsersID = @RollCallReportSafeUsersID";

        public static readonly string GetRollCallReportSafeUserRecords =
            "SELECT RollCallReportSafeUsersID, OperatorID, ReportID FROM RollCallReportSafeUsers";

        public static readonly string GetRollCallReportSafeUserRecordsForUser =
            "SELECT RollCallReportSafeUsersID, OperatorID, ReportID FROM RollCallReportSafeUsers " +
            "WHERE OperatorID = @OperatorID";
    }
}
