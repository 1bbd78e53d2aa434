// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class AccessLevelConflictsSet : global::System.Data.DataSet {

        /// <summary>
        /// These values equal the literal table and column names that InitClass and InitVars use
        /// below. InitVars finds each table and column by its literal, so a name changed in one
        /// place and not the other leaves the matching cached field null after a Clone.
        /// </summary>
        public const string AccessLevelConflictTag = "AccessLevelConflicts";
        public const string AreaControlAccessLevelTag = "AreaControlAccessLevel";
        public const string AreaIdColumnName = "AreaID";
        public const string ConflictsColumnName = "Conflicts";
        /// <summary>
        /// AccessLevels is a column of the AreaControlAccessLevel table, not of
        /// AccessLevelConflicts, despite this constant's prefix.
        /// </summary>
        public const string AccessLevelConflictAccessLevelColumnName = "AccessLevels";

        /// <summary>
        /// The cached AccessLevelConflicts table, which the AccessLevelConflicts property returns.
        /// InitClass sets it on construction and InitVars binds it again on a clone.
        /// </summary>
        private AccessLevelConflictsDataTable tableAccessLevelConflicts;

        /// <summary>
        /// The cached AreaControlAccessLevel table, kept the same way as tableAccessLevelConflicts.
        /// </summary>
        private AreaControlAccessLevelDataTable tableAreaControlAccessLevel;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public AccessLevelConflictsSet() {
            // BeginInit and EndInit bracket InitClass, so both tables are created and added while
            // the set is marked as initializing.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field and does not look the table up in Tables, so it is only correct
        /// while InitVars has run after the table instances change.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public AccessLevelConflictsDataTable AccessLevelConflicts {
            get {
                return this.tableAccessLevelConflicts;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public AreaControlAccessLevelDataTable AreaControlAccessLevel {
            get {
                return this.tableAreaControlAccessLevel;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone copies the schema (tables and columns, no rows) into a new set of this
            // type. InitVars then points the clone's cached fields at the clone's own tables, so
            // its typed properties do not return this set's tables.
            AccessLevelConflictsSet cln = ((AccessLevelConflictsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // Tables[name] gives null when no table has that name, so the field becomes null and
            // the nested InitVars is skipped. If a table with that name is not of the typed class,
            // the cast throws InvalidCastException.
            this.tableAccessLevelConflicts = ((AccessLevelConflictsDataTable)(base.Tables["AccessLevelConflicts"]));
            if ((this.tableAccessLevelConflicts != null)) {
                this.tableAccessLevelConflicts.InitVars();
            }
            // Each table is bound on its own, so a missing AccessLevelConflicts table does not
            // stop this one from being bound.
            this.tableAreaControlAccessLevel = ((AreaControlAccessLevelDataTable)(base.Tables["AreaControlAccessLevel"]));
            if ((this.tableAreaControlAccessLevel != null)) {
                this.tableAreaControlAccessLevel.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // DataSetName is the root element name when the set is written as XML. Each table
            // builds its own columns in its constructor before it is added here.
            this.DataSetName = "AccessLevelConflictsSet";
            this.tableAccessLevelConflicts = new AccessLevelConflictsDataTable();
            base.Tables.Add(this.tableAccessLevelConflicts);
            this.tableAreaControlAccessLevel = new AreaControlAccessLevelDataTable();
            base.Tables.Add(this.tableAreaControlAccessLevel);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class AccessLevelConflictsDataTable : global::System.Data.TypedTableBase<AccessLevelConflictsRow> {
            private global::System.Data.DataColumn columnAreaID;
            private global::System.Data.DataColumn columnConflicts;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelConflictsDataTable() {
                // TableName is set before InitClass adds the columns. It is the key the set's
                // InitVars uses to find this table.
                this.TableName = "AccessLevelConflicts";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AreaIDColumn {
                get {
                    return this.columnAreaID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ConflictsColumn {
                get {
                    return this.columnConflicts;
                }
            }

            /// <summary>
            /// Counts every entry in Rows, including rows marked deleted whose deletion has not yet
            /// been accepted.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelConflictsRow this[int index] {
                get {
                    // Rows[index] fails for an index outside 0 to Count - 1. The cast holds for
                    // rows this table builds, because NewRowFromBuilder makes them
                    // AccessLevelConflictsRow.
                    return ((AccessLevelConflictsRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddAccessLevelConflictsRow(AccessLevelConflictsRow row) {
                // Pass a row from NewAccessLevelConflictsRow on this table. Rows.Add throws if the
                // row already belongs to a table.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AccessLevelConflictsRow NewAccessLevelConflictsRow() {
                // NewRow builds the row through NewRowFromBuilder, which is why this cast
                // succeeds. The new row holds DBNull in both columns and stays detached until
                // AddAccessLevelConflictsRow is called.
                return ((AccessLevelConflictsRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // Copies the columns but not the rows. InitVars then binds columnAreaID and
                // columnConflicts to the copy's columns, so the copy's typed accessors read the
                // copy.
                AccessLevelConflictsDataTable cln = ((AccessLevelConflictsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // DataTable's Clone and Copy create the new table through CreateInstance.
                // Returning the typed class here is what lets the cast in Clone succeed.
                return new AccessLevelConflictsDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Columns[name] gives null for a missing name, so a renamed column leaves its
                // field null. The typed property that reads that column then fails.
                this.columnAreaID = base.Columns["AreaID"];
                this.columnConflicts = base.Columns["Conflicts"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // AreaID holds int and Conflicts holds string. MappingType.Element writes each
                // value as a child element in XML. Columns are added in this order, so this is
                // also their order in ItemArray.
                this.columnAreaID = new global::System.Data.DataColumn("AreaID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAreaID);
                this.columnConflicts = new global::System.Data.DataColumn("Conflicts", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnConflicts);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // NewRow calls this, so every row this table builds is the typed row class with
                // its typed accessors.
                return new AccessLevelConflictsRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Reports the row class to the base DataTable, which uses it wherever it needs the
                // row type, such as when it builds arrays of rows.
                return typeof(AccessLevelConflictsRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class AccessLevelConflictsRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cached once so the accessors reach its column objects directly and
            /// never look columns up by name.
            /// </summary>
            private AccessLevelConflictsDataTable tableAccessLevelConflicts;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AccessLevelConflictsRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // base(rb) attaches the row to the builder's table, so this.Table is already set
                // here. The cast holds when this table's NewRowFromBuilder is the caller.
                this.tableAccessLevelConflicts = ((AccessLevelConflictsDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AreaID {
                get {
                    try {
                        // Unboxing DBNull to int throws InvalidCastException, which is rethrown as
                        // StrongTypingException. Call IsAreaIDNull first when the value may be
                        // unset, as on a fresh row.
                        return ((int)(this[this.tableAccessLevelConflicts.AreaIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AreaID\' in table \'AccessLevelConflicts\' is DBNull.", e);
                    }
                }
                set {
                    // The column type is int, so any int is stored unchanged. SetAreaIDNull is the
                    // way to clear the value.
                    this[this.tableAccessLevelConflicts.AreaIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Conflicts {
                get {
                    try {
                        // DBNull cannot be cast to string, so an unset Conflicts throws
                        // StrongTypingException and never returns null. Use IsConflictsNull to
                        // tell the two cases apart.
                        return ((string)(this[this.tableAccessLevelConflicts.ConflictsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Conflicts\' in table \'AccessLevelConflicts\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableAccessLevelConflicts.ConflictsColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAreaIDNull() {
                // True when the stored value is DBNull, as on a new row or after SetAreaIDNull.
                return this.IsNull(this.tableAccessLevelConflicts.AreaIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAreaIDNull() {
                // Convert.DBNull is DBNull.Value. The AreaID getter throws until a value is
                // assigned again.
                this[this.tableAccessLevelConflicts.AreaIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsConflictsNull() {
                // Check this before reading Conflicts, whose getter throws on DBNull.
                return this.IsNull(this.tableAccessLevelConflicts.ConflictsColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetConflictsNull() {
                // After this call, Conflicts throws StrongTypingException until a string is
                // assigned.
                this[this.tableAccessLevelConflicts.ConflictsColumn] = global::System.Convert.DBNull;
            }
        }
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class AreaControlAccessLevelDataTable : global::System.Data.TypedTableBase<AreaControlAccessLevelRow> {
            /// <summary>
            /// The single column of this table. Its name must match the literal used in InitVars
            /// and InitClass.
            /// </summary>
            private global::System.Data.DataColumn columnAccessLevels;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AreaControlAccessLevelDataTable() {
                // This name matches AreaControlAccessLevelTag and the literal the set's InitVars
                // uses to find this table.
                this.TableName = "AreaControlAccessLevel";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AccessLevelsColumn {
                get {
                    return this.columnAccessLevels;
                }
            }

            /// <summary>
            /// Includes rows marked deleted but not yet accepted, as every count over Rows does.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AreaControlAccessLevelRow this[int index] {
                get {
                    // The index must lie in 0 to Count - 1. The cast relies on NewRowFromBuilder
                    // having built the row.
                    return ((AreaControlAccessLevelRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddAreaControlAccessLevelRow(AreaControlAccessLevelRow row) {
                // Rows.Add throws for a row already in a table, so add only fresh rows from
                // NewAreaControlAccessLevelRow.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public AreaControlAccessLevelRow NewAreaControlAccessLevelRow() {
                // Returns a detached row with AccessLevels set to DBNull. Reading AccessLevels
                // before assigning it throws.
                return ((AreaControlAccessLevelRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // Copies the schema only. InitVars re-binds columnAccessLevels to the copy's
                // column, so the copy does not read this table's column.
                AreaControlAccessLevelDataTable cln = ((AreaControlAccessLevelDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // Lets the base Clone and Copy produce this typed class, which the cast in Clone
                // depends on.
                return new AreaControlAccessLevelDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Gives null if the copied table has no AccessLevels column, and AccessLevels then
                // fails on use.
                this.columnAccessLevels = base.Columns["AccessLevels"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // AccessLevels holds a single string per row. The set itself does not split or
                // parse it.
                this.columnAccessLevels = new global::System.Data.DataColumn("AccessLevels", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccessLevels);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // Called by NewRow, so this table's rows expose the AccessLevels accessor.
                return new AreaControlAccessLevelRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Reports the row class to the base DataTable for typed row arrays.
                return typeof(AreaControlAccessLevelRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class AreaControlAccessLevelRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cached so the accessors reach AccessLevelsColumn directly.
            /// </summary>
            private AreaControlAccessLevelDataTable tableAreaControlAccessLevel;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal AreaControlAccessLevelRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // this.Table is already set by base(rb). The cast holds when this table's
                // NewRowFromBuilder created the row.
                this.tableAreaControlAccessLevel = ((AreaControlAccessLevelDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string AccessLevels {
                get {
                    try {
                        // A DBNull value fails the string cast and surfaces as
                        // StrongTypingException, so an unset value never reads as null.
                        return ((string)(this[this.tableAreaControlAccessLevel.AccessLevelsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AccessLevels\' in table \'AreaControlAccessLevel\' is DBNull.", e);
                    }
                }
                set {
                    // A string assigned here is stored unchanged in the AccessLevels column.
                    this[this.tableAreaControlAccessLevel.AccessLevelsColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAccessLevelsNull() {
                // True on a fresh row and after SetAccessLevelsNull. Check it before reading
                // AccessLevels.
                return this.IsNull(this.tableAreaControlAccessLevel.AccessLevelsColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAccessLevelsNull() {
                // Stores DBNull.Value. AccessLevels then throws until a string is assigned.
                this[this.tableAreaControlAccessLevel.AccessLevelsColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
