using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Collections.Generic;
using System.Globalization;


namespace Zalleren.Remoting.Channel
{

    /// <summary>
    /// TCP server channel
    /// </summary>
    public class PaxServerChannel : BaseChannelWithProperties, IChannelReceiver
    {
        Dictionary<string, object> m_Props;
        PaxServerTransportSink m_FirstSink;
        string m_ChannelName;
        int m_Priority;
        PaxChannelData m_ChannelData;
        System.Net.Sockets.Socket _listeningSocket = null;
        /// <summary>
        /// Returns a unique identifier for this channel
        /// </summary>
        public Guid Guid
        {
            get
            {
                return m_ChannelData.Guid;
            }
        }

        /// <summary>
        /// TCP server channel
        /// </summary>
        /// <param name="props">The channel properties.</param>
        /// <param name="serverSinkProvider">The server sink provider.</param>
        public PaxServerChannel(Dictionary<string, object> props, IServerChannelSinkProvider serverSinkProvider)
        {
            m_Props = props;
            if (!m_Props.ContainsKey("guid"))
            {
                m_Props.Add("guid", Guid.NewGuid());
            }

            m_ChannelName = "Pax";
            if (m_Props.ContainsKey("priority"))
            {
                object priority = m_Props["priority"];
                if (priority.GetType() == typeof(string))
                {
                    m_Priority = Convert.ToInt32(priority, CultureInfo.InvariantCulture);
                }
                else
                {
                    m_Priority = (int)priority;
                }
            }
            else
            {
                m_Priority = 1;
            }

            IServerChannelSinkProvider sinkChain = BuildServerSinkChain();
            m_FirstSink = (PaxServerTransportSink)ChannelServices.CreateServerChannelSinkChain(sinkChain, this);
            
            m_ChannelData = new PaxChannelData(this);

            bool listen = false;
            if (m_Props.ContainsKey("exclusiveAddressUse"))
            {
                listen = Convert.ToBoolean(m_Props["exclusiveAddressUse"], CultureInfo.InvariantCulture);
            }

            if (listen)
            {
                StartListening(m_ChannelData.Port);
                return;
            }
            
            //get old sink
            var firstSink = m_FirstSink;

            Guid chanGuid = (Guid)m_Props["guid"];

            //And start receiving messages.
            PaxUtilites.BeginReadMessage(chanGuid, null, firstSink.ReceiveMessage, chanGuid);



        }


        private IServerChannelSinkProvider BuildServerSinkChain()
        {

            var prov = new PaxServerTransportSinkProvider(m_Props);
            IServerChannelSinkProvider provHead = prov;


            bool useSS = true;
            if (m_Props.ContainsKey("securitySink"))
            {
                useSS = Convert.ToBoolean(m_Props["securitySink"], CultureInfo.InvariantCulture);
            }

            if (useSS)
            {
                provHead.Next = new PaxServerEncryptionSinkProvider(m_Props);
                provHead = provHead.Next;
            }

            provHead.Next = new PaxServerFormatterSinkProvider(m_Props);

            return prov;
        }

        /// <summary>
        /// Channel Data
        /// </summary>
        public object ChannelData
        {
            get
            {
                return m_ChannelData;
            }
        }


        /// <summary>
        /// Gets URL for URI
        /// </summary>
        /// <param name="objectURI">The object URI.</param>
        /// <returns>The URLs for the object URI.</returns>
        public string[] GetUrlsForUri(string objectURI)
        {

            int port = m_ChannelData.Port;
            Guid guid = m_ChannelData.Guid;
            return PaxUtilites.GetUrlsForUri(objectURI, port, guid);

        }

        /// <summary>
        /// Starts listening on the TCP port
        /// </summary>
        /// <param name="data">The port.</param>
        public void StartListening(object data)
        {
            if (!(data is int)) return;
            //Grab the port
            int port = (int)data;

            //Get the OS to return all IP address for all NICs
            var urls = PaxUtilites.GetAddresses(port, Guid.Empty);

            //Create the listening socket
            _listeningSocket = PaxUtilites.StartListening(port, this);
            m_Props["port"] = port;

            PaxServerTransportSink firstSink = m_FirstSink;

            //Receive messages on multiple threads
            for (int i = 0; i < urls.Length; i++)
            {
                // Received messages are keyed by the connection's local address, "ip:port", without the scheme.
                string localAddress = PaxUtilites.Parse(urls[i], out _);
                PaxUtilites.BeginReadMessage(localAddress, null, firstSink.ReceiveMessage, localAddress);
            }
        }

        /// <summary>
        /// Stops listening on the TCP port
        /// </summary>
        /// <param name="data">Not used.</param>
        public void StopListening(object data)
        {
            m_Props.Clear();

            m_ChannelData = null;

            m_Props = null;

            if (_listeningSocket != null && _listeningSocket.Connected)
            {
                _listeningSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            }
            if (_listeningSocket != null) _listeningSocket.Close();
            _listeningSocket = null;
            PaxUtilites.StopListening();
        }

        /// <summary>
        /// Channel name
        /// </summary>
        public string ChannelName
        {
            get
            {
                return m_ChannelName;
            }
        }

        /// <summary>
        /// Channel priority
        /// </summary>
        public int ChannelPriority
        {
            get
            {
                return m_Priority;
            }
        }

        /// <summary>
        /// Parses the URL into the channel URI and the object URI
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="objectURI">The object URI.</param>
        /// <returns>The channel URI.</returns>
        public string Parse(string url, out string objectURI)
        {
            return PaxUtilites.Parse(url, out objectURI);
        }



        /// <summary>
        /// Gets a collection of the sink properties.
        /// </summary>
        public override ICollection Keys
        {
            get
            {
                return m_Props.Keys;
            }
        }

        /// <summary>
        /// Gets or sets a property on the specified key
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


    }
}
