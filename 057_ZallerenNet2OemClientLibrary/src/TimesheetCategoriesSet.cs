// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class TimesheetCategoriesSet : global::System.Data.DataSet {

        /// <summary>
        /// The set's one table, built by InitClass and re-read by InitVars after cloning. The
        /// TimesheetCategory property returns this field without a lookup.
        /// </summary>
        private TimesheetCategoryDataTable tableTimesheetCategory;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public TimesheetCategoriesSet() {
            // The table and its seven columns are created between BeginInit and EndInit, so the
            // set leaves initialization with its schema complete.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TimesheetCategoryDataTable TimesheetCategory {
            get {
                return this.tableTimesheetCategory;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone yields a TimesheetCategoriesSet with the table structure copied and no
            // rows.
            TimesheetCategoriesSet cln = ((TimesheetCategoriesSet)(base.Clone()));
            // InitVars must run on the copy so its cached field refers to a table inside the copy
            // and not to this set's table.
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // The name lookup finds only a table whose TableName equals this string. With no match
            // the field becomes null and the guard skips the column re-binding.
            this.tableTimesheetCategory = ((TimesheetCategoryDataTable)(base.Tables["TimesheetCategory"]));
            if ((this.tableTimesheetCategory != null)) {
                // Re-reads each of the seven column fields from the found table.
                this.tableTimesheetCategory.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // DataSetName becomes the root element name when the set is written or read as XML.
            this.DataSetName = "TimesheetCategoriesSet";
            this.tableTimesheetCategory = new TimesheetCategoryDataTable();
            // Once added, the table can be reached through Tables as well as through the typed
            // TimesheetCategory property.
            base.Tables.Add(this.tableTimesheetCategory);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class TimesheetCategoryDataTable : global::System.Data.TypedTableBase<TimesheetCategoryRow> {
            /// <summary>
            /// Seven cached columns, one per typed property on TimesheetCategoryRow. They are set
            /// in InitClass at construction and again in InitVars after a clone.
            /// </summary>
            private global::System.Data.DataColumn columnCategoryID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnDuration;
            private global::System.Data.DataColumn columnRate;
            private global::System.Data.DataColumn columnTakeAsHoliday;
            private global::System.Data.DataColumn columnShowInSummary;
            private global::System.Data.DataColumn columnTakeAsSickness;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetCategoryDataTable() {
                // Named as ViewTimesheetCategories asks for it (its resource name; the resource table is not in the source).
                this.TableName = "GetTimesheetCategoriesFailed";
                // The columns are created only after TableName is set, inside the table's own
                // BeginInit and EndInit.
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Returns the cached field. It is null only if InitVars found no CategoryID column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CategoryIDColumn {
                get {
                    return this.columnCategoryID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DurationColumn {
                get {
                    return this.columnDuration;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn RateColumn {
                get {
                    return this.columnRate;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TakeAsHolidayColumn {
                get {
                    return this.columnTakeAsHoliday;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ShowInSummaryColumn {
                get {
                    return this.columnShowInSummary;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TakeAsSicknessColumn {
                get {
                    return this.columnTakeAsSickness;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Equals Rows.Count; an empty table reports 0.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetCategoryRow this[int index] {
                get {
                    // An index below 0 or at or past Count throws IndexOutOfRangeException.
                    return ((TimesheetCategoryRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddTimesheetCategoryRow(TimesheetCategoryRow row) {
                // Attaching a row that already belongs to a table throws. No key is declared, so a
                // repeated CategoryID is accepted as another row.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetCategoryRow NewTimesheetCategoryRow() {
                // NewRow goes through NewRowFromBuilder, so the cast holds. The row is detached,
                // with DBNull in every cell, until AddTimesheetCategoryRow is called.
                return ((TimesheetCategoryRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // DataTable.Clone copies the columns, not the rows, into the table returned by
                // CreateInstance.
                TimesheetCategoryDataTable cln = ((TimesheetCategoryDataTable)(base.Clone()));
                // Without re-binding, the copy's column fields would still point at this table's
                // columns, and its rows would be read through foreign column objects.
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // Makes the base Clone return a TimesheetCategoryDataTable, so the cast in Clone
                // succeeds.
                return new TimesheetCategoryDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Uses the same names as InitClass; a name the table lacks leaves its field null.
                this.columnCategoryID = base.Columns["CategoryID"];
                this.columnName = base.Columns["Name"];
                this.columnDuration = base.Columns["Duration"];
                this.columnRate = base.Columns["Rate"];
                this.columnTakeAsHoliday = base.Columns["TakeAsHoliday"];
                this.columnShowInSummary = base.Columns["ShowInSummary"];
                this.columnTakeAsSickness = base.Columns["TakeAsSickness"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Columns are added in this order, giving ordinals CategoryID 0, Name 1, Duration
                // 2, Rate 3, TakeAsHoliday 4, ShowInSummary 5 and TakeAsSickness 6. None has a
                // default value or a non-null rule.
                this.columnCategoryID = new global::System.Data.DataColumn("CategoryID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCategoryID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnDuration = new global::System.Data.DataColumn("Duration", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDuration);
                // Typed as double, so the indexer converts values assigned to this column. For
                // example, row[RateColumn] = 3 is stored as 3.0, and the (double) unboxing in the
                // Rate getter still succeeds.
                this.columnRate = new global::System.Data.DataColumn("Rate", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRate);
                // The three flag columns are bool, so each cell holds true, false or DBNull.
                this.columnTakeAsHoliday = new global::System.Data.DataColumn("TakeAsHoliday", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTakeAsHoliday);
                this.columnShowInSummary = new global::System.Data.DataColumn("ShowInSummary", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnShowInSummary);
                this.columnTakeAsSickness = new global::System.Data.DataColumn("TakeAsSickness", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTakeAsSickness);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // The base table builds its rows here, so every row it makes is a
                // TimesheetCategoryRow tied to this table.
                return new TimesheetCategoryRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Gives the base table the typed row class, which it uses when it builds arrays of
                // rows.
                return typeof(TimesheetCategoryRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class TimesheetCategoryRow : global::System.Data.DataRow {

            /// <summary>
            /// The row's own table, cached when the row is built so the accessors can reach its
            /// typed column fields.
            /// </summary>
            private TimesheetCategoryDataTable tableTimesheetCategory;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimesheetCategoryRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // The builder comes from TimesheetCategoryDataTable.NewRowFromBuilder, so the cast
                // holds.
                this.tableTimesheetCategory = ((TimesheetCategoryDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CategoryID {
                get {
                    try {
                        // Unboxing a DBNull cell to int throws InvalidCastException, which is
                        // rethrown as StrongTypingException. Check IsCategoryIDNull before reading
                        // a row whose ID may be unset.
                        return ((int)(this[this.tableTimesheetCategory.CategoryIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CategoryID\' in table \'TimesheetCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetCategory.CategoryIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        // A DBNull Name fails the string cast, so a missing name throws instead of
                        // giving null.
                        return ((string)(this[this.tableTimesheetCategory.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'TimesheetCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetCategory.NameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Duration {
                get {
                    try {
                        // Example: a new row reads Duration only after a value is assigned. Before
                        // that the cell is DBNull and this getter throws StrongTypingException.
                        return ((int)(this[this.tableTimesheetCategory.DurationColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Duration\' in table \'TimesheetCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetCategory.DurationColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public double Rate {
                get {
                    try {
                        // The column's double type guarantees the stored value unboxes to double.
                        // Only a DBNull cell reaches the catch.
                        return ((double)(this[this.tableTimesheetCategory.RateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Rate\' in table \'TimesheetCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetCategory.RateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool TakeAsHoliday {
                get {
                    try {
                        // Each bool property exposes only true and false. A DBNull cell throws, so
                        // use IsTakeAsHolidayNull to tell an unset flag from false.
                        return ((bool)(this[this.tableTimesheetCategory.TakeAsHolidayColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TakeAsHoliday\' in table \'TimesheetCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetCategory.TakeAsHolidayColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool ShowInSummary {
                get {
                    try {
                        // Same rule as TakeAsHoliday: an unset ShowInSummary cell throws and does
                        // not read as false.
                        return ((bool)(this[this.tableTimesheetCategory.ShowInSummaryColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ShowInSummary\' in table \'TimesheetCategory\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetCategory.ShowInSummaryColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool TakeAsSickness {
                get {
                    try {
                        // Reading an unset TakeAsSickness flag throws StrongTypingException.
                        return ((bool)(this[this.tableTimesheetCategory.TakeAsSicknessColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TakeAsSickness\' in table \'TimesheetCategory\' is DBNull.", e);
                    }
                }
                set {
                    // The indexer stores the flag, and an Unchanged row becomes Modified.
                    this[this.tableTimesheetCategory.TakeAsSicknessColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCategoryIDNull() {
                // Tests the cell directly, so unlike the CategoryID getter it does not throw on
                // DBNull.
                return this.IsNull(this.tableTimesheetCategory.CategoryIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCategoryIDNull() {
                // Convert.DBNull is the DBNull value, the way to clear an int column whose setter
                // accepts only a non-nullable int.
                this[this.tableTimesheetCategory.CategoryIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                return this.IsNull(this.tableTimesheetCategory.NameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                // Stores DBNull instead of a null reference, so IsNameNull then returns true.
                this[this.tableTimesheetCategory.NameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDurationNull() {
                return this.IsNull(this.tableTimesheetCategory.DurationColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDurationNull() {
                // Clears Duration; the getter throws until a value is set again.
                this[this.tableTimesheetCategory.DurationColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsRateNull() {
                return this.IsNull(this.tableTimesheetCategory.RateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetRateNull() {
                // After this call IsRateNull is true and reading Rate throws.
                this[this.tableTimesheetCategory.RateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTakeAsHolidayNull() {
                return this.IsNull(this.tableTimesheetCategory.TakeAsHolidayColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTakeAsHolidayNull() {
                // Returns TakeAsHoliday to the unset state, which is distinct from false.
                this[this.tableTimesheetCategory.TakeAsHolidayColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsShowInSummaryNull() {
                return this.IsNull(this.tableTimesheetCategory.ShowInSummaryColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetShowInSummaryNull() {
                // Clears ShowInSummary so that IsShowInSummaryNull returns true.
                this[this.tableTimesheetCategory.ShowInSummaryColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTakeAsSicknessNull() {
                return this.IsNull(this.tableTimesheetCategory.TakeAsSicknessColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTakeAsSicknessNull() {
                // After this call IsTakeAsSicknessNull returns true and the TakeAsSickness getter
                // throws StrongTypingException.
                this[this.tableTimesheetCategory.TakeAsSicknessColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
