// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class StaffCategoriesSet : global::System.Data.DataSet {

        /// <summary>
        /// The set's one table, created in the constructor and re-read by InitVars after a clone.
        /// The StaffCategory property returns this field directly.
        /// </summary>
        private StaffCategoryDataTable tableStaffCategory;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public StaffCategoriesSet() {
            // The table, with its six columns, is created and added between BeginInit and EndInit,
            // so the set finishes initializing with the complete schema in place.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public StaffCategoryDataTable StaffCategory {
            get {
                return this.tableStaffCategory;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone returns a new StaffCategoriesSet holding a copy of the schema and no
            // rows.
            StaffCategoriesSet cln = ((StaffCategoriesSet)(base.Clone()));
            // The copy's cached table field still needs re-binding to the table held in its own
            // Tables collection, which InitVars does.
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // Tables is searched by name, so only a table whose TableName equals this string is
            // found. Otherwise the result is null, the field becomes null and the guard below
            // skips the column re-binding.
            this.tableStaffCategory = ((StaffCategoryDataTable)(base.Tables["StaffCategory"]));
            if ((this.tableStaffCategory != null)) {
                // Each of the six column fields is re-read from the found table's own columns.
                this.tableStaffCategory.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // DataSetName is the root element name when the set is written or read as XML.
            this.DataSetName = "StaffCategoriesSet";
            this.tableStaffCategory = new StaffCategoryDataTable();
            // Adding the table makes it reachable through Tables as well as through the typed
            // StaffCategory property.
            base.Tables.Add(this.tableStaffCategory);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class StaffCategoryDataTable : global::System.Data.TypedTableBase<StaffCategoryRow> {
            /// <summary>
            /// Six cached column objects, one per typed property on StaffCategoryRow. Their values
            /// come from InitClass when the table is built and from InitVars when it is cloned.
            /// </summary>
            private global::System.Data.DataColumn columnStaffCategoryID;
            private global::System.Data.DataColumn columnStaffCategoryName;
            private global::System.Data.DataColumn columnHolidayAllowance;
            private global::System.Data.DataColumn columnWorkingDay;
            private global::System.Data.DataColumn columnExpectedStartTime;
            private global::System.Data.DataColumn columnExpectedBreakSeconds;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public StaffCategoryDataTable() {
                // Named as ViewStaffCategories asks for it (its resource name; the resource table is not in the source).
                this.TableName = "GetStaffCategoriesFailed";
                // InitClass runs between the table's own BeginInit and EndInit, after TableName
                // has been set.
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Returns the cached column, not a by-name lookup. It is null only if InitVars ran on
            /// a table without a StaffCategoryID column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn StaffCategoryIDColumn {
                get {
                    return this.columnStaffCategoryID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn StaffCategoryNameColumn {
                get {
                    return this.columnStaffCategoryName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn HolidayAllowanceColumn {
                get {
                    return this.columnHolidayAllowance;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn WorkingDayColumn {
                get {
                    return this.columnWorkingDay;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ExpectedStartTimeColumn {
                get {
                    return this.columnExpectedStartTime;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ExpectedBreakSecondsColumn {
                get {
                    return this.columnExpectedBreakSeconds;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Equals Rows.Count; 0 for an empty table.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public StaffCategoryRow this[int index] {
                get {
                    // Throws IndexOutOfRangeException for an index outside 0 to Count minus 1. The
                    // cast holds because the rows are built by NewRowFromBuilder.
                    return ((StaffCategoryRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddStaffCategoryRow(StaffCategoryRow row) {
                // Throws if the row already belongs to a table. No primary key or unique
                // constraint exists, so a repeated StaffCategoryID is stored as a second row.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public StaffCategoryRow NewStaffCategoryRow() {
                // The new row is detached and every cell holds DBNull until set. Reading any typed
                // property before assigning it throws StrongTypingException.
                return ((StaffCategoryRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // DataTable.Clone creates the copy through CreateInstance and copies the columns
                // but not the rows.
                StaffCategoryDataTable cln = ((StaffCategoryDataTable)(base.Clone()));
                // Points the six column fields at the copy's columns; otherwise they would still
                // refer to this table's column objects.
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // Lets the base Clone produce a StaffCategoryDataTable, so the cast in Clone
                // succeeds.
                return new StaffCategoryDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Each lookup uses the same name string as InitClass; a name the table lacks
                // leaves that field null.
                this.columnStaffCategoryID = base.Columns["StaffCategoryID"];
                this.columnStaffCategoryName = base.Columns["StaffCategoryName"];
                this.columnHolidayAllowance = base.Columns["HolidayAllowance"];
                this.columnWorkingDay = base.Columns["WorkingDay"];
                this.columnExpectedStartTime = base.Columns["ExpectedStartTime"];
                this.columnExpectedBreakSeconds = base.Columns["ExpectedBreakSeconds"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Columns are added in this order, so their ordinals are StaffCategoryID 0,
                // StaffCategoryName 1, HolidayAllowance 2, WorkingDay 3, ExpectedStartTime 4 and
                // ExpectedBreakSeconds 5. None has a default value or a non-null rule.
                this.columnStaffCategoryID = new global::System.Data.DataColumn("StaffCategoryID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStaffCategoryID);
                this.columnStaffCategoryName = new global::System.Data.DataColumn("StaffCategoryName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStaffCategoryName);
                this.columnHolidayAllowance = new global::System.Data.DataColumn("HolidayAllowance", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHolidayAllowance);
                this.columnWorkingDay = new global::System.Data.DataColumn("WorkingDay", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWorkingDay);
                // Typed as DateTime, so the indexer converts assigned values to DateTime, and the
                // unboxing cast in ExpectedStartTime can succeed for any non-null cell.
                this.columnExpectedStartTime = new global::System.Data.DataColumn("ExpectedStartTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExpectedStartTime);
                this.columnExpectedBreakSeconds = new global::System.Data.DataColumn("ExpectedBreakSeconds", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExpectedBreakSeconds);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // The base table builds its rows here, so NewRow yields a StaffCategoryRow tied to
                // this table.
                return new StaffCategoryRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Gives the base table the typed row class it uses when it creates arrays of rows.
                return typeof(StaffCategoryRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class StaffCategoryRow : global::System.Data.DataRow {

            /// <summary>
            /// The table that built this row, cached so each accessor can reach the typed column
            /// fields.
            /// </summary>
            private StaffCategoryDataTable tableStaffCategory;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StaffCategoryRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // Table is set by the base DataRow from the builder, and the builder comes from
                // StaffCategoryDataTable.NewRowFromBuilder.
                this.tableStaffCategory = ((StaffCategoryDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int StaffCategoryID {
                get {
                    try {
                        // An unset cell holds DBNull, which cannot be unboxed to int. The
                        // resulting InvalidCastException is rethrown as StrongTypingException, so
                        // check IsStaffCategoryIDNull first.
                        return ((int)(this[this.tableStaffCategory.StaffCategoryIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StaffCategoryID\' in table \'StaffCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStaffCategory.StaffCategoryIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string StaffCategoryName {
                get {
                    try {
                        // A DBNull name fails the string cast instead of coming back as null, so
                        // IsStaffCategoryNameNull is the test for a missing name.
                        return ((string)(this[this.tableStaffCategory.StaffCategoryNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StaffCategoryName\' in table \'StaffCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStaffCategory.StaffCategoryNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int HolidayAllowance {
                get {
                    try {
                        // Example: after HolidayAllowance = 25 the getter returns 25 and
                        // IsHolidayAllowanceNull is false. After SetHolidayAllowanceNull the null
                        // test is true and this getter throws StrongTypingException.
                        return ((int)(this[this.tableStaffCategory.HolidayAllowanceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HolidayAllowance\' in table \'StaffCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStaffCategory.HolidayAllowanceColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int WorkingDay {
                get {
                    try {
                        // Same rule as the other int columns: a DBNull cell throws here instead of
                        // returning 0.
                        return ((int)(this[this.tableStaffCategory.WorkingDayColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'WorkingDay\' in table \'StaffCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStaffCategory.WorkingDayColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime ExpectedStartTime {
                get {
                    try {
                        // DateTime is a value type, so a missing start time exists only as DBNull
                        // in the cell. DateTime.MinValue is an ordinary stored value, not a null.
                        return ((global::System.DateTime)(this[this.tableStaffCategory.ExpectedStartTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ExpectedStartTime\' in table \'StaffCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableStaffCategory.ExpectedStartTimeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int ExpectedBreakSeconds {
                get {
                    try {
                        // A DBNull cell throws here, so a stored 0 and a missing value are told
                        // apart only through IsExpectedBreakSecondsNull.
                        return ((int)(this[this.tableStaffCategory.ExpectedBreakSecondsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ExpectedBreakSeconds\' in table \'StaffCategory\' is DBNull.", e);
                    }
                }
                set {
                    // The indexer stores the value, and an Unchanged row becomes Modified.
                    this[this.tableStaffCategory.ExpectedBreakSecondsColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsStaffCategoryIDNull() {
                // Reads the cell directly, so unlike the getter it does not throw on DBNull.
                return this.IsNull(this.tableStaffCategory.StaffCategoryIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetStaffCategoryIDNull() {
                // Convert.DBNull is the DBNull value, the way to clear an int cell whose property
                // setter accepts only a non-nullable int.
                this[this.tableStaffCategory.StaffCategoryIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsStaffCategoryNameNull() {
                return this.IsNull(this.tableStaffCategory.StaffCategoryNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetStaffCategoryNameNull() {
                // Writes DBNull instead of a null reference, so IsStaffCategoryNameNull then
                // returns true.
                this[this.tableStaffCategory.StaffCategoryNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHolidayAllowanceNull() {
                return this.IsNull(this.tableStaffCategory.HolidayAllowanceColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHolidayAllowanceNull() {
                // After this call the HolidayAllowance getter throws until a number is assigned
                // again.
                this[this.tableStaffCategory.HolidayAllowanceColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsWorkingDayNull() {
                return this.IsNull(this.tableStaffCategory.WorkingDayColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetWorkingDayNull() {
                // Clears WorkingDay; IsWorkingDayNull then returns true.
                this[this.tableStaffCategory.WorkingDayColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsExpectedStartTimeNull() {
                return this.IsNull(this.tableStaffCategory.ExpectedStartTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetExpectedStartTimeNull() {
                // The way to mark a start time as missing, since the ExpectedStartTime setter
                // takes a non-nullable DateTime.
                this[this.tableStaffCategory.ExpectedStartTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsExpectedBreakSecondsNull() {
                return this.IsNull(this.tableStaffCategory.ExpectedBreakSecondsColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetExpectedBreakSecondsNull() {
                // After this call IsExpectedBreakSecondsNull returns true and the
                // ExpectedBreakSeconds getter throws.
                this[this.tableStaffCategory.ExpectedBreakSecondsColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
