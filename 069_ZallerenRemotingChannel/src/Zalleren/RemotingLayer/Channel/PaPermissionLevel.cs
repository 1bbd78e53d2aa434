/*
 * Holds a signed-in user's permission state for a remoting channel and checks the messages that
 * pass through it. The static VerifyRequestMessage overloads decide whether an outgoing request
 * may be sent, and one of them tags the accepted message with the user's ticket.
 * CheckResponseMessage reads each reply: it turns a fault into an exception, stores the
 * permissions returned by AuthenticateUser on the client channel's data, and resets them on
 * LogoutUser. The channel data's ClientPermissions is the state these methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using Zalleren.Remoting.Channel;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.Cryptography;
using log4net;

namespace Zalleren.RemotingLayer.Channel
{
  /// <summary>
  /// Marked serializable because an instance comes back across the channel as the return value of
  /// AuthenticateUser.
  /// </summary>
  [Serializable]
  public class PaPermissionLevel : IPermissionLevel
  {
    #region Private Fields

    private string _userDisplayName;
    private Guid _userTicket;
    private bool _hasAuthenticatedOK;
    /// <summary>
    /// Nothing here reads this map; ClearUser empties it in place and skips it when it is null.
    /// </summary>
    private Dictionary<string, int> _allowableMethods;
    private int _roleId;
    private string _operatorRole;
    private string _permissionError;
    private int _userId;
    private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    #endregion


    public Guid UserTicket { get => _userTicket; set => _userTicket = value; }

    public bool HasAuthenticatedOk { get => _hasAuthenticatedOK; set => _hasAuthenticatedOK = value; }
    public string UserDisplayName { get => _userDisplayName; set => _userDisplayName = value; }

    public Dictionary<string, int> AllowableMethods { get => _allowableMethods; set => _allowableMethods = value; }

    public int RoleId { get => _roleId; set => _roleId = value; }

    public string OperatorRole { get => _operatorRole; set => _operatorRole = value; }
    public string PermissionErrorMessage { get => _permissionError; set => _permissionError = value; }
    public int UserId { get => _userId; set => _userId = value; }

    /// <summary>
    /// Returns null when the request is rejected. With an empty ticket the original message is
    /// returned unchanged. Otherwise the message is wrapped and gets a "PaPermissionBearer"
    /// property holding the ticket.
    /// </summary>
    public static IMessage VerifyRequestMessage(IMessage msg, Guid userTicket, bool messageChange)
    {
      if (!VerifyRequestMessage(msg, userTicket))
        return null;

      return Guid.Empty.Equals(userTicket) ? msg : new PaxSerialisor(msg) { Properties = { { "PaPermissionBearer", userTicket } } };
    }

    public static bool VerifyRequestMessage(IMessage msg, Guid userTicket)
    {
      bool verified = false;
      // An empty ticket means no user is signed in, so the request passes without any check.
      if (Guid.Empty.Equals(userTicket))
      {
        return true;
      }
      else
      {
        var paxMessage = new PaxSerialisor(msg);
        // Messages with no "__MethodName" property are not method calls, so they pass.
        if (!paxMessage.Properties.Contains(@"__MethodName"))
        {
          paxMessage = null;
          return true;
        }
        var methodNameString = (string)paxMessage.Properties[@"__MethodName"];
        _logger.InfoFormat(@"verify : {0}", methodNameString);
        switch (methodNameString)
        {
          // A null method name leaves verified false, so the request is rejected.
          case null:
            break;
          // Login and these getters are allowed from any host, so a user can sign in before
          // holding a ticket.
          case @"LoginUser":
          case @"get_Security":
          case @"get_DHWorker":
          case @"get_DHProgram":
          case @"get_Version":
            verified = true;
            break;
          default:
            // This is a substring test: the current AppDomain's friendly name must appear
            // somewhere in this space-separated text. If it does not, a warning is logged and the
            // request is rejected.
            if ((@"iisexpress_1_Remote_1 iisexpress_0_Remote_1 w3wp.exe MMCSSetLiveCredentialsApp PingNet PingPluginConsoleApp_32 Allegion.AccesPRO.Update.UpdateManager PingNetCO PingNet_CO Allegion.AccesPRO.ContentGeneration.AcpTask aspnet_wp iisexpress sqlservr DiagnosticsUtility Imaging").Contains(AppDomain.CurrentDomain.FriendlyName))
              verified = true;
            else
              _logger.WarnFormat(@"Unknown assembly we(us)ing Remoting - {0} - you will have to use Reflection to access the Security classes directly", AppDomain.CurrentDomain.FriendlyName);
            break;
        }
      }
      return verified;
    }

    public void CheckResponseMessage(IMessage msg, IChannelSender channel)
    {
      if (!(msg is IMethodReturnMessage returnMsg))
        return;

      if (msg.Properties.Contains(@"__Fault"))
        throw new InvalidOperationException((string)msg.Properties[@"__Fault"]);

      // Any other method name returns without changing stored state.
      switch (returnMsg.MethodName)
      {
        case @"AuthenticateUser":
          // The channel's cached permissions are cleared first. If authentication fails and
          // returns no PaPermissionLevel, the channel is left with null permissions.
          var client = channel as PaxClientChannel;
          if (client != null)
            ((PaxChannelData)client.ChannelData).ClientPermissions = null;

          if (!(returnMsg.ReturnValue is PaPermissionLevel newPermLevel))
            return;

          StoreUserTicket(newPermLevel, channel);
          newPermLevel = null;
          break;
        case @"LogoutUser":
          ClearUser(channel);
          break;
      }
    }

    /// <summary>
    /// Only the ticket, the auth flag and the display name are copied into this instance. The whole
    /// returned object is kept on the client channel.
    /// </summary>
    private void StoreUserTicket(PaPermissionLevel permLevel, IChannelSender channel)
    {
      _userTicket = permLevel._userTicket;
      _hasAuthenticatedOK = permLevel.HasAuthenticatedOk;
      _userDisplayName = permLevel.UserDisplayName;
      if (!(channel is PaxClientChannel item))
        return;

      ((PaxChannelData)item.ChannelData).ClientPermissions = permLevel;
    }

    /// <summary>
    /// Resets the stored permission object in place rather than replacing it, so every holder of
    /// that reference sees the cleared values. This instance's own fields are not changed.
    /// </summary>
    private void ClearUser(IChannelSender channel)
    {
      if (!(channel is PaxClientChannel client) || !(client.ChannelData is PaxChannelData clientData))
        return;

      var workingPermissions = clientData.ClientPermissions;
      if (workingPermissions == null)
        return;
      workingPermissions.UserDisplayName = @"";
      workingPermissions.HasAuthenticatedOk = false;
      workingPermissions.UserTicket = Guid.Empty;
      workingPermissions.AllowableMethods?.Clear();

      workingPermissions.RoleId = 0;
      workingPermissions.OperatorRole = @"";
      workingPermissions.PermissionErrorMessage = @"";
      workingPermissions.UserId = 0;
    }
  }

}
