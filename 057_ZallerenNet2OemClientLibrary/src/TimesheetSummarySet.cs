// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class TimesheetSummarySet : global::System.Data.DataSet {

        /// <summary>
        /// Cached reference to the one table this set creates. Every strongly typed access goes
        /// through this field, so InitVars must rebind it whenever the Tables collection is
        /// rebuilt, as happens in Clone.
        /// </summary>
        private TimesheetSummaryDataTable tableTimesheetSummary;

        /// <summary>
        /// BeginInit and EndInit wrap InitClass so the DataSet treats building the schema as one
        /// initialization step. InitClass has to run here because the TimesheetSummary property
        /// only returns the field that InitClass sets.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public TimesheetSummarySet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field instead of looking the table up by name in Tables. It is only
        /// correct while the field and the collection agree, and Clone restores that agreement by
        /// calling InitVars on the copy. The serialization attribute tells design-time serializers
        /// to write the table's contents rather than the property reference.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TimesheetSummaryDataTable TimesheetSummary {
            get {
                return this.tableTimesheetSummary;
            }
        }

        /// <summary>
        /// base.Clone copies the schema, but no rows, into a new set of this class. InitVars then
        /// rebinds the copy's typed field by name. Afterwards cln.TimesheetSummary returns the
        /// table that cln.Tables actually holds.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            TimesheetSummarySet cln = ((TimesheetSummarySet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Looks the table up by the name "TimesheetSummary" and casts it to the typed table, so
        /// that name must match the one the table constructor assigns. If no table has that name,
        /// the field becomes null, column rebinding is skipped and the property returns null. If a
        /// table with that name is not a TimesheetSummaryDataTable, the cast throws
        /// InvalidCastException.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableTimesheetSummary = ((TimesheetSummaryDataTable)(base.Tables["TimesheetSummary"]));
            if ((this.tableTimesheetSummary != null)) {
                this.tableTimesheetSummary.InitVars();
            }
        }

        /// <summary>
        /// Names the set and adds one new typed table, which registers under "TimesheetSummary". A
        /// new set therefore starts with exactly that table and no rows.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "TimesheetSummarySet";
            this.tableTimesheetSummary = new TimesheetSummaryDataTable();
            base.Tables.Add(this.tableTimesheetSummary);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class TimesheetSummaryDataTable : global::System.Data.TypedTableBase<TimesheetSummaryRow> {
            /// <summary>
            /// InitClass sets each column field and InitVars refreshes it by name. The row
            /// properties reach these fields through the public Column properties, so a null field
            /// here breaks the matching row property.
            /// </summary>
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnFirstName;
            private global::System.Data.DataColumn columnSurname;
            private global::System.Data.DataColumn columnTimeWorked;
            private global::System.Data.DataColumn columnHolidayTaken;
            private global::System.Data.DataColumn columnHolidayAllowance;
            private global::System.Data.DataColumn columnWarningFlag;
            private global::System.Data.DataColumn columnClockedInFlag;

            /// <summary>
            /// TableName is set before InitClass so the table already carries the name the set's
            /// InitVars searches for when the set adds it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetSummaryDataTable() {
                this.TableName = "TimesheetSummary";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Returns the DataColumn object itself, so callers can index rows, sort or filter by
            /// it. TimesheetSummaryRow reads every column through these properties.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FirstNameColumn {
                get {
                    return this.columnFirstName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SurnameColumn {
                get {
                    return this.columnSurname;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimeWorkedColumn {
                get {
                    return this.columnTimeWorked;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn HolidayTakenColumn {
                get {
                    return this.columnHolidayTaken;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn HolidayAllowanceColumn {
                get {
                    return this.columnHolidayAllowance;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn WarningFlagColumn {
                get {
                    return this.columnWarningFlag;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ClockedInFlagColumn {
                get {
                    return this.columnClockedInFlag;
                }
            }

            /// <summary>
            /// Mirrors Rows.Count, which can include rows in the Deleted state. A row returned by
            /// NewTimesheetSummaryRow is not counted until it is added.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Casts the untyped row at that position. The cast holds because NewRowFromBuilder
            /// only ever creates TimesheetSummaryRow objects for this table. An index below 0 or at
            /// or past Count fails inside Rows.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetSummaryRow this[int index] {
                get {
                    return ((TimesheetSummaryRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// The row must come from NewTimesheetSummaryRow on this same table. Rows.Add rejects a
            /// row that already belongs to a table. Once added, the row's state becomes Added.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddTimesheetSummaryRow(TimesheetSummaryRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// NewRow goes through the NewRowFromBuilder override, which is why this cast holds.
            /// The returned row is detached, and every column starts as DBNull because no default
            /// values are set. It joins the table only after AddTimesheetSummaryRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetSummaryRow NewTimesheetSummaryRow() {
                return ((TimesheetSummaryRow)(this.NewRow()));
            }

            /// <summary>
            /// base.Clone builds the copy through CreateInstance and copies the column schema.
            /// InitVars then rebinds the copy's column fields by name to the columns its Columns
            /// collection now holds, so the clone's Column properties and row accessors use its own
            /// columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                TimesheetSummaryDataTable cln = ((TimesheetSummaryDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Lets base operations such as Clone create this typed table instead of a plain
            /// DataTable. The cast in Clone depends on this override.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new TimesheetSummaryDataTable();
            }

            /// <summary>
            /// Looks up each column by name. The collection returns null for an absent name, so a
            /// missing column leaves its field null instead of throwing here. The names must match
            /// those used in InitClass.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnUserID = base.Columns["UserID"];
                this.columnFirstName = base.Columns["FirstName"];
                this.columnSurname = base.Columns["Surname"];
                this.columnTimeWorked = base.Columns["TimeWorked"];
                this.columnHolidayTaken = base.Columns["HolidayTaken"];
                this.columnHolidayAllowance = base.Columns["HolidayAllowance"];
                this.columnWarningFlag = base.Columns["WarningFlag"];
                this.columnClockedInFlag = base.Columns["ClockedInFlag"];
            }

            /// <summary>
            /// Columns are added in this order, so ordinals run UserID 0, FirstName 1, Surname 2,
            /// TimeWorked 3, HolidayTaken 4, HolidayAllowance 5, WarningFlag 6, ClockedInFlag 7.
            /// Each column's DataType fixes the type its row property unboxes, for example int for
            /// TimeWorked and double for HolidayTaken. A null expression means values are stored
            /// rather than computed, and MappingType.Element writes each value as a child element
            /// in XML.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnFirstName = new global::System.Data.DataColumn("FirstName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFirstName);
                this.columnSurname = new global::System.Data.DataColumn("Surname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSurname);
                this.columnTimeWorked = new global::System.Data.DataColumn("TimeWorked", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimeWorked);
                this.columnHolidayTaken = new global::System.Data.DataColumn("HolidayTaken", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHolidayTaken);
                this.columnHolidayAllowance = new global::System.Data.DataColumn("HolidayAllowance", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHolidayAllowance);
                this.columnWarningFlag = new global::System.Data.DataColumn("WarningFlag", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWarningFlag);
                this.columnClockedInFlag = new global::System.Data.DataColumn("ClockedInFlag", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnClockedInFlag);
            }

            /// <summary>
            /// The base table calls this whenever it creates a row, including for NewRow. Returning
            /// the typed row is what makes the casts in the indexer and in NewTimesheetSummaryRow
            /// valid.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TimesheetSummaryRow(builder);
            }

            /// <summary>
            /// Tells the base table which row class it builds, so row arrays it allocates use
            /// TimesheetSummaryRow as their element type.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(TimesheetSummaryRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class TimesheetSummaryRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning typed table, cast once at construction so each property reaches the
            /// column objects without casting Table again.
            /// </summary>
            private TimesheetSummaryDataTable tableTimesheetSummary;

            /// <summary>
            /// Internal, so rows come only from the table's NewRowFromBuilder. The DataRowBuilder
            /// has already tied the row to its table, so Table is set, and the cast matches because
            /// only TimesheetSummaryDataTable creates these rows.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimesheetSummaryRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableTimesheetSummary = ((TimesheetSummaryDataTable)(this.Table));
            }

            /// <summary>
            /// Unboxes the stored value as int. DBNull cannot be cast, and the resulting
            /// InvalidCastException is rethrown as StrongTypingException naming the column. For
            /// example, a new row whose UserID was never set throws here, while after UserID = 42
            /// the getter returns 42. Call IsUserIDNull first when the value may be missing.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UserID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetSummary.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'TimesheetSummary\' is DBNull.", e);
                    }
                }
                set {
                    // Writes through the DataRow indexer, which checks the value against the
                    // column and raises column-change events. On an Unchanged row it moves the
                    // state to Modified.
                    this[this.tableTimesheetSummary.UserIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string FirstName {
                get {
                    try {
                        // A DBNull name also fails the string cast, so a missing FirstName
                        // surfaces as StrongTypingException rather than as null. Use
                        // IsFirstNameNull to tell an unset name from a real one.
                        return ((string)(this[this.tableTimesheetSummary.FirstNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'FirstName\' in table \'TimesheetSummary\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetSummary.FirstNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Surname {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetSummary.SurnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Surname\' in table \'TimesheetSummary\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetSummary.SurnameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimeWorked {
                get {
                    try {
                        // TimeWorked is an int column. No unit or range is checked here, so any
                        // int set through this property is kept as given.
                        return ((int)(this[this.tableTimesheetSummary.TimeWorkedColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimeWorked\' in table \'TimesheetSummary\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetSummary.TimeWorkedColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public double HolidayTaken {
                get {
                    try {
                        // HolidayTaken is stored as double, so fractional values such as 0.5
                        // survive a round trip through this property.
                        return ((double)(this[this.tableTimesheetSummary.HolidayTakenColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HolidayTaken\' in table \'TimesheetSummary\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetSummary.HolidayTakenColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public double HolidayAllowance {
                get {
                    try {
                        // HolidayAllowance is a double in this table but an int in the user-detail
                        // Result table. A value copied from there widens, for example 25 becomes
                        // 25.0.
                        return ((double)(this[this.tableTimesheetSummary.HolidayAllowanceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HolidayAllowance\' in table \'TimesheetSummary\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetSummary.HolidayAllowanceColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool WarningFlag {
                get {
                    try {
                        // WarningFlag is a bool column. An unset flag throws StrongTypingException
                        // instead of reading as false, so use IsWarningFlagNull to tell unset from
                        // false.
                        return ((bool)(this[this.tableTimesheetSummary.WarningFlagColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'WarningFlag\' in table \'TimesheetSummary\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetSummary.WarningFlagColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool ClockedInFlag {
                get {
                    try {
                        // Same rule as WarningFlag: only a stored true or false can be returned,
                        // and DBNull throws.
                        return ((bool)(this[this.tableTimesheetSummary.ClockedInFlagColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ClockedInFlag\' in table \'TimesheetSummary\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetSummary.ClockedInFlagColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserIDNull() {
                // True when the row's current value is DBNull. Checking this first avoids the
                // StrongTypingException the UserID getter would throw.
                return this.IsNull(this.tableTimesheetSummary.UserIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserIDNull() {
                // Convert.DBNull is DBNull.Value, the same marker IsUserIDNull tests for. After
                // this call the UserID getter throws until a value is set again.
                this[this.tableTimesheetSummary.UserIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFirstNameNull() {
                return this.IsNull(this.tableTimesheetSummary.FirstNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFirstNameNull() {
                this[this.tableTimesheetSummary.FirstNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSurnameNull() {
                return this.IsNull(this.tableTimesheetSummary.SurnameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSurnameNull() {
                this[this.tableTimesheetSummary.SurnameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimeWorkedNull() {
                return this.IsNull(this.tableTimesheetSummary.TimeWorkedColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimeWorkedNull() {
                this[this.tableTimesheetSummary.TimeWorkedColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHolidayTakenNull() {
                // Lets a caller test HolidayTaken for DBNull before reading it as a double.
                return this.IsNull(this.tableTimesheetSummary.HolidayTakenColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHolidayTakenNull() {
                this[this.tableTimesheetSummary.HolidayTakenColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHolidayAllowanceNull() {
                return this.IsNull(this.tableTimesheetSummary.HolidayAllowanceColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHolidayAllowanceNull() {
                this[this.tableTimesheetSummary.HolidayAllowanceColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsWarningFlagNull() {
                return this.IsNull(this.tableTimesheetSummary.WarningFlagColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetWarningFlagNull() {
                this[this.tableTimesheetSummary.WarningFlagColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsClockedInFlagNull() {
                return this.IsNull(this.tableTimesheetSummary.ClockedInFlagColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetClockedInFlagNull() {
                // Clears ClockedInFlag to DBNull. IsClockedInFlagNull then returns true and the
                // ClockedInFlag getter throws until a bool is stored again.
                this[this.tableTimesheetSummary.ClockedInFlagColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
