// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class AccessLevelDetailSet : global::System.Data.DataSet {

        /// <summary>
        /// The cached AccessLevelDetail table, set by InitClass when the set is constructed and
        /// re-bound by InitVars after a Clone. The AccessLevelDetail property returns it.
        /// </summary>
        private AccessLevelDetailDataTable tableAccessLevelDetail;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public AccessLevelDetailSet() {
            // BeginInit and EndInit bracket InitClass, so the table and its eight columns are in
            // place before the set is marked initialized.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public AccessLevelDetailDataTable AccessLevelDetail {
            get {
                // Returns the cached field and does not look the table up by name, so it depends
                // on InitVars having run after the table instance changes, as Clone ensures.
                return this.tableAccessLevelDetail;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone copies tables and columns but no rows into a new AccessLevelDetailSet.
            // InitVars then binds the clone's field to the clone's own table, so the two sets do
            // not share a table through the typed property.
            AccessLevelDetailSet cln = ((AccessLevelDetailSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // Tables[name] gives null when no table has that name, so the field stays null and the
            // nested InitVars is skipped. A table with that name that is not
            // AccessLevelDetailDataTable makes the cast throw InvalidCastException.
            this.tableAccessLevelDetail = ((AccessLevelDetailDataTable)(base.Tables["AccessLevelDetail"]));
            if ((this.tableAccessLevelDetail != null)) {
                this.tableAccessLevelDetail.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // DataSetName is the root element name when the set is written as XML. The single
            // table builds its columns in its own constructor before it is added.
            this.DataSetName = "AccessLevelDetailSet";
            this.tableAccessLevelDetail = new AccessLevelDetailDataTable();
            base.Tables.Add(this.tableAccessLevelDetail);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class AccessLevelDetailDataTable : global::System.Data.TypedTableBase<AccessLevelDetailRow> {
            /// <summary>
            /// Cached column objects, one per column created in InitClass. InitVars binds them
            /// again by name on a cloned table, and each row accessor reads its column through
            /// these fields.
            /// </summary>
            private global::System.Data.DataColumn columnAccessLevelID;
            private global::System.Data.DataColumn columnAccessLevelName;
            private global::System.Data.DataColumn columnTimezoneID;
            private global::System.Data.DataColumn columnTimezoneName;
            private global::System.Data.DataColumn columnAreaID;
            private global::System.Data.DataColumn columnAreaName;
            private global::System.Data.DataColumn columnAddress;
            private global::System.Data.DataColumn columnSubAddr;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelDetailDataTable() {
                // TableName is set before the columns are added. It is the key the set's InitVars
                // uses to find the table.
                this.TableName = "AccessLevelDetail";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AccessLevelIDColumn {
                get {
                    // Each column property returns its cached field, so it is null if InitVars did
                    // not find that column by name.
                    return this.columnAccessLevelID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AccessLevelNameColumn {
                get {
                    return this.columnAccessLevelName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimezoneIDColumn {
                get {
                    return this.columnTimezoneID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimezoneNameColumn {
                get {
                    return this.columnTimezoneName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AreaIDColumn {
                get {
                    return this.columnAreaID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AreaNameColumn {
                get {
                    return this.columnAreaName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AddressColumn {
                get {
                    return this.columnAddress;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SubAddrColumn {
                get {
                    return this.columnSubAddr;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Counts all entries in Rows, including rows marked deleted but not yet
                    // accepted.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelDetailRow this[int index] {
                get {
                    // Rows[index] fails outside 0 to Count - 1. The cast holds for rows built
                    // through NewRowFromBuilder.
                    return ((AccessLevelDetailRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddAccessLevelDetailRow(AccessLevelDetailRow row) {
                // Rows.Add throws for a row that already belongs to a table. Pass a fresh row from
                // NewAccessLevelDetailRow.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelDetailRow NewAccessLevelDetailRow() {
                // NewRow goes through NewRowFromBuilder, so the cast succeeds. All eight columns
                // start as DBNull, and the row stays detached until AddAccessLevelDetailRow adds
                // it.
                return ((AccessLevelDetailRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // Copies the eight columns without rows. InitVars then re-binds every cached
                // column field to the copy, so the copy's accessors read the copy's columns.
                AccessLevelDetailDataTable cln = ((AccessLevelDetailDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // DataTable's Clone and Copy create the new table through CreateInstance, so
                // returning the typed class here lets the cast in Clone succeed.
                return new AccessLevelDetailDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Each lookup gives null when the name is missing. The names must match those in
                // InitClass exactly, or the accessor for that column fails on use.
                this.columnAccessLevelID = base.Columns["AccessLevelID"];
                this.columnAccessLevelName = base.Columns["AccessLevelName"];
                this.columnTimezoneID = base.Columns["TimezoneID"];
                this.columnTimezoneName = base.Columns["TimezoneName"];
                this.columnAreaID = base.Columns["AreaID"];
                this.columnAreaName = base.Columns["AreaName"];
                this.columnAddress = base.Columns["Address"];
                this.columnSubAddr = base.Columns["SubAddr"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Columns are added in this order, which is also their order in ItemArray. The IDs
                // are int and the names are string.
                this.columnAccessLevelID = new global::System.Data.DataColumn("AccessLevelID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccessLevelID);
                this.columnAccessLevelName = new global::System.Data.DataColumn("AccessLevelName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccessLevelName);
                this.columnTimezoneID = new global::System.Data.DataColumn("TimezoneID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimezoneID);
                this.columnTimezoneName = new global::System.Data.DataColumn("TimezoneName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimezoneName);
                this.columnAreaID = new global::System.Data.DataColumn("AreaID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAreaID);
                this.columnAreaName = new global::System.Data.DataColumn("AreaName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAreaName);
                // Address is typed int, so the row's Address accessor unboxes the stored value as
                // int.
                this.columnAddress = new global::System.Data.DataColumn("Address", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAddress);
                // SubAddr is typed short, unlike the int columns. Values stored through the row
                // are short, and the getter unboxes as short.
                this.columnSubAddr = new global::System.Data.DataColumn("SubAddr", typeof(short), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSubAddr);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // NewRow calls this, so every row this table builds is an AccessLevelDetailRow
                // with the typed accessors.
                return new AccessLevelDetailRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Reports the row class to the base DataTable, which uses it where it needs the
                // row type, such as when it builds row arrays.
                return typeof(AccessLevelDetailRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class AccessLevelDetailRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cached once so each accessor reaches its column object without a
            /// lookup by name.
            /// </summary>
            private AccessLevelDetailDataTable tableAccessLevelDetail;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AccessLevelDetailRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // base(rb) has already attached the row to its table, so this.Table is set. The
                // cast holds when AccessLevelDetailDataTable.NewRowFromBuilder is the caller.
                this.tableAccessLevelDetail = ((AccessLevelDetailDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AccessLevelID {
                get {
                    try {
                        // Unboxing DBNull to int throws InvalidCastException, which is rethrown as
                        // StrongTypingException. Check IsAccessLevelIDNull first on rows where the
                        // value may be unset.
                        return ((int)(this[this.tableAccessLevelDetail.AccessLevelIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AccessLevelID\' in table \'AccessLevelDetail\' is DBNull.", e);
                    }
                }
                set {
                    // The column is typed int, so the value is stored unchanged. Use
                    // SetAccessLevelIDNull to clear it.
                    this[this.tableAccessLevelDetail.AccessLevelIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string AccessLevelName {
                get {
                    try {
                        // DBNull cannot be cast to string, so an unset name throws
                        // StrongTypingException and does not return null. IsAccessLevelNameNull
                        // separates the two cases.
                        return ((string)(this[this.tableAccessLevelDetail.AccessLevelNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AccessLevelName\' in table \'AccessLevelDetail\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevelDetail.AccessLevelNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimezoneID {
                get {
                    try {
                        // Throws StrongTypingException while the timezone ID is DBNull. Check
                        // IsTimezoneIDNull first.
                        return ((int)(this[this.tableAccessLevelDetail.TimezoneIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimezoneID\' in table \'AccessLevelDetail\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevelDetail.TimezoneIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string TimezoneName {
                get {
                    try {
                        // An unset timezone name throws StrongTypingException and does not return
                        // null.
                        return ((string)(this[this.tableAccessLevelDetail.TimezoneNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimezoneName\' in table \'AccessLevelDetail\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevelDetail.TimezoneNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AreaID {
                get {
                    try {
                        // AreaID is int here too. Reading it while it is DBNull throws
                        // StrongTypingException.
                        return ((int)(this[this.tableAccessLevelDetail.AreaIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AreaID\' in table \'AccessLevelDetail\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevelDetail.AreaIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string AreaName {
                get {
                    try {
                        // An unset area name throws StrongTypingException. Test IsAreaNameNull
                        // when it may be missing.
                        return ((string)(this[this.tableAccessLevelDetail.AreaNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AreaName\' in table \'AccessLevelDetail\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevelDetail.AreaNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Address {
                get {
                    try {
                        // Address is unboxed as int. A DBNull value throws StrongTypingException,
                        // so check IsAddressNull on partially filled rows.
                        return ((int)(this[this.tableAccessLevelDetail.AddressColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Address\' in table \'AccessLevelDetail\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevelDetail.AddressColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public short SubAddr {
                get {
                    try {
                        // The stored value is a boxed short because the column type is short. A
                        // DBNull value fails the unbox and surfaces as StrongTypingException.
                        return ((short)(this[this.tableAccessLevelDetail.SubAddrColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SubAddr\' in table \'AccessLevelDetail\' is DBNull.", e);
                    }
                }
                set {
                    // The setter takes short, so an int sub-address must be narrowed by the caller
                    // before it is assigned.
                    this[this.tableAccessLevelDetail.SubAddrColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAccessLevelIDNull() {
                // True while AccessLevelID is DBNull, as on a new row or after
                // SetAccessLevelIDNull.
                return this.IsNull(this.tableAccessLevelDetail.AccessLevelIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAccessLevelIDNull() {
                // Convert.DBNull is DBNull.Value. AccessLevelID throws until a value is set again.
                this[this.tableAccessLevelDetail.AccessLevelIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAccessLevelNameNull() {
                // Guards the AccessLevelName getter, which throws on DBNull.
                return this.IsNull(this.tableAccessLevelDetail.AccessLevelNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAccessLevelNameNull() {
                // After this call, AccessLevelName throws StrongTypingException until a string is
                // assigned.
                this[this.tableAccessLevelDetail.AccessLevelNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimezoneIDNull() {
                // Guards the TimezoneID getter, which throws on DBNull.
                return this.IsNull(this.tableAccessLevelDetail.TimezoneIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimezoneIDNull() {
                // TimezoneID throws until an int is assigned again.
                this[this.tableAccessLevelDetail.TimezoneIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimezoneNameNull() {
                // True while TimezoneName holds DBNull.
                return this.IsNull(this.tableAccessLevelDetail.TimezoneNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimezoneNameNull() {
                // TimezoneName throws until a string is assigned again.
                this[this.tableAccessLevelDetail.TimezoneNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAreaIDNull() {
                // Guards the AreaID getter against DBNull.
                return this.IsNull(this.tableAccessLevelDetail.AreaIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAreaIDNull() {
                // AreaID throws until an int is assigned again.
                this[this.tableAccessLevelDetail.AreaIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAreaNameNull() {
                // True while AreaName holds DBNull.
                return this.IsNull(this.tableAccessLevelDetail.AreaNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAreaNameNull() {
                // AreaName throws until a string is assigned again.
                this[this.tableAccessLevelDetail.AreaNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAddressNull() {
                // Guards the Address getter against DBNull.
                return this.IsNull(this.tableAccessLevelDetail.AddressColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAddressNull() {
                // Address throws until an int is assigned again.
                this[this.tableAccessLevelDetail.AddressColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSubAddrNull() {
                // Guards the SubAddr getter, whose short unbox fails on DBNull.
                return this.IsNull(this.tableAccessLevelDetail.SubAddrColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSubAddrNull() {
                // Stores DBNull.Value. SubAddr throws StrongTypingException until a short is
                // assigned.
                this[this.tableAccessLevelDetail.SubAddrColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
