// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class CardTypesSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached table reference, returned by CardType. InitVars looks it up again by name
        /// whenever the set is cloned.
        /// </summary>
        private CardTypeDataTable tableCardType;

        /// <summary>
        /// Schema creation is wrapped in BeginInit and EndInit, so the set adds its one table as a
        /// single initialization. A new set holds an empty table.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public CardTypesSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the field directly. For a copy this depends on Clone having run InitVars.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public CardTypeDataTable CardType {
            get {
                return this.tableCardType;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone gives a new CardTypesSet with the same schema and no rows. InitVars then
            // points the copy's field at the table the copy really holds.
            CardTypesSet cln = ((CardTypesSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // The table's name is "CardTypeID", the same string as its key column and not the
            // property name CardType. A lookup by "CardType" would return null.
            this.tableCardType = ((CardTypeDataTable)(base.Tables["CardTypeID"]));
            if ((this.tableCardType != null)) {
                // Rebinds the column fields that CardTypeRow reads, so a cloned set's rows use
                // their own columns.
                this.tableCardType.InitVars();
            }
        }

        /// <summary>
        /// Runs once from the constructor. Putting the table into Tables is what makes it visible
        /// to base Clone and to XML reading and writing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "CardTypesSet";
            this.tableCardType = new CardTypeDataTable();
            base.Tables.Add(this.tableCardType);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class CardTypeDataTable : global::System.Data.TypedTableBase<CardTypeRow> {
            /// <summary>
            /// Column references used by every CardTypeRow accessor. They are set in InitClass and
            /// looked up again by name in InitVars.
            /// </summary>
            private global::System.Data.DataColumn columnCardTypeID;
            private global::System.Data.DataColumn columnName;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CardTypeDataTable() {
                // The table and its first column share the name "CardTypeID".
                // CardTypesSet.InitVars and the row error messages rely on this table name.
                this.TableName = "CardTypeID";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CardTypeIDColumn {
                get {
                    // Cached column, valid once InitClass or InitVars has run.
                    return this.columnCardTypeID;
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
                    // Same as Rows.Count, 0 for an empty table.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CardTypeRow this[int index] {
                get {
                    // Every row comes from NewRowFromBuilder, so the cast holds. An index outside
                    // 0 to Count-1 throws from Rows.
                    return ((CardTypeRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddCardTypeRow(CardTypeRow row) {
                // The row must come from NewCardTypeRow on this table. Rows.Add throws for a row
                // that is already in a table or belongs to another one.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CardTypeRow NewCardTypeRow() {
                // Returns a detached CardTypeRow whose CardTypeID and Name are DBNull until set.
                // It joins the table only through AddCardTypeRow.
                return ((CardTypeRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // The base Clone creates the copy with CreateInstance and copies its columns.
                // InitVars then repoints the column fields so the copy does not use this table's
                // columns.
                CardTypeDataTable cln = ((CardTypeDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // Ensures a clone or copy is a CardTypeDataTable, so the cast in Clone succeeds.
                return new CardTypeDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Both lookups use the column names from InitClass. A missing column would give
                // null and break the row accessors.
                this.columnCardTypeID = base.Columns["CardTypeID"];
                this.columnName = base.Columns["Name"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // CardTypeID becomes column 0 and Name column 1. With MappingType.Element, each is
                // written as a child element in XML.
                this.columnCardTypeID = new global::System.Data.DataColumn("CardTypeID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCardTypeID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // Called by the base table for each new row, so every row here is a CardTypeRow.
                return new CardTypeRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Matches the type that NewRowFromBuilder returns.
                return typeof(CardTypeRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class CardTypeRow : global::System.Data.DataRow {

            /// <summary>
            /// Owning table cached once. The row stays bound to the table that built it, so the
            /// reference does not go stale.
            /// </summary>
            private CardTypeDataTable tableCardType;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CardTypeRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableCardType = ((CardTypeDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CardTypeID {
                get {
                    try {
                        // The int column holds either an int or DBNull. DBNull is the only value
                        // that makes the cast throw, and that is reported as
                        // StrongTypingException.
                        return ((int)(this[this.tableCardType.CardTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CardTypeID\' in table \'CardTypeID\' is DBNull.", e);
                    }
                }
                set {
                    // The DataRow indexer enforces the int column type. This can be set on a
                    // detached row before AddCardTypeRow.
                    this[this.tableCardType.CardTypeIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        // An unset Name is DBNull, so the string cast throws rather than returning
                        // null. Guard with IsNameNull.
                        return ((string)(this[this.tableCardType.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'CardTypeID\' is DBNull.", e);
                    }
                }
                set {
                    // Goes through the DataRow indexer, which raises the table's change events.
                    this[this.tableCardType.NameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCardTypeIDNull() {
                // True for a new row until CardTypeID is assigned.
                return this.IsNull(this.tableCardType.CardTypeIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCardTypeIDNull() {
                // Convert.DBNull is DBNull.Value. The CardTypeID getter throws after this call
                // until a value is set again.
                this[this.tableCardType.CardTypeIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                // Guard for the Name getter. It returns true while the cell holds DBNull.
                return this.IsNull(this.tableCardType.NameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                // Returns Name to the DBNull state that every new row starts in.
                this[this.tableCardType.NameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
