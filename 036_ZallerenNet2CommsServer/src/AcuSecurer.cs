/*
 * Sends a single UDP packet to a controller at a given address, built from this site's ID, which
 * is read once from the SystemData table and then cached. SecureAcu takes a lock and loads the ID
 * on first use. It then frames the encrypted ID text with a start byte and a hex checksum, sends
 * it to port 31500 and closes the socket. IsInCommissioningMode reads a registry flag on its own.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
	internal static class AcuSecurer
	{
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Every send reuses this buffer, so it is only touched under _siteLock.
		/// </summary>
		private static readonly StringBuilder _sb = new StringBuilder();
		private static Guid _siteId = Guid.Empty;
		private static readonly object _siteLock = new object();
		// Firmware version from which encrypted comms are supported (as FtdiComms: 5600 and above).
		internal const int FIRMWARE_FOR_ENCRYPTED_COMMS = 5600;

		internal static void SecureAcu(IPAddress remoteAddr)
		{
			lock (_siteLock)
			{
				//get site id from database
				if (_siteId == Guid.Empty)
				{
					GetSiteIdFromDatabase();

					// If SystemData has no row, the ID stays empty and nothing is sent. The next
					// call tries the database again.
					if (_siteId == Guid.Empty)
					{
						return;
					}
				}

				var udpClient = new UdpClient();

				try
				{
					_sb.Length = 0;

					_sb.Append("Net2:");
					_sb.Append(Net2Encryption.RijndaelEncrypt(_siteId.ToString().ToUpperInvariant()));

					var buffer = Encoding.ASCII.GetBytes(_sb.ToString());
					var crc = CalculateCrc32(buffer);

					// The four bytes between the start byte and the text stay zero. The checksum
					// is always 8 characters, so the packet is the text length plus 13 bytes.
					var command = new byte[_sb.Length + 5 + crc.Length];

					//start byte
					command[0] = 0x55;

					//copy command string bytes
					Array.Copy(buffer, 0, command, 5, _sb.Length);

					//copy check sum bytes
					Array.Copy(Encoding.ASCII.GetBytes(crc), 0, command, _sb.Length + 5, crc.Length);

					//send packet
					var retVal = 0;
					udpClient.Connect(remoteAddr, 31500);

					retVal = udpClient.Send(command, command.Length);

					if (retVal != command.Length)
					{
						_logger.ErrorFormat("Failed to send to address '{0}'. Expected to send {1} bytes, but sent {2}.", command.Length, retVal);
					}

					//acus can controller on startup as well as configuration commands so let's not retry
					if (retVal == command.Length)
					{
						_logger.InfoFormat("Sent command to address '{0}'.", remoteAddr);
					}

					// The sleep is inside the lock, so sends from any thread are spaced at least a
					// second apart.
					Thread.Sleep(1000);
				}
				catch (Exception ex)
				{
					_logger.Error(ex);
				}
				finally
				{
					udpClient.Close();
				}
			}
		}

		internal static bool IsInCommissioningMode()
		{
			return RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(), "ACU Comissioning Mode");
		}

		private static void GetSiteIdFromDatabase()
		{
			try
			{
				var dt = DataProvider.GetDataSet("SELECT * FROM SystemData").CreateDataReader();

				string dbSiteId = null;
				if (dt.Read())
				{
					var ordSiteId = dt.GetOrdinal("SiteID");
					dbSiteId = dt.GetString(ordSiteId);
				}

				dt.Close();

				if (dbSiteId != null)
				{
					// A value that is not a GUID throws here and is logged, and the ID stays
					// empty.
					_siteId = new Guid(dbSiteId);
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		private static string CalculateCrc32(byte[] target)
		{
			var crc32 = Crc32.GetCrc32(target);

			uint mask = 0xAA;

			byte[] bytes = new byte[4];

			// Only indices 0 and 2 are set. For a CRC of 0xFFFFFFFF, the first pass masks with
			// 0xAA and gives 0xAA. The mask becomes 0x154, and the second pass gives 0x154 >> 2 =
			// 0x55, so the result is "AA005500".
			for (var i = 0; i < 4; i += 2)
			{
				var masked = Convert.ToUInt32(crc32 & mask);

				masked = masked >> (1 * i & 0x1F);

				mask = mask << 1;

				bytes[i] = Convert.ToByte(masked);
			}

			return string.Concat(bytes.Select(b => b.ToString("X2")).ToArray());
		}
	}
}
