// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class TimezonesSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached reference to the Timezones table. InitClass fills it on construction, and
        /// InitVars reads it again by name after Clone, so the typed property returns this set's
        /// own table.
        /// </summary>
        private TimezonesDataTable tableTimezones;

        private TimeslotsDataTable tableTimeslots;

        /// <summary>
        /// BeginInit and EndInit bracket InitClass so the set is built as one initialization batch.
        /// Both tables exist, with no rows, once the constructor returns.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public TimezonesSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field, not a lookup in Tables, so it depends on InitClass or InitVars
        /// having set it. Removing the table from Tables does not clear the field.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TimezonesDataTable Timezones {
            get {
                return this.tableTimezones;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TimeslotsDataTable Timeslots {
            get {
                return this.tableTimeslots;
            }
        }

        /// <summary>
        /// base.Clone copies the schema without the rows. InitVars then reloads the cached table
        /// fields from the copy's Tables by name, so the typed properties of the copy return the
        /// copy's tables.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            TimezonesSet cln = ((TimezonesSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Binds both table fields again by name. A name that is not found gives null, and the
        /// column binding for that table is skipped. A table with that name that is not of the
        /// typed class makes the cast throw InvalidCastException.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // The indexer looks the table up by TableName, so this key must match the name the
            // TimezonesDataTable constructor sets.
            this.tableTimezones = ((TimezonesDataTable)(base.Tables["Timezones"]));
            // The column fields are read again only for a table that was found. A null field stays
            // null, and Timezones then returns null.
            if ((this.tableTimezones != null)) {
                this.tableTimezones.InitVars();
            }
            this.tableTimeslots = ((TimeslotsDataTable)(base.Tables["Timeslots"]));
            if ((this.tableTimeslots != null)) {
                this.tableTimeslots.InitVars();
            }
        }

        /// <summary>
        /// Creates and registers both tables. The names their constructors set, "Timezones" and
        /// "Timeslots", are the keys InitVars later looks up, so renaming one side breaks the
        /// other.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // DataSetName is the root element name when the set is written to or read from XML.
            this.DataSetName = "TimezonesSet";
            this.tableTimezones = new TimezonesDataTable();
            // Timezones is added first, so it sits at Tables index 0 and Timeslots at index 1.
            base.Tables.Add(this.tableTimezones);
            this.tableTimeslots = new TimeslotsDataTable();
            base.Tables.Add(this.tableTimeslots);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class TimezonesDataTable : global::System.Data.TypedTableBase<TimezonesRow> {
            /// <summary>
            /// Column references are cached the same way as the set's table fields: InitClass fills
            /// them, and InitVars reads them again by name.
            /// </summary>
            private global::System.Data.DataColumn columnTimezoneID;
            private global::System.Data.DataColumn columnName;

            /// <summary>
            /// TableName is set before InitClass, so the table already carries its name when the
            /// set adds it to Tables and InitVars looks it up.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimezonesDataTable() {
                this.TableName = "Timezones";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Returns the cached column object. The row properties use it as their key, which
            /// avoids a name lookup on every access.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimezoneIDColumn {
                get {
                    return this.columnTimezoneID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }

            /// <summary>
            /// Counts every entry in Rows, including rows marked Deleted, which stay in the
            /// collection until AcceptChanges removes them.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Casts Rows[index] to the typed row. An index outside 0 to Count-1 throws; with 3
            /// rows, for example, index 3 throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimezonesRow this[int index] {
                get {
                    return ((TimezonesRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// The row should come from NewTimezonesRow on this table. Rows.Add throws for a row
            /// that is already in a table or that belongs to another table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddTimezonesRow(TimezonesRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// NewRow goes through NewRowFromBuilder below, so the cast succeeds. The row stays
            /// detached, and its columns hold DBNull until they are set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimezonesRow NewTimezonesRow() {
                return ((TimezonesRow)(this.NewRow()));
            }

            /// <summary>
            /// Same rebinding as the set's Clone. After base.Clone returns the copy, InitVars
            /// points the cached column fields at the copy's own columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                TimezonesDataTable cln = ((TimezonesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Supplies the new empty table of this class when base copy operations such as Clone
            /// need one.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new TimezonesDataTable();
            }

            /// <summary>
            /// Finds columns by name. A missing column leaves its field null, and a row property
            /// that uses that field then fails.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnTimezoneID = base.Columns["TimezoneID"];
                this.columnName = base.Columns["Name"];
            }

            /// <summary>
            /// Both columns keep the DataColumn defaults: DBNull allowed and no default value. That
            /// is why every row property has a matching Is...Null test.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // The column is typed as int, so a value assigned through the row indexer must
                // convert to int, or the assignment throws.
                this.columnTimezoneID = new global::System.Data.DataColumn("TimezoneID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimezoneID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
            }

            /// <summary>
            /// DataTable calls this each time it creates a row. This is what makes NewRow and
            /// loaded rows TimezonesRow instances.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TimezonesRow(builder);
            }

            /// <summary>
            /// Reports to the base table the same row class that NewRowFromBuilder builds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(TimezonesRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class TimezonesRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, captured once at construction. Every property reads its column
            /// object from it.
            /// </summary>
            private TimezonesDataTable tableTimezones;

            /// <summary>
            /// The base constructor sets this.Table from the builder, so the cast holds for any row
            /// that NewRowFromBuilder creates.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimezonesRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableTimezones = ((TimezonesDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimezoneID {
                get {
                    try {
                        // Casting DBNull to int throws InvalidCastException. It is rethrown as
                        // StrongTypingException with the cast error inside, so call
                        // IsTimezoneIDNull first when the column may be empty.
                        return ((int)(this[this.tableTimezones.TimezoneIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimezoneID\' in table \'Timezones\' is DBNull.", e);
                    }
                }
                set {
                    // Writing through the indexer marks an attached Unchanged row as Modified. A
                    // detached row stays Detached.
                    this[this.tableTimezones.TimezoneIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        // Casting DBNull to string also throws, so IsNameNull is the way to tell a
                        // missing name from an empty string.
                        return ((string)(this[this.tableTimezones.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'Timezones\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimezones.NameColumn] = value;
                }
            }

            /// <summary>
            /// Returns true while the column holds DBNull, as on a fresh row from NewTimezonesRow
            /// before any value is set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimezoneIDNull() {
                return this.IsNull(this.tableTimezones.TimezoneIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimezoneIDNull() {
                // Convert.DBNull is DBNull.Value. Afterwards IsTimezoneIDNull returns true and the
                // TimezoneID getter throws.
                this[this.tableTimezones.TimezoneIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                return this.IsNull(this.tableTimezones.NameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                // After this, IsNameNull returns true and reading Name throws
                // StrongTypingException.
                this[this.tableTimezones.NameColumn] = global::System.Convert.DBNull;
            }
        }
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class TimeslotsDataTable : global::System.Data.TypedTableBase<TimeslotsRow> {
            /// <summary>
            /// Five column references, cached as in TimezonesDataTable and read again by name in
            /// InitVars.
            /// </summary>
            private global::System.Data.DataColumn columnSlotID;
            private global::System.Data.DataColumn columnTimezoneID;
            private global::System.Data.DataColumn columnDay;
            private global::System.Data.DataColumn columnStartTime;
            private global::System.Data.DataColumn columnEndTime;

            /// <summary>
            /// Same construction order as TimezonesDataTable: the name is set first, then the
            /// columns are built inside one initialization batch.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimeslotsDataTable() {
                this.TableName = "Timeslots";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SlotIDColumn {
                get {
                    return this.columnSlotID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimezoneIDColumn {
                get {
                    return this.columnTimezoneID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DayColumn {
                get {
                    return this.columnDay;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn StartTimeColumn {
                get {
                    return this.columnStartTime;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EndTimeColumn {
                get {
                    return this.columnEndTime;
                }
            }

            /// <summary>
            /// Includes rows marked Deleted until AcceptChanges removes them.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Indexes Rows directly; an index outside 0 to Count-1 throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimeslotsRow this[int index] {
                get {
                    return ((TimeslotsRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Rows.Add rejects a row that is already in a table or that was made by another table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddTimeslotsRow(TimeslotsRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// The cast holds because NewRowFromBuilder returns TimeslotsRow. The new row is
            /// detached, with DBNull in all five columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimeslotsRow NewTimeslotsRow() {
                return ((TimeslotsRow)(this.NewRow()));
            }

            /// <summary>
            /// InitVars points the cached column fields at the copy's own columns, so the copy's
            /// row properties read the copy's data.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                TimeslotsDataTable cln = ((TimeslotsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Supplies a new empty table of this class when base copy operations such as Clone
            /// need one.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new TimeslotsDataTable();
            }

            /// <summary>
            /// "TimezoneID" here finds this table's own column object, not the Timezones table's
            /// column of the same name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnSlotID = base.Columns["SlotID"];
                this.columnTimezoneID = base.Columns["TimezoneID"];
                this.columnDay = base.Columns["Day"];
                this.columnStartTime = base.Columns["StartTime"];
                this.columnEndTime = base.Columns["EndTime"];
            }

            /// <summary>
            /// Columns are added in the order SlotID, TimezoneID, Day, StartTime, EndTime, so they
            /// take positions 0 to 4 in Columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnSlotID = new global::System.Data.DataColumn("SlotID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSlotID);
                this.columnTimezoneID = new global::System.Data.DataColumn("TimezoneID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimezoneID);
                // Day is stored as a short. An int assigned through the indexer outside -32768 to
                // 32767 cannot be converted, and the assignment throws.
                this.columnDay = new global::System.Data.DataColumn("Day", typeof(short), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDay);
                // Both columns hold full DateTime values. The row keeps the date and time parts
                // exactly as assigned.
                this.columnStartTime = new global::System.Data.DataColumn("StartTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStartTime);
                this.columnEndTime = new global::System.Data.DataColumn("EndTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEndTime);
            }

            /// <summary>
            /// Makes every row this table creates, including rows from NewTimeslotsRow, a
            /// TimeslotsRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TimeslotsRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(TimeslotsRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class TimeslotsRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cached once. Every property reads its column object from it.
            /// </summary>
            private TimeslotsDataTable tableTimeslots;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimeslotsRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // The base constructor has already set Table from the builder, so this cast holds
                // for rows made by this table.
                this.tableTimeslots = ((TimeslotsDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SlotID {
                get {
                    try {
                        // A DBNull SlotID throws StrongTypingException with the
                        // InvalidCastException inside. IsSlotIDNull tests for it first.
                        return ((int)(this[this.tableTimeslots.SlotIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SlotID\' in table \'Timeslots\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimeslots.SlotIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimezoneID {
                get {
                    try {
                        return ((int)(this[this.tableTimeslots.TimezoneIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimezoneID\' in table \'Timeslots\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimeslots.TimezoneIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public short Day {
                get {
                    try {
                        // The stored object must be a boxed short for the unboxing cast to
                        // succeed. Because the column is typed short, the indexer keeps it as one.
                        return ((short)(this[this.tableTimeslots.DayColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Day\' in table \'Timeslots\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimeslots.DayColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime StartTime {
                get {
                    try {
                        // Same DBNull rule: an empty StartTime throws StrongTypingException
                        // instead of returning a default date.
                        return ((global::System.DateTime)(this[this.tableTimeslots.StartTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StartTime\' in table \'Timeslots\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimeslots.StartTimeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime EndTime {
                get {
                    try {
                        // Nothing here relates EndTime to StartTime, so a row can hold any pair of
                        // dates.
                        return ((global::System.DateTime)(this[this.tableTimeslots.EndTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EndTime\' in table \'Timeslots\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimeslots.EndTimeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSlotIDNull() {
                // Returns true for a fresh row until SlotID is assigned, and after SetSlotIDNull.
                return this.IsNull(this.tableTimeslots.SlotIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSlotIDNull() {
                this[this.tableTimeslots.SlotIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimezoneIDNull() {
                return this.IsNull(this.tableTimeslots.TimezoneIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimezoneIDNull() {
                this[this.tableTimeslots.TimezoneIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDayNull() {
                // Test this before reading Day, since the getter throws on DBNull.
                return this.IsNull(this.tableTimeslots.DayColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDayNull() {
                this[this.tableTimeslots.DayColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsStartTimeNull() {
                return this.IsNull(this.tableTimeslots.StartTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetStartTimeNull() {
                // After this, reading StartTime throws until a new value is assigned.
                this[this.tableTimeslots.StartTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEndTimeNull() {
                return this.IsNull(this.tableTimeslots.EndTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEndTimeNull() {
                // Clears EndTime to DBNull, so IsEndTimeNull returns true and the EndTime getter
                // throws.
                this[this.tableTimeslots.EndTimeColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
