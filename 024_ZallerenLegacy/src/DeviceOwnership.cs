/*
 * Exposes Net2Encryption's Rijndael calls to COM. Encryption appends an eight-character hex CRC32
 * of the ciphertext's ASCII bytes, while decryption hands its input to Net2Encryption unchanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Zalleren.Net2.Utils;

namespace Zalleren.Legacy
{
	/// <summary>
	/// Concrete implementation of <see cref="IDeviceOwnership" />
	/// </summary>
	[ComVisible( true )]
	[ProgId( "Zalleren.Legacy.DeviceOwnership" )]
	[Description( "Device ownership interface" )]
	[ClassInterface( ClassInterfaceType.None )]
	[Guid( "36FA2EE7-1615-4602-876F-316239907F7D" )]
	public class DeviceOwnership : IDeviceOwnership
	{
		public string RijndaelEncrypt( string plain )
		{
			var encrypted = Net2Encryption.RijndaelEncrypt( plain );
			return encrypted + CalculateCrc32( Encoding.ASCII.GetBytes( encrypted ) ); 
		}

		public string RijndaelDecrypt( string encrypted )
		{
			return Net2Encryption.RijndaelDecrypt( encrypted );
		}

		private string CalculateCrc32( byte[] target )
		{
			var bytes = new byte[4];
			var crc = Crc32.GetCrc32( target );
			uint mask = 0xFF;
			int i = 0;
			for ( i = 0; i < bytes.Length; i += 1 )
			{
				uint byteValue = crc & mask;
				// Shifting the masked byte back down keeps it within 0 to 255, so Convert.ToByte
				// accepts it.
				byteValue = byteValue >> ( 8 * i );
				bytes[i] = Convert.ToByte( byteValue );
				//move to the next byte
				mask = mask << 8;
			}
			// The hex runs least significant byte first, so 0x12345678 becomes "78563412".
			return String.Concat( bytes.Select( b => b.ToString( "X2" ) ).ToArray() );
		}
	}
}
