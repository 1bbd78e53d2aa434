/*
 * Declares synchronous temporary access calls that report success as a bool. They grant an access
 * level to one user, a list of users or a department, either until a fixed DateTime or for a
 * TimeSpan. They also revoke it at those scopes or for everyone, and check whether a user holds
 * it.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    public interface ITempAccessServiceLocal
    {
        bool RevokeAllTemporaryAccessAssignments();
        bool RevokeDepartmentTemporaryAccess(int departmentId);
        bool RevokeUserTemporaryAccess(List<int> userIds);
        bool RevokeUserTemporaryAccess(int userId);
        bool SetDepartmentTemporaryAccess(int departmentId, int accessLevelId, DateTime expiryDateTime);
        bool SetDepartmentTemporaryAccess(int departmentId, int accessLevelId, TimeSpan duration);
        bool SetUserTemporaryAccess(List<int> userIds, int accesslevelId, DateTime expiryDateTime);
        bool SetUserTemporaryAccess(List<int> userIds, int accesslevelId, TimeSpan duration);
        bool SetUserTemporaryAccess(int userId, int accesslevelId, DateTime expiryDateTime);
        bool SetUserTemporaryAccess(int userId, int accesslevelId, TimeSpan duration);
        bool UserHasTemporaryAccess(int userId);
    }
}
