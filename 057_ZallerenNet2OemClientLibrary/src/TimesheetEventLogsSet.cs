// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class TimesheetEventLogsSet : global::System.Data.DataSet {

        /// <summary>
        /// The only table this set owns. InitClass assigns it in the constructor and InitVars
        /// reassigns it after a clone, so callers always reach it through the TimesheetEventLog
        /// property rather than a name lookup in Tables.
        /// </summary>
        private TimesheetEventLogDataTable tableTimesheetEventLog;

        /// <summary>
        /// BeginInit and EndInit bracket InitClass, so the table is added inside the
        /// ISupportInitialize scope that DataSet implements. A new set holds one empty table named
        /// "Result" with thirteen columns and no rows.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public TimesheetEventLogsSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field instead of searching Tables, so the result is whatever
        /// InitClass or InitVars last stored there. Content visibility tells the designer
        /// serializer to write the table's contents rather than assign a new reference.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TimesheetEventLogDataTable TimesheetEventLog {
            get {
                return this.tableTimesheetEventLog;
            }
        }

        /// <summary>
        /// DataSet.Clone copies the schema without the rows, and its result has this derived type,
        /// which is why the cast holds. InitVars must run next so the clone's cached table field
        /// names the "Result" table now in the clone's own Tables collection, and its column fields
        /// follow.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            TimesheetEventLogsSet cln = ((TimesheetEventLogsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Rebinds by the literal name "Result", which must match the TableName the table
        /// constructor sets. If no table has that name, the field becomes null and column rebinding
        /// is skipped. A table of that name but another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableTimesheetEventLog = ((TimesheetEventLogDataTable)(base.Tables["Result"]));
            // When the table is present, its column caches are refreshed too, so both the table
            // field and the column fields refer to objects in this set.
            if ((this.tableTimesheetEventLog != null)) {
                this.tableTimesheetEventLog.InitVars();
            }
        }

        /// <summary>
        /// The set is named "TimesheetEventLogsSet" and its table "Result"; these two names are
        /// independent, and only the table name is used for lookups in InitVars. Creating the table
        /// runs its constructor, so its columns exist before it is added to Tables.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "TimesheetEventLogsSet";
            this.tableTimesheetEventLog = new TimesheetEventLogDataTable();
            base.Tables.Add(this.tableTimesheetEventLog);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class TimesheetEventLogDataTable : global::System.Data.TypedTableBase<TimesheetEventLogRow> {
            /// <summary>
            /// Cached column objects, one per column. InitClass creates them and InitVars refreshes
            /// them by name. The row accessors pass these fields straight to DataRow's indexer, so
            /// no name search happens on each read or write. Deriving from TypedTableBase lets
            /// callers enumerate the table as TimesheetEventLogRow values.
            /// </summary>
            private global::System.Data.DataColumn columnLogID;
            private global::System.Data.DataColumn columnTimesheetID;
            private global::System.Data.DataColumn columnEventDateTime;
            private global::System.Data.DataColumn columnEventID;
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnUserFirstName;
            private global::System.Data.DataColumn columnUserMiddleName;
            private global::System.Data.DataColumn columnUserSurname;
            private global::System.Data.DataColumn columnOperatorID;
            private global::System.Data.DataColumn columnOperatorFirstName;
            private global::System.Data.DataColumn columnOperatorMiddleName;
            private global::System.Data.DataColumn columnOperatorSurname;
            private global::System.Data.DataColumn columnNotes;

            /// <summary>
            /// TableName is set to "Result" before the columns are built so that the parent set's
            /// InitVars lookup finds this table. The columns are then created inside BeginInit and
            /// EndInit.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetEventLogDataTable() {
                this.TableName = "Result";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Each column property returns its cached field unchanged. It is null only if InitVars
            /// ran on a table that lacked a column with that name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn LogIDColumn {
                get {
                    return this.columnLogID;
                }
            }

            /// <summary>
            /// Used by the row's TimesheetID accessors and by IsTimesheetIDNull and
            /// SetTimesheetIDNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimesheetIDColumn {
                get {
                    return this.columnTimesheetID;
                }
            }

            /// <summary>
            /// The DateTime column's object, read by the row's EventDateTime accessors and null
            /// helpers.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventDateTimeColumn {
                get {
                    return this.columnEventDateTime;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventIDColumn {
                get {
                    return this.columnEventID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserFirstNameColumn {
                get {
                    return this.columnUserFirstName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserMiddleNameColumn {
                get {
                    return this.columnUserMiddleName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserSurnameColumn {
                get {
                    return this.columnUserSurname;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn OperatorIDColumn {
                get {
                    return this.columnOperatorID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn OperatorFirstNameColumn {
                get {
                    return this.columnOperatorFirstName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn OperatorMiddleNameColumn {
                get {
                    return this.columnOperatorMiddleName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn OperatorSurnameColumn {
                get {
                    return this.columnOperatorSurname;
                }
            }

            /// <summary>
            /// The last column built by InitClass, so it sits at ordinal 12.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NotesColumn {
                get {
                    return this.columnNotes;
                }
            }

            /// <summary>
            /// Mirrors Rows.Count. That count includes rows marked Deleted until changes are
            /// accepted, so a loop up to Count can reach a deleted row whose values throw when
            /// read.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// The cast is valid because NewRowFromBuilder makes every row of this table a
            /// TimesheetEventLogRow. An index below zero or at or beyond Count throws from Rows.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetEventLogRow this[int index] {
                get {
                    return ((TimesheetEventLogRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// The row should come from this table's NewTimesheetEventLogRow, because
            /// DataRowCollection.Add rejects a row that already belongs to a table. No primary key
            /// or unique constraint is declared, so two rows with the same LogID are both accepted.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddTimesheetEventLogRow(TimesheetEventLogRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// NewRow routes through NewRowFromBuilder, which is why the cast succeeds. The row is
            /// detached and every cell starts as DBNull because no column sets a DefaultValue. For
            /// example, reading LogID on it at once throws StrongTypingException. The row joins
            /// Rows only when passed to AddTimesheetEventLogRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetEventLogRow NewTimesheetEventLogRow() {
                return ((TimesheetEventLogRow)(this.NewRow()));
            }

            /// <summary>
            /// base.Clone obtains the new table from CreateInstance, so the cast holds, and it
            /// copies the schema but not the rows. InitVars then points the cached column fields at
            /// the clone's columns instead of this table's.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                TimesheetEventLogDataTable cln = ((TimesheetEventLogDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// DataTable calls this whenever it needs a fresh instance of the concrete type, as
            /// Clone does, so copies stay typed. The constructor it runs builds the thirteen
            /// columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new TimesheetEventLogDataTable();
            }

            /// <summary>
            /// Each lookup uses the exact name given in InitClass. A renamed or removed column
            /// leaves its field null, and the row accessors for it then throw from the DataRow
            /// indexer, not here.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnLogID = base.Columns["LogID"];
                this.columnTimesheetID = base.Columns["TimesheetID"];
                this.columnEventDateTime = base.Columns["EventDateTime"];
                this.columnEventID = base.Columns["EventID"];
                this.columnUserID = base.Columns["UserID"];
                this.columnUserFirstName = base.Columns["UserFirstName"];
                this.columnUserMiddleName = base.Columns["UserMiddleName"];
                this.columnUserSurname = base.Columns["UserSurname"];
                this.columnOperatorID = base.Columns["OperatorID"];
                this.columnOperatorFirstName = base.Columns["OperatorFirstName"];
                this.columnOperatorMiddleName = base.Columns["OperatorMiddleName"];
                this.columnOperatorSurname = base.Columns["OperatorSurname"];
                this.columnNotes = base.Columns["Notes"];
            }

            /// <summary>
            /// Builds five int columns (LogID, TimesheetID, EventID, UserID, OperatorID), one
            /// DateTime column and seven string columns. All have a null namespace and Element
            /// mapping, so each becomes a child element when the table is read or written as XML.
            /// The order of the Add calls fixes the ordinals, from LogID at 0 to Notes at 12. No
            /// column disables AllowDBNull or sets a default, so every cell can hold DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnLogID = new global::System.Data.DataColumn("LogID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLogID);
                this.columnTimesheetID = new global::System.Data.DataColumn("TimesheetID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimesheetID);
                // Stored as DateTime values, so setting a value of another type makes DataRow
                // attempt a conversion to DateTime.
                this.columnEventDateTime = new global::System.Data.DataColumn("EventDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventDateTime);
                this.columnEventID = new global::System.Data.DataColumn("EventID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventID);
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnUserFirstName = new global::System.Data.DataColumn("UserFirstName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserFirstName);
                this.columnUserMiddleName = new global::System.Data.DataColumn("UserMiddleName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserMiddleName);
                this.columnUserSurname = new global::System.Data.DataColumn("UserSurname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserSurname);
                this.columnOperatorID = new global::System.Data.DataColumn("OperatorID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOperatorID);
                this.columnOperatorFirstName = new global::System.Data.DataColumn("OperatorFirstName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOperatorFirstName);
                this.columnOperatorMiddleName = new global::System.Data.DataColumn("OperatorMiddleName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOperatorMiddleName);
                this.columnOperatorSurname = new global::System.Data.DataColumn("OperatorSurname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOperatorSurname);
                this.columnNotes = new global::System.Data.DataColumn("Notes", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNotes);
            }

            /// <summary>
            /// DataTable calls this for each row it creates, whether through NewRow or while
            /// loading data. Returning the typed row is what keeps the casts in the indexer and in
            /// NewTimesheetEventLogRow valid.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TimesheetEventLogRow(builder);
            }

            /// <summary>
            /// Tells the base class which row type it holds, so arrays of rows it allocates can be
            /// arrays of TimesheetEventLogRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(TimesheetEventLogRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class TimesheetEventLogRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cast once in the constructor so each accessor can reach the column
            /// fields directly. A row stays bound to the table that built it.
            /// </summary>
            private TimesheetEventLogDataTable tableTimesheetEventLog;

            /// <summary>
            /// Internal, so rows come only from the table's NewRowFromBuilder, where Table is
            /// already a TimesheetEventLogDataTable and the cast succeeds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimesheetEventLogRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableTimesheetEventLog = ((TimesheetEventLogDataTable)(this.Table));
            }

            /// <summary>
            /// Every typed property below follows this pattern. Reading unboxes the stored object;
            /// a DBNull cell makes that cast throw InvalidCastException, which is rethrown as
            /// StrongTypingException with the original as inner exception. Writing goes through
            /// DataRow's indexer, which raises column change events and moves an attached Unchanged
            /// row to Modified.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int LogID {
                get {
                    // Call IsLogIDNull first when a cell may be unset, because this property has
                    // no way to return a missing value.
                    try {
                        return ((int)(this[this.tableTimesheetEventLog.LogIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LogID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.LogIDColumn] = value;
                }
            }

            /// <summary>
            /// A stored 0 and an unset cell differ: 0 reads back as 0, while DBNull throws.
            /// IsTimesheetIDNull, not a zero check, tells whether a value was stored.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimesheetID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetEventLog.TimesheetIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimesheetID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.TimesheetIDColumn] = value;
                }
            }

            /// <summary>
            /// DateTime is a value type, so an unset cell cannot come back as null or
            /// default(DateTime); reading it throws StrongTypingException instead.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime EventDateTime {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableTimesheetEventLog.EventDateTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventDateTime\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.EventDateTimeColumn] = value;
                }
            }

            /// <summary>
            /// Follows the same int contract as LogID: DBNull throws on read, and any int,
            /// including negatives, is stored as given.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int EventID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetEventLog.EventIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.EventIDColumn] = value;
                }
            }

            /// <summary>
            /// UserID and the three user name columns are separate cells. Setting UserID does not
            /// fill the names, which stay DBNull until each one is assigned.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UserID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetEventLog.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.UserIDColumn] = value;
                }
            }

            /// <summary>
            /// For string columns the cast of DBNull also fails, so an unset name throws rather
            /// than returning null or an empty string. Callers that want a blank should test
            /// IsUserFirstNameNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string UserFirstName {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetEventLog.UserFirstNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserFirstName\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.UserFirstNameColumn] = value;
                }
            }

            /// <summary>
            /// Follows the same string contract as UserFirstName: an unset middle name throws on
            /// read.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string UserMiddleName {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetEventLog.UserMiddleNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserMiddleName\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.UserMiddleNameColumn] = value;
                }
            }

            /// <summary>
            /// Follows the same string contract as UserFirstName.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string UserSurname {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetEventLog.UserSurnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserSurname\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.UserSurnameColumn] = value;
                }
            }

            /// <summary>
            /// The operator columns mirror the user columns and are independent of them. Setting
            /// OperatorID fills none of the operator name fields.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int OperatorID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetEventLog.OperatorIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OperatorID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.OperatorIDColumn] = value;
                }
            }

            /// <summary>
            /// Follows the same string contract as UserFirstName: DBNull throws on read, so test
            /// IsOperatorFirstNameNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string OperatorFirstName {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetEventLog.OperatorFirstNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OperatorFirstName\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.OperatorFirstNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string OperatorMiddleName {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetEventLog.OperatorMiddleNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OperatorMiddleName\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.OperatorMiddleNameColumn] = value;
                }
            }

            /// <summary>
            /// Follows the same string contract as the other name columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string OperatorSurname {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetEventLog.OperatorSurnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OperatorSurname\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.OperatorSurnameColumn] = value;
                }
            }

            /// <summary>
            /// A free-text column with no length limit set on it. Like the other strings, an unset
            /// value throws on read.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Notes {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetEventLog.NotesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Notes\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetEventLog.NotesColumn] = value;
                }
            }

            /// <summary>
            /// Returns true when the cell holds DBNull, which includes every cell of a freshly
            /// created row. This is the check to make before reading LogID.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLogIDNull() {
                return this.IsNull(this.tableTimesheetEventLog.LogIDColumn);
            }

            /// <summary>
            /// Writes Convert.DBNull, which is DBNull.Value. This is the only way through the typed
            /// API to clear an int cell, since the int property cannot take null. The column
            /// permits it because AllowDBNull keeps its default of true.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLogIDNull() {
                this[this.tableTimesheetEventLog.LogIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimesheetIDNull() {
                return this.IsNull(this.tableTimesheetEventLog.TimesheetIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimesheetIDNull() {
                this[this.tableTimesheetEventLog.TimesheetIDColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Guards EventDateTime, whose getter throws on DBNull instead of returning a default
            /// date.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventDateTimeNull() {
                return this.IsNull(this.tableTimesheetEventLog.EventDateTimeColumn);
            }

            /// <summary>
            /// Clears the DateTime cell; afterwards IsEventDateTimeNull returns true and the
            /// EventDateTime getter throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventDateTimeNull() {
                this[this.tableTimesheetEventLog.EventDateTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventIDNull() {
                return this.IsNull(this.tableTimesheetEventLog.EventIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventIDNull() {
                this[this.tableTimesheetEventLog.EventIDColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Pairs with UserID. It reports only that cell and says nothing about the user name
            /// columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserIDNull() {
                return this.IsNull(this.tableTimesheetEventLog.UserIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserIDNull() {
                this[this.tableTimesheetEventLog.UserIDColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Lets callers tell an unset first name apart from one stored as an empty string,
            /// which reads back normally.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserFirstNameNull() {
                return this.IsNull(this.tableTimesheetEventLog.UserFirstNameColumn);
            }

            /// <summary>
            /// Resets the cell to DBNull. Assigning an empty string to UserFirstName instead stores
            /// a real value, which IsUserFirstNameNull reports as not null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserFirstNameNull() {
                this[this.tableTimesheetEventLog.UserFirstNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserMiddleNameNull() {
                return this.IsNull(this.tableTimesheetEventLog.UserMiddleNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserMiddleNameNull() {
                this[this.tableTimesheetEventLog.UserMiddleNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserSurnameNull() {
                return this.IsNull(this.tableTimesheetEventLog.UserSurnameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserSurnameNull() {
                this[this.tableTimesheetEventLog.UserSurnameColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Pairs with OperatorID and checks only that cell, like IsUserIDNull does for UserID.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOperatorIDNull() {
                return this.IsNull(this.tableTimesheetEventLog.OperatorIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOperatorIDNull() {
                this[this.tableTimesheetEventLog.OperatorIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOperatorFirstNameNull() {
                return this.IsNull(this.tableTimesheetEventLog.OperatorFirstNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOperatorFirstNameNull() {
                this[this.tableTimesheetEventLog.OperatorFirstNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOperatorMiddleNameNull() {
                return this.IsNull(this.tableTimesheetEventLog.OperatorMiddleNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOperatorMiddleNameNull() {
                this[this.tableTimesheetEventLog.OperatorMiddleNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOperatorSurnameNull() {
                return this.IsNull(this.tableTimesheetEventLog.OperatorSurnameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOperatorSurnameNull() {
                this[this.tableTimesheetEventLog.OperatorSurnameColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Notes is the column most likely to be left empty, so this check usually comes before
            /// reading Notes.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNotesNull() {
                return this.IsNull(this.tableTimesheetEventLog.NotesColumn);
            }

            /// <summary>
            /// Writes DBNull into the Notes cell, and the next read of the Notes property throws
            /// StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNotesNull() {
                this[this.tableTimesheetEventLog.NotesColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
