/*
 * Holds SQL for the report list and for report items built from RealTimeEvents. Each item query
 * takes Status 130 rows in the @StartUID to @EndUID range, aliased arrival, limits them to
 * TVPCurrentOperatorGroupDoors unless @IsAdmin is 1, and left-joins Status 131 rows, aliased
 * departure, on OccasionID. It then filters by operator name and by @DateStart and @DateEnd. A
 * bound that is NULL or '1753-01-01' is switched off, because that end of the BETWEEN then falls
 * back to the row's own date. The variants differ in columns, the who's-in rule, counting and
 * paging, so a change to the shared filter has to be repeated in every string.
 */
using System;
using System.Linq;

namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class Reports
    {
        // Names of the saved reports (ReportCriteria.SQL) that take only a start date or no date.
        public static readonly string AuditViewer = "AuditViewer";
        public static readonly string Receipts = "Receipts";

        // Used to get definitions of single reports from tables
        public static readonly string GetById = "SELECT * FROM Reports WHERE ReportID = @ReportID "+
            "AND (@IsAdmin = 1 OR ReportTypeID IN (SELECT ReportTypeID FROM ReportTypeSettings rts "+
            "WHERE rts.OperatorGroup=@OperatorGroup) OR ReportID IN (SELECT ReportID FROM ReportTypeSettings rts WHERE rts.OperatorGroup=@OperatorGroup)) "+
            "ORDER BY DisplayMode asc, TimeGenerated desc";

        public static readonly string GetAll = "SELECT * FROM Reports WHERE (@IsAdmin = 1 OR ReportTypeID IN "+
            "(SELECT ReportTypeID FROM ReportTypeSettings rts WHERE rts.OperatorGroup=@OperatorGroup) OR ReportID IN "+
            "(SELECT ReportID FROM ReportTypeSettings rts WHERE rts.OperatorGroup=@OperatorGroup)) "+
            "ORDER BY DisplayMode asc, TimeGenerated desc";

        public static readonly string GetReportCriteriaById = "SELECT * FROM ReportCriteria WHERE ReportID = @ReportID";

        public static readonly string GetReportItemsByNameAndDate = "";

        public static readonly string GetReportItemsWithoutPaging = "SELECT @RowCountParam as RowCount, arrival.OperatorID, arrival.EventDateTime AS ArrivalDateTime, "+
                    "departure.EventDateTime AS DepartureDateTime, arrival.CardNumber, arrival.Card, "+
                    "arrival.ReaderBinding, arrival.ReaderBinding as ReaderName, departure.ReaderBinding DepartureReaderName, arrival.OccasionID FROM ( "+ 
                        "SELECT  * FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 130 AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+ 
                    ") AS arrival  "+
                    "LEFT JOIN ( SELECT * "+
                        "FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 131 "+
                        "AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+
                        "AND EventDateTime BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE EventDateTime END "+
                        "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE EventDateTime END "+
                    ") AS departure  "+ 
                    "ON arrival.OccasionID = departure.OccasionID "+
                    "JOIN Operator ON operator.operatorid= arrival.operatorid "+
                    "WHERE CASE WHEN @Operator IS NOT NULL THEN operator.Name ELSE '' END COLLATE DATABASE_DEFAULT LIKE '%' + CASE WHEN @Operator IS NOT NULL THEN @Operator ELSE '' END +'%' COLLATE DATABASE_DEFAULT AND " +
                    "(CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) " +
                    "BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                    "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                "ORDER BY arrival.EventDateTime DESC";

        public static readonly string GetReportItemsWithoutPagingWhosIn = "SELECT @RowCountParam as RowCount, ocp.OperatorID, ocp.Name, arrival.OccasionID FROM ( "+
                        "SELECT * FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 130 AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+
                    ") AS arrival  "+
                    "LEFT JOIN ( SELECT * "+
                        "FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 131 "+
                        "AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+
                        "AND EventDateTime BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE EventDateTime END "+
                        "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE EventDateTime END "+
                    ") AS departure  "+ 
                    "ON arrival.OccasionID = departure.OccasionID "+
                    "JOIN OperatorCurrent ocp ON ocp.OperatorID= arrival.OperatorID "+
                    "WHERE CASE WHEN @Operator IS NOT NULL THEN ocp.Name ELSE '' END COLLATE DATABASE_DEFAULT LIKE '%' + CASE WHEN @Operator IS NOT NULL THEN @Operator ELSE '' END +'%' COLLATE DATABASE_DEFAULT AND " +
                    "(CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) " +
                    "BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                    "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                    "AND ((@ArrivalOnly=0 AND @DepartureOnly=0 AND departure.EventDateTime IS NULL) OR @ArrivalOnly=1) " +
                "ORDER BY arrival.EventDateTime DESC";

        /// <summary>
        /// Returns the time and reader columns of GetReportItemsWithoutPaging, but joins
        /// OperatorCurrent and adds the who's-in condition of GetReportItemsWithoutPagingWhosIn.
        /// With both flags 0, only arrivals lacking a departure in range are listed.
        /// </summary>
        public static readonly string GetReportItemsWithoutPagingStartdate = "SELECT @RowCountParam as RowCount, arrival.OperatorID,arrival.EventDateTime AS ArrivalDateTime, "+
                    "departure.EventDateTime AS DepartureDateTime, arrival.CardNumber, arrival.Card, "+
                    "arrival.ReaderBinding, arrival.ReaderBinding as ReaderName, departure.ReaderBinding DepartureReaderName, arrival.OccasionID FROM ( "+ 
                        "SELECT * FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 130 AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+ 
                    ") AS arrival  "+
                    "LEFT JOIN ( SELECT *"+
                        "FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 131 "+
                        "AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+
                        "AND EventDateTime BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE EventDateTime END "+
                        "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE EventDateTime END "+
                    ") AS departure  "+
                    "ON arrival.OccasionID = departure.OccasionID "+
                    "JOIN OperatorCurrent ocp ON ocp.OperatorID= arrival.OperatorID "+
                    "WHERE CASE WHEN @Operator IS NOT NULL THEN ocp.Name ELSE '' END COLLATE DATABASE_DEFAULT LIKE '%' + CASE WHEN @Operator IS NOT NULL THEN @Operator ELSE '' END +'%' COLLATE DATABASE_DEFAULT AND " +
                    "(CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) " +
                    "BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                    "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                    "AND ((@ArrivalOnly=0 AND @DepartureOnly=0 AND departure.EventDateTime IS NULL) OR @ArrivalOnly=1) " +
                "ORDER BY arrival.EventDateTime DESC";

        public static readonly string GetReportItemsClockedInData = "DECLARE @TotalClockedIn AS bigint = COALESCE((SELECT count(*) FROM ( "+
                        "SELECT * FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 130 AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+ 
                    ") AS arrival  "+ 
                    "LEFT JOIN ( SELECT * "+
                        "FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 131 "+
                        "AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+
                        "AND EventDateTime BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE EventDateTime END "+
                        "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE EventDateTime END "+
                    ") AS departure  "+ 
                    "ON arrival.OccasionID = departure.OccasionID "+
                    "JOIN OperatorCurrent ocp ON ocp.OperatorID= arrival.OperatorID "+
                    "WHERE CASE WHEN @Operator IS NOT NULL THEN ocp.Name ELSE '' END COLLATE DATABASE_DEFAULT LIKE '%' + CASE WHEN @Operator IS NOT NULL THEN @Operator ELSE '' END +'%' COLLATE DATABASE_DEFAULT AND " +
                    "(CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) " +
                    "BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                    "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END " +
                "),0); "+
                "DECLARE @TotalClockedInWhosIn AS bigint = COALESCE((SELECT count(*) FROM 	( "+
                        "SELECT  * FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 130 AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+ 
                    ") AS arrival  "+
                    "LEFT JOIN ( SELECT * "+
                        "FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 131 "+
                        "AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+
                        "AND EventDateTime BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE EventDateTime END "+
                        "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE EventDateTime END "+
                    ") AS departure  "+
                    "ON arrival.OccasionID = departure.OccasionID "+
                    "JOIN OperatorCurrent ocp ON ocp.OperatorID= arrival.OperatorID "+
                    "WHERE CASE WHEN @Operator IS NOT NULL THEN ocp.Name ELSE '' END COLLATE DATABASE_DEFAULT LIKE '%' + CASE WHEN @Operator IS NOT NULL THEN @Operator ELSE '' END +'%' COLLATE DATABASE_DEFAULT AND " +
                    "(CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) " +
                    "BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                    "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                    "AND ((@ArrivalOnly=0 AND @DepartureOnly=0 AND departure.EventDateTime IS NULL) OR @ArrivalOnly=1) " +
                "),0);"+
                "SELECT CASE WHEN @IsWhosIn = 0 THEN @TotalClockedIn ELSE @TotalClockedInWhosIn END AS ClockedIn";

        public static readonly string GetReportItemsByNamePaged = "WITH Paging AS( "+
                    "SELECT arrival.OperatorID,arrival.EventDateTime AS ArrivalDateTime,"+
                    "departure.EventDateTime AS DepartureDateTime, arrival.CardNumber, arrival.Card, "+
                    "arrival.ReaderBinding, arrival.ReaderBinding as ReaderName, departure.ReaderBinding DepartureReaderName, arrival.OccasionID FROM ( "+ 
                        "SELECT * FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 130 AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors)))"+ 
                    ") AS arrival  "+
                    "LEFT JOIN ( SELECT * "+
                        "FROM RealTimeEvents WHERE EventUID BETWEEN @StartUID AND @EndUID AND Status = 131 "+
                        "AND (@IsAdmin = 1 OR (DoorID IN (SELECT DoorID FROM TVPCurrentOperatorGroupDoors))) "+
                        "AND EventDateTime BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE EventDateTime END "+
                        "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE EventDateTime END "+
                    ") AS departure  "+
                    "ON arrival.OccasionID = departure.OccasionID "+
                    "JOIN Operator ON operator.operatorid= arrival.operatorid "+
                    "LEFT OUTER JOIN UserIndividualPermissions uip ON uip.OperatorID = arrival.OperatorID "+
                    "LEFT OUTER JOIN UserPermissionGroups upg ON upg.OperatorID = arrival.OperatorID "+
                    "WHERE CASE WHEN @Operator IS NOT NULL THEN operator.Name ELSE '' END LIKE '%' + CASE WHEN @Operator IS NOT NULL THEN @Operator ELSE '' END +'%' AND "+
                    "(@DepartmentID = 0 OR (uip.DepartmentID = @DepartmentID OR upg.DepartmentID = @DepartmentID)) AND "+
                    "(CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) " +
                    "BETWEEN CASE WHEN @DateStart <> '1753-01-01' AND @DateStart IS NOT NULL THEN @DateStart ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                    "AND CASE WHEN @DateEnd <> '1753-01-01' AND @DateEnd IS NOT NULL THEN @DateEnd ELSE (CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) END "+
                "),  "+
                "Total AS( SELECT Count(*) AS Total FROM Paging), "+
                "pageInfo AS ( SELECT Total, Ceiling(Convert(real, Total) / Convert(real, @PageSize)) AS TotalPages, @RowCountParam AS [RowCount] FROM Total ) "+
                "SELECT Paging.*, pageInfo.* FROM Paging, pageInfo "+
                "ORDER BY OperatorID, (CASE WHEN DepartureDateTime IS NULL THEN ArrivalDateTime ELSE DepartureDateTime END) ASC, ArrivalDateTime ASC, OccasionID ASC "+
                "OFFSET (@PageNumber - 1) * @PageSize ROWS FETCH NEXT @PageSize ROWS ONLY ";

        public static readonly string GetReportItemsByName = GetReportItemsByNamePaged;
    }
}
