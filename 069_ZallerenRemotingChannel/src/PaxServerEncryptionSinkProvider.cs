/*
 * Builds the server encryption sink for a remoting sink-provider chain by wrapping whatever sink
 * the next provider creates, so requests are decrypted before that sink sees them.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Collections;

namespace Zalleren.Remoting.Channel
{
    class PaxServerEncryptionSinkProvider : IServerChannelSinkProvider
    {
        IServerChannelSinkProvider m_NextProv;
        public PaxServerEncryptionSinkProvider(IDictionary<string, object> props)
        {

        }
        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            // Next must be set beforehand, because the inner sink is created first and becomes
            // this sink's next sink.
            return new PaxServerEncryptionSink(m_NextProv.CreateSink(channel));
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
