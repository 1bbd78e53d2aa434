// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class TimesheetUsersDetailSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached reference to the only table this set creates. The typed property returns it, and
        /// InitVars must rebind it whenever Tables is rebuilt, as in Clone.
        /// </summary>
        private TimesheetUsersDetailDataTable tableTimesheetUsersDetail;

        /// <summary>
        /// InitClass runs between BeginInit and EndInit so the schema build counts as one
        /// initialization step. It must run in the constructor because the TimesheetUsersDetail
        /// property only returns the field InitClass sets.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public TimesheetUsersDetailSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field, not a lookup in Tables, so it depends on InitVars keeping the
        /// two in step. The designer attribute asks serializers to write the table's contents
        /// rather than the reference.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TimesheetUsersDetailDataTable TimesheetUsersDetail {
            get {
                return this.tableTimesheetUsersDetail;
            }
        }

        /// <summary>
        /// base.Clone produces a schema-only copy of the same class. InitVars rebinds the copy's
        /// typed field so cln.TimesheetUsersDetail returns the table that cln.Tables holds.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            TimesheetUsersDetailSet cln = ((TimesheetUsersDetailSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // The table is looked up as "Result", not by the property's name. This must match the
            // TableName the table constructor assigns, otherwise the field becomes null and the
            // property returns null. A table called "Result" of any other class makes the cast
            // throw InvalidCastException.
            this.tableTimesheetUsersDetail = ((TimesheetUsersDetailDataTable)(base.Tables["Result"]));
            if ((this.tableTimesheetUsersDetail != null)) {
                this.tableTimesheetUsersDetail.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // The set is named "TimesheetUsersDetailSet", while its single table is named
            // "Result". Code that finds the table through Tables must use "Result".
            this.DataSetName = "TimesheetUsersDetailSet";
            this.tableTimesheetUsersDetail = new TimesheetUsersDetailDataTable();
            base.Tables.Add(this.tableTimesheetUsersDetail);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class TimesheetUsersDetailDataTable : global::System.Data.TypedTableBase<TimesheetUsersDetailRow> {
            /// <summary>
            /// InitClass assigns each of these column fields and InitVars reassigns them by name.
            /// The row properties read them through the public Column properties, so a null field
            /// breaks the matching row property.
            /// </summary>
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnDepartmentID;
            private global::System.Data.DataColumn columnStaffCategoryID;
            private global::System.Data.DataColumn columnFirstName;
            private global::System.Data.DataColumn columnMiddleName;
            private global::System.Data.DataColumn columnSurname;
            private global::System.Data.DataColumn columnDepartmentName;
            private global::System.Data.DataColumn columnActiveInd;
            private global::System.Data.DataColumn columnShowInViewer;
            private global::System.Data.DataColumn columnActivateDate;
            private global::System.Data.DataColumn columnStaffCategoryName;
            private global::System.Data.DataColumn columnHolidayAllowance;
            private global::System.Data.DataColumn columnWorkingDay;
            private global::System.Data.DataColumn columnExpectedStartTime;
            private global::System.Data.DataColumn columnExpectedBreakSeconds;
            private global::System.Data.DataColumn columnHolidayAdjustmentPriorYear;
            private global::System.Data.DataColumn columnHolidayAdjustmentThisYear;
            private global::System.Data.DataColumn columnHolidayAdjustmentNextYear;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetUsersDetailDataTable() {
                // Assigning "Result" before InitClass means the table carries that name when the
                // set adds it and when InitVars later searches for it. The StrongTypingException
                // messages in the row class also name 'Result'.
                this.TableName = "Result";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Each Column property returns the DataColumn object itself, which callers can use to
            /// index rows, sort or filter. TimesheetUsersDetailRow reads all of its columns through
            /// these properties.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DepartmentIDColumn {
                get {
                    return this.columnDepartmentID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn StaffCategoryIDColumn {
                get {
                    return this.columnStaffCategoryID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FirstNameColumn {
                get {
                    return this.columnFirstName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn MiddleNameColumn {
                get {
                    return this.columnMiddleName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SurnameColumn {
                get {
                    return this.columnSurname;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DepartmentNameColumn {
                get {
                    return this.columnDepartmentName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ActiveIndColumn {
                get {
                    return this.columnActiveInd;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ShowInViewerColumn {
                get {
                    return this.columnShowInViewer;
                }
            }

            /// <summary>
            /// ActivateDate is typed DateTime. The row property unboxes it as DateTime, so only
            /// DateTime values can be read back.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ActivateDateColumn {
                get {
                    return this.columnActivateDate;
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

            /// <summary>
            /// ExpectedStartTime is also typed DateTime. Its row property returns the full stored
            /// DateTime value, not a separate time-of-day type.
            /// </summary>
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

            /// <summary>
            /// The three HolidayAdjustment columns are typed float, unlike the int HolidayAllowance
            /// column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn HolidayAdjustmentPriorYearColumn {
                get {
                    return this.columnHolidayAdjustmentPriorYear;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn HolidayAdjustmentThisYearColumn {
                get {
                    return this.columnHolidayAdjustmentThisYear;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn HolidayAdjustmentNextYearColumn {
                get {
                    return this.columnHolidayAdjustmentNextYear;
                }
            }

            /// <summary>
            /// Mirrors Rows.Count, which can include rows in the Deleted state. Detached rows from
            /// NewTimesheetUsersDetailRow are not counted until they are added.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// The cast holds for every row of this table because NewRowFromBuilder only creates
            /// TimesheetUsersDetailRow objects. An index below 0 or at or past Count fails inside
            /// Rows.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetUsersDetailRow this[int index] {
                get {
                    return ((TimesheetUsersDetailRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Accepts only a detached row created by NewTimesheetUsersDetailRow on this table.
            /// Rows.Add rejects a row that already belongs to a table. Once added, the row is in
            /// the Added state.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddTimesheetUsersDetailRow(TimesheetUsersDetailRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// NewRow uses the NewRowFromBuilder override, so the cast holds. The new row is
            /// detached and all eighteen columns hold DBNull until set, so reading any typed
            /// property before assigning it throws StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimesheetUsersDetailRow NewTimesheetUsersDetailRow() {
                return ((TimesheetUsersDetailRow)(this.NewRow()));
            }

            /// <summary>
            /// base.Clone creates the copy through CreateInstance and copies the column schema
            /// without rows. InitVars then rebinds the copy's column fields by name to the columns
            /// in its own Columns collection, so its accessors use its columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                TimesheetUsersDetailDataTable cln = ((TimesheetUsersDetailDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Gives base operations such as Clone an instance of this typed table rather than a
            /// plain DataTable. The cast in Clone relies on it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new TimesheetUsersDetailDataTable();
            }

            /// <summary>
            /// Rebinds every column field by name. An absent name yields null from the collection
            /// rather than an exception, so a missing column only fails later, when its row
            /// property is used. These names must match those in InitClass.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnUserID = base.Columns["UserID"];
                this.columnDepartmentID = base.Columns["DepartmentID"];
                this.columnStaffCategoryID = base.Columns["StaffCategoryID"];
                this.columnFirstName = base.Columns["FirstName"];
                this.columnMiddleName = base.Columns["MiddleName"];
                this.columnSurname = base.Columns["Surname"];
                this.columnDepartmentName = base.Columns["DepartmentName"];
                this.columnActiveInd = base.Columns["ActiveInd"];
                this.columnShowInViewer = base.Columns["ShowInViewer"];
                this.columnActivateDate = base.Columns["ActivateDate"];
                this.columnStaffCategoryName = base.Columns["StaffCategoryName"];
                this.columnHolidayAllowance = base.Columns["HolidayAllowance"];
                this.columnWorkingDay = base.Columns["WorkingDay"];
                this.columnExpectedStartTime = base.Columns["ExpectedStartTime"];
                this.columnExpectedBreakSeconds = base.Columns["ExpectedBreakSeconds"];
                this.columnHolidayAdjustmentPriorYear = base.Columns["HolidayAdjustmentPriorYear"];
                this.columnHolidayAdjustmentThisYear = base.Columns["HolidayAdjustmentThisYear"];
                this.columnHolidayAdjustmentNextYear = base.Columns["HolidayAdjustmentNextYear"];
            }

            /// <summary>
            /// Columns are added in this order, giving ordinals UserID 0, DepartmentID 1,
            /// StaffCategoryID 2, FirstName 3, MiddleName 4, Surname 5, DepartmentName 6, ActiveInd
            /// 7, ShowInViewer 8, ActivateDate 9, StaffCategoryName 10, HolidayAllowance 11,
            /// WorkingDay 12, ExpectedStartTime 13, ExpectedBreakSeconds 14, then the PriorYear,
            /// ThisYear and NextYear adjustments as 15, 16 and 17. Each DataType here must match
            /// the cast in the row property, because unboxing needs the exact type. A null
            /// expression and MappingType.Element mean stored values written as XML child elements.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnDepartmentID = new global::System.Data.DataColumn("DepartmentID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDepartmentID);
                this.columnStaffCategoryID = new global::System.Data.DataColumn("StaffCategoryID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStaffCategoryID);
                this.columnFirstName = new global::System.Data.DataColumn("FirstName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFirstName);
                this.columnMiddleName = new global::System.Data.DataColumn("MiddleName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMiddleName);
                this.columnSurname = new global::System.Data.DataColumn("Surname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSurname);
                this.columnDepartmentName = new global::System.Data.DataColumn("DepartmentName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDepartmentName);
                this.columnActiveInd = new global::System.Data.DataColumn("ActiveInd", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnActiveInd);
                this.columnShowInViewer = new global::System.Data.DataColumn("ShowInViewer", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnShowInViewer);
                this.columnActivateDate = new global::System.Data.DataColumn("ActivateDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnActivateDate);
                this.columnStaffCategoryName = new global::System.Data.DataColumn("StaffCategoryName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStaffCategoryName);
                // HolidayAllowance is an int here but a double in the summary table. A copy from
                // this table into that one widens, for example 25 becomes 25.0, and a copy the
                // other way would need an explicit conversion.
                this.columnHolidayAllowance = new global::System.Data.DataColumn("HolidayAllowance", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHolidayAllowance);
                this.columnWorkingDay = new global::System.Data.DataColumn("WorkingDay", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWorkingDay);
                this.columnExpectedStartTime = new global::System.Data.DataColumn("ExpectedStartTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExpectedStartTime);
                this.columnExpectedBreakSeconds = new global::System.Data.DataColumn("ExpectedBreakSeconds", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExpectedBreakSeconds);
                // Float, not double. The row property unboxes with (float), which succeeds only
                // because this column stores Single values.
                this.columnHolidayAdjustmentPriorYear = new global::System.Data.DataColumn("HolidayAdjustmentPriorYear", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHolidayAdjustmentPriorYear);
                this.columnHolidayAdjustmentThisYear = new global::System.Data.DataColumn("HolidayAdjustmentThisYear", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHolidayAdjustmentThisYear);
                this.columnHolidayAdjustmentNextYear = new global::System.Data.DataColumn("HolidayAdjustmentNextYear", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHolidayAdjustmentNextYear);
            }

            /// <summary>
            /// The base table calls this for every row it creates, including through NewRow.
            /// Returning TimesheetUsersDetailRow is what makes the table's typed casts valid.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TimesheetUsersDetailRow(builder);
            }

            /// <summary>
            /// Reports the row class to the base table, so row arrays it allocates have
            /// TimesheetUsersDetailRow as their element type.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(TimesheetUsersDetailRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class TimesheetUsersDetailRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning typed table, cast once in the constructor so each property can reach its
            /// column without casting Table again.
            /// </summary>
            private TimesheetUsersDetailDataTable tableTimesheetUsersDetail;

            /// <summary>
            /// Internal, so rows are built only through NewRowFromBuilder. The builder has already
            /// attached the row to its table, and the cast holds because only
            /// TimesheetUsersDetailDataTable creates these rows.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimesheetUsersDetailRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableTimesheetUsersDetail = ((TimesheetUsersDetailDataTable)(this.Table));
            }

            /// <summary>
            /// Unboxes the stored value as int. A DBNull value raises InvalidCastException, which
            /// is rethrown as StrongTypingException naming column 'UserID' in table 'Result'. For
            /// example, after UserID = 7 the getter returns 7, while on a fresh row it throws, so
            /// test IsUserIDNull when the value may be absent.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UserID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetUsersDetail.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    // Writes through the DataRow indexer, which checks the value against the
                    // column and raises column-change events. An Unchanged row becomes Modified.
                    this[this.tableTimesheetUsersDetail.UserIDColumn] = value;
                }
            }

            /// <summary>
            /// Same pattern as UserID: an int that throws StrongTypingException when DBNull.
            /// IsDepartmentIDNull avoids the exception.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int DepartmentID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetUsersDetail.DepartmentIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DepartmentID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.DepartmentIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int StaffCategoryID {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetUsersDetail.StaffCategoryIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StaffCategoryID\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.StaffCategoryIDColumn] = value;
                }
            }

            /// <summary>
            /// A string cast of DBNull also throws, so an unset FirstName never reads as null or
            /// empty. It raises StrongTypingException instead.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string FirstName {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetUsersDetail.FirstNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'FirstName\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.FirstNameColumn] = value;
                }
            }

            /// <summary>
            /// MiddleName follows the string rule above. Call IsMiddleNameNull before reading when
            /// a row may have no middle name, or the getter throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string MiddleName {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetUsersDetail.MiddleNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MiddleName\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.MiddleNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Surname {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetUsersDetail.SurnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Surname\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.SurnameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string DepartmentName {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetUsersDetail.DepartmentNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DepartmentName\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.DepartmentNameColumn] = value;
                }
            }

            /// <summary>
            /// ActiveInd unboxes as bool. An unset value throws instead of reading as false, so
            /// IsActiveIndNull is how to tell unset from false.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool ActiveInd {
                get {
                    try {
                        return ((bool)(this[this.tableTimesheetUsersDetail.ActiveIndColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ActiveInd\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.ActiveIndColumn] = value;
                }
            }

            /// <summary>
            /// Same bool rule as ActiveInd: only a stored true or false is returned, and DBNull
            /// throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool ShowInViewer {
                get {
                    try {
                        return ((bool)(this[this.tableTimesheetUsersDetail.ShowInViewerColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ShowInViewer\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.ShowInViewerColumn] = value;
                }
            }

            /// <summary>
            /// Unboxes a DateTime. Because the column is typed DateTime, values read back are
            /// DateTime, and DBNull throws StrongTypingException naming ActivateDate.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime ActivateDate {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableTimesheetUsersDetail.ActivateDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ActivateDate\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.ActivateDateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string StaffCategoryName {
                get {
                    try {
                        return ((string)(this[this.tableTimesheetUsersDetail.StaffCategoryNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StaffCategoryName\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.StaffCategoryNameColumn] = value;
                }
            }

            /// <summary>
            /// Returns an int. This differs from the summary table's double HolidayAllowance, so
            /// code moving values between the two must convert the type.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int HolidayAllowance {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetUsersDetail.HolidayAllowanceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HolidayAllowance\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.HolidayAllowanceColumn] = value;
                }
            }

            /// <summary>
            /// WorkingDay is an int column. The getter unboxes it directly, with no range check, so
            /// any int stored is returned as is.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int WorkingDay {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetUsersDetail.WorkingDayColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'WorkingDay\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.WorkingDayColumn] = value;
                }
            }

            /// <summary>
            /// Returns the stored DateTime unchanged, including its date part. Callers wanting only
            /// the time of day must take it from the returned value.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime ExpectedStartTime {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableTimesheetUsersDetail.ExpectedStartTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ExpectedStartTime\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.ExpectedStartTimeColumn] = value;
                }
            }

            /// <summary>
            /// ExpectedBreakSeconds is an int. For example, a stored 1800 is returned as 1800, and
            /// DBNull throws StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int ExpectedBreakSeconds {
                get {
                    try {
                        return ((int)(this[this.tableTimesheetUsersDetail.ExpectedBreakSecondsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ExpectedBreakSeconds\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.ExpectedBreakSecondsColumn] = value;
                }
            }

            /// <summary>
            /// The (float) unbox needs the boxed value to be exactly Single. The float column type
            /// and this float setter keep it so, for example 1.5f written is 1.5f read.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public float HolidayAdjustmentPriorYear {
                get {
                    try {
                        return ((float)(this[this.tableTimesheetUsersDetail.HolidayAdjustmentPriorYearColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HolidayAdjustmentPriorYear\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.HolidayAdjustmentPriorYearColumn] = value;
                }
            }

            /// <summary>
            /// Same float rule as the prior-year adjustment. A DBNull value throws
            /// StrongTypingException naming HolidayAdjustmentThisYear.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public float HolidayAdjustmentThisYear {
                get {
                    try {
                        return ((float)(this[this.tableTimesheetUsersDetail.HolidayAdjustmentThisYearColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HolidayAdjustmentThisYear\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.HolidayAdjustmentThisYearColumn] = value;
                }
            }

            /// <summary>
            /// Same float rule as the other two adjustments. IsHolidayAdjustmentNextYearNull lets a
            /// caller skip the throw when no value is stored.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public float HolidayAdjustmentNextYear {
                get {
                    try {
                        return ((float)(this[this.tableTimesheetUsersDetail.HolidayAdjustmentNextYearColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HolidayAdjustmentNextYear\' in table \'Result\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimesheetUsersDetail.HolidayAdjustmentNextYearColumn] = value;
                }
            }

            /// <summary>
            /// True when the current UserID value is DBNull. Checking this first avoids the
            /// StrongTypingException the getter raises.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserIDNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.UserIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserIDNull() {
                // Convert.DBNull is DBNull.Value, the marker IsUserIDNull tests for. Afterwards
                // the UserID getter throws until an int is assigned again.
                this[this.tableTimesheetUsersDetail.UserIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDepartmentIDNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.DepartmentIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDepartmentIDNull() {
                this[this.tableTimesheetUsersDetail.DepartmentIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsStaffCategoryIDNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.StaffCategoryIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetStaffCategoryIDNull() {
                this[this.tableTimesheetUsersDetail.StaffCategoryIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFirstNameNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.FirstNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFirstNameNull() {
                this[this.tableTimesheetUsersDetail.FirstNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMiddleNameNull() {
                // Lets callers test for a missing middle name before reading MiddleName, since
                // that read throws rather than returning null.
                return this.IsNull(this.tableTimesheetUsersDetail.MiddleNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMiddleNameNull() {
                this[this.tableTimesheetUsersDetail.MiddleNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSurnameNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.SurnameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSurnameNull() {
                this[this.tableTimesheetUsersDetail.SurnameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDepartmentNameNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.DepartmentNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDepartmentNameNull() {
                this[this.tableTimesheetUsersDetail.DepartmentNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsActiveIndNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.ActiveIndColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetActiveIndNull() {
                this[this.tableTimesheetUsersDetail.ActiveIndColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsShowInViewerNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.ShowInViewerColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetShowInViewerNull() {
                this[this.tableTimesheetUsersDetail.ShowInViewerColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsActivateDateNull() {
                // Check this before reading ActivateDate, because DBNull cannot be returned as a
                // DateTime.
                return this.IsNull(this.tableTimesheetUsersDetail.ActivateDateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetActivateDateNull() {
                this[this.tableTimesheetUsersDetail.ActivateDateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsStaffCategoryNameNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.StaffCategoryNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetStaffCategoryNameNull() {
                this[this.tableTimesheetUsersDetail.StaffCategoryNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHolidayAllowanceNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.HolidayAllowanceColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHolidayAllowanceNull() {
                this[this.tableTimesheetUsersDetail.HolidayAllowanceColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsWorkingDayNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.WorkingDayColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetWorkingDayNull() {
                this[this.tableTimesheetUsersDetail.WorkingDayColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsExpectedStartTimeNull() {
                // Check this before reading ExpectedStartTime, because DBNull cannot be returned
                // as a DateTime.
                return this.IsNull(this.tableTimesheetUsersDetail.ExpectedStartTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetExpectedStartTimeNull() {
                this[this.tableTimesheetUsersDetail.ExpectedStartTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsExpectedBreakSecondsNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.ExpectedBreakSecondsColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetExpectedBreakSecondsNull() {
                this[this.tableTimesheetUsersDetail.ExpectedBreakSecondsColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHolidayAdjustmentPriorYearNull() {
                // Lets callers test the prior-year adjustment for DBNull before unboxing it as
                // float.
                return this.IsNull(this.tableTimesheetUsersDetail.HolidayAdjustmentPriorYearColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHolidayAdjustmentPriorYearNull() {
                this[this.tableTimesheetUsersDetail.HolidayAdjustmentPriorYearColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHolidayAdjustmentThisYearNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.HolidayAdjustmentThisYearColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHolidayAdjustmentThisYearNull() {
                this[this.tableTimesheetUsersDetail.HolidayAdjustmentThisYearColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHolidayAdjustmentNextYearNull() {
                return this.IsNull(this.tableTimesheetUsersDetail.HolidayAdjustmentNextYearColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHolidayAdjustmentNextYearNull() {
                // Clears HolidayAdjustmentNextYear to DBNull. IsHolidayAdjustmentNextYearNull then
                // returns true and the getter throws until a float is stored again.
                this[this.tableTimesheetUsersDetail.HolidayAdjustmentNextYearColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
