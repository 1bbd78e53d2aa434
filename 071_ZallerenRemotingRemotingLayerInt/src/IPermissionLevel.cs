/*
 * Read-only result of operator authentication: ticket, success flag, display name, allowed-method
 * map, error text and int user id.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Remoting.RemotingLayerInterfaces
{
    public interface IPermissionLevel
    {
        Guid UserTicket { get; }
        bool HasAuthenticatedOk { get; }
        string UserDisplayName { get;}
        Dictionary<string, int> AllowableMethods { get; }
        string PermissionErrorMessage { get; }
        int UserId { get; }
    }
}
