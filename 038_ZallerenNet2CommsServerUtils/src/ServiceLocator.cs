using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServerUtils
{
	/// <summary>
	/// This class provides a very basic service locator
	/// mechanism which can be used to determine the
	/// host name that particular services are running on.
	/// </summary>
	public sealed class ServiceLocator
	{
		/// <summary>
		/// A lean version of the 'ImHere' message that we are expecting
		/// to receive.
		/// </summary>
		private const string _PATTERN_IM_HERE =	"<Air><Command>ImHere</Command><Parameters><Name>(?<Name>[0-9a-zA-Z_-]*)</Name><Addrs>(?<IPAddress>(?<First>2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.(?<Second>2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.(?<Third>2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.(?<Fourth>2[0-4]\\d|25[0-5]|[01]?\\d\\d?))</Addrs><SubAddrs>(?<SubIPAddress>(?<SubFirst>2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.(?<SubSecond>2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.(?<SubThird>2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.(?<SubFourth>2[0-4]\\d|25[0-5]|[01]?\\d\\d?))</SubAddrs><ChannelMac>(?<ChannelMac>\\d*)</ChannelMac><Status>(?<Status>\\w+)</Status></Parameters></Air>";


		/// <summary>
		/// Prevent instantiation.
		/// </summary>
		private ServiceLocator()
		{
		}
		
		
		/// <summary>
		/// Locate a particular service.
		/// </summary>
		/// <param name="serviceID"> The GUID of the service that we are interested in </param>
		/// <returns> 
		/// A dictionary of possible known endpoints (keyed by the name of the endpoint) for that service.  
		/// The endpoint names can be used in order to connect to a specific service endpoint.
		/// </returns>
		public static Dictionary<string, Match> LocateService(Guid serviceId)
		{
			return LocateService(serviceId, UdpMulticastGroupSettings.DefaultClientTimeout);
		}


		/// <summary>
		/// Locate a particular service.
		/// </summary>
		/// <param name="serviceID"> The GUID of the service that we are interested in </param>
		/// <param name="timeout"> The maximum amount of time to wait for service response. </param>
		/// <returns> 
		/// A dictionary of possible known endpoints for a particular service.  The endpoint names
		/// can be used in order to connect to a specific service endpoint.
		/// </returns>
		public static Dictionary<string, Match> LocateService(Guid serviceId, TimeSpan timeout)
		{
			return LocateService(serviceId, (int)timeout.TotalMilliseconds);
		}


		/// <summary>
		/// Locate a particular service.
		/// </summary>
		/// <param name="serviceID"> The GUID of the service that we are interested in </param>
		/// <param name="millisecondTimeout"> The maximum amount of time to wait for service response.  </param>
		/// <returns>
		/// A dictionary of possible known endpoints for a particular service.  The endpoint names
		/// can be used in order to connect to a specific service endpoint.
		/// </returns>

		public static Dictionary<string, Match> LocateService(Guid serviceId, int millisecondTimeout)
		{
			// The timeout is held between 10 ms and 60 s, so a zero or negative value still waits
			// 10 ms and a TimeSpan over a minute is cut to 60000.
			if(millisecondTimeout < 10)
			{
				millisecondTimeout = 10;
			}
			else if(millisecondTimeout > 60000)
			{
				millisecondTimeout = 60000;
			}

			UdpClient client = new UdpClient();
			// The request is only the 16 bytes of the service GUID; a publisher replies with the
			// same GUID followed by an ASCII ImHere message.
			byte[] consulationMessage = serviceId.ToByteArray();
			IPEndPoint groupEndpoint = new IPEndPoint(UdpMulticastGroupSettings.GroupAddress, UdpMulticastGroupSettings.ServerPort);
			client.Send(consulationMessage, consulationMessage.Length, groupEndpoint);

			ResponseAccumProc responseAccumProc = new ResponseAccumProc(ResponseAccumProcWorker);
			// The worker starts only after the request is sent, but it uses the same client, so
			// replies wait in that socket's buffer until Receive is called.
			IAsyncResult iar = responseAccumProc.BeginInvoke(client, serviceId, null, null);

			// Replies are only collected for this fixed period, so a responder slower than the
			// timeout is not listed.
			App.SafeSleep(millisecondTimeout);
			// Closing the client is what ends the wait for replies: the blocked Receive in the
			// worker then throws ObjectDisposedException or SocketException and the worker returns
			// what it has gathered so far.
			client.Close();
			
			// EndInvoke blocks until the worker loop has returned, which the close above forces
			// once the wait has run out.
			return responseAccumProc.EndInvoke(iar);
		}

		/// <summary>
		/// Delegate for async accumulation of service replies
		/// </summary>
		internal delegate Dictionary<string, Match> ResponseAccumProc(UdpClient udpClient, Guid serviceId);

		/// <summary>
		/// Async processing of service replies
		/// </summary>
		/// <param name="udpClient"></param>
		/// <param name="serviceId"></param>
		/// <returns></returns>
		internal static Dictionary<string, Match> ResponseAccumProcWorker(UdpClient udpClient, Guid serviceId)
		{
			Dictionary<string, Match> serviceLocations = new Dictionary<string, Match>();
			ArrayList serviceResponses = new ArrayList();

			while(true)
			{
				// Otherwise, just fail silently.
				try
				{
					IPEndPoint ep = null;
					byte[] receivedBuffer = udpClient.Receive(ref ep);

					// Check the length of the incoming packet. If lower than
					// the guid length then drop it.
					if(receivedBuffer.Length < ServicePublisher.GUID_LEN)
					{
						continue;
					}

					// Take the incoming packet, split off the GUID and
					// check to see if this response is valid.
					byte[] incomingServiceGUID = new byte[ServicePublisher.GUID_LEN];

					Array.Copy(receivedBuffer, 0, incomingServiceGUID, 0, ServicePublisher.GUID_LEN);

					// The first 16 bytes are read back in Guid.ToByteArray order, matching how the
					// request was built.
					Guid incomingGuid = new Guid(incomingServiceGUID);

					// Replies for other services on the group are skipped without ending the loop.
					if(incomingGuid != serviceId)
					{
						// This message was not really intended for us.
						continue;
					}

					// Otherwise, lets split out the real message and convert it
					// into a string.
					byte[] msg = new byte[receivedBuffer.Length - ServicePublisher.GUID_LEN];

					Array.Copy(receivedBuffer, ServicePublisher.GUID_LEN, msg, 0, receivedBuffer.Length - ServicePublisher.GUID_LEN);

					string incomingParameters = Encoding.ASCII.GetString(msg);
				
					MatchCollection matchCollection = Regex.Matches(incomingParameters, _PATTERN_IM_HERE); 
				
					if(matchCollection.Count == 0)
					{
						// A reply for this service whose text fails the pattern is skipped, and
						// later replies are still read.
						continue;
					}

					foreach(Match m in matchCollection)
					{
						string	name = m.Groups["Name"].Value;

						// When several replies use the same name, the first one kept wins.
						if(serviceLocations.ContainsKey(name) == false)
						{
							// Only interested in availability here.
							serviceLocations.Add(name, m);
							Console.WriteLine(m.ToString());	
						}
					}

					continue;
				}
				catch(ObjectDisposedException)
				{
				}
				catch(SocketException)
				{
				}

				// Only the two exceptions above reach here; any other exception escapes to
				// EndInvoke.
				break;
			}

			return serviceLocations;
		}

		public struct HostResponse
		{
			private readonly IPAddress _address;
			private readonly IDictionary _endpointProps;

			internal HostResponse(IPAddress address, IDictionary endpointProps)
			{
				_address = address;
				_endpointProps = endpointProps;
			}

			public IPAddress IPAddress
			{
				get
				{
					return(_address);
				}
			}

			public IDictionary EndpointProperties
			{
				get
				{
					return(_endpointProps);
				}
			}

			/// <summary>
			/// Equality and the hash use only the address, so two responses from one host with
			/// different properties count as equal.
			/// </summary>
			public override bool Equals(object obj)
			{
				if(obj is HostResponse)
				{
					return(_address.Equals(((HostResponse)obj)._address));
				}

				return(false);
			}

			public override int GetHashCode()
			{
				// IPAddress.Address is only valid for IPv4; an IPv6 address makes this throw.
				return(_address.Address.GetHashCode());
			}
			
			public static bool operator==(HostResponse a, HostResponse b)
			{
				return(a._address.Equals(b._address));
			}

			public static bool operator!=(HostResponse a, HostResponse b)
			{
				return(!(a == b));
			}
		}
	}
}
