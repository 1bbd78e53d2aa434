// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class IoBoardInputsSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached typed table; InitClass creates it, InitVars re-reads it from Tables by name, and
        /// the IoBoardInput property returns it directly.
        /// </summary>
        private IoBoardInputDataTable tableIoBoardInput;

        /// <summary>
        /// InitClass adds the single table between BeginInit and EndInit, so init-time work waits
        /// until the table is in place.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public IoBoardInputsSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the field, so it is only right while the field matches the table named
        /// IoBoardInput in Tables, which Clone keeps true through InitVars.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public IoBoardInputDataTable IoBoardInput {
            get {
                return this.tableIoBoardInput;
            }
        }

        /// <summary>
        /// DataSet.Clone copies the schema but no rows; InitVars then re-reads the field from the
        /// clone's Tables so the clone's property returns the table the clone holds.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            IoBoardInputsSet cln = ((IoBoardInputsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// A set with no IoBoardInput table leaves the field null and skips the column refresh; a
        /// table of that name but another class makes the cast throw InvalidCastException.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableIoBoardInput = ((IoBoardInputDataTable)(base.Tables["IoBoardInput"]));
            if ((this.tableIoBoardInput != null)) {
                this.tableIoBoardInput.InitVars();
            }
        }

        /// <summary>
        /// Names the set and adds its only table, which sits at Tables[0].
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "IoBoardInputsSet";
            this.tableIoBoardInput = new IoBoardInputDataTable();
            base.Tables.Add(this.tableIoBoardInput);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class IoBoardInputDataTable : global::System.Data.TypedTableBase<IoBoardInputRow> {
            /// <summary>
            /// Column objects used by the row properties; InitClass creates them and InitVars finds
            /// them again by name after a clone.
            /// </summary>
            private global::System.Data.DataColumn columnInputID;
            private global::System.Data.DataColumn columnName;

            /// <summary>
            /// Names the table, then builds its columns between BeginInit and EndInit.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IoBoardInputDataTable() {
                this.TableName = "IoBoardInput";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Handed to IoBoardInputRow, which indexes values by these DataColumn objects rather
            /// than by name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn InputIDColumn {
                get {
                    return this.columnInputID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }

            /// <summary>
            /// Equals Rows.Count, so rows marked Deleted but not yet accepted are included.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// 0-based position in Rows; every row is an IoBoardInputRow because NewRowFromBuilder
            /// builds them that way.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IoBoardInputRow this[int index] {
                get {
                    return ((IoBoardInputRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// The row should come from NewIoBoardInputRow; ADO.NET rejects one that already
            /// belongs to a table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddIoBoardInputRow(IoBoardInputRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Returns a detached typed row with InputID and Name both DBNull until set; it joins
            /// Rows only once passed to AddIoBoardInputRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IoBoardInputRow NewIoBoardInputRow() {
                return ((IoBoardInputRow)(this.NewRow()));
            }

            /// <summary>
            /// base.Clone makes the new table through CreateInstance and copies columns but no
            /// rows; InitVars rebinds the column fields to the copy.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                IoBoardInputDataTable cln = ((IoBoardInputDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Lets DataTable make copies of the typed class, so the cast in Clone holds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new IoBoardInputDataTable();
            }

            /// <summary>
            /// By-name lookup; a missing column leaves its field null, and the row property that
            /// uses it then throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnInputID = base.Columns["InputID"];
                this.columnName = base.Columns["Name"];
            }

            /// <summary>
            /// Neither column has a key, a unique constraint or AllowDBNull=false, so duplicate
            /// InputIDs and DBNull values are accepted; MappingType.Element writes each as an XML
            /// child element.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnInputID = new global::System.Data.DataColumn("InputID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnInputID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
            }

            /// <summary>
            /// Every new row of this table passes through here, which keeps the IoBoardInputRow
            /// casts in the indexer and NewIoBoardInputRow valid.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new IoBoardInputRow(builder);
            }

            /// <summary>
            /// Has to name the same class NewRowFromBuilder returns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(IoBoardInputRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class IoBoardInputRow : global::System.Data.DataRow {

            /// <summary>
            /// Owning table, cast once so the properties reach the column objects.
            /// </summary>
            private IoBoardInputDataTable tableIoBoardInput;

            /// <summary>
            /// Internal: rows are built only by the table's NewRowFromBuilder, so Table is already
            /// an IoBoardInputDataTable when the cast runs.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IoBoardInputRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableIoBoardInput = ((IoBoardInputDataTable)(this.Table));
            }

            /// <summary>
            /// DBNull fails the int cast and is rethrown as StrongTypingException; check
            /// IsInputIDNull before reading.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int InputID {
                get {
                    try {
                        return ((int)(this[this.tableIoBoardInput.InputIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'InputID\' in table \'IoBoardInput\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIoBoardInput.InputIDColumn] = value;
                }
            }

            /// <summary>
            /// A DBNull Name also throws StrongTypingException rather than returning null; check
            /// IsNameNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        return ((string)(this[this.tableIoBoardInput.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'IoBoardInput\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIoBoardInput.NameColumn] = value;
                }
            }

            /// <summary>
            /// True only when InputID holds DBNull, as in a row fresh from NewIoBoardInputRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsInputIDNull() {
                return this.IsNull(this.tableIoBoardInput.InputIDColumn);
            }

            /// <summary>
            /// After this the InputID getter throws until a value is stored again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetInputIDNull() {
                this[this.tableIoBoardInput.InputIDColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Guard for the Name getter, true when the column holds DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                return this.IsNull(this.tableIoBoardInput.NameColumn);
            }

            /// <summary>
            /// Stores DBNull, so reads of Name throw until it is set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                this[this.tableIoBoardInput.NameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
