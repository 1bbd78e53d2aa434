// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class CameraAuthenticationsSet : global::System.Data.DataSet {

        /// <summary>
        /// Holds the set's only table. The CameraAuthentication property hands it out, and InitVars
        /// resets it from Tables after a clone so the copy does not share the source's table
        /// object.
        /// </summary>
        private CameraAuthenticationDataTable tableCameraAuthentication;

        /// <summary>
        /// InitClass runs between BeginInit and EndInit, so the set's name and its one table are
        /// set up as a single initialization. The table creates its four columns in its own
        /// constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public CameraAuthenticationsSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached table directly. It holds null if the set has no table named
        /// "CameraAuthentication" when InitVars runs.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public CameraAuthenticationDataTable CameraAuthentication {
            get {
                return this.tableCameraAuthentication;
            }
        }

        /// <summary>
        /// Copies the schema without rows, then calls InitVars so the copy's typed table field is
        /// taken from the copy's Tables collection by name.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            CameraAuthenticationsSet cln = ((CameraAuthenticationsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// The lookup string must equal the table name given in the table constructor. If nothing
        /// matches, the field is null and the column fields are left untouched.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableCameraAuthentication = ((CameraAuthenticationDataTable)(base.Tables["CameraAuthentication"]));
            if ((this.tableCameraAuthentication != null)) {
                this.tableCameraAuthentication.InitVars();
            }
        }

        /// <summary>
        /// Gives the set its name and adds a newly constructed table to Tables.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "CameraAuthenticationsSet";
            this.tableCameraAuthentication = new CameraAuthenticationDataTable();
            base.Tables.Add(this.tableCameraAuthentication);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class CameraAuthenticationDataTable : global::System.Data.TypedTableBase<CameraAuthenticationRow> {
            /// <summary>
            /// Column references filled by InitClass at construction and re-read by name in
            /// InitVars after cloning. The row properties index the row with them.
            /// </summary>
            private global::System.Data.DataColumn columnCameraType;
            private global::System.Data.DataColumn columnUsername;
            private global::System.Data.DataColumn columnPassword;
            private global::System.Data.DataColumn columnURL;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CameraAuthenticationDataTable() {
                // Plain this.TableName works here because this class declares no member named
                // TableName that would hide the inherited property.
                this.TableName = "CameraAuthentication";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CameraTypeColumn {
                get {
                    return this.columnCameraType;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UsernameColumn {
                get {
                    return this.columnUsername;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PasswordColumn {
                get {
                    return this.columnPassword;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn URLColumn {
                get {
                    return this.columnURL;
                }
            }

            /// <summary>
            /// Returns Rows.Count, which keeps counting deleted rows until their changes are
            /// accepted.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Positional access into Rows with a cast to the typed row. Indices outside 0 to
            /// Count-1 throw from the Rows collection.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CameraAuthenticationRow this[int index] {
                get {
                    return ((CameraAuthenticationRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Expects a row obtained from NewCameraAuthenticationRow on this table. Rows.Add
            /// refuses a row that is already part of a table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddCameraAuthenticationRow(CameraAuthenticationRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// The created row is a CameraAuthenticationRow because NewRow goes through
            /// NewRowFromBuilder. It is detached, with every column DBNull, until it is passed to
            /// AddCameraAuthenticationRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CameraAuthenticationRow NewCameraAuthenticationRow() {
                return ((CameraAuthenticationRow)(this.NewRow()));
            }

            /// <summary>
            /// The base Clone instantiates the copy through CreateInstance, so the cast succeeds.
            /// InitVars makes the copy's column fields refer to its own columns rather than the
            /// source's.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                CameraAuthenticationDataTable cln = ((CameraAuthenticationDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Makes copies made by the base class come back as this typed table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new CameraAuthenticationDataTable();
            }

            /// <summary>
            /// Each column is found by its literal name, and a name that is not present leaves the
            /// matching field null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnCameraType = base.Columns["CameraType"];
                this.columnUsername = base.Columns["Username"];
                this.columnPassword = base.Columns["Password"];
                this.columnURL = base.Columns["URL"];
            }

            /// <summary>
            /// Columns are added in this order, giving CameraType ordinal 0, Username 1, Password 2
            /// and URL 3. CameraType is the only non-string column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnCameraType = new global::System.Data.DataColumn("CameraType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCameraType);
                this.columnUsername = new global::System.Data.DataColumn("Username", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUsername);
                this.columnPassword = new global::System.Data.DataColumn("Password", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPassword);
                this.columnURL = new global::System.Data.DataColumn("URL", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnURL);
            }

            /// <summary>
            /// Makes every new row a CameraAuthenticationRow so the typed casts elsewhere in the
            /// table succeed.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new CameraAuthenticationRow(builder);
            }

            /// <summary>
            /// Tells the base table which row class it holds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(CameraAuthenticationRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class CameraAuthenticationRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cached once so each property reaches its column through it.
            /// </summary>
            private CameraAuthenticationDataTable tableCameraAuthentication;

            /// <summary>
            /// Takes the table from the builder-created row and casts it. The table that supplies
            /// the builder is always a CameraAuthenticationDataTable.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CameraAuthenticationRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableCameraAuthentication = ((CameraAuthenticationDataTable)(this.Table));
            }

            /// <summary>
            /// A DBNull value cannot unbox to int, so the InvalidCastException is turned into a
            /// StrongTypingException naming the column. Check IsCameraTypeNull first if the value
            /// may be absent.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CameraType {
                get {
                    try {
                        return ((int)(this[this.tableCameraAuthentication.CameraTypeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CameraType\' in table \'CameraAuthentication\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCameraAuthentication.CameraTypeColumn] = value;
                }
            }

            /// <summary>
            /// A DBNull value fails the cast to string as well, so an unset username throws rather
            /// than returning null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Username {
                get {
                    try {
                        return ((string)(this[this.tableCameraAuthentication.UsernameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Username\' in table \'CameraAuthentication\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCameraAuthentication.UsernameColumn] = value;
                }
            }

            /// <summary>
            /// Reads the column as a string with the same DBNull-to-StrongTypingException
            /// translation as the other properties. The setter stores the given string in the row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Password {
                get {
                    try {
                        return ((string)(this[this.tableCameraAuthentication.PasswordColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Password\' in table \'CameraAuthentication\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCameraAuthentication.PasswordColumn] = value;
                }
            }

            /// <summary>
            /// A freshly created row holds DBNull here, so reading URL before assigning it throws
            /// StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string URL {
                get {
                    try {
                        return ((string)(this[this.tableCameraAuthentication.URLColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'URL\' in table \'CameraAuthentication\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCameraAuthentication.URLColumn] = value;
                }
            }

            /// <summary>
            /// Returns true while the column holds DBNull, which lets callers avoid the getter's
            /// exception.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCameraTypeNull() {
                return this.IsNull(this.tableCameraAuthentication.CameraTypeColumn);
            }

            /// <summary>
            /// Stores Convert.DBNull, so afterwards IsCameraTypeNull returns true and the
            /// CameraType getter throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCameraTypeNull() {
                this[this.tableCameraAuthentication.CameraTypeColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Returns true while the row has no username, as is the case for any newly created
            /// row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUsernameNull() {
                return this.IsNull(this.tableCameraAuthentication.UsernameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUsernameNull() {
                this[this.tableCameraAuthentication.UsernameColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Returns true while the password column holds DBNull, and the Password getter throws
            /// in that state.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsPasswordNull() {
                return this.IsNull(this.tableCameraAuthentication.PasswordColumn);
            }

            /// <summary>
            /// Clears the password to DBNull. The Password getter throws until a string is assigned
            /// again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetPasswordNull() {
                this[this.tableCameraAuthentication.PasswordColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Returns true while no URL is stored for the row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsURLNull() {
                return this.IsNull(this.tableCameraAuthentication.URLColumn);
            }

            /// <summary>
            /// After this call, IsURLNull returns true and reading URL throws StrongTypingException
            /// until a value is set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetURLNull() {
                this[this.tableCameraAuthentication.URLColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
