/*
 * Checks an operator's password by int id or Guid and returns an IPermissionLevel. It also reports
 * operator levels and the operator list.
 */
using System;
namespace Zalleren.Remoting.RemotingLayerInterfaces
{
    public interface IPermissions
    {
        IPermissionLevel AuthenticateUser(int userId, string password);

        IPermissionLevel AuthenticateUser(Guid operatorGuid, string password);

        string GetListOfOperators();

        int GetOperatorLevel(int userID);
        int GetOperatorLevel(Guid userGUID);

        IPermissionLevel ValidateOperator(int userIdent, string password);
    }
}
