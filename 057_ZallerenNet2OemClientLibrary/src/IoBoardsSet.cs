// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class IoBoardsSet : global::System.Data.DataSet {

        /// <summary>
        /// The set's only table. InitClass creates it, and InitVars reads it again by name after a
        /// clone. Callers reach it through the IoBoard property, so the field must always point at
        /// the table the set actually holds.
        /// </summary>
        private IoBoardDataTable tableIoBoard;

        /// <summary>
        /// BeginInit and EndInit bracket InitClass so the schema is built as one initialization
        /// step. Once the constructor returns, the set holds one empty table named "IoBoard" with
        /// its three columns.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public IoBoardsSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field without looking up Tables, so the value is right only while
        /// InitVars keeps the field in step with the set's table.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public IoBoardDataTable IoBoard {
            get {
                return this.tableIoBoard;
            }
        }

        /// <summary>
        /// Copies the schema but no rows. The base Clone builds the new set's tables itself, so
        /// InitVars must run afterwards to point the clone's field at the clone's own "IoBoard"
        /// table. Without that step, the IoBoard property of the clone could return a table the
        /// clone does not hold.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            IoBoardsSet cln = ((IoBoardsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Finds the table by the name InitClass gave it. If no table has that name, the field
        /// becomes null and no columns are refreshed. If the table of that name is not an
        /// IoBoardDataTable, the cast throws InvalidCastException.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableIoBoard = ((IoBoardDataTable)(base.Tables["IoBoard"]));
            if ((this.tableIoBoard != null)) {
                this.tableIoBoard.InitVars();
            }
        }

        /// <summary>
        /// Names the set and adds the typed table. The table's own constructor has already added
        /// its columns, so the schema is complete when this returns.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "IoBoardsSet";
            this.tableIoBoard = new IoBoardDataTable();
            base.Tables.Add(this.tableIoBoard);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class IoBoardDataTable : global::System.Data.TypedTableBase<IoBoardRow> {
            /// <summary>
            /// Filled by InitClass and refreshed by InitVars. Every row accessor indexes through
            /// these fields, so they must refer to columns of this very table.
            /// </summary>
            private global::System.Data.DataColumn columnIOBoardID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnMACAddress;

            /// <summary>
            /// The table is named before InitClass runs, and the name must stay equal to the
            /// "IoBoard" key that the set's InitVars looks up.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IoBoardDataTable() {
                this.TableName = "IoBoard";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// The column objects let callers index rows by column. These properties return null
            /// for any column that InitVars could not find by name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn IOBoardIDColumn {
                get {
                    return this.columnIOBoardID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn MACAddressColumn {
                get {
                    return this.columnMACAddress;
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

            /// <summary>
            /// The cast holds because NewRowFromBuilder makes every row of this table an
            /// IoBoardRow. An index outside 0 to Count - 1 makes the Rows collection throw.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IoBoardRow this[int index] {
                get {
                    return ((IoBoardRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// The row should come from NewIoBoardRow on this same table. Rows.Add rejects a row
            /// that already belongs to a table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddIoBoardRow(IoBoardRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Creates a detached row whose columns hold DBNull until they are set. The row joins
            /// the table only when it is passed to AddIoBoardRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IoBoardRow NewIoBoardRow() {
                return ((IoBoardRow)(this.NewRow()));
            }

            /// <summary>
            /// Copies the schema without rows. InitVars then reads the column fields again by name,
            /// so they refer to the clone's own columns and not to this table's.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                IoBoardDataTable cln = ((IoBoardDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Lets the base class build an IoBoardDataTable, not a plain DataTable, when it clones
            /// this table, so the cast in Clone succeeds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new IoBoardDataTable();
            }

            /// <summary>
            /// Looks up each column by the name InitClass used. A missing name leaves that field
            /// null, and any row accessor that uses it then fails.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnIOBoardID = base.Columns["IOBoardID"];
                this.columnName = base.Columns["Name"];
                this.columnMACAddress = base.Columns["MACAddress"];
            }

            /// <summary>
            /// Builds an int IOBoardID column and string Name and MACAddress columns. Each is
            /// mapped as an XML element, so XML loaded into the set fills them from child elements
            /// with these names.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnIOBoardID = new global::System.Data.DataColumn("IOBoardID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIOBoardID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnMACAddress = new global::System.Data.DataColumn("MACAddress", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMACAddress);
            }

            /// <summary>
            /// Makes NewRow, and so NewIoBoardRow and any loading of rows, produce IoBoardRow
            /// objects. The casts in the indexer and in NewIoBoardRow depend on this.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new IoBoardRow(builder);
            }

            /// <summary>
            /// Reports the same row type that NewRowFromBuilder creates.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(IoBoardRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class IoBoardRow : global::System.Data.DataRow {

            /// <summary>
            /// Cached once in the constructor, so each accessor reaches the typed column properties
            /// without casting Table again.
            /// </summary>
            private IoBoardDataTable tableIoBoard;

            /// <summary>
            /// The builder ties the row to its table before this body runs, so Table already refers
            /// to the owning IoBoardDataTable.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IoBoardRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableIoBoard = ((IoBoardDataTable)(this.Table));
            }

            /// <summary>
            /// If the column holds DBNull, the int cast throws InvalidCastException, which is
            /// thrown again as StrongTypingException. On a fresh row from NewIoBoardRow, for
            /// example, reading this before setting it throws, so check IsIOBoardIDNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int IOBoardID {
                get {
                    try {
                        return ((int)(this[this.tableIoBoard.IOBoardIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'IOBoardID\' in table \'IoBoard\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIoBoard.IOBoardIDColumn] = value;
                }
            }

            /// <summary>
            /// Reading a DBNull value throws StrongTypingException in the same way, so call
            /// IsNameNull first when the name may be unset.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        return ((string)(this[this.tableIoBoard.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'IoBoard\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIoBoard.NameColumn] = value;
                }
            }

            /// <summary>
            /// Follows the same rule: if the column holds DBNull, the getter throws, so test
            /// IsMACAddressNull before reading.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string MACAddress {
                get {
                    try {
                        return ((string)(this[this.tableIoBoard.MACAddressColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MACAddress\' in table \'IoBoard\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIoBoard.MACAddressColumn] = value;
                }
            }

            /// <summary>
            /// Returns true when the column holds DBNull, which is the state in which the IOBoardID
            /// getter throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsIOBoardIDNull() {
                return this.IsNull(this.tableIoBoard.IOBoardIDColumn);
            }

            /// <summary>
            /// Stores DBNull. After this, IsIOBoardIDNull returns true and reading IOBoardID
            /// throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetIOBoardIDNull() {
                this[this.tableIoBoard.IOBoardIDColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Returns true when Name holds DBNull. Test this before reading Name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                return this.IsNull(this.tableIoBoard.NameColumn);
            }

            /// <summary>
            /// Clears Name to DBNull, so the Name getter throws until a value is set again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                this[this.tableIoBoard.NameColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Returns true when MACAddress holds DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMACAddressNull() {
                return this.IsNull(this.tableIoBoard.MACAddressColumn);
            }

            /// <summary>
            /// Clears MACAddress to DBNull. IsMACAddressNull then returns true.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMACAddressNull() {
                this[this.tableIoBoard.MACAddressColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
