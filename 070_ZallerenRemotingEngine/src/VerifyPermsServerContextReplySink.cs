/*
 * Forwards each message, unchanged, to the sink it was given when the call was verified, on both
 * the synchronous and the asynchronous path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using Zalleren.Remoting.RemotingLayerInterfaces;

namespace Zalleren.Remoting.Engine
{
    /// <summary>
    /// Reply sink of an asynchronous call that passed VerifyPermsServerContextSink: it hands the
    /// reply back to the caller's reply sink.
    /// </summary>
    public class VerifyPermsServerContextReplySink : IMessageSink
    {
        private readonly IMessageSink m_NextSink;
        private readonly Dictionary<Guid, IPermissionLevel> m_VerifiedUsers;

        public VerifyPermsServerContextReplySink(IMessageSink replySink, Dictionary<Guid, IPermissionLevel> verified)
        {
            m_NextSink = replySink;
            m_VerifiedUsers = verified;
        }

        public IMessageSink NextSink
        {
            get { return m_NextSink; }
        }

        /// <summary>
        /// When no next sink was given, both methods return null rather than throw.
        /// </summary>
        public IMessage SyncProcessMessage(IMessage msg)
        {
            return m_NextSink?.SyncProcessMessage(msg);
        }

        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            return m_NextSink?.AsyncProcessMessage(msg, replySink);
        }
    }
}
