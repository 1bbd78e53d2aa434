/*
 * Represents one networked I/O board and turns calls from the rest of the service into XML
 * messages sent through the base device's SendMessage. Board state lives in two lists, _inputs and
 * _outputs, which ConfigureIO and SaveAllSettingsToDb load from and save to the database using the
 * board's IPDeviceID. Status reads run either directly or on the thread pool through the Queue
 * methods, guarded by two locked flags. Each read snapshots the lists, asks the board, rewrites
 * the lists from bit 0 of each returned byte and, when asked, raises the Net10 events from the
 * change bits. Configuration runs on a background thread per board, which Close stops and waits
 * for.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Net;
using System.Threading;
using System.IO;
using System.Reflection;
using log4net;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Language;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.IOBoardInterface
{
	public sealed class IOBoard : IPDevice, IIOBoard
	{
		/// <summary>
		/// Values are compared as numbers, so Success_RemoveAction equals Success and
		/// Fail_DeleteAction equals Fail. A switch cannot list both names of a pair as separate
		/// cases, and ToString may print either name.
		/// </summary>
		public enum CommandHandlerStatus
		{
			Success = 0,
			Fail = 1,
			Expired = 2,
			InvalidRequest = 3,
			// Names the command queue (TriggersActions) uses: it deletes an action on the first
			// three and keeps it for another try on NotActioned.
			Success_RemoveAction = Success,
			Fail_DeleteAction = Fail,
			Success_FailedDeleteAction = 4,
			NotActioned = 5
		}

		// Firmware images: the registry value FIRMWARE_BASE_PATH_KEY under FIRMWARE_SECTION holds
		// the folder, and a file name below is appended to it.
		public const string FIRMWARE_SECTION = @"\Net2\IOBoard";
		public const string FIRMWARE_BASE_PATH_KEY = "Firmware";
		public const string FIRMWARE_FILENAME_V1 = @"\IOBoardRev1.hex";
		public const string FIRMWARE_FILENAME_V2 = @"\IOBoardRev2.hex";
		public const string FIRMWARE_FILENAME_BOOTSECTOR = @"\IOBoardBootSector.hex";

		//-----------------------------
		// Net10 event delegates and definitions

		public delegate void Net10InputPressedEventHandler(object sender, HardwareEventArgs e);
		public delegate void Net10InputReleaseEventHandler(object sender, HardwareEventArgs e);
		public delegate void Net10OutputEnergisedEventHandler(object sender, HardwareEventArgs e);
		public delegate void Net10OutputDeenergisedEventHandler(object sender, HardwareEventArgs e);

		public event Net10InputPressedEventHandler Net10InputPressedEvent;
		public event Net10InputReleaseEventHandler Net10InputReleasedEvent;
		public event Net10OutputEnergisedEventHandler Net10OutputEnergisedEvent;
		public event Net10OutputDeenergisedEventHandler Net10OutputDeenergisedEvent;

		//-------------------------

		private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Arrays indexed from 0 to INPUT_MAX-1 and OUTPUT_MAX-1. The read methods overwrite them,
		/// and the event generators compare them against snapshots taken before each read.
		/// </summary>
		private readonly Inputs _inputs;
		private readonly Outputs _outputs;

		/// <summary>
		/// Each in-progress flag has its own lock, so an I/O read and an input-only read can be
		/// pending at the same time.
		/// </summary>
		private readonly object _readingIoStateLock = new object();
		private readonly object _readingInputStateLock = new object();

		//=============== INITIALISE =================

		public IOBoard(MACAddress macAddress, IPAddress ipAddress, uint port) : base(macAddress, ipAddress, port)
		{
			Nsp_IsIOBoardInDb = "Zalleren.Net2.ConnectionServiceLib.IOBoards.usp_IsIOBoardInDB";
			Nsp_UpdateStatus = "Zalleren.Net2.ConnectionServiceLib.IOBoards.usp_UpdateIOBoardStatus";
			Nsp_UpdateCurrentIP = "Zalleren.Net2.ConnectionServiceLib.IOBoards.usp_UpdateIOBoardCurrentIPAddress";
			Nsp_UpdateIOBoard = "Zalleren.Net2.ConnectionServiceLib.IOBoards.usp_UpdateIOBoard";
			Nsp_AddSessionKey = "Zalleren.Net2.ConnectionServiceLib.IOBoards.usp_AddIOBoardSessionKey";

			// Source on the right reads this board's ConnectionString, so both lists start with
			// the base device's connection string. Later changes reach them through the Source
			// setter.
			_outputs = new Outputs((int)Outputs.eOutput.OUTPUT_MAX) {Source = Source};
			_inputs = new Inputs((int)Device.eDevice.INPUTStates.INPUT_MAX) {Source = Source};
		}

		//========= EXTERNAL VISIBILITY JUNCTION =========
		// Interface implementation functions. The code is similar to that in other DeviceInterfaces
		// but applicable to the IOBoard only.

		public override void SaveAllSettingsToDb()
		{
			logger.Info("Database update - IOB, DevID: " + IPDeviceID);

			// Both lists are saved after ParentIOBoardID is assigned and after the base record is
			// saved, so each list writes using the board's current ID.
			_inputs.ParentIOBoardID = IPDeviceID;
			_outputs.ParentIOBoardID = IPDeviceID;  //junction box ID key
			base.SaveAllSettingsToDb();
			_inputs.saveSettingsToDb();
			_outputs.saveSettingsToDb();
		}

		/// <summary>
		/// Runs IOBoardConfigurator on a named background thread, so the call returns at once. A
		/// second call while that thread is alive only logs.
		/// </summary>
		public void StartConfigure(bool updateFirmware, bool markAsConfiguring)
		{
			// A thread that is no longer alive is treated as finished. Its configurator gets an
			// abort request and the thread is dropped so that a fresh one can start.
			if (_configThread != null && !_configThread.IsAlive)
			{
				if (_iobConfig != null)
					_iobConfig.AbortRequest();
				_configThread = null;
			}
			// After the block above, the field is either null or a live thread, so this test fails
			// only while a configuration is still running.
			if (_configThread == null || !_configThread.IsAlive)
			{
				_configThread = new Thread(() =>
				{
					// The configurator is created on the new thread, so _iobConfig keeps its
					// earlier value until this lambda runs.
					_iobConfig = new IOBoardConfigurator(this, updateFirmware);
					_iobConfig.ConfiguratorHandler(markAsConfiguring);
				})
				{ Name = "IOBoardConfigurator-" + MacAddress.FormattedValue, IsBackground = true };
				_configThread.Start();
			}
			else
			{
				logger.InfoFormat("Attempt to configure IOBoard while already going... Thread == null? {0}, Thread State? {1}",
					_configThread == null, _configThread != null ? _configThread.ThreadState.ToString() : "Null Thread");
			}
		}

		/// <summary>
		/// Reloads the lists and builds the input XML but never sends it, since attemptUpdateDevice
		/// is false.
		/// </summary>
		public void ConfigureIO()
		{
			ConfigureIO(false);
		}

		/// <summary>
		/// Reloads both lists from the database for the current IPDeviceID, then builds one
		/// input-config element per row of usp_GetInputConfig. A row with OutputInputID 3 and
		/// INPUT_OPERN_TMR 10 gives
		/// &lt;i3&gt;&lt;toggle&gt;A&lt;/toggle&gt;&lt;open&gt;FF&lt;/open&gt;&lt;close&gt;FF&lt;/close&gt;&lt;/i3&gt;.
		/// A null timer gives toggle 0, and with no rows the string stays empty.
		/// </summary>
		public void ConfigureIO(bool attemptUpdateDevice)
		{
			_inputs.ParentIOBoardID = IPDeviceID;
			_inputs.getSettingsFromDb();
			_outputs.ParentIOBoardID = IPDeviceID;
			_outputs.getSettingsFromDb();

			var input = new StringBuilder();
			SqlParameter[] parameters =
			{
				new SqlParameter("@decDeviceID", SqlDbType.Int)
			};
			parameters[0].Value = IPDeviceID;
			var ds = DataProvider.GetDataSet("usp_GetInputConfig", parameters);

			if (ds.Tables[0].Rows.Count > 0)
			{
				foreach (DataRow dr in ds.Tables[0].Rows)
				{
					var index = (int)dr["OutputInputID"];
					var openClose = 0;
					if (!dr.IsNull("INPUT_OPERN_TMR"))
					{
						openClose = (int)dr["INPUT_OPERN_TMR"];
					}
					input.Append(string.Format(CultureInfo.InvariantCulture, InputConfTemplate, index, openClose));
				}
			}

			// The XML goes to the board only when requested and when the firmware version, with
			// its dots removed and read as an integer, reaches GEN2_FW_VER; for example "2.1.5"
			// becomes 215. A version holding other non-digit characters makes int.Parse throw.
			if (attemptUpdateDevice && int.Parse(_firmwareVersion.Replace(".", "")) >= GEN2_FW_VER)
			{
				SetInputConfig(input.ToString());
			}
		}

		public Outputs outputState
		{
			get { return _outputs; }
		}

		public Inputs InputState
		{
			get { return _inputs; }
		}

		/// <summary>
		/// Returns Fail without sending when the board is not online. Success means SendMessage
		/// returned, and its exceptions reach the caller. Output 5 produces
		/// &lt;o05&gt;&lt;data&gt;OPEN&lt;/data&gt;&lt;/o&gt;.
		/// </summary>
		public CommandHandlerStatus OpenOutput(int outputIndex)
		{
			var retVal = CommandHandlerStatus.Success;
			if (OnlineStatus == GlobalDefs.ONLINE_STATUS.ONLINE)
			{
				SendMessage(fnCode.SET_OUTPUT, Encoding.ASCII.GetBytes("<o" + outputIndex.ToString("D2") + "><data>OPEN</data></o>"));
			}
			else
			{
				retVal = CommandHandlerStatus.Fail;
			}
			return retVal;
		}

		/// <summary>
		/// Adds a duration element in milliseconds: output 2 for 3000 gives
		/// &lt;o02&gt;&lt;data&gt;OPEN&lt;/data&gt;&lt;duration&gt;3000ms&lt;/duration&gt;&lt;/o&gt;.
		/// </summary>
		public CommandHandlerStatus OpenOutput(int outputIndex, int duration)
		{
			var retVal = CommandHandlerStatus.Success;
			if (OnlineStatus == GlobalDefs.ONLINE_STATUS.ONLINE)
			{
				SendMessage(fnCode.SET_OUTPUT, Encoding.ASCII.GetBytes("<o" + outputIndex.ToString("D2") + "><data>OPEN</data><duration>" + duration.ToString() + "ms</duration></o>"));

			}
			else
			{
				retVal = CommandHandlerStatus.Fail;
			}
			return retVal;
		}

		/// <summary>
		/// Uses CLEAR_OUTPUT rather than SET_OUTPUT, with CLOSE as the data. Offline returns Fail
		/// without sending.
		/// </summary>
		public CommandHandlerStatus CloseOutput(int outputIndex)
		{
			var retVal = CommandHandlerStatus.Success;
			if (OnlineStatus == GlobalDefs.ONLINE_STATUS.ONLINE)
			{
				SendMessage(fnCode.CLEAR_OUTPUT, Encoding.ASCII.GetBytes("<o" + outputIndex.ToString("D2") + "><data>CLOSE</data></o>"));
			}
			else
			{
				retVal = CommandHandlerStatus.Fail;
			}
			return retVal;
		}

		/// <summary>
		/// Expects a document whose root is state, holding before and after elements, and sends
		/// only the inner XML of state/after. Within before, each child named outputN whose data is
		/// "-" gets the current state of output N. For example,
		/// &lt;output3&gt;&lt;data&gt;-&lt;/data&gt;&lt;/output3&gt; becomes CLOSE when
		/// outputState[3] is 0 and OPEN otherwise.
		/// </summary>
		public CommandHandlerStatus SetOutputs(string xml)
		{
			var retVal = CommandHandlerStatus.Fail;

			if (OnlineStatus == GlobalDefs.ONLINE_STATUS.ONLINE)
			{
				var beforeAfter = new XmlDocument();
				XmlNode beforeNode;
				int index;

				// A null resolver stops the parser from fetching external entities or DTDs.
				beforeAfter.XmlResolver = null;
				beforeAfter.LoadXml(xml);
				beforeNode = beforeAfter.DocumentElement.SelectSingleNode("before");
				if (beforeNode != null)
				{
					foreach (XmlNode outputNode in beforeNode)
					{
						XmlNode data = outputNode.SelectSingleNode("data");
						if (data != null)
						{
							if (data.InnerText == "-")
							{
								index = Convert.ToInt32(outputNode.Name.Replace("output", string.Empty));
								data.InnerText = (outputState[index] == 0) ? "CLOSE" : "OPEN";
							}
						}
					}
				}
				// Parsing happens before this try, so malformed XML, or an output name that is not
				// "output" plus digits, throws to the caller. Only errors from here on, including
				// a missing state/after node, are logged and leave the result as Fail.
				try
				{
					SendMessage(fnCode.SET_MULTIPLE_OUTPUTS, Encoding.ASCII.GetBytes(beforeAfter.SelectSingleNode("state/after").InnerXml));
					retVal = CommandHandlerStatus.Success;
				}
				catch (Exception ex)
				{
					logger.Error("Exception writing output state to IOBoard: ", ex);
				}
			}
			else
			{
				logger.Info("Attempt to set outputs while IOBoard offline");
			}

			return retVal;
		}

		/// <summary>
		/// Send failures are logged with the XML and swallowed, so callers such as ConfigureIO are
		/// not told whether the board took it.
		/// </summary>
		public void SetInputConfig(string xml)
		{
			try
			{
				logger.InfoFormat("IOB.SetInputConfig(): Input Config updated: {0}", xml);
				SendMessage(fnCode.SET_INPUT_CONFIG, Encoding.ASCII.GetBytes(xml));
			}
			catch (Exception)
			{
				logger.ErrorFormat("IOB.SetInputConfig(): Input Config updated: {0}", xml);
			}
		}

		public void EraseCards()
		{
			SendMessage(fnCode.ERASE_CARDS);
		}

		public void EraseSiteCards(string xml)
		{
			SendMessage(fnCode.ERASE_SITE_CODE, Encoding.ASCII.GetBytes(xml));
		}

		public void EraseAllCards()
		{
			SendMessage(fnCode.ERASE_ALL_CARDS);
		}

		public void SetDoorOpenDuration(uint doorOpenDuration)
		{
			// The duration is sent as decimal text, so 5000 becomes <long>5000</long>.
			SendMessage(fnCode.SET_DOOR_OPEN_TIME, string.Format("<long>{0}</long>", doorOpenDuration));
		}

		public void AddCards(string xml)
		{
			SendMessage(fnCode.ADD_CARD, Encoding.ASCII.GetBytes(xml));
		}

		public void AddSiteCode(string xml)
		{
			SendMessage(fnCode.ADD_SITE_CODE, Encoding.ASCII.GetBytes(xml));
		}

		/// <summary>
		/// Sets the board's clock to the server's UTC time as a date XML with two-digit fields (the
		/// year prints all its digits), then records the outcome.
		/// </summary>
		public void SelfTest()
		{
			string status = "IO Board Communication OK";
			DateTime serverTime = DateTime.UtcNow;
			try
			{
				SendMessage(fnCode.SET_CURRENT_TIME, Encoding.ASCII.GetBytes("<date><year>" + serverTime.Year.ToString("D2") +
									"</year><month>" + serverTime.Month.ToString("D2") + "</month>" +
									"<day>" + serverTime.Day.ToString("D2") + "</day>" +
									"<hour>" + serverTime.Hour.ToString("D2") + "</hour>" +
									"<minute>" + serverTime.Minute.ToString("D2") + "</minute>" +
									"<second>" + serverTime.Second.ToString("D2") + "</second></date>"));
				status = MacAddress.FormattedValue + " IO Board Communication OK";
			}
			catch (MessageErrorPresentException e)
			{
				status = MacAddress.FormattedValue + " IO Board Communication Error - Response: " + e.Message;
			}
			finally
			{
				// The log file is opened in the working directory and overwritten on each run, so
				// it holds only the latest result.
				var logFile = new StreamWriter("IOBoardCommsTest.log");
				logFile.WriteLine(status);
				logFile.Close();
			}
		}

		/// <summary>
		/// A read is queued only when none is marked in progress and the board is online. The flag
		/// is set before queuing and cleared in the worker's finally, so a read that throws still
		/// lets the next request through.
		/// </summary>
		public void QueueGetIOState()
		{
			if (!ReadingIoState)
			{
				if (OnlineStatus == GlobalDefs.ONLINE_STATUS.ONLINE)
				{
					ReadingIoState = true;
					ThreadPool.QueueUserWorkItem(GetIOStateWorker, this);
				}
			}
		}

		/// <summary>
		/// Input-only counterpart of QueueGetIOState, with its own flag and lock.
		/// </summary>
		public void QueueGetInputState()
		{
			if (!ReadingInputState)
			{
				if (OnlineStatus == GlobalDefs.ONLINE_STATUS.ONLINE)
				{
					ReadingInputState = true;
					ThreadPool.QueueUserWorkItem(GetInputStateWorker, this);
				}
			}
		}

		private void GetInputStateWorker(object objectState)
		{
			try
			{
				((IOBoard)objectState).GetInputState(true);
			}
			catch (Exception ex)
			{
				logger.Error("Exception reading IOB inputs:", ex);
			}
			finally
			{
				ReadingInputState = false;
			}
		}

		/// <summary>
		/// Runs on a pool thread with events enabled. Exceptions are logged here rather than left
		/// to escape the pool thread.
		/// </summary>
		private void GetIOStateWorker(object objectState)
		{
			try
			{
				((IOBoard)objectState).GetIOState(true);
			}
			catch (HWInaccessibleException hwe)
			{
				//could be that the NET2 API is not installed and so HardwareClient cannot be connected to
				logger.Debug("Unable to (dis)able event sensing Net2 API Installed?", hwe);
			}
			catch (Exception ex)
			{
				logger.Error("Exception reading IOB Status", ex);
			}
			finally
			{
				ReadingIoState = false;
			}
		}

		/// <summary>
		/// Reads inputs and outputs in one GET_IO_STATUS exchange. The snapshots are copied before
		/// sending so the event generators can compare old and new states.
		/// </summary>
		public void GetIOState(bool fireEvents)
		{
			byte[] resp;
			byte[] statePchg;
			int iPchg;
			byte[] inputsNow = new byte[System.Convert.ToInt32(Device.eDevice.INPUTStates.INPUT_MAX)];
			for (int index = 0; index < (int)Device.eDevice.INPUTStates.INPUT_MAX; index++)
			{
				inputsNow[index] = _inputs[index];
			}
			byte[] outputsNow = new byte[(int)Outputs.eOutput.OUTPUT_MAX];
			for (int index = 0; index < (int)Outputs.eOutput.OUTPUT_MAX; index++)
			{
				outputsNow[index] = _outputs[(int)index];
			}
			SendMessage(fnCode.GET_IO_STATUS);

			// _responseMessage is filled by SendMessage. Any code other than RESP_SUCCESS leaves
			// both lists, the events and the database untouched.
			switch (_responseMessage.ResponseCode)
			{
				case messageResponse.RESP_SUCCESS:
					// The first eight characters of the reply data hold the input bytes and the
					// rest hold the output bytes.
					resp = HexFunctions.HexEncStrToByteArray(_responseMessage.Data.Substring(0, 8)); //First part will always be inputs
					iPchg = 0;
					statePchg = HexFunctions.HexEncStrToByteArray(_responseMessage.Data.Substring(8)); //Get the output states, when available
					// The same index walks both arrays up to INPUT_MAX, so the output part must
					// decode to at least INPUT_MAX bytes. Bit 0 of each byte is the current state:
					// 0x05 sets ON and 0x04 sets OFF.
					for (; iPchg < (int)Device.eDevice.INPUTStates.INPUT_MAX; iPchg++)
					{
						if ((resp[iPchg] & 0x01) == 0x01) { _inputs[iPchg] = (byte)Device.eDevice.INPUTStates.INPUT_ON; } else { _inputs[iPchg] = (byte)Device.eDevice.INPUTStates.INPUT_OFF; }
						if ((statePchg[iPchg] & 0x01) == 0x01) { _outputs[iPchg] = (byte)Device.eDevice.OUTPUTStates.OUTPUT_ON; } else { _outputs[iPchg] = (byte)Device.eDevice.OUTPUTStates.OUTPUT_OFF; }
					}

					// Events fire before the save, and only this event path writes the new states
					// to the database.
					if (fireEvents)
					{
						GenerateInputChangedEvents(resp, inputsNow);
						GenerateOutputChangedEvents(statePchg, outputsNow);
						_inputs.saveSettingsToDb();
						_outputs.saveSettingsToDb();
					}
					break;
			}
		}

		/// <summary>
		/// Bit 0 is already applied to _inputs, and here bits 1 and 2 (mask 0x06) mark a change. A
		/// non-zero mask first fires Pressed if the input was OFF or Released if it was ON, and the
		/// later checks add follow-up events. Example: previous state OFF with reply 0x02 leaves
		/// the input OFF, giving Pressed then Released. Previous OFF with reply 0x05 gives Pressed,
		/// Released, Pressed.
		/// </summary>
		public void GenerateInputChangedEvents(byte[] resp, byte[] prevState)
		{
			// One args object is reused for every index and every raise, with Type and SubType
			// rewritten each time, so a handler that keeps it sees later values.
			var newEventArgs = new HardwareEventArgs();

			for (uint index = 0; index < (uint)Device.eDevice.INPUTStates.INPUT_MAX; index++)
			{
				newEventArgs.Index = index;
				newEventArgs.ID = _inputs.getInputID(index);
				newEventArgs.IOBoardID = IPDeviceID;

				if ((resp[index] & 0x06) == 0)
				{
					continue;
				}

				if (prevState[index] == (byte)Device.eDevice.INPUTStates.INPUT_OFF)
				{
					OnNet10InputPressedEvent(newEventArgs);
				}
				if (prevState[index] == (byte)Device.eDevice.INPUTStates.INPUT_ON)
				{
					OnNet10InputReleasedEvent(newEventArgs);
				}

				/* A release event arrives before the press event
				 */
				if (prevState[index] == (byte)Device.eDevice.INPUTStates.INPUT_OFF && _inputs[index] == (byte)Device.eDevice.INPUTStates.INPUT_OFF)
				{
					OnNet10InputReleasedEvent(newEventArgs);
				}
				else if (prevState[index] == (byte)Device.eDevice.INPUTStates.INPUT_ON && _inputs[index] == (byte)Device.eDevice.INPUTStates.INPUT_ON)
				{
					OnNet10InputPressedEvent(newEventArgs);
				}
				else if (prevState[index] == (byte)Device.eDevice.INPUTStates.INPUT_OFF && _inputs[index] == (byte)Device.eDevice.INPUTStates.INPUT_ON)
				{
					if ((resp[index] & 0x06) == 0x04 || (resp[index] & 0x06) == (byte)Device.eDevice.INPUTStates.INPUT_PRESS_RELEASE)
					{
						OnNet10InputReleasedEvent(newEventArgs);
						OnNet10InputPressedEvent(newEventArgs);
					}
				}
				else if (prevState[index] == (byte)Device.eDevice.INPUTStates.INPUT_ON)
				{
					// Reached only when the input was ON and is now OFF, since ON-ON was handled
					// above. Only the two mixed flag values add Pressed then Released.
					if (_inputs[index] == (byte)Device.eDevice.INPUTStates.INPUT_OFF)
					{
						if ((resp[index] & 0x06) == (byte)Device.eDevice.INPUTStates.INPUT_RELEASE_PRESS
							|| (resp[index] & 0x06) == (byte)Device.eDevice.INPUTStates.INPUT_PRESS_RELEASE)
						{
							OnNet10InputPressedEvent(newEventArgs);
							OnNet10InputReleasedEvent(newEventArgs);
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirrors GenerateInputChangedEvents for outputs, with Energised in place of Pressed and
		/// De-energised in place of Released, comparing against the Outputs.eOutput values.
		/// </summary>
		public void GenerateOutputChangedEvents(byte[] resp, byte[] prevState)
		{
			var newEventArgs = new HardwareEventArgs();

			for (uint index = 0; index < (uint)Outputs.eOutput.OUTPUT_MAX; index++)
			{
				newEventArgs.Index = index;
				newEventArgs.IOBoardID = IPDeviceID;
				newEventArgs.ID = _outputs.getOutputID(index);

				if ((resp[index] & 0x06) == 0)
				{
					continue;
				}
				if (prevState[index] == (byte)Outputs.eOutput.OUTPUT_OFF)
				{
					OnNet10OutputEnergisedEvent(newEventArgs);
				}
				if (prevState[index] == (byte)Outputs.eOutput.OUTPUT_ON)
				{
					OnNet10OutputDeenergisedEvent(newEventArgs);
				}

				/* A release event arrives before the press event
				 */
				if (prevState[index] == (byte)Outputs.eOutput.OUTPUT_OFF && _outputs[index] == (byte)Outputs.eOutput.OUTPUT_OFF)
				{
					OnNet10OutputDeenergisedEvent(newEventArgs);
				}
				else if (prevState[index] == (byte)Outputs.eOutput.OUTPUT_ON && _outputs[index] == (byte)Outputs.eOutput.OUTPUT_ON)
				{
					OnNet10OutputEnergisedEvent(newEventArgs);
				}
				else if (prevState[index] == (byte)Outputs.eOutput.OUTPUT_OFF && _outputs[index] == (byte)Outputs.eOutput.OUTPUT_ON)
				{
					if ((resp[index] & 0x06) == 0x04
						|| (resp[index] & 0x06) == (byte)Outputs.eOutput.OUTPUT_PRESS_RELEASE)
					{
						OnNet10OutputDeenergisedEvent(newEventArgs);
						OnNet10OutputEnergisedEvent(newEventArgs);
					}
				}
				else if (prevState[index] == (byte)Outputs.eOutput.OUTPUT_ON)
				{
					if (_outputs[index] == (byte)Outputs.eOutput.OUTPUT_OFF)
					{
						if ((resp[index] & 0x06) == (byte)Outputs.eOutput.OUTPUT_RELEASE_PRESS
							|| (resp[index] & 0x06) == (byte)Outputs.eOutput.OUTPUT_PRESS_RELEASE)
						{
							OnNet10OutputEnergisedEvent(newEventArgs);
							OnNet10OutputDeenergisedEvent(newEventArgs);
						}
					}
				}
			}
		}

		/// <summary>
		/// Like GetIOState but for inputs only: the whole reply is decoded as input bytes, and
		/// nothing is saved to the database.
		/// </summary>
		public void GetInputState(bool fireEvents)
		{
			byte[] resp;
			var inputsNow = new byte[(int)Device.eDevice.INPUTStates.INPUT_MAX];
			for (int index = 0; index < (int)Device.eDevice.INPUTStates.INPUT_MAX; index++)
			{
				inputsNow[index] = _inputs[index];
			}
			SendMessage(fnCode.GET_INPUT_STATUS);
			switch (_responseMessage.ResponseCode)
			{
				case messageResponse.RESP_SUCCESS:
					resp = HexFunctions.HexEncStrToByteArray(_responseMessage.Data);
					int iPchg = 0;
					for (; iPchg < (int)Device.eDevice.INPUTStates.INPUT_MAX; iPchg++)
					{
						if ((resp[iPchg] & 0x01) == 0x01) { _inputs[iPchg] = (byte)Device.eDevice.INPUTStates.INPUT_ON; } else { _inputs[iPchg] = (byte)Device.eDevice.INPUTStates.INPUT_OFF; }
					}
					if (fireEvents)
					{
						GenerateInputChangedEvents(resp, inputsNow);
					}
					break;
			}
		}

		/// <summary>
		/// Decodes the whole reply as output bytes, with bit 0 giving ON or OFF. No database save
		/// follows.
		/// </summary>
		public void GetOutputState(bool fireEvents)
		{
			byte[] resp;
			var outputsNow = new byte[(int)Outputs.eOutput.OUTPUT_MAX];
			for (int index = 0; index < (int)Outputs.eOutput.OUTPUT_MAX; index++)
			{
				outputsNow[index] = _outputs[index];
			}
			SendMessage(fnCode.NOT_SUPPORTED);
			switch (_responseMessage.ResponseCode)
			{
				case messageResponse.RESP_SUCCESS:
					resp = HexFunctions.HexEncStrToByteArray(_responseMessage.Data);
					int iPchg = 0;
					for (; iPchg < (int)Outputs.eOutput.OUTPUT_MAX; iPchg++)
					{
						if ((resp[iPchg] & 0x01) == 0x01) { _outputs[iPchg] = (byte)Outputs.eOutput.OUTPUT_ON; } else { _outputs[iPchg] = (byte)Outputs.eOutput.OUTPUT_OFF; }
					}
					if (fireEvents)
					{
						GenerateOutputChangedEvents(resp, outputsNow);
					}
					break;
			}
		}

		/// <summary>
		/// Raises the public event only when a handler is attached and the input's pressed event is
		/// enabled in _inputs, but OnNewEvent is called in every case.
		/// </summary>
		private void OnNet10InputPressedEvent(HardwareEventArgs newEventArgs)
		{
			logger.Debug("Input Pressed " + newEventArgs.Index);
			if (Net10InputPressedEvent != null && _inputs.isPressedEventEnabled(newEventArgs.Index))
			{
				/* This is a programatically initiated event though the event arguments are passed as
				 * if at the request of the IOBoard
				 */
				newEventArgs.SubType = EventSubType.Manual;
				newEventArgs.Type = EventType.InputPressed;

				Net10InputPressedEvent(this, newEventArgs);
			}
			OnNewEvent(new EventArgs());
		}

		/// <summary>
		/// Gated the same way through the released-event flag, and it also always calls OnNewEvent.
		/// </summary>
		private void OnNet10InputReleasedEvent(HardwareEventArgs newEventArgs)
		{
			logger.Debug("Input Released " + newEventArgs.Index);
			if (Net10InputReleasedEvent != null && _inputs.isReleasedEventEnabled(newEventArgs.Index))
			{
				/* This is a programatically initiated event though the event arguments are passed as
				 * if at the request of the IOBoard
				 */
				newEventArgs.SubType = EventSubType.Manual;
				newEventArgs.Type = EventType.InputReleased;

				Net10InputReleasedEvent(this, newEventArgs);
			}
			OnNewEvent(new EventArgs());
		}

		/// <summary>
		/// Unlike the input raisers, the output raisers do not call OnNewEvent.
		/// </summary>
		private void OnNet10OutputEnergisedEvent(HardwareEventArgs newEventArgs)
		{
			logger.Debug("Output Energised " + newEventArgs.Index);
			if (Net10OutputEnergisedEvent != null && _outputs.isEnergisedEventEnabled(newEventArgs.Index))
			{
				/* This is a programatically initiated event though the event arguments are passed as
				 * if at the request of the IOBoard
				 */
				newEventArgs.SubType = EventSubType.Manual;
				newEventArgs.Type = EventType.OutputEnergised;

				Net10OutputEnergisedEvent(this, newEventArgs);
			}
		}

		private void OnNet10OutputDeenergisedEvent(HardwareEventArgs newEventArgs)
		{
			logger.Debug("Output De-energised " + newEventArgs.Index);
			if (Net10OutputDeenergisedEvent != null && _outputs.isDeenergisedEventEnabled(newEventArgs.Index))
			{
				/* This is a programatically initiated event though the event arguments are passed as
				 * if at the request of the IOBoard
				 */
				newEventArgs.SubType = EventSubType.Manual;
				newEventArgs.Type = EventType.OutputDeenergised;

				Net10OutputDeenergisedEvent(this, newEventArgs);
			}
		}

		public override string ToString()
		{
			return "IO Board:" + MacAddress + ", IP_Address:" + IPAddress;
		}

		/// <summary>
		/// Setting Source pushes the connection string into both lists, so their database reads and
		/// writes use the same source as the board.
		/// </summary>
		public string Source
		{
			get { return ConnectionString; }
			set
			{
				ConnectionString = value;
				_inputs.Source = ConnectionString;
				_outputs.Source = ConnectionString;
			}
		}

		//============= Thread Safe Bool ============

		//---------
		private bool ReadingIoState
		{
			get
			{
				lock (_readingIoStateLock)
				{
					return _readingIOState;
				}
			}
			set
			{
				lock (_readingIoStateLock)
				{
					_readingIOState = value;
				}
			}
		}

		//---------
		private bool ReadingInputState
		{
			get
			{
				lock (_readingInputStateLock)
				{
					return _readingInputState;
				}
			}
			set
			{
				lock (_readingInputStateLock)
				{
					_readingInputState = value;
				}
			}
		}

		/// <summary>
		/// Asks the configurator to stop, then Join waits with no timeout, so Close returns only
		/// after the configurator thread's work has ended.
		/// </summary>
		public void Close()
		{
			if (_iobConfig != null)
			{
				_iobConfig.AbortRequest();
				_iobConfig = null;
			}

			if (_configThread != null)
			{
				_configThread.Join();
				_configThread = null;
			}
		}

		private Thread _configThread;
		private IOBoardConfigurator _iobConfig;

		/// <summary>
		/// ConfigureIO fills this with the input index and the timer in uppercase hex.
		/// </summary>
		private const string InputConfTemplate = "<i{0}><toggle>{1:X}</toggle><open>FF</open><close>FF</close></i{0}>";
		private bool _readingInputState;
		private bool _readingIOState;
	}
}
