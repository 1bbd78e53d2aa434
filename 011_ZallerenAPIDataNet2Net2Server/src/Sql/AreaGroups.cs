/*
 * Holds the SQL for reading area groups, each query filtered by the caller's rights. With @IsAdmin
 * = 1 every group is returned; otherwise a group shows only when at least one of its assigned
 * areas is in TVPCurrentOperatorGroupAreas.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class AreaGroups
    {
        public static readonly string GetById =
            "SELECT * FROM AreaGroups WHERE AreaGroupID = @AreaGroupID " +
            "AND (@IsAdmin = 1 OR AreaGroupID IN (SELECT AreaGroupID FROM AreaGroupAssignment WHERE AreaID IN (SELECT AreaID FROM TVPCurrentOperatorGroupAreas)))";

        public static readonly string GetAll =
            "SELECT * FROM AreaGroups ag " +
            "WHERE (@IsAdmin = 1 OR ag.AreaGroupID IN " +
                "(SELECT AreaGroupID FROM AreaGroupAssignment aga WHERE aga.AreaID IN " +
                    "(SELECT AreaID FROM TVPCurrentOperatorGroupAreas))) " +
                "ORDER BY Description asc";
    }
}
