using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Security.Authentication;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using log4net;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using Zalleren.Net2.AirCommsServer;
using Zalleren.Net2.Language;
using Zalleren.Net2.Interfaces;

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// DoorManager class
    /// </summary>
    public static class DoorManager
    {
        /// <summary>
        /// Value the parameters are substituted into; this is the <c>Command</c> element with a single XML tag as a placeholder <c>Parameters</c>
        /// </summary>
        private const string BASE_XML = "<?xml version=\"1.0\"?><Net2><Command>{0}</Command><Parameters>{1}</Parameters></Net2>";

        /// <summary>
        /// Prototype for the address parameter XML, used in certain of the door commands
        /// </summary>
        /// <remarks>
        /// Contains a label for the <c>COLLECTION</c> parameter the values are derived from: <c>ADDRESSES</c>, and a placeholder for <c>DeviceName</c>, used by the diagnostics system
        /// </remarks>
        private const string ADDR_PARAMETER_XML = "<Addrs>{0}</Addrs><DeviceName>ACU:{0}</DeviceName>";

        /// <summary>
        /// Prototype for the open door command <c>OPENDOORSEX</c>
        /// </summary>
        private const string OPEN_DOOR_EX = "<Addrs>{0}</Addrs><OutputID>{1}</OutputID><Operation>{2}</Operation><DoorOpenTime>{3}</DoorOpenTime><EventID>{4}</EventID><SubEventID>{5}</SubEventID><FlashReaderID>{6}</FlashReaderID>";

        /// <summary>
        /// Prototype for the open door command parameter for NANO devices
        /// </summary>
        private const string OPEN_DOOR_DEVICE_PARAMETER_XML = "<Device><SerialNumber>{0}</SerialNumber><Duration>{1}</Duration></Device>";

        /// <summary>
        /// Response returned by the comms server when a command could not be issued
        /// </summary>
        private const string ISSUE_COMMAND_FAILED_RESPONSE = "<Net2>error</Net2>";

        /// <summary>
        /// Comms server open door command
        /// </summary>
        private const string OPEN_DOOR_COMMAND = "OPENDOORS";

        /// <summary>
        /// Comms server detect command
        /// </summary>
        private const string DETECT_COMMAND = "DETECT";

        /// <summary>
        /// Comms server add ACU command
        /// </summary>
        private const string ADD_ACU_COMMAND = "ADDACU";
        /// <summary>
        /// Comms server easyprox diagnostic command
        /// </summary>
        private const string EASYPROX_DIAG = "GETEASYPROXDIAGNOSTICS";

        /// <summary>
        /// Log4net logger
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Extender code

        /// <summary>
        /// Open Door Extension - locks the door with an optional delay and flashes the LED
        /// </summary>
        /// <param name="commsServer">Currently this is the AirCommsServer singleton passed directly from Net2.EngineManager, rather than
        /// Net2.EngineManager.CommandSvr</param>
        /// <param name="address">This is the ACU address or the AirAddress of the NANO controlling the door</param>
        /// <param name="relay">The subaddress pin on the ACU or NANO - the numbers that are associated with an IO card</param>
        /// <param name="function">This is the function ID of the command: 0 = Latch, 1 = Unlatch, 2 = Toggle</param>
        /// <param name="doorOpenTime">This is the time the door should be held open for in MILLISECONDS</param>
        /// <param name="ledFlash">This specifies how the LED should flash</param>
        /// <returns>True if the desired device type is successfully opened</returns>
        public static bool ControlDoorEx(ICommsServer commsServer, int address, byte relay, byte function, uint doorOpenTime, byte ledFlash)
        {
            // Each public entry point first checks who is calling: it takes the text after the
            // last '=' in the calling assembly's full name, which is the public key token, and
            // compares it ordinally with a literal.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            // Any other token, including "null" for an unsigned assembly, logs the method name and
            // throws AuthenticationException before any database or comms work starts.
            if ("f7be9bd48a130581".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("ControlDoorEx Error");
                throw new AuthenticationException();
            }

            // Starts true, so an address with no DEVICE row, more than one row, a non-numeric
            // DeviceType or an unlisted device type still returns true. Only a non-pulsed NANO
            // request sets it to false.
            bool success = true; //If no ACU or NANO is found at all connected to the address the function still reports success

            //Param for the search/detect for sprites
            SqlParameter[] param =
            {
                new SqlParameter("@Address", SqlDbType.NVarChar, 18)
                    {
                        // The stored procedure takes the address as text up to 18 characters. A
                        // uint or int always fits, since the longest is 11 characters.
                        Value = address.ToString()
                    }
            };

            //Dataset to hold the search result ~~ SELECT DeviceType FROM DEVICE WHERE SerialNumber = [ADDRESS]
            using (DataSet ds = DataProvider.GetDataSet("SEL_INT_DetectAcu", param))
            {
                //If the search/detect is successful begin
                if (ds.Tables[0].Rows.Count == 1)
                {
                    // The type is parsed from the cell's text, so a DBNull cell gives an empty
                    // string, fails TryParse and is skipped the same as an unknown type.
                    int iDeviceType;
                    //Get the row
                    DataRow drDevice = ds.Tables[0].Rows[0];
                    //Is DeviceType in the row null, then...
                    if (drDevice["DeviceType"] != null)
                    {
                        //Try a dummy parse of the byte to an Integer - if it is ok, then its safe to continue
                        if (int.TryParse(drDevice["DeviceType"].ToString(), out iDeviceType))
                        {
                            //Set up a devicetype with the integer value obtained from the search
                            Zalleren.Net2.CommsServerUtils.DeviceType deviceType = (DeviceType)iDeviceType;
                            //Switch the type based upon the comms server utils Acutype
                            switch (deviceType)
                            {
                                //If it is a card reader based ACU begin
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Acu100:
                                // Card-reader controllers get the command from the comms server
                                // passed in, not from the air comms server.
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Acu500:
                                // The substitution order matters. The command name and the
                                // OPEN_DOOR_EX prototype are inserted first, then its {0}..{6}
                                // placeholders are filled one at a time. No substituted value may
                                // itself contain "{n}" text.
                                case Zalleren.Net2.CommsServerUtils.DeviceType.AC5000:
                                    //Format the command with the open door parameters
                                    string strCommand = BASE_XML.Replace("{0}", "OPENDOORSEX").Replace("{1}", OPEN_DOOR_EX);
                                    //Replace the placeholder value of Addrs with the actual address value
                                    strCommand = strCommand.Replace("{0}", address.ToString(CultureInfo.InvariantCulture));
                                    //Replace the placeholder value of OutputID with the actual relay/subaddress value
                                    strCommand = strCommand.Replace("{1}", relay.ToString());
                                    //Add the function ID value to the xml
                                    strCommand = strCommand.Replace("{2}", function.ToString());
                                    //Add the doorOpenTime value to the xml
                                    strCommand = strCommand.Replace("{3}", (doorOpenTime / 50).ToString(CultureInfo.InvariantCulture));
                                    //Set the event type and subtype
                                    strCommand = strCommand.Replace("{4}", "0");
                                    // Event type and sub-type are always sent as 0 from here.
                                    strCommand = strCommand.Replace("{5}", "0");
                                    //Use the ledFlash value
                                    strCommand = strCommand.Replace("{6}", ledFlash.ToString());

                                    //Call the comms DoCommand function in CommsServer.cs to issue the command
                                    commsServer.DoCommand(strCommand);
                                    // The return value of DoCommand is not checked, so this branch
                                    // always leaves success true.
                                    break;
                                //If it is a NANO type of any sort then begin
                                case Zalleren.Net2.CommsServerUtils.DeviceType.NC3200:
                                // All wireless-family types take the same path through the static
                                // AirCommsServer, not through the commsServer argument.
                                case Zalleren.Net2.CommsServerUtils.DeviceType.NANO:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.IO2:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Nano8:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Nano20:
                                    //Check to see if the function is pulsed, then...
                                    if (function == 1)
                                    {
                                        // Only function 1 is sent. The time goes into Duration
                                        // unscaled, in milliseconds, while the ACU branch above
                                        // sends it in 50 ms units.
                                        AirCommsServer.AirCommsServer.DoCommand(BASE_XML.Replace("{0}", OPEN_DOOR_COMMAND).Replace("{1}", OPEN_DOOR_DEVICE_PARAMETER_XML).Replace("{0}", address.ToString(CultureInfo.InvariantCulture)).Replace("{1}", doorOpenTime.ToString(CultureInfo.InvariantCulture)));
                                    }
                                    else
                                    {
                                        //Only pulsed operations are supported - set the failure point
                                        success = false;
                                    }
                                    // Functions 0 and 2 (latch and toggle) are not supported for
                                    // these devices and return false without sending anything.
                                    break;
                            }
                        }
                    }
                }
            }
            // True here means only that nothing was rejected, not that the door was seen to open.
            return success;
        }

        #endregion

        #region AC5000 Comms (formerly UI Presenter)

        /// <summary>
        /// Overloaded Open Door function to open a door using its name
        /// </summary>
        /// <param name="commsServer">Instance of the comms server</param>
        /// <param name="doorName">The name of the door to be opened</param>
        /// <param name="contextUserID">The id of the user opening the door</param>
        /// <returns>True if door successfully opened</returns>
        public static bool OpenDoor(ICommsServer commsServer, string doorName, int contextUserID)
        {
            // Same caller check as the other public methods, with its own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("efde239679eba1df".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("OpenDoor Error");
                throw new AuthenticationException();
            }

            // False is returned if the database is not ready, the serial number is 0 or less, or
            // any step throws.
            bool bSuccess = false;

            // Every exception, including an empty result (Rows[0] out of range) or a wrong column
            // type in the casts, is logged at Debug level and turned into false.
            try
            {
                //If database is ready
                if (DataProvider.DatabaseReady())
                {
                    //Database call params
                    SqlParameter[] parameters =
                        {
                            new SqlParameter("@Name", SqlDbType.NVarChar, 13){Value = doorName}
                        };
                    //Return the contents
                    using (DataSet dsDoor = DataProvider.GetDataSet("SEL_u_gDoorByName_OpenDoor", parameters))
                    {
                        //Get the results from the select
                        DataRow row = dsDoor.Tables[0].Rows[0];
                        //Get serial number
                        int iSerialNumber = (int)row["SerialNumber"];
                        //Get the doorOpenTime
                        short doorOpenTime = (short)row["DoorOpenTime"];
                        //If the number is greater than 0, send the parameters
                        if (iSerialNumber > 0)
                        {
                            // The door's stored DoorOpenTime is passed on. Once cast to uint, a
                            // non-zero value stops the serial-number overload from reading it
                            // again.
                            bSuccess = OpenDoor(commsServer, (uint)iSerialNumber, contextUserID, (uint)doorOpenTime);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Debug("Error in OpenDoor", ex);
            }

            // Passes on the result of the serial-number overload.
            return bSuccess;
        }


        /// <summary>
        /// OpenDoor function - Opens door by issuing a netcomms command
        /// </summary>
        /// <param name="commsServer">Instance of comms server</param>
        /// <param name="serialNumber">Serial number of door / or address in case of AirServer</param>
        /// <param name="contextUserID">Id for the user opening the door</param>
        /// <param name="doorOpenTime">The delay from the reader to be used when opening the door for a valid request</param>
        /// <returns>True if door successfully opened</returns>
        public static bool OpenDoor(ICommsServer commsServer, uint serialNumber, int contextUserID, uint doorOpenTime = 0)
        {
            // Caller check with this overload's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("03cb2f6bbdd735e0".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("OpenDoor Error");
                throw new AuthenticationException();
            }
            
            //Database call params
            SqlParameter[] parameters =
                        {
                            new SqlParameter("@SerialNumber", SqlDbType.NVarChar, 18)
                                {
                                    // The serial number is sent as text, matching the NVarChar(18)
                                    // parameter the procedure expects.
                                    Value = serialNumber.ToString(CultureInfo.InvariantCulture)
                                }
                        };
            //Return the contents
            using (DataSet ds = DataProvider.GetDataSet("SEL_u_gDoorBySerialNumber_OpenDoor", parameters))
            {
                //Get the row for the results
                DataRow row = ds.Tables[0].Rows[0];

                //get the type
                short deviceType = Convert.ToInt16(row["DeviceType"]);

                // 0 means "use the door's configured time". The caller's value wins whenever it is
                // non-zero.
                if (doorOpenTime == 0)
                {
                    // Convert throws on a DBNull DoorOpenTime. There is no try block here, so the
                    // exception reaches the caller, and an empty result set throws on Rows[0] the
                    // same way.
                    doorOpenTime = Convert.ToUInt32(row["DoorOpenTime"]);
                }

                //grant access
                return OpenDoor(commsServer, serialNumber, deviceType, contextUserID, doorOpenTime);
            }
        }


        /// <summary>
        /// OpenDoor function
        /// This function builds up a recordset of all the requested doors so we can
        /// issue one search for sprites and one OpenDoors
        /// </summary>
        /// <param name="commsServer">Instance of the comms server</param>
        /// <param name="doorId">The id of the door to be opened</param>
        /// <param name="contextUserID">The id of the user opening the door</param>
        /// <returns>True if door successfully opened</returns>
        public static bool OpenDoor(ICommsServer commsServer, uint[] doorId, int contextUserID)
        {
            // Caller check. Its log text differs from the per-method messages used elsewhere.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("69c6924245195cbd".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("Unauthorised Caller");
                throw new AuthenticationException();
            }

            // Stays false when the array is empty or none of the doors match a known device type.
            bool bSuccess = false;

            //Allocate result string
            string strDoors = string.Empty;
            // ACU and wireless doors are collected into separate XML fragments so each group is
            // sent in one batch instead of one command per door.
            string strNanoDoors = string.Empty;

            //Build search string
            string[] doorStrings = new string[doorId.Length];

            //Build door list
            for (int i = 0; i < doorId.Length; i++)
            {

                    //Write logging
                    WriteRequestDoorOpenEvent(contextUserID, doorId[i]);
                    // An open-request transaction is written for every requested id before the
                    // database lookup. Ids that match no door are still logged.
                    doorStrings[i] = doorId[i].ToString(CultureInfo.InvariantCulture);
                
            }

            //Database call params
            SqlParameter[] param =
            {
                new SqlParameter("@SerialNumber", SqlDbType.NVarChar, 18)
                    {
                        // The ids go to the procedure as one comma-separated string, e.g. {1001,
                        // 1002} becomes "1001,1002". The procedure splits the list.
                        Value = string.Join(",", doorStrings)
                    }
            };

            //Search the database to see if the door is a nano or card reader based one - push result to the ds variable
            using (DataSet ds = DataProvider.GetDataSet("SEL_u_gDoorsBySerialNumber_OpenDoor", param))
            {
                //For each data row
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    //Get the deviceType and set it as null
                    int iDeviceType;
                    //Check the value, if its not null determine the type of door
                    if (dr["DeviceType"] != null)
                    {
                        //Convert the value to integer, by passing in the device type and doing a dummy parse
                        if (int.TryParse(dr["DeviceType"].ToString(), out iDeviceType))
                        {
                            //Create a new type using the device type - this contains a value which shows the type of door
                            Zalleren.Net2.CommsServerUtils.DeviceType deviceType = (DeviceType)iDeviceType;
                            //Switch the type
                            switch (deviceType)
                            {
                                //If the device is a card reader based ACU - add it to the command
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Acu100:
                                // Each ACU door adds an Addrs element plus a DeviceName element.
                                // ADDR_PARAMETER_XML uses {0} twice, so 1001 gives
                                // <Addrs>1001</Addrs><DeviceName>ACU:1001</DeviceName>.
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Acu500:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.AC5000:
                                    //Build the xml for the door that is being opened
                                    strDoors = strDoors + string.Format(CultureInfo.InvariantCulture, ADDR_PARAMETER_XML, dr["SerialNumber"]);
                                    // The ACU doors are sent as a DETECT command with the address
                                    // list, not as an open-door command.
                                    break;
                                //Nano devices - Nano8 / 20 / 3200 / NANO etc
                                case Zalleren.Net2.CommsServerUtils.DeviceType.NC3200:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.NANO:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.IO2:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Nano8:
                                // Wireless doors in this batch always get a fixed 1750 ms
                                // duration. No per-door open time is read here.
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Nano20:
                                    //Attach the devicetype and serial number to the command
                                    // \eg <Device><SerialNumber>1044566</SerialNumber><Duration>1750</Duration></Device>
                                    strNanoDoors = strNanoDoors + string.Format(CultureInfo.InvariantCulture, OPEN_DOOR_DEVICE_PARAMETER_XML, dr["SerialNumber"], 1750);
                                    // Rows with any other device type add nothing to either list.
                                    break;

                            }
                        }
                    }
                }

                //Successfully grant access on the card reader based comms server
                if (strDoors.Length > 0)
                {
                    //Format the command with the Addrs XML parameter
                    string strCommand = string.Format(CultureInfo.InvariantCulture, BASE_XML, DETECT_COMMAND, strDoors);

                    //Issue the command - if the return compares with the Failed XML then the command has not succeeded
                    //mainly this could be an issue of communication between the comms svr and dll
                    bSuccess = (commsServer.DoCommand(strCommand).Equals(ISSUE_COMMAND_FAILED_RESPONSE) == false) ? true : false;
                }

                //Nano based door passed in, grant access on devices in range
                if (strNanoDoors.Length > 0)
                {
                    // When both kinds of door are present, this result replaces the DETECT result.
                    // OpenNanoDevice always returns true, so the batch reports true whenever a
                    // wireless door is included.
                    bSuccess = OpenNanoDevice(strNanoDoors, null);
                }
            }

            //Return fun
            return bSuccess;

        }

        /// <summary>
        /// Write a transaction to the database to indicate the door request to open (client originated)
        /// </summary>
        /// <param name="contextUserID">User Id</param>
        /// <param name="serialNumber">Door ID</param>
        private static void WriteRequestDoorOpenEvent(int contextUserID, uint serialNumber)
        {
            // Check for valid user otherwise treat as external. Currently only applies to the REST Interface
            if (contextUserID > -1)
            {
                // Only callers with a user id of 0 or more are recorded. The shown overloads all
                // pass contextUserID straight through, so a caller passing -1 or below writes no
                // transaction.
                SqlParameter[] paramsTran =
                {
                    new SqlParameter("@DateTime", DateTime.Now),
                    new SqlParameter("@EventType", Net2EventTypes.OpenDoorUnclassified),
                    new SqlParameter("@EventSubType", Net2EventSubTypes.OpenDoorFromRest),
                    new SqlParameter("@SerialNumber", (int)serialNumber),
                    new SqlParameter("@ReaderType", 11),
                    new SqlParameter("@BioHash", null),
                    new SqlParameter("@UserID", contextUserID),
                    new SqlParameter("@Source", ""),
                    new SqlParameter("@DoorOpenTime", null)
                };
                // A database failure here throws out of the calling OpenDoor overload before any
                // command is sent.
                DataProvider.ExecuteNonQuery("TRANSACTIONS_INS", paramsTran);
            }
        }


        /// <summary>
        /// A typesafe wrapper for OpenDoor
        /// </summary>
        /// <param name="engineManager">Engine manager object</param>
        /// <param name="doorId">Door id passed in</param>
        /// <param name="doorOpenTime">Time for the open door control</param>
        /// <param name="contextUserID">Id of the user - used for logging</param>
        /// <returns>True if door successfully opened</returns>
        public static bool OpenDoor(Interfaces.IEngineManager engineManager, uint doorId, uint doorOpenTime, int contextUserID)
        {
            // Caller check with this overload's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("a11848e7419c1b94".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("OpenDoor Error");
                throw new AuthenticationException();
            }

            //Write logging
            WriteRequestDoorOpenEvent(contextUserID, doorId);
            //Param for the search/detect for sprites
            SqlParameter[] param =
            {
                new SqlParameter("@SerialNumber", SqlDbType.NVarChar, 18)
                    {
                        Value = doorId.ToString()
                    }
            };
            //Dataset to hold the search result ~~ SELECT DeviceType FROM DEVICE WHERE SerialNumber = [DOORID]
            using (DataSet ds = DataProvider.GetDataSet("SEL_u_gDoorBySerialNumber_OpenDoor", param))
            {
                //Iterate the door results
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    //Get the deviceType and set it as null
                    int iDeviceType;
                    //Check the value, if its not null determine the type of door
                    if (dr["DeviceType"] != null)
                    {
                        //Convert the value to integer, by passing in the device type and doing a dummy parse
                        if (int.TryParse(dr["DeviceType"].ToString(), out iDeviceType))
                        {
                            //Create a new type using the device type - this contains a value which shows the type of door
                            Zalleren.Net2.CommsServerUtils.DeviceType deviceType = (DeviceType)iDeviceType;
                            //Switch the type
                            switch (deviceType)
                            {
                                //If the device is a card reader based ACU - issue the command
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Acu100:
                                // This overload fixes relay 0, operation 1 (pulse/unlatch), events
                                // 0 and flash 0. Only the address and time come from the caller.
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Acu500:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.AC5000:
                                    //Format the command with the open door parameters
                                    string strCommand = BASE_XML.Replace("{0}", "OPENDOORSEX").Replace("{1}", OPEN_DOOR_EX);
                                    //Replace the placeholder value of the DoorOpenTime
                                    strCommand = strCommand.Replace("{3}", (doorOpenTime / 50).ToString(CultureInfo.InvariantCulture));
                                    //Replace the placeholder value of Addrs with the actual door id
                                    strCommand = strCommand.Replace("{0}", doorId.ToString(CultureInfo.InvariantCulture));
                                    //Set the relay, operation, events and flash
                                    strCommand = strCommand.Replace("{1}", "0");
                                    // Operation "1" is the pulsed unlatch, matching function 1 in
                                    // ControlDoorEx.
                                    strCommand = strCommand.Replace("{2}", "1");
                                    strCommand = strCommand.Replace("{4}", "0");
                                    strCommand = strCommand.Replace("{5}", "0");
                                    // {3} was filled before {0}. Both orders give the same text,
                                    // since the values are plain numbers with no braces.
                                    strCommand = strCommand.Replace("{6}", "0");
                                    //Call the comms DoCommand function in CommsServer.cs to issue the command
                                    engineManager.CommsSvr.DoCommand(strCommand);
                                    // The command goes through engineManager.CommsSvr, not through
                                    // a comms server passed in.
                                    break;
                                //Nano devices - Nano8 / 20 / 3200 / NANO etc
                                case Zalleren.Net2.CommsServerUtils.DeviceType.NC3200:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.NANO:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.IO2:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Nano8:
                                case Zalleren.Net2.CommsServerUtils.DeviceType.Nano20:
                                    //Pass the serial number and the duration in to the command
                                    AirCommsServer.AirCommsServer.DoCommand(BASE_XML.Replace("{0}", OPEN_DOOR_COMMAND).Replace("{1}", OPEN_DOOR_DEVICE_PARAMETER_XML).Replace("{0}", doorId.ToString(CultureInfo.InvariantCulture)).Replace("{1}", doorOpenTime.ToString(CultureInfo.InvariantCulture)));
                                    // The wireless devices get the caller's time unscaled, in
                                    // milliseconds.
                                    break;
                            }
                        }
                    }
                }
            }
            // Always true, whether or not a door row was found or a command was sent.
            return true;
        }

        /// <summary>
        /// A typesafe wrapper for OpenDoor
        /// </summary>
        /// <param name="commsServer">Comms server object passed in</param>
        /// <param name="doorId">Door id passed in</param>
        /// <param name="doorOpenTime">Time for the open door control</param>
        /// <param name="contextUserID">Id of the user - used for logging</param>
        /// <returns>True if door successfully opened</returns>
        public static bool OpenDoor(ICommsServer commsServer, uint doorId, uint doorOpenTime, int contextUserID)
        {
            // Caller check with this overload's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("e8db419d145bbe03".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("OpenDoor Error");
                throw new AuthenticationException();
            }

            //Update logging
            WriteRequestDoorOpenEvent(contextUserID, doorId);

            //Format the command with the open door parameters
            string strCommand = BASE_XML.Replace("{0}", "OPENDOORSEX").Replace("{1}", OPEN_DOOR_EX);
            //Replace the placeholder value of the DoorOpenTime
            strCommand = strCommand.Replace("{3}", doorOpenTime.ToString(CultureInfo.InvariantCulture));
            //Replace the placeholder value of Addrs with the actual address value
            strCommand = strCommand.Replace("{0}", doorId.ToString(CultureInfo.InvariantCulture));
            //Set the relay, operation, events and flash
            strCommand = strCommand.Replace("{1}", "0");
            strCommand = strCommand.Replace("{2}", "1");
            strCommand = strCommand.Replace("{4}", "0");
            strCommand = strCommand.Replace("{5}", "0");
            // No database lookup is made. The command is sent as an ACU command whatever the
            // door's device type.
            strCommand = strCommand.Replace("{6}", "0");

            //Call the comms DoCommand function in CommsServer.cs to issue the command
            commsServer.DoCommand(strCommand);
            //Return success if no guard clauses gets triggered
            return true;
        }


        /// <summary>
        /// Close the specified door
        /// </summary>
        /// <param name="commsServer">The instance of the comms server</param>
        /// <param name="doorId">The id of the door to be closed</param>
        /// <returns>True if door successfully closed</returns>
        public static bool CloseDoor(ICommsServer commsServer, uint doorId)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("c8b2b12e3582c259".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("CloseDoor Error");
                throw new AuthenticationException();
            }

            #region Create Reader Action param

            //Create the param used with the below database call
            SqlParameter[] parameters =
            {
                new SqlParameter("@DoorId", SqlDbType.Int, 18)
                {
                    // The parameter is declared Int with a size of 18. The size has no effect on
                    // an Int parameter.
                    Value = doorId
                }
            };

            //Create enum and place database return value in to it
            ReaderAction actionType;

            using (DataSet dsGetReaderAction = DataProvider.GetDataSet("SEL_ACU_DoorReaderActionType", parameters))
            {
                // Only the first row is read. An empty result throws and is not caught here.
                actionType = (ReaderAction)Convert.ToInt32(dsGetReaderAction.Tables[0].Rows[0]["ReaderActionType"]);
            }

            #endregion

            //Build the command for the first relay
            string strCommand = BASE_XML.Replace("{0}", "OPENDOORSEX").Replace("{1}", OPEN_DOOR_EX);
            //Replace the placeholder value of Addrs with the actual address value
            strCommand = strCommand.Replace("{0}", doorId.ToString(CultureInfo.InvariantCulture));
            strCommand = strCommand.Replace("{1}", "0");
            // Operation 0 is the latch/close operation, sent with a zero open time.
            strCommand = strCommand.Replace("{2}", "0");
            //Replace the placeholder value of the DoorOpenTime
            strCommand = strCommand.Replace("{3}", "0");
            strCommand = strCommand.Replace("{4}", "0");
            strCommand = strCommand.Replace("{5}", "0");
            // Relay 0 is always closed first.
            strCommand = strCommand.Replace("{6}", "0");

            //Call the comms DoCommand function in CommsServer.cs to issue the command
            commsServer.DoCommand(strCommand);

            //Both relays drive the door, so the second relay is closed as well
            if (actionType == ReaderAction.RelayBothOpen)
            {
                // A fresh copy of the template is needed because strCommand no longer holds
                // placeholders after the first send.
                strCommand = BASE_XML.Replace("{0}", "OPENDOORSEX").Replace("{1}", OPEN_DOOR_EX);
                strCommand = strCommand.Replace("{0}", doorId.ToString(CultureInfo.InvariantCulture));
                // Relay 1 is the second relay. It is closed only in the both-relays reader mode.
                strCommand = strCommand.Replace("{1}", "1");
                strCommand = strCommand.Replace("{2}", "0");
                strCommand = strCommand.Replace("{3}", "0");
                strCommand = strCommand.Replace("{4}", "0");
                strCommand = strCommand.Replace("{5}", "0");
                strCommand = strCommand.Replace("{6}", "0");

                commsServer.DoCommand(strCommand);
            }

            // Always true. DoCommand results are not checked.
            return true;
        }


        /// <summary>
        /// Hold the specified door open
        /// </summary>
        /// <param name="commsServer">The instance of the comms server</param>
        /// <param name="doorId">The id of the door to be opened</param>
        /// <returns>True if door successfully opened</returns>
        public static bool HoldDoorOpen(ICommsServer commsServer, uint doorId)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("268c4e87bceeb352".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("HoldDoorOpen Error");
                throw new AuthenticationException();
            }

            #region Create Reader Action param

            //Create the param used with the below database call
            SqlParameter[] parameters =
            {
                new SqlParameter("@DoorId", SqlDbType.Int, 18)
                {
                    Value = doorId
                }
            };

            //Create enum and place database return value in to it
            ReaderAction actionType;

            using (DataSet dsGetReaderAction = DataProvider.GetDataSet("SEL_ACU_DoorReaderActionType", parameters))
            {
                // Same lookup as CloseDoor: the first row's ReaderActionType decides whether a
                // second relay is driven.
                actionType = (ReaderAction)Convert.ToInt32(dsGetReaderAction.Tables[0].Rows[0]["ReaderActionType"]);
            }

            #endregion

            //Build the command for the first relay
            string strCommand = BASE_XML.Replace("{0}", "OPENDOORSEX").Replace("{1}", OPEN_DOOR_EX);
            //Replace the placeholder value of Addrs with the actual address value
            strCommand = strCommand.Replace("{0}", doorId.ToString(CultureInfo.InvariantCulture));
            strCommand = strCommand.Replace("{1}", "0");
            // Operation 1 with an open time of 0 is what this method sends to hold the door. The
            // pulse paths send a non-zero time instead.
            strCommand = strCommand.Replace("{2}", "1");
            //Replace the placeholder value of the DoorOpenTime
            strCommand = strCommand.Replace("{3}", "0");
            strCommand = strCommand.Replace("{4}", "0");
            strCommand = strCommand.Replace("{5}", "0");
            strCommand = strCommand.Replace("{6}", "0");

            //Call the comms DoCommand function in CommsServer.cs to issue the command
            commsServer.DoCommand(strCommand);

            //Both relays drive the door, so the second relay is held open as well
            if (actionType == ReaderAction.RelayBothOpen)
            {
                strCommand = BASE_XML.Replace("{0}", "OPENDOORSEX").Replace("{1}", OPEN_DOOR_EX);
                strCommand = strCommand.Replace("{0}", doorId.ToString(CultureInfo.InvariantCulture));
                // The second relay gets the same hold command only in RelayBothOpen mode.
                strCommand = strCommand.Replace("{1}", "1");
                strCommand = strCommand.Replace("{2}", "1");
                strCommand = strCommand.Replace("{3}", "0");
                strCommand = strCommand.Replace("{4}", "0");
                strCommand = strCommand.Replace("{5}", "0");
                strCommand = strCommand.Replace("{6}", "0");

                commsServer.DoCommand(strCommand);
            }

            // Always true. DoCommand results are not checked.
            return true;
        }

        #endregion

        #region Detect and Add ACU Methods

        /// <summary>
        /// Public detect method that can be called by the UI client.
        /// </summary>
        /// <param name="commsServer">This is an instance of the comms server</param>
        /// <returns>True if devices have been successfully detected</returns>
        public static bool Detect(ICommsServer commsServer)
        {
            // Extension attributes
            string strConnection = Assembly.GetCallingAssembly().FullName;
            // Caller check with this method's own token.
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            // Unlike the batch OpenDoor, an empty Parameters element is sent, so the DETECT is not
            // limited to a list of addresses.
            if ("b80b5920ccbd82be".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("Detect Error");
                throw new AuthenticationException();
            }

            //Format the command with the Address parameter
            string strCommand = string.Format(CultureInfo.InvariantCulture, BASE_XML, DETECT_COMMAND, string.Empty);
            //Issue the command - if the return compares with the Failed XML then the command has not succeeded
            //mainly this could be an issue of communication between the comms svr and dll  
            return (commsServer.DoCommand(strCommand).Equals(ISSUE_COMMAND_FAILED_RESPONSE) == false) ? true : false;
        }

        /// <summary>
        /// Format the language xml
        /// </summary>
        /// <param name="acuName">Name of the acu device</param>
        /// <param name="langId">Id of the language used</param>
        /// <returns>A string which represents the acu name, the address and the language in and xml format</returns>
        private static string AcuNameFormat(string acuName, int langId)
        {
            // Any '&' in the language string is removed, e.g. "&Relay 1" is shown as "Relay 1".
            // The result is "name (label)".
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", acuName, Lang.LoadString(langId).Replace("&", ""));
        }

        /// <summary>
        /// Format the language xml with additional replace string format
        /// </summary>
        /// <param name="acuName">Name of the acu device</param>
        /// <param name="langId">Id of the language used</param>
        /// <param name="defStr">String replacement</param>
        /// <returns>A string which represents the acu name, the address and the language in and xml format</returns>
        private static string AcuNameFormat(string acuName, int langId, string defStr)
        {
            // Loads the string twice. If it is null or empty, defStr is used as given, without
            // removing '&'.
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}", acuName, (String.IsNullOrEmpty(Lang.LoadString(langId)) ? defStr : Lang.LoadString(langId).Replace("&", "")));
        }
        /// <summary>
        /// This method is used whenever an ACU needs adding to the system
        /// </summary>
        /// <param name="engineManager">Instance of engine manager object</param>
        /// <param name="serialNumber">Serial number of acu device to be added</param>
        /// <param name="deviceType">Device type of device to be added</param>
        /// <param name="doorGroupId">Determines if the door has a door group id associated on the door operation mode</param>
        /// <returns>True if device is successfully added to the database</returns>
        public static bool AddAcu(IEngineManager engineManager, int serialNumber, DeviceType deviceType, int doorGroupId)
        {
            // Caller check with this overload's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("60f2d2333a4d801c".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("AddAcu Error");
                throw new AuthenticationException();
            }

            bool success = false;

            // IP/TCP comms ACUs are refused here with false. The three-argument overload throws
            // for the same type instead.
            if (deviceType == DeviceType.CommsACU)
            {
                //TCP Comms ACU
                _logger.Error("Cannot do detect search for IP Reader");
                success = false;
            }
            else
            {
                // The device row is added first. The door group is only set if that insert reports
                // success.
                success = AddAcu(engineManager, serialNumber, deviceType);
            }

            if (success)
            {
                //Set the operation mode and door group of the new door
                SqlParameter[] param =
                {
                    new SqlParameter("@OperationMode", SqlDbType.Char, 1)
                    {
                        // 'O' is the same operation-mode code RemoveDoorGroup sends. Here it is
                        // sent together with the door's new group id.
                        Value = 'O'
                    },
                    new SqlParameter("@SerialNumber", SqlDbType.Int)
                    {
                        Value = serialNumber
                    },
                    new SqlParameter("@DoorGroupID", SqlDbType.Int)
                    {
                        Value = doorGroupId
                    }
                };
                // -1 is what ADO.NET returns when the procedure reports no row count. A real row
                // count, even one such as 1, is treated as failure here.
                success = DataProvider.ExecuteNonQuery("INS_u_gDoor_OperationModeUpdate", param) == -1;
            }

            return success;
        }


        /// <summary>
        /// This method is used whenever an ACU needs adding to the system
        /// </summary>
        /// <param name="engineManager">Instance of engine manager object</param>
        /// <param name="serialNumber">Serial number of acu device to be added</param>
        /// <param name="deviceType">Device type of device to be added</param>
        /// <returns>True if device is successfully added to the database</returns>
        public static bool AddAcu(IEngineManager engineManager, int serialNumber, DeviceType deviceType)
        {
            // Caller check with this overload's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("316796692059f72f".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("AddAcu Error");
                throw new AuthenticationException();
            }

            bool success = false;

            // Thrown as a plain Exception, not returned as false. Callers of this overload must
            // catch it.
            if (deviceType == DeviceType.CommsACU)
            {
                //TCP Comms ACU
                _logger.Error("Cannot do detect search for IP Reader");
                throw new Exception("Cannot do detect search for IP Reader");
            }

            switch (deviceType)
            {
                // Legacy NANO controllers are stored through their own procedure, with all their
                // relay and input labels pre-named.
                case DeviceType.NC3200:
                    {
                        //Legacy NANO controller
                        string strDeviceName = string.Format(CultureInfo.InvariantCulture, "NANO:{0}", serialNumber.ToString(@"00000#"));

                        SqlParameter[] param =
                        {
                            new SqlParameter("@SerialNumber", SqlDbType.Int)
                                {
                                    // Inserted as in use, offline, with LastOnline 0 and BaseID 0.
                                    Value = serialNumber
                                },
                            new SqlParameter("@InUse", SqlDbType.Int)
                                {
                                    Value = 1
                                },
                            new SqlParameter("@DeviceType", SqlDbType.Int)
                                {
                                    Value = (int)deviceType
                                },
                            new SqlParameter("@BaseID", SqlDbType.Int)
                                {
                                    Value = 0
                                },
                            new SqlParameter("@DeviceName", SqlDbType.NVarChar, 50)
                                {
                                    Value = strDeviceName
                                },
                            new SqlParameter("@Relay1Name", SqlDbType.NVarChar, 50)
                                {
                                    Value = AcuNameFormat(strDeviceName, 81)
                                },
                            new SqlParameter("@Relay2Name", SqlDbType.NVarChar, 50)
                                {
                                    Value = AcuNameFormat(strDeviceName, 82)
                                },
                            new SqlParameter("@EventName", SqlDbType.NVarChar, 50)
                                {
                                    Value = AcuNameFormat(strDeviceName, 81)
                                },
                            new SqlParameter("@LCDName", SqlDbType.NVarChar, 50)
                                {
                                    Value = AcuNameFormat(strDeviceName, 82)
                                },
                            new SqlParameter("@JumperHighName", SqlDbType.NVarChar, 50)
                                {
                                    Value = AcuNameFormat(strDeviceName, 83)
                                },
                            new SqlParameter("@JumperLowName", SqlDbType.NVarChar, 50)
                                {
                                    Value = AcuNameFormat(strDeviceName, 84)
                                },
                            new SqlParameter("@Input1Name", SqlDbType.NVarChar, 50)
                                {
                                    Value = AcuNameFormat(strDeviceName, 85)
                                },
                            new SqlParameter("@Input2Name", SqlDbType.NVarChar, 50)
                                {
                                    Value = AcuNameFormat(strDeviceName, 86)
                                },
                            new SqlParameter("@Input3Name", SqlDbType.NVarChar, 50)
                            {
                                Value = AcuNameFormat(strDeviceName, 87)
                            },
                            new SqlParameter("@Input4Name", SqlDbType.NVarChar, 50)
                            {
                                Value = AcuNameFormat(strDeviceName, 89)
                            },
                            new SqlParameter("@Input5Name", SqlDbType.NVarChar, 50)
                            {
                                Value = AcuNameFormat(strDeviceName, 91)
                            },
                            new SqlParameter("@LastOnline", SqlDbType.Int)
                            {
                                Value = 0
                            },
                            new SqlParameter("@Online", SqlDbType.Bit)
                                {
                                    Value = false
                                }
                        };
                        // Success here needs a positive row count. The comms-ACU branch below
                        // needs -1, so the two procedures report differently.
                        success = DataProvider.ExecuteNonQuery("INS_ACU_LEGACYNANO", param) > 0;
                        break;
                    }
                // Every other device type goes through the comms-ACU insert, including types this
                // class never opens, such as IO-only ones.
                default:
                    {
                        //All comms ACUs
                        string strDeviceName = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Lang.LoadString(81), serialNumber.ToString(@"00000#"));

                        SqlParameter[] param =
                        {
                            new SqlParameter("@SerialNumber", SqlDbType.Int)
                            {
                                Value = serialNumber
                            },
                            new SqlParameter("@DeviceName", SqlDbType.NVarChar, 50)
                            {
                                Value = strDeviceName
                            },
                            new SqlParameter("@Name", SqlDbType.NVarChar, 50)
                            {
                                Value = AcuNameFormat(strDeviceName, 81)
                            },
                            new SqlParameter("@DeviceType", SqlDbType.SmallInt)
                            {
                                Value = (int)deviceType
                            },
                            new SqlParameter("@InputName1", SqlDbType.NVarChar, 50)
                            {
                                Value = Lang.LoadString(81)
                            },
                            new SqlParameter("@InputName2", SqlDbType.NVarChar, 50)
                            {
                                Value = Lang.LoadString(82)
                            },
                            new SqlParameter("@InputName3", SqlDbType.NVarChar, 50)
                            {
                                Value = Lang.LoadString(83)
                            },
                            new SqlParameter("@InputName4", SqlDbType.NVarChar, 50)
                            {
                                Value = Lang.LoadString(84)
                            },
                            new SqlParameter("@OutputName1", SqlDbType.NVarChar, 50)
                            {
                                Value = Lang.LoadString(85)
                            },
                            new SqlParameter("@OutputName2", SqlDbType.NVarChar, 50)
                            {
                                Value = Lang.LoadString(86)
                            },
                            new SqlParameter("@OutputName3", SqlDbType.NVarChar, 50)
                            {
                                Value = Lang.LoadString(87)
                            },
                            new SqlParameter("@OutputName4", SqlDbType.NVarChar, 50)
                            {
                                Value = Lang.LoadString(89)
                            },
                            new SqlParameter("@OutputName5", SqlDbType.NVarChar, 50)
                            {
                                Value = Lang.LoadString(91)
                            }
                        };

                        //Add the device to the device table
                        int iRecordsAffected = DataProvider.ExecuteNonQuery("INS_ACU_COMMSACU", param);

                        //Build the door record for the device
                        string strSerial = string.Format(CultureInfo.InvariantCulture, "{0}", serialNumber);
                        // The door name is "Door:" followed by the unpadded serial, e.g.
                        // "Door:42", while the device name above is zero-padded.
                        string strMessage = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", "Door", strSerial);
                        SqlParameter[] param1 =
                        {
                            new SqlParameter("@Name", SqlDbType.NVarChar)
                            {
                                Value = strMessage
                            },
                            new SqlParameter("@DeviceType", SqlDbType.SmallInt)
                            {
                                Value = (int)deviceType
                            }
                        };

                        //Add the door to the database
                        if (DataProvider.ExecuteNonQuery("INS_u_gDoor_COMMSACU", param1) != -1)
                        {
                            success = false;
                        }
                        else
                        {
                            // The device insert must also have reported -1 for the method to
                            // succeed.
                            success = iRecordsAffected == -1;
                        }
                        break;
                    }
            }

            // False on any result other than the expected row-count signal. Exceptions from
            // DataProvider reach the caller.
            return success;
        }
        #endregion


        #region Delete ACU Method

        /// <summary>
        /// Deletes the specified ACU
        /// </summary>
        /// <param name="serialNumber">The serial number of the acu / message</param>
        /// <param name="contextUserId">Id for the user removing the ACU OR Door OR Nano</param>
        /// <returns>True if ACU successfully deleted</returns>
        public static bool DeleteAcu(int serialNumber, int contextUserId)
        {
            // Extension attribute check
            string strConnection = Assembly.GetCallingAssembly().FullName;
            // Caller check with this method's own token.
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("e3da2b68071dcff1".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("DeleteAcu Error");
                throw new AuthenticationException();
            }

            //Set a success flag
            bool success = false;

            // Any database exception is logged with the serial number and turned into false.
            try
            {
                SqlParameter[] param =
                {
                    new SqlParameter("@SerialNumber", SqlDbType.Int)
                        {
                            Value = serialNumber
                        },
                    new SqlParameter("@UserID", SqlDbType.Int)
                        {
                            Value = contextUserId
                        }
                };
                // Success does not depend on the returned row count, so deleting a serial number
                // that does not exist still returns true.
                DataProvider.ExecuteNonQuery("DEL_C_DEVICE_DeviceBySerialNumber", param);
                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                _logger.Error("unable to delete device:" + serialNumber, ex);
            }

            return success;
        }
        #endregion


        #region SQL Queries
        /// <summary>
        /// Check if the specified ACU is online
        /// </summary>
        /// <param name="acuSerialNumber">The serial number of the ACU</param>
        /// <returns>True if ACU online</returns>
        public static bool IsDoorOnline(uint acuSerialNumber)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("2f9xwTv0mITYgoG2bwX8wXP28tz23/We".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("IsDoorOnline Error");
                throw new AuthenticationException();
            }

            // The serial number is appended straight to the command text with no separator, so the
            // DataProvider command name must end where the number starts.
            using (DataSet ds = DataProvider.GetDataSet("STR_C_DEVICE_SEL_WHERE_SERIALNUMBER" + acuSerialNumber))
            {
                // The cast throws if there is no row or Online is DBNull. Nothing here catches it.
                return (bool)ds.Tables[0].Rows[0]["Online"];
            }
        }


        /// <summary>
        /// Determine whether or not an intruder alarm is armed on a particular ACU
        /// </summary>
        /// <param name="address">The ACU address</param>
        /// <returns>True if intruder alarm is armed</returns>
        public static bool IsIntruderAlarmArmed(int address)
        {
            // guard for extension attribute
            string strConnection = Assembly.GetCallingAssembly().FullName;
            // Caller check with this method's own token.
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("cPNSxTuV6tY1dvQ4IxdPZRI6LP87JHQu".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("IsIntruderAlarmArmed Error");
                throw new AuthenticationException();
            }
            // ExecuteScalar is given -1 as its second argument. The test is exact equality with
            // 0x01, so a status of 0x01 alone returns true, while 0x03 (alarm plus PSU OK) returns
            // false.
            return Convert.ToInt32(DataProvider.ExecuteScalar(string.Format("SELECT DoorStatusFlags FROM dbo.DEVICE WHERE SerialNumber = {0}", address), -1)) == (int)DoorStatusFlagEnum.IntruderAlarm;
        }

        /// <summary>
        /// Bit values of the DEVICE.DoorStatusFlags column. Several can be set at once.
        /// </summary>
        [Flags]
        private enum DoorStatusFlagEnum
        {
            NoFlagSet = 0,
            IntruderAlarm = 0x01,
            PSUIsOK = 0x02,
            TamperStatusGood = 0x04,
            DoorContactClosed = 0x08,
            AlarmTripped = 0x10,
            DoorOpen = 0x20,
            Relay2Open = 0x40
        }

        /// <summary>
        /// Values of ReaderActionType as stored for each door. The numbers must match the database.
        /// </summary>
        private enum ReaderAction
        {
            Relay1Open = 0,
            Relay2Toggle = 1,
            Relay1Toggle = 2,
            RelayBothOpen = 3,
            TurnstileMode = 4
        }


        /// <summary>
        /// Check if the specified user is permitted through the door
        /// </summary>
        /// <param name="userID">The id number of the user</param>
        /// <param name="acuSerialNumber">The serial number of the ACU</param>
        /// <param name="acuSubAddress">The sub address of the connected device</param>
        /// <param name="dateTime">The date against which the test should be correlated</param>
        /// <returns>True if the user is permitted</returns>
        public static bool IsUserPermittedThroughDoor(uint userID, uint acuSerialNumber, uint acuSubAddress, DateTime dateTime)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("3un97CuIKmg9i0Q87nn6RxItU2n/ooqi".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("IsUserPermittedThroughDoor Error");
                throw new AuthenticationException();
            }

            // A uint above int.MaxValue becomes negative here. For example, 4294967295 becomes -1
            // and skips the permission query.
            int userid = (int)userID;

            // Lockdown is checked before permissions, so a locked-down door refuses the user even
            // if their access level would allow them.
            if (DoorIsLockedDownForUser(userID, acuSerialNumber))
            {
                //Door is locked down, don't let them in
                return false;
            }

            // For user id 0 or below (after the cast), no permission check is made and access is
            // reported as allowed.
            if (userid > 0)
            {
                SqlParameter[] param =
                {
                    new SqlParameter("@UserID", SqlDbType.Int)
                        {
                            // The sub-address is passed as @EventSubType. This is the parameter
                            // name the function expects for the reader/relay index.
                            Value = userID
                        },
                    new SqlParameter("@SerialNumber", SqlDbType.Int)
                        {
                            Value = acuSerialNumber
                        },
                    new SqlParameter("@EventSubType", SqlDbType.SmallInt)
                        {
                            Value = acuSubAddress
                        },
                    new SqlParameter("@DateTime", SqlDbType.DateTime)
                        {
                            Value = dateTime
                        }
                };
                using (DataSet ds = DataProvider.GetDataSet("SEL_fn_IsUserPermittedThroughDoor", param))
                {
                    // The cast throws if there is no row or Result is DBNull.
                    return (bool)ds.Tables[0].Rows[0]["Result"];
                }
            }

            // Reached only for a non-positive user id.
            return true;
        }

        /// <summary>
        /// Check if the specified door is locked down for a specific user
        /// </summary>
        /// <param name="userID">Internal DB user ID</param>
        /// <param name="acuSerialNumber">Door Serial Number</param>
        /// <returns>True if the door is locked down
        /// </returns>
        private static bool DoorIsLockedDownForUser(uint userID, uint acuSerialNumber)
        {
            // Returns false whenever the device's lockdown status is Unlocked, whatever the user.
            bool doorIsLockedDownForUser = false;

            if (LockdownProcessor.DeviceLockdownStatus(acuSerialNumber) != LockdownProcessor.LockdownStatusEnum.Unlocked)
            {
                // A user id that is 0 or negative after the cast is never treated as locked out.
                if ((int)userID > 0)
                {
                    using (DataSet ds = DataProvider.GetDataSet(string.Format("SEL_u_gUser_ID WHERE ID = {0}", userID)))
                    {
                        // The door counts as locked down for the user when any matching user row
                        // has IsLocked false. A DBNull IsLocked makes the cast throw.
                        if (ds.Tables[0].Rows.Cast<DataRow>().Any(dr => (bool)dr["IsLocked"] == false))
                        {
                            doorIsLockedDownForUser = true;
                        }
                    }
                }
            }

            return doorIsLockedDownForUser;
        }

        /// <summary>
        /// Check if any of the ACUs are being synchronised 
        /// </summary>
        /// <returns>true if any of the ACUs are being synchronised else false</returns>
        public static bool AreDoorsBeingSynchronised()
        {
            // guard for extension attribute
            string strConnection = Assembly.GetCallingAssembly().FullName;
            // Caller check with this method's own token.
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("tRJxOVx/NG0l0esxLtYPgLm62Y7NH9Mc".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("AreDoorsBeingSynchronised Error");
                throw new AuthenticationException();
            }

            using (DataSet ds = DataProvider.GetDataSet("STR_C_ACU_SEL_WHERE_PENDING_STUFF"))
            {
                    // True as soon as any ACU row has PendingStuff set. The cast throws on a
                    // DBNull cell.
                    if (ds.Tables[0].Rows.Cast<DataRow>().Any(pendingStuffRow => (bool)pendingStuffRow["PendingStuff"]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// OpenDoor function : No Auth Checking
        /// </summary>
        /// <param name="commsServer">Instance of comms server object</param>
        /// <param name="doorId">Either the serial number (ACUs/Nano8/Nano20) or the address (NC3200) of the door to be opened</param>
        /// <param name="deviceType">Device type - this is an enum - check the Net2.Common.DLL for the appropriate type.</param>
        /// <param name="contextUserID">Id for the user</param>
        /// <param name="doorOpenTime">The delay from the reader to be used when opening the door for a valid request</param>
        /// <returns>True if door successfully opened</returns>
        private static bool OpenDoor(ICommsServer commsServer, uint doorId, short deviceType, int contextUserID, uint doorOpenTime = 0)
        {
            //Assume the door does not open
            bool bSuccess = false;

            //Get the device type as an enum
            Zalleren.Net2.CommsServerUtils.DeviceType dType = (DeviceType)deviceType;

            // Any exception, including a missing door row, is logged as a warning saying no door
            // exists, and false is returned.
            try
            {
                //Get a data set of door information from the door id
                using (DataSet dsDoorInfo = DataProvider.GetDataSet(string.Format("STR_u_gDoorByID WHERE ID = {0}", doorId)))
                {
                    //If the door open time is 0 - the parameter has not been passed in - obtain door open time from gDoor
                    if (doorOpenTime == 0)
                    {
                        // GetDataSet's result is checked for null only on this path. A non-null
                        // set with no rows throws on Rows[0] and lands in the catch.
                        if (dsDoorInfo != null)
                        {
                            doorOpenTime = Convert.ToUInt32(dsDoorInfo.Tables[0].Rows[0]["DoorOpenTime"]);
                        }
                        else
                        {
                            // Returns false before any event is written.
                            return false;
                        }
                        //Set to a constant value - 1750
                        doorOpenTime = 1750;
                    }


                    //write a logging event to the DB
                    WriteRequestDoorOpenEvent(contextUserID, doorId);

                    //Switch the device type - open will deal with the pulse given to the door
                    switch (dType)
                    {
                        case Zalleren.Net2.CommsServerUtils.DeviceType.Acu100:
                        case Zalleren.Net2.CommsServerUtils.DeviceType.Acu500:
                        case Zalleren.Net2.CommsServerUtils.DeviceType.AC5000:
                            {
                                // The reader action decides which relay is pulsed. A value not
                                // listed below sends nothing and leaves the result false.
                                int action = Convert.ToInt32(dsDoorInfo.Tables[0].Rows[0]["ReaderActionType"]);
                                switch ((ReaderAction)action)
                                {
                                    case ReaderAction.Relay1Open:
                                    case ReaderAction.Relay1Toggle:
                                        // Relay 0 with function 1 (pulse) and LED flash 3.
                                        bSuccess = ControlDoorEx(commsServer, Convert.ToInt32(doorId), 0, 1, doorOpenTime, 3);
                                        break;

                                    case ReaderAction.Relay2Toggle:
                                        // Toggle mode on relay 2 pulses sub-address 1.
                                        bSuccess = ControlDoorEx(commsServer, Convert.ToInt32(doorId), 1, 1, doorOpenTime, 3);
                                        break;

                                    case ReaderAction.RelayBothOpen:
                                        // Both relays are pulsed in turn with no LED flash. The
                                        // loop stops at the first failure, so relay 1 is skipped
                                        // if relay 0 fails.
                                        for (int subAddress = 0; subAddress < 2; subAddress++)
                                        {
                                            // ControlDoorEx runs its own caller check. The calling
                                            // assembly here is this one, so its token must match
                                            // the literal in ControlDoorEx or the call throws and
                                            // the catch returns false.
                                            bSuccess = ControlDoorEx(commsServer, Convert.ToInt32(doorId), (byte)subAddress, 1, doorOpenTime, 0);
                                            if (!bSuccess)
                                            {
                                                break;
                                            }
                                        }
                                        break;
                                }

                                // Device types not listed fall through the outer switch and return
                                // false, after the request event has been written.
                                break;
                            }
                        case Zalleren.Net2.CommsServerUtils.DeviceType.NC3200:
                        case Zalleren.Net2.CommsServerUtils.DeviceType.NANO:
                        case Zalleren.Net2.CommsServerUtils.DeviceType.IO2:
                        case Zalleren.Net2.CommsServerUtils.DeviceType.Nano8:
                        case Zalleren.Net2.CommsServerUtils.DeviceType.Nano20:
                            {
                                //Build command string 
                                string strCommand = string.Format(CultureInfo.InvariantCulture, OPEN_DOOR_DEVICE_PARAMETER_XML, doorId, doorOpenTime);
                                // Wireless doors are queued in the database, not sent directly.
                                bSuccess = OpenNanoDevice(strCommand, doorId);
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(string.Format("Unable to grant access for door {0}, no door exists.", doorId), ex);
                return false;
            }

            // False unless one of the branches reported success.
            return bSuccess;
        }

        /// <summary>
        /// OpenNanoDevice helper function to issue the open command for a nano device
        /// </summary>
        /// <param name="strCommandXml">The xml to be sent to the air comms server.</param>
        /// <param name="serialNo">The serial number of the device</param>
        /// <returns>If the door is open or not</returns>
        private static bool OpenNanoDevice(string strCommandXml, uint? serialNo)
        {
            //Add the command xml to the prototype xml
            string strFullCommandXml = string.Format(CultureInfo.InvariantCulture, BASE_XML, OPEN_DOOR_COMMAND, strCommandXml);

            //Create a new params list (the serial number is optional)
            List<SqlParameter> paramList = new List<SqlParameter>();

            // The serial number parameter is added only when one is given. The batch OpenDoor
            // passes null, since its XML holds several devices.
            if (serialNo.HasValue)
            {
                paramList.Add(new SqlParameter("@SerialNumber", SqlDbType.Int) { Value = serialNo });
            }
            // Priority 2, and the queued command expires 5 seconds after it is queued, by local
            // server time.
            SqlParameter[] param =
            {
                new SqlParameter("@Command", SqlDbType.NVarChar){Value = strFullCommandXml},
                new SqlParameter("@Prio", SqlDbType.SmallInt){Value = 2},
                new SqlParameter("@TimeOut", SqlDbType.DateTime){Value = DateTime.Now.AddSeconds(5)}
            };

            //Add the rest of the parameters
            paramList.AddRange(param);

            //Queue the command for the air comms server
            DataProvider.ExecuteNonQuery("INS_AirCommandQueue", paramList.ToArray());

            //Default return value
            return true;
        }

        #endregion

        #region SQL Methods / Members

        /// <summary>
        /// ViewDoors method which does not accept a parameter - and returns all doors.
        /// </summary>
        /// <returns>Xml doc string representing all doors</returns>
        public static string ViewDoors()
        {
            // guard for extension attribute
            string strConnection = Assembly.GetCallingAssembly().FullName;
            // Caller check with this method's own token.
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("7fqE4sWELccM9eugYXqK9KMZnfaXD1mH".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("ViewDoors Error");
                throw new AuthenticationException();
            }
            // Returns whatever XML text the procedure produces for all doors.
            return DataProvider.ObtainXmlFromDatabase("SEL_u_gDoor");
        }

        /// <summary>
        /// ViewDoors method which therefore is a wrapper for the door data access
        /// </summary>
        /// <param name="serialNo">The serial number of the door to return from the db</param>
        /// <returns>The xml doc of the door</returns>
        public static string ViewDoors(int serialNo)
        {
            // guard for extension attribute
            string strConnection = Assembly.GetCallingAssembly().FullName;
            // Caller check with this overload's own token.
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("5IsVLE81RXPUl1FV7pV7Mb/F4BV9NmL4".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("ViewDoors Error");
                throw new AuthenticationException();
            }


            //Database call params	
            SqlParameter[] parameters =
            {
                new SqlParameter("@SerialNumber", SqlDbType.Int)
                    {
                        Value = serialNo
                    }
            };
            //Return the xml from the database as parsed by the procedure
            return DataProvider.ObtainXmlFromDatabase("SEL_u_gDoorBySerialNumber", parameters);
        }


        /// <summary>
        /// Updates the open time for an ACU
        /// </summary>
        /// <param name="acuAddress">The address of the acu</param>
        /// <param name="doorOpenTime">The delay from the reader to be used when opening the door for a valid request</param>
        /// <returns>True on successful update</returns>
        public static bool SetDoorOpenTime(int acuAddress, int doorOpenTime)
        {
            // guard for extension attribute
            string strConnection = Assembly.GetCallingAssembly().FullName;
            // Caller check with this method's own token.
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("3aasO0/+zLcH2pJW6pNZOg4Wvtkp+TlJ".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("SetDoorOpenTime Error: Restricted Access");
                throw new AuthenticationException();
            }

            //Database call params	
            SqlParameter[] parameters =
            {
                new SqlParameter("@SerialNumber", acuAddress),
                new SqlParameter("@DoorOpenTime", doorOpenTime)
            };
            //Execute the query
            int rowsAffected = DataProvider.ExecuteNonQuery("UPD_u_gDoor_DoorOpenTime", parameters);

            // If we have updated the row, then we need to write the actions to configure the ACU
            if (rowsAffected != 0)
            {
                // The door row is updated first, then an upload action is queued so the controller
                // picks up the new time. The result then reflects the action insert, not the
                // update.
                rowsAffected = AddConfigureAcuAction(acuAddress);
            }


            //Return successful completion
            return (uint)rowsAffected > 0;
        }

        /// <summary>
        /// To add a configure acu actions 
        /// </summary>
        /// <param name="acuAddress">The acu serial number / address</param>
        /// <returns>Number of action rows affected </returns>
        private static int AddConfigureAcuAction(int acuAddress)
        {
            //Database call params	
            SqlParameter[] parameters =
            {
                new SqlParameter("@ActionType", (int) ActionType.Upload),
                new SqlParameter("@SubActionType", 10),
                new SqlParameter("@DateTime", DateTime.Now),
                new SqlParameter("@SerialNumber", acuAddress),
                new SqlParameter("@Status", SqlDbType.Int) { Value = 0 }
            };
            //Return the rows affected
            return DataProvider.ExecuteNonQuery("INS_t_ACTION_WITH_TIME_STAMP", parameters);
        }
        #endregion
        /// <summary>
        /// Flash access permitted
        /// </summary>
        /// <param name="commsServer">The instance of the Comms server</param>
        /// <param name="doorId">The id of the door</param>
        /// <param name="readerId">The id of the reader</param>
        /// <returns>True if access permitted flashes</returns>
        public static bool FlashAccessPermitted(ICommsServer commsServer, uint doorId, uint readerId)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("tuLkrSU5j8e1UWPzkofPiw==".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("FlashAccessPermitted Error");
                throw new AuthenticationException();
            }
            string strCommand = BASE_XML.Replace("{0}", "FLASHACCESSPERMITTED");
            // The door and reader ids are formatted invariantly into one Device element. No
            // database lookup is made.
            strCommand = strCommand.Replace("{1}", string.Format(CultureInfo.InvariantCulture, "<Device><DoorID>{0}</DoorID><ReaderID>{1}</ReaderID></Device>", doorId, readerId));

            //Call the comms DoCommand function in CommsServer.cs to issue the command
            commsServer.DoCommand(strCommand);
            // Always true. The DoCommand response is not checked.
            return true;
        }

        /// <summary>
        /// Flash access denied
        /// </summary>
        /// <param name="commsServer">Instance of comms server</param>
        /// <param name="doorId">The id of the door</param>
        /// <param name="readerId">The id of the reader</param>
        /// <returns>True if access denied flashes</returns>
        public static bool FlashAccessDenied(ICommsServer commsServer, uint doorId, uint readerId)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("c82e1b2cf4d65b38".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("FlashAccessDenied Error");
                throw new AuthenticationException();
            }

            string strCommand = BASE_XML.Replace("{0}", "FLASHACCESSDENIED");
            strCommand = strCommand.Replace("{1}", string.Format(CultureInfo.InvariantCulture, "<Device><DoorID>{0}</DoorID><ReaderID>{1}</ReaderID></Device>", doorId, readerId));

            //Call the comms DoCommand function in CommsServer.cs to issue the command
            commsServer.DoCommand(strCommand);
            // Always true. The DoCommand response is not checked.
            return true;
        }

        /// <summary>
        /// SilenceAlarm method
        /// </summary>
        /// <param name="serialNos">The Serial numbers of the acu device</param>
        /// <returns>True if the device is silenced</returns>
        public static bool SilenceAlarm(uint[] serialNos)
        {
            // guard for extension attribute
            string strConnection = Assembly.GetCallingAssembly().FullName;
            // Caller check with this method's own token.
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("O4UjR3St/FsPAyrE8MbfX6hPYiUjYmtf".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("SilenceAlarm Error");
                throw new AuthenticationException();
            }

            // An empty array returns true without touching the database.
            bool bSucccess = true;

            foreach (uint serialno in serialNos)
            {
                // Outputs 0 to 3 are reset on every device. A failure on one output is logged and
                // the loop goes on to the rest.
                for (int n = 0; n < 4; n++)
                {
                    try
                    {
                        SqlParameter[] sqlParams =
                        {
                            new SqlParameter("@SerialNumber", SqlDbType.Int)
                                {
                                    Value = serialno
                                },
                            new SqlParameter("@Output", SqlDbType.Int)
                                {
                                    Value = n
                                }
                        };
                        // Each output is updated on its own, so a failure part way through leaves
                        // the earlier outputs already reset.
                        DataProvider.ExecuteNonQuery("UPD_u_gCounters_Output", sqlParams);
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn(string.Format("Error silencing alarm for device: {0}, output: {1}.  Exception: ", serialno, n), ex);
                        bSucccess = false;
                    }
                }
            }

            // False if any single output update threw.
            return bSucccess;
        }

        /// <summary>
        /// Request easyprox diagnostics for the specified reader
        /// </summary>
        /// <param name="SerialNumber">The serial number of the device</param>
        /// <returns>True if the request was queued</returns>
        public static bool RequestEasyproxDiagnostics(uint SerialNumber)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("CALLER_TOKEN_PLACEHOLDER".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("RequestEasyproxDiagnostics Error");
                throw new AuthenticationException();
            }

            // Stays false for non-ACU device types, for an insert count other than 1, and for any
            // exception.
            bool bSuccess = false;

            try
            {
                DataSet ds;
                SqlParameter[] parameters =
                    {
                        new SqlParameter("@SerialNumber", SqlDbType.NVarChar, 18)
                            {
                                Value = SerialNumber.ToString(CultureInfo.InvariantCulture)
                            }
                    };
                //Grab the first row from our list of results
                using (ds = DataProvider.GetDataSet("SEL_u_gDoor_DeviceTypeBySerialNumber", parameters))
                {
                    // The cell is unboxed straight to short, so a DeviceType column of any other
                    // SQL type throws an InvalidCastException, which the catch logs.
                    Zalleren.Net2.CommsServerUtils.DeviceType intDeviceType = (DeviceType)(short)ds.Tables[0].Rows[0]["DeviceType"];
                    switch (intDeviceType)
                    {
                        //If it is 100, 500 or 5000
                        case DeviceType.Acu100:
                        case DeviceType.Acu500:
                        case DeviceType.AC5000:
                            {
                                // The serial number fills both {0} slots, e.g. 1001 gives
                                // <Address>1001</Address><Panel>1001</Panel>.
                                string strCommand = string.Format(CultureInfo.InvariantCulture, BASE_XML, EASYPROX_DIAG, string.Format("<Address>{0}</Address><Panel>{0}</Panel>", SerialNumber));
                                //The command is queued for the device - the heartbeat thread will then pick the command up and issue it...
                                parameters = new SqlParameter[]
                                {
                                    new SqlParameter("@Priority", SqlDbType.Int)
                                        {
                                            // The serial number, the command XML and the value 2
                                            // are bound to @Priority, @Response and @AddressedXML
                                            // in that order. Any change must match the procedure's
                                            // parameter meanings.
                                            Value = SerialNumber
                                        },
                                    new SqlParameter("@Response", SqlDbType.Text)
                                        {
                                            Value = strCommand
                                        },
                                    new SqlParameter("@AddressedXML", SqlDbType.SmallInt)
                                        {
                                            Value = 2
                                        }
                                };
                                // Success needs exactly one inserted row.
                                bSuccess = DataProvider.ExecuteNonQuery("INS_t_Response_ToAll", parameters) == 1;


                                break;
                            }
                        default:
                            {
                                // The format arguments are passed as serial number then device
                                // type, the reverse of the order named in the message text.
                                _logger.WarnFormat("We do not know how to handle device type {0} for serialNo {1}", SerialNumber, intDeviceType);
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing door row, is logged and leaves the result
                // false.
                _logger.Error("Error in RequestEasyproxDiagnostics", ex);
            }

            return bSuccess;
        }

        #region Door Group Methods

        /// <summary>
        /// Add a new Door Group to the system
        /// </summary>
        /// <param name="doorGroupName">The name of the Door Group</param>
        /// <returns>The id of the new door group</returns>
        public static int AddDoorGroup(string doorGroupName)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("/8G9SJxAiPqX+DekbZi4UA==".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("AddDoorGroup Error");
                throw new AuthenticationException();
            }
            //Database call parameters to add door group
            SqlParameter[] parameters =
            {
                new SqlParameter("@OperationMode", SqlDbType.Char, 1)
                    {
                        // Operation mode "G" marks the new door row as a group.
                        Value = "G"
                    },
                new SqlParameter("@Name", SqlDbType.NVarChar, 50)
                    {
                        Value = doorGroupName
                    },
                new SqlParameter("@ReturnValue", SqlDbType.Int)
                    {
                        Direction = ParameterDirection.Output
                    }
            };
            //Execute the stored procedure
            int doorGroupId;
            // A dedicated connection is opened here, instead of going through DataProvider, so the
            // output parameter can be read back after the call.
            using (SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("INS_u_gDoor_DoorGroup", connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(parameters);
                    command.ExecuteNonQuery();
                    // Convert.ToInt32 turns DBNull into an exception rather than 0, so a procedure
                    // that does not set @ReturnValue makes this method throw.
                    doorGroupId = Convert.ToInt32(command.Parameters["@ReturnValue"].Value);
                }
            }
            //Return the door group id
            return doorGroupId;
        }

        /// <summary>
        /// Remove a single door group 
        /// </summary>
        /// <param name="doorGroupID">Id of the door group to be removed</param>
        /// <returns>True if door group removed</returns>
        public static bool RemoveDoorGroup(int doorGroupID)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("8Fy7DJmeCcSM1ZkJnPT2tA==".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("RemoveDoorGroup Error");
                throw new AuthenticationException();
            }
            //Database call params	
            SqlParameter[] parameters =
            {
                new SqlParameter("@OperationMode", SqlDbType.Char, 1)
                    {
                        // "O" is sent with the group id, the same code AddAcu uses for a plain
                        // door.
                        Value = "O"
                    },
                new SqlParameter("@DoorGroupID", SqlDbType.Int)
                    {
                        Value = doorGroupID
                    }
            };
            //Return success of action 
            return (uint)DataProvider.ExecuteNonQuery("UPD_u_gDoor_DoorGroupRemove", parameters) > 0;
        }


        /// <summary>
        /// Renames a door group
        /// </summary>
        /// <param name="doorGroupID">Door group id</param>
        /// <param name="doorGroupName">Door group name</param>
        /// <returns>True if successfully renamed</returns>
        public static bool RenameDoorGroup(int doorGroupID, string doorGroupName)
        {
            // Caller check with this method's own token.
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            if ("7aLKk5/hXO4fu+VfpmRimg==".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("RenameDoorGroup Error");
                throw new AuthenticationException();
            }
            //Database call params	
            SqlParameter[] parameters =
            {
                new SqlParameter("@OperationMode", SqlDbType.Char, 1)
                    {
                        Value = "G"
                    },
                new SqlParameter("@DoorGroupID", SqlDbType.Int)
                    {
                        Value = doorGroupID
                    },
                new SqlParameter("@Name", SqlDbType.NVarChar, 50)
                    {
                        Value = doorGroupName
                    }
            };
            //Return success of action 
            return (uint)DataProvider.ExecuteNonQuery("UPD_u_gDoor_DoorGroupRename", parameters) > 0;
        }


        /// <summary>
        /// Moves one door, by serial number, into a door group using operation mode "D". Any
        /// non-zero row count, including -1, is treated as success.
        /// </summary>
        public static bool UpdateDoorGroupForDoor(int serialNumber, int doorGroupID)
        {
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            // Caller check with this method's own token.
            if ("n8YkGh23A2r+mN+XW6a+cg==".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("UpdateDoorGroupForDoor Error");
                throw new AuthenticationException();
            }
            //Database call params	
            SqlParameter[] parameters =
            {
                new SqlParameter("@OperationMode", SqlDbType.Char, 1)
                    {
                        Value = "D"
                    },
                new SqlParameter("@SerialNumber", SqlDbType.Int)
                    {
                        Value = serialNumber
                    },
                new SqlParameter("@DoorGroupID", SqlDbType.Int)
                    {
                        Value = doorGroupID
                    }
            };

            //Return success of action 
            return (uint)DataProvider.ExecuteNonQuery("UPD_u_gDoor_DoorGroupUpdateForDoor", parameters) > 0;
        }

        /// <summary>
        /// Return a xml doc of door group ids and names
        /// </summary>
        /// <returns>Door group ids and names</returns>
        public static string ViewDoorGroups()
        {
            string strConnection = Assembly.GetCallingAssembly().FullName;
            int lastIndex = strConnection.LastIndexOf("=", StringComparison.Ordinal);
            // Caller check with this method's own token.
            if ("SUrZZysEEKAI7lV+ucE/SA==".Equals(strConnection.Substring(lastIndex + "=".Length)) == false)
            {
                _logger.Error("ViewDoorGroups Error");
                throw new AuthenticationException();
            }


            // Returns the procedure's XML of group ids and names unchanged.
            return DataProvider.ObtainXmlFromDatabase("SEL_u_gDoor_Group");
        }

        #endregion

    }
}
