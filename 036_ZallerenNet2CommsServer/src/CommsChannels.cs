/*
 * Keeps the comms channels keyed by channel ID and answers lookups by ACU address through an
 * address-to-channel map. That map is loaded from the hardware database at construction and can
 * grow when a scan finds an unmapped online ACU. A process-wide list of channel IDs limits how
 * many firmware updates run at once. The class also merges ACUs across channels, waits for
 * detection on every channel, moves pending messages between each channel and the database, and
 * shuts down in a set order. It should be disposed only after the message pump and the channels
 * are idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
#pragma warning disable 1591

namespace Zalleren.Net2.CommsServer
{
	public partial class CommsChannels : Dictionary<UInt32, ICommsChannel>, IDisposable
	{
		public void Dispose()
		{
			// Cleanup lives in Dispose(bool). SuppressFinalize stops a finalizer from running it a
			// second time.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// _disposed is set outside this check, so a second Dispose call does nothing.
			if (!_disposed)
			{
				if (disposing)
				{
					//free other managed objects that implement
					//IDisposable only


					// as CommsChannels contains CommsChannel so before we nuke it shut down our worker thread
					StopMessagePump();

					// Every channel is asked to stop before any is joined, so the channels wind
					// down together rather than one after another. Joining happens before Dispose,
					// so no worker is still running when its channel is released.
					foreach (ICommsChannel channel in Values)
					{
						channel.RequestStopChannel();
					}

					foreach (ICommsChannel channel in Values)
					{
						channel.JoinStoppedChannelWorker();
					}

					foreach (ICommsChannel channel in Values)
					{
						channel.Dispose();
					}

					// Clear runs only after every channel is disposed, so no channel is dropped
					// from the dictionary while still live.
					Clear();
				}
			}
			_disposed = true;
		}

		#region Implementation

		// Create a logger for use in this class
		private static readonly ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The message pump thread. It is null whenever the pump is stopped, and StartMessagePump
		/// tests it to avoid starting twice.
		/// </summary>
		private Thread _workerThread;
		/// <summary>
		/// StopMessagePump clears this flag to ask the pump to end.
		/// </summary>
		private bool _runWorker = false;
		private bool _updatingFirmware = false;

		//Flag: Has Dispose already been called?
		private bool _disposed;

		/// <summary>
		/// Shared by every instance. It holds boxed UInt32 channel IDs, and both the adding and the
		/// removing methods take uint, so Contains and Remove match by value.
		/// </summary>
		private static readonly ArrayList UpdatingChannels;
		private static readonly int MaximumConcurrentUpdates;
		private static readonly object CheckLock;

		/// <summary>
		/// Maps an ACU address to the ID of the channel it sits on. Init fills it, and
		/// GetChannelByAddressWithScan adds to it.
		/// </summary>
		internal Dictionary<uint, UInt32> CommsChannelIDLookupFromACUAddress;

		static CommsChannels()
		{
			UpdatingChannels = ArrayList.Synchronized(new ArrayList());
			CheckLock = new object();

            MaximumConcurrentUpdates = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey(N2C_REGISTRY_KEY), USE_N2_ETHERNET_BOARD_COMPACT_FLASH_LIMIT);
			// A registry value of zero, taken as unset, falls back to the default limit.
			if (0 == MaximumConcurrentUpdates)
			{
				MaximumConcurrentUpdates = DEFAULTCONCURRENTFIRMWAREUPDATES;
			}
		}

		/// <summary>
		/// Grants a firmware-update slot. Suppose the limit is 2 and the list holds 5 and 7. A
		/// request for 9 is refused. A request for 5 is granted again as a retry and is not added a
		/// second time.
		/// </summary>
		public static bool UpdatePermitted(UInt32 ID)
		{
			bool permitted = false;
			bool alreadyUpdating;
			// CheckLock, not the synchronized list, makes the Contains check, the Count check and
			// the Add one atomic step.
			lock (CheckLock)
			{
				alreadyUpdating = UpdatingChannels.Contains(ID);
				if ((UpdatingChannels.Count < MaximumConcurrentUpdates)
					|| alreadyUpdating)
				{
					if (!alreadyUpdating)
					{
						UpdatingChannels.Add(ID);
					}
					else
					{
						_logger.InfoFormat("Channel:{0} is already updating, permitting a retry", ID);
					}
					permitted = true;
					_logger.InfoFormat("Permitting Firmware Update for Channel:{0}\r\n{1} Total Channels updating", ID, UpdatingChannels.Count);
				}
				else
				{
					_logger.InfoFormat("Refusing to Update Channel:{0}\r\n{1} Total Channels updating", ID, UpdatingChannels.Count);
				}
			}
			return permitted;
		}

		/// <summary>
		/// Frees a slot taken in UpdatePermitted. Removing an ID that is not in the list only
		/// writes a log entry.
		/// </summary>
		public static void RemoveUpdatingChannelIfPresent(uint ID)
		{
			lock (CheckLock)
			{
				if (UpdatingChannels.Contains(ID))
				{
					_logger.InfoFormat("Removing Channel:{0} From Update List:{1}", ID, UpdatingChannels);
					UpdatingChannels.Remove(ID);
				}
				else
				{
					_logger.InfoFormat("Attempt to remove Channel:{0} from Update List, when the channel isn't updating", ID);
				}
			}
		}

		public bool UpdatingFirmware
		{
			get { return _updatingFirmware; }
		}

		public CommsChannels()
		{
			_logger.Info("+CommsChannels");
			Init();
		}

        /// <summary>
        /// Get all channels data from the database and instantiate the appropriate
        /// derivation of the ICommsChannel class for each channel
        /// </summary>
        private void Init()
        {
            // Duplicate addresses in the table make Add throw. The catch reports that as
            // system-critical and rethrows it, so construction fails.
            CommsChannelIDLookupFromACUAddress = new Dictionary<UInt32, UInt32>();

            try
            {
                using (SqlConnection hardwareDB = DataProvider.HardwareControlConnection)
                {
                    using (SqlCommand addressListConnection =
                        new SqlCommand("SELECT * FROM ACUControllerList WHERE IsConfiguration = 0", hardwareDB))
                    {
                        using (SqlDataReader sqlReader = addressListConnection.ExecuteReader())
                        {
                            while (sqlReader.Read())
                            {
                                // Column 0 is read as the Int32 ACU address and column 3 as the
                                // Int16 channel ID. A different column order in ACUControllerList
                                // would break this.
                                UInt32 aCUAddress = (UInt32)sqlReader.GetInt32(0);
                                UInt32 channelID = (UInt32)sqlReader.GetInt16(3);
                                CommsChannelIDLookupFromACUAddress.Add(aCUAddress, channelID);
                            }
                        }
                    }

                    // Flags every non-configuration N2 SmartPlus controller that is not MultiNet
                    // as needing an address list.
                    SqlCommand hardwareAddressListUpdateConnection = new SqlCommand(
                        "UPDATE ACUControllerList SET CommsServerNeedsAddressList = 1 WHERE  IsSmartPlus = 'true' " +
                        "AND HardwareVersion = 'N2' AND IsMultiNet = 'false' AND IsConfiguration = 0")
                    {
                        Connection = hardwareDB
                    };
                    hardwareAddressListUpdateConnection.ExecuteNonQuery();
                    hardwareAddressListUpdateConnection.Dispose();
                    hardwareDB.Close();
                }
            }
            catch (Exception err)
            {
                NetExceptionMonitor.GetNetExceptionMonitor.ReportComponentExceptionSystemCritical(Diagnostics.Components.CommsServer, err, "CommsChannels Init");
                throw;
            }
            // Migrate ethernet info after all channels are created (as we need all channels to be present and allocated in order to migrate data)
            // We can run this check even when already migrated as in this case it will do nothing
            try
            {
                // A failure here is reported but not rethrown, so the object is still built.
                EthernetInterfaces.CompleteEthernetMigration();
            }
            catch (Exception ex)
            {
                NetExceptionMonitor.GetNetExceptionMonitor.ReportComponentExceptionSystemCritical(Diagnostics.Components.CommsServer, ex, "Unexpected error encountered while attempting to Complete the Ethernet Migration of the IP Address and Port Data");
            }
        }

		/// <summary>
		/// Returns null, with a warning, when the address is not mapped or its channel ID is not in
		/// the dictionary.
		/// </summary>
		public ICommsChannel GetChannelByAddress(uint acuAddress)
		{
			ICommsChannel channel = null;
			if (CommsChannelIDLookupFromACUAddress.ContainsKey(acuAddress))
			{
				if (ContainsKey(CommsChannelIDLookupFromACUAddress[acuAddress]))
				{
					channel = this[CommsChannelIDLookupFromACUAddress[acuAddress]];
				}
			}

			if (channel is null)
			{
				_logger.WarnFormat("Could not find channel to ACU address {0}", acuAddress);
			}

			return channel;
		}

		/// <summary>
		/// An address already in the map returns its channel, or null if that channel is absent. An
		/// unmapped address is resolved by scanning every channel for an online ACU with that
		/// address, and the result is cached in the map. If nothing is found, ArgumentNullException
		/// is thrown.
		/// </summary>
		public ICommsChannel GetChannelByAddressWithScan(uint acuAddress)
		{
			ICommsChannel channel = null;
			if (CommsChannelIDLookupFromACUAddress.ContainsKey(acuAddress))
			{
				if (ContainsKey(CommsChannelIDLookupFromACUAddress[acuAddress]))
				{
					channel = this[CommsChannelIDLookupFromACUAddress[acuAddress]];
				}
			}
			else
			{
				foreach (ICommsChannel channel2 in Values)
				{
					foreach (ACU theACU in channel2.AssociatedACUs.Values)
					{
						if (acuAddress == theACU.Address)
						{
							if (theACU.Online)
							{
								_logger.DebugFormat("The ACU {0} is online and responded to a detect but has no channelId.", acuAddress);
								channel = channel2;
								CommsChannelIDLookupFromACUAddress.Add(theACU.Address, channel2.ID);
								break;
							}
						}
					}
					if (channel != null)
						break;
				}

				if (channel is null)
				{
					throw new ArgumentNullException("ICommsChannel in CommsChannels for ACU: " + acuAddress.ToString());
				}
			}
			return channel;
		}

		public ACUs AssociatedACUs
		{
			get
			{
				// Builds one address-keyed view of all ACUs. When two channels report the same
				// address, the outcome depends on the later ACU. If it answered the last detect,
				// it replaces the earlier one and the earlier channel gives up the ACU and its
				// event registration. Otherwise the later ACU is removed from its own channel and
				// the whole build starts again.
				do
				{
					ACUs theACUs = new ACUs();
					bool detectInProgress = false;

					foreach (ICommsChannel channel in Values)
					{
						foreach (ACU theACU in channel.AssociatedACUs.Values)
						{
							//                     This check is only a workaround for a bug in detection that allows
							//                     ACUs to be detected on different channels at the same time but shouldn't be.
							if (theACUs.ContainsKey(theACU.Address))
							{
								if (theACU.RespondedToLastDetect)
								{
									// this may be an ACU that was present on a different channel before
									// it was mistakenly detected by one before disappearing
									theACUs[theACU.Address].CommsChannel.UnregisterForACUEvents();
									theACUs[theACU.Address].CommsChannel.AssociatedACUs.Remove(theACU.Address);
									theACUs.Remove(theACU.Address);
									theACUs.Add(theACU.Address, theACU);
									theACUs[theACU.Address].CommsChannel.RegisterForACUEvents();
									DataAccess.ACUDAO.UpdateDatabaseRecord(theACUs[theACU.Address]);
								}
								else
								{
									// This removes from the collection being enumerated. The break
									// that follows ends that enumeration before it can continue
									// over the changed collection.
									theACU.CommsChannel.AssociatedACUs.Remove(theACU.Address);
									detectInProgress = true;
									DataAccess.ACUDAO.UpdateDatabaseRecord(theACUs[theACU.Address]);
									break;
								}
							}
							else
							{
								theACUs.Add(theACU.Address, theACU);
							}
						}

						if (detectInProgress)
							break;
					}

					// Only a pass that removed no duplicate returns, so each repeat starts after
					// one entry has left its channel.
					if (!detectInProgress)
					{
						return theACUs;
					}
				} while (true);
			}
		}

		public void Detect()
		{
			foreach (ICommsChannel channel in Values)
			{
				// Starts detection on all channels first, so they detect in parallel before the
				// wait below.
				channel.Detect();
			}

			_logger.Info("Waiting for all channels to detect");

			bool detectInProgress;

			do
			{
				// Polls every 33 ms. Channels of type NONE are ignored, so they cannot hold up the
				// wait.
				Thread.Sleep(33);
				detectInProgress = false;

				foreach (ICommsChannel channel in Values)
				{
					if (channel.CommsChannelType != CommsChannelType.COMMS_CHANNEL_TYPE_NONE)
					{
						//must not break out on first true result as we must call DetectInProgress on all channels
						detectInProgress |= channel.DetectInProgress;
					}
				}
			} while (detectInProgress);

			_logger.Info("All channels have completed detecting");
		}

		/// <summary>
		/// Builds a channel of the port type configured for this ID. If the factory returns null,
		/// nothing is stored. If the ID is already present, the new channel is returned but the
		/// stored one is kept.
		/// </summary>
		public ICommsChannel Add(UInt32 commsChannelID)
		{
			_logger.InfoFormat("+CommsChannels:Add commsChannelID({0})", commsChannelID);

			ICommsChannel channel = CommsChannelFactory.Create(Settings.GetPortType(commsChannelID), commsChannelID);

			if (channel != null)
			{
				if (!ContainsKey(commsChannelID))
				{
					Add(commsChannelID, channel);
				}
			}

			return channel;
		}

		public void StartMessagePump()
		{
			if (_workerThread == null)
			{
				_logger.Info("+StartMessagePump");

				_workerThread = new Thread(MessagePumpWorker)
				{
					Name = nameof(MessagePumpWorker),
					IsBackground = true
				};
				// The flag is set before Start, so the worker sees it as true from its first
				// check.
				_runWorker = true;
				_workerThread.Start();
			}
		}

		public void StopMessagePump()
		{
			_runWorker = false;

			if (_workerThread != null)
			{
				_logger.Info("+StopMessagePump");

				// Waits at most 11 ms, then drops the reference even if the thread is still
				// running.
				_workerThread.Join(11);
				_workerThread = null;
			}
		}

		/// <summary>
		/// Marks the channel's sent messages as Sent in PendingMessages, then reloads the channel's
		/// message list from getPendingMessagesSql.
		/// </summary>
		private void UpdateChannelMessages(ICommsChannel channel, string getPendingMessagesSql)
		{
			UInt32 channelID;
			byte address;
			FunctionCodes functionCode;
			byte[] functionData;
			_logger.DebugFormat("GPMS: {0}", getPendingMessagesSql);

			using (SqlConnection hardwareDB = DataProvider.HardwareControlConnection)
			{
				using (SqlCommand SqlCmd = new SqlCommand())
				{
					SqlCmd.Connection = hardwareDB;

					StringBuilder updateMessagesSql = new StringBuilder("UPDATE PendingMessages SET Sent = 1 WHERE ID in (");
					// if we have no pending messages what's the point in telling the database to update anything
					bool sentMessages = false;
					foreach (INet2Message message in channel.PendingMessages)
					{
						// A failed send takes its ACU offline. The lookup goes through
						// AssociatedACUs, which merges every channel. If the address is missing
						// there, the database record is updated instead.
						if (message.SendFailed) // message send has failed but not oulined in database because we lost communication with the database
						{
							try
							{
								AssociatedACUs[message.Address].Online = false;
							}
							catch (KeyNotFoundException)
							{
								_logger.WarnFormat("UpdateChannelMessages Address {0} not found in associated ACUs", message.Address);
								if (ACUDAO.SetOnlineStatus(message.Address, false))
								{
									_logger.InfoFormat("ACU {0} marked as offline in database.", message.Address);
								}
							}
						}
						else if (message.Sent)
						{
							sentMessages = true;
							updateMessagesSql.Append(string.Format(CultureInfo.InvariantCulture, "{0}, ", message.MessageID));
						}
					}

					if (sentMessages)
					{
						// Trims the trailing ", " and closes the list. For IDs 4 and 9 this gives
						// "... WHERE ID in (4, 9)". sentMessages guards against running an empty
						// "in ()".
						SqlCmd.CommandText = updateMessagesSql.Remove(updateMessagesSql.Length - 2, 2).Append(")").ToString();
						_logger.InfoFormat("LSMS:{0}", SqlCmd.CommandText);

						SqlCmd.ExecuteNonQuery();
					}

					_logger.Info("Generating new message list");
					channel.PendingMessages.InitialiseListIndex();

					SqlCmd.CommandText = getPendingMessagesSql;
					_logger.DebugFormat("WMDL:{0}", getPendingMessagesSql);
					using (SqlDataReader sqlReader = SqlCmd.ExecuteReader())
					{
						while (sqlReader.Read())
						{
							// Columns read: 0 message ID, 1 channel ID, 4 address, 5 encoded
							// function data (may be null), 6 function code.
							int messageID = sqlReader.GetSqlInt32(0).Value;
							channelID = (UInt32)sqlReader.GetSqlInt32(1).Value;
							functionCode = (FunctionCodes)sqlReader.GetSqlInt16(6).Value;

							if (!sqlReader.IsDBNull(5))
							{
								byte[] hexBytes = Encoding.ASCII.GetBytes(sqlReader.GetSqlString(5).ToString());
								// Four characters make one byte, so an 8-character field gives 2
								// bytes.
								functionData = new byte[hexBytes.Length >> 2];

								for (int i = 0; i < hexBytes.Length; i += 4)
								{
									// Each four-character group yields one byte from its first and
									// fourth characters, the high and low nibbles; the middle two
									// are skipped. Characters 0x21 and 0x25 give (1 * 16) + 5 = 0x15.
									functionData[i >> 2] = (byte)((hexBytes[i] - 0x20) * 16); // we dont want to do maths on bytes hence the casting!
									functionData[i >> 2] += (byte)(hexBytes[i + 3] - 0x20); // hex2Bin offset by 0x20 as Network2 stores each hex nibble with 0x20 offset and multiplies the high nibble by 16 to combine.
								}
							}
							else
							{
								functionData = null;
							}

							address = (byte)sqlReader.GetSqlInt16(4).Value;

							Net2Message message = new Net2Message(channelID, address, functionCode, functionData)
							{
								MessageID = messageID // we get a message ID but really don't need it for UDP
							};

							channel.PendingMessages.Add(message);
						}
					}

					// The count is taken after reloading, so it counts the fresh list.
					channel.MsgsToSendCount = (uint)channel.PendingMessages.Count;
				}
			}
		}

		public event OutstandingMsgsHandler OutstandingMsgsEvent
		{
			// Lock-free subscribe. The combined delegate is stored only if the field still holds
			// the value it was built from. If another thread changed the field in between, the
			// loop rebuilds and tries again.
			add
			{
				OutstandingMsgsHandler newDelegate;
				OutstandingMsgsHandler oldDelegate = _outstandingMsgsHandler;
				OutstandingMsgsHandler comparand;
				do
				{
					comparand = oldDelegate;
					newDelegate = (OutstandingMsgsHandler)System.Delegate.Combine(comparand, value);
					oldDelegate = System.Threading.Interlocked.CompareExchange(ref _outstandingMsgsHandler, newDelegate, comparand);
				} while ((object)oldDelegate != (object)comparand);
			}

			remove
			{
				OutstandingMsgsHandler newDelegate;
				OutstandingMsgsHandler oldDelegate = _outstandingMsgsHandler;
				OutstandingMsgsHandler comparand;
				do
				{
					comparand = oldDelegate;
					newDelegate = (OutstandingMsgsHandler)System.Delegate.Remove(comparand, value);
					oldDelegate = System.Threading.Interlocked.CompareExchange(ref _outstandingMsgsHandler, newDelegate, comparand);
				} while ((object)oldDelegate != (object)comparand);
			}
		}

		private OutstandingMsgsHandler _outstandingMsgsHandler;

		/// <summary>
		/// Calls subscribers with the number of outstanding messages, or logs that no one is
		/// listening.
		/// </summary>
		private void RaiseMessageSendStatusEvent(uint outstandingMsgs)
		{
			if (!(_outstandingMsgsHandler is null))
			{
				_outstandingMsgsHandler(this, new OutstandingMsgsArgs(outstandingMsgs));
			}
			else
			{
				_logger.Info("No subscribers to message event");
			}
		}

		#endregion
	}
}
#pragma warning restore 1591
