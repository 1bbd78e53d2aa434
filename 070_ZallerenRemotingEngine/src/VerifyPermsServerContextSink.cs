using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using log4net;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.RemotingLayer.Channel;
using Zalleren.Remoting.UserManagement;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Contexts;

namespace Zalleren.Remoting.Engine
{
    public class VerifyPermsServerContextSink : IMessageSink
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        // The dictionary is VerifyPermsProperty's m_ValidList, so it is guarded by the same lock.
        private static readonly object _verifiedUsersLock = VerifyPermsProperty._validListLock;

        private IMessageSink m_NextSink;
        private static Dictionary<Guid, IPermissionLevel> m_VerifiedUsers;

        public VerifyPermsServerContextSink(Dictionary<Guid, IPermissionLevel> verified, IMessageSink nextSink)
        {
            m_NextSink = nextSink;
            m_VerifiedUsers = verified;
        }


        #region IMessageSink Members

        /// <summary>
        /// Called when a Server-Context-Sink method is called asynchronously.
        /// EXECUTES ON CLIENT THREAD.
        /// </summary>
        /// <param name="msg">[in] the message to process</param>
        /// <param name="replySink">[in] the sink for the reply</param>
        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            // Check client guid & verify client
            if (VerifyRequestMessage(msg) == null)
            {
                // Flag that the request wasn't made by an authenticated user so cannot take a call
                msg.Properties.Add(Constants.Message.NotLoggedInMsgKey, Constants.Message.NotLoggedInMsgValue);
                if (replySink != null)
                {
                    replySink.SyncProcessMessage(msg);
                }
                return null;
            }

            VerifyPermsServerContextReplySink myReplySink = new VerifyPermsServerContextReplySink(replySink, m_VerifiedUsers);
            return m_NextSink.AsyncProcessMessage(msg, myReplySink);
        }

        public IMessageSink NextSink
        {
            get { return m_NextSink; }
        }

        /// <summary>
        /// Called when a remote method is called synchronously.
        /// EXECUTES ON CLIENT THREAD.
        /// </summary>
        /// <param name="msg">[in] the message to process</param>
        public IMessage SyncProcessMessage(IMessage msg)
        {
            // Verify the user
            IMessage retVal = VerifyRequestMessage(msg);
            if (retVal == null)
            {
                // Flag that the request wasn't made by an authenticated user so cannot take a call
                msg.Properties.Add(Constants.Message.NotLoggedInMsgKey, Constants.Message.NotLoggedInMsgValue);
                return msg;
            }

            // Client verified, continue processing
            IMessage retMsg = m_NextSink.SyncProcessMessage(retVal);

            // Check if UserLogin/UserVerify is being returned
            CheckResponseMessage(retMsg);

            return retMsg;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// If a remoting method is to take place on a user's connection then the next sink checks
        /// the request message here to determine if the user has authenticated before this remoting
        /// method request is passed on to the remoting object.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private IMessage VerifyRequestMessage(IMessage msg)
        {
            Guid clientTicket;
            IMessage retVal = null;

            _logger.Debug("VerifyRequestMessage called.");

            // Extract ClientGuid check for validity.
            bool isOk;

            if (msg.Properties.Contains(Constants.Message.ClientGuidKey))
            {
                clientTicket = (Guid)msg.Properties[Constants.Message.ClientGuidKey];
                _logger.DebugFormat("Verifying by client ticket {0}.", clientTicket.ToString());
            }
            else
            {
                _logger.Debug("Verifying by null client ticket.");
                clientTicket = Guid.Empty;
            }

            isOk = PaPermissionLevel.VerifyRequestMessage(msg, clientTicket);
            _logger.DebugFormat("Returned from VerifyRequestMessage as {0}.", isOk);

            // if we are authenticated and the guid passed
            // isn't the guid of the empty guid then this guid
            // represents an authenticated user for this domain.
            if (isOk == false)
            {
                return null;
            }
            else if (clientTicket.Equals(Guid.Empty))
            {
                return msg;
            }

            // Track the client guid
            IPermissionLevel storedPerms;
            lock (_verifiedUsersLock)
            {
                isOk = m_VerifiedUsers.TryGetValue(clientTicket, out storedPerms);
            }

            if (isOk)
            {
                _logger.DebugFormat("Client Ticket {0} is valid but not known, getting user information", clientTicket.ToString());
                _logger.Debug("Adding the stored user permissions to the message.");

                // Create the MessageWrapper with an ExtraSet 
                // so we can update the MessageWrapper's Properties
                MessageWrapper mymsg = new MessageWrapper(msg)
                {
                    Properties = {
                    { Constants.Message.ClientUserKey, storedPerms}
                    }
                };

                // This returns an IMessage, wrapping a IMethodCallMessage that
                // contains a UserName and a Guid property
                retVal = mymsg.ConvertMessagePropertiesToMethodCall();
            }
            return retVal;
        }

        /// <summary>
        /// Grab the message to check for successful logins
        /// </summary>
        /// <param name="msg"></param>
        private void CheckResponseMessage(IMessage msg)
        {
            _logger.Debug("CheckResponseMessage called");

            // make this a valid 'ReturnMessage'
            ReturnMessage retMsg = msg as ReturnMessage;

            if (retMsg == null)
            {
                _logger.Debug("Message is not a valid ReturnMessage.");
                return;
            }

            string methodName = retMsg.MethodName;
            _logger.DebugFormat("Received a return message from method : {0}.", methodName);

            switch (retMsg.MethodName)
            {
                case ("Authenticate"):
                case ("AuthenticateWithToken"):
                    {
                        // Get a permission level from the remoting object
                        IPermissionLevel permLevel = retMsg.ReturnValue as IPermissionLevel;
                        if (permLevel == null)
                        {
                            // Done, no permissions to grab.
                            return;
                        }

                        // if it's not null, check it for authentication and add the principal to the
                        // list of authenticated users.
                        if (permLevel.HasAuthenticatedOk == false)
                        {
                            _logger.Debug("User does not have ticket, removing from list..");
                            return;
                        }

                        // The user permission level object is valid and authenticated, so track it
                        _logger.Debug("Authenticated user. Including user's permissions.");
                        StoreUserTicket(permLevel);
                        break;
                    }
                case ("LogoutOf"):
                    {
                        Guid logoutTicket = (Guid)retMsg.ReturnValue;
                        _logger.DebugFormat("A logout occurred for user ticket {0}.", logoutTicket.ToString());

                        // Validate the user is on the list of known allowed users
                        bool removed;
                        lock (_verifiedUsersLock)
                        {
                            removed = m_VerifiedUsers.Remove(logoutTicket);
                        }
                        if (removed)
                        {
                            _logger.InfoFormat("User with public ticket {0} log-out was super successful.", logoutTicket);
                        }
                        else
                        {
                            _logger.Info("User who tried to logout doesn't have a valid ticket?");
                        }
                        break;
                    }
            }
        }


        /// <summary>
        /// Anytime the user has been successfully authenticated maintain a copy of the user's
        /// ticket so we can quickly authenticate the user's connection without checking
        /// using a remoting method into the remoting object or the comms server.
        /// </summary>
        /// <param name="permLevel"></param>
        private void StoreUserTicket(IPermissionLevel permLevel)
        {
            // Store the ticket
            Guid clientTicket = permLevel.UserTicket;
            lock (_verifiedUsersLock)
            {
                if (m_VerifiedUsers.ContainsKey(clientTicket))
                {
                    m_VerifiedUsers[clientTicket] = permLevel;
                }
                else
                {
                    m_VerifiedUsers.Add(clientTicket, permLevel);
                }
            }
            _logger.Debug("The ticket has been authenticated and added to the list of permitted users.");
        }

        #endregion
    }
}
