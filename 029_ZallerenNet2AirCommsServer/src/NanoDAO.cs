/*
 * Reads and writes nano device state held in SQL Server. Event rows go through PersistentSQLQueue,
 * while status updates and lookups go straight through DataProvider, mostly as SQL text built with
 * invariant-culture formatting and keyed by combined_serial_number. GetNanosFromDatabase loads
 * [System data] rows into an INanos collection. CurrentReaderOperatingMode opens its own
 * connection to call a stored routine that returns its result through an output parameter. The
 * class keeps no state beyond its logger.
 */
using log4net;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Queues;
using Zalleren.Net2.Utils;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Zalleren.Net2.AirCommsServer
{
	internal static class NanoDAO
	{
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		/// <summary>
		/// The standard "s" specifier gives the sortable yyyy-MM-ddTHH:mm:ss pattern, so the date
		/// text does not depend on the server's culture.
		/// </summary>
		private const string SafeEventDatetimeFormat = "s";

		/// <summary>
		/// Write raw event - note apart from the added datetime format and the backdoor user override, any change
		/// to behaviour here could break compatibility with non-Nano Console systems
		/// </summary>
		internal static void WriteNanoEventToDb(Net2Event net2Event)
		{
			//note nano overrides a controller side default card (0) with a reserved nano backdoor card number
			int cardNumber = (net2Event.CardNumber != 0) ? 0 : -1;
			// Eight values in this order: quoted date, event type, subtype, address, sub-address,
			// card number, derived card value and getDate(). A card of 0 gives a derived value of
			// -1, and any other card gives 0. getDate() goes in as text, so the database supplies
			// its own current time.
			const string sql = "'{0}', {1}, {2}, {3}, {4}, {5}, {6}, {7}";
			string sqlString = string.Format(CultureInfo.InvariantCulture, sql, net2Event.EventDateTime.ToString(SafeEventDatetimeFormat, CultureInfo.InvariantCulture), (int)net2Event.EventType, (int)net2Event.EventSubType, net2Event.Addrs, net2Event.SubAddrs, net2Event.CardNumber, cardNumber, "getDate()");
			// The string is handed to the queue instead of being executed inline;
			// PersistentSQLQueue runs it later.
			PersistentSQLQueue.Instance.EnqueueExecuteNonQuery(sqlString);
		}

		/// <summary>
		/// Passes the maximum sleep time to a stored procedure; the rule that decides which nanos
		/// count as offline lives in that procedure.
		/// </summary>
		internal static void MarkNanosOfflineInDatabase(uint easyproxMaxSleepTime)
		{
			var parms = new SqlParameter[]
			{
				new SqlParameter("@easyproxMaxSleepTime", SqlDbType.Int) {Value = easyproxMaxSleepTime},
			};
			DataProvider.ExecuteNonQuery("net2nano.NANO_V2_MarkOfflineNanosOnStartup", parms);
		}

		internal static void GetNanosFromDatabase(INanos nanos)
		{
			var nanoList = new StringBuilder();
			using (var connection = new SqlConnection(DataProvider.ConnectionString))
			{
				connection.Open();

				using (var cmd = new SqlCommand("SELECT mac, dev_address, linkQ, type, battery_low, last_comms, combined_serial_number FROM [System data]", connection))
				{
					using (var reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							// The mac column is read as int and reinterpreted as uint, so negative
							// stored values map into the upper half of the range, e.g. -1 becomes
							// 4294967295.
							var mac = new EUI64MAC { SerialNumber = (uint)(int)reader["mac"] };
							// A null or non-numeric combined_serial_number falls back to 0,
							// because DBNull gives an empty string that fails to parse.
							var nanoSerial = uint.TryParse(reader["combined_serial_number"].ToString(), out uint csn) ? csn : 0;

							var combinedSerial = EUI64MAC.AddressToFormattedValue(EUI64MAC.SerialNumberToMacAddress(nanoSerial));


							var nanoType = (DeviceType)(short)reader["type"];

							// Only the first row for each mac is added; later rows with the same
							// key are skipped, and entries already in nanos are never overwritten.
							if (nanos.ContainsKey(mac.Value) == false)
							{
								nanos.Add(mac, new EUI64MAC(combinedSerial), AirCommsServer.GetSiteId());
								// Easyprox takes battery_low as LowPowerMode, and Easylock has its
								// Type set. The AirElite and LightningMK3 types need nothing more.
								// Any other type is only appended to the list that is logged
								// below.
								switch (nanoType)
								{
									case DeviceType.Easyprox:
										nanos[mac.Value].LowPowerMode = (bool)reader["battery_low"];
										break;
									case DeviceType.Easylock:
										nanos[mac.Value].Type = nanoType;
										break;

									case DeviceType.AirElite_Wifi:
									case DeviceType.AirElite_Wireless:
									case DeviceType.LightningMK3:
										break;
									default:
										nanoList.Append(mac.SerialNumber + " ");
										break;
								}
							}
						}
					}
				}
			}


			_logger.InfoFormat("Nano network state retrieved from database: {0}", nanoList);
		}

		internal static void UpdateBatteryLevel(byte batteryLevel, uint serial)
		{
			DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, "UPDATE [System data] SET battery_low={0:X} WHERE combined_serial_number={1}", batteryLevel, serial));
		}

		internal static void UpdateEasyproxOffline(bool offline, uint serial, uint easyproxMaxAsleepMinutes)
		{
			var parms = new SqlParameter[]
			{
				new SqlParameter("@siteId", SqlDbType.Int) {Value = serial},
				new SqlParameter("@offline", SqlDbType.Bit) {Value = offline},
				new SqlParameter("@easyproxMaxSleepTime", SqlDbType.Int) {Value = easyproxMaxAsleepMinutes},
			};
			// The serial is bound to the @siteId parameter of the stored procedure.
			DataProvider.ExecuteNonQuery("[net2nano].[NANO_V2_UpdateEasyproxOffline]", parms);
		}

		internal static void UpdateFirmwareRequiredMode(uint serial, bool required)
		{
			if (required)
			{
				_logger.InfoFormat("Updating required firmware in [System data] for {0}, setting up pending upgrade", serial);
			}

			_logger.InfoFormat("Updating required firmware in [System data] for {0}, upgrade completed", serial, required);

			// The placeholders are swapped: {1} holds the flag and {0} the serial used in the
			// WHERE clause.
			DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, "UPDATE [System data] SET firmware_update_required={1} WHERE combined_serial_number={0}", serial, required));
		}

		internal static bool GetUpdateFirmwareRequiredMode(uint serial)
		{
			// Returns true only when the stored value is exactly 1; the -1 fallback passed to
			// ExecuteScalar compares false.
			return ((int)DataProvider.ExecuteScalar(string.Format(CultureInfo.InvariantCulture, "SELECT firmware_update_required FROM [System data] WHERE combined_serial_number={0}", serial), -1) == 1);
		}

		internal static void UpdateFirmwareUpdateMode(uint serial, FirmwareUpdateMode firmwareUpdateMode)
		{
			DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, "UPDATE [System data] SET firmware_update_mode={1} WHERE combined_serial_number={0}", serial, (int)firmwareUpdateMode));
			_logger.InfoFormat("Writing update mode into db firmware_update_mode={0},mode={1}", serial, (int)firmwareUpdateMode);
		}

		internal static FirmwareUpdateMode GetFirmwareUpdateModeFromDb(uint serial)
		{
			FirmwareUpdateMode firmwareUpdateMode = default(FirmwareUpdateMode);
			_logger.Info($"Getting firmware update mode from db");
			try
			{
				// The scalar int is cast straight to the enum, so the -1 fallback becomes an enum
				// value of -1. A failing read is caught below, and the method then returns the
				// enum's zero value.
				firmwareUpdateMode = (FirmwareUpdateMode)DataProvider.ExecuteScalar(string.Format(CultureInfo.InvariantCulture, "SELECT firmware_update_mode FROM [System data] WHERE combined_serial_number={0}", serial), -1);
			}
			catch (Exception e)
			{
				_logger.Error($"GetUpdateMode : The update modecould not be converted to state. ", e);
			}

			_logger.InfoFormat("Retrieving update mode from db as {0}", firmwareUpdateMode);
			return firmwareUpdateMode;
		}



		public static int CurrentReaderOperatingMode(int addr, int subaddr, DateTime evtDate)
		{
			int operatingMode = default(int);
			string sql = "fnGetOperatingMode";

			using (SqlConnection con = new SqlConnection(DataProvider.ConnectionString))
			{
				con.Open();
				using (SqlCommand cmd = new SqlCommand(sql, con))
				{
					// fnGetOperatingMode is run as a stored procedure with three inputs and the
					// @iOpMode output.
					cmd.CommandType = System.Data.CommandType.StoredProcedure;

					// Parameters : Addr
					cmd.Parameters.Add(new SqlParameter("@iAddr", SqlDbType.Int) { Value = addr });
					// Parameters : SubAddr
					cmd.Parameters.Add(new SqlParameter("@iSubAddr", SqlDbType.Int) { Value = subaddr });
					// Parameters : Event Date
					cmd.Parameters.Add(new SqlParameter("@dEvtDate", SqlDbType.DateTime) { Value = evtDate });

					cmd.Parameters.Add(new SqlParameter("@iOpMode", SqlDbType.Int) { Direction = ParameterDirection.Output });

					SqlDataReader dr = cmd.ExecuteReader();
					// The output value is read after ExecuteReader has run; Convert.ToInt32 turns
					// a null value into 0.
					operatingMode = Convert.ToInt32(cmd.Parameters["@iOpMode"].Value);
					dr.Close();
					con.Close();
				}
			}

			return operatingMode;
		}
	}
}
