using System;
using System.Reflection;
using System.Collections;
using System.Net;
using Zalleren.Net2.CommsServerUtils;


namespace Zalleren.Net2.IOBoardInterface
{
	/// <summary>
	/// The classes within the Zalleren.Net2 namespace are oriented towards forming an abstraction of the NET2 access control hardware, 
	/// allowing functions to be performed upon distinct objects rather than using the less direct programming methods of the NET2 API.
	/// IOBoardCollection is an IEnumerator collection class that holds IOBoard objects
	/// This is a collection class for IO Boards.  MAC Address string is used as keys to this object collection.
	/// </summary>
	public class IOBoardsCollection:IIOBoardsCollection, IEnumerator, IEnumerable
	{
		//-->
		private readonly static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		Net10Ctrl parent = null;
		/// <summary>
		/// -1 means "before the first item". The collection is its own enumerator, so this single
		/// position is shared by every foreach over the same instance.
		/// </summary>
		private int cPosition = -1;	//current position used to enumerate object via for each loops
		/// <summary>
		/// Holds the MAC strings in sorted order. It gives the index order for GetIOBoard(int) and
		/// enumeration, while oValues does the lookup by key.
		/// </summary>
		private ArrayList oKeys	   = new ArrayList();
		private Hashtable oValues = new Hashtable();
		//<--

		/// <summary>
		/// class constructor
		/// </summary>
		public IOBoardsCollection(Net10Ctrl Parent)
		{
			parent = Parent;
		}

		/// <summary>
		/// This function is purely for idesposing of all resources
		/// </summary>
		public void Close()
		{
			if(oValues != null)
			{
				// Each board's handlers are detached before the board is closed, so nothing is
				// forwarded to the controller from a board being shut down.
				foreach(IOBoard iob in oValues.Values)
				{
					iob.Heartbeat					-= new EventHandler(Net10_Heartbeat);
					iob.GoneOnline					-= new EventHandler(Net10_GoneOnline);
					iob.GoneOffline					-= new EventHandler(Net10_GoneOffline);
					iob.FirmwareUpdateProgressEvent -= new IPDevice.FirmwareUpdateProgressEventHandler(Net10_FirmwareUpdateComplete);
					iob.Net10NewHWEvent				-= new IPDevice.Net10NewHWEventHandler(Net10_NewHWEvent);
					iob.Net10NewEvent				-= new IPDevice.Net10NewEventHandler(iob_Net10NewEvent);

					iob.Net10InputPressedEvent		-= new IOBoard.Net10InputPressedEventHandler(Net10_InputPressed);
					iob.Net10InputReleasedEvent		-= new IOBoard.Net10InputReleaseEventHandler(Net10_InputReleased);
					iob.Net10OutputEnergisedEvent	-= new IOBoard.Net10OutputEnergisedEventHandler(Net10_OutputEnergised);
					iob.Net10OutputDeenergisedEvent	-= new IOBoard.Net10OutputDeenergisedEventHandler(Net10_OutputDeengergised);

					iob.Close();
				}
				oValues.Clear();
			}

			// oKeys is emptied after oValues, so both stores end up empty together.
			if(oKeys != null)
				oKeys.Clear();
		}

		/// <summary>
		/// Adds a new IOBoard using the IOBoard's MAC Address as the collection key. This method is used when a device is detected from API.
		/// </summary>
		/// <param name="iob">Net 2.0 Advanced Reader GPIO. </param>
		public void Add(IOBoard iob)
		{
			if(oValues.ContainsKey(iob.MacAddress.Value))
				throw new ArgumentException("An IOBoard with this MAC address is already in the collection.");
			iob.Heartbeat					+= new EventHandler(Net10_Heartbeat);
			// The board is handed to the controller's device monitor, and its forwarding handlers
			// are attached around that call.
			parent.AddDeviceToDeviceMonitor(iob);
			iob.FirmwareUpdateProgressEvent += new IPDevice.FirmwareUpdateProgressEventHandler(Net10_FirmwareUpdateComplete);
			iob.Net10NewHWEvent				+= new IPDevice.Net10NewHWEventHandler(Net10_NewHWEvent);
			iob.Net10NewEvent				+= new IPDevice.Net10NewEventHandler(iob_Net10NewEvent);

			iob.Net10InputPressedEvent		+= new IOBoard.Net10InputPressedEventHandler(Net10_InputPressed);
			iob.Net10InputReleasedEvent		+= new IOBoard.Net10InputReleaseEventHandler(Net10_InputReleased);
			iob.Net10OutputEnergisedEvent	+= new IOBoard.Net10OutputEnergisedEventHandler(Net10_OutputEnergised);
			iob.Net10OutputDeenergisedEvent	+= new IOBoard.Net10OutputDeenergisedEventHandler(Net10_OutputDeengergised);

			//Add access unit to collection
			oKeys.Add(iob.MacAddress.Value); 
			iob.GoneOnline					+= new EventHandler(Net10_GoneOnline);
			iob.GoneOffline					+= new EventHandler(Net10_GoneOffline);
			// Re-sorting after every insert means indices are not stable. For example, with keys
			// "B" and "C" held, adding "A" moves "B" from index 0 to index 1.
			oKeys.Sort();

			// Hashtable.Add throws ArgumentException when this MAC is already a key.
			oValues.Add(iob.MacAddress.Value, iob);
		}

		/// <summary>
		/// Checks whether an IOBoard with the given MAC Address is held in the collection
		/// </summary>
		/// <param name="macAddress">MAC Address of IOBoard</param>
		public bool ContainsKey(MACAddress macAddress)
		{
			return oValues.ContainsKey(macAddress.Value);
		}

		/// <summary>
		/// Adds a new IOBoard using the IOBoard's MAC Address as the collection key. This method is used when a device is detected from calling GetDevices
		/// </summary>
		/// <param name="macAddress" type="MACAddress">MAC Address of IOBoard</param>
		/// <param name="ipAddress" type="IPAddress">IP Address of IOBoard</param>
		///<returns>IOBoard from collection</returns>
		public IOBoard Add(MACAddress macAddress, IPAddress ipAddress)
		{
			// A MAC that is already held gets null back, and the existing board is left untouched.
			if(!oValues.ContainsKey(macAddress.Value))
			{
				// The board is created here, so this collection owns its subscriptions from the
				// start.
				IOBoard iob = new IOBoard(macAddress,ipAddress,10);

				//Add access unit to collection
				oKeys.Add(macAddress.Value);
				oKeys.Sort();
				// The monitor registration is undone in Remove through
				// RemoveDeviceFromDeviceMonitor.
				parent.AddDeviceToDeviceMonitor(iob);
				iob.Heartbeat					+= new EventHandler(Net10_Heartbeat);
				iob.GoneOnline					+= new EventHandler(Net10_GoneOnline);
				iob.GoneOffline					+= new EventHandler(Net10_GoneOffline);
				iob.FirmwareUpdateProgressEvent += new IPDevice.FirmwareUpdateProgressEventHandler(Net10_FirmwareUpdateComplete);
				iob.Net10NewHWEvent				+= new IPDevice.Net10NewHWEventHandler(Net10_NewHWEvent);
				iob.Net10NewEvent				+= new IPDevice.Net10NewEventHandler(iob_Net10NewEvent);

				iob.Net10InputPressedEvent		+= new IOBoard.Net10InputPressedEventHandler(Net10_InputPressed);
				iob.Net10InputReleasedEvent		+= new IOBoard.Net10InputReleaseEventHandler(Net10_InputReleased);
				iob.Net10OutputEnergisedEvent	+= new IOBoard.Net10OutputEnergisedEventHandler(Net10_OutputEnergised);
				iob.Net10OutputDeenergisedEvent	+= new IOBoard.Net10OutputDeenergisedEventHandler(Net10_OutputDeengergised);
				oValues.Add(macAddress.Value, iob);
				return iob;
			}
			return null;
		}

		/// <summary>
		/// Removes existing IOBoards from the hashtable.
		/// </summary>
		public bool Remove(MACAddress macAddr)
		{
			// An unknown MAC returns false and changes nothing.
			if(oValues.ContainsKey(macAddr.Value))
			{
				IOBoard iob = (IOBoard)oValues[macAddr.Value];
				iob.FirmwareUpdateProgressEvent -= new IPDevice.FirmwareUpdateProgressEventHandler(Net10_FirmwareUpdateComplete);
				iob.Net10NewHWEvent				-= new IPDevice.Net10NewHWEventHandler(Net10_NewHWEvent);
				iob.Net10NewEvent				-= new IPDevice.Net10NewEventHandler(iob_Net10NewEvent);

				iob.Net10InputPressedEvent		-= new IOBoard.Net10InputPressedEventHandler(Net10_InputPressed);
				iob.Net10InputReleasedEvent		-= new IOBoard.Net10InputReleaseEventHandler(Net10_InputReleased);
				iob.Net10OutputEnergisedEvent	-= new IOBoard.Net10OutputEnergisedEventHandler(Net10_OutputEnergised);
				iob.Net10OutputDeenergisedEvent	-= new IOBoard.Net10OutputDeenergisedEventHandler(Net10_OutputDeengergised);

				// Both stores must lose the key together; otherwise Count and the index order
				// would drift from the lookup table.
				oKeys.Remove(macAddr.Value);
				oValues.Remove(macAddr.Value);
				iob.GoneOffline					-= new EventHandler(Net10_GoneOffline);
				iob.Heartbeat					-= new EventHandler(Net10_Heartbeat);
				parent.RemoveDeviceFromDeviceMonitor(iob);
				iob.GoneOnline					-= new EventHandler(Net10_GoneOnline);
				return true;
			}
			else
				return false;
		}
		
		/// <summary>
		/// Removes all the existing IOBoards from the collection
		/// </summary>
		/// <returns></returns>
		public bool Clear()
		{
			// The result reports only whether clearing threw; the exception is logged, not
			// rethrown.
			bool bSuccess = false;
			try{
				// The enumeration position is rewound as well, so a later MoveNext starts from an
				// empty collection rather than a stale index.
				cPosition = -1;
				oValues.Clear();
				oKeys.Clear();
				bSuccess = true;
			}
			catch(Exception ex)
			{
				logger.Error(ex.ToString());
				bSuccess = false;
			}
			return bSuccess;
		}

		/// <summary>
		/// Gets the IOBoard object based MAC Address key passed in as a parameter
		/// </summary>
		/// <param name="macAddr">MAC Address of IOBoard</param>
		public IOBoard GetIOBoard(MACAddress macAddr)
		{
			if(oValues.ContainsKey(macAddr.Value))
				return (IOBoard)oValues[macAddr.Value];
			else
				return null;
		}
		
		/// <summary>
		/// Returns IOBoard Object based on index
		/// </summary>
		/// <param name="i">Index</param>
		public IOBoard GetIOBoard(int i)
		{
			// Only the upper bound is checked, so a negative index reaches the ArrayList indexer,
			// which throws.
			if(i < oKeys.Count)
			{
				return (IOBoard)oValues[oKeys[i]];
			}
			else
				return null;
		}

		#region //--> Properties
		/// <summary>
		///Returns the number of IOBoards in the collection.
		/// </summary>
		public int Count { get{ return oKeys.Count; }}
		#endregion


		/// <summary>
		/// required for IEnumerator
		/// </summary>
		/// <returns>IEnumerator</returns>
		public IEnumerator GetEnumerator()
		{
			// This returns the collection itself rather than a fresh enumerator. Starting a new
			// foreach, including a nested one, rewinds the position of any loop already running.
			Reset(); //reset position for safety
			return this;
		}

		/// <summary>
		/// Move on to next item within collection
		/// </summary>
		public bool MoveNext()
		{
			cPosition++;
			// Once the position passes the last key, this stays false until Reset or GetEnumerator
			// rewinds it.
			if(cPosition < oKeys.Count)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Reset Current Enumerator position back to first item within collection
		/// </summary>
		public void Reset()
		{
			cPosition = -1;
		}
		
		object IEnumerator.Current 
		{
			get{
				// Reading Current before MoveNext, or after MoveNext has returned false, indexes
				// oKeys out of range and the ArrayList throws.
				return oValues[oKeys[cPosition]];
			}
		}


		/// <summary>
		/// returns the existing item within the collection as an IOBoard object
		/// </summary>
		public IOBoard Current
		{
			get{ return (IOBoard)oValues[oKeys[cPosition]]; }
		}


		#region //-->", "New Event handlers
		/// <summary>
		/// Each forwarding handler catches and logs its own exception, so a failure in the
		/// controller never propagates back into the board that raised the event.
		/// </summary>
		public void Net10_Detected(object sender, Net10AddressArgs e)
		{
			try{parent.Net10DeviceDetected(sender,e); }
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}
		
		public void Net10_GoneOffline(object sender, EventArgs e)
		{
			IOBoard iob = (IOBoard)sender;
			try{
				//If Online Status = OFFLINE ensure that Not our connection is OFFLINE
				if(iob.OnlineStatus == GlobalDefs.ONLINE_STATUS.OFFLINE)
					parent.Net10DeviceGoneOffline(sender, e);
			}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}

		public void Net10_GoneOnline(object sender, EventArgs e)
		{
			try{parent.Net10DeviceGoneOnline(sender, e);}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}
		

		public void Net10_InputPressed(object sender, HardwareEventArgs e)
		{
			try{parent.Net10DeviceInputPressed(sender, e);}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}
		public void Net10_InputReleased(object sender, HardwareEventArgs e)
		{
			try{parent.Net10DeviceInputReleased(sender,e);}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}

		public void Net10_OutputEnergised(object sender, HardwareEventArgs e)
		{
			try{parent.Net10DeviceOutputEnergised(sender,e);}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}
		public void Net10_OutputDeengergised(object sender, HardwareEventArgs e)
		{
			try{parent.Net10DeviceOutputDeenergised(sender, e);}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}

		public void Net10_Heartbeat(object sender, EventArgs e)
		{
			try{parent.Net10DeviceHeartbeat(sender,e);}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}
		public void Net10_FirmwareUpdateComplete(object sender, FWUpdateEventArgs e)
		{
			try{parent.Net10FWUpdateComplete(sender,e);}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}

		void Net10_NewHWEvent(object sender, Net10NewHWEventArgs e)
		{
			try{
				parent.Net10NewHWEvent(sender,e);
			}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}
		void iob_Net10NewEvent(object sender, EventArgs e)
		{
			try{
				parent.Net10NewEvent(sender,e);
			}
			catch(Exception ex){ logger.Error(ex.ToString()); }
		}
		#endregion
	}
}
