// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class CustomDayTypesSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached reference to the one table that InitClass adds; the CustomDayTypes property hands
        /// it out, and InitVars points it at the right table again after a clone.
        /// </summary>
        private CustomDayTypesDataTable tableCustomDayTypes;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public CustomDayTypesSet() {
            // BeginInit and EndInit wrap the schema setup so the DataSet treats it as one
            // initialization; InitClass has to run here, or the table field stays null and every
            // typed member fails.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public CustomDayTypesDataTable CustomDayTypes {
            get {
                return this.tableCustomDayTypes;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // The base clone gives a new instance of this type with the schema and no rows, so
            // InitVars has to look the table up again by name to make the cached field point at
            // the table the clone really holds.
            CustomDayTypesSet cln = ((CustomDayTypesSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // The table is found by the name set in the table's constructor; if no table has that
            // name, the field becomes null and the column rebinding below is skipped.
            this.tableCustomDayTypes = ((CustomDayTypesDataTable)(base.Tables["CustomDayTypes"]));
            if ((this.tableCustomDayTypes != null)) {
                this.tableCustomDayTypes.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // DataSetName is the name of the root element when the set is written to or read from
            // XML.
            this.DataSetName = "CustomDayTypesSet";
            this.tableCustomDayTypes = new CustomDayTypesDataTable();
            base.Tables.Add(this.tableCustomDayTypes);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class CustomDayTypesDataTable : global::System.Data.TypedTableBase<CustomDayTypesRow> {
            /// <summary>
            /// Columns are kept in fields so the row accessors don't look them up by name on each
            /// read; InitClass creates them and InitVars finds them again by name.
            /// </summary>
            private global::System.Data.DataColumn columnCustomDayTypeID;
            private global::System.Data.DataColumn columnDayName;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CustomDayTypesDataTable() {
                // This name has to match the string the DataSet's InitVars looks up, or the set
                // loses track of its table after cloning.
                this.TableName = "CustomDayTypes";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CustomDayTypeIDColumn {
                get {
                    return this.columnCustomDayTypeID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DayNameColumn {
                get {
                    return this.columnDayName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Rows.Count also counts rows that are marked deleted and not yet accepted, so
                    // this can be more than the number of live rows.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CustomDayTypesRow this[int index] {
                get {
                    // An index outside 0 to Count-1 throws IndexOutOfRangeException; the cast
                    // works because NewRowFromBuilder makes each row of this table a
                    // CustomDayTypesRow.
                    return ((CustomDayTypesRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddCustomDayTypesRow(CustomDayTypesRow row) {
                // A row that is already in this table, or that belongs to another table, is
                // rejected by Rows.Add with an exception.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CustomDayTypesRow NewCustomDayTypesRow() {
                // The new row is detached and every column holds DBNull, because InitClass sets no
                // default values; the row is only in the table once AddCustomDayTypesRow is
                // called.
                return ((CustomDayTypesRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // Only the schema is copied, so InitVars must rebind the cached columns to the
                // clone's own columns.
                CustomDayTypesDataTable cln = ((CustomDayTypesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // The base class calls this when it clones or copies the table, so the copy is a
                // typed table and not a plain DataTable.
                return new CustomDayTypesDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // A lookup by a name that is not there returns null, and a row accessor that then
                // uses that column fails.
                this.columnCustomDayTypeID = base.Columns["CustomDayTypeID"];
                this.columnDayName = base.Columns["DayName"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // InitClass sets no AllowDBNull restriction, key or unique constraint, so this
                // table accepts missing or duplicate IDs; MappingType.Element writes each column
                // as a child element in XML.
                this.columnCustomDayTypeID = new global::System.Data.DataColumn("CustomDayTypeID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustomDayTypeID);
                this.columnDayName = new global::System.Data.DataColumn("DayName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDayName);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // NewRow and row loading go through this hook, which is what makes each row a
                // CustomDayTypesRow.
                return new CustomDayTypesRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // The base table uses this type when it builds typed row arrays.
                return typeof(CustomDayTypesRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class CustomDayTypesRow : global::System.Data.DataRow {

            private CustomDayTypesDataTable tableCustomDayTypes;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CustomDayTypesRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // The owning table is kept so the properties can reach its cached column fields; a
                // row's table is fixed when the row is built.
                this.tableCustomDayTypes = ((CustomDayTypesDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CustomDayTypeID {
                get {
                    try {
                        // A DBNull value fails the int cast with InvalidCastException, and that is
                        // thrown again as StrongTypingException with the original as inner
                        // exception; for example, a new row read before CustomDayTypeID is set
                        // throws here.
                        return ((int)(this[this.tableCustomDayTypes.CustomDayTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CustomDayTypeID\' in table \'CustomDayTypes\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCustomDayTypes.CustomDayTypeIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string DayName {
                get {
                    try {
                        // Casting DBNull to string also fails, so a missing DayName raises
                        // StrongTypingException and never comes back as null; check IsDayNameNull
                        // first.
                        return ((string)(this[this.tableCustomDayTypes.DayNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DayName\' in table \'CustomDayTypes\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCustomDayTypes.DayNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCustomDayTypeIDNull() {
                // IsNull checks the stored value against DBNull, so this is how to test the column
                // before reading the typed property, which would throw.
                return this.IsNull(this.tableCustomDayTypes.CustomDayTypeIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCustomDayTypeIDNull() {
                // Convert.DBNull is DBNull.Value; this is the only way to clear the column,
                // because the int property cannot hold null.
                this[this.tableCustomDayTypes.CustomDayTypeIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDayNameNull() {
                // Test this before reading DayName to avoid the StrongTypingException its getter
                // throws on DBNull.
                return this.IsNull(this.tableCustomDayTypes.DayNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDayNameNull() {
                // This stores DBNull, so afterwards IsDayNameNull returns true and the DayName
                // getter throws.
                this[this.tableCustomDayTypes.DayNameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
