/*
 * Holds an EUI-64 address as a 64-bit unsigned integer and converts it to and from text. Text in
 * plain 16-digit, colon-separated or dash-separated hex is reduced to plain hex by
 * MacTextToMacAddress and parsed. Output goes back through 16-digit padded hex, so ToString and
 * FormattedValue both produce text that parses back to the same value. The serial number helpers
 * map the low 32 bits, and Parse and TryParse wrap the constructors.
 */
namespace Zalleren.Net2.CommsServerUtils
{
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;

	public class EUI64MAC
	{
		private const string FIND_PLAIN_MAC = "(?<MAC>[a-fA-F0-9]{16})";
		private const string FIND_COLON_MAC = "(?<MSB>[a-fA-F0-9]{2}):(?<BY6>[a-fA-F0-9]{2}):(?<BY5>[a-fA-F0-9]{2}):(?<BY4>[a-fA-F0-9]{2}):(?<BY3>[a-fA-F0-9]{2}):(?<BY2>[a-fA-F0-9]{2}):(?<BY1>[a-fA-F0-9]{2}):(?<LSB>[a-fA-F0-9]{2})";
		private const string FIND_DASH_MAC = "(?<MSB>[a-fA-F0-9]{2})-(?<BY6>[a-fA-F0-9]{2})-(?<BY5>[a-fA-F0-9]{2})-(?<BY4>[a-fA-F0-9]{2})-(?<BY3>[a-fA-F0-9]{2})-(?<BY2>[a-fA-F0-9]{2})-(?<BY1>[a-fA-F0-9]{2})-(?<LSB>[a-fA-F0-9]{2})";
		/// <summary>
		/// Joins the eight captured pairs in order, so "01:23:45:67:89:AB:CD:EF" becomes
		/// "0123456789ABCDEF".
		/// </summary>
		private const string REPLACE_SEPARATED_MAC = "${MSB}${BY6}${BY5}${BY4}${BY3}${BY2}${BY1}${LSB}";

		private UInt64 _macAddress;

		/// <summary>
		/// Null or empty text throws ArgumentNullException, and any other unrecognized text throws
		/// ArgumentException from MacTextToMacAddress.
		/// </summary>
		public EUI64MAC(string address)
		{
			if (string.IsNullOrEmpty(address))
			{
				throw new ArgumentNullException("address", "Address cannot be null");
			}

			_macAddress = MacTextToMacAddress(address);
		}

		public EUI64MAC()
		{
			_macAddress = 0;
		}

		public EUI64MAC(UInt64 address)
		{
			_macAddress = address;
		}

		public static UInt64 MacTextToMacAddress(string potentialMAC)
		{
			string cleanMAC = null;

			// if the form is 0123456789ABCDEF
			if (Regex.Match(potentialMAC, "^" + FIND_PLAIN_MAC + "$").Success)
			{
				cleanMAC = potentialMAC;
			}

				// if the form is 01:23:45:67:89:AB:CD:EF
			else if (Regex.Match(potentialMAC, "^" + FIND_COLON_MAC + "$").Success)
			{
				cleanMAC = Regex.Replace(potentialMAC, "^" + FIND_COLON_MAC + "$", REPLACE_SEPARATED_MAC);
			}

				// if the form is 01-23-45-67-89-AB-CD-EF
			else if (Regex.Match(potentialMAC, "^" + FIND_DASH_MAC + "$").Success)
			{
				cleanMAC = Regex.Replace(potentialMAC, "^" + FIND_DASH_MAC + "$", REPLACE_SEPARATED_MAC);
			}

				// no recognized form
			else
			{
				throw new ArgumentException("Unrecognized MAC form", "The form of the input MAC was not recognized.  Valid options are 0123456789AF, 01:23:45:67:89:AF, or 01-23-45-67-89-AF");
			}

			// Sixteen hex digits always fit in a UInt64, and the hex style accepts either case, so
			// "0123456789abcdef" gives 0x0123456789ABCDEF.
			return UInt64.Parse(cleanMAC, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
		}

		public new string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "{0:X16}", _macAddress);
		}

		public string FormattedValue
		{
			get
			{
				return AddressToFormattedValue(_macAddress);
			}
		}

		public UInt64 Value
		{
			get
			{
				return _macAddress;
			}
			set
			{
				_macAddress = value;
			}
		}
		/// <summary>True once an address is set (a new EUI64MAC holds 0).</summary>
		public bool HasValue
		{
			get
			{
				return _macAddress != 0;
			}
		}

		/// <summary>
		/// Setting the serial number replaces the whole address, so the upper 32 bits become the
		/// fixed prefix from SerialNumberToMacAddress.
		/// </summary>
		public uint SerialNumber
		{
			get
			{
				return MacAddressToSerialNumber(_macAddress);
			}
			set
			{
				_macAddress = SerialNumberToMacAddress(value);
			}
		}

		public static UInt64 SerialNumberToMacAddress(uint serialNumber)
		{
			// The serial number fills the low 8 digits, padded, so 0x12345678 gives 0x22D6000012345678
			// and 0x123 gives 0x22D6000000000123.
			return UInt64.Parse(String.Format("22D60000{0:X8}", serialNumber), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// The upper half is not checked, so 0xFFFFFFFF00000005 gives serial 5, the same as
		/// 0x22D6000000000005.
		/// </summary>
		public static uint MacAddressToSerialNumber(UInt64 macAddress)
		{
			// This skips the first 8 digits of the hex text, padded to 16 digits.
			return uint.Parse(String.Format(CultureInfo.InvariantCulture, "{0:X16}", macAddress).Substring(8), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
		}
		public static string AddressToFormattedValue(UInt64 macAddress)
		{
			// The hex text is padded to 16 characters, so a value below 2^56 keeps its leading zeros.
			string strMac = String.Format(CultureInfo.InvariantCulture, "{0:X16}", macAddress);
			return String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}", strMac.Substring(0, 2), strMac.Substring(2, 2), strMac.Substring(4, 2), strMac.Substring(6, 2), strMac.Substring(8, 2), strMac.Substring(10, 2), strMac.Substring(12, 2), strMac.Substring(14, 2));
		}

		public static EUI64MAC Parse(string address)
		{
			return new EUI64MAC(address);
		}

		public static EUI64MAC Parse(UInt64 address)
		{
			return new EUI64MAC(address);
		}

		/// <summary>
		/// Any exception from Parse is caught, leaving address null and returning false.
		/// </summary>
		public static bool TryParse(string macString, out EUI64MAC address)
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

		public static bool TryParse(UInt64 macULong, out EUI64MAC address)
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
	}
}
