using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Zalleren.Net2.Utils.UsbReaderSupport;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Data;

namespace Zalleren.Net2.Utils
{
    public class NetworkFunctions
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Seconds SafeConnect keeps trying when a caller has no timeout of its own.
        /// </summary>
        public const int DefaultConnectionTimeout = 10;

        /// <summary>
        /// The string is taken byte for byte as ASCII, so it must hold at least eight characters in
        /// the form GetIPAddress(byte[]) reads.
        /// </summary>
        public static string GetIPAddress(string buffer)
        {

            return GetIPAddress(Encoding.ASCII.GetBytes(buffer));
        }
         
        /// <summary>
        /// Reads four two-character fields at offsets 0, 2, 4 and 6, one per octet, so the array
        /// needs at least eight bytes.
        /// </summary>
        public static string GetIPAddress(byte[] ip)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(HexFunctions.UintValueFromASCIIByteArray(ip, 0, 2) + ".");
            sb.Append(HexFunctions.UintValueFromASCIIByteArray(ip, 2, 2) + ".");
            sb.Append(HexFunctions.UintValueFromASCIIByteArray(ip, 4, 2) + ".");
            sb.Append(HexFunctions.UintValueFromASCIIByteArray(ip, 6, 2));
            return  sb.ToString();
        }

        public static Boolean IsValidIP(string ip)
        {
			//Validate IP address
            String ipValidatePattern = @"^\s*(([01]?\d{1,2}|2([0-4]\d|5[0-5]))\.){3}([01]?\d\d?|2[0-4]\d|25[0-5])\s*$";
            // Surrounding whitespace is accepted and each octet must be 0 to 255; a null argument
            // makes Regex.IsMatch throw rather than return false.
            return Regex.IsMatch(ip, ipValidatePattern);
      
        }

        /// <summary>
        /// We can't just bind to newly created machine-wide, because that sometimes breaks up the symmetric
        /// relationship with the port later on.
        /// We used to count occurances and choose the most major one.
        /// Ideally though we should try closest to the connected ethernet wires.
        /// So OK we need some smarter selection (relies on trusting the adaptor descriptions)
        /// </summary>
        /// <returns>The primary local IP address.</returns>
        public static IPAddress GetPrimaryLocalIPAddress()
        {
                // Returns the first IPv4 address in resolver order, which need not be the adapter
                // a device is cabled to; null if the host has only IPv6 addresses.
                IPAddress[] addrs = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                // For our purposes today, any of these willneed to work
                foreach (IPAddress addr in addrs)
                {
                    if (addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return addr;
                    }
                }
            return null;
        }
		
	/// <summary>
        /// We can't just bind to newly created machine-wide, because that sometimes breaks up the symmetric
        /// relationship with the port later on.
        /// For now the most important binding as per configuration in the registry.
        /// Until this method in the near future we have some smarter selection (relies on trusting the adaptor descriptions)
        /// </summary>
        /// <returns>The primary local IP address.</returns>
        public static IPAddress GetPrimaryIPAddressFromRegistry()
	{
	    // The automatic choice is worked out first so it doubles as the registry default and the
	    // fallback.
	    IPAddress primaryAddress = GetPrimaryLocalIPAddress();  // auto logic
		    
	     RegistryKey regKey = null;
     
	     _logger.Info("Ready to attempt to read from registry");
	     // A missing key gives null, and the automatic address is kept.
	     regKey = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey(RegistryKeys.ZALLEREN_NET2))
	              ;
	
	     if (regKey != null)
	     {
	            try
	            {

			    // If GetPrimaryLocalIPAddress returned null there is no default, and only a stored
			    // value can supply an address.
			    string ipFromReg = (string) regKey.GetValue(RegistryKeys.PRIMARY_ADAPTOR_IP_ADDRESS, primaryAddress == null ? null : primaryAddress.ToString());

			    if(!string.IsNullOrEmpty(ipFromReg))
			    {
				IPAddress parsedAddress;
				// A stored value that does not parse is ignored silently and the automatic address
				// stays.
				if(IPAddress.TryParse(ipFromReg, out parsedAddress))
				{
					_logger.InfoFormat("Found IP from registry: {0}", parsedAddress.ToString());
					primaryAddress = parsedAddress;
				}
			    }
				
	                
	            }
	            catch (Exception ex)
	            {
	                _logger.Warn("Failed to obtain registry entry from registry using the domain IP, instead default to server IP address" + primaryAddress, ex);
	            }
	     }
	     
	     return primaryAddress;

	}
		
		
	
	/// <summary>
	/// Returns an empty list, never null, when no adapter qualifies; an adapter with several IPv4
	/// addresses adds one entry per address.
	/// </summary>
	public static List<NetworkAdaptor> GetListOfBindableIPV4NetworkAdaptors()
	{
		List<NetworkAdaptor> returnList = null;
		
        _logger.Info("Getting network interfaces...");
            
		NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

		returnList = new List<NetworkAdaptor>();

		for(int i = 0; i < nics.Length; i++)
		{
			NetworkInterface adapter = nics[i];
			
				// Adapters that are down are skipped, which includes unplugged cables.
				if(adapter.Supports(NetworkInterfaceComponent.IPv4)
				   && (adapter.OperationalStatus == OperationalStatus.Up))
				{
					IPInterfaceProperties adapterProperties = adapter.GetIPProperties();

				    using (var adapterUnicastIPAddressesEnumerator = adapterProperties.UnicastAddresses.GetEnumerator())
				    {
						while(adapterUnicastIPAddressesEnumerator.MoveNext())
						{
							 UnicastIPAddressInformation unicastIPAddressInfo = adapterUnicastIPAddressesEnumerator.Current;


							if(unicastIPAddressInfo.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
							{
								if(!IPAddress.Broadcast.ToString().Equals(unicastIPAddressInfo.Address.ToString()))
								{

									_logger.InfoFormat("Found a bindable IP: {0}", unicastIPAddressInfo.Address);
				    
									NetworkAdaptor thisNetworkAdaptor = new NetworkAdaptor(unicastIPAddressInfo.Address, unicastIPAddressInfo.IPv4Mask);

									returnList.Add(thisNetworkAdaptor);
								}
							}
						}
					}	
				}
		}
		return returnList;     
	}
	
	public static NetworkAdaptor GetNetworkAdaptorForDevice(IPAddress ipAddress)
	{
		/*
		* If NetMask = FF.FF.FF.00 then this network is capable of hosting 256 devices
		* (including a broadcast and reserved address)
		* E.G. 192.168.0.x.
		* */
		
		NetworkAdaptor returnNetworkAdaptor = null;
		// Assumes an IPv4 address; an IPv6 address gives 16 bytes and only its first four would be
		// compared.
		byte[] ipaddrAsBytes = ipAddress.GetAddressBytes();

        using (List<NetworkAdaptor>.Enumerator networkAdaptorsEnumerator =
        	GetListOfBindableIPV4NetworkAdaptors().GetEnumerator())
        {
            while (networkAdaptorsEnumerator.MoveNext())
            {
            	NetworkAdaptor thisNetworkAdaptor = networkAdaptorsEnumerator.Current;
            	
				// Adapters that report no mask can never match.
				if(thisNetworkAdaptor.Subnet != null)
				{
					byte[] subnetMask = thisNetworkAdaptor.Subnet.GetAddressBytes();
					byte[] thisAdapterAddrAsBytes = thisNetworkAdaptor.IPAddress.GetAddressBytes();
				
					if((ipaddrAsBytes[0] & subnetMask[0]) != (thisAdapterAddrAsBytes[0] & subnetMask[0]))
					{
						continue;
					}
				
					if((ipaddrAsBytes[1] & subnetMask[1]) != (thisAdapterAddrAsBytes[1] & subnetMask[1]))
					{
						continue;
					}
				
					if((ipaddrAsBytes[2] & subnetMask[2]) != (thisAdapterAddrAsBytes[2] & subnetMask[2]))
					{
						continue;
					}
				
					if((ipaddrAsBytes[3] & subnetMask[3]) != (thisAdapterAddrAsBytes[3] & subnetMask[3]))
					{
						continue;
					}

					returnNetworkAdaptor = thisNetworkAdaptor;
					break;
				}
            }
        }
        
		return returnNetworkAdaptor;
	}
	
	public static IPAddress GetFirstHop(string ipAddressOrHostName)
	{
		//return null or the IP address of the first hop when trying to reach this target device
     	IPAddress returnAddress;
     	
			// Takes the first resolved address whatever its family; an unresolvable name throws
			// out of this method.
			IPAddress address = Dns.GetHostEntry(ipAddressOrHostName).AddressList[0];
			Ping pingSender = new Ping();
			PingOptions options;

			try
			{
			  options = new PingOptions();
			  // With TTL 1 the packet expires at the first router, which then answers, so
			  // reply.Address is the next hop instead of the target.
			  options.Ttl = 1;
			  options.DontFragment = true;

			  // Waits 500 ms, with a 32-byte zero payload.
			  PingReply reply = pingSender.Send(address, 500, new byte[32], options);
			  
                returnAddress = reply == null ? IPAddress.None : reply.Address;
			}
			finally
			{
				if(pingSender != null)
				{
					pingSender.Dispose();
				}
			}

		return returnAddress;
	}
	
	/// <summary>
	/// Checks if the device is contactable over IP.
	/// </summary>
	/// <returns>True if contactable, false otherwise</returns>
	/// <param name="ipAddress">Ip address to try to contact</param>
	/// <param name="port">consider accessible only if port is accessable</param>
	/// <param name="overallTimeoutSecs">Set some bounds on how long we will wait ot reach the endpoint.</param>
	public static Boolean IsDeviceAccessible(IPAddress ipAddress, out string localAddr, int port, int overallTimeoutSecs)
	{
		// Stays empty unless a connection succeeds.
		localAddr = string.Empty;

		Boolean returnValue = false;
		
        // The loop retries until the deadline has passed, the app shuts down, or a connection
        // succeeds; each attempt waits at most one second, so a timeout of 0 makes no attempt at
        // all.
        DateTime timeoutMoment = DateTime.Now.Add( TimeSpan.FromSeconds(overallTimeoutSecs) );
        
		_logger.InfoFormat( "Starting to test connectivity/accessibility to device: {0}", ipAddress);
		
        while (returnValue == false && timeoutMoment > DateTime.Now && !App.ShuttingDown)
        {
            try
            {
                Console.WriteLine( "Pinging {0}", ipAddress);
                using (var tcpClient = new System.Net.Sockets.TcpClient())
                {
                var result = tcpClient.BeginConnect(ipAddress.ToString(), port, null, null);

                using (var handle = result.AsyncWaitHandle)
		{
					
					// A refused connection completes the wait at once, and EndConnect then throws
					// a SocketException, which is caught and the loop retries.
					if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1), false))
					{
						Console.WriteLine( "Failed to connect");
						tcpClient.Close();
					}
					else
					{
						Console.WriteLine( "Connected");
						returnValue = true;
		
			            // Records which local interface reached the device, so callers can bind to
			            // that address.
			            if(tcpClient.Client.LocalEndPoint != null)
			            {
			            	localAddr = ((IPEndPoint)tcpClient.Client.LocalEndPoint).Address.ToString();
			            }
						
			            tcpClient.EndConnect(result);
					}
				}
                }
            }
            catch (SocketException ex)
            {
                _logger.Debug("Got socket exception when trying to connect to bindable network interface", ex);
                returnValue = false;
            }
        }

		_logger.InfoFormat("Connection test to: {0} success: {1}", ipAddress, returnValue);

        return returnValue;
    }
        
        
        /// <summary>
        /// Safes the connect.
        /// </summary>
        /// <returns><c>true</c>, if connect to uri  succeeded, <c>false</c> otherwise.</returns>
        /// <param name="host">Host.</param>
        /// <param name="port">Port.</param>
        /// <param name="overallTimeoutSecs">Overall timeout during which we keep retryting to read</param>
        /// <param name="tcpClient">Write out the connected TCP client priovided the return value is true</param>
        public static bool SafeConnect(string host, int port, int overallTimeoutSecs, out TcpClient tcpClient)
        {
            Boolean connected = false;
            tcpClient = null;
            try
            {
                // Any exception in one attempt is logged and retried until the deadline, so the
                // outer SocketException catch is reached only for failures outside the attempt
                // loop.
                var timeoutMoment = DateTime.Now.Add(TimeSpan.FromSeconds(overallTimeoutSecs));
                while (!connected && timeoutMoment > DateTime.Now && !App.ShuttingDown)
                {
                    try
                    {
			    _logger.InfoFormat("Trying to safely connect to host: {0}", host);
			    
                        // Create a new client.
                        tcpClient = new TcpClient();

                        // Start an asynchronous connection attempt.
                        var result = tcpClient.BeginConnect(host, port, null, null);

                        using (var handle = result.AsyncWaitHandle)
                        {
                            if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1), false))
                            {
                                _logger.InfoFormat("Failed to connect to host: {0}", host);
                                // No connection was made during the connection attempt.
                                // The timeout was reached before the connection attempt completed.
                                tcpClient.Close();
                                // Cleared so that tcpClient is non-null only when true is
                                // returned.
                                tcpClient = null;
                            }
                            else
                            {
                                tcpClient.EndConnect(result);
				
				 _logger.InfoFormat("Connected to host: {0}", host);
				
                                connected = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    	_logger.Error("TCP connect failure: ", ex);
                        tcpClient = null;
                        connected = false;
                        // Connection failed, wait a while before looping round.
                        if (timeoutMoment > DateTime.Now.AddMilliseconds(1000))
                        {
                            App.SafeSleep(500);
                        }
                    }
                }
            }
            catch (SocketException ex)
            {
            	_logger.WarnFormat("Could not resolve host - error code: {0}, exception: {1}", ex.SocketErrorCode, ex);
                connected = false;
            }

            return connected;
        }

        public static bool IsWebUrlResponding(string url)
        {
            bool success = false;

            try
            {
                if (url == null)
                {
                    _logger.Warn("Url is null - can't test if website can be accessed");
                    return false;
                }

                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                request.Method = "HEAD";
                System.Net.WebResponse response = request.GetResponse();
                long length = response.ContentLength;
                response.Close();
                
                // A server that replies without a Content-Length, or with zero, counts as not
                // responding.
                success = (length > 0);
            }
            catch(Exception e)
            {
                _logger.Debug(e); // Could be any problem, from a number of different domains, in fact it's generally expected to throw an exception as a normal situation
                _logger.WarnFormat("Could not access url: {0}", url);
                success = false;
            }
            
            return success;
        }

        /// <summary>
        /// Determines if the application has internet connection.
        /// </summary>
        /// <returns><c>true</c> if has internet connection; otherwise, <c>false</c>.</returns>
        public static bool UpdateHasInternetConnectivity()
        {
            bool connected = HasInternetConnection();
            // The result is stored as the bytes from BitConverter, one byte for a bool.
            DataProvider.UpdateOemSetting(DataProvider.InternetId, BitConverter.GetBytes(connected));

            return connected;
        }

        /// <summary>
        /// Determines if the application has internet connection.
        /// </summary>
        /// <returns><c>true</c> if has internet connection; otherwise, <c>false</c>.</returns>
        public static bool HasInternetConnection()
        {
            try
            {
                // Any HTTP error status, DNS failure or timeout throws here and is reported as no
                // connectivity.
                System.Net.WebRequest myRequest = System.Net.WebRequest.Create(new Uri("http://google.co.uk/"));
                myRequest.Method = "GET";

                using (System.Net.WebResponse response = myRequest.GetResponse())
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
