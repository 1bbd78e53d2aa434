namespace Zalleren.Net2.CommsServerUtils
{
	using System;
	using System.Text.RegularExpressions;

	[Serializable()]
	public class MACAddress
	{
		/// <summary>
		/// An address counts as a Zalleren address when its first three bytes match this header; the
		/// last three bytes hold the serial number.
		/// </summary>
		private const string ZallerenMacHeader = "000BD6";

		private string _macAddress;

		public MACAddress(string address)
		{
			this._macAddress = CheckAndStrip(address);
		}

		public MACAddress()
		{
			this._macAddress = null;
		}

		/// <summary>
		/// The hex text is padded to 12 digits, so a value below 0x100000000000 keeps its leading zeros.
		/// </summary>
		public MACAddress(ulong address)
		{
			this._macAddress = string.Format("{0:X12}", address);
		}

		public static bool IsZallerenAddress(MACAddress macAddress)
		{
			// The match ignores case and reads Value, so a null address from the empty constructor
			// fails here.
			return (macAddress.Value.Substring(0, ZallerenMacHeader.Length).Equals(ZallerenMacHeader, StringComparison.OrdinalIgnoreCase));
		}

		public static uint GetSerialNumber(MACAddress macAddress)
		{
			uint serialNumber;
			if (IsZallerenAddress(macAddress))
			{
				// The serial number is the last six hex digits, so "000BD6000123" gives 0x123,
				// which is 291.
				serialNumber = uint.Parse(macAddress.Value.Substring(ZallerenMacHeader.Length), System.Globalization.NumberStyles.AllowHexSpecifier);
			}
			else
			{
				throw new ArgumentException("Not Zalleren Address", "macAddress");
			}

			return serialNumber;
		}
		
		public static string CheckAndStrip(string potentialMAC)
		{
			string cleanMAC = null;

			// if the form is 012345678ABC
			if (Regex.Match(potentialMAC.ToString(), @"^[a-fA-F0-9]{12}$").Success)
			{
				cleanMAC = potentialMAC;
			}

			// if the form is 01:23:45:67:8A:BC
			else if (Regex.Match(potentialMAC.ToString(), @"^(?<MSB>[a-fA-F0-9]{2}):(?<BY6>[a-fA-F0-9]{2}):(?<BY5>[a-fA-F0-9]{2}):(?<BY4>[a-fA-F0-9]{2}):(?<BY3>[a-fA-F0-9]{2}):(?<LSB>[a-fA-F0-9]{2})$").Success)
			{
				cleanMAC = Regex.Replace(potentialMAC, @"^(?<MSB>[a-fA-F0-9]{2}):(?<BY6>[a-fA-F0-9]{2}):(?<BY5>[a-fA-F0-9]{2}):(?<BY4>[a-fA-F0-9]{2}):(?<BY3>[a-fA-F0-9]{2}):(?<LSB>[a-fA-F0-9]{2})$", "${MSB}${BY6}${BY5}${BY4}${BY3}${LSB}");
			}

			// if the form is 01-23-45-67-8A-BC
			else if (Regex.Match(potentialMAC.ToString(), @"^(?<MSB>[a-fA-F0-9]{2})-(?<BY6>[a-fA-F0-9]{2})-(?<BY5>[a-fA-F0-9]{2})-(?<BY4>[a-fA-F0-9]{2})-(?<BY3>[a-fA-F0-9]{2})-(?<LSB>[a-fA-F0-9]{2})$").Success)
			{
				cleanMAC = Regex.Replace(potentialMAC, @"^(?<MSB>[a-fA-F0-9]{2})-(?<BY6>[a-fA-F0-9]{2})-(?<BY5>[a-fA-F0-9]{2})-(?<BY4>[a-fA-F0-9]{2})-(?<BY3>[a-fA-F0-9]{2})-(?<LSB>[a-fA-F0-9]{2})$", "${MSB}${BY6}${BY5}${BY4}${BY3}${LSB}");
			}

			// no recognized form
			else
			{
				throw new ArgumentException("Unrecognized MAC Format");
			}

			return cleanMAC;
		}

		public string Value
		{
			get
			{
				return (this._macAddress);
			}

			set
			{
				this._macAddress = CheckAndStrip(value);
			}
		}

		public string FormattedValue
		{
			get
			{
				return this._macAddress.Substring(0, 2) + ":" + this._macAddress.Substring(2, 2) + ":" + this._macAddress.Substring(4, 2) + ":" + this._macAddress.Substring(6, 2) + ":" + this._macAddress.Substring(8, 2) + ":" + this._macAddress.Substring(10, 2);
			}
		}

		public long AsInt64
		{
			get
			{
				// Twelve hex digits always fit in a long, so the result is never negative.
				return Convert.ToInt64(this._macAddress, 16);
			}
		}

		public static MACAddress Parse(string address)
		{
			return new MACAddress(address);
		}

		public static MACAddress Parse(ulong address)
		{
			return new MACAddress(address);
		}

		public static bool TryParse(string macString, out MACAddress address)
		{
			try
			{
				address = Parse(macString);
			}
			catch
			{
				address = null;
			}

			return address != null;
		}

		public static bool TryParse(ulong macULong, out MACAddress address)
		{
			try
			{
				address = Parse(macULong);
			}
			catch
			{
				address = null;
			}

			return address != null;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}

			MACAddress m = (MACAddress)obj;
			return Value == m.Value;
		}

		public override int GetHashCode()
		{
			// An instance made with the empty constructor throws here, because Value is null.
			return Value.GetHashCode();
		}
	}
}
