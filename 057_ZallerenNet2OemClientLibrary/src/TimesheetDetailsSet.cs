// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class TimesheetDetailsSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached reference to the table named "Result". InitClass sets it on construction and
        /// InitVars rebinds it after Clone, so the TimesheetDetail property never has to look the
        /// table up by name.
        /// </summary>
        private TimesheetDetailDataTable tableTimesheetDetail;

        /// <summary>
        /// Builds the set with exactly one empty table. InitClass runs between BeginInit and
        /// EndInit, so the table is added while the DataSet is initializing, and that state ends
        /// before any caller can touch the set.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public TimesheetDetailsSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field rather than searching Tables, so it reflects whatever InitClass
        /// or InitVars last stored. If InitVars found no table named "Result", it returns null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TimesheetDetailDataTable TimesheetDetail {
            get {
                return this.tableTimesheetDetail;
            }
        }

        /// <summary>
        /// base.Clone copies the structure but not the rows into a new instance of this type.
        /// InitVars then rebinds the copy's cached table field, and through it that table's column
        /// fields, so the clone's typed members refer to the table the clone actually holds.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            TimesheetDetailsSet cln = ((TimesheetDetailsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Rebinds by name rather than by reference, so the typed fields still match the table
        /// collection after copying code has filled it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // Tables["Result"] yields null when no table of that name exists, and casting null
            // succeeds. A table of that name that is not a TimesheetDetailDataTable makes the cast
            // throw InvalidCastException.
            this.tableTimesheetDetail = ((TimesheetDetailDataTable)(base.Tables["Result"]));
            // The null check leaves the field null instead of failing, so a set without a "Result"
            // table only surfaces the gap when a caller uses the TimesheetDetail property.
            if ((this.tableTimesheetDetail != null)) {
                this.tableTimesheetDetail.InitVars();
            }
        }

        /// <summary>
        /// Called only from the constructor. The table's own constructor has already built all
        /// thirteen columns before the table is added here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // DataSetName also names the root element when the set is written to or read from XML.
            this.DataSetName = "TimesheetDetailsSet";
            this.tableTimesheetDetail = new TimesheetDetailDataTable();
            // Adding the table to Tables makes it reachable under the name "Result", which
            // InitVars relies on after cloning.
            base.Tables.Add(this.tableTimesheetDetail);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class TimesheetDetailDataTable : global::System.Data.TypedTableBase<TimesheetDetailRow> {
            /// <summary>
            /// Column objects cached for typed access. Every row property indexes by one of these
            /// fields, so a field left null by InitVars (column absent) makes the matching row
            /// property fail instead of returning data.
            /// </summary>
            private global::System.Data.DataColumn columnTimesheetID;
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnEventDate;
            private global::System.Data.DataColumn columnInTime;
            private global::System.Data.DataColumn columnOutTime;
            private global::System.Data.DataColumn columnSeconds;
            private global::System.Data.DataColumn columnRate;
            private global::System.Data.DataColumn columnCategoryID;
            private global::System.Data.DataColumn columnTakeAsHoliday;
            private global::System.Data.DataColumn columnTakeAsSickness;
            private global::System.Data.DataColumn columnCategoryDescription;
            private global::System.Data.DataColumn columnNotes;
            private global::System.Data.DataColumn columnWarningFlag;

            /// <summary>
            /// The name is set before InitClass, so the table is already called "Result" when its
            /// columns are created and when the owning set adds it. The row getters' error messages
            /// also quote this name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetDetailDataTable() {
                this.TableName = "Result";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// This and the twelve column properties below expose the cached fields. Rows reach
            /// every value through them, so replacing a field changes which column all rows read
            /// and write.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimesheetIDColumn {
                get {
                    return this.columnTimesheetID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventDateColumn {
                get {
                    return this.columnEventDate;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn InTimeColumn {
                get {
                    return this.columnInTime;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn OutTimeColumn {
                get {
                    return this.columnOutTime;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SecondsColumn {
                get {
                    return this.columnSeconds;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn RateColumn {
                get {
                    return this.columnRate;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CategoryIDColumn {
                get {
                    return this.columnCategoryID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TakeAsHolidayColumn {
                get {
                    return this.columnTakeAsHoliday;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TakeAsSicknessColumn {
                get {
                    return this.columnTakeAsSickness;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CategoryDescriptionColumn {
                get {
                    return this.columnCategoryDescription;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NotesColumn {
                get {
                    return this.columnNotes;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn WarningFlagColumn {
                get {
                    return this.columnWarningFlag;
                }
            }

            /// <summary>
            /// Rows.Count includes rows marked deleted but not yet accepted. A detached row from
            /// NewTimesheetDetailRow is not counted until it is added.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Casts the row at the given position. Positions run from 0 to Count - 1, so with 3
            /// rows this[2] is the last and this[3] throws IndexOutOfRangeException from the row
            /// collection.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetDetailRow this[int index] {
                get {
                    return ((TimesheetDetailRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// The row should come from NewTimesheetDetailRow on this same table. The row
            /// collection rejects, with an exception, a row that already belongs to this table or
            /// to another one, so a row cannot be added twice.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddTimesheetDetailRow(TimesheetDetailRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// NewRow builds through NewRowFromBuilder below, so the cast holds. The returned row
            /// is detached, with every column at its default of DBNull since no column sets another
            /// default, and it joins the table only through AddTimesheetDetailRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetDetailRow NewTimesheetDetailRow() {
                return ((TimesheetDetailRow)(this.NewRow()));
            }

            /// <summary>
            /// Copies the column schema, not the rows. base.Clone creates the new table through
            /// CreateInstance, so the cast holds, and InitVars then points the copy's column fields
            /// at the copy's own columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                TimesheetDetailDataTable cln = ((TimesheetDetailDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Makes the framework's table cloning produce this typed class rather than a plain
            /// DataTable, which the cast in Clone depends on.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new TimesheetDetailDataTable();
            }

            /// <summary>
            /// Looks up each column by its exact name, so a renamed or absent column yields a null
            /// field and any later row access to that column fails. Clone here and the owning set's
            /// InitVars both call it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnTimesheetID = base.Columns["TimesheetID"];
                this.columnUserID = base.Columns["UserID"];
                this.columnEventDate = base.Columns["EventDate"];
                this.columnInTime = base.Columns["InTime"];
                this.columnOutTime = base.Columns["OutTime"];
                this.columnSeconds = base.Columns["Seconds"];
                this.columnRate = base.Columns["Rate"];
                this.columnCategoryID = base.Columns["CategoryID"];
                this.columnTakeAsHoliday = base.Columns["TakeAsHoliday"];
                this.columnTakeAsSickness = base.Columns["TakeAsSickness"];
                this.columnCategoryDescription = base.Columns["CategoryDescription"];
                this.columnNotes = base.Columns["Notes"];
                this.columnWarningFlag = base.Columns["WarningFlag"];
            }

            /// <summary>
            /// Creates the thirteen columns in a fixed order, which is also their ordinal order in
            /// the table. None has an expression, each maps to an XML element in serialized output,
            /// and each permits DBNull because AllowDBNull is left at its default.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // The column type decides what the row getter unboxes to. An int column holds
                // either a boxed int or DBNull, so the TimesheetID getter's int cast fails only on
                // DBNull.
                this.columnTimesheetID = new global::System.Data.DataColumn("TimesheetID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimesheetID);
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnEventDate = new global::System.Data.DataColumn("EventDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventDate);
                this.columnInTime = new global::System.Data.DataColumn("InTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnInTime);
                this.columnOutTime = new global::System.Data.DataColumn("OutTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOutTime);
                this.columnSeconds = new global::System.Data.DataColumn("Seconds", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSeconds);
                // Rate is the only double column. It is stored as double, so the Rate getter's
                // cast to double matches the stored type exactly.
                this.columnRate = new global::System.Data.DataColumn("Rate", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRate);
                this.columnCategoryID = new global::System.Data.DataColumn("CategoryID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCategoryID);
                this.columnTakeAsHoliday = new global::System.Data.DataColumn("TakeAsHoliday", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTakeAsHoliday);
                this.columnTakeAsSickness = new global::System.Data.DataColumn("TakeAsSickness", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTakeAsSickness);
                // CategoryDescription and Notes are the only string columns. Every other value is
                // a number, a DateTime or a bool.
                this.columnCategoryDescription = new global::System.Data.DataColumn("CategoryDescription", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCategoryDescription);
                this.columnNotes = new global::System.Data.DataColumn("Notes", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNotes);
                this.columnWarningFlag = new global::System.Data.DataColumn("WarningFlag", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWarningFlag);
            }

            /// <summary>
            /// Every row this table creates is built here, so each row it holds is a
            /// TimesheetDetailRow and the indexer's cast holds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TimesheetDetailRow(builder);
            }

            /// <summary>
            /// Reports the row class, so arrays of rows built by the framework, such as those
            /// returned by Select, have this element type.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(TimesheetDetailRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class TimesheetDetailRow : global::System.Data.DataRow {

            /// <summary>
            /// Owning table, cast once in the constructor so each property below reaches the typed
            /// column fields without casting Table on every access.
            /// </summary>
            private TimesheetDetailDataTable tableTimesheetDetail;

            /// <summary>
            /// Internal, so rows are not constructed directly by outside code. In the shown code
            /// the only caller is the table's NewRowFromBuilder, which is why the cast on Table
            /// holds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimesheetDetailRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // The base constructor has already attached the row to its table from the builder,
                // so Table is available here even though the row is still detached from the Rows
                // collection.
                this.tableTimesheetDetail = ((TimesheetDetailDataTable)(this.Table));
            }

            /// <summary>
            /// Every value getter follows this pattern. It unboxes the stored object; a DBNull
            /// value makes the cast throw InvalidCastException, which is rethrown as
            /// StrongTypingException with the original as inner exception. Call IsTimesheetIDNull
            /// first when the value may be missing.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimesheetID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetDetail.TimesheetIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        // The message names the column and the "Result" table. It speaks of DBNull
                        // because the column's int type leaves DBNull as the only stored value
                        // that can fail this cast.
                        throw new global::System.Data.StrongTypingException("The value for column \'TimesheetID\' in table \'Result\' is DBNull.", e);
                    }
                }
                // Setters store through the same column object, and assigning any value makes the
                // column non-null. SetTimesheetIDNull is the typed way back to DBNull.
                set {
                    this[this.tableTimesheetDetail.TimesheetIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UserID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetDetail.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.UserIDColumn] = value;
                }
            }

            /// <summary>
            /// EventDate, InTime and OutTime are stored as independent DateTime values. Nothing in
            /// this class checks that OutTime follows InTime or that either falls on EventDate.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime EventDate {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableTimesheetDetail.EventDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventDate\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.EventDateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime InTime {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableTimesheetDetail.InTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'InTime\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.InTimeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime OutTime {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableTimesheetDetail.OutTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OutTime\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.OutTimeColumn] = value;
                }
            }

            /// <summary>
            /// Seconds is a plain int held apart from InTime and OutTime. This class never
            /// recomputes it from them, so a caller that changes the times must also set Seconds if
            /// the two are to agree.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Seconds {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetDetail.SecondsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Seconds\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.SecondsColumn] = value;
                }
            }

            /// <summary>
            /// A row fresh from NewTimesheetDetailRow holds DBNull here, so reading Rate before
            /// assigning it throws StrongTypingException rather than returning 0. Check IsRateNull
            /// first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public double Rate {
                get {
                    try {
                        return ((double)(this[this.tableTimesheetDetail.RateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Rate\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.RateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CategoryID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetDetail.CategoryIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CategoryID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.CategoryIDColumn] = value;
                }
            }

            /// <summary>
            /// TakeAsHoliday and TakeAsSickness are separate columns, so a row can hold both as
            /// true. No rule in this class keeps them exclusive.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool TakeAsHoliday {
                get {
                    try {
                        return ((bool)(this[this.tableTimesheetDetail.TakeAsHolidayColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TakeAsHoliday\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.TakeAsHolidayColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool TakeAsSickness {
                get {
                    try {
                        return ((bool)(this[this.tableTimesheetDetail.TakeAsSicknessColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TakeAsSickness\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.TakeAsSicknessColumn] = value;
                }
            }

            /// <summary>
            /// For string columns the cast fails only on DBNull, so a missing description surfaces
            /// as StrongTypingException rather than as a null string. An empty string is a stored
            /// value and reads back normally.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string CategoryDescription {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetDetail.CategoryDescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CategoryDescription\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.CategoryDescriptionColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Notes {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetDetail.NotesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Notes\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.NotesColumn] = value;
                }
            }

            /// <summary>
            /// As with the other bool columns, an unset flag does not read as false: the getter
            /// throws, and IsWarningFlagNull is the way to tell unset from false.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool WarningFlag {
                get {
                    try {
                        return ((bool)(this[this.tableTimesheetDetail.WarningFlagColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'WarningFlag\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetDetail.WarningFlagColumn] = value;
                }
            }

            /// <summary>
            /// Every column has a test-and-set pair like this one. IsNull reports whether the
            /// stored value is DBNull, so for a row whose TimesheetID was never assigned this
            /// returns true while the TimesheetID getter throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimesheetIDNull() {
                return this.IsNull(this.tableTimesheetDetail.TimesheetIDColumn);
            }

            /// <summary>
            /// Stores Convert.DBNull, which is DBNull.Value, marking the column empty. Reading
            /// TimesheetID then throws until a value is assigned again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimesheetIDNull() {
                this[this.tableTimesheetDetail.TimesheetIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserIDNull() {
                return this.IsNull(this.tableTimesheetDetail.UserIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserIDNull() {
                this[this.tableTimesheetDetail.UserIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventDateNull() {
                return this.IsNull(this.tableTimesheetDetail.EventDateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventDateNull() {
                this[this.tableTimesheetDetail.EventDateColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Checking this before reading InTime avoids the StrongTypingException its getter
            /// raises on a row whose clock-in time was never set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsInTimeNull() {
                return this.IsNull(this.tableTimesheetDetail.InTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetInTimeNull() {
                this[this.tableTimesheetDetail.InTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOutTimeNull() {
                return this.IsNull(this.tableTimesheetDetail.OutTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOutTimeNull() {
                this[this.tableTimesheetDetail.OutTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSecondsNull() {
                return this.IsNull(this.tableTimesheetDetail.SecondsColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSecondsNull() {
                this[this.tableTimesheetDetail.SecondsColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsRateNull() {
                return this.IsNull(this.tableTimesheetDetail.RateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetRateNull() {
                this[this.tableTimesheetDetail.RateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCategoryIDNull() {
                return this.IsNull(this.tableTimesheetDetail.CategoryIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCategoryIDNull() {
                this[this.tableTimesheetDetail.CategoryIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTakeAsHolidayNull() {
                return this.IsNull(this.tableTimesheetDetail.TakeAsHolidayColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTakeAsHolidayNull() {
                this[this.tableTimesheetDetail.TakeAsHolidayColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTakeAsSicknessNull() {
                return this.IsNull(this.tableTimesheetDetail.TakeAsSicknessColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTakeAsSicknessNull() {
                this[this.tableTimesheetDetail.TakeAsSicknessColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCategoryDescriptionNull() {
                return this.IsNull(this.tableTimesheetDetail.CategoryDescriptionColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCategoryDescriptionNull() {
                this[this.tableTimesheetDetail.CategoryDescriptionColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNotesNull() {
                return this.IsNull(this.tableTimesheetDetail.NotesColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNotesNull() {
                this[this.tableTimesheetDetail.NotesColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsWarningFlagNull() {
                return this.IsNull(this.tableTimesheetDetail.WarningFlagColumn);
            }

            /// <summary>
            /// Setting WarningFlag to null is distinct from setting it to false. Afterwards
            /// IsWarningFlagNull returns true and the WarningFlag getter throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetWarningFlagNull() {
                this[this.tableTimesheetDetail.WarningFlagColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
