// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class CustomDaysSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached reference to the single table that InitClass creates; the table is named
        /// "CustomDaysSet", the same string as the DataSetName, and both the table constructor and
        /// InitVars depend on that name.
        /// </summary>
        private CustomDaysDataTable tableCustomDays;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public CustomDaysSet() {
            // BeginInit and EndInit wrap the schema setup; InitClass has to run here, or the
            // CustomDays property returns null.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public CustomDaysDataTable CustomDays {
            get {
                // This returns the cached field, which after a clone is only right because Clone
                // calls InitVars.
                return this.tableCustomDays;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // The base clone copies the schema and no rows into a new instance of this type;
            // InitVars then points the cached table and column fields at the clone's own objects.
            CustomDaysSet cln = ((CustomDaysSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // The lookup uses "CustomDaysSet", the TableName the table constructor assigns, and
            // not "CustomDays"; if only one of the two strings changes, the lookup returns null,
            // the field becomes null and the CustomDays property returns null after a clone.
            this.tableCustomDays = ((CustomDaysDataTable)(base.Tables["CustomDaysSet"]));
            if ((this.tableCustomDays != null)) {
                this.tableCustomDays.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // DataSetName is the root element name in XML, so the set and its table share the same
            // name in written XML.
            this.DataSetName = "CustomDaysSet";
            this.tableCustomDays = new CustomDaysDataTable();
            base.Tables.Add(this.tableCustomDays);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class CustomDaysDataTable : global::System.Data.TypedTableBase<CustomDaysRow> {
            /// <summary>
            /// The seven column fields are cached so the row properties don't look each column up
            /// by name; InitClass fills them and InitVars finds them again after cloning.
            /// </summary>
            private global::System.Data.DataColumn columnHolidayID;
            private global::System.Data.DataColumn columnDate;
            private global::System.Data.DataColumn columnReference;
            private global::System.Data.DataColumn columnCustomDayTypeID;
            private global::System.Data.DataColumn columnRepeated;
            private global::System.Data.DataColumn columnSentToACU;
            private global::System.Data.DataColumn columnCustomDayTypeName;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CustomDaysDataTable() {
                // Has to equal the name the DataSet's InitVars looks up.
                this.TableName = "CustomDaysSet";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn HolidayIDColumn {
                get {
                    return this.columnHolidayID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DateColumn {
                get {
                    return this.columnDate;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ReferenceColumn {
                get {
                    return this.columnReference;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CustomDayTypeIDColumn {
                get {
                    return this.columnCustomDayTypeID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn RepeatedColumn {
                get {
                    return this.columnRepeated;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SentToACUColumn {
                get {
                    return this.columnSentToACU;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CustomDayTypeNameColumn {
                get {
                    return this.columnCustomDayTypeName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Rows.Count also counts rows that are marked deleted and not yet accepted.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CustomDaysRow this[int index] {
                get {
                    // An index outside 0 to Count-1 throws IndexOutOfRangeException; the cast
                    // holds because NewRowFromBuilder makes each row a CustomDaysRow.
                    return ((CustomDaysRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddCustomDaysRow(CustomDaysRow row) {
                // Rows.Add throws if the row already belongs to this table or to another one.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CustomDaysRow NewCustomDaysRow() {
                // The new row is detached and all seven columns start as DBNull; for example,
                // reading Repeated or SentToACU on it before setting them throws
                // StrongTypingException, and the row only joins the table through
                // AddCustomDaysRow.
                return ((CustomDaysRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // Only the schema is copied; InitVars rebinds all seven cached columns to the
                // clone's columns.
                CustomDaysDataTable cln = ((CustomDaysDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // The base class calls this when it clones or copies the table, so the copy stays
                // a typed table.
                return new CustomDaysDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Each lookup is by name and returns null if the column is missing; the accessor
                // that uses that column then fails.
                this.columnHolidayID = base.Columns["HolidayID"];
                this.columnDate = base.Columns["Date"];
                this.columnReference = base.Columns["Reference"];
                this.columnCustomDayTypeID = base.Columns["CustomDayTypeID"];
                this.columnRepeated = base.Columns["Repeated"];
                this.columnSentToACU = base.Columns["SentToACU"];
                this.columnCustomDayTypeName = base.Columns["CustomDayTypeName"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // InitClass sets no AllowDBNull restriction, default value, key or unique
                // constraint, so HolidayID values may be missing or repeated.
                this.columnHolidayID = new global::System.Data.DataColumn("HolidayID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHolidayID);
                // Date is stored as the DateTime it is given, time part and Kind included; nothing
                // here cuts it down to a date.
                this.columnDate = new global::System.Data.DataColumn("Date", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate);
                this.columnReference = new global::System.Data.DataColumn("Reference", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnReference);
                // CustomDayTypeID is a plain int column; no DataRelation or constraint here ties
                // it to the CustomDayTypes table in the other set.
                this.columnCustomDayTypeID = new global::System.Data.DataColumn("CustomDayTypeID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustomDayTypeID);
                // Repeated and SentToACU are bool columns whose default is DBNull, so each has
                // three states: true, false and unset, and the unset state can only be tested with
                // IsRepeatedNull or IsSentToACUNull.
                this.columnRepeated = new global::System.Data.DataColumn("Repeated", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRepeated);
                this.columnSentToACU = new global::System.Data.DataColumn("SentToACU", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSentToACU);
                // CustomDayTypeName is a separate string column with no expression or relation
                // linking it to CustomDayTypeID, so whatever fills the row has to keep the two in
                // step.
                this.columnCustomDayTypeName = new global::System.Data.DataColumn("CustomDayTypeName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCustomDayTypeName);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // NewRow and row loading go through this hook, so every row in the table is a
                // CustomDaysRow.
                return new CustomDaysRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // The base table uses this type when it builds typed row arrays.
                return typeof(CustomDaysRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class CustomDaysRow : global::System.Data.DataRow {

            private CustomDaysDataTable tableCustomDays;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CustomDaysRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // The owning table is kept so each property can reach its cached column; the row's
                // table is fixed when the row is built.
                this.tableCustomDays = ((CustomDaysDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int HolidayID {
                get {
                    try {
                        // A DBNull value fails the int cast with InvalidCastException, which is
                        // thrown again as StrongTypingException with the original as inner
                        // exception; call IsHolidayIDNull first when the column may be unset.
                        return ((int)(this[this.tableCustomDays.HolidayIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HolidayID\' in table \'CustomDaysSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCustomDays.HolidayIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime Date {
                get {
                    try {
                        // Unboxing DBNull as DateTime fails the same way, so an unset Date never
                        // comes back as DateTime.MinValue; it throws instead.
                        return ((global::System.DateTime)(this[this.tableCustomDays.DateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Date\' in table \'CustomDaysSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCustomDays.DateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Reference {
                get {
                    try {
                        // Casting DBNull to string throws InvalidCastException, so an unset
                        // Reference raises StrongTypingException and is not returned as null.
                        return ((string)(this[this.tableCustomDays.ReferenceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Reference\' in table \'CustomDaysSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCustomDays.ReferenceColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CustomDayTypeID {
                get {
                    try {
                        // Reading this on a row whose CustomDayTypeID was never set throws
                        // StrongTypingException, not 0.
                        return ((int)(this[this.tableCustomDays.CustomDayTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CustomDayTypeID\' in table \'CustomDaysSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCustomDays.CustomDayTypeIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Repeated {
                get {
                    try {
                        // An unset Repeated throws here and does not read as false; for example, a
                        // row built with only Date and Reference set throws on this getter.
                        return ((bool)(this[this.tableCustomDays.RepeatedColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Repeated\' in table \'CustomDaysSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCustomDays.RepeatedColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool SentToACU {
                get {
                    try {
                        // Same as Repeated: DBNull causes a StrongTypingException, so test
                        // IsSentToACUNull before relying on the flag.
                        return ((bool)(this[this.tableCustomDays.SentToACUColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SentToACU\' in table \'CustomDaysSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCustomDays.SentToACUColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string CustomDayTypeName {
                get {
                    try {
                        // An unset name throws here instead of returning null or an empty string.
                        return ((string)(this[this.tableCustomDays.CustomDayTypeNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CustomDayTypeName\' in table \'CustomDaysSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCustomDays.CustomDayTypeNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHolidayIDNull() {
                // IsNull checks the stored value against DBNull; this is the check to use before
                // reading HolidayID.
                return this.IsNull(this.tableCustomDays.HolidayIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHolidayIDNull() {
                // Convert.DBNull is DBNull.Value; the int property cannot hold null, so this is
                // how to clear the column.
                this[this.tableCustomDays.HolidayIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDateNull() {
                return this.IsNull(this.tableCustomDays.DateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDateNull() {
                // Afterwards IsDateNull returns true and the Date getter throws.
                this[this.tableCustomDays.DateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsReferenceNull() {
                // Test this before reading Reference to avoid the getter's StrongTypingException.
                return this.IsNull(this.tableCustomDays.ReferenceColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetReferenceNull() {
                // Stores DBNull rather than null, so the Reference getter throws after this call.
                this[this.tableCustomDays.ReferenceColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCustomDayTypeIDNull() {
                // Test this before reading CustomDayTypeID, whose getter throws on DBNull.
                return this.IsNull(this.tableCustomDays.CustomDayTypeIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCustomDayTypeIDNull() {
                this[this.tableCustomDays.CustomDayTypeIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsRepeatedNull() {
                // Returns true for the unset third state that the bool property cannot show.
                return this.IsNull(this.tableCustomDays.RepeatedColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetRepeatedNull() {
                // Puts Repeated back in its unset state, so its getter throws until a value is set
                // again.
                this[this.tableCustomDays.RepeatedColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSentToACUNull() {
                // Returns true when SentToACU has never been set or was cleared with
                // SetSentToACUNull.
                return this.IsNull(this.tableCustomDays.SentToACUColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSentToACUNull() {
                // Clears SentToACU to DBNull, so the next read of the property throws until true
                // or false is set.
                this[this.tableCustomDays.SentToACUColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCustomDayTypeNameNull() {
                // Test this before reading CustomDayTypeName, whose getter throws on DBNull.
                return this.IsNull(this.tableCustomDays.CustomDayTypeNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCustomDayTypeNameNull() {
                // Clears only the name column and leaves CustomDayTypeID as it is.
                this[this.tableCustomDays.CustomDayTypeNameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
