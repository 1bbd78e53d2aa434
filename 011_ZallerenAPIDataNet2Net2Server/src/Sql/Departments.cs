/*
 * SQL text for departments and the links between users and departments. Department reads join
 * Operator for the LoginName of the operator on the department. The in-use checks look at the link
 * table and at personaldetails separately, so a caller wanting both must run both before
 * DeleteDepartment, which removes only the department row.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class Departments
    {
        public static readonly string GetAll = @"SELECT Departments.DepartmentId, Departments.DepartmentName, Departments.DepartmentCode, Departments.Timestamp, operator.LoginName FROM Departments INNER JOIN Operator ON Departments.OpID = Operator.OpID ORDER BY Departments.DepartmentName";
        public static readonly string GetById = @"SELECT Departments.DepartmentId, Departments.DepartmentName, Departments.DepartmentCode, Departments.Timestamp, operator.LoginName FROM Departments INNER JOIN Operator ON Departments.OpID = Operator.OpID WHERE departments.DepartmentId = @DepartmentID ORDER BY Departments.DepartmentName";
        /// <summary>
        /// Exact name match, unlike a LIKE search, so it can be used to detect a duplicate name.
        /// </summary>
        public static readonly string GetByName = @"SELECT Departments.DepartmentId, Departments.DepartmentName, Departments.DepartmentCode, Departments.Timestamp, operator.LoginName FROM Departments INNER JOIN Operator ON Departments.OpID = Operator.OpID WHERE DepartmentName = @DepartmentName";
        /// <summary>
        /// The two halves cover this department and every other one, so the result lists all of the
        /// user's department links; an empty result means the user has none.
        /// </summary>
        public static readonly string UserExists = @"SELECT userdepartments.UserID, userdepartments.DepartmentID FROM userdepartments WHERE (userdepartments.UserID = @UserID) AND (userdepartments.DepartmentID = @DepartmentID) UNION ALL SELECT userdepartments.UserID, userdepartments.DepartmentID FROM userdepartments WHERE (userdepartments.UserID = @UserID) AND (userdepartments.DepartmentID <> @DepartmentID)";
        /// <summary>
        /// Joins each link to the department, the user's personal details and the operator who made
        /// the link, whose name comes back as ExprUdOpLoginName.
        /// </summary>
        public static readonly string GetUsersDepartments = @"SELECT departments.DepartmentID, departments.DepartmentName, departments.DepartmentCode, userdepartments.DepartmentID AS Expr1, userdepartments.UserID, personaldetails.UserID AS Expr2, departments.Timestamp, operator.LoginName, userdepartments.Timestamp AS ExprUdTimestamp, userdepartments.OpId AS ExprUdOpId, operatorUserDepartments.LoginName AS ExprUdOpLoginName FROM departments LEFT OUTER JOIN userdepartments INNER JOIN personaldetails ON userdepartments.UserID = personaldetails.UserID INNER JOIN operator AS operatorUserDepartments ON userdepartments.OpId = operatorUserDepartments.OpID ON departments.DepartmentID = userdepartments.DepartmentID INNER JOIN operator ON departments.OpID = operator.OpID WHERE (userdepartments.UserID = @UserID)";
        public static readonly string AddNewDepartment = @"INSERT INTO [Departments] ([DepartmentName] ,[DepartmentCode],[OpID],[Timestamp])VALUES (@DepartmentName, @DepartmentCode,@OpID,getutcdate());SELECT @StdSp=SCOPE_IDENTITY();";
        /// <summary>
        /// Any row means at least one user link still points at the department.
        /// </summary>
        public static readonly string IsDepartmentInUse = @"SELECT Userdepartments.DepartmentId FROM UserDepartments WHERE DepartmentId = @DepartmentId";
        /// <summary>
        /// Any row means a personaldetails record still carries this DepartmentID.
        /// </summary>
        public static readonly string IsDepartmentPopulated = @"SELECT DepartmentID FROM personaldetails WHERE DepartmentID = @DepartmentId";
        public static readonly string DeleteDepartment = @"DELETE FROM departments WHERE DepartmentID = @DepartmentId";
        /// <summary>
        /// Sets name and code together, so the caller must pass both even when only one changes.
        /// </summary>
        public static readonly string UpdateDepartment = @"UPDATE departments SET departmentName=@DepartmentName, DepartmentCode=@DepartmentCode where DepartmentId= @DepartmentId";
    }
}
