using System;
using System.Data;
using System.Data.SqlClient;

namespace Zalleren.Net2.IOBoardInterface
{
	#region Message Exceptions

	/// <summary>
	/// Exception if the messages return Error = 1 (i.e. error flag set in ACK)
	/// </summary>
	public class MessageErrorPresentException : MessageException
	{
		/// <summary>
		/// default constructor for serialization and remoting
		/// </summary>
		public MessageErrorPresentException() : base()
		{
			// intentionally left empty
		}
		/// <summary>
		/// constructor that sets the exception description
		/// </summary>
		/// <param name="description">description of the exception</param>
		public MessageErrorPresentException (string description) : base(description)
		{
		}

		/// <summary>
		/// constructor that allows for creation of an exception with a description and pointer
		/// to the inner exception which caused this one to be raised
		/// </summary>
		public MessageErrorPresentException
					(string message, Exception innerException) :
							 base(message, innerException)
		{
			// intentionally left empty
		}

		/// <summary>
		/// constructor to allow for deserialization and remoting
		/// </summary>
		/// <exception cref="System.ArgumentNullException">The SerializationInfo is null. </exception>
		protected MessageErrorPresentException 
			(System.Runtime.Serialization.SerializationInfo info,
			 System.Runtime.Serialization.StreamingContext context) :
				base(info,context)
		{
			// intentionally left empty
		}
	}

	/// <summary>
	/// Base for all message related Exceptions
	/// </summary>
	[Serializable]
	public class MessageException : Exception
	{
		/// <summary>
		/// default constructor for serialization and remoting
		/// </summary>
		public MessageException() : base()
		{
			// intentionally left empty
		}
		/// <summary>
		/// constructor that sets the exception description
		/// </summary>
		/// <param name="description">description of the exception</param>
		public MessageException (string description) : base(description)
		{
		}

		/// <summary>
		/// constructor that allows for creation of an exception with a description and pointer
		/// to the inner exception which caused this one to be raised
		/// </summary>
		public MessageException
			(string message, Exception innerException) :
				 base(message, innerException)
		{
			// intentionally left empty
		}

		/// <summary>
		/// constructor to allow for deserialization and remoting
		/// </summary>
		/// <exception cref="System.ArgumentNullException">The SerializationInfo is null. </exception>
		protected MessageException 
			(System.Runtime.Serialization.SerializationInfo info,
			 System.Runtime.Serialization.StreamingContext context) :
				base(info,context)
		{
			// intentionally left empty
		}
	}


	/// <summary>
	/// Exception if the received message's hash check fails
	/// </summary>
	public class MessageHashException : MessageException
	{
		/// <summary>
		/// default constructor for serialization and remoting
		/// </summary>
		public MessageHashException() : base()
		{
			// intentionally left empty
		}
		/// <summary>
		/// constructor that sets the exception description
		/// </summary>
		/// <param name="description">description of the exception</param>
		public MessageHashException (string description) : base(description)
		{
		}

		/// <summary>
		/// constructor that allows for creation of an exception with a description and pointer
		/// to the inner exception which caused this one to be raised
		/// </summary>
		public MessageHashException
			(string message, Exception innerException) :
				 base(message, innerException)
		{
			// intentionally left empty
		}

		/// <summary>
		/// constructor to allow for deserialization and remoting
		/// </summary>
		/// <exception cref="System.ArgumentNullException">The SerializationInfo is null. </exception>
		protected MessageHashException 
			(System.Runtime.Serialization.SerializationInfo info,
			 System.Runtime.Serialization.StreamingContext context) :
				base(info,context)
		{
			// intentionally left empty
		}
	}

	/// <summary>
	/// Thrown if the ID in the ack message doesn't match the command message
	/// </summary>
	public class MessageIDWrongException : MessageException
	{
		/// <summary>
		/// default constructor for serialization and remoting
		/// </summary>
		public MessageIDWrongException() : base()
		{
			// intentionally left empty
		}
		/// <summary>
		/// constructor that sets the exception description
		/// </summary>
		/// <param name="description">description of the exception</param>
		public MessageIDWrongException (string description) : base(description)
		{
		}

		/// <summary>
		/// constructor that allows for creation of an exception with a description and pointer
		/// to the inner exception which caused this one to be raised
		/// </summary>
		public MessageIDWrongException
			(string message, Exception innerException) :
				 base(message, innerException)
		{
			// intentionally left empty
		}

		/// <summary>
		/// constructor to allow for deserialization and remoting
		/// </summary>
		/// <exception cref="System.ArgumentNullException">The SerializationInfo is null. </exception>
		protected MessageIDWrongException 
			(System.Runtime.Serialization.SerializationInfo info,
			 System.Runtime.Serialization.StreamingContext context) :
				base(info,context)
		{
			// intentionally left empty
		}
	}

	/// <summary>
	/// Thrown if Communication with socket broken, send unsuccessful or no data returned
	/// </summary>
	public class MessageSocketConnectionBrokenException : MessageException
	{
		/// <summary>
		/// default constructor for serialization and remoting
		/// </summary>
		public MessageSocketConnectionBrokenException() : base()
		{
			// intentionally left empty
		}
		/// <summary>
		/// constructor that sets the exception description
		/// </summary>
		/// <param name="description">description of the exception</param>
		public MessageSocketConnectionBrokenException (string description) : base(description)
		{
		}

		/// <summary>
		/// constructor that allows for creation of an exception with a description and pointer
		/// to the inner exception which caused this one to be raised
		/// </summary>
		public MessageSocketConnectionBrokenException
			(string message, Exception innerException) :
				 base(message, innerException)
		{
			// intentionally left empty
		}

		/// <summary>
		/// constructor to allow for deserialization and remoting
		/// </summary>
		/// <exception cref="System.ArgumentNullException">The SerializationInfo is null. </exception>
		protected MessageSocketConnectionBrokenException 
			(System.Runtime.Serialization.SerializationInfo info,
			 System.Runtime.Serialization.StreamingContext context) :
				base(info,context)
		{
			// intentionally left empty
		}
	}

	/// <summary>
	/// Thrown if no data received after timeout in ms
	/// </summary>
	public class MessageTimeoutException : MessageException
	{
		/// <summary>
		/// default constructor for serialization and remoting
		/// </summary>
		public MessageTimeoutException() : base()
		{
			// intentionally left empty
		}
		/// <summary>
		/// constructor that sets the exception description
		/// </summary>
		/// <param name="description">description of the exception</param>
		public MessageTimeoutException (string description) : base(description)
		{
		}

		/// <summary>
		/// constructor that allows for creation of an exception with a description and pointer
		/// to the inner exception which caused this one to be raised
		/// </summary>
		public MessageTimeoutException
			(string message, Exception innerException) :
				 base(message, innerException)
		{
			// intentionally left empty
		}

		/// <summary>
		/// constructor to allow for deserialization and remoting
		/// </summary>
		/// <exception cref="System.ArgumentNullException">The SerializationInfo is null. </exception>
		protected MessageTimeoutException 
			(System.Runtime.Serialization.SerializationInfo info,
			 System.Runtime.Serialization.StreamingContext context) :
				base(info,context)
		{
			// intentionally left empty
		}
	}

	/// <summary>
	/// Net10 DB exception
	/// </summary>
	[Serializable]
	public class Net10DbException : Exception
	{
		/// <summary>
		/// default constructor for serialization and remoting
		/// </summary>
		public Net10DbException() : base()
		{
			// intentionally left empty
		}
		/// <summary>
		/// constructor that sets the exception description
		/// </summary>
		/// <param name="description">description of the exception</param>
		public Net10DbException (string description) : base(description)
		{
		}

		/// <summary>
		/// constructor that allows for creation of an exception with a description and pointer
		/// to the inner exception which caused this one to be raised
		/// </summary>
		public Net10DbException
			(string message, Exception innerException) :
				 base(message, innerException)
		{
			// intentionally left empty
		}

		/// <summary>
		/// constructor to allow for deserialization and remoting
		/// </summary>
		/// <exception cref="System.ArgumentNullException">The SerializationInfo is null. </exception>
		protected Net10DbException 
			(System.Runtime.Serialization.SerializationInfo info,
			 System.Runtime.Serialization.StreamingContext context) :
				base(info,context)
		{
			// intentionally left empty
		}
	}

	/// <summary>
	/// Thrown if we can't get a client socket for some reason.
	/// </summary>
	public class SocketUnavailableException : MessageException
	{
		/// <summary>
		/// default constructor for serialization and remoting
		/// </summary>
		public SocketUnavailableException() : base()
		{
			// intentionally left empty
		}
		/// <summary>
		/// constructor that sets the exception description
		/// </summary>
		/// <param name="description">description of the exception</param>
		public SocketUnavailableException (string description) : base(description)
		{
		}

		/// <summary>
		/// constructor that allows for creation of an exception with a description and pointer
		/// to the inner exception which caused this one to be raised
		/// </summary>
		public SocketUnavailableException
			(string message, Exception innerException) :
				 base(message, innerException)
		{
			// intentionally left empty
		}

		/// <summary>
		/// constructor to allow for deserialization and remoting
		/// </summary>
		/// <exception cref="System.ArgumentNullException">The SerializationInfo is null. </exception>
		protected SocketUnavailableException 
			(System.Runtime.Serialization.SerializationInfo info,
			 System.Runtime.Serialization.StreamingContext context) :
				base(info,context)
		{
			// intentionally left empty
		}
	}

	#endregion

	/// <summary>
	/// Event args for a reader's firmware update. 
	/// </summary>
	public class FWUpdateEventArgs : EventArgs
	{
		private FWUpdateStatus status;
		private int m_IPDeviceID;
		private int _percentageProgress;

		/// <summary>
		/// Constructor.
		/// </summary>
		public FWUpdateEventArgs(FWUpdateStatus status, int IPDeviceID) : base()
		{
			this.status = status;
			this.m_IPDeviceID = IPDeviceID;
		}
		
		/// <summary>
		/// Constructor that includes IO Board progress updates
		/// </summary>
		/// <param name="status">The current status</param>
		/// <param name="IPDeviceID">The id of the IO Board being updated</param>
		/// <param name="progress">The progress in percent</param>
		public FWUpdateEventArgs(FWUpdateStatus status, int IPDeviceID, int progress) :
			this(status, IPDeviceID)
		{
			// The progress is stored here, but this class does not expose it; the shorter
			// constructor leaves it at 0.
			_percentageProgress = progress;
		}
		
		public FWUpdateStatus Status
		{
			get { return status; }
		}
		
		public int IPDeviceID
		{
			get { return m_IPDeviceID; }
		}
	}

	/// <summary>
	/// Holds the tamper status of the IO board's inputs.
	/// </summary>
	public class Inputs
	{

		/// <summary>
		/// There is one element per input, indexed from 0. The array length is fixed at
		/// construction, and NumInputs reports that length.
		/// </summary>
		private InputAttribs[] inputAttributes;
		private int numInputs;
		private int parentIOBoardID;
		private string source;
		/// <summary>
		/// This is the name of the stored procedure that saveSettingsToDb calls once for each
		/// input.
		/// </summary>
		private string nsp_UpdateInputs = "Net10CommSrvrSp_SetIOInputAttr";

		/// <summary>
		/// Default constructor, sets the number of inputs the access controller has. 
		/// </summary>
		/// <param name="numInputs">
		/// The number of inputs. Each input will be assigned the default input name and ID.
		/// </param>
		public Inputs(int numInputs)
		{
			uint i;
			// The guard rejects 0 and anything negative, so at least one input is required. Its
			// message says "bigger than or equal to zero", but it is the test that decides.
			if (numInputs < 1) 
				throw new ArgumentOutOfRangeException ("numInputs", numInputs, //$NON-NLS
					"invalid argument numInputs= should be bigger than or equal to zero"); //$NON-NLS
			this.numInputs = numInputs;
			this.inputAttributes = new InputAttribs[numInputs];
			// i is unsigned and numInputs is a positive int, so the comparison is done in long and
			// the loop ends correctly.
			for(i=0   ; i<numInputs ; i++)
			{
				// -1 marks an input that has no database ID yet. getSettingsFromDb overwrites it
				// for every row it reads.
				this.inputAttributes[i].inputID = -1;
				this.inputAttributes[i].name   =
				    Language.Lang.LoadStringParam(899, (i+1).ToString()); // "Input "
				// Both events start enabled. They keep that setting for any input that has no
				// matching database row.
				this.inputAttributes[i].pressedEventEnabled = true;
				this.inputAttributes[i].releasedEventEnabled = true;
			}
		}

		/// <summary>
		/// Gets the defined user input ID for a particular input on this access controller object.
		/// </summary>
		/// <param name="inputIndex">
		/// The index value of the particular input we are refering to. The inputIndex is zero-based.
		/// </param>
		/// <returns>
		/// The defined user input ID associated to the input being described by inputIndex.
		/// </returns>
		public int getInputID(uint inputIndex)
		{
			// There is no bounds check here, so an index at or past NumInputs throws
			// IndexOutOfRangeException. Before any load, the value returned is -1.
			return this.inputAttributes[inputIndex].inputID;
		}


		/// <summary>
		/// This function should be called after a an access controller object has been
		/// instantiated, but is yet to be constructed properly, in order to populate the 
		/// access controllers properties from the database. 
		/// 
		/// Assumptions that are made regarding the database that may cause a problem when
		/// CommServer development progresses:
		///		+ Records are returned from the select query in the order that they have
		///		  been stored, which is now on a less reliable informal basis, since the
		///		  recent update to the database component deprecating ADO.
		///		+ That the number of inputs currently expected by the access controller object
		///		  is equal to the number of entries in the database table.
		/// </summary>
		public void getSettingsFromDb()
		{
			// source has to hold a connection string before this is called. parentIOBoardID should
			// be set first as well: while it is still 0, the query normally returns no rows and
			// the defaults remain untouched.
			string cs_GetInputs = "SELECT * from Input WHERE IOBoardID = @IOBoardID"; //$NON-NLS
			
			using (SqlConnection cn = new SqlConnection (source))
			{
				cn.Open ();
				using (SqlCommand cmd = new SqlCommand (cs_GetInputs, cn))
				{
					cmd.Parameters.Add(new SqlParameter("@IOBoardID", System.Data.SqlDbType.Int)).Value = parentIOBoardID;
					using (SqlDataReader dr = cmd.ExecuteReader ())
					{
						int counter = 0; 
						while (dr.Read ())
						{
							// This check runs before anything is written for the row. A table
							// holding more rows than numInputs therefore throws instead of
							// overrunning the array. Fewer rows is not an error: the remaining
							// inputs keep their constructor defaults.
							if (counter >= this.numInputs)
								throw new Net10DbException("Error in query \"" + cs_GetInputs + "\". " //$NON-NLS
									                  +"Arrays overrun! It appears that the number" //$NON-NLS
									                  +" of relevant records" //$NON-NLS
									                  +" in the database table Input for the access controller currently being processed is wrong."); //$NON-NLS
							// Rows are matched to array slots by arrival order, because the query
							// has no ORDER BY. The InputNumber check below makes a row that
							// arrives out of order fail the load rather than fill the wrong slot.
							this.inputAttributes[counter].inputID = (int) dr ["InputID"]; //$NON-NLS
							// A NULL Name keeps the default "Input n" name that the constructor
							// gave this slot.
							if (Convert.IsDBNull (dr ["Name"]) == false) //$NON-NLS
								this.inputAttributes[counter].name    = (string) dr ["Name"]; //$NON-NLS
							// The query filters on IOBoardID, so this check can only fail if the
							// query text is changed. Note that the message reads column ordinal 2,
							// not the IOBoardID column by name.
							if ((int) dr ["IOBoardID"] != parentIOBoardID) //$NON-NLS
								throw new Net10DbException ("The parentIOBoardID provided (" //$NON-NLS
									+((int)dr[2]).ToString()+") doesn't match that of this class (" //$NON-NLS
									+this.parentIOBoardID.ToString()); //$NON-NLS
							// InputNumber has to equal the row's position: the first row has to be
							// 0, the next 1, and so on. A gap or a duplicate makes the whole load
							// throw, and the inputs already filled keep their new values.
							if ((int) dr ["InputNumber"] != counter) //$NON-NLS
								throw new Net10DbException ("The InputIndex provided (" //$NON-NLS
									+((int)dr["InputNumber"]).ToString()+") doesn't match that of this iteration (" //$NON-NLS
									+counter.ToString()); //$NON-NLS

							// A NULL column disables the event; otherwise the stored bit decides,
							// so 0 disables and 1 enables.
							this.inputAttributes[counter].pressedEventEnabled = 
								      !Convert.IsDBNull(dr["EventOnActive"]) && Convert.ToBoolean(dr["EventOnActive"]); //$NON-NLS
							this.inputAttributes[counter].releasedEventEnabled= 
								      !Convert.IsDBNull(dr["EventOnInactive"]) && Convert.ToBoolean(dr["EventOnInactive"]); //$NON-NLS
							counter++;
						}
						dr.Close ();
					}
				}
				cn.Close ();
			}
		}

		/// <summary>
		/// Saves our list of inputs into the network10 CommServer database. This function
		/// should be called just after having created a new instance of an IOBoard access
		/// controller class.
		/// </summary>
		public void saveSettingsToDb()
		{
			// parentIOBoardID stays 0 until ParentIOBoardID is set, because the setter rejects
			// anything below 1. This guard stops an unset object from calling the stored
			// procedure.
			if (this.parentIOBoardID < 1)
				throw new System.Data.ConstraintException
				    ("Exception in Inputs.saveInputsToDb(). Primary key, IOBoardID, not provided."); //$NON-NLS
			using (SqlConnection cn = new SqlConnection (this.source))
			{
				cn.Open ();
				using (SqlCommand sq_Update = new SqlCommand(nsp_UpdateInputs, cn))
				{
					sq_Update.CommandType = System.Data.CommandType.StoredProcedure;
					sq_Update.Parameters.Add(new SqlParameter("@InputID", System.Data.SqlDbType.Int));
					sq_Update.Parameters.Add(new SqlParameter("@EventOnActive"  , System.Data.SqlDbType.Bit));
					sq_Update.Parameters.Add(new SqlParameter("@EventOnInactive", System.Data.SqlDbType.Bit));
					sq_Update.Parameters.Add(new SqlParameter("@State"  		, System.Data.SqlDbType.Bit));
					sq_Update.Parameters.Add(new SqlParameter("@IOBoardID"  	, System.Data.SqlDbType.Int));
					sq_Update.Parameters.Add("@RecordsAffected", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.Output;
					sq_Update.Parameters.Add("@ReturnCode", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
					sq_Update.UpdatedRowSource = System.Data.UpdateRowSource.OutputParameters;

					// A single command and a single set of parameters are reused for every input;
					// only the values change between executions. Each input runs as its own call
					// with no transaction, so a failure partway through leaves the earlier inputs
					// already updated.
					for (int i = 0 ; i < this.numInputs ; i++)
					{
						// Set the parameters
						sq_Update.Parameters ["@IOBoardID"  ].Value = this.parentIOBoardID;
						// @InputID is sent the loop index (0, 1, 2...), not the inputID loaded
						// from the database. Whatever the stored procedure matches on, it gets the
						// input's position.
						sq_Update.Parameters ["@InputID"     ].Value = i;
						sq_Update.Parameters ["@EventOnActive"     ].Value = 
							this.inputAttributes[i].pressedEventEnabled;
						sq_Update.Parameters ["@EventOnInactive"     ].Value = 
							this.inputAttributes[i].releasedEventEnabled;
						// The bit sent is true only when state is exactly 1. A state of 2 or 255
						// is saved as false, so any value other than 0 or 1 is lost on a save and
						// load round trip.
						sq_Update.Parameters ["@State"     ].Value = 
							(this.inputAttributes[i].state == 1);

						// Execute the query.
						sq_Update.ExecuteNonQuery ();
					}
				}
			}
		}

		/// <summary>
		/// Configures the input with this.pressedEventEnabled = isEnabled;
		/// </summary>
		/// <param name="inputIndex">The particular input we are refering to. The inputIndex is zero-based.</param>
		/// <param name="isEnabled">True if the event is enabled.</param>
		public void confPressedEvent(uint inputIndex, bool isEnabled)
		{
			// There is no bounds check here; the array access throws IndexOutOfRangeException for
			// an index past the end. The change lives in memory only until saveSettingsToDb runs.
			inputAttributes[inputIndex].pressedEventEnabled = isEnabled;
		}

		/// <summary>
		/// Retrieves the enabled/disabled state of the "input goes active" event for the input
		/// described by the inputIndex passed.
		/// </summary>
		/// <param name="inputIndex">The particular input we are refering to. The inputIndex is zero-based.</param>
		/// <returns>True if the event is enabled, false if the event is disabled.</returns>
		public bool isPressedEventEnabled(uint inputIndex)
		{
			return inputAttributes[inputIndex].pressedEventEnabled;
		}

		/// <summary>
		/// Configures the input with this.releasedEventEnabled = isEnabled;
		/// </summary>
		/// <param name="inputIndex">The particular input we are refering to. The inputIndex is zero-based.</param>
		/// <param name="isEnabled">True if the event is enabled.</param>
		public void confReleasedEvent(uint inputIndex, bool isEnabled)
		{
			// As with confPressedEvent, the change is in memory only, and an out-of-range index
			// throws IndexOutOfRangeException.
			inputAttributes[inputIndex].releasedEventEnabled = isEnabled;
		}

		/// <summary>
		/// Retrieves the enabled/disabled state of the "input goes inactive" event for the input
		/// described by the inputIndex passed.
		/// </summary>
		/// <param name="inputIndex">The particular input we are refering to. The inputIndex is zero-based.</param>
		/// <returns>True if the event is enabled, false if the event is disabled.</returns>
		public bool isReleasedEventEnabled(uint inputIndex)
		{
			return inputAttributes[inputIndex].releasedEventEnabled;
		}

		/// <summary>
		/// This interfaced will allow a caller to treat an Inputs object like an array. 
		/// Syntax:
		///		myAccessController.Inputs[i]
		/// </summary>
		public byte this [int index]
		{
			get
			{
				// This indexer throws ArgumentException for a bad index, unlike the methods above,
				// which let the array throw.
				if (index < 0 || index >= inputAttributes.Length) 
					throw new ArgumentException("We checked, but the index was out of " //$NON-NLS
						+"bounds yet again: "+inputAttributes.Length.ToString(), "inputAttributes"); //$NON-NLS
				// state is never filled in by getSettingsFromDb, so it stays 0 until it is set
				// through an indexer.
				return inputAttributes[index].state;
			}
			set
			{
				if (index >= 0 && index < this.inputAttributes.Length)
				{
					inputAttributes[index].state = value;
					return;
				}
				throw new ArgumentException("we checked, but the index was out of bounds: " //$NON-NLS
					+this.inputAttributes.Length.ToString(), "Input Attributes");		     //$NON-NLS
				
			}
		}

		/// <summary>
		/// Same as above, but for a uint.
		/// </summary>
		public byte this [uint index]
		{
			get
			{
				// A uint can never be negative, so only the upper bound needs checking.
				if (index >= this.inputAttributes.Length) 
					throw new ArgumentException ("we checked, but the index was out of " //$NON-NLS
						+ "bounds", "input attributes"); //$NON-NLS
				return inputAttributes[index].state;
			}
			set
			{
				if (index < this.inputAttributes.Length)
				{
					inputAttributes[index].state = value;
					return;
				}
				throw new ArgumentException ("we checked, but the index was out of bounds: " //$NON-NLS
					+ this.inputAttributes.Length.ToString(), "Input Attributes"); //$NON-NLS
				
			}
		}
		
		/// <summary>
		/// Returns the number of inputs in the inputsAttributes array.
		/// </summary>
		public int NumInputs { get { return this.inputAttributes.Length; } }

		/// <exception cref="ArgumentOutOfRangeException">
		/// If value is less than 1.
		/// </exception>
		public int ParentIOBoardID {
			get { return this.parentIOBoardID; }
			set 
			{ 
				// Zero is rejected too, which keeps the "not set" state that saveSettingsToDb
				// tests for distinct from any valid ID.
				if (value <= 0) 
					throw new ArgumentOutOfRangeException("ParentIOBoardID", //$NON-NLS
						value, "The parent access controller ID should always be " //$NON-NLS
						+ "greater than zero."); //$NON-NLS
				this.parentIOBoardID = value; 
			}
		}

		public string Source {
			get { return this.source; }
			set { this.source = value; }
		}
	}

}
