// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class EventsSet : global::System.Data.DataSet {

        /// <summary>
        /// Holds the set's Event table. InitClass sets it on construction and InitVars resets it
        /// after Clone, and the Event property returns it directly.
        /// </summary>
        private EventDataTable tableEvent;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public EventsSet() {
            // InitClass runs between BeginInit and EndInit, so the Event table is added while the
            // set is marked as initializing, and EndInit ends that state once the table is
            // present.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Returns the cached field instead of searching Tables on each call. Content visibility
        /// makes the designer serializer write out the table's contents rather than assign the
        /// property.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public EventDataTable Event {
            get {
                return this.tableEvent;
            }
        }

        /// <summary>
        /// The cast needs base.Clone to return an EventsSet. InitVars then rebinds tableEvent, and
        /// through it the 29 column fields, to the objects held by the clone, so rows read from the
        /// clone use the clone's columns.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            EventsSet cln = ((EventsSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // DataTableCollection returns null for an absent name, which the null check below
            // allows. A table named "Event" that is not an EventDataTable makes the cast throw
            // InvalidCastException.
            this.tableEvent = ((EventDataTable)(base.Tables["Event"]));
            if ((this.tableEvent != null)) {
                // Rebinds the table's 29 column fields, which every EventRow accessor indexes by.
                this.tableEvent.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // The table constructor has already named it "Event", so adding it here is what lets
            // InitVars find it by that name later.
            this.DataSetName = "EventsSet";
            this.tableEvent = new EventDataTable();
            base.Tables.Add(this.tableEvent);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class EventDataTable : global::System.Data.TypedTableBase<EventRow> {
            /// <summary>
            /// Column handles for the 29 columns, declared in the order InitClass adds them.
            /// EventRow reads and writes cells through these objects, so each must be the instance
            /// held in Columns: InitClass sets them on construction and InitVars resets them after
            /// Clone.
            /// </summary>
            private global::System.Data.DataColumn columnEventID;
            private global::System.Data.DataColumn columnEventDescription;
            private global::System.Data.DataColumn columnEventDateTime;
            private global::System.Data.DataColumn columnEventDate;
            private global::System.Data.DataColumn columnEventTime;
            private global::System.Data.DataColumn columnEventType;
            private global::System.Data.DataColumn columnEventSubType;
            private global::System.Data.DataColumn columnAddress;
            private global::System.Data.DataColumn columnSubAddr;
            private global::System.Data.DataColumn columnDeviceName;
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnUserName;
            private global::System.Data.DataColumn columnCardNo;
            private global::System.Data.DataColumn columnDetails;
            private global::System.Data.DataColumn columnIOBoardID;
            private global::System.Data.DataColumn columnInputID;
            private global::System.Data.DataColumn columnOutputID;
            private global::System.Data.DataColumn columnFirstName;
            private global::System.Data.DataColumn columnMiddleName;
            private global::System.Data.DataColumn columnSurname;
            private global::System.Data.DataColumn columnLinkedEvent;
            private global::System.Data.DataColumn columnOnLineInd;
            private global::System.Data.DataColumn columnAcuStatus;
            private global::System.Data.DataColumn columnNet2NotificationType;
            private global::System.Data.DataColumn columnBase64EasyproxDiagValues;
            private global::System.Data.DataColumn columnDeviceAddress;
            private global::System.Data.DataColumn columnDeviceSubAddress;
            private global::System.Data.DataColumn columnEventDetail;
            private global::System.Data.DataColumn columnLinkedEventID;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public EventDataTable() {
                // TableName is set before InitClass, so the table already carries "Event" when
                // EventsSet adds it and later looks it up by that name.
                this.TableName = "Event";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// EventID is added first, with ordinal 0, and holds int values.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventIDColumn {
                get {
                    return this.columnEventID;
                }
            }

            /// <summary>
            /// EventDescription has ordinal 1 and holds strings.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventDescriptionColumn {
                get {
                    return this.columnEventDescription;
                }
            }

            /// <summary>
            /// EventDateTime has ordinal 2 and is the one DateTime column of the table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventDateTimeColumn {
                get {
                    return this.columnEventDateTime;
                }
            }

            /// <summary>
            /// EventDate has ordinal 3. It stores text, not a DateTime.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventDateColumn {
                get {
                    return this.columnEventDate;
                }
            }

            /// <summary>
            /// EventTime has ordinal 4 and also stores text.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventTimeColumn {
                get {
                    return this.columnEventTime;
                }
            }

            /// <summary>
            /// EventType has ordinal 5 and holds short values.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventTypeColumn {
                get {
                    return this.columnEventType;
                }
            }

            /// <summary>
            /// EventSubType has ordinal 6 and holds short values.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventSubTypeColumn {
                get {
                    return this.columnEventSubType;
                }
            }

            /// <summary>
            /// Address has ordinal 7 and holds an int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AddressColumn {
                get {
                    return this.columnAddress;
                }
            }

            /// <summary>
            /// SubAddr has ordinal 8 and holds a short, narrower than Address.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SubAddrColumn {
                get {
                    return this.columnSubAddr;
                }
            }

            /// <summary>
            /// DeviceName has ordinal 9 and holds strings.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DeviceNameColumn {
                get {
                    return this.columnDeviceName;
                }
            }

            /// <summary>
            /// UserID has ordinal 10 and holds an int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }

            /// <summary>
            /// UserName has ordinal 11 and holds strings.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserNameColumn {
                get {
                    return this.columnUserName;
                }
            }

            /// <summary>
            /// CardNo has ordinal 12 and holds an int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CardNoColumn {
                get {
                    return this.columnCardNo;
                }
            }

            /// <summary>
            /// Details has ordinal 13 and holds strings. It is a different column from EventDetail
            /// at ordinal 27.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DetailsColumn {
                get {
                    return this.columnDetails;
                }
            }

            /// <summary>
            /// IOBoardID has ordinal 14 and holds an int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn IOBoardIDColumn {
                get {
                    return this.columnIOBoardID;
                }
            }

            /// <summary>
            /// InputID has ordinal 15 and holds an int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn InputIDColumn {
                get {
                    return this.columnInputID;
                }
            }

            /// <summary>
            /// OutputID has ordinal 16 and holds an int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn OutputIDColumn {
                get {
                    return this.columnOutputID;
                }
            }

            /// <summary>
            /// FirstName has ordinal 17 and holds strings.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FirstNameColumn {
                get {
                    return this.columnFirstName;
                }
            }

            /// <summary>
            /// MiddleName has ordinal 18 and holds strings.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn MiddleNameColumn {
                get {
                    return this.columnMiddleName;
                }
            }

            /// <summary>
            /// Surname has ordinal 19 and holds strings.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SurnameColumn {
                get {
                    return this.columnSurname;
                }
            }

            /// <summary>
            /// LinkedEvent has ordinal 20 and holds an int. It is separate from LinkedEventID at
            /// ordinal 28.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn LinkedEventColumn {
                get {
                    return this.columnLinkedEvent;
                }
            }

            /// <summary>
            /// OnLineInd has ordinal 21 and is the table's one bool column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn OnLineIndColumn {
                get {
                    return this.columnOnLineInd;
                }
            }

            /// <summary>
            /// AcuStatus has ordinal 22 and holds a short.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AcuStatusColumn {
                get {
                    return this.columnAcuStatus;
                }
            }

            /// <summary>
            /// Net2NotificationType has ordinal 23 and holds strings.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Net2NotificationTypeColumn {
                get {
                    return this.columnNet2NotificationType;
                }
            }

            /// <summary>
            /// Base64EasyproxDiagValues has ordinal 24 and holds a string. The table stores it
            /// without decoding it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Base64EasyproxDiagValuesColumn {
                get {
                    return this.columnBase64EasyproxDiagValues;
                }
            }

            /// <summary>
            /// DeviceAddress has ordinal 25 and holds an int, separate from Address at ordinal 7.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DeviceAddressColumn {
                get {
                    return this.columnDeviceAddress;
                }
            }

            /// <summary>
            /// DeviceSubAddress has ordinal 26 and holds a short, separate from SubAddr at ordinal
            /// 8.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DeviceSubAddressColumn {
                get {
                    return this.columnDeviceSubAddress;
                }
            }

            /// <summary>
            /// EventDetail has ordinal 27 and holds strings.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EventDetailColumn {
                get {
                    return this.columnEventDetail;
                }
            }

            /// <summary>
            /// LinkedEventID is added last, with ordinal 28, and holds an int.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn LinkedEventIDColumn {
                get {
                    return this.columnLinkedEventID;
                }
            }

            /// <summary>
            /// Counts every entry in Rows. This includes rows in the Deleted state that remain
            /// until AcceptChanges removes them.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Positional access into Rows. An index outside 0 to Count-1 throws
            /// IndexOutOfRangeException. The cast holds because NewRowFromBuilder makes each row of
            /// this table an EventRow.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public EventRow this[int index] {
                get {
                    return ((EventRow)(this.Rows[index]));
                }
            }

            /// <summary>
            /// Appends a detached row, normally one from NewEventRow. Rows.Add throws
            /// ArgumentException if the row is already in this table or belongs to another table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddEventRow(EventRow row) {
                this.Rows.Add(row);
            }

            /// <summary>
            /// NewRow calls NewRowFromBuilder below, so the cast to EventRow succeeds. The row
            /// stays detached until AddEventRow. With no defaults declared, all 29 cells start as
            /// DBNull, and each typed getter throws until its cell is written.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public EventRow NewEventRow() {
                return ((EventRow)(this.NewRow()));
            }

            /// <summary>
            /// base.Clone builds the copy through CreateInstance. InitVars then points the copy's
            /// 29 fields at its own columns, so its rows do not index by this table's column
            /// objects.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                EventDataTable cln = ((EventDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            /// <summary>
            /// The base class calls this when it needs a new table of the same kind, as in Clone,
            /// so copies come back as EventDataTable and the casts in both Clone methods hold.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new EventDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Looks each column up by name. A name not found in Columns leaves its field null,
                // so every string here must match the name used in InitClass exactly.
                this.columnEventID = base.Columns["EventID"];
                this.columnEventDescription = base.Columns["EventDescription"];
                this.columnEventDateTime = base.Columns["EventDateTime"];
                this.columnEventDate = base.Columns["EventDate"];
                this.columnEventTime = base.Columns["EventTime"];
                this.columnEventType = base.Columns["EventType"];
                this.columnEventSubType = base.Columns["EventSubType"];
                this.columnAddress = base.Columns["Address"];
                this.columnSubAddr = base.Columns["SubAddr"];
                this.columnDeviceName = base.Columns["DeviceName"];
                this.columnUserID = base.Columns["UserID"];
                this.columnUserName = base.Columns["UserName"];
                this.columnCardNo = base.Columns["CardNo"];
                this.columnDetails = base.Columns["Details"];
                this.columnIOBoardID = base.Columns["IOBoardID"];
                this.columnInputID = base.Columns["InputID"];
                this.columnOutputID = base.Columns["OutputID"];
                this.columnFirstName = base.Columns["FirstName"];
                this.columnMiddleName = base.Columns["MiddleName"];
                this.columnSurname = base.Columns["Surname"];
                this.columnLinkedEvent = base.Columns["LinkedEvent"];
                this.columnOnLineInd = base.Columns["OnLineInd"];
                this.columnAcuStatus = base.Columns["AcuStatus"];
                this.columnNet2NotificationType = base.Columns["Net2NotificationType"];
                this.columnBase64EasyproxDiagValues = base.Columns["Base64EasyproxDiagValues"];
                this.columnDeviceAddress = base.Columns["DeviceAddress"];
                this.columnDeviceSubAddress = base.Columns["DeviceSubAddress"];
                this.columnEventDetail = base.Columns["EventDetail"];
                this.columnLinkedEventID = base.Columns["LinkedEventID"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // Columns are added in a fixed order, giving ordinals 0 (EventID) to 28
                // (LinkedEventID). Element mapping writes each value as a child element of an
                // Event element in XML output. No DefaultValue is given, so new rows start with
                // every cell DBNull.
                this.columnEventID = new global::System.Data.DataColumn("EventID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventID);
                this.columnEventDescription = new global::System.Data.DataColumn("EventDescription", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventDescription);
                // The table does not derive EventDateTime from the EventDate and EventTime text
                // columns, or the reverse, so code that fills a row sets each of them itself.
                this.columnEventDateTime = new global::System.Data.DataColumn("EventDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventDateTime);
                this.columnEventDate = new global::System.Data.DataColumn("EventDate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventDate);
                this.columnEventTime = new global::System.Data.DataColumn("EventTime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventTime);
                // EventType and EventSubType are stored as short, the underlying type of the
                // Net2EventTypes and Net2EventSubTypes enums, so a value converts with a plain
                // cast, for example (Net2EventSubTypes)row.EventSubType.
                this.columnEventType = new global::System.Data.DataColumn("EventType", typeof(short), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventType);
                this.columnEventSubType = new global::System.Data.DataColumn("EventSubType", typeof(short), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventSubType);
                this.columnAddress = new global::System.Data.DataColumn("Address", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAddress);
                // SubAddr, DeviceSubAddress, AcuStatus and the two type columns use short, while
                // the address and ID columns use int. Callers pass values of the matching width to
                // the typed setters.
                this.columnSubAddr = new global::System.Data.DataColumn("SubAddr", typeof(short), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSubAddr);
                this.columnDeviceName = new global::System.Data.DataColumn("DeviceName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeviceName);
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnUserName = new global::System.Data.DataColumn("UserName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserName);
                this.columnCardNo = new global::System.Data.DataColumn("CardNo", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCardNo);
                this.columnDetails = new global::System.Data.DataColumn("Details", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDetails);
                this.columnIOBoardID = new global::System.Data.DataColumn("IOBoardID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIOBoardID);
                this.columnInputID = new global::System.Data.DataColumn("InputID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnInputID);
                this.columnOutputID = new global::System.Data.DataColumn("OutputID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOutputID);
                this.columnFirstName = new global::System.Data.DataColumn("FirstName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFirstName);
                this.columnMiddleName = new global::System.Data.DataColumn("MiddleName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMiddleName);
                this.columnSurname = new global::System.Data.DataColumn("Surname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSurname);
                this.columnLinkedEvent = new global::System.Data.DataColumn("LinkedEvent", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLinkedEvent);
                // OnLineInd is the one bool column. Like the others, it starts as DBNull rather
                // than false.
                this.columnOnLineInd = new global::System.Data.DataColumn("OnLineInd", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOnLineInd);
                this.columnAcuStatus = new global::System.Data.DataColumn("AcuStatus", typeof(short), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAcuStatus);
                this.columnNet2NotificationType = new global::System.Data.DataColumn("Net2NotificationType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNet2NotificationType);
                this.columnBase64EasyproxDiagValues = new global::System.Data.DataColumn("Base64EasyproxDiagValues", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnBase64EasyproxDiagValues);
                this.columnDeviceAddress = new global::System.Data.DataColumn("DeviceAddress", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeviceAddress);
                this.columnDeviceSubAddress = new global::System.Data.DataColumn("DeviceSubAddress", typeof(short), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeviceSubAddress);
                this.columnEventDetail = new global::System.Data.DataColumn("EventDetail", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventDetail);
                // The last column added, so LinkedEventID takes ordinal 28 and the table ends with
                // 29 columns.
                this.columnLinkedEventID = new global::System.Data.DataColumn("LinkedEventID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLinkedEventID);
            }

            /// <summary>
            /// The base class calls this hook from NewRow, so each row built for this table is an
            /// EventRow bound to it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new EventRow(builder);
            }

            /// <summary>
            /// Reports EventRow to the base DataTable as the row type of this table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                return typeof(EventRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class EventRow : global::System.Data.DataRow {

            /// <summary>
            /// The owning table, cached once, so each accessor reaches the typed column properties
            /// without casting Table again.
            /// </summary>
            private EventDataTable tableEvent;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal EventRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // EventDataTable.NewRowFromBuilder is the caller here and passes a builder from
                // its own table, so Table is an EventDataTable and the cast holds.
                this.tableEvent = ((EventDataTable)(this.Table));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int EventID {
                get {
                    try {
                        // Unboxes the stored int. A DBNull cell makes the cast throw
                        // InvalidCastException, which is rethrown as StrongTypingException naming
                        // the column, so check IsEventIDNull first when the value may be absent.
                        return ((int)(this[this.tableEvent.EventIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventID\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    // Writes through the base indexer into the row's current version. Clearing the
                    // cell goes through SetEventIDNull, since an int cannot carry DBNull.
                    this[this.tableEvent.EventIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string EventDescription {
                get {
                    try {
                        // Casting DBNull to string also throws, so an absent description surfaces
                        // as StrongTypingException rather than null.
                        return ((string)(this[this.tableEvent.EventDescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventDescription\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.EventDescriptionColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime EventDateTime {
                get {
                    try {
                        // Unboxes the stored DateTime. A DBNull cell throws StrongTypingException,
                        // so check IsEventDateTimeNull first.
                        return ((global::System.DateTime)(this[this.tableEvent.EventDateTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventDateTime\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    // Stores the DateTime as given. EventDate and EventTime are left unchanged.
                    this[this.tableEvent.EventDateTimeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string EventDate {
                get {
                    try {
                        // Returns the date text exactly as stored, with no parsing. DBNull throws.
                        return ((string)(this[this.tableEvent.EventDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventDate\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.EventDateColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string EventTime {
                get {
                    try {
                        // Returns the time text exactly as stored. DBNull throws
                        // StrongTypingException.
                        return ((string)(this[this.tableEvent.EventTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventTime\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.EventTimeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public short EventType {
                get {
                    try {
                        // Unboxes as short, matching the column's storage type. A DBNull cell
                        // throws, which is what a fresh row from NewEventRow gives until EventType
                        // is written.
                        return ((short)(this[this.tableEvent.EventTypeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventType\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    // Takes a short, so an enum value needs an explicit cast, for example
                    // row.EventType = (short)Net2EventTypes.TandA.
                    this[this.tableEvent.EventTypeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public short EventSubType {
                get {
                    try {
                        // Unboxes as short. A result equal to (short)Net2EventSubTypes.In or
                        // (short)Net2EventSubTypes.Out matches those enum members, and DBNull
                        // throws.
                        return ((short)(this[this.tableEvent.EventSubTypeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventSubType\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    // Takes a short, so an enum sub-type is stored as (short)Net2EventSubTypes.Out
                    // or similar.
                    this[this.tableEvent.EventSubTypeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Address {
                get {
                    try {
                        // Unboxes the int at ordinal 7. DBNull throws StrongTypingException.
                        return ((int)(this[this.tableEvent.AddressColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Address\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.AddressColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public short SubAddr {
                get {
                    try {
                        // Unboxes the short at ordinal 8. DBNull throws.
                        return ((short)(this[this.tableEvent.SubAddrColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SubAddr\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.SubAddrColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string DeviceName {
                get {
                    try {
                        // Returns the stored device name. An absent name throws rather than
                        // returning null.
                        return ((string)(this[this.tableEvent.DeviceNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DeviceName\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.DeviceNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UserID {
                get {
                    try {
                        // Unboxes the int at ordinal 10. Check IsUserIDNull first for events that
                        // may carry no user.
                        return ((int)(this[this.tableEvent.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.UserIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string UserName {
                get {
                    try {
                        // Returns the stored user name. DBNull throws StrongTypingException.
                        return ((string)(this[this.tableEvent.UserNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserName\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.UserNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CardNo {
                get {
                    try {
                        // Unboxes the int at ordinal 12. DBNull throws.
                        return ((int)(this[this.tableEvent.CardNoColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CardNo\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.CardNoColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Details {
                get {
                    try {
                        // Reads the Details column, not EventDetail. DBNull throws.
                        return ((string)(this[this.tableEvent.DetailsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Details\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.DetailsColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int IOBoardID {
                get {
                    try {
                        // Unboxes the int at ordinal 14. DBNull throws.
                        return ((int)(this[this.tableEvent.IOBoardIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'IOBoardID\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.IOBoardIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int InputID {
                get {
                    try {
                        // Unboxes the int at ordinal 15. DBNull throws.
                        return ((int)(this[this.tableEvent.InputIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'InputID\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.InputIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int OutputID {
                get {
                    try {
                        // Unboxes the int at ordinal 16. DBNull throws.
                        return ((int)(this[this.tableEvent.OutputIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OutputID\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.OutputIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string FirstName {
                get {
                    try {
                        // Returns FirstName as stored. The table does not combine it with
                        // MiddleName or Surname into UserName.
                        return ((string)(this[this.tableEvent.FirstNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'FirstName\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.FirstNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string MiddleName {
                get {
                    try {
                        // Returns MiddleName as stored. A row with no middle name holds DBNull and
                        // throws here, so check IsMiddleNameNull first.
                        return ((string)(this[this.tableEvent.MiddleNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MiddleName\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.MiddleNameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Surname {
                get {
                    try {
                        // Returns Surname as stored. DBNull throws.
                        return ((string)(this[this.tableEvent.SurnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Surname\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.SurnameColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int LinkedEvent {
                get {
                    try {
                        // Reads the LinkedEvent column at ordinal 20, not LinkedEventID. DBNull
                        // throws.
                        return ((int)(this[this.tableEvent.LinkedEventColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LinkedEvent\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.LinkedEventColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool OnLineInd {
                get {
                    try {
                        // Unboxes the bool. A DBNull cell throws StrongTypingException rather than
                        // reading as false.
                        return ((bool)(this[this.tableEvent.OnLineIndColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OnLineInd\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    // Writing true or false replaces DBNull. Use SetOnLineIndNull to return the
                    // cell to the unknown state.
                    this[this.tableEvent.OnLineIndColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public short AcuStatus {
                get {
                    try {
                        // Unboxes the short at ordinal 22. DBNull throws.
                        return ((short)(this[this.tableEvent.AcuStatusColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AcuStatus\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.AcuStatusColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Net2NotificationType {
                get {
                    try {
                        // Returns the stored text. DBNull throws.
                        return ((string)(this[this.tableEvent.Net2NotificationTypeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Net2NotificationType\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.Net2NotificationTypeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Base64EasyproxDiagValues {
                get {
                    try {
                        // Returns the stored string as is, with no decoding. DBNull throws.
                        return ((string)(this[this.tableEvent.Base64EasyproxDiagValuesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Base64EasyproxDiagValues\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.Base64EasyproxDiagValuesColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int DeviceAddress {
                get {
                    try {
                        // Reads DeviceAddress at ordinal 25, a separate cell from Address. DBNull
                        // throws.
                        return ((int)(this[this.tableEvent.DeviceAddressColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DeviceAddress\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.DeviceAddressColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public short DeviceSubAddress {
                get {
                    try {
                        // Reads DeviceSubAddress at ordinal 26, separate from SubAddr. DBNull
                        // throws.
                        return ((short)(this[this.tableEvent.DeviceSubAddressColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DeviceSubAddress\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.DeviceSubAddressColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string EventDetail {
                get {
                    try {
                        // Reads EventDetail at ordinal 27, not Details. DBNull throws.
                        return ((string)(this[this.tableEvent.EventDetailColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EventDetail\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.EventDetailColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int LinkedEventID {
                get {
                    try {
                        // Unboxes the int at ordinal 28. DBNull throws, so check
                        // IsLinkedEventIDNull first.
                        return ((int)(this[this.tableEvent.LinkedEventIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LinkedEventID\' in table \'Event\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableEvent.LinkedEventIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventIDNull() {
                // True when EventID holds DBNull, as it does on a fresh row or after
                // SetEventIDNull.
                return this.IsNull(this.tableEvent.EventIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventIDNull() {
                // Stores DBNull. IsEventIDNull then returns true and the EventID getter throws
                // until a value is written again.
                this[this.tableEvent.EventIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventDescriptionNull() {
                // Lets callers tell an absent description from an empty string without triggering
                // the getter's exception.
                return this.IsNull(this.tableEvent.EventDescriptionColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventDescriptionNull() {
                this[this.tableEvent.EventDescriptionColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventDateTimeNull() {
                // Check this before reading EventDateTime on rows where it may be unset.
                return this.IsNull(this.tableEvent.EventDateTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventDateTimeNull() {
                this[this.tableEvent.EventDateTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventDateNull() {
                // True when EventDate holds DBNull, regardless of whether EventDateTime is set.
                return this.IsNull(this.tableEvent.EventDateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventDateNull() {
                this[this.tableEvent.EventDateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventTimeNull() {
                // True when EventTime holds DBNull.
                return this.IsNull(this.tableEvent.EventTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventTimeNull() {
                this[this.tableEvent.EventTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventTypeNull() {
                // Check this before casting EventType to Net2EventTypes, since the getter throws
                // on DBNull.
                return this.IsNull(this.tableEvent.EventTypeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventTypeNull() {
                this[this.tableEvent.EventTypeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventSubTypeNull() {
                // Check this before casting EventSubType to Net2EventSubTypes.
                return this.IsNull(this.tableEvent.EventSubTypeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventSubTypeNull() {
                this[this.tableEvent.EventSubTypeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAddressNull() {
                // True when Address holds DBNull.
                return this.IsNull(this.tableEvent.AddressColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAddressNull() {
                this[this.tableEvent.AddressColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSubAddrNull() {
                // True when SubAddr holds DBNull.
                return this.IsNull(this.tableEvent.SubAddrColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSubAddrNull() {
                this[this.tableEvent.SubAddrColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDeviceNameNull() {
                // True when DeviceName holds DBNull.
                return this.IsNull(this.tableEvent.DeviceNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDeviceNameNull() {
                this[this.tableEvent.DeviceNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserIDNull() {
                // True when UserID holds DBNull, for example on an event row with no user written.
                return this.IsNull(this.tableEvent.UserIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserIDNull() {
                this[this.tableEvent.UserIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserNameNull() {
                // True when UserName holds DBNull.
                return this.IsNull(this.tableEvent.UserNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserNameNull() {
                this[this.tableEvent.UserNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCardNoNull() {
                // True when CardNo holds DBNull.
                return this.IsNull(this.tableEvent.CardNoColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCardNoNull() {
                this[this.tableEvent.CardNoColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDetailsNull() {
                // True when Details holds DBNull.
                return this.IsNull(this.tableEvent.DetailsColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDetailsNull() {
                this[this.tableEvent.DetailsColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsIOBoardIDNull() {
                // True when IOBoardID holds DBNull.
                return this.IsNull(this.tableEvent.IOBoardIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetIOBoardIDNull() {
                this[this.tableEvent.IOBoardIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsInputIDNull() {
                // True when InputID holds DBNull.
                return this.IsNull(this.tableEvent.InputIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetInputIDNull() {
                this[this.tableEvent.InputIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOutputIDNull() {
                // True when OutputID holds DBNull.
                return this.IsNull(this.tableEvent.OutputIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOutputIDNull() {
                this[this.tableEvent.OutputIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFirstNameNull() {
                // True when FirstName holds DBNull.
                return this.IsNull(this.tableEvent.FirstNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFirstNameNull() {
                this[this.tableEvent.FirstNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMiddleNameNull() {
                // True when MiddleName holds DBNull.
                return this.IsNull(this.tableEvent.MiddleNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMiddleNameNull() {
                this[this.tableEvent.MiddleNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSurnameNull() {
                // True when Surname holds DBNull.
                return this.IsNull(this.tableEvent.SurnameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSurnameNull() {
                this[this.tableEvent.SurnameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLinkedEventNull() {
                // True when LinkedEvent holds DBNull.
                return this.IsNull(this.tableEvent.LinkedEventColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLinkedEventNull() {
                this[this.tableEvent.LinkedEventColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOnLineIndNull() {
                // Distinguishes an unknown OnLineInd from a stored false, which the bool getter
                // cannot express.
                return this.IsNull(this.tableEvent.OnLineIndColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOnLineIndNull() {
                // Returns OnLineInd to DBNull. The getter then throws instead of returning the
                // last bool.
                this[this.tableEvent.OnLineIndColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAcuStatusNull() {
                // True when AcuStatus holds DBNull.
                return this.IsNull(this.tableEvent.AcuStatusColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAcuStatusNull() {
                this[this.tableEvent.AcuStatusColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsNet2NotificationTypeNull() {
                // True when Net2NotificationType holds DBNull.
                return this.IsNull(this.tableEvent.Net2NotificationTypeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetNet2NotificationTypeNull() {
                this[this.tableEvent.Net2NotificationTypeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsBase64EasyproxDiagValuesNull() {
                // True when Base64EasyproxDiagValues holds DBNull.
                return this.IsNull(this.tableEvent.Base64EasyproxDiagValuesColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetBase64EasyproxDiagValuesNull() {
                this[this.tableEvent.Base64EasyproxDiagValuesColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDeviceAddressNull() {
                // True when DeviceAddress holds DBNull.
                return this.IsNull(this.tableEvent.DeviceAddressColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDeviceAddressNull() {
                this[this.tableEvent.DeviceAddressColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDeviceSubAddressNull() {
                // True when DeviceSubAddress holds DBNull.
                return this.IsNull(this.tableEvent.DeviceSubAddressColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDeviceSubAddressNull() {
                this[this.tableEvent.DeviceSubAddressColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEventDetailNull() {
                // True when EventDetail holds DBNull.
                return this.IsNull(this.tableEvent.EventDetailColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEventDetailNull() {
                this[this.tableEvent.EventDetailColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLinkedEventIDNull() {
                // True when LinkedEventID holds DBNull.
                return this.IsNull(this.tableEvent.LinkedEventIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLinkedEventIDNull() {
                // Clears LinkedEventID to DBNull and leaves LinkedEvent unchanged.
                this[this.tableEvent.LinkedEventIDColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
