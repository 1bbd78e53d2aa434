/*
 * Builds and holds a client remoting channel whose name, priority and settings come from one
 * property dictionary. The name and priority are derived once in the constructor. Each
 * CreateMessageSink call builds a fresh provider chain: the formatter, then encryption unless a
 * property turns it off, then transport. The last sink created is remembered so that Dispose can
 * pass disposal on to it. ExecuteChannelCommand reuses CreateMessageSink to send a command message
 * to the admin URI and return the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Remoting.Messaging;


namespace Zalleren.Remoting.Channel
{
    public class PaxClientChannel : BaseChannelWithProperties, IChannelSender, IDisposable
    {

        //-----------------------------------------------
        //	VARIABLES
        //-----------------------------------------------

        #region Variables
        private Dictionary<string, object> m_Props;
        private IClientChannelSinkProvider m_FirstProvider;
        private IClientChannelSink m_FirstSink;
        private string m_Name;
        private int m_Priority;
        private PaxChannelData m_ChannelData;
        #endregion

        //-----------------------------------------------
        //	CONSTRUCTOR/DESTRUCTOR
        //-----------------------------------------------

        #region Constructor/Destructor

        public PaxClientChannel(Dictionary<string, object> properties, IClientChannelSinkProvider clientSinkProvider)
        {
            // The caller's dictionary is stored by reference, so the "port" entry added below and
            // any writes through the indexer are visible to the caller.
            m_Props = properties;
            m_FirstProvider = clientSinkProvider;

            string id = "";

            // A missing or non-string client id leaves id empty, and the name then holds only the
            // initial name, the separator and the port.
            if (m_Props.ContainsKey(PaxConstants.PropKey_ClientId))
            {
                id = m_Props[PaxConstants.PropKey_ClientId] as string;
                if (id == null)
                    id = "";
            }

            // Without a supplied port, a new Guid is stored under "port", so each such channel
            // gets a distinct name suffix.
            if (!m_Props.ContainsKey("port"))
                m_Props.Add("port", Guid.NewGuid());

            // For example, id "A" and port 9000 give Client_Channel_Initial_Name + "A" +
            // Client_Channel_Hyphon + "9000".
            m_Name = PaxConstants.Client_Channel_Initial_Name + id + PaxConstants.Client_Channel_Hyphon + m_Props["port"]?.ToString();

            // A string priority such as "5" is parsed with Convert.ToInt32. Any other value is
            // unboxed as int, so a boxed long throws InvalidCastException. With no priority entry,
            // the priority is 1.
            if (m_Props.ContainsKey(PaxConstants.PropKey_ChannelPriority))
            {
                object priorityValue = m_Props[PaxConstants.PropKey_ChannelPriority];
                if (priorityValue.GetType() == typeof(string))
                {
                    m_Priority = Convert.ToInt32(priorityValue);
                }
                else
                {
                    m_Priority = (int)priorityValue;
                }
            }
            else
                m_Priority = 1;

            // The formatter sink reads ClientPermissions from this object when the sink is
            // created.
            m_ChannelData = new PaxChannelData(this);
        }
        #endregion

        //-----------------------------------------------
        //	METHODS
        //-----------------------------------------------

        #region Methods

        private IClientChannelSinkProvider BuildClientSinkChain()
        {
            // The formatter provider heads the chain and is the value returned, so CreateSink on
            // it builds every later sink.
            PaxClientFormatterSinkProvider ff = new PaxClientFormatterSinkProvider();
            IClientChannelSinkProvider p = ff;


            // Encryption is on by default, and Convert.ToBoolean lets either false or "false" turn
            // it off.
            bool enableEncryption = true;

            if (m_Props.ContainsKey(PaxConstants.PropKey_SystemEncryption))
                enableEncryption = Convert.ToBoolean(m_Props[PaxConstants.PropKey_SystemEncryption]);

            if (enableEncryption)
                p = p.Next = new PaxClientEncryptionSinkProvider();


            p.Next = new PaxClientTransportSinkProvider();

            return ff;
        }

        private string[] GetUsersList()
        {
            IMessage reply = ExecuteChannelCommand(PaxConstants.Property_ChannelCmd_UserGetList);
            return (string[])reply.Properties[PaxConstants.Property_UserList];
        }

        private void AuthenticateUser()
        {
            ExecuteChannelCommand(PaxConstants.Property_ChannelCmd_UserLogon);
        }


        private IMessage ExecuteChannelCommand(string command)
        {
            // The host comes from the "localhost" property, and the port from "port".
            string host = (string)m_Props["localhost"];
            int port;
            if (m_Props.ContainsKey("port"))
                port = (int)m_Props["port"];
            else
                port = (int)m_Props["port"];

            string objectURI = string.Format("{0}{1}:{2:d}/" + PaxConstants.URI_Admin, "tcp://", host, port);

            string srvUri;
            // This builds a new sink chain and also replaces m_FirstSink.
            IMessageSink chan = CreateMessageSink(objectURI, null, out srvUri);

            // The command and its target URI travel as message properties, and the formatter sink
            // verifies, serializes and sends the message.
            PaxSerialisor ms = new PaxSerialisor();
            ms.Properties.Add(PaxConstants.Property_Message_CommandKey, command);
            ms.Properties.Add(PaxConstants.Property_Message_UriKey, objectURI);

            return chan.SyncProcessMessage(ms);
        }
        #endregion

        #region IChannel Members

        public object ChannelData { get { return m_ChannelData; } }

        public Guid Guid
        {
            get { return ((Guid)m_Props[PaxConstants.PropKey_ClientId]); }
        }

        #endregion

        #region IChannelSender Members

        public IMessageSink CreateMessageSink(string url, object remoteChannelData, out string objectURI)
        {
            IMessageSink messageSink = null;

            Parse(url, out objectURI);

            // Each call builds a new chain and overwrites m_FirstSink, so Dispose reaches only the
            // most recently created sink.
            messageSink = (IMessageSink)BuildClientSinkChain().CreateSink(this, url, remoteChannelData);
            m_FirstSink = (IClientChannelSink)messageSink;

            return messageSink;
        }

        public string ChannelName { get { return (m_Name); } }

        public int ChannelPriority { get { return (m_Priority); } }

        public string Parse(string url, out string objectURI)
        {
            return PaxUtilites.Parse(url, out objectURI);
        }

        #endregion

        #region BaseChannelWithProperties Members

        public override ICollection Keys
        {
            get
            {
                return m_Props.Keys;
            }
        }

        /// <summary>
        /// Keys are cast to string, so a non-string key throws InvalidCastException. A missing key
        /// reads as null, and the setter adds or replaces an entry.
        /// </summary>
        public override object this[object key]
        {
            get
            {
                return m_Props.TryGetValue((string)key, out object value) ? value : null;
            }
            set
            {
                m_Props[(string)key] = value;
            }
        }

        #endregion

        #region IDisposable Members


        ~PaxClientChannel()
        {
            // During finalization disposeWasCalled is false, so nothing is released.
            Dispose(false, false);
        }

        public void Dispose()
        {
            Dispose(true, false);
        }

        /// <param name="serverIsDown"></param>
        public void Dispose(bool serverIsDown)
        {
            Dispose(true, serverIsDown);
        }


        /// <param name="disposeWasCalled"></param>
        /// <param name="serverIsDown"></param>
        protected virtual void Dispose(bool disposeWasCalled, bool serverIsDown)
        {
            if (disposeWasCalled)
            {
                // serverIsDown is passed to the formatter sink, which forwards it to its own next
                // sink.
                PaxClientFormatterSink fmtrSink = m_FirstSink as PaxClientFormatterSink;
                if (fmtrSink != null)
                    fmtrSink.Dispose(serverIsDown);

                // Only when the server is down are the provider links, the remembered sink and the
                // channel data dropped. Otherwise they stay in place.
                if (serverIsDown)
                {
                    IClientChannelSinkProvider isp = m_FirstProvider;
                    if (m_FirstProvider != null)
                    {
                        // This unlinks the first two Next links of the provider chain given to the
                        // constructor.
                        isp.Next.Next = null;
                        isp.Next = null;
                        isp = null;
                        m_FirstProvider = null;
                    }
                    m_FirstSink = null;
                    m_ChannelData = null;
                }
            }
        }
        #endregion
    }
}
