// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class CardTemplateSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached reference to the set's only table. It is reset by InitVars, so it always points
        /// at the DataTable this instance actually holds.
        /// </summary>
        private CardTemplatesDataTable tableCardTemplates;

        /// <summary>
        /// Schema setup sits between BeginInit and EndInit, so adding the table is one
        /// initialization step. The new set holds one CardTemplates table with no rows.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public CardTemplateSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field directly, with no lookup by name. This holds on copies only
        /// because Clone calls InitVars on them.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public CardTemplatesDataTable CardTemplates {
            get {
                return this.tableCardTemplates;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone copies tables and columns but no rows into a new CardTemplateSet. Without
            // the next call, the copy's field could point at a table other than the one in its
            // Tables.
            CardTemplateSet cln = ((CardTemplateSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // Finds the table by the string "CardTemplates", the name set in
            // CardTemplatesDataTable's constructor. If that name is missing, the field and the
            // CardTemplates property are null and column binding is skipped.
            this.tableCardTemplates = ((CardTemplatesDataTable)(base.Tables["CardTemplates"]));
            if ((this.tableCardTemplates != null)) {
                // Also refreshes the column fields, which CardTemplatesRow accessors read on every
                // get and set.
                this.tableCardTemplates.InitVars();
            }
        }

        /// <summary>
        /// Called only by the constructor. The table must be in Tables for base Clone and XML
        /// reading and writing to include it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "CardTemplateSet";
            this.tableCardTemplates = new CardTemplatesDataTable();
            base.Tables.Add(this.tableCardTemplates);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class CardTemplatesDataTable : global::System.Data.TypedTableBase<CardTemplatesRow> {
            /// <summary>
            /// Column references shared by every row of this table. InitClass creates them, and
            /// InitVars replaces them with the same-named columns of a cloned table.
            /// </summary>
            private global::System.Data.DataColumn columnCardId;
            private global::System.Data.DataColumn columnTemplateName;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CardTemplatesDataTable() {
                // CardTemplateSet.InitVars finds this table by exactly this name, so the two
                // strings must stay equal.
                this.TableName = "CardTemplates";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CardIdColumn {
                get {
                    // Returns the cached field, so it is valid only after InitClass or InitVars
                    // has run.
                    return this.columnCardId;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TemplateNameColumn {
                get {
                    return this.columnTemplateName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Same as Rows.Count, 0 when the table is empty.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CardTemplatesRow this[int index] {
                get {
                    // Rows are all built by NewRowFromBuilder, so the cast cannot fail. An index
                    // of Count or more, or below 0, throws from Rows.
                    return ((CardTemplatesRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddCardTemplatesRow(CardTemplatesRow row) {
                // Pass a row created by NewCardTemplatesRow on this table. Rows.Add throws for a
                // row already added or owned by another table.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CardTemplatesRow NewCardTemplatesRow() {
                // The returned row is detached, and both CardId and TemplateName hold DBNull. Set
                // them, or read them only after checking the Is...Null methods, before adding.
                return ((CardTemplatesRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // DataTable.Clone creates the copy through CreateInstance and copies the column
                // definitions. InitVars then repoints this type's column fields at the copy's own
                // columns.
                CardTemplatesDataTable cln = ((CardTemplatesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // Without this override, base Clone and Copy would create a plain DataTable and
                // the cast in Clone would fail.
                return new CardTemplatesDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Looks each column up by the names given in InitClass. A renamed or missing
                // column gives null here, and later a failure in the row accessors.
                this.columnCardId = base.Columns["CardId"];
                this.columnTemplateName = base.Columns["TemplateName"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // CardId is added first (index 0) and TemplateName second (index 1).
                // MappingType.Element writes both as child elements when the set is saved as XML.
                this.columnCardId = new global::System.Data.DataColumn("CardId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCardId);
                this.columnTemplateName = new global::System.Data.DataColumn("TemplateName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTemplateName);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // The base table calls this for each new row, which makes every row of this table
                // a CardTemplatesRow.
                return new CardTemplatesRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Must name the same type that NewRowFromBuilder returns.
                return typeof(CardTemplatesRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class CardTemplatesRow : global::System.Data.DataRow {

            /// <summary>
            /// Owning table cached in the constructor. All column access goes through its
            /// CardIdColumn and TemplateNameColumn.
            /// </summary>
            private CardTemplatesDataTable tableCardTemplates;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CardTemplatesRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // The builder ties the row to the table that created it, so this cast gives the
                // CardTemplatesDataTable that called NewRowFromBuilder.
                this.tableCardTemplates = ((CardTemplatesDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CardId {
                get {
                    try {
                        // The int column holds either an int or DBNull. Only DBNull breaks the
                        // cast, and that is reported as StrongTypingException with the original as
                        // its inner exception.
                        return ((int)(this[this.tableCardTemplates.CardIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CardId\' in table \'CardTemplates\' is DBNull.", e);
                    }
                }
                set {
                    // The DataRow indexer checks the value against the int column. This also works
                    // before the row is added to the table.
                    this[this.tableCardTemplates.CardIdColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string TemplateName {
                get {
                    try {
                        // An unset name is DBNull, not null. The cast then throws, so check
                        // IsTemplateNameNull to tell an empty cell apart.
                        return ((string)(this[this.tableCardTemplates.TemplateNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TemplateName\' in table \'CardTemplates\' is DBNull.", e);
                    }
                }
                set {
                    // Writing through the indexer raises the table's column and row change events,
                    // as with any DataRow edit.
                    this[this.tableCardTemplates.TemplateNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCardIdNull() {
                // True on a new row and after SetCardIdNull. Use it as the guard for the CardId
                // getter.
                return this.IsNull(this.tableCardTemplates.CardIdColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCardIdNull() {
                // Convert.DBNull is DBNull.Value. After this call, IsCardIdNull returns true and
                // the CardId getter throws.
                this[this.tableCardTemplates.CardIdColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTemplateNameNull() {
                // Reports whether TemplateName holds DBNull. A freshly created row returns true.
                return this.IsNull(this.tableCardTemplates.TemplateNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTemplateNameNull() {
                // Puts DBNull back in the cell, the same state a new row starts in.
                this[this.tableCardTemplates.TemplateNameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
