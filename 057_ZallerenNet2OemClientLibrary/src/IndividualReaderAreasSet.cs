// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class IndividualReaderAreasSet : global::System.Data.DataSet {

        /// <summary>
        /// Cached typed table; InitClass creates it and InitVars re-reads it by name, so the
        /// property below never has to search Tables.
        /// </summary>
        private IndividualReaderAreasDataTable tableIndividualReaderAreas;

        /// <summary>
        /// Cached like tableIndividualReaderAreas and refreshed by the same two methods.
        /// </summary>
        private TimezonesDataTable tableTimezones;

        /// <summary>
        /// InitClass runs between BeginInit and EndInit, so the tables are added while the set is
        /// initializing and init-time work waits until both are present.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public IndividualReaderAreasSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field rather than looking the table up, so the result is only right
        /// while the field matches Tables, which InitClass and InitVars keep true.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public IndividualReaderAreasDataTable IndividualReaderAreas {
            get {
                return this.tableIndividualReaderAreas;
            }
        }

        /// <summary>
        /// Backed by tableTimezones the same way; no DataRelation joins this table to
        /// IndividualReaderAreas, so the two are filled and read independently.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TimezonesDataTable Timezones {
            get {
                return this.tableTimezones;
            }
        }

        /// <summary>
        /// DataSet.Clone copies the schema but no rows; InitVars then reloads the table fields from
        /// the clone's own Tables by name, so the clone's typed properties return the tables the
        /// clone holds.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            IndividualReaderAreasSet cln = ((IndividualReaderAreasSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Looks each table up by name; a missing name leaves the field null and skips that table's
        /// InitVars, while a table of that name that is not the typed class makes the cast throw
        /// InvalidCastException.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            this.tableIndividualReaderAreas = ((IndividualReaderAreasDataTable)(base.Tables["IndividualReaderAreas"]));
            if ((this.tableIndividualReaderAreas != null)) {
                this.tableIndividualReaderAreas.InitVars();
            }
            this.tableTimezones = ((TimezonesDataTable)(base.Tables["Timezones"]));
            if ((this.tableTimezones != null)) {
                this.tableTimezones.InitVars();
            }
        }

        /// <summary>
        /// Called once from the constructor; names the set and adds the tables in this order, so
        /// IndividualReaderAreas sits at Tables[0] and Timezones at Tables[1].
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "IndividualReaderAreasSet";
            this.tableIndividualReaderAreas = new IndividualReaderAreasDataTable();
            base.Tables.Add(this.tableIndividualReaderAreas);
            this.tableTimezones = new TimezonesDataTable();
            base.Tables.Add(this.tableTimezones);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class IndividualReaderAreasDataTable : global::System.Data.TypedTableBase<IndividualReaderAreasRow> {
            /// <summary>
            /// Column fields created by InitClass and refreshed by InitVars; the row properties
            /// reach their values through them.
            /// </summary>
            private global::System.Data.DataColumn columnAreaID;
            private global::System.Data.DataColumn columnAreaName;
            private global::System.Data.DataColumn columnSelectedTimezoneID;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IndividualReaderAreasDataTable() {
                // base. is needed because the TableName constant declared below hides the
                // inherited property; plain TableName here would name the constant, which cannot
                // be assigned.
                base.TableName = "IndividualReaderAreas";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Exposes the cached column objects so the row class can index values by DataColumn
            /// rather than by column name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AreaIDColumn {
                get {
                    return this.columnAreaID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AreaNameColumn {
                get {
                    return this.columnAreaName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SelectedTimezoneIDColumn {
                get {
                    return this.columnSelectedTimezoneID;
                }
            }

            /// <summary>
            /// Same as Rows.Count, so rows marked Deleted but not yet accepted are still counted.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Positional, 0-based access into Rows; the cast holds because NewRowFromBuilder makes
            /// every row of this table an IndividualReaderAreasRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IndividualReaderAreasRow this[int index] {
                get {
                    return ((IndividualReaderAreasRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Takes a row made by NewIndividualReaderAreasRow, which stays detached until added
            /// here; ADO.NET rejects a row that already belongs to a table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddIndividualReaderAreasRow(IndividualReaderAreasRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// NewRow goes through NewRowFromBuilder, so the cast succeeds; the row takes this
            /// table's schema, and with no defaults declared every column starts as DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IndividualReaderAreasRow NewIndividualReaderAreasRow() {
                return ((IndividualReaderAreasRow)(this.NewRow()));
            }

            /// <summary>
            /// The table's name as a constant: callers name the table through the type, e.g. to find it
            /// after adding it to another set.
            /// </summary>
            public new const string TableName = "IndividualReaderAreas";

            /// <summary>
            /// base.Clone builds the new table through CreateInstance and copies the columns but no
            /// rows; InitVars then points the column fields at the clone's own columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                IndividualReaderAreasDataTable cln = ((IndividualReaderAreasDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// DataTable calls this when it needs a new table of the same kind, as in Clone, so the
            /// copy is the typed class and the cast in Clone holds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new IndividualReaderAreasDataTable();
            }

            /// <summary>
            /// Matches columns by name; a column missing from Columns leaves its field null, and
            /// row properties that index by that field then throw.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnAreaID = base.Columns["AreaID"];
                this.columnAreaName = base.Columns["AreaName"];
                this.columnSelectedTimezoneID = base.Columns["SelectedTimezoneID"];
            }

            /// <summary>
            /// Declares the three columns with no key, unique constraint or AllowDBNull=false, so
            /// duplicate AreaIDs and DBNull values are accepted here; a duplicate only throws later
            /// in IndividualReaderAreasDictionary. MappingType.Element writes each column as an XML
            /// child element.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnAreaID = new global::System.Data.DataColumn("AreaID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAreaID);
                this.columnAreaName = new global::System.Data.DataColumn("AreaName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAreaName);
                this.columnSelectedTimezoneID = new global::System.Data.DataColumn("SelectedTimezoneID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSelectedTimezoneID);
            }

            /// <summary>
            /// DataTable creates each of its rows through this override, which is why the indexer,
            /// NewIndividualReaderAreasRow and the foreach casts in IndividualReaderAreas can all
            /// treat rows as IndividualReaderAreasRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new IndividualReaderAreasRow(builder);
            }

            /// <summary>
            /// Reports the row class to the DataTable base and has to name the same type
            /// NewRowFromBuilder returns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(IndividualReaderAreasRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class IndividualReaderAreasRow : global::System.Data.DataRow {

            /// <summary>
            /// Owning table, cast once when the row is built so each property can reach the column
            /// objects without casting again.
            /// </summary>
            private IndividualReaderAreasDataTable tableIndividualReaderAreas;

            /// <summary>
            /// Internal, so rows come only from the table's NewRowFromBuilder, where the builder
            /// already ties the row to an IndividualReaderAreasDataTable and the cast holds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IndividualReaderAreasRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableIndividualReaderAreas = ((IndividualReaderAreasDataTable)(this.Table));
            }

            /// <summary>
            /// A DBNull value fails the int cast with InvalidCastException, rethrown as
            /// StrongTypingException, so callers check IsAreaIDNull first; the setter stores the
            /// boxed int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AreaID {
                get {
                    try {
                        return ((int)(this[this.tableIndividualReaderAreas.AreaIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AreaID\' in table \'IndividualReaderAreas\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIndividualReaderAreas.AreaIDColumn] = value;
                }
            }

            /// <summary>
            /// DBNull fails the string cast too, so this getter throws StrongTypingException
            /// instead of returning null; guard it with IsAreaNameNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string AreaName {
                get {
                    try {
                        return ((string)(this[this.tableIndividualReaderAreas.AreaNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AreaName\' in table \'IndividualReaderAreas\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIndividualReaderAreas.AreaNameColumn] = value;
                }
            }

            /// <summary>
            /// No DataRelation or constraint ties this value to a TimezoneID in the Timezones
            /// table, so a set can hold an ID that TimezonesDictionary does not contain.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SelectedTimezoneID {
                get {
                    try {
                        return ((int)(this[this.tableIndividualReaderAreas.SelectedTimezoneIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SelectedTimezoneID\' in table \'IndividualReaderAreas\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableIndividualReaderAreas.SelectedTimezoneIDColumn] = value;
                }
            }

            /// <summary>
            /// True only when AreaID holds DBNull, as it does in a row fresh from
            /// NewIndividualReaderAreasRow; check it before reading AreaID.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAreaIDNull() {
                return this.IsNull(this.tableIndividualReaderAreas.AreaIDColumn);
            }

            /// <summary>
            /// Stores Convert.DBNull, after which the AreaID getter throws until a value is set
            /// again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAreaIDNull() {
                this[this.tableIndividualReaderAreas.AreaIDColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Guard for the AreaName getter, true when the column holds DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAreaNameNull() {
                return this.IsNull(this.tableIndividualReaderAreas.AreaNameColumn);
            }

            /// <summary>
            /// Clears AreaName to DBNull; a new row from NewIndividualReaderAreasRow is already in
            /// this state.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAreaNameNull() {
                this[this.tableIndividualReaderAreas.AreaNameColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Guard for the SelectedTimezoneID getter, which throws on DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSelectedTimezoneIDNull() {
                return this.IsNull(this.tableIndividualReaderAreas.SelectedTimezoneIDColumn);
            }

            /// <summary>
            /// After this, reading SelectedTimezoneID throws StrongTypingException until a value is
            /// stored.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSelectedTimezoneIDNull() {
                this[this.tableIndividualReaderAreas.SelectedTimezoneIDColumn] = global::System.Convert.DBNull;
            }
        }
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class TimezonesDataTable : global::System.Data.TypedTableBase<TimezonesRow> {
            /// <summary>
            /// Set by InitClass and refreshed by InitVars, like the column fields of
            /// IndividualReaderAreasDataTable.
            /// </summary>
            private global::System.Data.DataColumn columnTimezoneID;
            private global::System.Data.DataColumn columnName;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimezonesDataTable() {
                // this.TableName is the inherited property here, since this class declares no
                // TableName constant to hide it.
                this.TableName = "Timezones";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimezoneIDColumn {
                get {
                    return this.columnTimezoneID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }

            /// <summary>
            /// Rows.Count, so a deleted but unaccepted row still counts.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// 0-based position in Rows; the cast holds because NewRowFromBuilder builds every row
            /// as a TimezonesRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimezonesRow this[int index] {
                get {
                    return ((TimezonesRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Attaches a row made by NewTimezonesRow; ADO.NET refuses a row already in a table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddTimezonesRow(TimezonesRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// Detached typed row with this schema, both columns DBNull until set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public TimezonesRow NewTimezonesRow() {
                return ((TimezonesRow)(this.NewRow()));
            }

            /// <summary>
            /// base.Clone copies the columns through CreateInstance; InitVars rebinds the column
            /// fields to the copy's columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                TimezonesDataTable cln = ((TimezonesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// Keeps Clone and other copies of this table typed, so the cast in Clone succeeds.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new TimezonesDataTable();
            }

            /// <summary>
            /// Looks columns up by name; a missing one leaves its field null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnTimezoneID = base.Columns["TimezoneID"];
                this.columnName = base.Columns["Name"];
            }

            /// <summary>
            /// TimezoneID gets no key or unique constraint, so repeated IDs are stored here and
            /// only make TimezonesDictionary throw when it adds the second one.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnTimezoneID = new global::System.Data.DataColumn("TimezoneID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimezoneID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
            }

            /// <summary>
            /// Every row of this table is created here, which keeps the casts to TimezonesRow
            /// valid.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TimezonesRow(builder);
            }

            /// <summary>
            /// Has to name the same row class that NewRowFromBuilder returns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(TimezonesRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class TimezonesRow : global::System.Data.DataRow {

            /// <summary>
            /// Owning table, cast once in the constructor so the properties reach the column
            /// objects.
            /// </summary>
            private TimezonesDataTable tableTimezones;

            /// <summary>
            /// Internal: only the table's NewRowFromBuilder builds these, so Table is already a
            /// TimezonesDataTable.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TimezonesRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                this.tableTimezones = ((TimezonesDataTable)(this.Table));
            }

            /// <summary>
            /// A DBNull ID fails the int cast and surfaces as StrongTypingException; test
            /// IsTimezoneIDNull first.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimezoneID {
                get {
                    try {
                        return ((int)(this[this.tableTimezones.TimezoneIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimezoneID\' in table \'Timezones\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimezones.TimezoneIDColumn] = value;
                }
            }

            /// <summary>
            /// TimezonesDictionary reads this for each row, so a DBNull Name there throws
            /// StrongTypingException instead of storing null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    try {
                        return ((string)(this[this.tableTimezones.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'Timezones\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableTimezones.NameColumn] = value;
                }
            }

            /// <summary>
            /// True only while TimezoneID holds DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimezoneIDNull() {
                return this.IsNull(this.tableTimezones.TimezoneIDColumn);
            }

            /// <summary>
            /// After this the TimezoneID getter throws until a value is set.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimezoneIDNull() {
                this[this.tableTimezones.TimezoneIDColumn] = global::System.Convert.DBNull;
            }

            /// <summary>
            /// Guard for the Name getter.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNameNull() {
                return this.IsNull(this.tableTimezones.NameColumn);
            }

            /// <summary>
            /// Stores DBNull, so reads of Name throw until it is assigned again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNameNull() {
                this[this.tableTimezones.NameColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
