// The rest of ImportUserSet (ImportUserSet.cs holds the Individual table and the User row): the
// set itself, the User table and the Individual row, in the style of the designer's generated
// code, with only what the callers and ImportUserSet.cs use. The .xsd is not in the source.
namespace Zalleren.Net2.OemClientLibrary {


    public delegate void IndividualRowChangeEventHandler(object sender, ImportUserSet.IndividualRowChangeEvent e);

    [global::System.Serializable()]
    public partial class ImportUserSet : global::System.Data.DataSet {

        private UserDataTable tableUser;

        private IndividualDataTable tableIndividual;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ImportUserSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// The users to import, one row each (table "Individual").
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public UserDataTable User {
            get {
                return this.tableUser;
            }
        }

        /// <summary>
        /// The reader areas and timezones given to each user (table "IndividualAccess").
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public IndividualDataTable Individual {
            get {
                return this.tableIndividual;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            ImportUserSet cln = ((ImportUserSet)(base.Clone()));
            cln.tableUser = ((UserDataTable)(cln.Tables["Individual"]));
            cln.tableUser.InitVars();
            cln.tableIndividual = ((IndividualDataTable)(cln.Tables["IndividualAccess"]));
            cln.tableIndividual.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "ImportUserSet";
            this.tableUser = new UserDataTable();
            base.Tables.Add(this.tableUser);
            this.tableIndividual = new IndividualDataTable();
            base.Tables.Add(this.tableIndividual);
            // The users' further attributes; the batch import sends this table as it is.
            base.Tables.Add(new global::System.Data.DataTable("IndividualAttributes"));
        }

        public partial class UserDataTable : global::System.Data.TypedTableBase<UserRow> {

            private global::System.Data.DataColumn columnrw_id;

            private global::System.Data.DataColumn columns_nm;

            private global::System.Data.DataColumn columnf_nm;

            private global::System.Data.DataColumn columnm_nm;

            private global::System.Data.DataColumn columnpin;

            private global::System.Data.DataColumn columndpt_nm;

            private global::System.Data.DataColumn columndpt_id;

            private global::System.Data.DataColumn columnphn;

            private global::System.Data.DataColumn columnext;

            private global::System.Data.DataColumn columnfax;

            private global::System.Data.DataColumn columnact_dt;

            private global::System.Data.DataColumn columnexp_dt;

            private global::System.Data.DataColumn columnfld_1;

            private global::System.Data.DataColumn columnfld_2;

            private global::System.Data.DataColumn columnfld_3;

            private global::System.Data.DataColumn columnfld_4;

            private global::System.Data.DataColumn columnfld_5;

            private global::System.Data.DataColumn columnfld_6;

            private global::System.Data.DataColumn columnfld_7;

            private global::System.Data.DataColumn columnfld_8;

            private global::System.Data.DataColumn columnfld_9;

            private global::System.Data.DataColumn columnfld_10;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public UserDataTable() {
                this.TableName = "Individual";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn rw_idColumn {
                get {
                    return this.columnrw_id;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn s_nmColumn {
                get {
                    return this.columns_nm;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn f_nmColumn {
                get {
                    return this.columnf_nm;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn m_nmColumn {
                get {
                    return this.columnm_nm;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn pinColumn {
                get {
                    return this.columnpin;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn dpt_nmColumn {
                get {
                    return this.columndpt_nm;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn dpt_idColumn {
                get {
                    return this.columndpt_id;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn phnColumn {
                get {
                    return this.columnphn;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn extColumn {
                get {
                    return this.columnext;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn faxColumn {
                get {
                    return this.columnfax;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn act_dtColumn {
                get {
                    return this.columnact_dt;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn exp_dtColumn {
                get {
                    return this.columnexp_dt;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_1Column {
                get {
                    return this.columnfld_1;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_2Column {
                get {
                    return this.columnfld_2;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_3Column {
                get {
                    return this.columnfld_3;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_4Column {
                get {
                    return this.columnfld_4;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_5Column {
                get {
                    return this.columnfld_5;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_6Column {
                get {
                    return this.columnfld_6;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_7Column {
                get {
                    return this.columnfld_7;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_8Column {
                get {
                    return this.columnfld_8;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_9Column {
                get {
                    return this.columnfld_9;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn fld_10Column {
                get {
                    return this.columnfld_10;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddUserRow(UserRow row) {
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public UserRow NewUserRow() {
                return ((UserRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                UserDataTable cln = ((UserDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new UserDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnrw_id = base.Columns["rw_id"];
                this.columns_nm = base.Columns["s_nm"];
                this.columnf_nm = base.Columns["f_nm"];
                this.columnm_nm = base.Columns["m_nm"];
                this.columnpin = base.Columns["pin"];
                this.columndpt_nm = base.Columns["dpt_nm"];
                this.columndpt_id = base.Columns["dpt_id"];
                this.columnphn = base.Columns["phn"];
                this.columnext = base.Columns["ext"];
                this.columnfax = base.Columns["fax"];
                this.columnact_dt = base.Columns["act_dt"];
                this.columnexp_dt = base.Columns["exp_dt"];
                this.columnfld_1 = base.Columns["fld_1"];
                this.columnfld_2 = base.Columns["fld_2"];
                this.columnfld_3 = base.Columns["fld_3"];
                this.columnfld_4 = base.Columns["fld_4"];
                this.columnfld_5 = base.Columns["fld_5"];
                this.columnfld_6 = base.Columns["fld_6"];
                this.columnfld_7 = base.Columns["fld_7"];
                this.columnfld_8 = base.Columns["fld_8"];
                this.columnfld_9 = base.Columns["fld_9"];
                this.columnfld_10 = base.Columns["fld_10"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnrw_id = new global::System.Data.DataColumn("rw_id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnrw_id);
                this.columns_nm = new global::System.Data.DataColumn("s_nm", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columns_nm);
                this.columnf_nm = new global::System.Data.DataColumn("f_nm", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnf_nm);
                this.columnm_nm = new global::System.Data.DataColumn("m_nm", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnm_nm);
                this.columnpin = new global::System.Data.DataColumn("pin", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnpin);
                this.columndpt_nm = new global::System.Data.DataColumn("dpt_nm", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columndpt_nm);
                this.columndpt_id = new global::System.Data.DataColumn("dpt_id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columndpt_id);
                this.columnphn = new global::System.Data.DataColumn("phn", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnphn);
                this.columnext = new global::System.Data.DataColumn("ext", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnext);
                this.columnfax = new global::System.Data.DataColumn("fax", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfax);
                this.columnact_dt = new global::System.Data.DataColumn("act_dt", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnact_dt);
                this.columnexp_dt = new global::System.Data.DataColumn("exp_dt", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnexp_dt);
                this.columnfld_1 = new global::System.Data.DataColumn("fld_1", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_1);
                this.columnfld_2 = new global::System.Data.DataColumn("fld_2", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_2);
                this.columnfld_3 = new global::System.Data.DataColumn("fld_3", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_3);
                this.columnfld_4 = new global::System.Data.DataColumn("fld_4", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_4);
                this.columnfld_5 = new global::System.Data.DataColumn("fld_5", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_5);
                this.columnfld_6 = new global::System.Data.DataColumn("fld_6", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_6);
                this.columnfld_7 = new global::System.Data.DataColumn("fld_7", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_7);
                this.columnfld_8 = new global::System.Data.DataColumn("fld_8", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_8);
                this.columnfld_9 = new global::System.Data.DataColumn("fld_9", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_9);
                this.columnfld_10 = new global::System.Data.DataColumn("fld_10", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnfld_10);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnrw_id}, true));
                this.columnrw_id.AutoIncrement = true;
                this.columnrw_id.AutoIncrementSeed = 1;
                this.columnrw_id.AllowDBNull = false;
                this.columnrw_id.Unique = true;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new UserRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(UserRow);
            }
        }

        public partial class IndividualDataTable {

            private global::System.Data.DataColumn columnrw_id;

            private global::System.Data.DataColumn columnusr_rw_id;

            private global::System.Data.DataColumn columnarea_id;

            private global::System.Data.DataColumn columnarea_nm;

            private global::System.Data.DataColumn columntz_id;

            private global::System.Data.DataColumn columntz_nm;

            public event IndividualRowChangeEventHandler fa;

            public event IndividualRowChangeEventHandler fb;

            public event IndividualRowChangeEventHandler fc;

            public event IndividualRowChangeEventHandler fd;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IndividualDataTable() {
                this.TableName = "IndividualAccess";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn rw_idColumn {
                get {
                    return this.columnrw_id;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn usr_rw_idColumn {
                get {
                    return this.columnusr_rw_id;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn area_idColumn {
                get {
                    return this.columnarea_id;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn area_nmColumn {
                get {
                    return this.columnarea_nm;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn tz_idColumn {
                get {
                    return this.columntz_id;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn tz_nmColumn {
                get {
                    return this.columntz_nm;
                }
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class IndividualRow : global::System.Data.DataRow {

            private IndividualDataTable tableIndividual;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IndividualRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableIndividual = ((IndividualDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int rw_id {
                get {
                    try {
                        return ((int)(this[this.tableIndividual.rw_idColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'rw_id\' in table \'IndividualAccess\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIndividual.rw_idColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int usr_rw_id {
                get {
                    try {
                        return ((int)(this[this.tableIndividual.usr_rw_idColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'usr_rw_id\' in table \'IndividualAccess\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIndividual.usr_rw_idColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int area_id {
                get {
                    try {
                        return ((int)(this[this.tableIndividual.area_idColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'area_id\' in table \'IndividualAccess\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIndividual.area_idColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string area_nm {
                get {
                    try {
                        return ((string)(this[this.tableIndividual.area_nmColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'area_nm\' in table \'IndividualAccess\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIndividual.area_nmColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int tz_id {
                get {
                    try {
                        return ((int)(this[this.tableIndividual.tz_idColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'tz_id\' in table \'IndividualAccess\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIndividual.tz_idColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string tz_nm {
                get {
                    try {
                        return ((string)(this[this.tableIndividual.tz_nmColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'tz_nm\' in table \'IndividualAccess\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIndividual.tz_nmColumn] = value;
                }
            }
        }

        /// <summary>
        ///Row event argument class
        ///</summary>
        public class IndividualRowChangeEvent : global::System.EventArgs {

            private IndividualRow eventRow;

            private global::System.Data.DataRowAction eventAction;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IndividualRowChangeEvent(IndividualRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IndividualRow Row {
                get {
                    return this.eventRow;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
    }
}
