/*
 * Handles the device-side work of a single Nano: deleting code, card and time-zone records from
 * its stored tables, reading public holidays from EEPROM, deciding whether it needs new firmware,
 * and choosing a bridge from recent signal strengths. Each delete builds a record, computes its
 * search key (a CRC hash or a time-zone number) and passes both to DeleteEntry. The public
 * overloads that take createNewSession wrap the work in StartSession and EndOrInvalidateSession.
 * FirmwareVersionCheck sets a checked flag when it completes, so later calls skip the check until
 * ClearFirmwareVersionCheckFlag resets it. CorrelateBssResponsesAndRebindIfRequired keeps a moving
 * history of per-bridge strengths and may rebind to a stronger bridge.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using log4net;
using Zalleren.Net2.AirCommsServer.Properties;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.OccurrenceController;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer
{
	public sealed partial class Nanos : Dictionary<ulong, INano>, INanos
	{
		private partial class Nano : INano
		{
			/// <summary>
			/// Deletes one code without opening a session of its own. The record's other two fields
			/// are zero and false because only its Code is used to build the search key.
			/// </summary>
			public bool DeleteCode(string code)
			{
				_logger.InfoFormat("Deleting code: {0}", code);
				CodeRecord[] records = new CodeRecord[1]
				{
					new CodeRecord(code, 0, false)
				};
				// The key is the 512-variant CRC32 of the record's Code, so the same code always
				// hashes to the same slot.
				return DeleteEntry(_codeSearch, Crc32.CalcCrc32_512(records[0].Code), records[0]);
			}

			/// <summary>
			/// If the inner delete throws, the exception is logged and the result stays false.
			/// EndOrInvalidateSession receives the result by ref, so it may change the value
			/// returned here.
			/// </summary>
			public bool DeleteCard(bool createNewSession, uint cardNumber)
			{
				bool result = false;
				try
				{
					if (createNewSession)
					{
						StartSession();
					}
					result = DeleteCard(cardNumber);
				}
				catch (Exception ex)
				{
					_logger.Error("DeleteCard error", ex);
				}
				finally
				{
					EndOrInvalidateSession(createNewSession, ref result);
				}
				return result;
			}

			private bool DeleteCard(uint cardNumber)
			{
				// Card numbers must fit in 16 bits, so 65536 and above are rejected before the
				// device is touched. For example, card 70000 returns false.
				if (cardNumber >= 65536)
				{
					_logger.Error("Card number too large");
					return false;
				}
				_logger.InfoFormat("Deleting card: {0}", cardNumber);
				CardRecord cardRecord = new CardRecord(cardNumber);
				// Card records are keyed by the 1024-variant CRC32 of the card's hex form, which
				// differs from the hash used for codes.
				return DeleteEntry(_cardSearch, Crc32.CalcCrc32_1024(cardRecord.CardAsHex), cardRecord);
			}

			public bool DeleteTimeZone(bool createNewSession, int tzone)
			{
				bool result = false;
				try
				{
					if (createNewSession)
					{
						StartSession();
					}
					result = DeleteTimeZone(tzone);
				}
				catch (Exception ex)
				{
					_logger.Error("DeleteTimeZone error", ex);
				}
				finally
				{
					EndOrInvalidateSession(createNewSession, ref result);
				}
				return result;
			}

			/// <summary>
			/// A time zone can own several time-slot records, so this repeats SearchEntry and
			/// DeleteEntry until no match is left or a delete fails. If nothing matches on the
			/// first search, it returns true.
			/// </summary>
			private bool DeleteTimeZone(int tzone)
			{
				bool result = true;
				_logger.InfoFormat("Deleting time zone: {0}", tzone);
				TimeSlotRecord value = new TimeSlotRecord(tzone, 0, 0, 0);
				// The key size must be set to 2 before the first search, because the time zone
				// number itself serves as the key.
				_timeSlotSearch.KeySize = 2;
				try
				{
					while (SearchEntry(_timeSlotSearch, value.TimeZone, value))
					{
						result = DeleteEntry(_timeSlotSearch, value.TimeZone, value);
						if (!result)
						{
							break;
						}
					}
				}
				catch (Exception ex)
				{
					// After an exception, the result is whatever the last delete returned, or true
					// if no delete ran.
					_logger.Error(ex);
				}
				return result;
			}

			/// <summary>
			/// Reads 16-bit values from EEPROM starting at offset 13, stepping 2 bytes each time.
			/// It stops at the first value equal to 5320, which is not stored. The array grows by
			/// one element per holiday, and the method returns true in every case.
			/// </summary>
			public bool GetPublicHolidays(ref ushort[] holidays)
			{
				holidays = new ushort[0];
				_logger.Info("Reading public holidays");
				uint address = 0u;
				ushort holiday;
				while ((holiday = _eeprom.GetShort(address + 13u)) != 5320)
				{
					Array.Resize(ref holidays, holidays.Length + 1);
					holidays[holidays.Length - 1] = holiday;
					address += 2u;
				}
				return true;
			}

			public bool ChangeBridge(ulong newBridgeAddress, bool rescan)
			{
				// Passes false as the third argument to the three-argument ChangeBridge overload.
				return ChangeBridge(newBridgeAddress, rescan, false);
			}

			public void ClearFirmwareVersionCheckFlag()
			{
				SetCheckedVersion(false);
			}

			/// <summary>
			/// Runs only when the version has not been checked yet and the air channel is
			/// connected. Otherwise it logs at debug level and returns the current flag.
			/// </summary>
			public bool FirmwareVersionCheck(out bool updateRequired)
			{
				updateRequired = false;
				if (!_checkedVersion && _airChannel.IsConnected)
				{
					_logger.InfoFormat("FirmwareVersionCheck-entered: checkedVersion: {0}, isConnected: {1}, SerialNumber: {2}", _checkedVersion, _airChannel.IsConnected, Eui64Mac.SerialNumber);
					if (!ReadFirmwareVersionAndType())
					{
						_logger.InfoFormat("FirmwareVersionCheck: {0} readFirmwareVersionAndType failed", Eui64Mac.SerialNumber);
						// On a failed read the flag stays false, so the check is tried again on
						// the next call.
						return _checkedVersion;
					}
					_logger.InfoFormat("FirmwareVersionCheck-readVersion: 0x{0}, mcu: 0x{1}", Eui64Mac.FormattedValue, _firmwareVersion);
					string firmwareFile = null;
					uint requiredVersion = 0u;
					DeviceType type = Type;
					switch (type)
					{
					case DeviceType.Reader:
						firmwareFile = Nanos.Instance.NanoFirmwareFile;
						requiredVersion = Nanos.Instance.NanoFirmwareVersion;
						break;
					case DeviceType.EasyproxReader:
						firmwareFile = Nanos.Instance.EasyProxNanoFirmwareFile;
						requiredVersion = Nanos.Instance.EasyProxNanoFirmwareVersion;
						break;
					case DeviceType.MifareEasyproxReader:
						firmwareFile = Nanos.Instance.EasyProxNanoMifareFirmwareFile;
						requiredVersion = Nanos.Instance.EasyProxNanoMifareFirmwareVersion;
						break;
					case DeviceType.EP2Reader:
						firmwareFile = Nanos.Instance.Easyprox2FirmwareFile;
						requiredVersion = Nanos.Instance.Easyprox2FirmwareVersion;
						break;
					case DeviceType.PaxLocReader:
						firmwareFile = Nanos.Instance.PaxLocFirmwareFile;
						// For a PaxLoc with a boot version below 2, the required version is set to
						// the version just read. A version mismatch then cannot trigger an update;
						// only the key test below can.
						if (_bootVersion < 2)
						{
							_logger.InfoFormat("{0} Is not a new paxlock set fw to REQUIRED_PAXLOCK_OLD_PAXLOCK_VERSION", Eui64Mac.FormattedValue, _bootVersion);
							requiredVersion = _firmwareVersion;
							break;
						}
						requiredVersion = Nanos.Instance.PaxLocFirmwareVersion;
						break;
					case DeviceType.PaxLocMfReader:
						firmwareFile = Nanos.Instance.PaxLocMifareFirmwareFile;
						requiredVersion = Nanos.Instance.PaxLocMifareFirmwareVersion;
						break;
					case DeviceType.PaxLocUsReader:
						firmwareFile = Nanos.Instance.PaxLocUsFirmwareFile;
						requiredVersion = Nanos.Instance.PaxLocUsFirmwareVersion;
						break;
					case DeviceType.PaxLocMk2DevReader:
						// For Mk2 device types whose ExType does not match, the file stays null
						// and the required version stays 0. A required version of 0 turns off the
						// version comparison below.
						if (ExType == ExDeviceType.PaxlocMk2Development)
						{
							firmwareFile = Nanos.Instance.PaxLocMk2DevFirmwareFile;
							requiredVersion = Nanos.Instance.PaxlocMk2DevFirmwareVersion;
						}
						break;
					case DeviceType.PaxLocMk2EuReader:
						switch (ExType)
						{
						case ExDeviceType.PaxlocMk2EU:
							firmwareFile = Nanos.Instance.PaxLocMk2EuFirmwareFile;
							requiredVersion = Nanos.Instance.PaxlocMk2EuFirmwareVersion;
							break;
						case ExDeviceType.PaxlocUnified:
							firmwareFile = Nanos.Instance.PaxLocUnifiedFirmwareFile;
							requiredVersion = Nanos.Instance.PaxlocUnifiedFirmwareVersion;
							break;
						case ExDeviceType.PaxlocUnifiedGen2:
							firmwareFile = Nanos.Instance.PaxLocUnifiedGen2FirmwareFile;
							requiredVersion = Nanos.Instance.PaxlocUnifiedGen2FirmwareVersion;
							break;
						}
						break;
					case DeviceType.PaxLocMk2UsReader:
						if (ExType == ExDeviceType.PaxlocMk2US)
						{
							firmwareFile = Nanos.Instance.PaxLocMk2UsFirmwareFile;
							requiredVersion = Nanos.Instance.PaxlocMk2UsFirmwareVersion;
						}
						break;
					case DeviceType.PaxLocMk2EuReaderX:
						if (ExType == ExDeviceType.PaxlocMk2EuX)
						{
							firmwareFile = Nanos.Instance.PaxLocMk2EuXFirmwareFile;
							requiredVersion = Nanos.Instance.PaxlocMk2EuXFirmwareVersion;
						}
						break;
					case DeviceType.PaxLocMk2UsReaderT:
						if (ExType == ExDeviceType.PaxlocMk2UsT)
						{
							firmwareFile = Nanos.Instance.PaxLocMk2UsTFirmwareFile;
							requiredVersion = Nanos.Instance.PaxlocMk2UsTFirmwareVersion;
						}
						break;
					default:
						_logger.ErrorFormat("Unrecognised Device type {0} can't set firmware", Type);
						break;
					}
					// An update is flagged when both versions are nonzero and differ, or when
					// EncryptionKey is not the last key, NumKeys - 1. Example: required 0x0105 and
					// read 0x0104 gives an update, while read 0 gives none unless the key test
					// fires. A null firmware file is written to the database as DBNull.
					if ((requiredVersion != _firmwareVersion && requiredVersion != 0 && _firmwareVersion != 0) || EncryptionKey != MessageClass.NumKeys - 1)
					{
						updateRequired = true;
						_logger.InfoFormat("{0} firmwareRequired: 0x{1} firmwareRead: 0x{2} firmwareFile {3} key {4}", Eui64Mac.FormattedValue, _firmwareVersion, requiredVersion, firmwareFile, EncryptionKey);
						DataProvider.ExecuteNonQuery(Queries.UPDATE_DEVICE_NEXT_FIRMWARE, new SqlParameter("@SerialNumber", (long)Eui64Mac.SerialNumber), new SqlParameter("@FirmwareFile", (object)firmwareFile ?? DBNull.Value));
					}
					// Unified and Unified Gen2 devices are stored under their extended type; all
					// other devices are stored under their base Type.
					SqlParameter[] parameters = new SqlParameter[2]
					{
						new SqlParameter("@serialNumber", SqlDbType.BigInt)
						{
							Value = Eui64Mac.SerialNumber
						},
						new SqlParameter("@deviceType", SqlDbType.SmallInt)
						{
							Value = ((_exType == ExDeviceType.PaxlocUnified || _exType == ExDeviceType.PaxlocUnifiedGen2) ? ((short)_exType) : ((short)_type))
						}
					};
					UpdateNanoInDb(parameters);
					UpdateFirmwareVersionInDb(_firmwareVersion);
					// The flag is set only after both database updates have run.
					SetCheckedVersion(true);
					return _checkedVersion;
				}
				_logger.DebugFormat("FirmwareVersionCheck-skipped: checkedVersion: {0}, isConnected: {1}, SerialNumber: {2}", _checkedVersion, _airChannel.IsConnected, Eui64Mac.SerialNumber);
				return _checkedVersion;
			}

			public void RequestClearSignalStrengthsHistoryQueue()
			{
				// The request is handled on the next correlation run that has fresh strengths,
				// which clears the stored history first.
				_requestClearSignalStrengthsHistoryQueue = true;
			}

			/// <summary>
			/// Returns false when no diagnostic values come back. Otherwise it posts a notification
			/// tagged with the device serial number.
			/// </summary>
			public bool DoGetEasyproxDiagnosticValues()
			{
				bool result = true;
				EasyproxDiagValues easyproxDiagnosticValues = GetEasyproxDiagnosticValues();

				if (easyproxDiagnosticValues == null)
				{
					result = false;
				}
				else
				{
					var easyproxDiagValuesNotification = new EasyproxDiagValuesNotification()
					{
						NotificationType = NOTIFICATION_TYPE.NET2_EASYPROX_MULTI_MODE_READER_DIAG_NOTIFICATION,
						DiagnosticValues = easyproxDiagnosticValues,
						Addrs = this.Eui64Mac.SerialNumber
					};
					OccurrenceControllerSingleton.Instance.AddNotification(easyproxDiagValuesNotification);
				}

				return result;
			}

			private bool ShouldCorrelateBss()
			{
				// Correlation is allowed only when the last heartbeat is more than
				// NanoMinCorrelationTimeGapMs milliseconds after the previous correlation.
				return (_lastHeartbeat - _lastCorrelated).TotalMilliseconds > Settings.Default.NanoMinCorrelationTimeGapMs;
			}

			public void CorrelateBssResponsesAndRebindIfRequired(uint bridgeWealthThreshold)
			{
				try
				{
					if (!ShouldCorrelateBss())
					{
						return;
					}
					// The timestamp is set before any work, so a run that returns early for lack
					// of history still counts as a correlation.
					_lastCorrelated = DateTime.Now;
					if (_recentSignalStrengths.Count > 0)
					{
						if (_requestClearSignalStrengthsHistoryQueue)
						{
							_requestClearSignalStrengthsHistoryQueue = false;
							_signalStrengthsHistoryQueue.Clear();
							_logger.Info("Bridges or Nanos may have changed, clear stored signal strength history");
						}
						_signalStrengthsHistoryQueue.Enqueue(_recentSignalStrengths);
						// Averaging waits until the history holds more than
						// LinkQualityMinSampleCount samples. After that, the oldest samples are
						// dropped until at most LinkQualityMovingAveCount remain.
						if (_signalStrengthsHistoryQueue.Count <= NanoDefaults.LinkQualityMinSampleCount)
						{
							return;
						}
						while (_signalStrengthsHistoryQueue.Count > NanoDefaults.LinkQualityMovingAveCount)
						{
							_signalStrengthsHistoryQueue.Dequeue();
						}
						Dictionary<ulong, byte> averages = new Dictionary<ulong, byte>();
						List<Dictionary<ulong, byte>> history = _signalStrengthsHistoryQueue.ToList();
						List<ulong> bridgeAddresses = new List<ulong>();
						foreach (Dictionary<ulong, byte> sample in history)
						{
							foreach (KeyValuePair<ulong, byte> strength in sample)
							{
								if (!bridgeAddresses.Contains(strength.Key))
								{
									bridgeAddresses.Add(strength.Key);
								}
							}
						}
						// Any bridge missing from a sample is added to it with strength 0, so a
						// missed heartbeat lowers that bridge's average. This changes the
						// dictionaries held in the queue.
						foreach (Dictionary<ulong, byte> sample in history)
						{
							foreach (ulong bridge in bridgeAddresses)
							{
								if (!sample.ContainsKey(bridge))
								{
									sample.Add(bridge, 0);
								}
							}
						}
						foreach (ulong bridge in bridgeAddresses)
						{
							int total = 0;
							int sampleCount = 0;
							foreach (Dictionary<ulong, byte> sample in history)
							{
								try
								{
									if (sample.ContainsKey(bridge))
									{
										total += sample[bridge];
										sampleCount++;
									}
								}
								catch (KeyNotFoundException)
								{
									_logger.WarnFormat("KeyNotFoundException for {0}", bridge);
								}
							}
							if (sampleCount > 0)
							{
								// Integer division truncates. For example, samples 60, 0 and 91
								// total 151, and 151 / 3 gives an average of 50.
								int average = total / sampleCount;
								_logger.DebugFormat("BSS: new mov average strength {0}, sample count {1}", average, sampleCount);
								averages.Add(bridge, (byte)average);
							}
						}
						// The current bridge is the bound bridge if it is nonzero, otherwise the
						// air channel's MAC, and 0 if neither is available.
						ulong key = 0;
						if (ActualBoundBridge > 0)
						{
							key = ActualBoundBridge;
						}
						else if (UsingAirChannel.Eui64MacAddress.HasValue)
						{
							key = UsingAirChannel.Eui64MacAddress.Value;
						}
						// Bridges are tried from strongest to weakest. The loop stops at the first
						// average at or below StrongerBridgeCheckThreshold, or at the first
						// successful swap.
						KeyValuePair<ulong, byte>[] strongestFirst = averages.OrderByDescending((KeyValuePair<ulong, byte> kvp) => kvp.Value).ToArray();
						for (int index = 0; index < strongestFirst.Length; index++)
						{
							KeyValuePair<ulong, byte> bridgeAverage = strongestFirst[index];
							if (bridgeAverage.Value <= NanoDefaults.StrongerBridgeCheckThreshold || SwapBridgeIfStronger(bridgeWealthThreshold, key, averages, bridgeAverage.Key))
							{
								break;
							}
						}
						return;
					}
					// In this branch no recent strengths exist, so the current bridge can never be
					// found and the warning is always logged. currentBridge stays 0 when there is
					// no channel or no MAC.
					ulong currentBridge = 0uL;
					if (UsingAirChannel != null && UsingAirChannel.Eui64MacAddress.HasValue)
					{
						currentBridge = UsingAirChannel.Eui64MacAddress.Value;
					}
					if (!_recentSignalStrengths.ContainsKey(currentBridge))
					{
						_logger.WarnFormat("**** Not received heart beat for current bridge {0}, SN {1}", currentBridge, Eui64Mac.SerialNumber);
					}
				}
				catch (Exception exception)
				{
					_logger.Error("BSS CorrelateBssResponsesAndRebindIfRequired", exception);
				}
				finally
				{
					// The processing flag is cleared on every exit, including early returns and
					// caught exceptions.
					_processingBss = false;
				}
			}
		}
	}
}
