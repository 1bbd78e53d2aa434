/*
 * Holds two operator lookups that return their result as JSON text through FOR JSON PATH.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class Operators
    {
        public static readonly string GetListOfOperators = @"
            SELECT 
                oc.OperatorID, oc.Name FROM OperatorCurrent as oc 
                INNER JOIN Groups as g ON g.GroupID = oc.OperatorGroupID
                LEFT JOIN TVPListOfIDs as t ON t.ID = g.GroupID
                WHERE OperatorID > 0 AND g.GroupID = CASE @Role WHEN 'null' THEN g.GroupID ELSE @Role END
                    AND oc.Name LIKE CASE @NamePrefix WHEN 'null' THEN '%' ELSE @NamePrefix + '%' END
                    AND (SELECT COUNT(*) FROM Logon as l where l.OperatorID = oc.OperatorID AND Success = 1) > 0
                    AND ((@IsAdmin = 1) OR oc.OperatorID IN (SELECT ID FROM TVPListOfIDs))
            FOR JSON PATH, INCLUDE_NULL_VALUES";

        public static readonly string GetOperatorUserName = "SELECT Name FROM OperatorCurrent WHERE OperatorID = @OperatorID FOR JSON PATH, INCLUDE_NULL_VALUES";
    }
}
