// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class CamerasSet : global::System.Data.DataSet {

        /// <summary>
        /// Typed handle on the set's only table. The constructor sets it, and InitVars resets it to
        /// the DataTable the set actually holds in Tables.
        /// </summary>
        private CameraDataTable tableCamera;

        /// <summary>
        /// Builds the schema between BeginInit and EndInit, so adding the table counts as one
        /// initialization step. A new set holds one empty Camera table.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public CamerasSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field instead of looking the table up in Tables each time. It is only
        /// correct because Clone runs InitVars on every copy.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public CameraDataTable Camera {
            get {
                return this.tableCamera;
            }
        }

        /// <summary>
        /// base.Clone copies the schema but no rows into a new CamerasSet. InitVars then points the
        /// copy's field at the copy's own table, not at a table the constructor made.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            CamerasSet cln = ((CamerasSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Finds the table by the string "Camera", the name its constructor sets. If no table has
        /// that name, the field stays null, Camera returns null and no column fields are bound.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableCamera = ((CameraDataTable)(base.Tables["Camera"]));
            if ((this.tableCamera != null)) {
                // Rebinds the column fields as well, because CameraRow accessors read their
                // columns through the table's cached fields.
                this.tableCamera.InitVars();
            }
        }

        /// <summary>
        /// Runs once from the constructor. Adding the table to Tables here is what lets base Clone
        /// and XML serialization see it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "CamerasSet";
            this.tableCamera = new CameraDataTable();
            base.Tables.Add(this.tableCamera);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class CameraDataTable : global::System.Data.TypedTableBase<CameraRow> {
            /// <summary>
            /// Cached column references that every CameraRow accessor reads. InitClass creates
            /// them, and InitVars finds them again by column name after Clone.
            /// </summary>
            private global::System.Data.DataColumn columnID;
            private global::System.Data.DataColumn columnCameraName;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CameraDataTable() {
                // This name must stay "Camera", because CamerasSet.InitVars finds the table by
                // this exact string.
                this.TableName = "Camera";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn IDColumn {
                get {
                    return this.columnID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CameraNameColumn {
                get {
                    return this.columnCameraName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Same as Rows.Count, so 0 for an empty table.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CameraRow this[int index] {
                get {
                    // The cast succeeds because NewRowFromBuilder makes every row of this table a
                    // CameraRow. Any index outside 0 to Count-1 makes Rows throw.
                    return ((CameraRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddCameraRow(CameraRow row) {
                // The row should come from NewCameraRow on this same table. Rows.Add rejects a row
                // that belongs to another table or has already been added.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CameraRow NewCameraRow() {
                // NewRow calls NewRowFromBuilder, so the cast yields a CameraRow. The row stays
                // detached until AddCameraRow, and both cells start as DBNull because no default
                // values are set.
                return ((CameraRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // The base Clone builds the copy through CreateInstance and copies the columns.
                // InitVars must then run on the copy so its column fields point at its own
                // columns.
                CameraDataTable cln = ((CameraDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // Lets base Clone and Copy produce a CameraDataTable rather than a plain
                // DataTable.
                return new CameraDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // The names must match those used in InitClass. A name with no matching column
                // gives null, which the row accessors would then fail on.
                this.columnID = base.Columns["ID"];
                this.columnCameraName = base.Columns["CameraName"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // The order of creation sets the column indexes: ID is 0 and CameraName is 1.
                // MappingType.Element writes each value as a child element in XML.
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                this.columnCameraName = new global::System.Data.DataColumn("CameraName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCameraName);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // DataTable calls this for each new row, so every row of this table is a CameraRow
                // carrying the typed accessors.
                return new CameraRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Reports the same row type that NewRowFromBuilder creates.
                return typeof(CameraRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class CameraRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table is cached once, in the constructor. A row never moves to another
            /// table, so this cast result stays valid.
            /// </summary>
            private CameraDataTable tableCamera;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CameraRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableCamera = ((CameraDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int ID {
                get {
                    try {
                        // The column is typed int, so the cell holds either an int or DBNull. Only
                        // DBNull fails the cast, which is why the message always names DBNull.
                        // Call IsIDNull first to avoid the exception.
                        return ((int)(this[this.tableCamera.IDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ID\' in table \'Camera\' is DBNull.", e);
                    }
                }
                set {
                    // The DataRow indexer checks the value against the column type. It works on a
                    // detached row too, before AddCameraRow.
                    this[this.tableCamera.IDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string CameraName {
                get {
                    try {
                        // Casting DBNull to string also throws, so an unset name raises
                        // StrongTypingException here instead of returning null.
                        return ((string)(this[this.tableCamera.CameraNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CameraName\' in table \'Camera\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCamera.CameraNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsIDNull() {
                // True while the cell holds DBNull, as it does on every new row.
                return this.IsNull(this.tableCamera.IDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetIDNull() {
                // Convert.DBNull is DBNull.Value, so IsIDNull returns true afterwards and the ID
                // getter throws.
                this[this.tableCamera.IDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCameraNameNull() {
                // Use this as the guard before reading CameraName. A new row returns true until a
                // name is set.
                return this.IsNull(this.tableCamera.CameraNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCameraNameNull() {
                // Clears the name back to DBNull. Afterwards IsCameraNameNull returns true and the
                // CameraName getter throws.
                this[this.tableCamera.CameraNameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
