using System;
using System.Data;
using System.Data.SqlClient;

namespace Zalleren.Net2.IOBoardInterface
{
	///<summary>
	///Outputs class that stores details about the current IO Board
	///</summary>
	public class Outputs
	{
		/// <summary>
		/// Output levels as a board reports them (see Device.eDevice.INPUTStates).
		/// </summary>
		public enum eOutput : byte
		{
			OUTPUT_OFF = 0,
			OUTPUT_ON = 1,
			OUTPUT_RELEASE_PRESS = 0x02,
			OUTPUT_PRESS_RELEASE = 0x06,
			/// <summary>Number of outputs: the 4 bytes of the output part of a reply</summary>
			OUTPUT_MAX = 4
		}

		private OutputAttribs[] outputAttributes;
		private int numOutputs;
		private int parentIOBoardID;
		private string source;

		private string nsp_UpdateOutputs = "nsp_UpdateUsbOutputs";
		private string getSelectPrefix = "SELECT * FROM tblUsbOutput where FK_USBIOBoardID = ";

		/// <summary>
		/// create an instance of the <c>Outputs</c> class for the specified amount of
		/// Outputs on an IO board.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">numOutputs must be greater than 0</exception>
		public Outputs( int numOutputs )
		{
			// Zero or negative counts are rejected here, so the array always holds at least one
			// output.
			if ( numOutputs < 1 )
				throw new ArgumentOutOfRangeException( "numOutputs", numOutputs, "numOutputs must be greater than or equal to 0" );
			this.numOutputs = numOutputs;
			outputAttributes = new OutputAttribs[numOutputs];
			for ( uint outputCount = 0; outputCount < numOutputs; outputCount++ )
			{
				// Default name is a localised string with the 1-based output number, e.g. index 0
				// gives text containing "1". A non-null Name column loaded later replaces it.
				outputAttributes[outputCount].name = Zalleren.Net2.Language.Lang.LoadStringParam( 7417, new object[] { ( outputCount + 1 ).ToString() } );
				// -1 marks an output not yet loaded from the database; getOutputID returns it
				// until getSettingsFromDb fills the slot.
				outputAttributes[outputCount].outputID = -1;
				outputAttributes[outputCount].energisedEventEnabled = true;
				outputAttributes[outputCount].deenergisedEventEnabled = true;
			}
		}

		/// <summary>
		/// Looks up the Database ID (NOT actual output number) for a specified output
		/// </summary>
		/// <param name="outputIndex">The 0 based index of the output to find the ID of</param>
		/// <returns>The Database ID for the specified output
		///
		/// If this is called before getSettingsFromDB() it will return -1
		/// </returns>
		public int getOutputID( uint outputIndex )
		{
			// The index is not range-checked here; an index at or past the output count throws
			// IndexOutOfRangeException.
			return outputAttributes[outputIndex].outputID;
		}

		/// <summary>
		/// Load all of the settings for the outputs from the database
		/// </summary>
		/// <exception cref="Net10DbException">Thrown if the database does not contain the desired amount of outputs</exception>
		/// <example><code>
		/// string source = "SERVER=localhost;uid=<user>;pwd=<password>;database=" + settings.databaseName;
		/// inputs inputsToUse = new inputs(8);
		/// inputsToUse.Source = source;
		/// inputsToUse.getSettingsFromDB();
		/// </code></example>
		public void getSettingsFromDb()
		{
			// The board ID is appended straight into the SQL text. It is an int, so the text holds
			// only digits and an optional sign.
			string selectCmd = getSelectPrefix + parentIOBoardID;

			using ( SqlConnection myConnection = new SqlConnection( source ) )
			{
				myConnection.Open();
				using ( SqlCommand myCommand = new SqlCommand( selectCmd, myConnection ) )
				using ( SqlDataReader myReader = myCommand.ExecuteReader() )
				{
					int count = 0;
					while ( myReader.Read() )
					{
						// Checked before writing so that an extra row throws instead of
						// overrunning the array. Fewer rows than outputs is not an error; the
						// remaining slots keep their constructor defaults.
						if ( count >= numOutputs )
							throw new Net10DbException( "The Database does not contain as many outputs for this iobpoard as the outputs object expected, Command: '" + selectCmd + "'" );
						// Columns are read by position: 0 is the row ID, 2 the board foreign key
						// and 3 the output number. Changing the column order of tblUsbOutput
						// breaks these casts and checks.
						outputAttributes[count].outputID = (int)myReader[0];

						if ( !(Convert.IsDBNull(myReader["Name"] )) )
						outputAttributes[count].name = (string)myReader["Name"];

						// The column values are cast to int, so a NULL in column 2 or 3 throws
						// InvalidCastException rather than Net10DbException.
						if ( (int)myReader[2] != parentIOBoardID )
							throw new Net10DbException( "The Database outputs Field FK_USBIOBoardID's value of " +
	                                                    ((int)myReader["FK_USBIOBoardID"]).ToString() +
														" does not match the outputs parentIOBoardID of " + parentIOBoardID.ToString() );
						// Rows must come back in output-number order 0, 1, 2 and so on, with no
						// gaps, since the row position is matched against OutputNumber. The query
						// has no ORDER BY, so this depends on the order the server returns.
						if ( (int)myReader[3] != count )
							throw new Net10DbException( "The Database outputs Field OutputNumber's value of " +
	                                                    ((int)myReader["OutputNumber"]).ToString() +
														" does not match the current ouput being worked on so far (" + count.ToString() + ")" );

						// The flag takes the stored bit value; NULL gives false.
						outputAttributes[count].energisedEventEnabled = Convert.IsDBNull(myReader["RaiseOnEnergising"]) ? false : Convert.ToBoolean(myReader["RaiseOnEnergising"]);
						outputAttributes[count].deenergisedEventEnabled = Convert.IsDBNull(myReader["RaiseOnDeenergising"]) ? false : Convert.ToBoolean(myReader["RaiseOnDeenergising"]);
						count++;
					}
					myReader.Close();
				}

				myConnection.Close();
			}
		}

		/// <summary>
		/// Save all of the settings for the outputs from to the database
		/// </summary>
		/// <exception cref="System.Data.ConstraintException">thrown if the "FK_USBIOBoardID" (ParentIOBoardID) is less than 1</exception>
		/// <example><code>
		///
		/// string source = "SERVER=localhost;uid=<user>;pwd=<password>;database=" + settings.databaseName;
		/// outputs outputsToUse = new outputs(8);
		/// outputsToUse.Source = source;
		/// outputsToUse.getSettingsFromDB();
		///
		/// //User modifies settings
		///
		/// if ( complete == true )
		///	{
		///	outputsToUse.saveSettingsToDB();
		///	}
		///
		/// </code></example>
		public void saveSettingsToDb()
		{
			// Checked before opening the connection, so a board ID that was never set (still 0)
			// fails without touching the database.
			if ( parentIOBoardID < 1 )
				throw new ConstraintException( "The parentIOBoardID (FK_USBIOBoardID) must be greater than or equal to 0." );
			using ( SqlConnection myConnection = new SqlConnection( source ) )
			{
				myConnection.Open();

				using ( SqlCommand myCommand = new SqlCommand( nsp_UpdateOutputs, myConnection ) )
				{
					myCommand.CommandType = CommandType.StoredProcedure;
					// Parameters are reached by index below, so this order must match: 1 board, 2
					// number, 3 energised, 4 de-energised, 5 state.
					myCommand.Parameters.Add( "@PK_USBOutputID", SqlDbType.Int ).Direction = System.Data.ParameterDirection.Output;
					// This name has no leading @, unlike the others.
					myCommand.Parameters.Add( new SqlParameter( "FK_USBIOBoardID", SqlDbType.Int ) );
					myCommand.Parameters.Add( new SqlParameter( "@OutputNumber", SqlDbType.Int ) );
					myCommand.Parameters.Add( new SqlParameter( "@RaiseOnEnergising", SqlDbType.Bit ) );
					myCommand.Parameters.Add( new SqlParameter( "@RaiseOnDeenergising", SqlDbType.Bit ) );
					myCommand.Parameters.Add( new SqlParameter( "@State", SqlDbType.Bit ) );
					myCommand.Parameters.Add( "RETURN_VALUE", SqlDbType.Int ).Direction = System.Data.ParameterDirection.ReturnValue;
					myCommand.UpdatedRowSource = UpdateRowSource.OutputParameters;
					int count;
					// The command and its parameters are reused for every output; only their
					// values change. Each output is a separate call with no transaction, so a
					// failure partway leaves the earlier outputs saved.
					for ( count = 0; count < numOutputs; count++ )
					{
						myCommand.Parameters[1].Value = parentIOBoardID;
						myCommand.Parameters[2].Value = count;
						myCommand.Parameters[3].Value = outputAttributes[count].energisedEventEnabled;
						myCommand.Parameters[4].Value = outputAttributes[count].deenergisedEventEnabled;
						// Only a state of exactly 1 is saved as true; 0 and any other byte value
						// are saved as false.
						myCommand.Parameters[5].Value = ( ( outputAttributes[count].state == 1 ) == true );
						myCommand.ExecuteNonQuery();
					}
				}
			}
		}


		/// <summary>
		/// allows the user to decide whether an energised event is generated
		/// when this output is put into an energised state.
		/// </summary>
		/// <param name="outputIndex">The index of the output to configure</param>
		/// <param name="isEnabled">True if an energised event should be generated</param>
		public void confEnergisedEvent( uint outputIndex, bool isEnabled )
		{
			outputAttributes[outputIndex].energisedEventEnabled = isEnabled;
		}

		/// <summary>
		/// find out whether an energised event is generated
		/// when this output is put into an energised state.
		/// </summary>
		/// <param name="outputIndex">The index of the output to check</param>
		/// <returns>True if an energised event is configured for this ouput.</returns>
		public bool isEnergisedEventEnabled( uint outputIndex )
		{
			return outputAttributes[outputIndex].energisedEventEnabled;
		}

		/// <summary>
		/// allows the user to decide whether a deenergised event is generated
		/// when this output is put into a deenergised state.
		/// </summary>
		/// <param name="outputIndex">The index of the output to configure</param>
		/// <param name="isEnabled">True if a deenergised event should be generated</param>
		public void confDeenergisedEvent( uint outputIndex, bool isEnabled )
		{
			outputAttributes[outputIndex].deenergisedEventEnabled = isEnabled;
		}

		/// <summary>
		/// find out whether a deenergised event is generated
		/// when this output is put into a deenergiseded state.
		/// </summary>
		/// <param name="outputIndex">The index of the output to check</param>
		/// <returns>True if an deenergiseded event is configured for this ouput.</returns>
		public bool isDeenergisedEventEnabled( uint outputIndex )
		{
			return outputAttributes[outputIndex].deenergisedEventEnabled;
		}



		/// <summary>
		/// Set or get the value of an output.
		/// </summary>
		/// <param name="index">The index of the output to get or set</param>
		/// <exception cref="System.ArgumentException">
		///numOutputs must be less than or equal to object length and greater than or equal to 0
		/// </exception>
		public byte this[int index]
		{
			get
			{
				// Negative and too-large indexes both throw ArgumentException. The parameter name
				// given is numOutputs, not index.
				if ((index >= 0)&&(index < this.outputAttributes.Length))
				{
					return outputAttributes[index].state;
				}
				else
				{
					throw new ArgumentException("numOutputs must be less than or equal to object length(" + outputAttributes.Length.ToString(), "numOutputs");
				}
			}
			set
			{
				if ((index >= 0)&&(index < this.outputAttributes.Length))
				{
					outputAttributes[index].state = value;
				}
				else
				{
					throw new ArgumentException("numOutputs must be less than or equal to object length (" + outputAttributes.Length.ToString(), "numOutputs");
				}
			}
		}

		/// <summary>
		/// Set or get the value of an output.
		/// </summary>
		/// <param name="index">The index of the output to get or set</param>
		/// <exception cref="System.ArgumentException">
		///numOutputs must be less than or equal to object length and greater than or equal to 0
		/// </exception>
		public byte this[uint index]
		{
			get
			{
				// A uint cannot be negative, so only the upper bound needs checking.
				if (index < outputAttributes.Length)
				{
					return outputAttributes[index].state;
				}
				else
				{
					throw new ArgumentException("numOutputs must be less than or equal to object length", "numOutputs");
				}
			}
			set
			{
				if (index < outputAttributes.Length)
				{
					outputAttributes[index].state = value;
				}
				else
				{
					throw new ArgumentException("numOutputs must be less than or equal to object length("+ outputAttributes.Length.ToString(), "numOutputs");
				}
			}
		}
		/// <summary>
		/// Read-only. Returns the number of outputs this object is set up to hold
		/// </summary>
		public int NumOutputs
		{
			// Equal to numOutputs, since the array is sized once in the constructor and never
			// replaced.
			get{ return outputAttributes.Length; }
		}

		/// <summary>
		/// Get or set the Database ID (NOT actual output number) that is the parent of these outputs
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// the value must be greater than 0
		/// </exception>
		public int ParentIOBoardID
		{
			get{ return parentIOBoardID; }
			set
			{
				// Zero and negatives are rejected; the exception names numOutputs although it
				// refers to the board ID.
				if (value <= 0)
					throw new ArgumentOutOfRangeException("numOutputs", value, "numOutputs must be greater than or equal to 0");
				parentIOBoardID = value;
			}
		}
		/// <summary>
		/// Get or set the value of the source of the database to get and set
		/// the outputs values from
		/// </summary>
		/// <example><code>
		/// string source = "SERVER=localhost;uid=<user>;pwd=<password>;database=" + settings.databaseName;
		/// inputs inputsToUse = new inputs(8);
		/// inputsToUse.Source = source;
		/// inputsToUse.getSettingsFromDB();
		/// </code></example>
		public string Source
		{
			get{ return source; }
			set{ source = value; }
		}

	}
}
