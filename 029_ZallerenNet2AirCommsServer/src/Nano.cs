using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System.Data.SqlClient;
using log4net;
using log4net.Config;
using System.Data;
using System.Globalization;

namespace Zalleren.Net2.AirCommsServer
{
	/// <summary>
	/// Dictionary of Nanos
	/// </summary>
	sealed public partial class Nanos : Dictionary<UInt64, INano>, INanos
	{
		private partial class Nano : INano
		{
			public static DeviceConfigRecord.DecodeType DeriveDecodeType(DeviceConfigRecord cfg)
			{
				//Get the field config values from the memory store
				byte readerType = cfg._readerType;
				// Reader types other than 3 and 5 are always decoded natively.
				if (readerType != 3 && readerType != 5)
				{
					return DeviceConfigRecord.DecodeType.Native;
				}

				// For reader types 3 and 5, card formats 5 and 8 give raw data and every other
				// format gives NineHex.
				if (cfg._cardFormat == 5 || cfg._cardFormat == 8)
				{
					return DeviceConfigRecord.DecodeType.RawData;
				}

				return DeviceConfigRecord.DecodeType.NineHex;
			}

			/// <summary>
			/// Set the Custom Wiegand Configuration for a specified Format
			/// </summary>
			/// <param name="createNewSession">Indicates true if a new session is to be created false if one exists</param>
			/// <param name="cardFormatId">The id of the CardFormat for which we require the rules</param>
			/// <returns>Success | Failure</returns>
			public bool SetCustomWiegandConfig(bool createNewSession, int cardFormatId)
			{
				bool success = false;
				// Exceptions are logged and not rethrown. In that case the method returns false.
				try
				{
					if (createNewSession) { StartSession(); }

					success = SetCustomWiegandConfig(cardFormatId);
				}
				catch (Exception ex)
				{
					_logger.Error("Problem occurred in SetCustomWiegandConfig", ex);
				}
				finally
				{
					// This runs even after an exception, so a session opened here is always closed
					// or invalidated.
					EndOrInvalidateSession(createNewSession, ref success);
				}

				return success;
			}

			private bool SetCustomWiegandConfig(int cardFormatId)
			{
				string[] rules = GetCustomWiegandRules(cardFormatId);

				// The layout is a length byte followed by 5 rules of 21 bytes each, so j ends at
				// 106. Bytes 106 to 127 stay zero.
				byte[] data = new byte[0x80];
				// Only the length of the first rule is stored. The other rules are marked by their
				// 0xFF padding.
				data[0] = (byte)rules[0].Length;
				int j = 1;

				for (int i = 0; i < rules.Length; i++)
				{
					// An empty rule still writes all 21 of its bytes as 0xFF, because the length
					// check below is true for every k.
					string ruleData = rules[i].Length > 0 ? StringFunctions.StringToASCIIEncoded(rules[i]) : "32";

					for (int k = 0; k < 21; k++)
					{

						if (k >= rules[i].Length)
						{
							data[j++] = 0xFF;
							continue;
						}

						// Each rule character takes two characters of the encoded string. A rule
						// longer than 21 characters is cut to 21, and shorter rules are padded
						// with 0xFF.
						data[j++] = Convert.ToByte(ruleData.Substring(k * 2, 2));
					}
				}

				_logger.Info("SetCustomWiegandConfig Used to modify CardFormat");

				return _eeprom.Write(0x165, data);
			}

			private static string[] GetCustomWiegandRules(int cardFormatId)
			{
				// pre-set the rules to emty strings in case the database returns less than 5 rules 
				string[] rules = new string[5] { "", "", "", "", "" };

				SqlParameter[] parameters = { new SqlParameter("@cardFormatid", SqlDbType.Int) { Value = cardFormatId } };

				DataSet ds = DataProvider.GetDataSet(@"select description 
													  from dbo.cardformatdetail with (nolock)
													  where cardformatid = @cardFormatid
													  order by sortorder asc",
													  parameters);

				// If no result table comes back, all five rules stay empty.
				if (ds.Tables.Count < 1)
				{
					return rules;
				}

				// get the results back in a maximum of 5 rules
				int len = Math.Min(rules.Length, ds.Tables[0].Rows.Count);

				for (int i = 0; i < len; i++)
				{
					DataRow row = ds.Tables[0].Rows[i];
					rules[i] = (string)row["description"];
				}

				return rules;
			}

			public bool SetDeviceConfig(bool createNewSession, DeviceConfigRecord config)
			{
				bool success = false;
				try
				{
					if (createNewSession) { StartSession(); }

					// call SetDeviceConfig to do the actual update
					success = SetDeviceConfig(config);
				}
				catch (Exception ex)
				{
					_logger.Error("Problem occurred in SetDeviceConfig", ex);
				}
				finally
				{
					EndOrInvalidateSession(createNewSession, ref success);
				}

				return success;
			}

			public bool SetDeviceConfig(DeviceConfigRecord config)
			{
				_logger.Info("SetDeviceConfig Used to modify application data");
				return _eeprom.Write(0x33, config.ToByteArray());
			}

			public bool GetDeviceConfig(ref DeviceConfigRecord config)
			{
				_logger.Info("GetDeviceConfig Used to read application data");

				config = new DeviceConfigRecord();

				byte[] cfgData = _eeprom.Read(0x33, 88);

				// Anything other than exactly 88 bytes is rejected. The config argument has
				// already been replaced with a new default record, even when this returns false.
				if (cfgData.Length == 88)
				{
					//Call SetFromByteArray in order to read bits and bobs out of the structure
					config.SetFromByteArray(cfgData);
				}
				else
				{
					_logger.ErrorFormat("Nano {0} had bad config structure  Length = {1} of {2}...setting it to an acceptable config structure!", Eui64Mac.SerialNumber, cfgData.Length, 88);
					return false;
				}

				return true;
			}

			/// <summary>
			/// Binds the Nano by sending a Bind command to the board ad getting an acknowledgement
			/// </summary>
			/// <returns>True | False</returns>
			public bool Bind() { return Bind(_airChannel); }

			/// <summary>
			/// Binds the Nano on the given AirChannel
			/// </summary>
			/// <param name="airChannel">AirChannel to perform the Bind</param>
			/// <returns>True | False</returns>
			public bool Bind(IAirChannel airChannel) { return Bind(airChannel, 4); }

			/// <summary>
			/// Binds the Nano by sending a Bind command to the board ad getting an acknowledgement
			/// matching extracted SerialNumber and MAC address
			/// </summary>
			/// <param name="airChannel">AirChannel to perform the Bind</param>
			/// <returns>True | False</returns>
			private bool Bind(IAirChannel airChannel, uint retrys)
			{
				if (airChannel.Eui64MacAddress == null)
				{
					_logger.InfoFormat("Nano {0} : MAC missing  (Connection attempt by a board with no wireless chip fitted)", Eui64Mac.SerialNumber);
					return false;
				}

				_logger.InfoFormat("Nano {0}: attempting to Bind with MAC-id =: {0} ({1})  to MAC-add = :{2} ({3})",
						   Eui64Mac.FormattedValue, Eui64Mac.SerialNumber, airChannel.Eui64MacAddress.FormattedValue, airChannel.Eui64MacAddress.SerialNumber);


				bool result;
				byte cnt = 0;

				do
				{
					// send the Bind command
					result = SendCommand(Commands.BIND, _systemId, airChannel);

					if (result)
					{
						_logger.InfoFormat("Nano {0}: Bind was successful with MAC-id= {0} ({1})  to MAC-add = :{2} ({3})",
						   Eui64Mac.FormattedValue, Eui64Mac.SerialNumber, airChannel.Eui64MacAddress.FormattedValue, airChannel.Eui64MacAddress.SerialNumber);

					}
					else
					{
						Thread.Sleep(1000 / 40);
					}

				}// while we got no response or the max attempts have been exceeded
				while ((result != true) && (cnt++ < retrys));

				// The bound flag always reflects the last attempt, so a failed rebind clears a
				// previous successful bind.
				_isBound = result;

				if (!_isBound)
				{
					_logger.ErrorFormat("Nano {0}: Bind failed to MAC-add = :{1} ({2})",
						   Eui64Mac.FormattedValue, airChannel.Eui64MacAddress.FormattedValue, airChannel.Eui64MacAddress.SerialNumber);
				}

				return result;
			}

			/// <summary>
			/// Set the encryption key for the nano
			/// </summary>
			/// <param name="key">encryption key</param>
			public void SetEncryptionKey(int key)
			{
				_encryptionKey = key;
			}

			/// <summary>
			/// Gets the nano's current encrption key
			/// </summary>
			public int EncryptionKey
			{
				get { return _encryptionKey; }
			}

			/// <summary>
			/// Flag Indicating if there are outstanding updates to be made for this device
			/// </summary>
			public bool AreUpdatesPending { private get; set; }

			public bool RequestReinstate()
			{
				bool returnValue = false;
				_logger.DebugFormat("{0} Calling RequestReinstate", _eui64Mac.SerialNumber);

				// Only the first call on this instance returns true. The flag is set even when
				// reinstating or pending skips the query, so later calls never run it.
				if (!_requestedReinstate)
				{
					// Transmission starts only if configuration changes exist for this unit and no
					// FIFO entry for it already has operation 29, so it is never queued twice.
					if (!_reinstating && !_reinstatePending)
					{
						// Check for reinstates pending
						DataProvider.ExecuteNonQuery(String.Format(CultureInfo.InvariantCulture, @"

IF EXISTS (SELECT Id
		   FROM dbo.NanoConfigurationChange WITH (NoLock)
		   WHERE NanoSerialNumber = {0}
		   )
BEGIN 
	IF NOT EXISTS (SELECT Id
				   FROM dbo.BoardComsFifo WITH (NoLock)
				   WHERE NanoSerialNumber= {0}
				        AND CurrentOperationId = 29)
	BEGIN
	    EXEC net2.dbo.spBeginConfigurationTransmission {0}
	END
END
",_eui64Mac.SerialNumber));
					}

					_requestedReinstate = true;

					returnValue = true;
					_logger.DebugFormat("{0} Calling RequestReinstate return true", _eui64Mac.SerialNumber);
				}

				return returnValue;
			}

			public void RequestUpdateTime()
			{
				_logger.DebugFormat("{0} Calling RequestUpdateTime {1}", _eui64Mac.SerialNumber, _eui64Mac.FormattedValue);

				// Once a reinstate has been requested, clock updates are no longer queued.
				if (!_requestedReinstate)
				{
					// Keeps at most one command 39 row per unit. An existing row is reset to
					// argument 0 instead of being duplicated.
					DataProvider.ExecuteNonQuery(String.Format(CultureInfo.InvariantCulture, @"if not exists (select 1 from dbo.boardcomsfifo where nanosn = {0} and commandid = 39)
																										insert into dbo.boardcomsfifo (nanosn, commandid, commandargs, clienttimestamp)
																										values ({0}, 39, 0, getdate())
																										else
																										update dbo.boardcomsfifo set commandargs = 0 where nanosn = {0} and commandid = 39", _eui64Mac.SerialNumber));
				}
			}

			public void DeleteEvents(byte size)
			{
				byte[] deleteData = new byte[6];

				// wait a moment
				Thread.Sleep(_rnd.Next(0, 25));

				_logger.InfoFormat("Deleting {0} events in nano", size);

				string sql = string.Format(CultureInfo.InvariantCulture, @"SELECT CONVERT(BIT,1) FROM dbo.BoardComsFifo WITH (NoLock) WHERE NanoSN = {0} AND CommandId = 39", _eui64Mac.SerialNumber);
				// The flag is set only when a row is found. The -1 passed in is the value used
				// when no row is found.
				AreUpdatesPending = DataProvider.ExecuteScalar(sql, -1) != -1;

				// Convert to byte array
				Array.Copy(ConvertUtil.ToByteArray((UInt32)0x32636638), deleteData, 4);

				deleteData[4] = size;
				deleteData[5] = (byte)(AreUpdatesPending ? 1 : 0);

				if (_airChannel.SendMessageCrc32(_macAddress, BOARD_CMD.RAMTP_OP_INFO, deleteData))
				{
					_logger.InfoFormat("Nano {0} deleted events", _eui64Mac.SerialNumber);
					return;
				}

				_logger.ErrorFormat("Nano {0} failed to delete events", _eui64Mac.SerialNumber);
			}

			public bool SwapNanoImage()
			{
				bool success = false;
				_logger.InfoFormat("Nano {0} Requested to swap Nano image banks", _eui64Mac.FormattedValue);

				if (_eeprom.SwapBanks())
				{
					_flash.DeleteImageTransferStatusFile();
					_eeprom.DeleteImageTransferStatusFile();
					_flash.SessionHeapPointer = UInt32.MinValue;
					// The flash heap restarts at 0, while the EEPROM heap restarts at 0x40.
					_eeprom.SessionHeapPointer = UInt32.MinValue + 0x40;

					success = true;
				}

				// Pending air channel events are cleared whether or not the bank swap succeeded.
				_airChannel.ClearEvents();

				_logger.InfoFormat("Nano {0} Requested to swap Nano image banks returned {1}", _eui64Mac.FormattedValue, success);

				return success;
			}

			public void DumpMemory()
			{
				_flash.DumpMemory();
				_eeprom.DumpMemory();
			}

			public bool VerifyImageMemory()
			{
				// The EEPROM image is checked only if the flash image passes.
				return _flash.VerifyImage() ? _eeprom.VerifyImage() : false;
			}

			public void FactoryResetImage()
			{
				_logger.InfoFormat("Nano {0} Requested to factory reset image", _eui64Mac.FormattedValue);

				// Marks the unit as reinstating, so RequestReinstate skips its database check
				// while the image is rebuilt.
				_reinstating = true;

				// Time slot records start at 0x4F and are 28 bytes each.
				UInt32 pos = UInt32.MinValue + 0x4f;

				_flash.CreateImage();

				_eeprom.CreateImage();

				TimeSlotRecord timeSlot = new TimeSlotRecord();

				AccessLevelRecord accessLevel = new AccessLevelRecord();

				// time zone setup
				timeSlot.START = (UInt16)0;
				timeSlot.End = (UInt16)1440;

				Array.Copy(ConvertUtil.ToByteArray(pos), 0, _flash.MemImage, 0x1c1, 4);

				timeSlot.Day = (UInt16)0;

				// Writes 8 linked records for days 0 to 7, each covering 0 to 1440 minutes. The
				// last record ends the chain with UInt32.MaxValue. Afterwards pos = 0x4F + 8*28 =
				// 303.
				while (timeSlot.Day < 8)
				{
					timeSlot.NextRecord = timeSlot.Day != 7 ? (UInt32)(pos + 28) : (UInt32)UInt32.MaxValue;

					Array.Copy(timeSlot.ToByteArray(), 0, _flash.MemImage, pos, 28);
					pos += 28;
					timeSlot.Day = (UInt16)(timeSlot.Day + 1);
				}

				// The second zone's chain starts where the first one ended.
				Array.Copy(ConvertUtil.ToByteArray(pos), 0, _flash.MemImage, 0x1c5, 4);

				timeSlot.START = (UInt16)480;
				timeSlot.End = (UInt16)1080;
				timeSlot.Day = (UInt16)2;

				// Writes 5 records for days 2 to 6, covering 480 to 1080 minutes. Afterwards pos =
				// 303 + 5*28 = 443, which becomes the flash heap pointer.
				while (timeSlot.Day < 7)
				{
					timeSlot.NextRecord = timeSlot.Day != 6 ? (UInt32)(pos + 28) : (UInt32)UInt32.MaxValue;

					Array.Copy(timeSlot.ToByteArray(), 0, _flash.MemImage, pos, 28);
					pos += 28;
					timeSlot.Day = (UInt16)(timeSlot.Day + 1);
				}

				_flash.ImageHeapPointer = pos;

				//eeprom setup
				accessLevel.TimeZoneIn = 1;
				accessLevel.TimeZoneOut = 1;

				// The access level at 0xC5 uses time zone 1 for both in and out, and the one at
				// 0xC9 uses zone 2.
				Array.Copy(accessLevel.ToByteArray(), 0, _eeprom.MemImage, 0xc5, 4);

				accessLevel.TimeZoneIn = 2;
				accessLevel.TimeZoneOut = 2;

				Array.Copy(accessLevel.ToByteArray(), 0, _eeprom.MemImage, 0xc9, 4);

				Array.Copy(_systemId, 0, _eeprom.MemImage, 0x5f, 13);

				// search patterns setup
				_codeSearch = new SearchConfig(ref _flash, 0x53, 28, 4);
				_userSearch = new SearchConfig(ref _flash, 0, 13, 4);
				_cardSearch = new SearchConfig(ref _flash, 0x20, 19, 4);
				_pinSearch = new SearchConfig(ref _flash, 0x52, 19, 3);
				_timeSlotSearch = new SearchConfig(ref _flash, 0x56, 28, 6);
				_accessLevelAlloc = new SearchConfig(ref _flash, 0, 6, 2);
			}

			public void StartCopyImageSession()
			{
				// The pending flag is set before the sessions start, so it stays set even if this
				// method throws.
				_reinstatePending = true;
				// Both sessions are attempted before either result is checked.
				bool flashSuccess = _flash.STARTSession(true);
				bool eepromSuccess = _eeprom.STARTSession(true);

				_logger.InfoFormat("Nano {0} StartCopyImageSession(flashSuccess = {1}, eeepromSuccess = {2})", _eui64Mac.FormattedValue, flashSuccess, eepromSuccess);

				if (!flashSuccess || !eepromSuccess)
				{
					throw new Exception("Failed to start image session");
				}
			}
		}
	}
}
