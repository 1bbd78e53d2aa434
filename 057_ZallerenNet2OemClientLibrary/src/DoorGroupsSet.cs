// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class DoorGroupsSet : global::System.Data.DataSet {

        /// <summary>
        /// The set's only typed table. InitClass creates it, InitVars binds it again after a clone,
        /// and the DoorGroups property returns it.
        /// </summary>
        private DoorGroupsDataTable tableDoorGroups;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public DoorGroupsSet() {
            // BeginInit and EndInit wrap InitClass, so the table is built and added as one
            // initialization step.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public DoorGroupsDataTable DoorGroups {
            get {
                return this.tableDoorGroups;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone makes a new DoorGroupsSet with the same schema, but the copy's
            // tableDoorGroups field is not yet bound to the table in the copy's own Tables
            // collection. InitVars binds it before the copy is returned.
            DoorGroupsSet cln = ((DoorGroupsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // The lookup uses "GetDoorGroups", the TableName set in the DoorGroupsDataTable
            // constructor. If the two strings differ, the field becomes null, and DoorGroups on
            // the copy returns null.
            this.tableDoorGroups = ((DoorGroupsDataTable)(base.Tables["GetDoorGroups"]));
            if ((this.tableDoorGroups != null)) {
                // The column fields are bound too, so rows read through the copy's columns and not
                // the original's.
                this.tableDoorGroups.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // InitClass names the set and adds one DoorGroupsDataTable, whose constructor has
            // already built its DoorGroupID and Name columns.
            this.DataSetName = "DoorGroupsSet";
            this.tableDoorGroups = new DoorGroupsDataTable();
            base.Tables.Add(this.tableDoorGroups);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class DoorGroupsDataTable : global::System.Data.TypedTableBase<DoorGroupsRow> {
            /// <summary>
            /// Column objects kept for the row accessors to index cells with. InitClass assigns
            /// them when it creates the columns, and InitVars assigns them again by name on a
            /// cloned table.
            /// </summary>
            private global::System.Data.DataColumn columnDoorGroupID;
            private global::System.Data.DataColumn columnName;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DoorGroupsDataTable() {
                // Set first because the owning set's InitVars locates this table by exactly this
                // name.
                this.TableName = "GetDoorGroups";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DoorGroupIDColumn {
                get {
                    return this.columnDoorGroupID;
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
                    // Reads the Rows collection, which holds only rows already added with
                    // AddDoorGroupsRow, including deleted rows not yet accepted.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DoorGroupsRow this[int index] {
                get {
                    // Throws for an index outside 0 to Count - 1. The cast is valid because every
                    // row of this table is built by NewRowFromBuilder as a DoorGroupsRow.
                    return ((DoorGroupsRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddDoorGroupsRow(DoorGroupsRow row) {
                // The row should be one made by NewDoorGroupsRow on this table. Adding a row that
                // already belongs to a table throws.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DoorGroupsRow NewDoorGroupsRow() {
                // NewRow goes through NewRowFromBuilder, so the cast holds. The row stays detached
                // and uncounted until AddDoorGroupsRow adds it.
                return ((DoorGroupsRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // The copy is created through CreateInstance and given the same columns. InitVars
                // then looks up DoorGroupID and Name by name so the cached fields belong to the
                // copy.
                DoorGroupsDataTable cln = ((DoorGroupsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new DoorGroupsDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // A name lookup returns null if the column does not exist, and the row accessors
                // would then fail on that column.
                this.columnDoorGroupID = base.Columns["DoorGroupID"];
                this.columnName = base.Columns["Name"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // DoorGroupID is an int column and Name a string column, both plain stored columns
                // with no expression. Neither forbids DBNull, so a new row begins with both cells
                // null.
                this.columnDoorGroupID = new global::System.Data.DataColumn("DoorGroupID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDoorGroupID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // Called by the base DataTable for every row it creates, so every row here is a
                // DoorGroupsRow.
                return new DoorGroupsRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(DoorGroupsRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class DoorGroupsRow : global::System.Data.DataRow {

            private DoorGroupsDataTable tableDoorGroups;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DoorGroupsRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // Caches the typed table so DoorGroupID and Name can reach its column objects
                // directly. base(rb) has already attached the row to that table.
                this.tableDoorGroups = ((DoorGroupsDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int DoorGroupID {
                get {
                    try {
                        // A DBNull cell cannot be cast to int. The resulting InvalidCastException
                        // becomes a StrongTypingException naming DoorGroupID and the table, so
                        // test IsDoorGroupIDNull first.
                        return ((int)(this[this.tableDoorGroups.DoorGroupIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DoorGroupID\' in table \'GetDoorGroups\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDoorGroups.DoorGroupIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        // A DBNull cell cannot be cast to string either, so a null Name throws
                        // instead of returning null. Test IsNameNull first.
                        return ((string)(this[this.tableDoorGroups.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'GetDoorGroups\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableDoorGroups.NameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDoorGroupIDNull() {
                return this.IsNull(this.tableDoorGroups.DoorGroupIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDoorGroupIDNull() {
                // Storing Convert.DBNull is how the cell is marked null. IsDoorGroupIDNull then
                // returns true and the DoorGroupID getter throws.
                this[this.tableDoorGroups.DoorGroupIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                return this.IsNull(this.tableDoorGroups.NameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                // Afterwards IsNameNull returns true and reading Name throws a
                // StrongTypingException.
                this[this.tableDoorGroups.NameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
