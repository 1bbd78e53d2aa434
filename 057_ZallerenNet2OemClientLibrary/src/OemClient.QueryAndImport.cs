namespace Zalleren.Net2.OemClientLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using log4net;
    using Zalleren.Net2.Utils;
    using Zalleren.Remoting.RemotingLayerInterfaces;

    public partial class OemClient : IDisposable
    {
        /// <summary>
        /// Bundle the parameters of a custom event into a dictionary keyed by the columns of
        /// an EventRow data record. Optional values are only included when they are set.
        /// </summary>
        /// <returns>Dictionary of column names and the values to assign to them.</returns>
        private static Dictionary<string, object> PackageEventVariables(
            EventViewEnums.Net2EventTypes eventType,
            EventViewEnums.Net2EventSubTypes eventSubType,
            int deviceAddress,
            short deviceSubAddr,
            string userId,
            int cardNo,
            string eventDetail,
            int linkedEventId,
            int ioBoardId,
            int inputId,
            int outputId)
        {
            var newValues = new Dictionary<string, object>
                {
                    {"EventType", eventType},
                    {"EventSubType", eventSubType}
                };

            // the sub address is only meaningful together with a device address.
            if (deviceAddress > 0)
            {
                // Device address and sub address are written as a pair. With an address of zero or
                // less, both stay DBNull, even if a sub address was given.
                newValues.Add("DeviceAddress", deviceAddress);
                newValues.Add("DeviceSubAddress", deviceSubAddr);
            }

            // Each optional value is skipped when null or not positive, so its column keeps the
            // DBNull set by NullifyDataRow. This means an id or card number of 0 can never be
            // stored.
            if (userId != null) newValues.Add("UserID", userId);
            if (cardNo > 0) newValues.Add("CardNo", cardNo);
            if (eventDetail != null) newValues.Add("EventDetail", eventDetail);
            if (linkedEventId > 0) newValues.Add("LinkedEventID", linkedEventId);
            if (ioBoardId > 0) newValues.Add("IOBoardID", ioBoardId);
            if (inputId > 0) newValues.Add("InputID", inputId);
            if (outputId > 0) newValues.Add("OutputID", outputId);

            return newValues;
        }

        /// <summary>
        /// Bundle the parameters required to perform an immediate user import operation.
        /// This method packages up the parameters to fill in the defined columns of a new
        /// UserRow data record.
        /// </summary>
        /// <param name="departmentId">Id of the department the user will belong to.</param>
        /// <param name="antiPassbackInd">Denotes whether or not this user should have 'Use Anti Passback'
        /// selected in the Client.</param>
        /// <param name="alarmUserInd">Denotes whether or not this user is an alarm user.</param>
        /// <param name="firstName">Firstname of the user to be imported.</param>
        /// <param name="middleName">Middle initial of the user to be imported.</param>
        /// <param name="surname">Surname of the user to be imported.</param>
        /// <param name="telephoneNo">Telephone number of the user to be imported.</param>
        /// <param name="telephoneExtension">Secondary (Extension) telephone number of the user to be imported.</param>
        /// <param name="pinCode">PIN code of the user to be imported.</param>
        /// <param name="pictureFileName">Filename to use when saving the picture to the database.</param>
        /// <param name="activationDate">Date the user will be active from.</param>
        /// <param name="cardNumber">Card number of the card that will be assigned to this user.</param>
        /// <param name="cardTypeId">Id of the card type the assigned card belongs to.</param>
        /// <param name="active">Denotes whether or not the user card is active.</param>
        /// <param name="faxNo">Fax number of the user to be imported.</param>
        /// <param name="expiryDate">Date on which the user expires.</param>
        /// <param name="customFields">Custom attributes of the user to be imported.</param>
        /// <param name="isAccessLevelUser">Denotes whether or not this user should be added to
        /// the Access User Lookup table (used to restrict accesslevel assignments).</param>
        /// <param name="lockdownexempt">Denotes whether or not this user is exempt from lockdown.</param>
        /// <returns>Instance of the UsersSet object populated with the user data that is to be
        /// imported.</returns>
        private UsersSet BuildUserDataSet(
            int departmentId,
            bool antiPassbackInd,
            bool alarmUserInd,
            string firstName,
            string middleName,
            string surname,
            string telephoneNo,
            string telephoneExtension,
            string pinCode,
            string pictureFileName,
            DateTime activationDate,
            int cardNumber,
            int cardTypeId,
            bool active,
            string faxNo,
            DateTime expiryDate,
            string[] customFields,
            bool isAccessLevelUser,
            bool lockdownexempt)
        {
            // build datarow
            var myUsers = new UsersSet();
            // The new row is detached until it is added to the table. It already carries the
            // table's schema, which PopulateNewDataRow needs.
            var newUserRow = myUsers.User.NewUserRow();

            // The -1 first argument marks this as a direct add rather than a batch import.
            var newValues =
                PackageUserVariables(-1, // -1 denotes not an import operation.
                                     departmentId,
                                     antiPassbackInd,
                                     alarmUserInd,
                                     firstName,
                                     middleName,
                                     surname,
                                     telephoneNo,
                                     telephoneExtension,
                                     pinCode,
                                     pictureFileName,
                                     activationDate,
                                     active,
                                     faxNo,
                                     expiryDate,
                                     customFields,
                                     isAccessLevelUser,
                                     lockdownexempt);

            // A card is attached only for a positive card number, and the card type goes in only
            // alongside it. With zero or less, both columns stay DBNull.
            if (cardNumber > 0)
            {
                newValues.Add("CardNumber", cardNumber);
                newValues.Add("CardTypeID", cardTypeId);
            }

            // take the data and insert it into the new datarow
            PopulateNewDataRow(newUserRow, newValues);

            // add the new row to the user table in the UsersSet object.
            myUsers.User.AddUserRow(newUserRow);

            // return the finished object.
            return myUsers;
        }

        /// <summary>
        /// Bundle the parameters required to perform a custom event import operation. This method
        /// packages up the parameters to fill in the defined columns of a new EventRow data
        /// record.
        /// </summary>
        /// <param name="eventType"> Enum type of Net2 event</param>
        /// <param name="eventSubType">Enum subtype of Net2 event</param>
        /// <param name="deviceAddress">Controller serial number of the device that triggered the event.</param>
        /// <param name="deviceSubAddr">Reader number or I/O board ID of the device that triggered the event.</param>
        /// <param name="userId">Data reference number of the Net2 user who was associated with the event.</param>
        /// <param name="cardNo">Card number of the card that has triggered the event.</param>
        /// <param name="eventDetail">Detail text of the event.</param>
        /// <param name="linkedEventId">Id of a linked event.</param>
        /// <param name="ioBoardId">Id of the I/O board.</param>
        /// <param name="inputId">Id of the input.</param>
        /// <param name="outputId">Id of the output.</param>
        /// <returns> Instance of the EventsSet object populated with the event data that is to be imported.   </returns>
        private EventsSet BuildEventDataSet(
            EventViewEnums.Net2EventTypes eventType,
            EventViewEnums.Net2EventSubTypes eventSubType,
            int deviceAddress,
            short deviceSubAddr,
            string userId,
            int cardNo,
            string eventDetail,
            int linkedEventId,
            int ioBoardId,
            int inputId,
            int outputId
            )
        {
            // build datarow
            var myEvents = new EventsSet();
            // The new row is detached until AddEventRow, but it already has the table's columns,
            // so it can be populated first.
            var newEventRow = myEvents.Event.NewEventRow();
            
            var newValues = PackageEventVariables(eventType,
                                                  eventSubType,
                                                  deviceAddress,
                                                  deviceSubAddr,
                                                  userId,
                                                  cardNo,
                                                  eventDetail,
                                                  linkedEventId,
                                                  ioBoardId,
                                                  inputId,
                                                  outputId);

            // take the data and insert it into the new datarow
            PopulateNewDataRow(newEventRow, newValues);
            myEvents.Event.AddEventRow(newEventRow);

            // return the finished object.
            return myEvents;
        }

        public DataSet QueryDb(string sqlText)
        {
            try
            {
                var dbResult = _remotingLayer.QueryDb(sqlText);
                // A null result from the remoting layer means failure, and its error text is
                // copied so callers can read LastErrorMessage.
                if (dbResult != null) return dbResult;
                LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                LastErrorMessage = e.Message;
            }
            // Null is the only failure signal to callers; the reason is in LastErrorMessage.
            return null;
        }

        public DataSet QueryDb(string storedProcName, SqlParameter[] prms)
        {
            // DataSqlParamDescriptor was introduced in order to serialize arguments passed to remote procedure.
            try
            {
                // A null parameter array throws here. The catch then records the message and the
                // method returns null.
                var paramDescriptors = new DataSqlParamDescriptor[prms.Length];
                for (var i = 0; i < prms.Length; i++)
                    paramDescriptors[i] = new DataSqlParamDescriptor(prms[i]);
                var dsRes = _remotingLayer.QueryDb(storedProcName, paramDescriptors);
                if (dsRes != null) return dsRes;
                _logger.DebugFormat(@"An unexpected error occurred while querying the database.\n{0}", LastErrorMessage);
                LastErrorMessage = _remotingLayer.LastErrorMessage; 
            }
            catch (Exception e)
            {
                _logger.Error(e);
                LastErrorMessage = e.Message;
            }
            return null;
        }

        /// <summary>
        /// This method is designed to alter a custom where clause created by the CustomSqlBuilder
        /// object. When generating a simple ORDER BY expression, the CustomSqlBuilder object does
        /// not use a sql parser so it creates ambiguous table references to columns that exist in
        /// two or more of the target tables for the WHERE expression. Outside of the simple name
        /// column (present on both the User and CardActivity tables) the "lastchanged" column
        /// suffers the same issue. This method's functionality is simple regex replacements to
        /// "explicitly name" ambiguous columns to allow a database query to proceed without an
        /// unhandled exception being thrown.
        /// </summary>
        /// <param name="sqlWhereClause">A custom SQL where expression generated by a
        /// CustomSqlBuilder object.</param>
        /// <returns>A disambiguated SQL where expression to be presented to the database for
        /// query.</returns>
        private static string DisambiguateUsersSqlColumns(string sqlWhereClause)
        {
            // placeholder string for processing where clause.
            string firstPass;

            // first, replace all instances of '[simplename]' with a placeholder '[xsimplenamex]'
            firstPass = Regex.Replace(sqlWhereClause, @"\[simplename\](?![s])", "[xsimplenamex]");

            // then, replace all instances of '[simplename]s' with '[simplenames]'
            firstPass = Regex.Replace(firstPass, @"\[simplename\]s", "[simplenames]");

            // last, replace all instances of '[xsimplenamex]' with '[user].[simplename]'
            var result = Regex.Replace(firstPass, @"\[xsimplenamex\]", @"[user].[simplename]");
            
            // next build a dictionary of strings to replace.
            const string sNamesReplacement = ".[simplenames]";
            // The replacement values keep only the leading dot and column name, so the table
            // prefix is dropped from the key. Example: "[cardactivity].[lastchanged]" becomes
            // ".[lastchanged]", and whatever stood before the prefix stays in front of the dot.
            const string lastchangedReplacement = ".[lastchanged]";
            const string lastChangedDReplacement = ".[lastchangedd]";
            const string lastchangedsReplacement = ".[lastchangeds]";

            // The "[user].[simplenames]" key can only exist here because of the earlier passes. A
            // bare "[simplename]s" first becomes "[simplenames]" and later gains no prefix, so
            // this key matches only text that already carried a "[user]." prefix in the input.
            var replacements = new Dictionary<string, string>
                {
                    {@"[user].[simplenames]", sNamesReplacement},
                    {@"[cardactivity].[lastchanged]",lastchangedReplacement},
                    {@"[cardactivity].[lastchangedd]",lastChangedDReplacement},
                    {@"[cardactivity].[lastchangeds]",lastchangedsReplacement}
                };

            // StringBuilder.Replace is ordinal and case-sensitive, so each key only matches
            // exactly as written. The earlier Regex passes are also case-sensitive, since no
            // options are given.
            var filteredString = new StringBuilder(result);

            // swap back in the proper text for the database query
            foreach (var thisKey in replacements.Keys)
                filteredString.Replace(thisKey, replacements[thisKey]);

            // clear the dictionary
            replacements.Clear();
            return filteredString.ToString();
        }

        /// <summary>
        /// Sets every nullable column of the row that is not part of the table's primary key
        /// to DBNull.
        /// </summary>
        /// <param name="thisRow">The DataRow to clear.</param>
        private static void NullifyDataRow(DataRow thisRow)
        {
            // select all columns in this row that allow nulls but are not keys in the row's table.
            var nullableColumns = from thisColumn in thisRow.Table.Columns.Cast<DataColumn>()
                                  where thisColumn.AllowDBNull && !thisRow.Table.PrimaryKey.Contains(thisColumn)
                                  select thisColumn;

            // iterate over all nullable items and set them to 'System.DBNull.Value' so they will
            // be inserted properly to the target database when they are initialized with default constructor.
            foreach (var thisColumn in nullableColumns) thisRow[thisColumn] = System.DBNull.Value;
        }

        /// <summary>
        /// Clears the row and then assigns the supplied values to the named columns.
        /// </summary>
        /// <param name="thisRow">The DataRow to populate.</param>
        /// <param name="newValues">Column names and the values to assign to them.</param>
        private static void PopulateNewDataRow(DataRow thisRow, Dictionary<string, object> newValues)
        {
            // clean the data row.
            NullifyDataRow(thisRow);

            // get the data table this row belongs to.
            var table = thisRow.Table;

            // iterate over all the supplied columns and assign the values in the dictionary.
            foreach (var columnName in newValues.Keys)
            {
                // Every dictionary key must name an existing column of the row's table. An unknown
                // name gives no column here, and the assignment then fails.
                var columnToUpdate = table.Columns[columnName];
                // Dictionary values must be convertible to the column's data type. Enum values
                // such as EventType are stored through that conversion.
                thisRow[columnToUpdate] = newValues[columnName];
            }
        }

        /// <summary>
        /// Builds a picture file name from the first name and surname of a user.
        /// </summary>
        /// <param name="firstName">Firstname of the user to be imported.</param>
        /// <param name="surname">Surname of the user to be imported.</param>
        /// <returns>The generated picture name.</returns>
        private string MakePictureName(string firstName, string surname)
        {
            var result = string.Empty;
            var firstNamePart = string.IsNullOrEmpty(firstName) ? string.Empty : firstName;
            var surnamePart = string.IsNullOrEmpty(surname) ? string.Empty : surname;

            if (surnamePart.Trim().Length > 0)
            {
                if (firstNamePart.Trim().Length > 0)
                    result = firstNamePart + surnamePart;
                else result = surnamePart;
            }
            else
            {
                // When both names are blank, this returns the surname part, which may be empty or
                // whitespace only. Example: "Ann" and "Lee" give "AnnLee" with no separator, and
                // null with "Lee" gives "Lee".
                result = firstNamePart.Trim().Length > 0 ? firstNamePart : surnamePart;
            }

            return result;
        }

        /// <summary>
        /// This method checks the last time the security method that invokes this was called,
        /// and renders a boolean result based on how long ago the security method was last invoked.
        /// If the method was last called less than three seconds ago, the method is considered
        /// to be a 'spammable' method and should not be executed.
        /// </summary>
        /// <returns>A boolean value indicating whether or not the calling security method
        /// will be allowed to execute.</returns>
        private bool SecurityMethodCanBeCalled()
        {
            // a timespan of 3 seconds.
            var securityMethodDuration = new TimeSpan(0, 0, 3);

            // hold the time that the security method was invoked.
            var securityMethodCalled = DateTime.Now;

            // hold the past value for last time the security method was invoked.
            var thePast = _securityMethodLastCalled;

            // The gap is measured from the previous call, whether or not that call was allowed.
            // Only a call arriving more than 3 seconds after the one before it passes; exactly 3
            // seconds is still refused.
            var result = securityMethodCalled - thePast > securityMethodDuration;
            if (result == false)
                LastErrorMessage = "Too many calls to security methods must wait 3 seconds before next.";
            // The timestamp is updated even when the call is refused, so a caller that keeps
            // retrying inside the window stays blocked until it pauses for over 3 seconds.
            // Example: calls at 0s, 2s and 4s are refused at 2s and 4s, because each gap is only 2
            // seconds.
            _securityMethodLastCalled = securityMethodCalled;
            return result;
        }

        public bool ImportIsBatchInitiated { get; private set; }

        public bool ImportStartBatch()
        {
            try
            {
                // A second start while a batch is open is refused without contacting the server,
                // and LastErrorMessage is left unchanged.
                if (ImportIsBatchInitiated) return false;
                // The flag is set only from the server's answer, so a failed start leaves the
                // client outside any batch.
                ImportIsBatchInitiated = _remotingLayer.ImportStartBatch();
                if(!ImportIsBatchInitiated) LastErrorMessage = _remotingLayer.LastErrorMessage;
                return ImportIsBatchInitiated;
            }
            catch(Exception e)
            {
                // The flag stays false here because the exception is thrown before the assignment
                // completes.
                LastErrorMessage = string.Format("A server error occurred.{0}", e.Message);
            }
            return false;
        }


        /// <summary>
        /// Adds users to the current batch import operation.  The method fails
        /// if no batch import has been initiated.
        /// </summary>
        /// <param name="importUsers">The users to add to the batch.</param>
        /// <returns>True if the users were added to the batch, false otherwise.</returns>
        public bool ImportAddUsersToBatch(ImportUserSet importUsers)
        {
            string usersXml;

            // Every staged batch operation is checked against the local flag first, so nothing
            // reaches the server before ImportStartBatch succeeded.
            if (!ImportIsBatchInitiated)
            {
                LastErrorMessage = "Batch import has not been initiated.";
                return false;
            }

            // WriteXml uses the DataSetName as the root element, so this fixes the root as
            // <ImportUserSet> whatever the caller's set was called.
            importUsers.DataSetName = "ImportUserSet";

            // Mapping every column as an Element writes each value as a child element rather than
            // an attribute, so the XML shape does not depend on how the caller's tables were
            // configured. These three tables must exist in the set, or the column loop throws.
            foreach (DataColumn column in importUsers.Tables["IndividualAttributes"].Columns)
                column.ColumnMapping = MappingType.Element;

            foreach (DataColumn column in importUsers.Tables["Individual"].Columns)
                column.ColumnMapping = MappingType.Element;

            foreach (DataColumn column in importUsers.Tables["IndividualAccess"].Columns)
                column.ColumnMapping = MappingType.Element;
      
            var xmlFormat = new StringWriter();
            xmlFormat.WriteLine("<NewDataSet>");
            importUsers.WriteXml(xmlFormat);
            // The string is taken right after WriteXml, and the NewDataSet wrapper text is
            // stripped from it, so what is sent starts with the set's own root element.
            usersXml = xmlFormat.ToString().Replace("<NewDataSet>", string.Empty);
            usersXml = usersXml.Replace("</NewDataSet>", string.Empty);
            xmlFormat.WriteLine("</NewDataSet>");

            var result = _remotingLayer.ImportAddUsersToBatch(usersXml);
            if (!result) LastErrorMessage = _remotingLayer.LastErrorMessage;
            return result;
        }

        /// <summary>
        /// Adds the valid users of the current batch to the database.  The method
        /// fails if no batch import has been initiated.
        /// </summary>
        /// <returns>True if the users were added, false otherwise.</returns>
        public bool ImportAddValidUsersToDatabase()
        {
            if (!ImportIsBatchInitiated)
            {
                LastErrorMessage = "Batch import has not been initiated.";
                return false;
            }

            // A false result here leaves LastErrorMessage unchanged, unlike the other batch calls.
            return _remotingLayer.ImportAddValidUsersToDatabase();

        }




        /// <summary>
        /// Validates the users staged in the batch.  This method flags 
        /// errors in the logical flow of the import operation that can be checked
        /// before the import is committed.  
        /// </summary>
        /// <returns>True if the users in the batch validate, false otherwise.</returns>
        public bool ImportValidateUserData()
        {
            if (!ImportIsBatchInitiated)
            {
                LastErrorMessage = "Batch import has not been initiated.";
                return false;
            }

            // Validation must run against users already added to the batch; it reports problems
            // before anything is committed.
            var serverCallResult = _remotingLayer.ImportValidateUserData();
            if(!serverCallResult) LastErrorMessage = _remotingLayer.LastErrorMessage;
            return serverCallResult;
        }

        /// <summary>
        /// Retrieves the results of the staged user batch from the server.
        /// </summary>
        /// <param name="invalidOnly">Denotes whether only the invalid users are returned.</param>
        /// <returns>The batch results, or an empty string if none could be retrieved.</returns>
        public string ImportGetBatchResults(bool invalidOnly=false)
        {
            var batchResults = _remotingLayer.ImportGetBatchResults(invalidOnly);
            // An empty string is treated as failure. The comparison is ordinal, so a null result
            // is returned without setting an error.
            if(string.Empty==batchResults) LastErrorMessage = _remotingLayer.LastErrorMessage;
            return batchResults;
        }

        /// <summary>
        /// Terminates the batch import operation.
        /// </summary>
        public void ImportEndBatch()
        {
            // inform the server that we're finished importing.
            if (_remotingLayer.ImportEndBatch()) ImportIsBatchInitiated = false;
        }


        public int AddDoorGroup(string doorGroupName)
        {
            var result = _remotingLayer.AddDoorGroup(doorGroupName);
            // A returned id of 0 means the group was not created.
            if(0 == result) LastErrorMessage = _remotingLayer.LastErrorMessage;
            return result;
        }

        public bool RemoveDoorGroup(int doorGroupID)
        {
            var success = _remotingLayer.RemoveDoorGroup(doorGroupID);
            if(!success) LastErrorMessage = _remotingLayer.LastErrorMessage;
            return success;
        }

        public bool RenameDoorGroup(int doorGroupID, string doorGroupName)
        {
            var success = _remotingLayer.RenameDoorGroup(doorGroupID, doorGroupName);
            if (!success) LastErrorMessage = _remotingLayer.LastErrorMessage;
            return success;
        }

        public bool UpdateDoorGroupForDoor(int serialNumber, int doorGroupID)
        {
            var success = _remotingLayer.UpdateDoorGroupForDoor(serialNumber, doorGroupID);
            if (!success) LastErrorMessage = _remotingLayer.LastErrorMessage;
            return success;
        }

        public IDoorGroups ViewDoorGroups()
        {
            DoorGroups groups = null;


            try
            {
                var xmlRecords = _remotingLayer.ViewDoorGroups();
                // An empty XML result means there are no groups, and the method returns null
                // rather than an empty list. A conversion failure also returns null, with the
                // message recorded.
                if (xmlRecords.Length > 0)
                    groups = (DoorGroups)
                        DeriveSimpleList(xmlRecords, "GetDoorGroups", typeof(DoorGroupsSet), typeof(DoorGroups));
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
            }


            return groups;
        }


        public bool SetUserTemporaryAccess(int userId, int accessLevelId, TimeSpan duration)
        {
            if (ValidateTemporaryAccessParams(userId, null, null, accessLevelId, null, duration))
            {
                // The end time is local time now plus the duration, and it is validated again by
                // the DateTime overload.
                var endDateTime = DateTime.Now.Add(duration);
                return SetUserTemporaryAccess(userId, accessLevelId, endDateTime);
            }

            return false;
        }

        public bool SetUserTemporaryAccess(int userId, int accessLevelId, DateTime expiryDateTime)
        {
            if (ValidateTemporaryAccessParams(userId, null, null, accessLevelId, expiryDateTime, null))
            {
                return _remotingLayer.SetUserTemporaryAccess(userId, accessLevelId, expiryDateTime);
            }

            return false;
        }

        public bool SetUserTemporaryAccess(List<int> userIds, int accessLevelId, TimeSpan duration)
        {
            if (ValidateTemporaryAccessParams(null, userIds, null, accessLevelId, null, duration))
            {
                // The expiry is computed once for the whole list, so every user ends at the same
                // moment.
                var endDateTime = DateTime.Now.Add(duration);
                return SetUserTemporaryAccess(userIds, accessLevelId, endDateTime);
            }
            return false;
        }

        public bool SetUserTemporaryAccess(List<int> userIds, int accessLevelId, DateTime expiryDateTime)
        {
            if (ValidateTemporaryAccessParams(null, userIds, null, accessLevelId, expiryDateTime, null))
            {
                return _remotingLayer.SetUserTemporaryAccess(userIds, accessLevelId, expiryDateTime);
            }
            return false;
        }
    }
}
