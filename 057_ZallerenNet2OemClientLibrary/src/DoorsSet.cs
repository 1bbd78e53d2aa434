// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class DoorsSet : global::System.Data.DataSet {

        /// <summary>
        /// Holds the set's Door table. The constructor fills it through InitClass, and Clone
        /// refills it through InitVars, so after either call it refers to the table stored in
        /// Tables under the name "Door".
        /// </summary>
        private DoorDataTable tableDoor;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public DoorsSet() {
            // InitClass runs between BeginInit and EndInit, so the Door table is added while the
            // set is marked as initializing, and EndInit ends that state once the table is in
            // place.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field instead of searching Tables on each call, so it is only as
        /// current as the last InitClass or InitVars. Content visibility makes the designer
        /// serializer write out the table's contents rather than assign the property.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public DoorDataTable Door {
            get {
                return this.tableDoor;
            }
        }

        /// <summary>
        /// The cast needs base.Clone to return a DoorsSet. InitVars then rebinds tableDoor, and
        /// through it the column fields, to the objects held in the clone's own Tables, so Door on
        /// the clone reads the clone's table.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            DoorsSet cln = ((DoorsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // DataTableCollection returns null for a name it does not hold, which the null check
            // below allows. A table named "Door" that is not a DoorDataTable makes this cast throw
            // InvalidCastException.
            this.tableDoor = ((DoorDataTable)(base.Tables["Door"]));
            if ((this.tableDoor != null)) {
                // Cascades into the table so its seven column fields point at the columns it now
                // holds, because every DoorRow accessor indexes by those fields.
                this.tableDoor.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // The table constructor has already named the table "Door", so adding it here is what
            // lets InitVars find it by that name later.
            this.DataSetName = "DoorsSet";
            this.tableDoor = new DoorDataTable();
            base.Tables.Add(this.tableDoor);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class DoorDataTable : global::System.Data.TypedTableBase<DoorRow> {
            /// <summary>
            /// Cached DataColumn objects for the seven columns. DoorRow reads and writes cells
            /// through these exact objects, so each one must be the instance held in Columns:
            /// InitClass sets them on construction and InitVars resets them after Clone.
            /// </summary>
            private global::System.Data.DataColumn columnID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnDoorOpenTime;
            private global::System.Data.DataColumn columnAddress;
            private global::System.Data.DataColumn columnType;
            private global::System.Data.DataColumn columnStatusFlag;
            private global::System.Data.DataColumn columnDoorGroupId;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DoorDataTable() {
                // TableName is set before InitClass, so the table already carries the name "Door"
                // when DoorsSet adds it and later looks it up.
                this.TableName = "Door";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// ID is added first, so its ordinal is 0 and row[0] reads the same int cell as the ID
            /// property.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn IDColumn {
                get {
                    return this.columnID;
                }
            }

            /// <summary>
            /// Name has ordinal 1 and holds strings.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }

            /// <summary>
            /// DoorOpenTime has ordinal 2 and holds int values.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DoorOpenTimeColumn {
                get {
                    return this.columnDoorOpenTime;
                }
            }

            /// <summary>
            /// Address has ordinal 3 and holds int values.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AddressColumn {
                get {
                    return this.columnAddress;
                }
            }

            /// <summary>
            /// Type has ordinal 4 and holds strings, unlike the int columns beside it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TypeColumn {
                get {
                    return this.columnType;
                }
            }

            /// <summary>
            /// StatusFlag has ordinal 5 and holds an int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn StatusFlagColumn {
                get {
                    return this.columnStatusFlag;
                }
            }

            /// <summary>
            /// DoorGroupId is added last, with ordinal 6, and holds an int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DoorGroupIdColumn {
                get {
                    return this.columnDoorGroupId;
                }
            }

            /// <summary>
            /// Counts every entry in Rows. This includes rows in the Deleted state that stay in the
            /// collection until AcceptChanges removes them.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Positional access into Rows. An index outside 0 to Count-1 throws
            /// IndexOutOfRangeException. The cast holds because NewRowFromBuilder makes each row of
            /// this table a DoorRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DoorRow this[int index] {
                get {
                    return ((DoorRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Appends a detached row, normally one taken from NewDoorRow. Rows.Add throws
            /// ArgumentException if the row is already in this table or belongs to another one.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddDoorRow(DoorRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// NewRow calls NewRowFromBuilder below, which is why the cast succeeds. The row is
            /// detached until AddDoorRow. No column declares a default, so every cell starts as
            /// DBNull and each typed getter throws until its value is set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DoorRow NewDoorRow() {
                return ((DoorRow)(this.NewRow()));
            }

            /// <summary>
            /// base.Clone builds the copy through CreateInstance. InitVars then rebinds the copy's
            /// column fields by name, so rows of the copy index by the copy's columns rather than
            /// this table's.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                DoorDataTable cln = ((DoorDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// The base class calls this when it needs a fresh table of the same kind, as in Clone,
            /// so copies come back as DoorDataTable and the casts in both Clone methods hold.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new DoorDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Rebinds each field by column name. A name missing from Columns leaves its field
                // null, so these strings must match the names given in InitClass exactly.
                this.columnID = base.Columns["ID"];
                this.columnName = base.Columns["Name"];
                this.columnDoorOpenTime = base.Columns["DoorOpenTime"];
                this.columnAddress = base.Columns["Address"];
                this.columnType = base.Columns["Type"];
                this.columnStatusFlag = base.Columns["StatusFlag"];
                this.columnDoorGroupId = base.Columns["DoorGroupId"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Columns are added in a fixed order, giving ordinals 0 (ID) to 6 (DoorGroupId).
                // Element mapping writes each value as a child element of a Door element in XML
                // output. No DefaultValue is set, so new rows hold DBNull.
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnDoorOpenTime = new global::System.Data.DataColumn("DoorOpenTime", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDoorOpenTime);
                this.columnAddress = new global::System.Data.DataColumn("Address", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAddress);
                this.columnType = new global::System.Data.DataColumn("Type", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnType);
                this.columnStatusFlag = new global::System.Data.DataColumn("StatusFlag", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStatusFlag);
                this.columnDoorGroupId = new global::System.Data.DataColumn("DoorGroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDoorGroupId);
            }

            /// <summary>
            /// The base class calls this hook from NewRow, so each row built for this table is a
            /// DoorRow bound to it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new DoorRow(builder);
            }

            /// <summary>
            /// Reports DoorRow to the base DataTable as the row type of this table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(DoorRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class DoorRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cached once at construction, so each accessor reaches the typed
            /// column properties without casting Table again.
            /// </summary>
            private DoorDataTable tableDoor;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DoorRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // DoorDataTable.NewRowFromBuilder is the caller here and passes a builder from its
                // own table, so Table is a DoorDataTable and the cast holds.
                this.tableDoor = ((DoorDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int ID {
                get {
                    try {
                        // Unboxes the stored int. When the cell holds DBNull, the cast throws
                        // InvalidCastException, which is rethrown as StrongTypingException naming
                        // the column. Call IsIDNull first when the value may be absent.
                        return ((int)(this[this.tableDoor.IDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ID\' in table \'Door\' is DBNull.", e);
                    }
                }
                set {
                    // Writes through the base indexer, which updates the row's current version. To
                    // clear the cell, use SetIDNull, since an int cannot carry DBNull.
                    this[this.tableDoor.IDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        // Casting DBNull to string also throws, so an absent name surfaces as
                        // StrongTypingException instead of a null return.
                        return ((string)(this[this.tableDoor.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'Door\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDoor.NameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int DoorOpenTime {
                get {
                    try {
                        // Same unboxing rule as ID: a DBNull DoorOpenTime throws
                        // StrongTypingException, so check IsDoorOpenTimeNull first.
                        return ((int)(this[this.tableDoor.DoorOpenTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DoorOpenTime\' in table \'Door\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDoor.DoorOpenTimeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Address {
                get {
                    try {
                        // Reads the int at ordinal 3. A fresh row from NewDoorRow throws here
                        // until Address has been set.
                        return ((int)(this[this.tableDoor.AddressColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Address\' in table \'Door\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDoor.AddressColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Type {
                get {
                    try {
                        // Returns the stored string as is. DBNull throws rather than yielding null
                        // or an empty string.
                        return ((string)(this[this.tableDoor.TypeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Type\' in table \'Door\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDoor.TypeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int StatusFlag {
                get {
                    try {
                        // Unboxes the int at ordinal 5. DBNull throws StrongTypingException.
                        return ((int)(this[this.tableDoor.StatusFlagColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'StatusFlag\' in table \'Door\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDoor.StatusFlagColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int DoorGroupId {
                get {
                    try {
                        // Unboxes the int at ordinal 6. DBNull throws, so check IsDoorGroupIdNull
                        // before reading a row whose group may be unset.
                        return ((int)(this[this.tableDoor.DoorGroupIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DoorGroupId\' in table \'Door\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDoor.DoorGroupIdColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsIDNull() {
                // True when the cell holds DBNull, which is the state of a fresh row from
                // NewDoorRow and of a row after SetIDNull.
                return this.IsNull(this.tableDoor.IDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetIDNull() {
                // Stores DBNull. Afterwards IsIDNull returns true and the ID getter throws
                // StrongTypingException until a value is written again.
                this[this.tableDoor.IDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                // Lets callers tell an absent Name from an empty string without triggering the
                // getter's exception.
                return this.IsNull(this.tableDoor.NameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                // Clears Name to DBNull, which differs from setting it to an empty string.
                this[this.tableDoor.NameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDoorOpenTimeNull() {
                // Check this before reading DoorOpenTime on rows that may not have it.
                return this.IsNull(this.tableDoor.DoorOpenTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDoorOpenTimeNull() {
                this[this.tableDoor.DoorOpenTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAddressNull() {
                // True for an Address cell holding DBNull.
                return this.IsNull(this.tableDoor.AddressColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAddressNull() {
                this[this.tableDoor.AddressColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTypeNull() {
                // True when Type holds DBNull.
                return this.IsNull(this.tableDoor.TypeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTypeNull() {
                this[this.tableDoor.TypeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsStatusFlagNull() {
                // True when StatusFlag holds DBNull.
                return this.IsNull(this.tableDoor.StatusFlagColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetStatusFlagNull() {
                this[this.tableDoor.StatusFlagColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDoorGroupIdNull() {
                // True when DoorGroupId holds DBNull.
                return this.IsNull(this.tableDoor.DoorGroupIdColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDoorGroupIdNull() {
                // After this call the DoorGroupId getter throws until a value is written again.
                this[this.tableDoor.DoorGroupIdColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
