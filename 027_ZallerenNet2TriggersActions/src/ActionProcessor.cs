/*
 * Polls the database for queued actions on a dedicated foreground thread and carries each one out.
 * Depending on the action, it runs stored procedures for a controller address, refreshes report
 * managers, or raises events that carry an XML command to subscribers. Each pass reads one pending
 * action through net2ActionGet and dispatches on its ActionType. Afterwards it hands the action to
 * UpdateAction unless the handler asked to keep it open. The constructor starts the worker at
 * once, Start replaces it only when it has not started or has stopped, and Stop clears the shared
 * run flag before joining. Most command helpers build SqlParameter arrays and judge success from
 * affected-row counts.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;

#region Trigger and Actions

using log4net;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.IOBoardInterface;
using Zalleren.Net2.CommsServer.TextAnywhere;
using Zalleren.Net2.Utils;

#endregion

namespace Zalleren.Net2.TriggersActions
{
	public partial class ActionProcessor
	{
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private readonly Net10Ctrl _net10Ctrl;
		private Thread _pollDatabaseThread;
		/// <summary>
		/// Shared between Stop and the worker loop. The worker checks it only at the top of each
		/// pass, so clearing it takes effect after the current action and its sleep.
		/// </summary>
		private bool _runPollDatabaseThread;
		public string Source { get; set; }

		/// <summary>
		/// The worker starts before the constructor returns, so handlers attached to RunActionEvent
		/// afterwards can miss events raised in the first passes; RaiseRunActionEvent drops events
		/// when no handler is attached.
		/// </summary>
		public ActionProcessor(Net10Ctrl theNet10Ctrl)
		{
			_logger.Info("Entered constructor");

			_net10Ctrl = theNet10Ctrl;

			// Source is copied once here and is a settable property, so later changes on either
			// side are not mirrored.
			Source = _net10Ctrl.Source;

			InitListenThread();

			_logger.Info("Leaving constructor");
		}

		/// <summary>
		/// A new thread is created only when none exists or the current one is Unstarted or
		/// Stopped. A worker that is running or sleeping is left alone, so repeated Start calls do
		/// not add a second worker.
		/// </summary>
		public void Start()
		{
			if (_pollDatabaseThread == null)
			{
				InitListenThread();
			}
			else
			{
				if ((_pollDatabaseThread.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped)) != 0)
				{
					InitListenThread();
				}
			}
		}

		/// <summary>
		/// The worker spends most of each pass in a 500 ms sleep, so the 30 ms Join often times out
		/// and the thread is then aborted rather than left to see the cleared flag.
		/// </summary>
		public void Stop()
		{
			if (_pollDatabaseThread == null)
			{
				return;
			}
			_runPollDatabaseThread = false;

			if (!_pollDatabaseThread.Join(30))
			{
				_pollDatabaseThread.Abort();
			}
		}
		/// <summary>
		/// The run flag is set before the thread starts so the new loop does not exit on its first
		/// check. IsBackground false keeps the process alive until the loop ends.
		/// </summary>
		private void InitListenThread()
		{
			_runPollDatabaseThread = true;
			_pollDatabaseThread = new Thread(PollDatabaseParallelThreadWorker) { Name = "PollDatabaseThread", IsBackground = false };
			_pollDatabaseThread.Start();
		}

		/// <summary>
		/// Each pass handles at most one action, the first row of net2ActionGet, then sleeps 500
		/// ms, so throughput is at most about two actions a second. On an exception the catch adds
		/// another 500 ms, making that pass wait about a second in all.
		/// </summary>
		private void PollDatabaseParallelThreadWorker()
		{
			// The action is handed to UpdateAction only when stayOpen is false. Branches that do
			// not assign stayOpen leave it false, as it is reset for each action.
			var stayOpen = true;

			while (_runPollDatabaseThread && !App.ShuttingDown)
			{
				try
				{
					using (var ds = DataProvider.GetDataSet("net2ActionGet"))
					{
						if (ds.Tables[0].Rows.Count > 0)
						{
							var action = new ActionDetail(ds.Tables[0].Rows[0]);
							stayOpen = false;
							switch (action.ActionType)
							{
								case ActionTypeEnum.UpdateCard:
									stayOpen = UpdateCard(action);
									break;

								case ActionTypeEnum.UpdateTimezone:
									stayOpen = UpdateTimezone(action);
									break;

								case ActionTypeEnum.UpdateAccessLevel:
									stayOpen = UpdateAccessLevel(action);
									break;

								case ActionTypeEnum.UpdatePublicHolidays:
									stayOpen = UpdatePublicHolidays(action);
									break;

								case ActionTypeEnum.RefreshTimeAndAttendance:
                                    // A Data value of 0 passes true to the
                                    // TimeAndAttendanceManager constructor; any other value passes
                                    // false.
                                    new TimeAndAttendanceManager(action.Data == 0).RefreshReports();
									break;

								case ActionTypeEnum.TimeAndAttendanceCleanup:
									TACleanup();
									break;
								
								case ActionTypeEnum.RefreshOccupancy:
									new OccupancyManagment().RefreshReports();
									break;

								case ActionTypeEnum.ResetOccupancy:
									ResetOccupancy();
									break;

								case ActionTypeEnum.RecurringCustomDayMaintenance:
									RecurringCustomDayMaintenance();
									break;

								case ActionTypeEnum.SilenceAlarm:
									SilenceAlarm(action);
									break;

								case ActionTypeEnum.CheckDaylightSaving:
									CheckDaylightSaving();
									break;

								case ActionTypeEnum.ResetAntipassback:
									stayOpen = ResetAntiPassback(action);
									break;

								case ActionTypeEnum.ValidateUserForCheckpointControl:
									CheckpointControlSingleton.Instance.ValidateUser((uint)action.Data);
									break;

								case ActionTypeEnum.RevokeUserValidationForCheckpointControl:
									CheckpointControlSingleton.Instance.RevokeValidation((uint)action.Data);
									break;
							}

							// If a handler throws, control jumps to the catch blocks and
							// UpdateAction is not called for this action.
							if (!stayOpen)
							{
								UpdateAction(action);
							}
						}
					}
				}
				catch (SqlException sqlEx)
				{
					// Error number 1205 is logged only as a deadlock victim; any other SQL error
					// logs its message.
					if (sqlEx.Number == 1205)
					{
						_logger.Error("Deadlock victim");
					}
					else
					{
						_logger.ErrorFormat("SQL Exception ActionProcessor.PollDatabaseParallelThreadWorker: {0}", sqlEx.Message);
					}
					Thread.Sleep(500);
				}
				catch (Exception e)
				{
					_logger.ErrorFormat("Exception ActionProcessor.PollDatabaseParallelThreadWorker: {0}", e.Message);
					Thread.Sleep(500);
				}

				// This pacing sleep runs after both successful and failed passes.
				Thread.Sleep(500);
			}
		}

		private static void ResetOccupancy()
		{
			var pmeters = new[]
			{
				new SqlParameter("@guid", SqlDbType.UniqueIdentifier)
				{
					Value = OccupancyManagment.Guid
				}
			};

			_logger.Info("ResetOccupancy");

			DataProvider.ExecuteNonQuery("net2OccupancyReset", pmeters);

			// The refresh runs after the reset procedure so the managers see the reset state.
			OccupancyManagementSingleton.Instance.RefreshAll();
		}

		/// <summary>
		/// Passes Address and Data to net2IOBoardProcessAction. It logs one of two messages
		/// depending on whether any rows were affected, with Address filling the {0} slot in both.
		/// </summary>
		private static void SilenceAlarm(ActionDetail action)
		{
			var pMeters = new[]
			{
				new SqlParameter("@address", SqlDbType.Int)
				{
					Value = action.Address
				},
				new SqlParameter("@data", SqlDbType.Int)
				{
					Value = action.Data
				}
			};

			_logger.InfoFormat(DataProvider.ExecuteNonQuery("net2IOBoardProcessAction", pMeters) != 0
				? "Cleared {0} command(s) from queue"
				: "No commands to clear from queue for IO board {0}", action.Address);
		}

		/// <summary>
		/// Builds the same two parameters and calls the same procedure as SilenceAlarm; only the
		/// log text differs.
		/// </summary>
		private static void SoundAlarm(ActionDetail action)
		{
			var pMeters = new[]
			{
				new SqlParameter("@address", SqlDbType.Int)
				{
					Value = action.Address
				},
				new SqlParameter("@data", SqlDbType.Int)
				{
					Value = action.Data
				}
			};

			_logger.InfoFormat(DataProvider.ExecuteNonQuery("net2IOBoardProcessAction", pMeters) != 0
				? "Sounded {0} relays for IO board queue"
				: "No relays to sound for IO board {0}", action.Address);
		}

		/// <summary>
		/// Runs the maintenance procedure with no parameters and ignores the affected-row count.
		/// </summary>
		private static void RecurringCustomDayMaintenance()
		{
			_logger.Info("RecurringCustomDayMaintenance");
			DataProvider.ExecuteNonQuery("net2RecurringCustomDayMaintenanceVictim");
		}

		#region Commands

		/// <summary>
		/// An inactive ACU returns true without touching the database. Otherwise the result is true
		/// only when net2ActionAddConfigItems reports exactly one affected row; for example, 2
		/// affected rows gives false.
		/// </summary>
		private static bool UpdateNet2Config(ActionDetail action)
		{
			// invalid ACU
			if (!new ACUDetails(action.Address).Active)
			{
				return true;
			}

			// build sql
			var pMeters = new[]
			{
				new SqlParameter("@address", SqlDbType.Int)
				{
					Value = action.Address
				}
			};

			// reset download queue
			var ret = (DataProvider.ExecuteNonQuery("net2ActionAddConfigItems", pMeters) == 1);

			_logger.InfoFormat("UpdateACU {0} {1}", action.Address, ret ? "successful" : "failed");

			return ret;
		}

		/// <summary>
		/// Address 0 sends the card to every active ACU through the one-argument overload; any
		/// other address targets that ACU alone. Data is narrowed to int as the card id.
		/// </summary>
		private static bool UpdateCard(ActionDetail action)
		{
			return action.Address != 0 ? UpdateCard(action.Address, (int)action.Data) : UpdateCard((int)action.Data);
		}

		private static bool UpdateCard(int cardid)
		{
			// Only ACUs with Active = 1 are included. With none, the count is 0 and the method
			// returns false.
			const string fetchCardSql = @"select [Address] from tblACU where Active = 1";
			var returnValue = false;

			using (var ds = DataProvider.GetDataSet(fetchCardSql))
			{
				// Every active ACU is visited; the result is true when any update reports success.
				if (ds.Tables[0].Rows.Cast<DataRow>().Count(dr => UpdateCard(Convert.ToInt32(dr["Address"].ToString()), cardid) == true) > 0)
				{
					returnValue = true;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// The delete flag is fixed to false, and both alarm flags are read from Net2Settings at
		/// call time.
		/// </summary>
		private static bool UpdateCard(int address, int cardid)
		{
			// send update card command to ACU via network
			var pMeters = new[]
			{
				new SqlParameter("@address", SqlDbType.Int)
				{
					Value = address
				},
				new SqlParameter("@cardid", SqlDbType.Int)
				{
					Value = cardid
				},
				new SqlParameter("@delete", SqlDbType.Bit)
				{
					Value = false
				},
				new SqlParameter("@isAlarmIntegrated", SqlDbType.Bit)
				{
					Value = Net2Settings.IsAlarmIntegrated
				},
				new SqlParameter("@MultizoneAlarmConfigured", SqlDbType.Bit)
				{
					Value = Net2Settings.MultizoneAlarmConfigured
				}
			};
			// Success needs more than one affected row: 1 gives false, 2 gives true.
			return DataProvider.ExecuteNonQuery("net2ActionUpdateCard", pMeters) > 1;
		}

		/// <summary>
		/// An inactive ACU returns true, which the worker uses as stayOpen, so UpdateAction is not
		/// called for that action. For an active ACU, success needs more than one affected row.
		/// </summary>
		private static bool UpdateTimezone(ActionDetail action)
		{
			// invalid ACU
			if (!new ACUDetails(action.Address).Active)
			{
				return true;
			}

			// build sql
			var pMeters = new[]
			{
				new SqlParameter("@address", SqlDbType.Int) { Value = action.Address },
				new SqlParameter("@data", SqlDbType.Int) { Value = action.Data },
				// timezone to remove from this action
				new SqlParameter("@delete", SqlDbType.Bit) { Value = false }
				// add timezone
			};

			// upload timezone to ACU
			var ret = (DataProvider.ExecuteNonQuery("net2ActionUpdateTimezone", pMeters) > 1);

			_logger.InfoFormat("UpdateTimezone {0} {1} {2}", action.Data, action.Address,
				ret ? "successful" : "failed");

			return ret;
		}

		/// <summary>
		/// Unlike the timezone and holiday handlers, both rejections here return false, so the
		/// worker passes the action on to UpdateAction. Data of 58 or more is rejected before any
		/// database access: 57 proceeds, 58 stops.
		/// </summary>
		private static bool UpdateAccessLevel(ActionDetail action)
		{
			// bounds check
			if (action.Data >= 58)
			{
				return false; // dcema databsae message object count (2014-04-15)
			}

			// invalid ACU
			if (!new ACUDetails(action.Address).Active)
			{
				return false;
			}

			// build sql
			var pMeters = new[]
			{
				new SqlParameter("@address", SqlDbType.Int) { Value = action.Address },
				new SqlParameter("@data", SqlDbType.Int) { Value = action.Data },
				// access level
				new SqlParameter("@delete", SqlDbType.Bit) { Value = false }
				// add access level
			};

			// upload access level to ACU
			var ret = (DataProvider.ExecuteNonQuery("net2ActionUpdateAccessLevel", pMeters) > 1);

			_logger.InfoFormat("UpdateAccessLevel {0} {1} {2}", action.Data, action.Address,
				ret ? "successful" : "failed");

			return ret;

		}

		/// <summary>
		/// No Data value is passed. The same inactive-ACU rule and more-than-one-row success rule
		/// as UpdateTimezone apply.
		/// </summary>
		private static bool UpdatePublicHolidays(ActionDetail action)
		{
			// invalid ACU
			if (!new ACUDetails(action.Address).Active)
			{
				return true;
			}

			// build sql
			var pMeters = new[]
			{
				new SqlParameter("@address", SqlDbType.Int) { Value = action.Address },
				new SqlParameter("@delete", SqlDbType.Bit) { Value = false }
				// add holidays
			};

			// upload holidays to ACU
			var ret = (DataProvider.ExecuteNonQuery("net2ActionUpdatePublicHolidays", pMeters) > 1);

			_logger.InfoFormat("UpdatePublicHolidays {0} {1}", action.Address, ret ? "successful" : "failed");

			return ret;
		}

		/// <summary>
		/// Writes Data to the CARDFORMAT row only when it differs from the stored value.
		/// </summary>
		private bool UpdateStdWiegandSiteCode(ActionDetail action)
		{
			// refresh site code based on card format
			var wiegandSiteCode = GetWiegandSiteCode();

			// An unchanged value skips the write and returns false, the same result as a write
			// that affects no rows.
			if (action.Data != wiegandSiteCode)
			{
				const string cardFormatSql = @"update tblConfig set Data = @format where Attribute = 'CARDFORMAT'";
				var pMeters = new[]
				{
					new SqlParameter("@format", SqlDbType.Int)
					{
						Value = action.Data
					}
				};

				var retSql = DataProvider.ExecuteNonQuery(cardFormatSql, pMeters) > 0;

				_logger.InfoFormat("Updating site code: {0}", (retSql ? "successful" : "failed"));

				return retSql;
			}

			return false;
		}

		/// <summary>
		/// The same notification document goes first to RunActionEvent subscribers, then to
		/// RunWirelessActionEvent subscribers.
		/// </summary>
		private void AddACU()
		{
			// invoke add new ACU feed
			_logger.Info("AddNewACUFeed");
			var xml = Net2NotificationString("newacufound");
			RaiseRunActionEvent(xml);
			RaiseRunWirelessActionEvent(xml);
		}

		/// <summary>
		/// Forwards the action's DataEx document unchanged as the event payload.
		/// </summary>
		private void RaiseCommand(ActionDetail action)
		{
			_logger.Info("RaiseCommand");

			RaiseRunActionEvent(action.DataEx);
		}

		/// <summary>
		/// Raises a daylightsaving command whose start element holds pending; subscribers run
		/// synchronously on the calling thread.
		/// </summary>
		private void CheckDaylightSaving()
		{
			_logger.Info("CheckDaylightSaving");

			var xml = new XmlDocument();
			xml.LoadXml("<net2 command=\"daylightsaving\"><start>pending</start></net2>");
			RaiseRunActionEvent(xml);
		}

		/// <summary>
		/// Raises the resetantipassback notification first, then marks this action's tblAction row
		/// completed directly.
		/// </summary>
		private bool ResetAntiPassback(ActionDetail action)
		{
			try
			{
				_logger.Info("ResetAntiPassback");
				var xml = Net2NotificationString("resetantipassback");
				RaiseRunActionEvent(xml);
				var pMeters = new[]
				{
					new SqlParameter("@actionId", SqlDbType.Int)
					{
						Value = action.ActionID
					}
				};
				// If a handler or this update throws, the error is logged and swallowed, and the
				// method still returns false.
				DataProvider.ExecuteNonQuery("UPDATE dbo.tblAction SET completed = 1 WHERE actionid = @actionId", pMeters);
			}
			catch(Exception ex)
			{
				_logger.ErrorFormat("{0} Exception thrown when trying to reset anti-passback in net2ActionProcessor.ResetAntiPassback", ex.Message);
			}

			// Returning false means the worker also hands this action to UpdateAction.
			return false;
		}

		private bool DataReset(ActionDetail action)
		{
			return SendOffline(action.Address, 0, 51, "");  // 51 dataplus Reset -> ResetBoard(TRUE); 52 remove added Doors/Lifts
		}

		/// <summary>
		/// Loads the whole card table through a data adapter so that changed
		/// NextOutlookUpdateAtTicks values can be written back. For each card, it appends one
		/// encoded record per valid door to a shared buffer and sends the buffer through
		/// SetOutlook.
		/// </summary>
		private void SendOutlook()
		{
			const string cardSql = "SELECT [IDNUM],[DATEOFACTIVATION],[DateofDeactivation],[BLOCKEDUNTIL],[LOSTOROFFBOARD],[AllocatedACUHasLatest],[TimeAndAttendanceFF],[NextOutlookUpdateAtTicks],[TIMEZONE] FROM dbo.CardTable";
			var sData = string.Empty;
			var cnt = 0;
			var recCnt = 0;
			var changed = false;

			using (var conn = new SqlConnection(DataProvider.ConnectionString))
			{
				conn.Open();

				using (var sda = new SqlDataAdapter(cardSql, conn))
				{
					using (var ds = new DataSet("Card"))
					{
						sda.FillSchema(ds, SchemaType.Mapped, "Card");
						sda.Fill(ds, "Card");
						var dt = ds.Tables[0];
						if (dt.Rows.Count <= 0)
						{
							return;
						}

						foreach (DataRow dr in dt.Rows)
						{
							var cardNumber = Convert.ToInt32(dr["IDNUM"].ToString());
							var validDoors = GetUserValidDoors(Convert.ToUInt32(dr["IDNUM"].ToString()));
							DateTime? expiry = null;
							var lost = Convert.ToBoolean(dr["LOSTOROFFBOARD"].ToString());
							var activation = Convert.ToDateTime(dr["DATEOFACTIVATION"].ToString());

							foreach (DataRow door in validDoors.Rows)
							{
								var address = Convert.ToInt32(door["ALLOCATEDACUADDRESS"].ToString());
								var type = Convert.ToInt32(door["TIMEZONE"].ToString());
								if (dr["DateofDeactivation"] != DBNull.Value)
								{
									expiry = Convert.ToDateTime(dr["DateofDeactivation"].ToString());
								}

								DateTime nextUpdate;
								var outlook = cardNumber.ToString(type == 1 ? "{0}{1}" : "{0}{1}{2}");
								outlook += CalculateOutlook(activation, expiry, lost, out nextUpdate);

								if (outlook.Length == (type == 1 ? 49 : 8))
								{
									sData += outlook;

									if (Convert.ToDateTime(dr["NextOutlookUpdateAtTicks"].ToString()) != nextUpdate)
									{
										dr["NextOutlookUpdateAtTicks"] = nextUpdate;
										changed = true;
									}

									// The buffer is sent when cnt had reached 61 before this
									// record or when this door is the card's last one. After a
									// flush, cnt becomes 0 and the increment below makes it 1.
									if (cnt >= 61 || validDoors.Rows.IndexOf(door) == validDoors.Rows.Count - 1)
									{
										SetOutlook(address, sData, type);
										recCnt = recCnt + 1;
										cnt = 0;
										sData = string.Empty;
									}
									cnt = cnt + 1;
								}

								if (recCnt > 0)
								{
									_logger.InfoFormat("SendOutlook address {0} records {1}", address, recCnt);
									recCnt = 0;
								}
							}
						}

						// Update runs only if some card's next update time changed.
						// SqlCommandBuilder relies on the key information loaded by FillSchema to
						// build its update command.
						if (changed)
						{
							var cb = new SqlCommandBuilder(sda);
							cb.GetUpdateCommand();
							sda.Update(ds, "Card");
						}
					}
				}
			}
		}
	
		/// <summary>
		/// Adds at most one simulated row to Event per call, and only when net2TriggerEventGetCount
		/// returns rows. Both the chosen card and the chosen area are picked at random from the
		/// fetched rows.
		/// </summary>
		private void GenerateDemoEvent()
		{
			try {
				var dtNow = DateTime.Now;
				using (var ds = DataProvider.GetDataSet("net2TriggerEventGetCount"))
				{
					var dt = ds.Tables[0];
					if (dt.Rows.Count > 0)
					{
						using (var conn = new SqlConnection(DataProvider.ConnectionString))
						{
							conn.Open();
							using (var sda = new SqlDataAdapter("select * from Event", conn))
							{
								using (var dset = new DataSet("Event"))
								{
									sda.FillSchema(dset, SchemaType.Mapped, "Event");
									sda.Fill(dset, "Event");
									var rand = new Random();
									// Next(1, 100) yields 1 to 99. Draws 1 and 2 add a fixed
									// trigger event. Draws 3 to 64 add an area event with trigger
									// type 2, and draws 65 to 99 use type 1.
									var iIndex = rand.Next(1, 100);
									if (iIndex < 3)
									{
										var iPos = rand.Next(0, dt.Rows.Count);
										var row = dset.Tables["Event"].NewRow();
										row["NEWDATE"] = dtNow;
										row["TRIGGERTYPE"] = 2;
										row["INTRIGGERNUM"] = 6;
										row["TRIGGERNUM"] = 7;
										row["IDNUM"] = Convert.ToInt32(dt.Rows[iPos]["IDNUM"].ToString());
										dset.Tables["Event"].Rows.Add(row);
									}
									else
									{
										var araaMeters = new[]
										{
											new SqlParameter("@now", SqlDbType.DateTime)
											{
												Value = dtNow
											}
										};
										using (var dsAraa = DataProvider.GetDataSet("EXEC [net2ArraaGetTimeInOut] @now", araaMeters))
										{
											var dtAraa = dsAraa.Tables[0];
											if (dtAraa.Rows.Count > 0)
											{
												var iArea = rand.Next(0, dtAraa.Rows.Count);
												var row = dset.Tables["Event"].NewRow();
												var iPos = rand.Next(0, dt.Rows.Count);
												row["NEWDATE"] = dtNow;
												row["TRIGGERTYPE"] = iIndex < 65 ? 2 : 1;
												row["INTRIGGERNUM"] = 0;
												row["TRIGGERNUM"] = Convert.ToInt32(dt.Rows[iPos]["TRIGGERNUM"].ToString());
												row["IDNUM"] = Convert.ToInt32(dt.Rows[iPos]["IDNUM"].ToString());
												row["MODULE_ID"] = Convert.ToInt32(dtAraa.Rows[iArea]["MODULE_ID"].ToString());
												row["INMODULEID"] = Convert.ToInt32(dtAraa.Rows[iArea]["INMODULEID"].ToString());
												dset.Tables["Event"].Rows.Add(row);
											}
											dtAraa.Dispose();
										}
									}

									// The write-back and the newEventAdded notification, which has
									// an empty body, happen only when a row was added. The area
									// branch adds none when net2ArraaGetTimeInOut returns no rows.
									if (dset.HasChanges())
									{
										var cb = new SqlCommandBuilder(sda);
										cb.GetUpdateCommand();
										sda.Update(dset, "Event");

										var ele = Net2NotificationString("newEventAdded", "");

										RaiseRunActionEvent(ele);
									}
								}
							}
						}
					}
					dt.Dispose();
				}
			} catch (Exception ex)
			{
				// Failures are logged at Info level and not rethrown.
				_logger.InfoFormat("Event generation Error: {0}", ex.Message);
			}
		}
		
		private static void TACleanup()
		{
			DataProvider.ExecuteNonQuery("net2TimeAndAttendanceCleanup");
		}

		/// <summary>
		/// Type 1 records are sent with function 67 and all other types with 66. A false result
		/// from SendOffline is only logged.
		/// </summary>
		private static void SetOutlook(int addr, string sData, int typ)
		{
			if (SendOffline(addr, 0, typ == 1 ? 67 : 66, sData) == false)
			{
				_logger.InfoFormat("SendOffline = False");
			}
		}

		/// <summary>
		/// Returns one row per door reachable by the user through their groups where AccessMethod
		/// is 1. Each row carries the door's ACU address and timezone.
		/// </summary>
		private static DataTable GetUserValidDoors(uint userid)
		{
			const string sql = @"SELECT ds.dsID, ALLOCATEDACUADDRESS, TIMEZONE FROM dbo.DOORSET ds 
			INNER JOIN dbo.DefineLiftAccessLevelTable ulxds ON ds.dsID = ulxds.AccessLevelID 
			INNER JOIN dbo.DefineTimezonesTable uxtz ON ulxds.DoorTimezoneId = uxtz.TIMEZONEID
			INNER JOIN dbo.AccessLevelTable axd on ds.dsID = axd.AccessLevelID
			INNER JOIN dbo.DefineLiftToGroupTable ugx ON ugx.USERGROUP = axd.USERGROUP 
			WHERE (ugx.IDNUM=@userid) AND (ulxds.AccessMethod = 1)";

			var pMeters = new[]
			{
				new SqlParameter("@userid", SqlDbType.Int)
				{
					Value = userid
				}
			};

			using (var ds = DataProvider.GetDataSet(sql, pMeters))
			{
				return ds.Tables[0];
			}
		}

		/// <summary>
		/// Encodes the card state as two hex digits: a day count, or 255 for none or over 254, plus
		/// 2 if lost, 4 if an expiry date exists, and 1 if that expiry is still ahead. Example: now
		/// is 10 Mar 14:00, so dt is 9 Mar 00:00. An activation on 12 Mar gives a span of 3 days,
		/// which returns "03" with the next update 3 days from now.
		/// </summary>
		private static string CalculateOutlook(DateTime act, DateTime? exp, bool lost, out DateTime nextupd)
		{
			var valid = false;
			var expd = false;
			DateTime dt, now;
			var recalc = -1;

			now = DateTime.Now;
			// set day to and beginning of next day... required as later convert resulting fail to a 1 byte value
			// also no cards will expire for more than 255 days...
			dt = now.AddHours(now.Hour * -1);
			dt = dt.AddMinutes(now.Minute * -1);
			dt = dt.AddSeconds(now.Second * -1);
			// subtract a day... make 1 min after midnight previous day
			// thus we're really calculating with next day at midnight...
			dt = dt.AddDays(-1);	// subtract day... see note at declaration
            // A future activation takes precedence: expiry is only considered once activation is
            // on or before dt.
            if (act.Ticks > dt.Ticks)
			{
				var dtSpan = act - dt;
				recalc = (int)(dtSpan.TotalDays);
			}
			else if (exp != null)
			{
				expd = true;
				var expt = (DateTime)exp;
				if (expt.Ticks > dt.Ticks)
				{
					valid = true;
					var dtSpan = expt - dt;
					recalc = ((int)dtSpan.TotalDays) + 1;
				}
			}
			// Example: activation in the past with expiry 11 Mar 12:00 gives a span of 2.5 days,
			// truncated to 2, plus 1 gives 3. Adding 4 and 1 gives 8, so "08" is returned. With no
			// expiry, recalc stays -1 and the result is "FF".
			var val = (recalc == -1 || recalc > 254) ? 255 : recalc;
			val += lost ? 2 : 0;
			val += expd ? 4 : 0;
			val += valid ? 1 : 0;
			// Expired, lost, or undated cards are not rechecked until 1 January of the next year.
			if ((expd || lost) || recalc == -1)
			{
				nextupd = (new DateTime(now.Year + 1, 1, 1));
			} else
			{
				nextupd = now.AddDays(recalc > 254 ? recalc - 254 : recalc);
			}
			return val.ToString("X2");
		}

		/// <summary>
		/// Reads the first CARDFORMAT row's Data as an int. The 0 branch applies only when the
		/// result has no Data column.
		/// </summary>
		private static int GetWiegandSiteCode()
		{
			const string cardFormatSql = @"select Data, Attribute from dbo.tblConfig where Attribute = 'CARDFORMAT'";

			using (var ds = DataProvider.GetDataSet(cardFormatSql))
			{
				if (ds.Tables[0].Columns.Contains("Data"))
				{
					return Convert.ToInt32(ds.Tables[0].Rows[0]["Data"].ToString());
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// The comparison is strictly later than today's date, so a holiday falling today is
		/// excluded.
		/// </summary>
		private static DateTime? GetNextPublicHoliday()
		{
			DateTime? ret = null;
			const string sql = @"SELECT MIN(CONVERT(datetime,PUBLIC_Holiday)) AS Holiday
                FROM Public_and_Other_Holidays
                WHERE CONVERT(datetime,PUBLIC_Holiday) > @today";

			var dtNow = DateTime.Now;
			var pMeters = new[]
			{
				new SqlParameter("@today", SqlDbType.DateTime)
				{
					Value = dtNow.Date
				}
			};
			using (var ds = DataProvider.GetDataSet(sql, pMeters))
			{
				// MIN over no matching rows returns a single NULL row, which this check turns into
				// a null result.
				if (ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0]["Holiday"] == DBNull.Value)
				{
					return ret;
				}
				
				ret = Convert.ToDateTime(ds.Tables[0].Rows[0]["Holiday"].ToString());

				return ret;
			}
		}

		/// <summary>
		/// parameters is inserted as raw XML and command is placed inside the double-quoted
		/// attribute, so both must form well-formed XML or LoadXml throws. For example,
		/// ("resetantipassback") gives &lt;net2 command="resetantipassback"&gt;&lt;/net2&gt;.
		/// </summary>
		private static XmlDocument Net2NotificationString(string command, string parameters = "")
		{
			var xmlTrigger = new XmlDocument();
			xmlTrigger.LoadXml(string.Format("<net2 command=\"{0}\">{1}</net2>", command, parameters));
			return xmlTrigger;
		}

		/// <summary>
		/// Queues a function code with its data for an address through IOBoardSetOffline. Data is
		/// declared as VarChar with size 22.
		/// </summary>
		private static bool SendOffline(int addr, int subaddr, int func, string data = "")
		{
			var pmeters = new[]
			{
				new SqlParameter("@iAddr", SqlDbType.Int)
				{
					Value = addr
				},
				new SqlParameter("@iSubAddr", SqlDbType.Int)
				{
					Value = subaddr
				},
				new SqlParameter("@iFunc", SqlDbType.Int)
				{
					Value = func
				},
				new SqlParameter("@Data", SqlDbType.VarChar, 22)
				{
					Value = data
				}
			};

			// Any nonzero affected-row count counts as success. The log line reads DataReset for
			// every caller.
			var response =  DataProvider.ExecuteNonQuery("IOBoardSetOffline", pmeters);

			_logger.InfoFormat("DataReset address {0} {1} {2} SendOffline {3} ", addr, subaddr, func, response != 0 ? "passed" : "failed");

			return response != 0;
		}

		#endregion Commands

		#region Triggers

		/// <summary>
		/// These events are raised synchronously, so handlers fired from the polling worker run on
		/// that thread and a slow handler delays the next action.
		/// </summary>
		public event EventHandler<RunActionEventArgs> RunActionEvent;
		public event EventHandler<RunActionEventArgs> RunWirelessActionEvent;

		/// <summary>
		/// The delegate is copied to a local before the null check so an unsubscribe on another
		/// thread cannot leave it null between the check and the call.
		/// </summary>
		protected void RaiseRunActionEvent(XmlDocument xml)
		{
			var handler = RunActionEvent;
			if (handler != null)
			{
				handler(this, new RunActionEventArgs(xml));
			}
		}
		protected void RaiseRunWirelessActionEvent(XmlDocument xml)
		{
			var handler = RunWirelessActionEvent;
			if (handler != null)
			{
				handler(this, new RunActionEventArgs(xml));
			}
		}
		#endregion Triggers
	}
}
