// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class AccessLevelsSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached reference to the set's one AccessLevel table. The AccessLevel property returns it
        /// as is, and InitVars re-reads it from Tables by name so that a cloned set points at its
        /// own table.
        /// </summary>
        private AccessLevelDataTable tableAccessLevel;

        /// <summary>
        /// Calls InitClass inside a BeginInit/EndInit pair, so naming the set and adding its table
        /// happen as one initialization step. The table's columns are already built by the table's
        /// own constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public AccessLevelsSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field without any lookup. It is null only if InitVars found no table
        /// named "AccessLevel".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public AccessLevelDataTable AccessLevel {
            get {
                return this.tableAccessLevel;
            }
        }

        /// <summary>
        /// DataSet.Clone copies the schema but no rows. InitVars then takes the typed field from
        /// the copy's own Tables collection, so the copy's AccessLevel property refers to the
        /// copy's table.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            AccessLevelsSet cln = ((AccessLevelsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Looks the table up by the literal "AccessLevel", which must match the name set in the
        /// table constructor. If no such table exists, the field becomes null and the null check
        /// skips the column rebinding.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableAccessLevel = ((AccessLevelDataTable)(base.Tables["AccessLevel"]));
            if ((this.tableAccessLevel != null)) {
                this.tableAccessLevel.InitVars();
            }
        }

        /// <summary>
        /// Names the set and adds one new table, which has already created its columns.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "AccessLevelsSet";
            this.tableAccessLevel = new AccessLevelDataTable();
            base.Tables.Add(this.tableAccessLevel);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class AccessLevelDataTable : global::System.Data.TypedTableBase<AccessLevelRow> {
            /// <summary>
            /// These are set when the columns are created in InitClass and refreshed by name in
            /// InitVars. Both the column accessors and the typed row properties read them.
            /// </summary>
            private global::System.Data.DataColumn columnAccessLevelID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnMasterAccessLevelInd;

            /// <summary>
            /// The name is assigned through base because inside this class TableName refers to the
            /// constant declared below, and a constant cannot be assigned.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelDataTable() {
                base.TableName = "AccessLevel";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AccessLevelIDColumn {
                get {
                    return this.columnAccessLevelID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn MasterAccessLevelIndColumn {
                get {
                    return this.columnMasterAccessLevelInd;
                }
            }

            /// <summary>
            /// Counts the table's Rows collection, which still includes rows marked deleted until
            /// changes are accepted.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Returns a row by its position in Rows and casts it to the typed row. An index
            /// outside 0 to Count-1 throws from the Rows collection.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelRow this[int index] {
                get {
                    return ((AccessLevelRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// The row should come from NewAccessLevelRow on this table. Rows.Add rejects a row
            /// that already belongs to a table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddAccessLevelRow(AccessLevelRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// NewRow creates the row through NewRowFromBuilder, which is why the cast holds. The
            /// row stays detached until it is added, and its columns start as DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelRow NewAccessLevelRow() {
                return ((AccessLevelRow)(this.NewRow()));
            }

            /// <summary>
            /// The table's name as a constant: callers name the table through the type, e.g. to find it
            /// after adding it to another set.
            /// </summary>
            public new const string TableName = "AccessLevel";

            /// <summary>
            /// Sets only the ID and Name columns. For example, AddAccessLevelRow(3, "Staff") leaves
            /// MasterAccessLevelInd and AccessLevelName as DBNull, so reading MasterAccessLevelInd
            /// throws until it is set, and IsMasterAccessLevelIndNull returns true.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelRow AddAccessLevelRow(int AccessLevelID, string Name) {
                AccessLevelRow rowAccessLevelRow = ((AccessLevelRow)(this.NewRow()));
                rowAccessLevelRow.AccessLevelID = AccessLevelID;
                rowAccessLevelRow.Name = Name;
                this.Rows.Add(rowAccessLevelRow);
                return rowAccessLevelRow;
            }

            /// <summary>
            /// The base Clone builds the copy through CreateInstance, so it is an
            /// AccessLevelDataTable. InitVars then points the column fields at the copy's own
            /// columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                AccessLevelDataTable cln = ((AccessLevelDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Lets the base Clone and related copying create this typed table instead of a plain
            /// DataTable.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new AccessLevelDataTable();
            }

            /// <summary>
            /// Rebinds the three typed column fields by name, and any column not found leaves its
            /// field null. AccessLevelName has no field, so it is not rebound.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnAccessLevelID = base.Columns["AccessLevelID"];
                this.columnName = base.Columns["Name"];
                this.columnMasterAccessLevelInd = base.Columns["MasterAccessLevelInd"];
            }

            /// <summary>
            /// Columns are added in order, so AccessLevelID, Name, MasterAccessLevelInd and
            /// AccessLevelName take ordinals 0 to 3.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnAccessLevelID = new global::System.Data.DataColumn("AccessLevelID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccessLevelID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnMasterAccessLevelInd = new global::System.Data.DataColumn("MasterAccessLevelInd", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMasterAccessLevelInd);
                // AddNewUser names the level's text column "AccessLevelName" (the other callers "Name").
                base.Columns.Add("AccessLevelName", typeof(string));
            }

            /// <summary>
            /// Makes every row this table creates an AccessLevelRow, so the typed casts in the
            /// indexer and in NewAccessLevelRow succeed.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new AccessLevelRow(builder);
            }

            /// <summary>
            /// Reports the typed row class as this table's row type.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(AccessLevelRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class AccessLevelRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cached so the typed properties can reach its column fields.
            /// </summary>
            private AccessLevelDataTable tableAccessLevel;

            /// <summary>
            /// Casts the row's table once here. The builder comes from NewRowFromBuilder, so the
            /// table is an AccessLevelDataTable.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AccessLevelRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableAccessLevel = ((AccessLevelDataTable)(this.Table));
            }

            /// <summary>
            /// Unboxing a DBNull value to int throws InvalidCastException, which is rethrown as
            /// StrongTypingException with the original as its inner exception. Call
            /// IsAccessLevelIDNull first when the value may be missing.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AccessLevelID {
                get {
                    try {
                        return ((int)(this[this.tableAccessLevel.AccessLevelIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AccessLevelID\' in table \'AccessLevel\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevel.AccessLevelIDColumn] = value;
                }
            }

            /// <summary>
            /// Casting DBNull to string also fails, so a missing name throws StrongTypingException
            /// rather than returning null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        return ((string)(this[this.tableAccessLevel.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'AccessLevel\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevel.NameColumn] = value;
                }
            }

            /// <summary>
            /// Rows added through AddAccessLevelRow leave this column as DBNull, so the getter
            /// throws for them until a value is assigned.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool MasterAccessLevelInd {
                get {
                    try {
                        return ((bool)(this[this.tableAccessLevel.MasterAccessLevelIndColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MasterAccessLevelInd\' in table \'AccessLevel\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevel.MasterAccessLevelIndColumn] = value;
                }
            }

            /// <summary>
            /// Tests the stored value for DBNull, and is the way to check the column without
            /// triggering the getter's exception.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAccessLevelIDNull() {
                return this.IsNull(this.tableAccessLevel.AccessLevelIDColumn);
            }

            /// <summary>
            /// Convert.DBNull is the DBNull value, so afterwards IsAccessLevelIDNull returns true
            /// and the AccessLevelID getter throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAccessLevelIDNull() {
                this[this.tableAccessLevel.AccessLevelIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                return this.IsNull(this.tableAccessLevel.NameColumn);
            }

            /// <summary>
            /// After this call, the Name getter throws StrongTypingException until a string is
            /// assigned again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                this[this.tableAccessLevel.NameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMasterAccessLevelIndNull() {
                return this.IsNull(this.tableAccessLevel.MasterAccessLevelIndColumn);
            }

            /// <summary>
            /// After this call, IsMasterAccessLevelIndNull returns true and the
            /// MasterAccessLevelInd getter throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMasterAccessLevelIndNull() {
                this[this.tableAccessLevel.MasterAccessLevelIndColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
