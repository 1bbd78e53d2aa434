using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using log4net;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.RemotingLayer.Channel;
using Zalleren.Remoting.UserManagement;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;

namespace Zalleren.Remoting.Engine
{

    /// <summary>
    /// An attribute which can be used to associate a system.remoting class
    /// with the 'VerifyPermissions' context property.  When added to a remoting
    /// class, the user permissions for each message entering the contextbound class
    /// are verified.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class VerifyPermissionsAttribute : ContextAttribute
    {
        public VerifyPermissionsAttribute()
            : base("VerifyPermissions")
        { Trace.WriteLine("Verify!"); }

        public override void GetPropertiesForNewContext(IConstructionCallMessage ctorMsg)
        {
            ctorMsg.ContextProperties.Add(new VerifyPermsProperty(base.AttributeName));
        }

        public override bool IsContextOK(Context ctx, IConstructionCallMessage ctorMsg)
        {
            return ctx.GetProperty(base.AttributeName) != null;
        }
    }

    public class VerifyPermsObjectContextSink : IMessageSink
    {
        private const string ObjectCtxInsufficientPerms = "Object Context detected insufficient priviledges for this user.";
        private const string ObjectCtxAsyncInsufficientPerms = "Object Context detected insufficient priviledges for this user (Async).";

        private static log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IMessageSink _nextSink;
        [ThreadStatic]
        private static IPermissionLevel _currentUserPerms;

        public IPermissionLevel CurrentUserPerms
        {
            get { return _currentUserPerms; }
        }

        public VerifyPermsObjectContextSink(IMessageSink nextSink)
        {
            _nextSink = nextSink;
        }

        #region IMessageSink Members

        /// <summary>
        /// Called when a remote call arrives.  Used here to test the messages user
        /// permissions against the permission requested e.g. 'AddUser'.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="replySink"></param>
        /// <returns></returns>
        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            if (!CheckObjectPermission(msg))
            { 
				// Wrap the message in MessageWrapper to get a Zalleren permitted extension of the IMessage
				MessageWrapper message = new MessageWrapper(msg);
                // Flag that there was insufficient permissions for the remote method call
                // This property key-value pair will be sent back to the client so as to inform
                // them of the insufficient permissions to call the method.
                message.Properties.Add(Constants.Message.InsufficientPermMsgKey, ObjectCtxAsyncInsufficientPerms);
                // Pass the flagged message to replySink so the client receives the reply
                if (replySink != null)
                {
                    replySink.SyncProcessMessage(message);
                }
                return null;
            }
            return _nextSink.AsyncProcessMessage(msg, replySink);
        }

        public IMessageSink NextSink
        {
            get { return _nextSink; }
        }

        /// <summary>
        /// Called when a remote call arrives.  Used here to test the messages user
        /// permissions against the permission requested e.g. 'AddUser'.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public IMessage SyncProcessMessage(IMessage msg)
        {
            if (!CheckObjectPermission(msg))
            {
                // Wrap the message in MessageWrapper to get a Zalleren permitted extension of the IMessage
                return new MessageWrapper(msg){
                    Properties = {
                        // Flag that there was insufficient permissions for the remote method call
                        // This property key-value pair will be sent back to the client so as to inform
                        // them of the insufficient permissions to call the method.
                        {Constants.Message.InsufficientPermMsgKey, ObjectCtxInsufficientPerms }
                    }
                };
            }
            return _nextSink.SyncProcessMessage(msg);
        }

        #endregion

        /// <summary>
        /// Returns true if the user has permission to call this method.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckObjectPermission(IMessage msg)
        {
            bool permission = false;
            MessageWrapper message = new MessageWrapper(msg);

            try
            {
                string methodName = (string)message.Properties[Constants.Message.MethodNameKey];
                switch (methodName)
                {
                    case "LogoutOf":
                    case "GetWorkGroup":
                    case "GetAllUsers":
                    // Mono creates a well-known singleton through its proxy, so its lifetime call passes this sink (.NET calls the object itself).
                    case "InitializeLifetimeService":
                        _logger.InfoFormat("Method {0} has permission set.", methodName);
                        permission = true;
                        break;

                    default:
                        _logger.DebugFormat("Method {0} has restricted permissions.  Comparing with the remote caller's priviledges.", methodName);
                        // The engine's own calls (StartEngine, Dispose) carry its permissions as an argument, not a ticket:
                        // they are the caller's when Permissions issued that ticket.
                        IPermissionLevel issued = (msg as IMethodCallMessage)?.Args.OfType<IPermissionLevel>().Select(p => VerifyPermsProperty.GetIssuedLevel(p.UserTicket)).FirstOrDefault(p => p != null);
                        if (issued != null && !message.Properties.Contains(Constants.Message.ClientUserKey))
                            message.Properties.Add(Constants.Message.ClientUserKey, issued);
                        if (message.Properties.Contains(Constants.Message.ClientUserKey))
                        {
                            IPermissionLevel permLevel = (IPermissionLevel)message.Properties[Constants.Message.ClientUserKey];
                            _logger.DebugFormat("The user {0} with Guid {1} is calling a Restricted Method {2} with this message.",
                                permLevel.UserDisplayName, permLevel.UserTicket.ToString(), methodName);
                            permission = permLevel.AllowableMethods.ContainsKey(methodName);
                            _logger.DebugFormat("The user has permission to call this method = {0}.", permission);
                            _currentUserPerms = permLevel;
                        }
                        break;
                }
            }
            catch
            {
            }
            return permission;
        }
    }


    /// <summary>
    /// The VerifyPermissionsProperty class is a context property that is used
    /// to verify arriving messages before they continue into the remoting object.
    /// </summary>
    [Serializable]
    public class VerifyPermsProperty : IContextProperty, IContributeServerContextSink, IContributeObjectSink
    {
        private string m_Name;
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        internal static readonly object _validListLock = new Object();

        private IMessageSink _serverSink;
        private IMessageSink _objectSink;
        private static Dictionary<Guid, IPermissionLevel> m_ValidList = new Dictionary<Guid, IPermissionLevel>();

        public VerifyPermsProperty(string name)
        {
            m_Name = name;
        }

        /// <summary>
        /// Allow an object to query this context property to get the permission level
        /// address for whichever user is currently calling
        /// a remoting method on the object.
        /// </summary>
        /// <returns></returns>
        public IPermissionLevel GetPermLevelForCurrentUser()
        {
            VerifyPermsObjectContextSink sink = (VerifyPermsObjectContextSink)_objectSink;
            return sink.CurrentUserPerms;
        }

        /// <summary>
        /// Allows other objects to query this context property for permission information about
        /// users.
        /// </summary>
        /// <param name="userTicket"></param>
        /// <returns></returns>
        public IPermissionLevel GetPermLevelForGuid(Guid userTicket)
        {
            return GetIssuedLevel(userTicket);
        }

        /// <summary>
        /// Permissions adds each operator (and the engine) it authenticates to the permitted users.
        /// </summary>
        internal static void StoreUserTicket(IPermissionLevel permLevel)
        {
            lock (_validListLock)
            {
                m_ValidList[permLevel.UserTicket] = permLevel;
            }
        }

        internal static IPermissionLevel GetIssuedLevel(Guid userTicket)
        {
            lock (_validListLock)
            {
                return m_ValidList.TryGetValue(userTicket, out IPermissionLevel level) ? level : null;
            }
        }

        /// <summary>
        /// Retrieve the specified user based on a user name.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public IPermissionLevel GetPermLevelForUser(string userId)
        {
            IPermissionLevel ret = null;
            lock (_validListLock)
            {
                foreach (IPermissionLevel current in m_ValidList.Values)
                {
                    if (current.UserDisplayName.Equals(userId))
                    {
                        ret = current;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// public method to delete a user from
        /// the set of permitted users
        /// </summary>
        /// <param name="userTicket"></param>
        public void RemoveUserWithTicket(Guid userTicket)
        {
            lock (_validListLock)
            {
                if (m_ValidList.ContainsKey(userTicket))
                {
                    _logger.InfoFormat("Removing the user of ticket {0} from the permitted users list.", userTicket);
                    m_ValidList.Remove(userTicket);
                }
            }
        }

        #region IContextProperty
        // Functions required for implementing the IContextProperty interface

        public void Freeze(Context newContext) { }
        public string Name
        {
            get { return m_Name; }
        }
        public bool IsNewContextOK(Context newCtx)
        {
            return true;
        }
        #endregion IContextProperty

        #region IContributeServerContextSink
        public IMessageSink GetServerContextSink(IMessageSink nextSink)
        {
            lock (_validListLock)
            {
                if (m_ValidList == null)
                {
                    m_ValidList = new Dictionary<Guid, IPermissionLevel>();
                }

                // Init variables
                if (_serverSink == null)
                {
                    _serverSink = new VerifyPermsServerContextSink(m_ValidList, nextSink);
                }
            }

            return _serverSink;
        }
        #endregion IContributeServerContextSink

        #region IContributeObjectSink Members
        public IMessageSink GetObjectSink(MarshalByRefObject obj, IMessageSink nextSink)
        {
            IMessageSink sink = new VerifyPermsObjectContextSink(nextSink);
            if (_objectSink == null)
            {
                _objectSink = sink;
            }

            return sink;
        }
        #endregion
    }
}
