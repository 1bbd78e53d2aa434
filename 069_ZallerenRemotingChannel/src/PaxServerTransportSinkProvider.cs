using System.Collections.Generic;
using log4net;
using System.Runtime.Remoting.Channels;
using Zalleren.Remoting.Channel;

namespace Zalleren.Remoting.Channel
{
    internal class PaxServerTransportSinkProvider : IServerChannelSinkProvider
    {
        // retain which provider you forwarding your call to
        private IServerChannelSinkProvider m_NextProv;

        // Constructor 
        public PaxServerTransportSinkProvider(IDictionary<string, object> props)
        {
        }

        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            // if you receive a sink pass it along the chain
            return new PaxServerTransportSink(m_NextProv.CreateSink(channel));
        }

        public void GetChannelData(IChannelDataStore channelData)
        {
        }

        public IServerChannelSinkProvider Next
        {
            get
            {
                return m_NextProv;
            }
            set
            {
                m_NextProv = value;
            }
        }
    }
}
