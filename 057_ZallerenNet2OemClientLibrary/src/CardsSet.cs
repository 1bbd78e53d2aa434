// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class CardsSet : global::System.Data.DataSet {

        // Element names of a card in the card XML.
        public const string T_CARDID = "CardID";
        /// <summary>
        /// Each constant is spelled like a Card column below: CardID, UserID, CardNo, ActivateDate,
        /// ExpiryDate and PIN. Element names and column names therefore match, and renaming only
        /// one side breaks that match.
        /// </summary>
        public const string T_USERID = "UserID";
        /// <summary>
        /// The card number element is "CardNo", the same string as the CardNo column, even though
        /// the constant is T_NUMBER.
        /// </summary>
        public const string T_NUMBER = "CardNo";
        /// <summary>
        /// Both date constants equal DateTime column names, so their values map to ActivateDate and
        /// ExpiryDate.
        /// </summary>
        public const string T_ACTIVATE = "ActivateDate";
        public const string T_EXPIRY = "ExpiryDate";
        /// <summary>
        /// Matches the PIN column, which is a string column.
        /// </summary>
        public const string T_PIN = "PIN";

        /// <summary>
        /// Cached reference to the only table. The Card property returns it, and InitVars resets it
        /// from Tables after Clone.
        /// </summary>
        private CardDataTable tableCard;

        /// <summary>
        /// BeginInit and EndInit bracket InitClass, so the set adds its Card table in one
        /// initialization step. A new set holds the twelve-column table with no rows.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public CardsSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the field without a lookup by name, so it relies on Clone calling InitVars on
        /// copies.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public CardDataTable Card {
            get {
                return this.tableCard;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            // base.Clone yields a new CardsSet with all twelve columns and no rows. The next call
            // points the copy's field at its own table rather than one built by the constructor.
            CardsSet cln = ((CardsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // Finds the table by "Card", the name set in CardDataTable's constructor. If no table
            // has that name, the field stays null and so does the Card property.
            this.tableCard = ((CardDataTable)(base.Tables["Card"]));
            if ((this.tableCard != null)) {
                // Rebinds the twelve column fields as well, because every CardRow accessor reads
                // through them.
                this.tableCard.InitVars();
            }
        }

        /// <summary>
        /// Called only by the constructor. Adding the table to Tables is what lets base Clone and
        /// XML serialization include it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.DataSetName = "CardsSet";
            this.tableCard = new CardDataTable();
            base.Tables.Add(this.tableCard);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class CardDataTable : global::System.Data.TypedTableBase<CardRow> {
            /// <summary>
            /// These twelve fields follow the order in which InitClass adds the columns, so CardID
            /// is index 0 and PIN is index 11. Each CardRow property reads and writes through one
            /// of them.
            /// </summary>
            private global::System.Data.DataColumn columnCardID;
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnCardNo;
            /// <summary>
            /// The only bool column. On a new row it holds DBNull, not false.
            /// </summary>
            private global::System.Data.DataColumn columnLostCard;
            /// <summary>
            /// UpdateACUOn, EventTime, ActivateDate and ExpiryDate are the four DateTime columns.
            /// All of them start as DBNull on a new row.
            /// </summary>
            private global::System.Data.DataColumn columnUpdateACUOn;
            private global::System.Data.DataColumn columnCardType;
            private global::System.Data.DataColumn columnEventTime;
            /// <summary>
            /// Both vehicle index columns are string columns, so their values are stored as text.
            /// </summary>
            private global::System.Data.DataColumn columnClockAndDataVehicleIndex;
            private global::System.Data.DataColumn columnWiegandVehicleIndex;
            private global::System.Data.DataColumn columnActivateDate;
            private global::System.Data.DataColumn columnExpiryDate;
            /// <summary>
            /// PIN is a string column, so a value such as "0123" keeps its leading zero.
            /// </summary>
            private global::System.Data.DataColumn columnPIN;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CardDataTable() {
                // This name must stay "Card", because CardsSet.InitVars finds the table by this
                // string.
                this.TableName = "Card";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Like every column property below, this returns the cached field. After Clone it is
            /// right only because InitVars has rebound the field.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CardIDColumn {
                get {
                    return this.columnCardID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CardNoColumn {
                get {
                    return this.columnCardNo;
                }
            }

            /// <summary>
            /// Returns the bool column used by the LostCard accessor and its null helpers.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn LostCardColumn {
                get {
                    return this.columnLostCard;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UpdateACUOnColumn {
                get {
                    return this.columnUpdateACUOn;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CardTypeColumn {
                get {
                    return this.columnCardType;
                }
            }

            /// <summary>
            /// One of the four DateTime columns. Together with UpdateACUOn, ActivateDate and
            /// ExpiryDate, its values are read back as DateTime.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventTimeColumn {
                get {
                    return this.columnEventTime;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ClockAndDataVehicleIndexColumn {
                get {
                    return this.columnClockAndDataVehicleIndex;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn WiegandVehicleIndexColumn {
                get {
                    return this.columnWiegandVehicleIndex;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ActivateDateColumn {
                get {
                    return this.columnActivateDate;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ExpiryDateColumn {
                get {
                    return this.columnExpiryDate;
                }
            }

            /// <summary>
            /// Last of the twelve column properties, for the string PIN column at index 11.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PINColumn {
                get {
                    return this.columnPIN;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Same as Rows.Count, and 0 for an empty table.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CardRow this[int index] {
                get {
                    // Every row is built by NewRowFromBuilder, so the cast to CardRow holds. An
                    // index below 0 or at least Count throws from Rows.
                    return ((CardRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddCardRow(CardRow row) {
                // Pass a row from NewCardRow on this same table. Rows.Add throws for a row that is
                // already added or belongs to another table.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CardRow NewCardRow() {
                // The new row is detached, with all twelve cells set to DBNull because no defaults
                // are set. Any getter throws until its value is assigned.
                return ((CardRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // The base Clone creates the copy through CreateInstance and copies the columns.
                // InitVars then points the twelve fields at the copy's own columns.
                CardDataTable cln = ((CardDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // Makes base Clone and Copy produce a CardDataTable, which the cast in Clone
                // needs.
                return new CardDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Each lookup uses the exact name given in InitClass. A missing name returns null,
                // and the matching row property then fails when used.
                this.columnCardID = base.Columns["CardID"];
                this.columnUserID = base.Columns["UserID"];
                this.columnCardNo = base.Columns["CardNo"];
                this.columnLostCard = base.Columns["LostCard"];
                this.columnUpdateACUOn = base.Columns["UpdateACUOn"];
                this.columnCardType = base.Columns["CardType"];
                this.columnEventTime = base.Columns["EventTime"];
                this.columnClockAndDataVehicleIndex = base.Columns["ClockAndDataVehicleIndex"];
                this.columnWiegandVehicleIndex = base.Columns["WiegandVehicleIndex"];
                this.columnActivateDate = base.Columns["ActivateDate"];
                this.columnExpiryDate = base.Columns["ExpiryDate"];
                // Twelve lookups in all, one for each column created in InitClass.
                this.columnPIN = base.Columns["PIN"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Three int columns come first: CardID at 0, UserID at 1, CardNo at 2.
                // MappingType.Element writes every column as a child element in XML.
                this.columnCardID = new global::System.Data.DataColumn("CardID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCardID);
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                // CardNo holds an Int32, so card numbers are limited to int.MinValue through
                // int.MaxValue (2147483647). A number written as 0123 is stored as 123.
                this.columnCardNo = new global::System.Data.DataColumn("CardNo", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCardNo);
                // LostCard at index 3 holds true, false or DBNull.
                this.columnLostCard = new global::System.Data.DataColumn("LostCard", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLostCard);
                // UpdateACUOn at index 4 is the first DateTime column. CardType follows at 5 as an
                // int, and EventTime at 6 is a DateTime.
                this.columnUpdateACUOn = new global::System.Data.DataColumn("UpdateACUOn", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUpdateACUOn);
                this.columnCardType = new global::System.Data.DataColumn("CardType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCardType);
                this.columnEventTime = new global::System.Data.DataColumn("EventTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventTime);
                // The vehicle index columns at 7 and 8 are strings, so no number conversion is
                // applied to their contents.
                this.columnClockAndDataVehicleIndex = new global::System.Data.DataColumn("ClockAndDataVehicleIndex", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnClockAndDataVehicleIndex);
                this.columnWiegandVehicleIndex = new global::System.Data.DataColumn("WiegandVehicleIndex", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWiegandVehicleIndex);
                // ActivateDate at 9 and ExpiryDate at 10 are DateTime columns, matching the
                // T_ACTIVATE and T_EXPIRY element names.
                this.columnActivateDate = new global::System.Data.DataColumn("ActivateDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnActivateDate);
                this.columnExpiryDate = new global::System.Data.DataColumn("ExpiryDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExpiryDate);
                // PIN at index 11 is stored as a string, so leading zeros and digit count are kept
                // as given.
                this.columnPIN = new global::System.Data.DataColumn("PIN", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPIN);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // Called by the base table for each new row, so every row here is a CardRow with
                // the typed members below.
                return new CardRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Names the same type that NewRowFromBuilder creates.
                return typeof(CardRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class CardRow : global::System.Data.DataRow {

            /// <summary>
            /// Owning table cached once. All twelve properties and the null helpers reach their
            /// columns through it.
            /// </summary>
            private CardDataTable tableCard;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CardRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // A row stays tied to the table that built it, so this cast gives the
                // CardDataTable that created the row.
                this.tableCard = ((CardDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CardID {
                get {
                    try {
                        // The int column holds either an int or DBNull. Only DBNull makes the cast
                        // throw, which is why the message always says DBNull.
                        return ((int)(this[this.tableCard.CardIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        // The original InvalidCastException is kept as the inner exception.
                        throw new global::System.Data.StrongTypingException("The value for column \'CardID\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    // The DataRow indexer checks the value against the column type. It can be set
                    // on a detached row before AddCardRow.
                    this[this.tableCard.CardIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UserID {
                get {
                    try {
                        // Same pattern as CardID: an unset UserID throws StrongTypingException
                        // instead of returning 0.
                        return ((int)(this[this.tableCard.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    // Writing raises the table's column and row change events, as any DataRow edit
                    // does.
                    this[this.tableCard.UserIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CardNo {
                get {
                    try {
                        // An unset CardNo throws here, so a caller that may see missing numbers
                        // must check IsCardNoNull first.
                        return ((int)(this[this.tableCard.CardNoColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CardNo\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCard.CardNoColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool LostCard {
                get {
                    try {
                        // An unset LostCard throws rather than reading as false. Check
                        // IsLostCardNull before using it as a flag.
                        return ((bool)(this[this.tableCard.LostCardColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LostCard\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCard.LostCardColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime UpdateACUOn {
                get {
                    try {
                        // DBNull cannot be cast to DateTime, so an unset UpdateACUOn throws
                        // StrongTypingException instead of returning DateTime.MinValue.
                        return ((global::System.DateTime)(this[this.tableCard.UpdateACUOnColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UpdateACUOn\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCard.UpdateACUOnColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CardType {
                get {
                    try {
                        // CardType is an int cell. DBNull throws here, as it does for the other
                        // int properties.
                        return ((int)(this[this.tableCard.CardTypeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CardType\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCard.CardTypeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime EventTime {
                get {
                    try {
                        // Same DateTime rule as UpdateACUOn: guard with IsEventTimeNull before
                        // reading.
                        return ((global::System.DateTime)(this[this.tableCard.EventTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventTime\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCard.EventTimeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string ClockAndDataVehicleIndex {
                get {
                    try {
                        // An unset cell holds DBNull, which the string cast rejects, so this
                        // throws rather than returning null.
                        return ((string)(this[this.tableCard.ClockAndDataVehicleIndexColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ClockAndDataVehicleIndex\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCard.ClockAndDataVehicleIndexColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string WiegandVehicleIndex {
                get {
                    try {
                        // Same behaviour as ClockAndDataVehicleIndex: an empty cell throws
                        // StrongTypingException.
                        return ((string)(this[this.tableCard.WiegandVehicleIndexColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'WiegandVehicleIndex\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCard.WiegandVehicleIndexColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime ActivateDate {
                get {
                    try {
                        // Reading an unset ActivateDate throws. IsActivateDateNull tells that case
                        // apart from a real date.
                        return ((global::System.DateTime)(this[this.tableCard.ActivateDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ActivateDate\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCard.ActivateDateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime ExpiryDate {
                get {
                    try {
                        // An unset ExpiryDate throws here. Check IsExpiryDateNull before comparing
                        // dates.
                        return ((global::System.DateTime)(this[this.tableCard.ExpiryDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ExpiryDate\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCard.ExpiryDateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string PIN {
                get {
                    try {
                        // An unset PIN throws rather than returning null or an empty string.
                        return ((string)(this[this.tableCard.PINColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PIN\' in table \'Card\' is DBNull.", e);
                    }
                }
                set {
                    // The string is stored exactly as given, so "0123" reads back as "0123".
                    this[this.tableCard.PINColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCardIDNull() {
                // True while CardID holds DBNull, as it does on every new row.
                return this.IsNull(this.tableCard.CardIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCardIDNull() {
                // Convert.DBNull is DBNull.Value. After this call IsCardIDNull returns true and
                // the CardID getter throws.
                this[this.tableCard.CardIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserIDNull() {
                // Guard for the UserID getter.
                return this.IsNull(this.tableCard.UserIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserIDNull() {
                this[this.tableCard.UserIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCardNoNull() {
                // Guard for CardNo. It returns true on a new row until a number is set.
                return this.IsNull(this.tableCard.CardNoColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCardNoNull() {
                this[this.tableCard.CardNoColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLostCardNull() {
                // Tells a LostCard that was never set apart from one set to false.
                return this.IsNull(this.tableCard.LostCardColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLostCardNull() {
                // Returns LostCard to DBNull, which is not the same as false.
                this[this.tableCard.LostCardColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUpdateACUOnNull() {
                // Guard for the UpdateACUOn getter, which throws on DBNull.
                return this.IsNull(this.tableCard.UpdateACUOnColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUpdateACUOnNull() {
                this[this.tableCard.UpdateACUOnColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCardTypeNull() {
                // Guard for the CardType getter.
                return this.IsNull(this.tableCard.CardTypeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCardTypeNull() {
                this[this.tableCard.CardTypeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventTimeNull() {
                // Guard for EventTime. It returns true on every new row.
                return this.IsNull(this.tableCard.EventTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventTimeNull() {
                this[this.tableCard.EventTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsClockAndDataVehicleIndexNull() {
                // Guard for ClockAndDataVehicleIndex, whose getter throws on DBNull.
                return this.IsNull(this.tableCard.ClockAndDataVehicleIndexColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetClockAndDataVehicleIndexNull() {
                this[this.tableCard.ClockAndDataVehicleIndexColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsWiegandVehicleIndexNull() {
                // Guard for WiegandVehicleIndex.
                return this.IsNull(this.tableCard.WiegandVehicleIndexColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetWiegandVehicleIndexNull() {
                this[this.tableCard.WiegandVehicleIndexColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsActivateDateNull() {
                // Use this before reading ActivateDate. A new row returns true.
                return this.IsNull(this.tableCard.ActivateDateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetActivateDateNull() {
                this[this.tableCard.ActivateDateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsExpiryDateNull() {
                // Use this before reading ExpiryDate. It returns true until a date is assigned.
                return this.IsNull(this.tableCard.ExpiryDateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetExpiryDateNull() {
                // Clears ExpiryDate to DBNull, after which the ExpiryDate getter throws.
                this[this.tableCard.ExpiryDateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsPINNull() {
                // Guard for PIN. It returns true on a new row and after SetPINNull.
                return this.IsNull(this.tableCard.PINColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetPINNull() {
                // Puts DBNull in the PIN cell, the same state a new row starts in.
                this[this.tableCard.PINColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
