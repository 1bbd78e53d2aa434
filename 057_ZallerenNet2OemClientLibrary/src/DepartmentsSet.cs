// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class DepartmentsSet : global::System.Data.DataSet {

        /// <summary>
        /// The set's only typed table. InitClass creates it, InitVars binds it again after cloning,
        /// and the Department property returns it.
        /// </summary>
        private DepartmentDataTable tableDepartment;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public DepartmentsSet() {
            // BeginInit and EndInit wrap InitClass, so the set's schema is built as one
            // initialization step before a caller gets the object.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public DepartmentDataTable Department {
            get {
                return this.tableDepartment;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone copies the schema into a new DepartmentsSet, but the copy's
            // tableDepartment field does not yet point at the table in its own Tables collection.
            // InitVars binds it before the copy is returned.
            DepartmentsSet cln = ((DepartmentsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // The table is found by the name "DepartmentID", which is the TableName set in the
            // DepartmentDataTable constructor. If no table has that name, the cast gives null, and
            // Department on the copy returns null.
            this.tableDepartment = ((DepartmentDataTable)(base.Tables["DepartmentID"]));
            if ((this.tableDepartment != null)) {
                // The table's column fields are bound again as well, so the copy's row accessors
                // read through the copy's own column objects.
                this.tableDepartment.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // InitClass names the set and adds one DepartmentDataTable, whose constructor has
            // already created both of its columns.
            this.DataSetName = "DepartmentsSet";
            this.tableDepartment = new DepartmentDataTable();
            base.Tables.Add(this.tableDepartment);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class DepartmentDataTable : global::System.Data.TypedTableBase<DepartmentRow> {
            /// <summary>
            /// Cached column objects that the row accessors use as cell indexers. InitClass sets
            /// them when it builds the columns, and InitVars sets them again by name when the table
            /// is a clone.
            /// </summary>
            private global::System.Data.DataColumn columnDepartmentID;
            private global::System.Data.DataColumn columnName;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DepartmentDataTable() {
                // The name is set before any lookup happens, because the owning set's InitVars
                // finds this table by this exact string.
                this.TableName = "DepartmentID";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DepartmentIDColumn {
                get {
                    return this.columnDepartmentID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Count and the indexer both read the Rows collection, so they see every
                    // attached row, including deleted rows that have not yet been accepted.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DepartmentRow this[int index] {
                get {
                    // An index outside 0 to Count - 1 makes the Rows indexer throw. The cast holds
                    // because NewRowFromBuilder makes every row of this table a DepartmentRow.
                    return ((DepartmentRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddDepartmentRow(DepartmentRow row) {
                // The row should come from NewDepartmentRow on this same table, because the Rows
                // collection refuses a row that already belongs to a table.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DepartmentRow NewDepartmentRow() {
                // NewRow builds the row through NewRowFromBuilder, so the cast holds. The new row
                // stays detached, outside Count and the indexer, until it is passed to
                // AddDepartmentRow.
                return ((DepartmentRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // base.Clone creates the copy through CreateInstance and copies the column schema.
                // InitVars then looks the columns up by name, so the cached fields point at the
                // copy's columns and not this table's.
                DepartmentDataTable cln = ((DepartmentDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new DepartmentDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // A name lookup returns null when no column has that name, which would leave the
                // field null and make the row accessors fail.
                this.columnDepartmentID = base.Columns["DepartmentID"];
                this.columnName = base.Columns["Name"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Both columns are plain stored columns with no expression: DepartmentID holds int
                // and Name holds string. Neither forbids DBNull, so a new row starts with both
                // cells null.
                this.columnDepartmentID = new global::System.Data.DataColumn("DepartmentID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDepartmentID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // The base DataTable calls this every time it creates a row, which is what makes
                // every row of this table a DepartmentRow.
                return new DepartmentRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(DepartmentRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class DepartmentRow : global::System.Data.DataRow {

            private DepartmentDataTable tableDepartment;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DepartmentRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // Caches the owning typed table so the accessors can reach its column objects
                // without casting on each call. base(rb) has already tied the row to that table.
                this.tableDepartment = ((DepartmentDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int DepartmentID {
                get {
                    try {
                        // A cell that is unset or nulled holds DBNull, and casting DBNull to int
                        // throws InvalidCastException. That exception is rethrown as a
                        // StrongTypingException that names the column, so call IsDepartmentIDNull
                        // before reading.
                        return ((int)(this[this.tableDepartment.DepartmentIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DepartmentID\' in table \'DepartmentID\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDepartment.DepartmentIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        // Casting DBNull to string also fails, so a null Name cell throws instead
                        // of returning null. IsNameNull tells the two cases apart.
                        return ((string)(this[this.tableDepartment.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'DepartmentID\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDepartment.NameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDepartmentIDNull() {
                return this.IsNull(this.tableDepartment.DepartmentIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDepartmentIDNull() {
                // Writing Convert.DBNull marks the cell as null. After that, IsDepartmentIDNull
                // returns true and the DepartmentID getter throws.
                this[this.tableDepartment.DepartmentIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                return this.IsNull(this.tableDepartment.NameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                // After this, IsNameNull returns true and reading Name throws a
                // StrongTypingException.
                this[this.tableDepartment.NameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
