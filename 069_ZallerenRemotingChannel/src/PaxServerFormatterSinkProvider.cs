/*
 * Builds the server formatter sink and places it in front of the sink made by the next provider.
 * The constructor's properties are ignored, and no channel data is added.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using log4net;
using Zalleren.Remoting.Channel;

namespace Zalleren.Remoting.Channel
{
	internal class PaxServerFormatterSinkProvider : IServerFormatterSinkProvider
	{
		// retain which provider you forwarding your call to
		private IServerChannelSinkProvider m_NextProv;

		// Constructor 
		public PaxServerFormatterSinkProvider(IDictionary<string, object> props)
		{
		}
		
		public IServerChannelSink CreateSink(IChannelReceiver channel)
		{
			// The provider set in Next must be assigned first; its sink becomes the formatter
			// sink's next sink.
			return new PaxServerFormatterSink(m_NextProv.CreateSink(channel));
		}

		public void GetChannelData(IChannelDataStore channelData)
		{
		}

		public IServerChannelSinkProvider Next
		{
			get => m_NextProv;
			set => m_NextProv = value;
		}
	}
}
