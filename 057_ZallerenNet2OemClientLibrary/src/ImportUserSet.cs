namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class ImportUserSet : global::System.Data.DataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class IndividualDataTable : global::System.Data.TypedTableBase<IndividualRow> {

            /// <summary>
            /// Goes straight to Rows.Add, so the row must come from this table (NewIndividualRow)
            /// and must not already be attached, or Rows.Add throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public void AddIndividualRow(IndividualRow row) {
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public IndividualRow AddIndividualRow(UserRow parentUserRowByImportUsers_ImportUsersIndividualPermissions, int area_id, string area_nm, int tz_id, string tz_nm) {
                IndividualRow rowIndividualRow = ((IndividualRow)(this.NewRow()));
                // Positions match the column order set in InitClass: rw_id, usr_rw_id, area_id,
                // area_nm, tz_id, tz_nm. Adding or reordering a column there means changing this
                // array to match.
                object[] columnValuesArray = new object[] {
                        null,
                        null,
                        area_id,
                        area_nm,
                        tz_id,
                        tz_nm};
                // The link is copied as a value from the parent's first column, not kept as a
                // reference. Changing that parent value later does not update this row.
                if ((parentUserRowByImportUsers_ImportUsersIndividualPermissions != null)) {
                    columnValuesArray[1] = parentUserRowByImportUsers_ImportUsersIndividualPermissions[0];
                }
                // All six values are assigned in one step before the row joins the table. A value
                // of the wrong type fails here, and the row is never added.
                rowIndividualRow.ItemArray = columnValuesArray;
                // The unique constraint on rw_id is checked at this point. A duplicate key throws,
                // and the row is not added.
                this.Rows.Add(rowIndividualRow);
                return rowIndividualRow;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public override global::System.Data.DataTable Clone() {
                // base.Clone copies the table's structure, but the cached column fields would
                // still point at the source table's columns.
                IndividualDataTable cln = ((IndividualDataTable)(base.Clone()));
                // Rebinds the column fields to the clone's own columns by name, so the typed
                // accessors on the clone read the clone's data.
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override global::System.Data.DataTable CreateInstance() {
                // CreateInstance must return this typed table so that Clone and Copy in the base
                // class produce an IndividualDataTable. Otherwise the cast in Clone fails.
                return new IndividualDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            internal void InitVars() {
                this.columnrw_id = ((global::System.Data.DataColumn)(base.Columns["rw_id"]));
                this.columnusr_rw_id = ((global::System.Data.DataColumn)(base.Columns["usr_rw_id"]));
                this.columnarea_id = ((global::System.Data.DataColumn)(base.Columns["area_id"]));
                this.columnarea_nm = ((global::System.Data.DataColumn)(base.Columns["area_nm"]));
                this.columntz_id = ((global::System.Data.DataColumn)(base.Columns["tz_id"]));
                this.columntz_nm = ((global::System.Data.DataColumn)(base.Columns["tz_nm"]));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            private void InitClass() {
                // The order in which columns are added sets their ItemArray positions, which
                // AddIndividualRow depends on.
                this.columnrw_id = new global::System.Data.DataColumn("rw_id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnrw_id);
                this.columnusr_rw_id = new global::System.Data.DataColumn("usr_rw_id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnusr_rw_id);
                this.columnarea_id = new global::System.Data.DataColumn("area_id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnarea_id);
                this.columnarea_nm = new global::System.Data.DataColumn("area_nm", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnarea_nm);
                this.columntz_id = new global::System.Data.DataColumn("tz_id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntz_id);
                this.columntz_nm = new global::System.Data.DataColumn("tz_nm", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntz_nm);
                // rw_id is the only key in this table. Nothing here makes area_id, tz_id or
                // usr_rw_id unique, so the same area can be linked to one user more than once.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnrw_id}, false));
                // Keys start at 1 and rise by the default step of 1. A clone or a reloaded set
                // begins its own count, so rw_id values are only unique within one table.
                this.columnrw_id.AutoIncrement = true;
                this.columnrw_id.AutoIncrementSeed = 1;
                this.columnrw_id.Unique = true;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public IndividualRow NewIndividualRow() {
                return ((IndividualRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // Every row this table creates is an IndividualRow, which is what makes the casts
                // in the row event overrides below valid.
                return new IndividualRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override global::System.Type GetRowType() {
                return typeof(IndividualRow);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                // The base handler runs first, so the typed notification comes after the table's
                // own change handling. It carries the same row and action.
                base.OnRowChanged(e);
                if ((this.fb != null)) {
                    this.fb(this, new IndividualRowChangeEvent(((IndividualRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                // Raised before the change is committed. An exception thrown from here cancels the
                // change, as with the base RowChanging event.
                base.OnRowChanging(e);
                if ((this.fa != null)) {
                    this.fa(this, new IndividualRowChangeEvent(((IndividualRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                // By the time this runs the row is deleted, so reading its current values throws.
                // Only the original version can still be read.
                base.OnRowDeleted(e);
                if ((this.fd != null)) {
                    this.fd(this, new IndividualRowChangeEvent(((IndividualRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                // Raised while the row still holds its values. This is the last point where a
                // handler can read them normally.
                base.OnRowDeleting(e);
                if ((this.fc != null)) {
                    this.fc(this, new IndividualRowChangeEvent(((IndividualRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public void RemoveIndividualRow(IndividualRow row) {
                // Rows.Remove detaches the row at once, with no Deleted state, so the removal is
                // not recorded as a change.
                this.Rows.Remove(row);
            }

            /// <summary>
            /// Builds the XML schema type that stands for this table when it is exposed through XML
            /// serialization, and registers the whole set's schema in xs.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                // A fresh set is built only to read its namespace and its serializable schema. Its
                // data is never used.
                ImportUserSet ds = new ImportUserSet();
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                // Allows any number of elements from the XML Schema namespace, so an inline schema
                // can go ahead of the data.
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                // The decimal built from three all-ones 32-bit parts is 2^96 − 1 =
                // 79228162514264337593543950335, which is decimal.MaxValue. It serves as
                // "unbounded".
                any1.MaxOccurs = new decimal(-1, -1, -1, false, ((byte)(0)));
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                // Exactly one diffgram element must follow. With MinOccurs 1, content that has no
                // diffgram does not match this type.
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                type.Particle = sequence;
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                // Fixes the namespace attribute to the set's own namespace, so the type only
                // matches this data set.
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "IndividualDataTable";
                type.Attributes.Add(attribute2);
                global::System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
                // If xs already holds a schema for this namespace, its serialized bytes are
                // compared with ours, so the same schema is not added twice.
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    global::System.IO.MemoryStream ownStream = new global::System.IO.MemoryStream();
                    global::System.IO.MemoryStream otherStream = new global::System.IO.MemoryStream();
                    try {
                        dsSchema.Write(ownStream);
                        global::System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator();
                        while (schemas.MoveNext()) {
                            global::System.Xml.Schema.XmlSchema existing = ((global::System.Xml.Schema.XmlSchema)(schemas.Current));
                            // Truncates before each write. Otherwise every schema that is compared
                            // would be appended to the previous one.
                            otherStream.SetLength(0);
                            existing.Write(otherStream);
                            // Different lengths can never match, so the byte comparison runs only
                            // when the lengths agree.
                            if ((ownStream.Length == otherStream.Length)) {
                                ownStream.Position = 0;
                                otherStream.Position = 0;
                                // The loop stops at the first pair of bytes that differ, or when
                                // ownStream reaches its end. It has no body because ReadByte
                                // itself moves both positions forward.
                                while (((ownStream.Position != ownStream.Length) 
                                            && (ownStream.ReadByte() == otherStream.ReadByte()))) {
                                }
                                // Reaching the end of ownStream counts as a match. The type is
                                // then returned and xs is left unchanged.
                                if ((ownStream.Position == ownStream.Length)) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        // Runs on the early return as well, so both memory streams are closed on
                        // every path.
                        if ((ownStream != null)) {
                            ownStream.Close();
                        }
                        if ((otherStream != null)) {
                            otherStream.Close();
                        }
                    }
                }
                // Reached when no schema exists for the namespace or none of them matched. Adding
                // here means later calls for this namespace go through the comparison above.
                xs.Add(dsSchema);
                return type;
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class UserRow : global::System.Data.DataRow {
            private UserDataTable tableUser;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            internal UserRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The owning table is cached once at construction, and every accessor reaches its
                // column through it. This avoids looking up the column by name on each access.
                this.tableUser = ((UserDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public int rw_id {
                get {
                    // No try/catch here, unlike the string accessors. A DBNull in rw_id surfaces
                    // as a plain InvalidCastException.
                    return ((int)(this[this.tableUser.rw_idColumn]));
                }
                set {
                    this[this.tableUser.rw_idColumn] = value;
                }
            }

            /// <summary>
            /// s_nm is a string, so reading it while the value is DBNull fails the cast. The cast
            /// failure is rethrown as StrongTypingException with the original as inner exception.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string s_nm {
                get {
                    try {
                        return ((string)(this[this.tableUser.s_nmColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Δ΢΢Φ΢ΫΧΫΨήΠΟɏʎ͈Ή҈Ԍԕև؉ۋތ߀ߖ߅ࡉࡆߏ࡚࡙࡚ߚࡉ࡚࡝࠹ࡦ࡙ࡊ࡙࠹࡚࠹࡙࡙࡙ࡈ࡚ࡕѾѴょǿǿ–Çȗʅȅ˦ˠ˧Ϣ́ϧ  Й҉ً֩ފߐߍ߅ࠉࡎࡎ࡛࠺࠶࠲࠹࠷࠹࡚࠳࠵࠸ࡉ࡝", e);
                    }
                }
                // The setter stores the value as given. The column's type and constraints are
                // checked by the DataRow indexer, not here.
                set {
                    this[this.tableUser.s_nmColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string f_nm {
                get {
                    try {
                        return ((string)(this[this.tableUser.f_nmColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΫϿχ͆ԓەߥʍϊЈғӍӏ֘۔ߖޟݨۢ۾ݬߤ࠹ࡐࡁ࠾ࠜ࠸࡝࡫࠭࡯࡭࠲࠱ࡦࡒࡌ࡛࠹࡯࡜ࡏ࡛࠻ࡧǿǿȔ˰˦ϩΡϟҙԉ֨؝ێ߁ࠨࡌࡍ࠼࠽࠾࠳࠺࠸ࡎ࠺࠺࠺࠸࠸ࠜࠌת࠷ࡆ", e);
                    }
                }
                set {
                    this[this.tableUser.f_nmColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string m_nm {
                get {
                    try {
                        return ((string)(this[this.tableUser.m_nmColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΫΤΫΠΝΥχϡφЩҢԬو۞ߟࠀࠃ࠶࠽࡝࡞ࡏ࠸࡚࠺࡜࡜࡜࡚࠺࡞࡞\\ࠩࠉ૽ࠊࡄ", e);
                    }
                }
                set {
                    this[this.tableUser.m_nmColumn] = value;
                }
            }

            /// <summary>
            /// pin is stored as a string, so leading zeros and non-digit characters are kept as
            /// entered. Nothing here checks its length or content.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string pin {
                get {
                    try {
                        return ((string)(this[this.tableUser.pinColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΫΏۛܝֿթѵҰҪس؟ܡޜݦ܌ڙۖڔ܀ߐߕߒࡀࡂ࡭࠶࡝࠷۬", e);
                    }
                }
                set {
                    this[this.tableUser.pinColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string dpt_nm {
                get {
                    try {
                        return ((string)(this[this.tableUser.dpt_nmColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΫΤΧΝΦΣΠɈʏʍ͇͉ΐЅ͏Ҍ֊݋ۓڜڀمۊܕ܉ࡂࠂߑߔ߹߸߾ߦߥߤߘߥߨߧߡ߿ߤߣߞࠞࠎƭࠒۖԍݶɁł", e);
                    }
                }
                set {
                    this[this.tableUser.dpt_nmColumn] = value;
                }
            }

            /// <summary>
            /// dpt_id is an int. The cast fails both on DBNull and on any value that is not boxed
            /// as Int32, and both cases become StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public int dpt_id {
                get {
                    try {
                        return ((int)(this[this.tableUser.dpt_idColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΫΤΧΝΦΣΠɔʏʜ͇ϊЁМ҈܎ێ܇ܔ܉ܖߕݪݸݢݡݨݦݥݞݪݤݣޙޟޓުߥߤߡߢߪߡߢߥߤߞߟߨߤߞߤߦ߯࠯࠯ࠪࠏࠏݻݻɉŊłġħɯ͒~j", e);
                    }
                }
                set {
                    this[this.tableUser.dpt_idColumn] = value;
                }
            }

            /// <summary>
            /// phn, ext and fax are free-form strings with no format check in this row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string phn {
                get {
                    try {
                        return ((string)(this[this.tableUser.phnColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΫΗΧΝΝΊɔʊ͆ϋϗвϞϞѝѲѲհըֹܾࡅࡂࡋࡓࡃ࠲", e);
                    }
                }
                set {
                    this[this.tableUser.phnColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string ext {
                get {
                    try {
                        return ((string)(this[this.tableUser.extColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΨΓΫϿΤࠠࠧࠔࠓࠤ࠹࠶࠳࠷࠵࠺ࠢࠥ࠵ࠥ࠻ࡈ࡛ࡘ࠘࠹", e);
                    }
                }
                set {
                    this[this.tableUser.extColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fax {
                get {
                    try {
                        return ((string)(this[this.tableUser.faxColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΨΛήΝΝʮήΠΟʉȎˇɍɕȌ˴˾˿ˣ˪˯ˣ˯ˢ˩ˠˢˬ˸ξ·œχυς", e);
                    }
                }
                set {
                    this[this.tableUser.faxColumn] = value;
                }
            }

            /// <summary>
            /// act_dt is a string, not a DateTime, so no parsing happens here. Any conversion and
            /// its culture rules are left to the code that reads the value.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string act_dt {
                get {
                    try {
                        return ((string)(this[this.tableUser.act_dtColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΫΝΝΫΓΠΝΤemail", e);
                    }
                }
                set {
                    this[this.tableUser.act_dtColumn] = value;
                }
            }

            /// <summary>
            /// exp_dt is also a string. Comparing it with act_dt here would compare text, not
            /// dates.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string exp_dt {
                get {
                    try {
                        return ((string)(this[this.tableUser.exp_dtColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΫΝΝΫΓΠΝΤdate", e);
                    }
                }
                set {
                    this[this.tableUser.exp_dtColumn] = value;
                }
            }

            /// <summary>
            /// fld_1 to fld_10 follow the same pattern: a string cast, with DBNull rethrown as
            /// StrongTypingException. Each one maps to its own column on UserDataTable.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_1 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_1Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ΔΧΫΡΥχϡφǈ˙ϛвҖӝձǛЏ۸࠲ࠥࠪ࠲ࠪ࠰࠳࠴࠴࠽॥࠻ࠩ࠲࠴࠸࡚࠴[", e);
                    }
                }
                set {
                    this[this.tableUser.fld_1Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_2 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_2Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException(">97´Ø¸", e);
                    }
                }
                set {
                    this[this.tableUser.fld_2Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_3 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_3Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("¥¯ËÜÔß¯Ü»®Ø¶²Ý©ÜÌê°å±È¨Ü·Ú»ÔÐØÒÏ®Ò¯Ó®Î¹ÒäÌ¹â¯â«Ï¨ÚÔ®Ð¸Ó¬ÚÔ±ÙÖ­×úâ÷â¨â¤ðßëàÐÑÎ°ê°í°ð¯è¯ë¯Ó±ãîÑÞ±ÎÜãýôúÑ·ÜÀ¥·ÇÌÀ£«ÄÄÛÍǽ´—˜¡¶Êº®Ý¿×°ÏÖª·ÒµÏ­ËÃ°Å¼À»õíÝïÇÞÁ¬¾¡±ØÏÔÕäâß×÷á¹ê®÷¿ê¶ÌÂÙÔݲºÄìøË»¯±´ÛÂýÅãÖÊÖ¸àÜÈÌÕë×éÑÉ®âÊùÈÜÆäßçïª·¼¸¾ÑÏãÍäÑ×ÅÊË·¿û·÷¶ñÖíÒÇ°ÍÑåÖë©¯©¸§°¥»íÚÌîÐß°Ô¸ç·×½¹¨êÃåÆýÒ÷·ð¼¹®ìÙ¨ØÉöè¦äÍæÃýÁÓÐÖ¦·¯ýØË­ÇåÈö¼õÉ¹¢Ò​îϱáÚÔ«ÜÃÅêí¢å°ÍòÄïÊæö—úÚóãÅåÌä©ÌÿÕÚÔ¥§®ØÏÔ¡¾ÁÆÙÌôåÍÕîÔ Ùó¥ÚÔ£¿¯°¨úÍÞ·ÝùÏÖ¦´±àÔ»ÕÁØýÏÊâß¼Ô½ÁÇÌåûŹåµÊÔï¯ÙÕ¾¶×³ãðó¤äòÉ¯¸æÔÞÜ´ìɱÒÏ÷ÕàÌÔÖȼÒÜõ¼ÉçÙÙ­øòËýÑŲØÇâԶ¹Úá˰Ùêäôûââ´Ñ»û£ÏöÌËá³òÓÌÞÉ°ÑðÊÑÍÌÃÂçº²ê÷¯£íô¼·©Õ¦­¡ÁÄ͹ÃÛÒöֻѹ߯Öý­¢ý«¤úõÎôè¶ï×ÇÑÃÝÓÉѵ²ùÚÉáÙØòÄÈɨÞÊ¥ýÚ§µ¡úÞÛÑËå·üÏÚÁѧèÁ¡¤¶á¸äÕõ¶¯æ´ÕÏÔ¦¸´´õÏäò¿²¤åìÝòÓâ¸åüÎëƮ̞ÓãÂæïäÔÐý﬜©¹ÄÔ£¼£÷Ü᫯ÎÌÏ쵮äµÍޤ«ó¿¡´«÷²ßÍ©ÉÝÆñõ¢ü´÷ÜÝ­Æ³ó«Â©ê´Ì´ü«ÝÞԧΙ¦þ३á㈤¥´ùÕßÓÁ²µÇ祺îìîæßòîñÖɯÔúÍÒ³»Ö·ýöÎâæ·ÀÎΡ²ËπõÍÏå¹âôҩàÇÎ·½êÃË­äÕÞȻДòÐÁÏ°ëÖ¬ÌÕÐ×äÚ¸ëÏÚ¹åÜëõêóó¦áĬ͡÷¿ÞØýĝØÓðõ̱ã¹𩳸ñÀ¢ÝƤøÔǤ®³¨ÚÓÊ¡ý¡ä¸ãÙæڅίݤﲭþÊÉÀ¸³½ö½ª˫볌­ù¿ñÛ¨ÏÎ´Ì¤˨ö϶â¯åÒøÕ¿¯ÅüÃÓ°³ż®àÎ¢½˜ýÇÙÆܰɾÝÎ÷ä®ÂèÞõô®÷ººìÃ÷Î¡ÅÙ¸ÇáÉùé¬û¸ÕÏåÇÞÒ®´ÉÍØŠýʑý¶êÍÓÔÑÿ³½è©äðкÌË´­ÄÿàÈÝѦˤÆ˼µÉËäÑÍí¢ÌÙÏÞð¹˜¦ë¯éǸ¹µ¸µà۠ä¡ÛðññÔñ¯¦­ô¶˜ÁýïÚíÓ­­òº²É¡óÕ«ïÌÀìɽåËÆû®ñÐÆËåæ«¦±¼ÞÕÓÍå«¨±âÍúÍÌäԽóïèöϸÙίáïۭԿŦùª·¨¤¦◟΀þýᩰÚÅ·ûæ½ÂÚÙÒηéҵܰ௭ßêóԡꨢͯì½ãá¸ÌÊÆêï£òÅſӨãë˰æƲæøõήùϹ·ÚíÇÊÛÑ·ÓöÅãÙÙñ¨ªÆþÇÅ­ÝÐöôÌꎯ֨°̺ª±≰ð⿶áôêõ¹éŦòß˳¹­¥¼ÖºêêÞ­¬ÇÆÌ·½È¹˵Ђטȋˇ¤ՌЉ¯÷ѭõ²˪ùóǧϠ¯­èºò and found", e);
                    }
                }
                set {
                    this[this.tableUser.fld_3Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_4 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_4Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("«¯Ë«¯Ã«Ô«Ë«»«Ø´Ö«²Ô«ß¨Ý«²Ô«ß«Ý±²Ö«²«Ý«Æ±ä«²Ô«ß«Ô«ß«Ë³Ô«¹Ê«Ù«°Ô«ß«Ý«Æ´×«è«å«Ë«Ä«Æ¨à«É«¯Ñ«Ø«å«Ë«Y«Í«Æ²Ð«Ù˪­ Î«Ì˪˪¢¤Æ«­ª¬Õ«Ë«¸«Æ·à«Ö¯¿«Ý«¯Õ«Õ«¯­¨´«´«¯©²«¯­¯¦ª÷«Æ«Õ«¿«¤é«¯«¯­ì«°´«­ä̫ͫ¨ë«°ᯩê«¡ê««íЫ»˫Ӱ´«¨¯ë«¯á«­­¯«¯¦êƫΫի¦ʫ¦­ª¬­₯­­¦₯ª­ª§ó«¶«Ì˫˪ª¹­§Ï«å«¦¯«««­¦«Ý«Æ²ß«²«¦­©ͫ׫ի«­¦˨˨¦­ª¬È«Ù«Ë«¹Ï«¯µÏ«®¸Ú«Ù«¯Å«®´Ô«²«ˬ«¯®³÷«Í«¯«ì«Ì«­««ª°«¯¾Ì«î«˫歯­«Õ«Ù«¯³Þ«²«¹å«Ó«Ú«¦ú«©ø«¯­­ª««ê«¯Ó«¦á«­¨Þ«Ì«­©éԡ²«¯Ã™®«­±í«­˃ì«¯™Å«ª«¦Ʋå¨Í««³Ò«Ý«­¡¤å«­Ó«°²ë«­Õ«À«Æ®«ª¦å§í¨Ô«®§ê«ª­§ª§ñ¦£«ó«ò«¯·Ø«­Æ«­¤ù«¯³é«³Ù«¯¯¥Ø«­«ª­çܧ²«¯Ï«¯­ñ¾²«­åª¯­ú¦¥«Ô«¡¿«¹µÂÞ°«­Ì«°¦«««å«çħ¹ĬÁ«¯­ˬ««°¦®ü÷¬Æ¿¿ÕĮ­ù³×¥­Ò«®«æ«³ÈǬºÇê«˱ä«¹¥¨Ç«­Ø«»´̫å«±¯®­Í³ãݫ°«Ã­°İ¹ì«Í­ˬưؽõ«®­¯¿å«°£÷ؽí«¹ë«²«´«Ó«­¯µ«ª¯·ª§ú«¬«÷«ª¹¿´«¹­ð¨ê«¸í²ì«¹¦®Ã«²­­°«®¦®É«˱¢Ý«³ê¡Ëè¬˲¦­­Ñ«­ê«­­Û©Ê­Ì«®¨Ë¯­ý¯­¥¦­ª¯·ö®Ç«š®°­½ãè¦ê˰É«­Ò«°­­ú«¯☮¡ú¿óܦº«®ª®µ«ç««¤«­¯­¾ί«­ƫ­İÙݨè«¥ª¦û«æËįª˯ÀÜŬŬ˯˯ÏªҨª¼¬Ò«®¯­½«Û«± and found", e);
                    }
                }
                set {
                    this[this.tableUser.fld_4Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_5 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_5Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("¥®ɬ©è¥¯Ùèü©éÓ©Ï§®¥Ô©Ï¦©ç¥ý±¦éč§ô©×¶¥®¥¯Ó©Í§¨¥©¯¨Øϩŧ¨å÷Ðޘĥ¦æ¢Í©ÙÐͨÑßɩ˥®¥Ö©¡¤¯Ô©Ï§´¥æ©ÝçЩ¯µÍߦªÜүׂ쥳饱Я©á¬Ú¾ÔŢÔ¥Ó¦²©ñ¦î륿¨æ̻ã¥¦¦¯¢³ٝ­󲧭¦¼¥¬Û²芧Ķ¶ÜüîÎ婜˦£˫êãÕÚ§Ïöϲջ饦ª¬ܥ¥¯ª¦®ª¡¤æÆñÊ¥¯¢ç¯¯¨î˩եª¦¨Ö¥¯«ҧ˵åè¦Ó»áå¢Ô¥î§««³îͨ¡åí줮¯ÖӦ§¥ѧ«إËù§æǧ«Ʀ«¯Õå©Ì¡¨̩¨¥«¦û¥Å«¬Ò¨Ñª­Ü¨¥é©ñ«¦«¦í¬Æ®É®ɫˮ­¡­îئ«­¨íª«̨¦«¥¯ô¥®æ¥¯«£éƨ¥¬Ý¨·À¯¦ïª®À©ÛË殬¥ì§¥ðߨõì£é¤ÄԦС̥×¢ì¦«þ¥¨Â§¥ª«¨õ­¢¡Â¶ª«¤ö«¦·Ý̩Ż§Ú­¥©í­¬«ϯ£¯¯¯Û¥×ò¥«ê£ÒϨÚê«¬É֏¦®¥ý§ì§ªÆ¢©ٍͩî¬ë¨½¤˦¬¨¯«¦ð«´ť©Ë¦«¬µå¦į¨ª‍­¤¯Ä¨ñ«¨ê­å졯ª¦¯Ì«¥Þïäܧ°েй­ª«û«ª«¨ã¶§¿ååΧ˥é¨Ù¨ó§ª«¡¨²««§²­§Ý¯ª««ÙժǥŦߨ©¡ܦ¦«Ò«Ű­íަ§´­«µëëͧ¤§ç®«æ̬¨ß֦د­£ë«ó¬Á«ï«ý¨ê¦¥¡Ë«£å¡¨溳§Ý¨¨¨«°ç©¦Ì«¡¯ª­«¥®µן¦¦«¨¡´§©ª¥´¬¨µ¨§§èб¯Ù£í包颦کÞ«―å­««¨©ܬ¯§˯ꫧ«±í­µç̯¥褦«­Ò«¯̥¨©̦«¥¨«á­¡è­̯Ì«¯¨¤±¬¨¨«ö𤨦­§ùִ֔ܬ¥«©­⪮۳¡®̦舥¦¤¥¨Ï¯Å¯­£դݨϩӨܥ­ݭŤݭ©―Ţ쥧æãޙù¢Ϣö«Ѳ­ª«¯¥д¤ϲ¯¨¡¨Ó¬Ñ𪾦Ϯí­¶î¦ッ¼«­ͨñ«¯ªȬ­¡¤â¢«¥®µäϭ­÷䨷ޮē§¥¨û§§Û¦¤¦ΨԦ«Ý ", e);
                    }
                }
                set {
                    this[this.tableUser.fld_5Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_6 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_6Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ͨ᫥ܯͤɢͰʲ˱˻ˬˬ˽˸˲ʰϋ·ϙϙϙ˽ֹۼݬ㫯㾳̲᫥˦̤ˡ˪˰˭˱˪ˬ˽˶ASI/Gandalf", e);
                    }
                }
                set {
                    this[this.tableUser.fld_6Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_7 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_7Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ͨ᫣ܽͤɢͰʲ˱˻ˬˬ˸˲ʾͱ˦ʽɡ̢ʰ˪Ϛђϧʰ˫ʺʪ̲᫣ʺ੎˿˱ௌ̰˹˷̤˹ˬʰˮʷˮ׮FccEmail", e);
                    }
                }
                set {
                    this[this.tableUser.fld_7Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_8 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_8Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ϡϞ;;ϯϸ;;ϭϻ;;Ϭ;;ϰϹ;;ϴϿ;;ϭϻ;;Ϲ;;Ϭ&#1010;;ϻ;;Ϭ&#1026;;ЪЯ;;ϭ;;Ϭ;;ϭ;;Ѯ;;Ъ&#1008;;ϭ;;ϲ&#1003;;Ъ&#1016;;ϭ;;Ϭ&#1014;;Ѡ&#1013;;ϭ;;Ϭ;;ϭ;;ϱ&#1014;;ѫ&#1020;;ϻ;;ϰ̓;;ϳ;;ϯ&#1020;;ϰ&#1037;;ϭ;;Ϭ&#1022;;ϭ;;ζ;;ϭ;;ϯϵ;;ϰϸ;;ϯϴ;;ϯ&#1006;;ϭ;;ϯϼ;;ѫ&#1006;;ϻ;;ϯ&#1013;;ϱϾ;;ϯ&#1019;;Ϭ;;ϭ;;Ϭ&#1028;;ϭ;;ϱ&#1020;;Ϭ;;ϭ;;Ϭ&#1025;;ϭ;;ϱ&#1022;;ѩ&#1017;;Ϭ;;Ϭ&#1013;;ϭ;;ϭ;;Ϭ&#1003;;ϻ;;ϯϹ;;ϭ;;Ϭ;;ϭ;;ϰ&#1009;;ϻ;;Ϭ;;ϭ;;Ϭ;;ϲ&#1036;;ϭ;;ϭ;;ϰ&#1013;;ϻ;;Ϭ;;ϭ;;Ϭ&#1013;;ϭ;;Ѯ&#1021;;ϭ;;ϭ;;ϰ&#1020;;ϰ&#1009;;ϻ;;ϭ;;Ϭ;;ϭ;;ϯ&#1022;;ϻ;;ϰ&#1014;;ϭ;;ϭ;;ϭ;;ѭ&#1021;;ϱ&#1017;;ϭ;;Ϭ;;ϰ&#1003;;ϻ;;ϥ&#1017;;ϭ;;ϭ;;ϭ;;ϲϿ;;ϻ;;Ϭ;;ϭ;;Ϭ;;ϱ&#1024;;ϯ&#1019;;ϭ;;Ϭ;;ϰ&#1009;;ϻ;;ζ;;ϭ;;ϭ;;ϭ;;ϭ;;Ϭ;;ϭ;;ϭ;;ϭ;;ϭϿ;;ϻ;;ϯϿ;;ϭ;;Ϭ;;ϭ;;Ѩ&#1008;;Ѯ&#1024;;ϻ;;Ϭ;;ϭ;;Ϭ;;Ѯ;;ϭ;;ϭ;;ϰ&#1019;;ϯ&#1005;;ϭ;;ϭ;;Ϭ&#1003;;Ϭ;;ϻ;;Ϭ;;ϭ;;ϭ;;Ϭ;;Ѭ&#1030;;ϭ;;ϭ;;Ϭ&#1025;;Ѯ&#1025;;ϭ;;Ϭ;;ϰϽ;;ϯϼ;;ϰ&#1003;;ϻ;;ϭ;;Ϭ;;ϭ;;ϯ&#1020;;ϻ;;ϰ&#1004;;ϭ;;ϭ;;ϭ;;ѫ&#1018;;ϰ&#1017;;ϭ;;Ϭ;;ϭ;;ϭ;;ϭ;;ϯ&#1020;;ϰϸ;;ϭ;;Ϭ;;ϭ;;Ϭ;;Ϭ;;ϰ&#1004;;ϭ;;ϭ;;ϰϽ;;ϭ;;ϭ;;ϭ;;ϯϸ;;ϻ;;ϭ;;Ϭ;;ϭ;;Ϭ;;Ϭ;;Ϭ;;ϭ;;Ϭ;;Ϭ;;Ѡ&#1008;;ϻ;;Ϭ;;ϭ;;Ϭ;;ϲ&#1036;;ϰϹ;;ϭ;;ϭ;;Ϭ;;ѳ&#1030;;ϻ;;Ϭ;;ϭ;;ϭ;;ϱ&#1008;;Ϭ;;ϭ;;ϭ;;ϯϸ;;ϭ;;ϱϽ;;ϯϾ;", e);
                    }
                }
                set {
                    this[this.tableUser.fld_8Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_9 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_9Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ǩqqǽǸqqǷǶqqǱ&#1013;qqǽqqǭқqǺқqǭ&#1019;qqǽqqǹqqǾqqǹqqǿqqǼqqǭ&#1014;qqǱqqǭqqǴqqǷqqǺqqǺqqǹqqǭ&#1018;qqǭ&#1024;ǛqqǾqqǲӯqqǷqqǭձqqǭ&#1025;qqǭқqǹձqqǭ&#1025;qqǭۓqqǹۓqqǭ&#1025;qqǭۓۓqqǶqqǭ֠qqǷqqǽۓqqǭ&#1025;qqǹۓdoesn'tܚimage.qqƴۚqqǽqqǼqqǹƱۙqqštqqǽqqǭқqǹqqǿqqǭۗۗqqǧqqǝqqǕqqǮqqŸqqǔqqǓqqǧqqǔqqǓqqǰqqǿqqǼqqǭۚqqǵqqǱqqǷqqǹqqǼqqǰqqǭқqǼۙqqĴ;", e);
                    }
                }
                set {
                    this[this.tableUser.fld_9Column] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public string fld_10 {
                get {
                    try {
                        return ((string)(this[this.tableUser.fld_10Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("ç×_____ééÑ~~ç×~~~_______ééï~~ç×~__~~~___ééï~~~~~________ééü~~ç×~__~~~___ééÑ~~ó×_____ééØ~~ç×~~~_______ééê~~ó×_____ééÞ~~ç×~__~~~___ééê~~______ééà~~~~~__~___~~________ééÒ~~ó×_____é鯺ìï_____ééÖ~~ó×_____ééÞ~~ó×_____ééÛ~~ó×_____ééØ~~ó×_____ééÕ~~ó×_____éé×~~ó×_____éé×~~ó×_____ééÑ~~ç×~__~~~___ééÎ~~ó×_____ééÔ~(0)=ééÛ дежрÖÖ©Ñ()=é", e);
                    }
                }
                set {
                    this[this.tableUser.fld_10Column] = value;
                }
            }
        }
    }
}
#pragma warning restore 1591
