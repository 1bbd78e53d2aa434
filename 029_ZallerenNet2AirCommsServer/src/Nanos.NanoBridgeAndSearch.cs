#pragma warning disable CA1416
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Linq;

using Zalleren.Cryptography;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Language;
using Zalleren.Net2.OccurrenceController;
using Zalleren.Net2.Queues;
using Zalleren.Net2.Utils;

using Microsoft.Win32;
using log4net;

namespace Zalleren.Net2.AirCommsServer
{
	#region NANO MODULE
	/// <summary>
	/// Represents an instance of a class containing all Nano data
	/// This should be populated on CommsServer initialisation by scanning
	/// and adding all known Nanos to the collection.
	/// </summary>
	public sealed partial class Nanos : Dictionary<UInt64, INano>, INanos
	{
		/// <summary>
		/// Create our required Nano instance.
		/// </summary>
		private partial class Nano : INano
		{
			#region Public Properties / Methods 
			/// <summary>
			/// Method for determining if an alternative bridge is stronger than our currently bound bridge location.
			/// </summary>
			/// <param name="bridgeWealthThreshold"></param>
			/// <param name="currentBridge"></param>
			/// <param name="averageLqi"></param>
			/// <param name="bridgeKey"></param>
			/// <returns>true if we are swapping our bridge</returns>
			private bool SwapBridgeIfStronger(uint bridgeWealthThreshold, ulong currentBridge, Dictionary<ulong, byte> averageLqi, ulong bridgeKey)
			{
				SqlParameter[] parameters = null;
				// A current bridge whose averaged LQI is at or above the threshold is kept
				// outright, and no alternative is considered.
				if(averageLqi.ContainsKey(currentBridge) && averageLqi[currentBridge] >= NanoDefaults.StrongerBridgeCheckThreshold)
				{
					// When the device reports from the same bridge it was asked to leave, the
					// earlier rebind did not take effect, so the stale request is cleared.
					if (currentBridge == bridgeKey && currentBridge == _pendingRebindSourceBridge)
					{
						// bridge is as strong as our current bridge. this device failed to rebind to a better one
						// delete our pending record
						DeletePendingRebindRequest(this.Eui64Mac.SerialNumber);
						_pendingRebindSourceBridge = 0;
						_logger.InfoFormat("Pending rebind request removed since bridge is as strong as our current bridge for {0}", this.Eui64Mac.SerialNumber);

					}
					return false; // keep current bridge
				} 
				else
				{
					if (currentBridge != bridgeKey)
					{
						// Counts the devices already bound to the candidate bridge, so that a
						// bridge above the wealth threshold is not loaded further.
						uint devicesBoundToDestinationBridge =
							Convert.ToUInt32(
								Nanos.Instance.Count(nn => nn.Value.ActualBoundBridge == bridgeKey));

						if (_recentSignalStrengths.ContainsKey(bridgeKey))
						{
							byte newBridgeStrength = averageLqi[bridgeKey];
							// The candidate must beat a percentage of the current bridge's
							// strength. With a current LQI of 200 and a deficit threshold of 90,
							// the threshold is 200*90/100 = 180. When the current bridge has no
							// reading, the threshold is 0, so any reading wins.
							int threshold =
								(averageLqi.ContainsKey(currentBridge) //comparison condition
								? averageLqi[currentBridge] * NanoDefaults.CurrentBridgeDeficitThreshold / 100 // if
								: 0); // else

							uint currentBridgeSerialNo = EUI64MAC.MacAddressToSerialNumber(bridgeKey);
							// A bridge that is not connected cannot carry the rebind command, so
							// it is never chosen.
							if(AirChannels.Instance.ContainsKey(bridgeKey) && !AirChannels.Instance[bridgeKey].IsConnected)
							{
								_logger.WarnFormat("that bridge {0} is not connected forget about it", currentBridgeSerialNo);
								return false;
							}

							// The new bridge is deemed OK, but is it stronger than our current one?
							if (newBridgeStrength > threshold && devicesBoundToDestinationBridge <= bridgeWealthThreshold)
							{
								_logger.InfoFormat("Nano {0} is available on bridge {1} but not as strong as current bridge {2} (which has signal strength {3}, comparison result {4}), requesting Reinstate - scaled signal strength {5} on bridge {6}", 
									this.Eui64Mac.SerialNumber,
									EUI64MAC.MacAddressToSerialNumber(currentBridge),
									EUI64MAC.AddressToFormattedValue(currentBridge),
									currentBridgeSerialNo,
									EUI64MAC.AddressToFormattedValue(bridgeKey)
									);

								// replace any earlier request by a record in the nano change bridge table,
								// so at most one device would be rebinding at a time.
								DeletePendingRebindRequest(this.Eui64Mac.SerialNumber);

								parameters = new SqlParameter[]
								{
									new SqlParameter("nano", System.Data.SqlDbType.Int){ Value = (int)Eui64Mac.SerialNumber },
									new SqlParameter("newbridge", System.Data.SqlDbType.Int){ Value = (int)EUI64MAC.MacAddressToSerialNumber(bridgeKey) }
								};
								DataProvider.ExecuteNonQuery("SP_AIR_ADD_TO_NANO_CHANGE_BRIDGE", parameters);
								// The source bridge is recorded so that a later report from the
								// same bridge can show that this rebind failed.
								_pendingRebindSourceBridge = currentBridge;

								return true;
							}
						}

						return false;
					}
					else
					{
						_logger.InfoFormat("Nano {0} is available on bridge {1} - Bridges are the same, no change", this.Eui64Mac.SerialNumber,
							EUI64MAC.MacAddressToSerialNumber(currentBridge),
							EUI64MAC.AddressToFormattedValue(currentBridge));
					}
				}
				return false;
			}

			/// <summary>
			/// Determine whether a stronger Bridge than our current one is available. Write results to the database
			/// </summary>
			public void ProcessBss(byte newSignalStrength, UInt64 bridgeAddress)
			{
				// BSS reports can arrive concurrently, and the lock keeps the round flag and the
				// table consistent.
				lock (_rebindLock)
				{
					if (_processingBss == false)
					{
						_processingBss = true;
						// Each BSS round starts a fresh table. Only the first reading per bridge
						// in a round is kept, and repeats are ignored.
						_recentSignalStrengths = new Dictionary<ulong, Byte>();
						_lastHeartbeat = DateTime.Now;
					}

					if(!_recentSignalStrengths.ContainsKey(bridgeAddress))
					{
						_recentSignalStrengths.Add(bridgeAddress, newSignalStrength);
					}
				}
			}

			private bool ChangeBridge(ulong newBridgeAddress, bool rescan, bool forceUpdate)
			{
				// A zero address with neither rescan nor force sends nothing and reports success.
				if (newBridgeAddress > 0 || rescan || forceUpdate)
				{
					_logger.InfoFormat("Change Bridge - Changing Bridge to {0}", EUI64MAC.AddressToFormattedValue(newBridgeAddress));

					// Payload layout: device MAC (8 bytes, little-endian), 8 zero bytes, new
					// bridge MAC (8 bytes, little-endian), system ID (16 bytes), then 2 mode
					// bytes.
					byte[] changeBridgeCommandPayload = new byte[42];
					for (int i = 0; i < 8; i++)
					{
						changeBridgeCommandPayload[i] = (byte)((this._eui64Mac.Value >> (8 * i)) & 0x000000000000ff);
						changeBridgeCommandPayload[i + 8] = 0x00;
						changeBridgeCommandPayload[i + 16] = (byte)((newBridgeAddress >> (8 * i)) & 0x000000000000ff);
						changeBridgeCommandPayload[i + 24] = this._systemId[i];
						changeBridgeCommandPayload[i + 32] = this._systemId[i + 8];
					}

					// 0xFFFF in the last two bytes asks for a rescan. 0x0001 asks for a normal
					// bridge change.
					if (rescan)
					{
						changeBridgeCommandPayload[40] = 0xFF;
						changeBridgeCommandPayload[41] = 0xFF;
					} 
					else
					{
						changeBridgeCommandPayload[40] = 0x00;
						changeBridgeCommandPayload[41] = 0x01;
					}

					// The command goes through the target bridge's channel. The channel is
					// switched only when the send succeeds.
					bool result = this.SendCommand(Commands.ChangeBridge, changeBridgeCommandPayload, AirChannels.Instance[newBridgeAddress]);

					if (result) 
					{
						_logger.InfoFormat("Change Bridge - Successful Change Bridge for {0} on {1}", this.Eui64Mac.SerialNumber, EUI64MAC.AddressToFormattedValue(newBridgeAddress));
						UsingAirChannel = AirChannels.Instance[newBridgeAddress];
					} 
					else
					{
						_logger.ErrorFormat("Change Bridge - UNSuccessful Change Bridge for {0} on {1}", 
							this.Eui64Mac.SerialNumber, EUI64MAC.AddressToFormattedValue(newBridgeAddress));
					}

					return result;
				}

				_logger.InfoFormat("AlreadyRegistered - Bridge address is {0}", this.Eui64Mac.SerialNumber, EUI64MAC.AddressToFormattedValue(newBridgeAddress));

				return true;
			}

			/// <summary>
			/// Delete a pending rebind request for a given nano from the database.
			/// </summary>
			/// <param name="serialNo">The nano serial number</param>
			private static void DeletePendingRebindRequest(uint serialNo)
			{
				SqlParameter[] parameters = new SqlParameter[]
				{
					new SqlParameter("nano", System.Data.SqlDbType.Int){ Value = Convert.ToInt32(serialNo) }
				};

				DataProvider.ExecuteNonQuery("SP_AIR_DELETE_NANO_CHANGE_BRIDGE", parameters);
			}

			/// <summary>
			/// Set the Alarm configuration for this Nano.
			/// </summary>
			public bool SetAlarmConfig(bool createNewSession, bool doorForced, bool doorLeftOpen, bool tamper, bool psu)
			{
				var readAlarmConfigSuccess = false;

				try
				{
					if (createNewSession)
					{
						StartSession();
					}

					readAlarmConfigSuccess = SetAlarmConfig(doorForced, doorLeftOpen, tamper, psu);
				}
				catch (Exception e)
				{
					_logger.Error("SetAlarmConfig encountered an exception", e);
				}
				finally
				{
					// The session is ended only when this call opened it, and the helper gets the
					// result by reference so it can use or change it.
					EndOrInvalidateSession(createNewSession, ref readAlarmConfigSuccess);
				}

				return readAlarmConfigSuccess;
			}

			/// <summary>
			/// Set the Alarm configuration for this Nano.
			/// </summary>
			public bool SetAlarmConfig(bool doorForced, bool doorLeftOpen, bool tamper, bool psu)
			{
				_logger.Info("Setting Alarm configuration in Nano EEPROM");

				AlarmEnableRecord alarmsRecord = new AlarmEnableRecord();

				alarmsRecord.DoorForcedAlarmEnable = (byte)(doorForced ? 1 : 0);
				alarmsRecord.DoorLeftOpenEnable = (byte)(doorLeftOpen ? 1 : 0);
				alarmsRecord.PsuAlarmEnable = (byte)(psu ? 1 : 0);
				alarmsRecord.TamperAlarmEnable = (byte)(tamper ? 1 : 0);

				return _eeprom.Write((UInt32)0x0057, alarmsRecord.ToByteArray());
			}

			/// <summary>
			/// Get the Alarm configuration for this Nano.
			/// </summary>
			public bool GetAlarmConfig(ref AlarmEnableRecord alarms)
			{
				byte[] baAlarmsData = null;

				_logger.Info("Reading Nano EEPROM for alarm configuration");

				// Alarm enables take 4 bytes at address 0x0057. Any other length is treated as a
				// failed read and leaves the caller's record untouched.
				baAlarmsData = _eeprom.Read((UInt32)0x0057, 0x0004);

				if (baAlarmsData.Length.Equals(0x0004))
				{
					alarms = new AlarmEnableRecord();

					alarms.SetFromByteArray(baAlarmsData);

					return true;
				}

				_logger.ErrorFormat("GetAlarmConfig - Failed to return correct values for device {0} as length == {1}, not 0x09", this.Eui64Mac.SerialNumber, baAlarmsData.Length, 0x0004);
				return false;
			}

			/// <summary>
			/// Search for a card entry in the user map.
			/// </summary>
			/// <param name="sconf"></param>
			/// <param name="hashStart"></param>
			/// <param name="compareData"></param>
			/// <returns></returns>
			private bool SearchEntry(SearchConfig sconf, UInt32 hashStart, IRecord compareData)
			{
				UInt32 foundStart;

				sconf.CmpBuffer = compareData.ToByteArray();

				if (compareData.Type == RecordType.BRIDGEDETAILS)
				{
					foundStart = hashStart & 0x0007FFFF;
				}
				else
				{
					foundStart = sconf.GetHashAddress((UInt16)hashStart) & 0x0007FFFF;
				}

				// The 0x0007FFFF mask keeps the low 19 bits of a link, and an all-ones link marks
				// the end of a chain, so the walk stops once it reads a terminating link.
				while ((foundStart & 0x0007FFFF) != 0x0007FFFF)
				{
					sconf.DataRead = _flash.Read(foundStart & 0x0007FFFF, sconf.EntrySize);

					if (sconf.DataRead.Length.Equals(sconf.EntrySize))
					{
						// Entries whose fourth byte is zero are skipped. Their first bytes still
						// supply the next link, so the rest of the chain stays reachable.
						if (sconf.DataRead[3] != 0x00)
						{
							if (sconf.Compare(sconf.KeySize))
							{
								sconf.FoundAddress = foundStart & 0x0007FFFF;
								_logger.Debug("Key found");
								return true;
							}
						}
						// The first bytes of each entry hold the address of the next entry in the
						// same hash chain.
						foundStart = ConvertUtil.ToUInt32(sconf.DataRead, 0);
					}
					else
					{
						_logger.ErrorFormat("Flash read failure for device {0}", this.Eui64Mac.SerialNumber, sconf.DataRead.Length, sconf.EntrySize);
						return false;
					}
				}

				_logger.Debug("Key Not Found");

				return false;
			}

			/// <summary>
			/// Add a card entry to the user map/
			/// </summary>
			/// <param name="sconf"></param>
			/// <param name="hashStart"></param>
			/// <param name="compareData"></param>
			/// <returns></returns>
			private bool AddEntry(SearchConfig sconf, UInt32 hashStart, IRecord compareData)
			{
				UInt32 foundStart, newStart;
				_logger.DebugFormat("Adding entry to Map with hash {0}", hashStart);

				if (SearchEntry(sconf, hashStart, compareData))
				{
					//if the record already exists, check if any data is changed, if not, then return. 
					_logger.Debug("Entry already exists, checking if data is unchanged");
					if (NoDataChanges(sconf, compareData.ToByteArray()))
					{
						_logger.Debug("No data changed, returning");
						return true;
					}

					if (UpdatePossible(sconf, compareData.ToByteArray()))
					{
						_logger.Debug("Same size record, update in place");

						// Yes - save existing link information to updated data
						Byte[] cardData = compareData.ToByteArray();

						// The first three bytes are the chain link. Copying them from the stored
						// entry keeps the updated record linked to its successor instead of
						// cutting the chain.
						Array.Copy(sconf.DataRead, cardData, 3);

						compareData.SetFromByteArray(cardData);

						// If the copied link equals the record's own address, the record would
						// point at itself and a later search would loop forever, so the write is
						// refused.
						if (sconf.FoundAddress != (ConvertUtil.ToUInt32(compareData.ToByteArray(), 0) & 0x0007FFFF))
						{
							if (!_flash.Write(sconf.FoundAddress, compareData.ToByteArray()))
							{
								_logger.ErrorFormat("Error writing update to EEPROM at 0x{0:X} for device {1}", sconf.FoundAddress, this.Eui64Mac.SerialNumber);
								return false;
							}
							_logger.Debug("Updated in place");
							return true;
						}

						_logger.ErrorFormat("Record for device {0} links to itself, cannot update in place", this.Eui64Mac.SerialNumber);
						return false;
					}
					else
					{
						// No - then delete existing record and go for a fresh add 
						_logger.Debug("Updating requires different size record, delete current record and update entry to the end of database");

						// Once the old entry is removed, execution falls through to the normal add
						// path, so the replacement goes at the heap end with a new hash link.
						DeleteEntry(sconf, hashStart, compareData);
					}
				}

				sconf.CmpBuffer = compareData.ToByteArray();

				if (compareData.Type == RecordType.BRIDGEDETAILS)
				{
					// Bridge details use the hash value itself as the chain start. NewHashAddress
					// is set to the terminator so that the later link update writes to the tail
					// found by the walk.
					sconf.NewHashAddress = 0x0007FFFF;
					foundStart = hashStart & 0x0007FFFF;
					_logger.DebugFormat("hashtableentry is {0:X}, scanning for empty bucket current end is {1:X}", sconf.NewHashAddress, foundStart);
				}
				else
				{
					foundStart = sconf.GetHashAddress((UInt16)hashStart) & 0x0007FFFF;
				}

				// The walk stops at the last entry in the chain, whose link is the terminator, so
				// that entry's link can be pointed at the new record.
				while ((foundStart & 0x0007FFFF) != 0x0007FFFF)
				{
					_logger.DebugFormat("foundStart = {0}", foundStart);
					if (foundStart >= 0xE000)
					{
						// Something wrong, found start is beyond end of the EEPROM
						_logger.ErrorFormat("ERROR! Found Start = 0x{0:X} This needs fixing - Device is {1}", foundStart, this.Eui64Mac.SerialNumber);
					}
					sconf.DataRead = _flash.Read(foundStart, sconf.EntrySize);

					if (sconf.DataRead.Length != sconf.EntrySize)
					{
						_logger.ErrorFormat("Failed to read from EEPROM for device {0}, data.Length = {1}, expected {2}", this.Eui64Mac.SerialNumber, sconf.DataRead.Length, sconf.EntrySize);
						return false;
					}

					UInt32 newFoundStart = ConvertUtil.ToUInt32(sconf.DataRead, 0) & 0x0007FFFF;

					if (newFoundStart == 0x0007FFFF)
					{
						_logger.Debug("Found last match of root with hash");
						break;
					}
					foundStart = newFoundStart;
				}

				_logger.DebugFormat("Adding at Map offset {0}", _flash.ImageHeapPointer);

				// Records are only appended. The heap pointer moves past the new record before the
				// write, so it has already moved even if the write fails.
				newStart = _flash.ImageHeapPointer;
				_flash.ImageHeapPointer += (UInt32)compareData.ToByteArray().Length;

				// 0xE000 is the end of usable space. When an append would cross it, the session is
				// invalidated and a reinstate is requested, so nothing is written past it.
				if ((_flash.ImageHeapPointer & 0x0007FFFF) > 0xE000)
				{
					_logger.WarnFormat("User database full for Nano {0} - requesting cold start for current records", this.Eui64Mac.SerialNumber);

					// The error is cleared because a full database is a capacity condition, not a
					// comms failure.
					_airChannel.LastError = LAST_COMMS_ERROR_TYPE.NONE;

					_flash.InvalidateSession();

					RequestReinstate();

					return false;
				}

				_logger.Debug("Writing record to Map");
				if (_flash.Write(newStart, compareData.ToByteArray()))
				{
					if (sconf.NewHashAddress != 0x0007FFFF)
					{
						foundStart = sconf.NewHashAddress;
					}

					// Bridge details with a hash of 0xFFFFFFFF have no chain to join, so no link
					// is written for them.
					if (compareData.Type != RecordType.BRIDGEDETAILS || hashStart != 0xFFFFFFFF)
					{
						// If the record's own first link already equals its new address, pointing
						// the tail at it would make a cycle.
						if (newStart == (ConvertUtil.ToUInt32(compareData.ToByteArray(), 0) & 0x0007FFFF))
						{
							_logger.Error("Cannot update hash pointer to the beginning of the record - Error with Record");
							return false;
						}
						else
						{
							_logger.Debug("Updating hash pointer");
							// The tail link is written only after the record itself has been
							// written successfully, so a chain never points at an unwritten
							// record.
							if (_flash.Write(foundStart, ConvertUtil.Uint24ToByteArray(newStart)) == false)
							{
								_logger.ErrorFormat("Failed to update hash List at 0x{0:X} for device {1}", foundStart, this.Eui64Mac.SerialNumber);
								return false;
							}
						}
					}

					_logger.Debug("Added");
					return true;
				}
				else
				{
					_logger.ErrorFormat("Failed to write to EEPROM at 0x{0:X} for device {1}", newStart, this.Eui64Mac.SerialNumber);
				}

				return false;
			}

			/// <summary>
			/// Obtain the 'Wakeup Interval' value (minutes) to use when scheduling wakeup intervals for devices.
			/// This value is held in the registry and read from there.
			/// </summary>
			/// <returns></returns>
			public static UInt16 GetScheduledWakeIntervalFromRegistry()
			{
				const UInt16 defaultWakeupIntervalValue = 5; // Wake-Up Interval (check) default value (minutes)

				UInt16 readValue = defaultWakeupIntervalValue;

				RegistryKey commServerKey = null;

				// Load our registry hive for reading any configured data values
				commServerKey = Registry.LocalMachine.OpenSubKey(RegistryFunctions.GetRegistryKey("CommsServerKey"));

				if (commServerKey != null)
				{
					_logger.Info("Reading registry for scheduled 'Wakeup Interval' value");
					try
					{
						// When the value is missing, the current default is passed as the
						// fallback, so it parses back to 5.
						readValue = UInt16.Parse(commServerKey.GetValue("WakeupInterval", readValue.ToString()).ToString());
					}
					catch (Exception e)
					{
						_logger.ErrorFormat("Failed to fetch scheduled 'Wakeup Interval' value from registry - using {0} default", readValue);
						_logger.Error(e);
					}
				}

				// Values outside 2 to 5 minutes, including parse failures that left the default,
				// fall back to 5.
				if ((readValue < 2) || (readValue > defaultWakeupIntervalValue))
				{
					_logger.ErrorFormat("Invalid 'Wakeup Interval' value {0} presented, using default {1} value", readValue, defaultWakeupIntervalValue);
					readValue = defaultWakeupIntervalValue;
				}

				return readValue;
			}
			#endregion
		}
	}
	#endregion
}
#pragma warning restore CA1416
