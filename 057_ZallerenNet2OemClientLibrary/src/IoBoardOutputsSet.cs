// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class IoBoardOutputsSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached typed table; InitClass creates it, InitVars re-finds it in Tables by name, and
        /// the IoBoardOutput property hands it out without a lookup.
        /// </summary>
        private IoBoardOutputDataTable tableIoBoardOutput;

        /// <summary>
        /// The single table is added between BeginInit and EndInit, so init-time work waits until
        /// it is present.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public IoBoardOutputsSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the field directly; it stays matched to the table named IoBoardOutput because
        /// InitClass sets it and Clone calls InitVars.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public IoBoardOutputDataTable IoBoardOutput {
            get {
                return this.tableIoBoardOutput;
            }
        }

        /// <summary>
        /// DataSet.Clone copies the schema without rows; InitVars then re-reads the field from the
        /// clone's own Tables so the clone's property returns its own table.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            IoBoardOutputsSet cln = ((IoBoardOutputsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// If the set has no IoBoardOutput table the field becomes null and the column refresh is
        /// skipped; a same-named table of another class makes the cast throw InvalidCastException.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableIoBoardOutput = ((IoBoardOutputDataTable)(base.Tables["IoBoardOutput"]));
            if ((this.tableIoBoardOutput != null)) {
                this.tableIoBoardOutput.InitVars();
            }
        }

        /// <summary>
        /// Names the set and adds its only table at Tables[0].
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "IoBoardOutputsSet";
            this.tableIoBoardOutput = new IoBoardOutputDataTable();
            base.Tables.Add(this.tableIoBoardOutput);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class IoBoardOutputDataTable : global::System.Data.TypedTableBase<IoBoardOutputRow> {
            /// <summary>
            /// Column objects that IoBoardOutputRow indexes by; created in InitClass and found
            /// again by name in InitVars.
            /// </summary>
            private global::System.Data.DataColumn columnOutputID;
            private global::System.Data.DataColumn columnName;

            /// <summary>
            /// Names the table, then adds its columns between BeginInit and EndInit.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IoBoardOutputDataTable() {
                this.TableName = "IoBoardOutput";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Lets the row class read OutputID by DataColumn rather than by name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn OutputIDColumn {
                get {
                    return this.columnOutputID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }

            /// <summary>
            /// Equals Rows.Count, which still includes rows marked Deleted but not yet accepted.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// 0-based position in Rows; the cast is valid because NewRowFromBuilder builds every
            /// row as an IoBoardOutputRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IoBoardOutputRow this[int index] {
                get {
                    return ((IoBoardOutputRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Expects a row from NewIoBoardOutputRow; ADO.NET refuses a row already belonging to a
            /// table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddIoBoardOutputRow(IoBoardOutputRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Gives a detached typed row with OutputID and Name both DBNull; it is not in Rows
            /// until AddIoBoardOutputRow is called.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IoBoardOutputRow NewIoBoardOutputRow() {
                return ((IoBoardOutputRow)(this.NewRow()));
            }

            /// <summary>
            /// base.Clone copies the columns, not the rows, into a table made by CreateInstance;
            /// InitVars rebinds the column fields to the copy.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                IoBoardOutputDataTable cln = ((IoBoardOutputDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Makes DataTable produce copies of the typed class, so the cast in Clone succeeds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new IoBoardOutputDataTable();
            }

            /// <summary>
            /// Finds columns by name; a missing column leaves its field null and the row property
            /// using it then throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnOutputID = base.Columns["OutputID"];
                this.columnName = base.Columns["Name"];
            }

            /// <summary>
            /// No key, unique constraint or AllowDBNull=false is set, so repeated OutputIDs and
            /// DBNull values are accepted; MappingType.Element writes each column as an XML child
            /// element.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnOutputID = new global::System.Data.DataColumn("OutputID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOutputID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
            }

            /// <summary>
            /// DataTable creates every row of this table here, which keeps the IoBoardOutputRow
            /// casts in the indexer and NewIoBoardOutputRow valid.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new IoBoardOutputRow(builder);
            }

            /// <summary>
            /// Has to report the same class NewRowFromBuilder returns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(IoBoardOutputRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class IoBoardOutputRow : global::System.Data.DataRow {

            /// <summary>
            /// Owning table, cast once in the constructor for column access.
            /// </summary>
            private IoBoardOutputDataTable tableIoBoardOutput;

            /// <summary>
            /// Internal: only the table's NewRowFromBuilder creates these rows, so Table is already
            /// an IoBoardOutputDataTable.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IoBoardOutputRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableIoBoardOutput = ((IoBoardOutputDataTable)(this.Table));
            }

            /// <summary>
            /// A DBNull OutputID fails the int cast and is rethrown as StrongTypingException; call
            /// IsOutputIDNull before reading.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int OutputID {
                get {
                    try {
                        return ((int)(this[this.tableIoBoardOutput.OutputIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OutputID\' in table \'IoBoardOutput\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIoBoardOutput.OutputIDColumn] = value;
                }
            }

            /// <summary>
            /// DBNull fails the string cast as well, so this throws StrongTypingException rather
            /// than returning null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        return ((string)(this[this.tableIoBoardOutput.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'IoBoardOutput\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIoBoardOutput.NameColumn] = value;
                }
            }

            /// <summary>
            /// True only while OutputID holds DBNull, as in a new row from NewIoBoardOutputRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOutputIDNull() {
                return this.IsNull(this.tableIoBoardOutput.OutputIDColumn);
            }

            /// <summary>
            /// After this the OutputID getter throws until a value is set again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOutputIDNull() {
                this[this.tableIoBoardOutput.OutputIDColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Guard for the Name getter, true when the column holds DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                return this.IsNull(this.tableIoBoardOutput.NameColumn);
            }

            /// <summary>
            /// Stores DBNull, so reads of Name throw until it is assigned.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                this[this.tableIoBoardOutput.NameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
