// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class ReportGroupsSet : global::System.Data.DataSet {

        /// <summary>
        /// The set's one table, built by InitClass in the constructor and re-read from Tables by
        /// InitVars after a clone. The ReportGroup property returns this field and does not look
        /// the table up by name.
        /// </summary>
        private ReportGroupDataTable tableReportGroup;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ReportGroupsSet() {
            // InitClass runs between BeginInit and EndInit, so the table is added while the set is
            // in its initializing state. EndInit finishes the setup once the table is in place.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public ReportGroupDataTable ReportGroup {
            get {
                return this.tableReportGroup;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone makes a new set of the same runtime type with the table schema but none
            // of the rows, which is why the cast to ReportGroupsSet holds.
            ReportGroupsSet cln = ((ReportGroupsSet)(base.Clone()));
            // The copy's cached tableReportGroup field has to be re-bound to the table that is
            // really in the copy's Tables collection. Without this, the typed property and the
            // column fields would refer to a different table object.
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // The lookup is by name, so it finds only a table whose TableName is exactly this
            // string. If there is no such table the result is null and the column re-binding below
            // is skipped.
            this.tableReportGroup = ((ReportGroupDataTable)(base.Tables["ReportGroups"]));
            if ((this.tableReportGroup != null)) {
                this.tableReportGroup.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "ReportGroupsSet";
            // The table creates its own two columns in its constructor, so after the Add the set
            // holds one empty table with its full schema.
            this.tableReportGroup = new ReportGroupDataTable();
            base.Tables.Add(this.tableReportGroup);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class ReportGroupDataTable : global::System.Data.TypedTableBase<ReportGroupRow> {
            /// <summary>
            /// Column fields are cached so the row accessors can index by DataColumn object instead
            /// of looking each column up by name on every read.
            /// </summary>
            private global::System.Data.DataColumn columnReportGroupID;
            private global::System.Data.DataColumn columnName;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ReportGroupDataTable() {
                // The name is set before InitClass builds the columns; the set's InitVars finds
                // the table by this same string after a clone.
                this.TableName = "ReportGroups";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ReportGroupIDColumn {
                get {
                    return this.columnReportGroupID;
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
                    // Same value as Rows.Count; an empty table gives 0.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ReportGroupRow this[int index] {
                get {
                    // The DataRowCollection indexer throws IndexOutOfRangeException for an index
                    // below 0 or at or past Count.
                    return ((ReportGroupRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddReportGroupRow(ReportGroupRow row) {
                // Rows.Add attaches a detached row from NewReportGroupRow and throws if the row
                // already belongs to a table. No key or unique constraint is declared, so two rows
                // with the same ReportGroupID are both accepted.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ReportGroupRow NewReportGroupRow() {
                // NewRow builds the row through NewRowFromBuilder, which is why this cast
                // succeeds. The row stays detached, with every cell DBNull, until
                // AddReportGroupRow is called.
                return ((ReportGroupRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // DataTable.Clone gets the new table from CreateInstance and copies the columns
                // but not the rows. InitVars then points the column fields at the copy's own
                // columns.
                ReportGroupDataTable cln = ((ReportGroupDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // Without this override the clone would be a plain DataTable, and the cast in
                // Clone would throw InvalidCastException.
                return new ReportGroupDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Columns are fetched by the names given in InitClass; a name the table lacks
                // leaves that field null.
                this.columnReportGroupID = base.Columns["ReportGroupID"];
                this.columnName = base.Columns["Name"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Neither column has a default value or a non-null rule, so a cell that was never
                // set reads as DBNull. MappingType.Element writes each value as a child element
                // when the data is written as XML.
                this.columnReportGroupID = new global::System.Data.DataColumn("ReportGroupID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnReportGroupID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // The base table builds its rows through this method, so NewRow yields a
                // ReportGroupRow bound to this table.
                return new ReportGroupRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Gives the base table the typed row class, which it uses when it creates arrays
                // of rows.
                return typeof(ReportGroupRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class ReportGroupRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cached when the row is built so each accessor can reach the typed
            /// column fields.
            /// </summary>
            private ReportGroupDataTable tableReportGroup;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ReportGroupRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // The builder comes from the table's NewRowFromBuilder, so Table is a
                // ReportGroupDataTable here.
                this.tableReportGroup = ((ReportGroupDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int ReportGroupID {
                get {
                    try {
                        // Unboxing DBNull to int throws InvalidCastException, which the catch
                        // turns into a StrongTypingException. For example, a new row whose ID was
                        // never set ends up in the catch, so call IsReportGroupIDNull first when
                        // the value may be missing.
                        return ((int)(this[this.tableReportGroup.ReportGroupIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ReportGroupID\' in table \'ReportGroups\' is DBNull.", e);
                    }
                }
                set {
                    // The DataRow indexer stores the value in the row; an Unchanged row becomes
                    // Modified.
                    this[this.tableReportGroup.ReportGroupIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        // A DBNull Name fails the string cast the same way, so a missing name
                        // never comes back as a null reference.
                        return ((string)(this[this.tableReportGroup.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'ReportGroups\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableReportGroup.NameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsReportGroupIDNull() {
                // True while the cell holds DBNull, which includes a new row whose ID was never
                // assigned.
                return this.IsNull(this.tableReportGroup.ReportGroupIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetReportGroupIDNull() {
                // Convert.DBNull is the DBNull value. Because the property setter takes a
                // non-nullable int, this is the way to clear the ID.
                this[this.tableReportGroup.ReportGroupIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                // Lets callers test Name without triggering the exception thrown by its getter.
                return this.IsNull(this.tableReportGroup.NameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                // After this call IsNameNull returns true and reading Name throws
                // StrongTypingException.
                this[this.tableReportGroup.NameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
