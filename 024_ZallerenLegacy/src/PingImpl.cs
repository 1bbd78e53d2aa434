using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalleren.Legacy
{
	/// <summary>
	/// Result values from the Ping operation
	/// </summary>
	[ComVisible( true )]
	[ProgId( "Zalleren.Legacy.PingResponse" )]
	[ClassInterface( ClassInterfaceType.None )]
	[Guid( "9A4C590B-53EB-4f6b-A7F2-E2FA9D311040" )]
	public class PingResponse : _PingResponse
	{
		#region _PingResponse Implementation

		public bool Responded { get; internal set; }

		public short RoundtripTime { get; internal set; }

		public string ErrorDescription { get; internal set; }

		#endregion

		/// <summary>
		/// Defaults describe a failed ping, so every path that does not succeed reports -1 and
		/// Responded false.
		/// </summary>
		public PingResponse()
		{
			Responded = false;
			ErrorDescription = "";
			RoundtripTime = -1;
		}
	}

	/// <summary>
	/// Implementation of COM Ping method
	/// </summary>
	[ComVisible( true )]
	[ProgId( "Zalleren.Legacy.Ping" )]
	[ClassInterface( ClassInterfaceType.None )]
	[Guid( "A7176361-C900-437b-AE0E-56E497A3E0C7" )]
	public class Ping : _Ping
	{
		#region _Ping Implementation

		/// <summary>
		/// Sends an ICMP echo request (ping) to an IP Address as a string
		/// </summary>
		/// <param name="ipAddress">The IP Address as a string</param>
		/// <returns>A <see cref="_PingResponse"/> containing the results of the ping request</returns>
		public PingResponse PingDevice( string ipAddress )
		{
			var response = new PingResponse();

			try
			{
				var pingerTest = new System.Net.NetworkInformation.Ping();

				IPAddress ip;

				if ( IPAddress.TryParse( ipAddress , out ip ) )
				{
					var testOptions = new PingOptions();
					testOptions.DontFragment = true;

					var testBuffer = Encoding.ASCII.GetBytes( "Net2 Legacy Ping" );

					// Timeout is 100 milliseconds, so slower devices are reported as not
					// responding.
					const int timeout = 100;
					var testReply = pingerTest.Send( ip , timeout , testBuffer , testOptions );

					if ( testReply != null )
					{
						if ( testReply.Status == IPStatus.Success )
						{
							response.Responded = true;
							// RoundtripTime is a long but the COM property is short; values above
							// 32767 ms are capped rather than wrapped.
							response.RoundtripTime = testReply.RoundtripTime > Int16.MaxValue ? Int16.MaxValue : ( short ) testReply.RoundtripTime;
						}
						else
						{
							response.ErrorDescription = "No reply received - state as: Unknown";
						}
					}
					else
					{
						response.ErrorDescription = "No reply received - state as: Unknown";
					}
				}
				else
				{
					// Only literal addresses are accepted; host names fail TryParse and are never
					// resolved.
					response.ErrorDescription = "Invalid IP Address Format - state as: Unknown";
				}
			}
			catch ( Exception ex )
			{
				response.Responded = false;
				response.ErrorDescription = ex.Message;
				response.RoundtripTime = -1;
			}

			return response;
		}

		#endregion
	}
}
