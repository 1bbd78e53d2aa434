// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class OperatorSet : global::System.Data.DataSet {

        /// <summary>
        /// The set's only table. InitClass creates it, and InitVars reads it again by name after a
        /// clone. The Operator property returns this field, so it must always point at the table
        /// the set holds.
        /// </summary>
        private OperatorDataTable tableOperator;

        /// <summary>
        /// InitClass runs between BeginInit and EndInit, so the schema is built as one
        /// initialization step. The new set holds one empty table named "Operator".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public OperatorSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field, not a lookup in Tables, so the value is right only while
        /// InitVars keeps the field current.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public OperatorDataTable Operator {
            get {
                return this.tableOperator;
            }
        }

        /// <summary>
        /// Copies the schema without rows. The base Clone builds the new set's tables, so InitVars
        /// must afterwards point the clone's field at the clone's own "Operator" table. Without
        /// that step, the clone's Operator property could return a table the clone does not hold.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            OperatorSet cln = ((OperatorSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Finds the table by the name InitClass gave it. If no table has that name, the field is
        /// left null and no columns are refreshed. If the table is of another type, the cast throws
        /// InvalidCastException.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableOperator = ((OperatorDataTable)(base.Tables["Operator"]));
            if ((this.tableOperator != null)) {
                this.tableOperator.InitVars();
            }
        }

        /// <summary>
        /// Names the set and adds the typed table, whose constructor has already added the UserID,
        /// FirstName and Surname columns.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "OperatorSet";
            this.tableOperator = new OperatorDataTable();
            base.Tables.Add(this.tableOperator);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class OperatorDataTable : global::System.Data.TypedTableBase<OperatorRow> {
            /// <summary>
            /// Filled by InitClass and refreshed by InitVars. The row accessors read and write
            /// through these fields, so they must refer to this table's own columns.
            /// </summary>
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnFirstName;
            private global::System.Data.DataColumn columnSurname;

            /// <summary>
            /// The table is named before InitClass runs, and the name must stay equal to the
            /// "Operator" key used by the set's InitVars.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public OperatorDataTable() {
                this.TableName = "Operator";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// These properties give callers the column objects for indexing rows. They return null
            /// if InitVars found no column with the expected name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FirstNameColumn {
                get {
                    return this.columnFirstName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SurnameColumn {
                get {
                    return this.columnSurname;
                }
            }

            /// <summary>
            /// Includes rows marked deleted that are still in Rows because their deletion has not
            /// been accepted.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// The cast holds because NewRowFromBuilder creates only OperatorRow objects. An index
            /// outside 0 to Count - 1 throws from the Rows collection.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public OperatorRow this[int index] {
                get {
                    return ((OperatorRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Pass a row created by NewOperatorRow on this table. Rows.Add rejects a row that is
            /// already in a table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddOperatorRow(OperatorRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Creates a detached row whose three columns hold DBNull until set. The row enters the
            /// table only through AddOperatorRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public OperatorRow NewOperatorRow() {
                return ((OperatorRow)(this.NewRow()));
            }

            /// <summary>
            /// Copies the schema but no rows. InitVars then reads the column fields again by name,
            /// so the clone's accessors use the clone's columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                OperatorDataTable cln = ((OperatorDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Makes the base class create an OperatorDataTable when it clones this table, so the
            /// cast in Clone succeeds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new OperatorDataTable();
            }

            /// <summary>
            /// Looks up each column by the name InitClass used. A missing name leaves that field
            /// null, and any accessor that relies on it then fails.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnUserID = base.Columns["UserID"];
                this.columnFirstName = base.Columns["FirstName"];
                this.columnSurname = base.Columns["Surname"];
            }

            /// <summary>
            /// Builds an int UserID column and string FirstName and Surname columns. Each is mapped
            /// as an XML element, so XML loaded into the set fills them from child elements with
            /// the same names.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnFirstName = new global::System.Data.DataColumn("FirstName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFirstName);
                this.columnSurname = new global::System.Data.DataColumn("Surname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSurname);
            }

            /// <summary>
            /// Ensures NewRow and row loading produce OperatorRow objects. The casts in the indexer
            /// and in NewOperatorRow rely on this.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new OperatorRow(builder);
            }

            /// <summary>
            /// Reports the same row type that NewRowFromBuilder builds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(OperatorRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class OperatorRow : global::System.Data.DataRow {

            /// <summary>
            /// Cached in the constructor, so each accessor reaches the typed column properties
            /// directly.
            /// </summary>
            private OperatorDataTable tableOperator;

            /// <summary>
            /// The builder binds the row to its table before this body runs, so Table already
            /// refers to the owning OperatorDataTable.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal OperatorRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableOperator = ((OperatorDataTable)(this.Table));
            }

            /// <summary>
            /// If the column holds DBNull, the int cast throws InvalidCastException, which is
            /// thrown again as StrongTypingException. A fresh row from NewOperatorRow throws here
            /// until UserID is set, so test IsUserIDNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UserID {
                get {
                    try {
                        return ((int)(this[this.tableOperator.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'Operator\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOperator.UserIDColumn] = value;
                }
            }

            /// <summary>
            /// Throws StrongTypingException when the column holds DBNull, so call IsFirstNameNull
            /// before reading a name that may be unset.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string FirstName {
                get {
                    try {
                        return ((string)(this[this.tableOperator.FirstNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'FirstName\' in table \'Operator\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOperator.FirstNameColumn] = value;
                }
            }

            /// <summary>
            /// Follows the same rule as FirstName: if Surname holds DBNull the getter throws, so
            /// check IsSurnameNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Surname {
                get {
                    try {
                        return ((string)(this[this.tableOperator.SurnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Surname\' in table \'Operator\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableOperator.SurnameColumn] = value;
                }
            }

            /// <summary>
            /// Returns true when UserID holds DBNull, which is the state in which the UserID getter
            /// throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserIDNull() {
                return this.IsNull(this.tableOperator.UserIDColumn);
            }

            /// <summary>
            /// Stores DBNull. After this, IsUserIDNull returns true and reading UserID throws until
            /// a value is assigned.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserIDNull() {
                this[this.tableOperator.UserIDColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Returns true when FirstName holds DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFirstNameNull() {
                return this.IsNull(this.tableOperator.FirstNameColumn);
            }

            /// <summary>
            /// Clears FirstName to DBNull, so its getter throws until a value is set again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFirstNameNull() {
                this[this.tableOperator.FirstNameColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Returns true when Surname holds DBNull. Test this before reading Surname.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSurnameNull() {
                return this.IsNull(this.tableOperator.SurnameColumn);
            }

            /// <summary>
            /// Clears Surname to DBNull. IsSurnameNull then returns true.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSurnameNull() {
                this[this.tableOperator.SurnameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
