// Typed DataSet in the style of the designer's generated code; only the tables, columns and
// members that the callers use are declared (the .xsd and its generated file are not in the source).
namespace Zalleren.Net2.OemClientLibrary {


    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    public partial class UsersSet : global::System.Data.DataSet {

        // Element names of a user in the user XML that the server reads (Zalleren.Net2.Core).
        public const string T_USERID = "UserID";
        /// <summary>
        /// Each T_ value is a const, so an assembly that reads one has the string copied in when
        /// that assembly is built. Editing a value here reaches such a caller only after the caller
        /// is rebuilt. "UserName" is not the name of any column that UserDataTable.InitClass
        /// creates, so User.Columns[T_USERNAME] returns null.
        /// </summary>
        public const string T_USERNAME = "UserName";
        /// <summary>
        /// Like UserName, "UserType" names no column in the User table. A value carried under this
        /// element cannot be held in a UserRow through any of the typed properties below.
        /// </summary>
        public const string T_USERTYPE = "UserType";
        /// <summary>
        /// No column in UserDataTable is called Token. This name therefore lines up only with data
        /// kept outside the typed table.
        /// </summary>
        public const string T_TOKEN = "Token";
        /// <summary>
        /// The string equals the name of the ActivateDate column. User.Columns[T_ACTIVATEDATE]
        /// therefore returns the same DataColumn as User.ActivateDateColumn. Reading a row through
        /// it yields a DateTime, or DBNull when the value is unset.
        /// </summary>
        public const string T_ACTIVATEDATE = "ActivateDate";
        /// <summary>
        /// Same string as the ExpiryDate column, so the constant can index a row directly.
        /// row[T_EXPIRYDATE] returns DBNull.Value for an unset value, whereas the typed ExpiryDate
        /// property throws StrongTypingException.
        /// </summary>
        public const string T_EXPIRYDATE = "ExpiryDate";
        /// <summary>
        /// "PIN" names the string PIN column at ordinal 16, not the separate __userPin column. A
        /// lookup by this constant reaches only the first of the two.
        /// </summary>
        public const string T_PIN = "PIN";
        /// <summary>
        /// Matches the Surname column. The __userSurname column is a different DataColumn, and
        /// nothing in this class copies values between the two.
        /// </summary>
        public const string T_SURNAME = "Surname";
        /// <summary>
        /// The constant is called FORENAME but its value is "FirstName". That is the name of the
        /// FirstName column, not of __userForenames, so a lookup by this constant finds
        /// FirstNameColumn.
        /// </summary>
        public const string T_FORENAME = "FirstName";
        /// <summary>
        /// Matches the MiddleName column. The __userMiddlenames column differs in its prefix and in
        /// its spelling, so this constant never finds it.
        /// </summary>
        public const string T_MIDDLENAME = "MiddleName";
        /// <summary>
        /// Company has no column in UserDataTable. Of the constants from here down to T_COUNTRY,
        /// only Telephone, Extension and Fax share their string with a column.
        /// </summary>
        public const string T_COMPANY = "Company";
        /// <summary>
        /// Names the Telephone column at ordinal 17. The table also holds __userTelephone1 and
        /// __userTelephone2, which this constant does not reach.
        /// </summary>
        public const string T_TELEPHONE = "Telephone";
        /// <summary>
        /// Names the Extension column. The table's __userExtension1 column has a different name and
        /// is not found through this constant.
        /// </summary>
        public const string T_EXTENSION = "Extension";
        /// <summary>
        /// Mobile matches no column in the User table. row[T_MOBILE] on a UserRow throws
        /// ArgumentException, because the column name is not in the row's table.
        /// </summary>
        public const string T_MOBILE = "Mobile";
        /// <summary>
        /// Names the Fax column at ordinal 19. No fax column exists among the double-underscore
        /// columns.
        /// </summary>
        public const string T_FAX = "Fax";
        /// <summary>
        /// Email has no column in the User table. A value under this element has nowhere to go in a
        /// UserRow.
        /// </summary>
        public const string T_EMAIL = "Email";
        /// <summary>
        /// Position matches no column that InitClass creates.
        /// </summary>
        public const string T_POSITION = "Position";
        /// <summary>
        /// Description matches no column that InitClass creates. User.Columns[T_DESCRIPTION]
        /// returns null.
        /// </summary>
        public const string T_DESCRIPTION = "Description";
        /// <summary>
        /// Address1, Address2 and Address3 are three separate element names, and none has a column
        /// in UserDataTable.
        /// </summary>
        public const string T_ADDRESS1 = "Address1";
        public const string T_ADDRESS2 = "Address2";
        public const string T_ADDRESS3 = "Address3";
        /// <summary>
        /// State and County are separate element names. Neither matches a column in the User table.
        /// </summary>
        public const string T_STATE = "State";
        public const string T_COUNTY = "County";
        /// <summary>
        /// Postcode has no column in the User table.
        /// </summary>
        public const string T_POSTCODE = "Postcode";
        /// <summary>
        /// Country has no column in the User table. It is the last of the contact names that begin
        /// at T_COMPANY.
        /// </summary>
        public const string T_COUNTRY = "Country";
        /// <summary>
        /// The ExtraField names run from 1 to 14, like the columns Field1_100 to Field14_50, but
        /// the strings differ. User.Columns["ExtraField1"] therefore returns null, and this class
        /// makes no pairing between the two sets.
        /// </summary>
        public const string T_EXTRAFIELD1 = "ExtraField1";
        public const string T_EXTRAFIELD2 = "ExtraField2";
        public const string T_EXTRAFIELD3 = "ExtraField3";
        public const string T_EXTRAFIELD4 = "ExtraField4";
        public const string T_EXTRAFIELD5 = "ExtraField5";
        public const string T_EXTRAFIELD6 = "ExtraField6";
        public const string T_EXTRAFIELD7 = "ExtraField7";
        public const string T_EXTRAFIELD8 = "ExtraField8";
        public const string T_EXTRAFIELD9 = "ExtraField9";
        public const string T_EXTRAFIELD10 = "ExtraField10";
        public const string T_EXTRAFIELD11 = "ExtraField11";
        public const string T_EXTRAFIELD12 = "ExtraField12";
        public const string T_EXTRAFIELD13 = "ExtraField13";
        public const string T_EXTRAFIELD14 = "ExtraField14";
        /// <summary>
        /// "IsAccessLevelUser" is exactly the name of the bool column at ordinal 34, so this
        /// constant can look that column up. The separate __userIsAccess bool column is not reached
        /// by it.
        /// </summary>
        public const string T_ACCESSLEVELUSER = "IsAccessLevelUser";
        /// <summary>
        /// TemplateUser matches no column in UserDataTable.
        /// </summary>
        public const string T_TEMPLATEUSER = "TemplateUser";
        /// <summary>
        /// AlertAntiPassback has no column. The table's anti-passback flags are AntiPassbackUser
        /// and __antiPassbackInd, whose names differ from this one.
        /// </summary>
        public const string T_ALERTANTIPASSBACK = "AlertAntiPassback";
        /// <summary>
        /// CanBeEscort and EscortRequired are two separate element names. Neither has a column in
        /// the User table.
        /// </summary>
        public const string T_CANBEESCORT = "CanBeEscort";
        public const string T_ESCORTREQUIRED = "EscortRequired";
        /// <summary>
        /// IgnoreInAntiPassback matches no column in the User table.
        /// </summary>
        public const string T_IGNOREINANTIPASSBACK = "IgnoreInAntiPassback";
        /// <summary>
        /// Disabled has no column. The table's Active and __userActiveInd bools have other names,
        /// and nothing in this class converts between them and this element.
        /// </summary>
        public const string T_DISABLED = "Disabled";
        /// <summary>
        /// Language matches no column in the User table.
        /// </summary>
        public const string T_LANGUAGE = "Language";
        /// <summary>
        /// HostingASelectorName matches no column in the User table. It is the last of the
        /// element-name constants.
        /// </summary>
        public const string T_HOSTINGASELECTORNAME = "HostingASelectorName";

        /// <summary>
        /// Caches the one table this set holds, so the User property needn't search Tables by name
        /// on every call. InitClass sets it when the set is built, and InitVars resets it after
        /// Clone. Without that reset, a clone's User property could hand back a table that is not
        /// in the clone's own Tables.
        /// </summary>
        private UserDataTable tableUser;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public UsersSet() {
            // BeginInit and EndInit bracket InitClass, so the table is added while the set is
            // initialising. Once the constructor returns, Tables holds exactly one table, named
            // User, and tableUser refers to it.
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// DesignerSerializationVisibility.Content tells a designer to serialize the contents of
        /// the returned table rather than assign the property; the property has no setter anyway.
        /// DebuggerNonUserCode, on this and the other members, lets the debugger step over them
        /// when it is set to show only user code.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public UserDataTable User {
            get {
                // Returns the cached field without checking Tables. The result is null only after
                // InitVars has run on a set whose Tables had no entry named "User".
                return this.tableUser;
            }
        }

        /// <summary>
        /// Copies the schema (the User table and its columns) but no rows. base.Clone builds the
        /// new object from the runtime type, which is why the cast to UsersSet holds. InitVars then
        /// points the clone's tableUser at the table in the clone's own Tables.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override global::System.Data.DataSet Clone() {
            UsersSet cln = ((UsersSet)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal void InitVars() {
            // Tables["User"] returns null when no table has that name, and casting null leaves
            // tableUser null; the null test then skips the column rebinding. A table named User
            // that is not a UserDataTable makes the cast throw InvalidCastException.
            this.tableUser = ((UserDataTable)(base.Tables["User"]));
            if ((this.tableUser != null)) {
                // Rebinding the table's column fields matters because every typed row property
                // reads through them. Skipping this step would leave fields that refer to
                // DataColumn objects not in this table's Columns.
                this.tableUser.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            // WriteXml uses DataSetName as the root element and the table name for each row's
            // element. Written data therefore takes the form
            // <UsersSet><User><UserID>5</UserID>...</User></UsersSet>, and columns whose value is
            // DBNull are left out.
            this.DataSetName = "UsersSet";
            // The table is created, stored in the field, and added to Tables, so the field and
            // Tables share one object. The name "User" is set in the table's own constructor, and
            // InitVars uses that name as its key to find the table again.
            this.tableUser = new UserDataTable();
            base.Tables.Add(this.tableUser);
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class UserDataTable : global::System.Data.TypedTableBase<UserRow> {
            /// <summary>
            /// Each field caches the DataColumn that InitClass creates, so row properties reach
            /// their column by reference instead of by name. The order of the Columns.Add calls in
            /// InitClass, not the order of these declarations, sets each column's ordinal.
            /// </summary>
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnFirstName;
            private global::System.Data.DataColumn columnSurname;
            private global::System.Data.DataColumn columnMiddleName;
            private global::System.Data.DataColumn columnActivateDate;
            private global::System.Data.DataColumn columnExpiryDate;
            private global::System.Data.DataColumn columnAccessLevelID;
            private global::System.Data.DataColumn columnAccessLevelName;
            private global::System.Data.DataColumn columnActive;
            private global::System.Data.DataColumn columnDepartmentID;
            private global::System.Data.DataColumn columnDepartmentName;
            private global::System.Data.DataColumn columnLastAreaID;
            private global::System.Data.DataColumn columnLastArea;
            private global::System.Data.DataColumn columnAntiPassbackUser;
            private global::System.Data.DataColumn columnAlarmUser;
            private global::System.Data.DataColumn columnPicture;
            private global::System.Data.DataColumn columnPIN;
            private global::System.Data.DataColumn columnTelephone;
            private global::System.Data.DataColumn columnExtension;
            private global::System.Data.DataColumn columnFax;
            /// <summary>
            /// The _100, _50 and _Memo endings are only part of the names. InitClass gives all
            /// fourteen of these columns type string and sets no MaxLength, so a 200-character
            /// value fits in Field3_50 just as it does in Field1_100.
            /// </summary>
            private global::System.Data.DataColumn columnField1_100;
            private global::System.Data.DataColumn columnField2_100;
            private global::System.Data.DataColumn columnField3_50;
            private global::System.Data.DataColumn columnField4_50;
            private global::System.Data.DataColumn columnField5_50;
            private global::System.Data.DataColumn columnField6_50;
            private global::System.Data.DataColumn columnField7_50;
            private global::System.Data.DataColumn columnField8_50;
            private global::System.Data.DataColumn columnField9_50;
            private global::System.Data.DataColumn columnField10_50;
            private global::System.Data.DataColumn columnField11_50;
            private global::System.Data.DataColumn columnField12_50;
            private global::System.Data.DataColumn columnField13_Memo;
            private global::System.Data.DataColumn columnField14_50;
            /// <summary>
            /// Bool column whose name equals T_ACCESSLEVELUSER. Its typed null test is named
            /// IsIsAccessLevelUserNull, with the Is doubled.
            /// </summary>
            private global::System.Data.DataColumn columnIsAccessLevelUser;
            private global::System.Data.DataColumn columnImageData;
            private global::System.Data.DataColumn columnLastAccessTime;
            /// <summary>
            /// UserGUID is the only column of type Guid. Its getter unboxes a Guid, or throws
            /// StrongTypingException for DBNull.
            /// </summary>
            private global::System.Data.DataColumn columnUserGUID;
            private global::System.Data.DataColumn columnLastUpdated;
            private global::System.Data.DataColumn columnGlobal;
            /// <summary>
            /// The double-underscore fields form a second set of columns, many with names echoing a
            /// column above, such as __userId beside UserID and __userForenames beside FirstName.
            /// Each is its own DataColumn, and no code in this class keeps a pair in step.
            /// </summary>
            private global::System.Data.DataColumn column__userId;
            private global::System.Data.DataColumn column__departmentId;
            private global::System.Data.DataColumn column__antiPassbackInd;
            private global::System.Data.DataColumn column__alarmUserInd;
            private global::System.Data.DataColumn column__lockdownExempt;
            private global::System.Data.DataColumn column__userForenames;
            private global::System.Data.DataColumn column__userMiddlenames;
            private global::System.Data.DataColumn column__userSurname;
            private global::System.Data.DataColumn column__userTelephone1;
            private global::System.Data.DataColumn column__userExtension1;
            private global::System.Data.DataColumn column__userPin;
            private global::System.Data.DataColumn column__userImageFile;
            private global::System.Data.DataColumn column__userDateActive;
            private global::System.Data.DataColumn column__userActiveInd;
            private global::System.Data.DataColumn column__userDateDeactive;
            private global::System.Data.DataColumn column__userTelephone2;
            /// <summary>
            /// The first two custom fields carry a leading zero (01, 02) and the rest do not (3 to
            /// 25). A name built as "__userCustomField" + n.ToString("00") finds the columns for n
            /// = 1 and n = 2 but gets null for n = 3, because it asks for "03".
            /// </summary>
            private global::System.Data.DataColumn column__userCustomField01;
            private global::System.Data.DataColumn column__userCustomField02;
            private global::System.Data.DataColumn column__userCustomField3;
            private global::System.Data.DataColumn column__userCustomField4;
            private global::System.Data.DataColumn column__userCustomField5;
            private global::System.Data.DataColumn column__userCustomField6;
            private global::System.Data.DataColumn column__userCustomField7;
            private global::System.Data.DataColumn column__userCustomField8;
            private global::System.Data.DataColumn column__userCustomField9;
            private global::System.Data.DataColumn column__userCustomField10;
            private global::System.Data.DataColumn column__userCustomField11;
            private global::System.Data.DataColumn column__userCustomField12;
            private global::System.Data.DataColumn column__userCustomField13;
            private global::System.Data.DataColumn column__userCustomField14;
            private global::System.Data.DataColumn column__userCustomField15;
            private global::System.Data.DataColumn column__userCustomField16;
            private global::System.Data.DataColumn column__userCustomField17;
            private global::System.Data.DataColumn column__userCustomField18;
            private global::System.Data.DataColumn column__userCustomField19;
            private global::System.Data.DataColumn column__userCustomField20;
            private global::System.Data.DataColumn column__userCustomField21;
            private global::System.Data.DataColumn column__userCustomField22;
            private global::System.Data.DataColumn column__userCustomField23;
            private global::System.Data.DataColumn column__userCustomField24;
            private global::System.Data.DataColumn column__userCustomField25;
            private global::System.Data.DataColumn column__userIsAccess;
            /// <summary>
            /// CardNumber and CardTypeID are int columns. A card number with leading zeros loses
            /// them, and one above 2147483647 cannot be held.
            /// </summary>
            private global::System.Data.DataColumn columnCardNumber;
            private global::System.Data.DataColumn columnCardTypeID;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public UserDataTable() {
                // TableName is set before InitClass, so the table already carries the name "User"
                // when the columns are added. UsersSet.InitVars finds the table by that name after
                // a Clone, so renaming it here breaks that lookup.
                this.TableName = "User";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Returns the cached column, which row properties use and which callers can pass to
            /// row[...] or Select. After a Clone, InitVars has rebound it to the clone's own
            /// column. It is null only when InitVars ran on a table that lacked the named column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FirstNameColumn {
                get {
                    return this.columnFirstName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SurnameColumn {
                get {
                    return this.columnSurname;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn MiddleNameColumn {
                get {
                    return this.columnMiddleName;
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
            /// AccessLevelID is an int column, and AccessLevelName is a separate string column
            /// beside it. No relation or constraint in this table ties the ID to the name.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AccessLevelIDColumn {
                get {
                    return this.columnAccessLevelID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AccessLevelNameColumn {
                get {
                    return this.columnAccessLevelName;
                }
            }

            /// <summary>
            /// Active is a bool column that allows DBNull, so a row can hold true, false or no
            /// value at all.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ActiveColumn {
                get {
                    return this.columnActive;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DepartmentIDColumn {
                get {
                    return this.columnDepartmentID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DepartmentNameColumn {
                get {
                    return this.columnDepartmentName;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn LastAreaIDColumn {
                get {
                    return this.columnLastAreaID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn LastAreaColumn {
                get {
                    return this.columnLastArea;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AntiPassbackUserColumn {
                get {
                    return this.columnAntiPassbackUser;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AlarmUserColumn {
                get {
                    return this.columnAlarmUser;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PictureColumn {
                get {
                    return this.columnPicture;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PINColumn {
                get {
                    return this.columnPIN;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TelephoneColumn {
                get {
                    return this.columnTelephone;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ExtensionColumn {
                get {
                    return this.columnExtension;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FaxColumn {
                get {
                    return this.columnFax;
                }
            }

            /// <summary>
            /// Field1_100 sits at ordinal 20. Each FieldN column sits at ordinal 19 + N, so
            /// Field14_50 is at 33.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field1_100Column {
                get {
                    return this.columnField1_100;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field2_100Column {
                get {
                    return this.columnField2_100;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field3_50Column {
                get {
                    return this.columnField3_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field4_50Column {
                get {
                    return this.columnField4_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field5_50Column {
                get {
                    return this.columnField5_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field6_50Column {
                get {
                    return this.columnField6_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field7_50Column {
                get {
                    return this.columnField7_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field8_50Column {
                get {
                    return this.columnField8_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field9_50Column {
                get {
                    return this.columnField9_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field10_50Column {
                get {
                    return this.columnField10_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field11_50Column {
                get {
                    return this.columnField11_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field12_50Column {
                get {
                    return this.columnField12_50;
                }
            }

            /// <summary>
            /// Field13_Memo has type string like the _50 columns. Nothing in this class stores or
            /// limits it differently from them.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field13_MemoColumn {
                get {
                    return this.columnField13_Memo;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn Field14_50Column {
                get {
                    return this.columnField14_50;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn IsAccessLevelUserColumn {
                get {
                    return this.columnIsAccessLevelUser;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ImageDataColumn {
                get {
                    return this.columnImageData;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn LastAccessTimeColumn {
                get {
                    return this.columnLastAccessTime;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn UserGUIDColumn {
                get {
                    return this.columnUserGUID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn LastUpdatedColumn {
                get {
                    return this.columnLastUpdated;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn GlobalColumn {
                get {
                    return this.columnGlobal;
                }
            }

            /// <summary>
            /// __userId is an int column apart from UserID. Setting one leaves the other unchanged.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userIdColumn {
                get {
                    return this.column__userId;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __departmentIdColumn {
                get {
                    return this.column__departmentId;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __antiPassbackIndColumn {
                get {
                    return this.column__antiPassbackInd;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __alarmUserIndColumn {
                get {
                    return this.column__alarmUserInd;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __lockdownExemptColumn {
                get {
                    return this.column__lockdownExempt;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userForenamesColumn {
                get {
                    return this.column__userForenames;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userMiddlenamesColumn {
                get {
                    return this.column__userMiddlenames;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userSurnameColumn {
                get {
                    return this.column__userSurname;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userTelephone1Column {
                get {
                    return this.column__userTelephone1;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userExtension1Column {
                get {
                    return this.column__userExtension1;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userPinColumn {
                get {
                    return this.column__userPin;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userImageFileColumn {
                get {
                    return this.column__userImageFile;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userDateActiveColumn {
                get {
                    return this.column__userDateActive;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userActiveIndColumn {
                get {
                    return this.column__userActiveInd;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userDateDeactiveColumn {
                get {
                    return this.column__userDateDeactive;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userTelephone2Column {
                get {
                    return this.column__userTelephone2;
                }
            }

            /// <summary>
            /// The property name keeps the column's leading zero. Code must say
            /// __userCustomField01Column and __userCustomField02Column, but
            /// __userCustomField3Column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField01Column {
                get {
                    return this.column__userCustomField01;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField02Column {
                get {
                    return this.column__userCustomField02;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField3Column {
                get {
                    return this.column__userCustomField3;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField4Column {
                get {
                    return this.column__userCustomField4;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField5Column {
                get {
                    return this.column__userCustomField5;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField6Column {
                get {
                    return this.column__userCustomField6;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField7Column {
                get {
                    return this.column__userCustomField7;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField8Column {
                get {
                    return this.column__userCustomField8;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField9Column {
                get {
                    return this.column__userCustomField9;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField10Column {
                get {
                    return this.column__userCustomField10;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField11Column {
                get {
                    return this.column__userCustomField11;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField12Column {
                get {
                    return this.column__userCustomField12;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField13Column {
                get {
                    return this.column__userCustomField13;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField14Column {
                get {
                    return this.column__userCustomField14;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField15Column {
                get {
                    return this.column__userCustomField15;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField16Column {
                get {
                    return this.column__userCustomField16;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField17Column {
                get {
                    return this.column__userCustomField17;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField18Column {
                get {
                    return this.column__userCustomField18;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField19Column {
                get {
                    return this.column__userCustomField19;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField20Column {
                get {
                    return this.column__userCustomField20;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField21Column {
                get {
                    return this.column__userCustomField21;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField22Column {
                get {
                    return this.column__userCustomField22;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField23Column {
                get {
                    return this.column__userCustomField23;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField24Column {
                get {
                    return this.column__userCustomField24;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userCustomField25Column {
                get {
                    return this.column__userCustomField25;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn __userIsAccessColumn {
                get {
                    return this.column__userIsAccess;
                }
            }

            /// <summary>
            /// CardNumberColumn is at ordinal 82, next to CardTypeIDColumn at 83, the last column
            /// in the table.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CardNumberColumn {
                get {
                    return this.columnCardNumber;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CardTypeIDColumn {
                get {
                    return this.columnCardTypeID;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Count {
                get {
                    // Rows.Count includes rows marked Deleted until AcceptChanges removes them.
                    // With 3 accepted rows, Delete on one leaves Count at 3, and AcceptChanges
                    // then makes it 2. A row added and never accepted is removed at once by
                    // Delete.
                    return this.Rows.Count;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public UserRow this[int index] {
                get {
                    // Valid positions run from 0 to Count - 1; table[Count] throws
                    // IndexOutOfRangeException. The cast holds because NewRowFromBuilder makes
                    // every row a UserRow. The row returned may be in the Deleted state, and
                    // reading its typed properties then throws DeletedRowInaccessibleException.
                    return ((UserRow)(this.Rows[index]));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddUserRow(UserRow row) {
                // The row must come from this table's NewUserRow and not have been added already.
                // Rows.Add throws ArgumentException for a row that belongs to this or another
                // table. The table has no primary key or unique column, so two rows with the same
                // UserID are both kept.
                this.Rows.Add(row);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public UserRow NewUserRow() {
                // NewRow builds the row through NewRowFromBuilder, so the cast holds. The row is
                // detached, and every column starts as DBNull because InitClass sets no default
                // values. Reading UserID before setting it throws StrongTypingException. The row
                // joins the table only through AddUserRow.
                return ((UserRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                // Copies the columns but no rows. base.Clone makes the new instance through
                // CreateInstance, which is why the cast to UserDataTable holds. InitVars then
                // rebinds every cached column field to the clone's own Columns.
                UserDataTable cln = ((UserDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                // Overriding this makes the base class's Clone and Copy produce a UserDataTable,
                // whose constructor runs InitClass, instead of a plain DataTable.
                return new UserDataTable();
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                // Every cached column is re-read by name. Columns[name] returns null when the name
                // is absent, which leaves that field null and makes the typed properties that use
                // it fail. These names must match the ones given in InitClass.
                this.columnUserID = base.Columns["UserID"];
                this.columnFirstName = base.Columns["FirstName"];
                this.columnSurname = base.Columns["Surname"];
                this.columnMiddleName = base.Columns["MiddleName"];
                this.columnActivateDate = base.Columns["ActivateDate"];
                this.columnExpiryDate = base.Columns["ExpiryDate"];
                this.columnAccessLevelID = base.Columns["AccessLevelID"];
                this.columnAccessLevelName = base.Columns["AccessLevelName"];
                this.columnActive = base.Columns["Active"];
                this.columnDepartmentID = base.Columns["DepartmentID"];
                this.columnDepartmentName = base.Columns["DepartmentName"];
                this.columnLastAreaID = base.Columns["LastAreaID"];
                this.columnLastArea = base.Columns["LastArea"];
                this.columnAntiPassbackUser = base.Columns["AntiPassbackUser"];
                this.columnAlarmUser = base.Columns["AlarmUser"];
                this.columnPicture = base.Columns["Picture"];
                this.columnPIN = base.Columns["PIN"];
                this.columnTelephone = base.Columns["Telephone"];
                this.columnExtension = base.Columns["Extension"];
                this.columnFax = base.Columns["Fax"];
                this.columnField1_100 = base.Columns["Field1_100"];
                this.columnField2_100 = base.Columns["Field2_100"];
                this.columnField3_50 = base.Columns["Field3_50"];
                this.columnField4_50 = base.Columns["Field4_50"];
                this.columnField5_50 = base.Columns["Field5_50"];
                this.columnField6_50 = base.Columns["Field6_50"];
                this.columnField7_50 = base.Columns["Field7_50"];
                this.columnField8_50 = base.Columns["Field8_50"];
                this.columnField9_50 = base.Columns["Field9_50"];
                this.columnField10_50 = base.Columns["Field10_50"];
                this.columnField11_50 = base.Columns["Field11_50"];
                this.columnField12_50 = base.Columns["Field12_50"];
                this.columnField13_Memo = base.Columns["Field13_Memo"];
                this.columnField14_50 = base.Columns["Field14_50"];
                this.columnIsAccessLevelUser = base.Columns["IsAccessLevelUser"];
                this.columnImageData = base.Columns["ImageData"];
                this.columnLastAccessTime = base.Columns["LastAccessTime"];
                this.columnUserGUID = base.Columns["UserGUID"];
                this.columnLastUpdated = base.Columns["LastUpdated"];
                this.columnGlobal = base.Columns["Global"];
                // The double-underscore lookups follow the same rule. "__userId" and "UserID"
                // differ by more than case, so each field finds its own column.
                this.column__userId = base.Columns["__userId"];
                this.column__departmentId = base.Columns["__departmentId"];
                this.column__antiPassbackInd = base.Columns["__antiPassbackInd"];
                this.column__alarmUserInd = base.Columns["__alarmUserInd"];
                this.column__lockdownExempt = base.Columns["__lockdownExempt"];
                this.column__userForenames = base.Columns["__userForenames"];
                this.column__userMiddlenames = base.Columns["__userMiddlenames"];
                this.column__userSurname = base.Columns["__userSurname"];
                this.column__userTelephone1 = base.Columns["__userTelephone1"];
                this.column__userExtension1 = base.Columns["__userExtension1"];
                this.column__userPin = base.Columns["__userPin"];
                this.column__userImageFile = base.Columns["__userImageFile"];
                this.column__userDateActive = base.Columns["__userDateActive"];
                this.column__userActiveInd = base.Columns["__userActiveInd"];
                this.column__userDateDeactive = base.Columns["__userDateDeactive"];
                this.column__userTelephone2 = base.Columns["__userTelephone2"];
                // The 01 and 02 spellings here must match the ones in InitClass. Changing a
                // spelling in only one place leaves that field null in a cloned table.
                this.column__userCustomField01 = base.Columns["__userCustomField01"];
                this.column__userCustomField02 = base.Columns["__userCustomField02"];
                this.column__userCustomField3 = base.Columns["__userCustomField3"];
                this.column__userCustomField4 = base.Columns["__userCustomField4"];
                this.column__userCustomField5 = base.Columns["__userCustomField5"];
                this.column__userCustomField6 = base.Columns["__userCustomField6"];
                this.column__userCustomField7 = base.Columns["__userCustomField7"];
                this.column__userCustomField8 = base.Columns["__userCustomField8"];
                this.column__userCustomField9 = base.Columns["__userCustomField9"];
                this.column__userCustomField10 = base.Columns["__userCustomField10"];
                this.column__userCustomField11 = base.Columns["__userCustomField11"];
                this.column__userCustomField12 = base.Columns["__userCustomField12"];
                this.column__userCustomField13 = base.Columns["__userCustomField13"];
                this.column__userCustomField14 = base.Columns["__userCustomField14"];
                this.column__userCustomField15 = base.Columns["__userCustomField15"];
                this.column__userCustomField16 = base.Columns["__userCustomField16"];
                this.column__userCustomField17 = base.Columns["__userCustomField17"];
                this.column__userCustomField18 = base.Columns["__userCustomField18"];
                this.column__userCustomField19 = base.Columns["__userCustomField19"];
                this.column__userCustomField20 = base.Columns["__userCustomField20"];
                this.column__userCustomField21 = base.Columns["__userCustomField21"];
                this.column__userCustomField22 = base.Columns["__userCustomField22"];
                this.column__userCustomField23 = base.Columns["__userCustomField23"];
                this.column__userCustomField24 = base.Columns["__userCustomField24"];
                this.column__userCustomField25 = base.Columns["__userCustomField25"];
                this.column__userIsAccess = base.Columns["__userIsAccess"];
                this.columnCardNumber = base.Columns["CardNumber"];
                this.columnCardTypeID = base.Columns["CardTypeID"];
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // InitClass adds the columns in a fixed order, and that order sets the ordinals
                // used by ItemArray and row[int]: 0 is UserID, 1 FirstName, 4 ActivateDate, 40
                // __userId and 83 CardTypeID. Each column has a null expression, so it stores
                // rather than computes values. MappingType.Element makes WriteXml write it as a
                // child element. No column gets AllowDBNull = false, Unique, AutoIncrement or a
                // primary key.
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                // FirstName is a string column at ordinal 1, kept apart from __userForenames at
                // ordinal 45.
                this.columnFirstName = new global::System.Data.DataColumn("FirstName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFirstName);
                this.columnSurname = new global::System.Data.DataColumn("Surname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSurname);
                this.columnMiddleName = new global::System.Data.DataColumn("MiddleName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMiddleName);
                // ActivateDate is a DateTime column. InitClass sets no DateTimeMode, so the column
                // keeps the DataColumn default.
                this.columnActivateDate = new global::System.Data.DataColumn("ActivateDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnActivateDate);
                this.columnExpiryDate = new global::System.Data.DataColumn("ExpiryDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExpiryDate);
                // AccessLevelID is an int column. A string assigned through the untyped indexer is
                // converted by the column: "7" is stored as 7, while "x" makes the assignment
                // throw ArgumentException.
                this.columnAccessLevelID = new global::System.Data.DataColumn("AccessLevelID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccessLevelID);
                this.columnAccessLevelName = new global::System.Data.DataColumn("AccessLevelName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccessLevelName);
                // Active is a bool column at ordinal 8. With DBNull allowed, it has three states.
                this.columnActive = new global::System.Data.DataColumn("Active", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnActive);
                this.columnDepartmentID = new global::System.Data.DataColumn("DepartmentID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDepartmentID);
                this.columnDepartmentName = new global::System.Data.DataColumn("DepartmentName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDepartmentName);
                this.columnLastAreaID = new global::System.Data.DataColumn("LastAreaID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastAreaID);
                this.columnLastArea = new global::System.Data.DataColumn("LastArea", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastArea);
                this.columnAntiPassbackUser = new global::System.Data.DataColumn("AntiPassbackUser", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAntiPassbackUser);
                this.columnAlarmUser = new global::System.Data.DataColumn("AlarmUser", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlarmUser);
                this.columnPicture = new global::System.Data.DataColumn("Picture", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPicture);
                // PIN is stored as a string, so "0042" keeps its leading zeros, where an int
                // column would hold 42.
                this.columnPIN = new global::System.Data.DataColumn("PIN", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPIN);
                this.columnTelephone = new global::System.Data.DataColumn("Telephone", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTelephone);
                this.columnExtension = new global::System.Data.DataColumn("Extension", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExtension);
                this.columnFax = new global::System.Data.DataColumn("Fax", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFax);
                // The Field columns are all strings with no MaxLength, so the numbers in their
                // names set no limit here.
                this.columnField1_100 = new global::System.Data.DataColumn("Field1_100", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField1_100);
                this.columnField2_100 = new global::System.Data.DataColumn("Field2_100", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField2_100);
                this.columnField3_50 = new global::System.Data.DataColumn("Field3_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField3_50);
                this.columnField4_50 = new global::System.Data.DataColumn("Field4_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField4_50);
                this.columnField5_50 = new global::System.Data.DataColumn("Field5_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField5_50);
                this.columnField6_50 = new global::System.Data.DataColumn("Field6_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField6_50);
                this.columnField7_50 = new global::System.Data.DataColumn("Field7_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField7_50);
                this.columnField8_50 = new global::System.Data.DataColumn("Field8_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField8_50);
                this.columnField9_50 = new global::System.Data.DataColumn("Field9_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField9_50);
                this.columnField10_50 = new global::System.Data.DataColumn("Field10_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField10_50);
                this.columnField11_50 = new global::System.Data.DataColumn("Field11_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField11_50);
                this.columnField12_50 = new global::System.Data.DataColumn("Field12_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField12_50);
                this.columnField13_Memo = new global::System.Data.DataColumn("Field13_Memo", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField13_Memo);
                this.columnField14_50 = new global::System.Data.DataColumn("Field14_50", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnField14_50);
                this.columnIsAccessLevelUser = new global::System.Data.DataColumn("IsAccessLevelUser", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsAccessLevelUser);
                this.columnImageData = new global::System.Data.DataColumn("ImageData", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnImageData);
                // LastAccessTime and LastUpdated are DateTime columns. InitClass gives neither a
                // default value, so each stays DBNull until assigned.
                this.columnLastAccessTime = new global::System.Data.DataColumn("LastAccessTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastAccessTime);
                // UserGUID is the only Guid column. A value assigned through the untyped indexer
                // must be convertible to Guid.
                this.columnUserGUID = new global::System.Data.DataColumn("UserGUID", typeof(global::System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserGUID);
                this.columnLastUpdated = new global::System.Data.DataColumn("LastUpdated", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastUpdated);
                this.columnGlobal = new global::System.Data.DataColumn("Global", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGlobal);
                // __userId is an int column at ordinal 40, separate from UserID at ordinal 0.
                this.column__userId = new global::System.Data.DataColumn("__userId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userId);
                this.column__departmentId = new global::System.Data.DataColumn("__departmentId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__departmentId);
                // __antiPassbackInd, __alarmUserInd and __lockdownExempt are bool columns, each
                // allowing DBNull.
                this.column__antiPassbackInd = new global::System.Data.DataColumn("__antiPassbackInd", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__antiPassbackInd);
                this.column__alarmUserInd = new global::System.Data.DataColumn("__alarmUserInd", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__alarmUserInd);
                this.column__lockdownExempt = new global::System.Data.DataColumn("__lockdownExempt", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__lockdownExempt);
                this.column__userForenames = new global::System.Data.DataColumn("__userForenames", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userForenames);
                this.column__userMiddlenames = new global::System.Data.DataColumn("__userMiddlenames", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userMiddlenames);
                this.column__userSurname = new global::System.Data.DataColumn("__userSurname", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userSurname);
                this.column__userTelephone1 = new global::System.Data.DataColumn("__userTelephone1", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userTelephone1);
                this.column__userExtension1 = new global::System.Data.DataColumn("__userExtension1", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userExtension1);
                this.column__userPin = new global::System.Data.DataColumn("__userPin", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userPin);
                this.column__userImageFile = new global::System.Data.DataColumn("__userImageFile", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userImageFile);
                // __userDateActive and __userDateDeactive are DateTime columns. Nothing in this
                // class compares them with each other or with ActivateDate and ExpiryDate.
                this.column__userDateActive = new global::System.Data.DataColumn("__userDateActive", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userDateActive);
                this.column__userActiveInd = new global::System.Data.DataColumn("__userActiveInd", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userActiveInd);
                this.column__userDateDeactive = new global::System.Data.DataColumn("__userDateDeactive", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userDateDeactive);
                this.column__userTelephone2 = new global::System.Data.DataColumn("__userTelephone2", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userTelephone2);
                // The custom fields are all strings. __userCustomFieldN sits at ordinal 55 + N, so
                // 01 is at 56 and 25 is at 80.
                this.column__userCustomField01 = new global::System.Data.DataColumn("__userCustomField01", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField01);
                this.column__userCustomField02 = new global::System.Data.DataColumn("__userCustomField02", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField02);
                this.column__userCustomField3 = new global::System.Data.DataColumn("__userCustomField3", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField3);
                this.column__userCustomField4 = new global::System.Data.DataColumn("__userCustomField4", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField4);
                this.column__userCustomField5 = new global::System.Data.DataColumn("__userCustomField5", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField5);
                this.column__userCustomField6 = new global::System.Data.DataColumn("__userCustomField6", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField6);
                this.column__userCustomField7 = new global::System.Data.DataColumn("__userCustomField7", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField7);
                this.column__userCustomField8 = new global::System.Data.DataColumn("__userCustomField8", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField8);
                this.column__userCustomField9 = new global::System.Data.DataColumn("__userCustomField9", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField9);
                this.column__userCustomField10 = new global::System.Data.DataColumn("__userCustomField10", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField10);
                this.column__userCustomField11 = new global::System.Data.DataColumn("__userCustomField11", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField11);
                this.column__userCustomField12 = new global::System.Data.DataColumn("__userCustomField12", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField12);
                this.column__userCustomField13 = new global::System.Data.DataColumn("__userCustomField13", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField13);
                this.column__userCustomField14 = new global::System.Data.DataColumn("__userCustomField14", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField14);
                this.column__userCustomField15 = new global::System.Data.DataColumn("__userCustomField15", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField15);
                this.column__userCustomField16 = new global::System.Data.DataColumn("__userCustomField16", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField16);
                this.column__userCustomField17 = new global::System.Data.DataColumn("__userCustomField17", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField17);
                this.column__userCustomField18 = new global::System.Data.DataColumn("__userCustomField18", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField18);
                this.column__userCustomField19 = new global::System.Data.DataColumn("__userCustomField19", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField19);
                this.column__userCustomField20 = new global::System.Data.DataColumn("__userCustomField20", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField20);
                this.column__userCustomField21 = new global::System.Data.DataColumn("__userCustomField21", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField21);
                this.column__userCustomField22 = new global::System.Data.DataColumn("__userCustomField22", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField22);
                this.column__userCustomField23 = new global::System.Data.DataColumn("__userCustomField23", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField23);
                this.column__userCustomField24 = new global::System.Data.DataColumn("__userCustomField24", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField24);
                this.column__userCustomField25 = new global::System.Data.DataColumn("__userCustomField25", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userCustomField25);
                // __userIsAccess is a bool column at ordinal 81, separate from IsAccessLevelUser
                // at ordinal 34.
                this.column__userIsAccess = new global::System.Data.DataColumn("__userIsAccess", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.column__userIsAccess);
                // CardNumber and CardTypeID are int columns, added last, at ordinals 82 and 83.
                this.columnCardNumber = new global::System.Data.DataColumn("CardNumber", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCardNumber);
                this.columnCardTypeID = new global::System.Data.DataColumn("CardTypeID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCardTypeID);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                // NewRow calls this, so every row the table makes is a UserRow. The builder ties
                // the row to this table before the UserRow constructor reads Table.
                return new UserRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Type GetRowType() {
                // Lets the base class create arrays of UserRow, so the array returned by Select
                // can be cast to UserRow[].
                return typeof(UserRow);
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class UserRow : global::System.Data.DataRow {

            /// <summary>
            /// Caches the owning table, so each property reaches its typed column accessor without
            /// casting Table on every call.
            /// </summary>
            private UserDataTable tableUser;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal UserRow(global::System.Data.DataRowBuilder rb) :
                    base(rb) {
                // When base(rb) returns, the builder has already bound the row to its table, so
                // Table is set. The cast holds because this internal constructor is reached
                // through UserDataTable.NewRowFromBuilder.
                this.tableUser = ((UserDataTable)(this.Table));
            }

            /// <summary>
            /// The getter reads the current value through the cached column. An unset value comes
            /// back as DBNull, the cast to int throws InvalidCastException, and that is rethrown as
            /// StrongTypingException. Call IsUserIDNull first when the value may be missing. The
            /// setter takes an int and cannot store null; SetUserIDNull does that.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int UserID {
                get {
                    try {
                        return ((int)(this[this.tableUser.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        // Only InvalidCastException is turned into StrongTypingException. Other
                        // exceptions from the indexer, such as DeletedRowInaccessibleException on
                        // a deleted row, pass through unchanged.
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    // The assignment goes through the DataRow indexer and becomes the current
                    // value. On a row in the table with state Unchanged this makes it Modified. On
                    // a detached row the state stays Detached, and on a deleted row the assignment
                    // throws.
                    this[this.tableUser.UserIDColumn] = value;
                }
            }

            /// <summary>
            /// An empty string is a stored value, not DBNull, so "" reads back as "" and
            /// IsFirstNameNull returns false. Only an unset value, or one cleared by
            /// SetFirstNameNull, makes this getter throw. The value is independent of
            /// __userForenames.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string FirstName {
                get {
                    try {
                        return ((string)(this[this.tableUser.FirstNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'FirstName\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.FirstNameColumn] = value;
                }
            }

            /// <summary>
            /// Casting DBNull to string also throws, so this getter gives either a string or
            /// StrongTypingException; it does not map DBNull to null. The same holds for every
            /// string property of this row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Surname {
                get {
                    try {
                        return ((string)(this[this.tableUser.SurnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Surname\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.SurnameColumn] = value;
                }
            }

            /// <summary>
            /// Separate from __userMiddlenames. A caller that treats the middle name as optional
            /// should test IsMiddleNameNull and read this property only when that test returns
            /// false.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string MiddleName {
                get {
                    try {
                        return ((string)(this[this.tableUser.MiddleNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MiddleName\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.MiddleNameColumn] = value;
                }
            }

            /// <summary>
            /// DateTime is a value type, so the getter cannot express "unset" and throws instead;
            /// test IsActivateDateNull first. Nothing in this class compares this value with
            /// ExpiryDate or with the current time.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime ActivateDate {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableUser.ActivateDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ActivateDate\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.ActivateDateColumn] = value;
                }
            }

            /// <summary>
            /// A row with ActivateDate set and ExpiryDate left DBNull reads ActivateDate without
            /// error but throws on ExpiryDate. Nothing in this class gives a missing expiry a
            /// default meaning, and nothing stops it from being earlier than ActivateDate.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime ExpiryDate {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableUser.ExpiryDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ExpiryDate\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.ExpiryDateColumn] = value;
                }
            }

            /// <summary>
            /// Stores an int with no reference to any other table. Setting it leaves
            /// AccessLevelName unchanged, so the two can disagree.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AccessLevelID {
                get {
                    try {
                        return ((int)(this[this.tableUser.AccessLevelIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AccessLevelID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.AccessLevelIDColumn] = value;
                }
            }

            /// <summary>
            /// AccessLevelName is kept independently of AccessLevelID. Neither property reads or
            /// updates the other.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string AccessLevelName {
                get {
                    try {
                        return ((string)(this[this.tableUser.AccessLevelNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AccessLevelName\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.AccessLevelNameColumn] = value;
                }
            }

            /// <summary>
            /// The column can hold true, false or DBNull, but this getter covers only the first two
            /// and throws for the third. Use IsActiveNull to tell "not set" apart from false.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Active {
                get {
                    try {
                        return ((bool)(this[this.tableUser.ActiveColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Active\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.ActiveColumn] = value;
                }
            }

            /// <summary>
            /// Separate from __departmentId. Setting DepartmentID leaves both that column and
            /// DepartmentName unchanged.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int DepartmentID {
                get {
                    try {
                        return ((int)(this[this.tableUser.DepartmentIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DepartmentID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.DepartmentIDColumn] = value;
                }
            }

            /// <summary>
            /// A string kept apart from DepartmentID. Neither property reads or updates the other.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string DepartmentName {
                get {
                    try {
                        return ((string)(this[this.tableUser.DepartmentNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DepartmentName\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.DepartmentNameColumn] = value;
                }
            }

            /// <summary>
            /// An int that changes only when assigned. Nothing in this class derives it from
            /// LastArea or the reverse.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int LastAreaID {
                get {
                    try {
                        return ((int)(this[this.tableUser.LastAreaIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LastAreaID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.LastAreaIDColumn] = value;
                }
            }

            /// <summary>
            /// A string stored independently of LastAreaID.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string LastArea {
                get {
                    try {
                        return ((string)(this[this.tableUser.LastAreaColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LastArea\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.LastAreaColumn] = value;
                }
            }

            /// <summary>
            /// A bool stored apart from __antiPassbackInd. Test IsAntiPassbackUserNull before
            /// reading it on a row that may not have it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool AntiPassbackUser {
                get {
                    try {
                        return ((bool)(this[this.tableUser.AntiPassbackUserColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AntiPassbackUser\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.AntiPassbackUserColumn] = value;
                }
            }

            /// <summary>
            /// A bool kept separately from __alarmUserInd. DBNull here makes the getter throw
            /// rather than return false.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool AlarmUser {
                get {
                    try {
                        return ((bool)(this[this.tableUser.AlarmUserColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AlarmUser\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.AlarmUserColumn] = value;
                }
            }

            /// <summary>
            /// Picture, ImageData and __userImageFile are three separate string columns. This class
            /// does no conversion between any of them and image bytes.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Picture {
                get {
                    try {
                        return ((string)(this[this.tableUser.PictureColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Picture\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.PictureColumn] = value;
                }
            }

            /// <summary>
            /// Returned exactly as stored, so a PIN of "0042" keeps its zeros. Independent of
            /// __userPin.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string PIN {
                get {
                    try {
                        return ((string)(this[this.tableUser.PINColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PIN\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.PINColumn] = value;
                }
            }

            /// <summary>
            /// One of three telephone strings in the row, alongside __userTelephone1 and
            /// __userTelephone2. Each is read and written on its own.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Telephone {
                get {
                    try {
                        return ((string)(this[this.tableUser.TelephoneColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Telephone\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.TelephoneColumn] = value;
                }
            }

            /// <summary>
            /// A string at ordinal 18, independent of __userExtension1.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Extension {
                get {
                    try {
                        return ((string)(this[this.tableUser.ExtensionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Extension\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.ExtensionColumn] = value;
                }
            }

            /// <summary>
            /// A string at ordinal 19. It has no counterpart among the double-underscore columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Fax {
                get {
                    try {
                        return ((string)(this[this.tableUser.FaxColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Fax\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.FaxColumn] = value;
                }
            }

            /// <summary>
            /// No MaxLength is set, so assigning a 150-character value succeeds and reads back
            /// whole.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field1_100 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field1_100Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field1_100\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field1_100Column] = value;
                }
            }

            /// <summary>
            /// Like Field1_100, a string column with no length check in this class.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field2_100 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field2_100Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field2_100\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field2_100Column] = value;
                }
            }

            /// <summary>
            /// A 51-character value is accepted, because the 50 in the name is not enforced by the
            /// column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field3_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field3_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field3_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field3_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 23. Each FieldN property is a plain string accessor; none of them validates
            /// or trims its value.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field4_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field4_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field4_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field4_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 24. Reading it before any value is set throws StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field5_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field5_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field5_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field5_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 25. IsField6_50Null tells an unset value apart from "".
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field6_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field6_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field6_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field6_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 26. The setter accepts any string, including one longer than 50 characters.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field7_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field7_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field7_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field7_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 27. Independent of every other Field and custom-field column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field8_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field8_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field8_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field8_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 28. Reads and writes go straight to the column with no conversion.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field9_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field9_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field9_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field9_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 29. The two-digit number puts nothing between this name and the _50 suffix.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field10_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field10_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field10_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field10_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 30. The same string rules apply as for the other Field columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field11_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field11_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field11_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field11_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 31. It is the last of the _50 fields before the memo field.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field12_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field12_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field12_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field12_50Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 32. It is typed and stored exactly like the _50 fields, with no larger or
            /// different storage.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field13_Memo {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field13_MemoColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field13_Memo\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field13_MemoColumn] = value;
                }
            }

            /// <summary>
            /// Ordinal 33, the last of the fourteen Field columns; the next column is
            /// IsAccessLevelUser.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Field14_50 {
                get {
                    try {
                        return ((string)(this[this.tableUser.Field14_50Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Field14_50\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.Field14_50Column] = value;
                }
            }

            /// <summary>
            /// A bool whose null test is IsIsAccessLevelUserNull, since the Is of the test is
            /// prefixed to a name that already starts with Is. It is independent of __userIsAccess.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAccessLevelUser {
                get {
                    try {
                        return ((bool)(this[this.tableUser.IsAccessLevelUserColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'IsAccessLevelUser\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.IsAccessLevelUserColumn] = value;
                }
            }

            /// <summary>
            /// Holds text only. Whatever encoding the text uses is not interpreted by this class.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string ImageData {
                get {
                    try {
                        return ((string)(this[this.tableUser.ImageDataColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ImageData\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.ImageDataColumn] = value;
                }
            }

            /// <summary>
            /// Changes only when assigned. Nothing here sets it when another column changes or when
            /// the row is read.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime LastAccessTime {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableUser.LastAccessTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LastAccessTime\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.LastAccessTimeColumn] = value;
                }
            }

            /// <summary>
            /// The cast unboxes a stored Guid. An unset value throws StrongTypingException. Test
            /// IsUserGUIDNull first on rows that may lack one.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Guid UserGUID {
                get {
                    try {
                        return ((global::System.Guid)(this[this.tableUser.UserGUIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserGUID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.UserGUIDColumn] = value;
                }
            }

            /// <summary>
            /// Not touched automatically when other columns change. It holds whatever value was
            /// last assigned, or DBNull.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime LastUpdated {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableUser.LastUpdatedColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LastUpdated\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.LastUpdatedColumn] = value;
                }
            }

            /// <summary>
            /// A bool at ordinal 39, the last of the plain-named columns before the
            /// double-underscore set begins.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Global {
                get {
                    try {
                        return ((bool)(this[this.tableUser.GlobalColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Global\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.GlobalColumn] = value;
                }
            }

            /// <summary>
            /// An int at ordinal 40, stored apart from UserID. A row can hold different values in
            /// the two.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int __userId {
                get {
                    try {
                        return ((int)(this[this.tableUser.__userIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userId\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userIdColumn] = value;
                }
            }

            /// <summary>
            /// An int kept separately from DepartmentID. This class never copies one into the
            /// other.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int __departmentId {
                get {
                    try {
                        return ((int)(this[this.tableUser.__departmentIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__departmentId\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__departmentIdColumn] = value;
                }
            }

            /// <summary>
            /// A bool independent of AntiPassbackUser. Test Is__antiPassbackIndNull before reading
            /// it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool __antiPassbackInd {
                get {
                    try {
                        return ((bool)(this[this.tableUser.__antiPassbackIndColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__antiPassbackInd\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__antiPassbackIndColumn] = value;
                }
            }

            /// <summary>
            /// A bool independent of AlarmUser. DBNull here makes the getter throw.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool __alarmUserInd {
                get {
                    try {
                        return ((bool)(this[this.tableUser.__alarmUserIndColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__alarmUserInd\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__alarmUserIndColumn] = value;
                }
            }

            /// <summary>
            /// A bool with no counterpart among the plain-named columns or the element-name
            /// constants.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool __lockdownExempt {
                get {
                    try {
                        return ((bool)(this[this.tableUser.__lockdownExemptColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__lockdownExempt\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__lockdownExemptColumn] = value;
                }
            }

            /// <summary>
            /// A string stored apart from FirstName. The constant T_FORENAME reaches FirstName, not
            /// this column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userForenames {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userForenamesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userForenames\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userForenamesColumn] = value;
                }
            }

            /// <summary>
            /// A string independent of MiddleName. Note the lower-case n in "names", which a name
            /// lookup must match.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userMiddlenames {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userMiddlenamesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userMiddlenames\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userMiddlenamesColumn] = value;
                }
            }

            /// <summary>
            /// A string kept apart from Surname. T_SURNAME finds the Surname column, not this one.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userSurname {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userSurnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userSurname\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userSurnameColumn] = value;
                }
            }

            /// <summary>
            /// The first of two numbered telephone strings, separate from Telephone.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userTelephone1 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userTelephone1Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userTelephone1\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userTelephone1Column] = value;
                }
            }

            /// <summary>
            /// The only numbered extension column; there is no __userExtension2 to pair with
            /// __userTelephone2.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userExtension1 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userExtension1Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userExtension1\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userExtension1Column] = value;
                }
            }

            /// <summary>
            /// A string, so leading zeros survive. It is independent of PIN at ordinal 16.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userPin {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userPinColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userPin\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userPinColumn] = value;
                }
            }

            /// <summary>
            /// A string holding whatever text was assigned. This class opens no file and checks no
            /// path.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userImageFile {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userImageFileColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userImageFile\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userImageFileColumn] = value;
                }
            }

            /// <summary>
            /// A DateTime with no link to ActivateDate. Test Is__userDateActiveNull first on rows
            /// that may lack it.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime __userDateActive {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableUser.__userDateActiveColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userDateActive\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userDateActiveColumn] = value;
                }
            }

            /// <summary>
            /// A bool separate from Active. The two can hold different values in one row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool __userActiveInd {
                get {
                    try {
                        return ((bool)(this[this.tableUser.__userActiveIndColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userActiveInd\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userActiveIndColumn] = value;
                }
            }

            /// <summary>
            /// A DateTime. Nothing here checks it against __userDateActive, so it may hold an
            /// earlier date.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime __userDateDeactive {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableUser.__userDateDeactiveColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userDateDeactive\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userDateDeactiveColumn] = value;
                }
            }

            /// <summary>
            /// The second numbered telephone string. There is no matching extension column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userTelephone2 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userTelephone2Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userTelephone2\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userTelephone2Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 56. The leading zero in the name must be used in every lookup of this
            /// column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField01 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField01Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField01\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField01Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 57. The last custom field whose name has a leading zero.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField02 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField02Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField02\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField02Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 58. From here on the number has no leading zero, so "__userCustomField03"
            /// finds nothing.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField3 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField3Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField3\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField3Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 59. Each custom field is a plain string with no length limit set here.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField4 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField4Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField4\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField4Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 60. Reading it while DBNull throws StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField5 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField5Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField5\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField5Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 61. Independent of the Field and ExtraField sets.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField6 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField6Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField6\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField6Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 62. The setter stores any string, including "".
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField7 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField7Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField7\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField7Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 63. Is__userCustomField8Null distinguishes "" from unset.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField8 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField8Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField8\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField8Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 64. The last single-digit custom field.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField9 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField9Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField9\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField9Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 65. Two-digit numbers from here to 25 are written without padding.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField10 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField10Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField10\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField10Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 66. A string accessor with no validation.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField11 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField11Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField11\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField11Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 67. It shares nothing with Field12_50 except the number.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField12 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField12Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField12\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField12Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 68. Stored and read back unchanged.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField13 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField13Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField13\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField13Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 69. It has no link to Field14_50 or ExtraField14.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField14 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField14Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField14\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField14Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 70. The first custom field numbered beyond the fourteen Field columns.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField15 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField15Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField15\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField15Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 71. Reading it unset throws.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField16 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField16Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField16\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField16Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 72. A plain string column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField17 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField17Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField17\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField17Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 73. Its typed null test is Is__userCustomField18Null.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField18 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField18Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField18\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField18Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 74. The setter accepts any string.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField19 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField19Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField19\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField19Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 75. 55 + 20 gives this position.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField20 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField20Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField20\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField20Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 76. Independent of every other column.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField21 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField21Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField21\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField21Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 77. Stored and read back unchanged.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField22 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField22Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField22\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField22Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 78. A string with no length check.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField23 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField23Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField23\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField23Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 79. Reading it unset throws StrongTypingException.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField24 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField24Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField24\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField24Column] = value;
                }
            }

            /// <summary>
            /// Ordinal 80, the last custom field; the next column is __userIsAccess.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string __userCustomField25 {
                get {
                    try {
                        return ((string)(this[this.tableUser.__userCustomField25Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userCustomField25\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userCustomField25Column] = value;
                }
            }

            /// <summary>
            /// A bool at ordinal 81, separate from IsAccessLevelUser. The two can disagree within a
            /// row.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool __userIsAccess {
                get {
                    try {
                        return ((bool)(this[this.tableUser.__userIsAccessColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'__userIsAccess\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.__userIsAccessColumn] = value;
                }
            }

            /// <summary>
            /// An int, so it holds values up to 2147483647 with no leading zeros. Test
            /// IsCardNumberNull first on rows that may lack a card.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CardNumber {
                get {
                    try {
                        return ((int)(this[this.tableUser.CardNumberColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CardNumber\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.CardNumberColumn] = value;
                }
            }

            /// <summary>
            /// An int at ordinal 83, the last column. Nothing here checks it against CardNumber.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CardTypeID {
                get {
                    try {
                        return ((int)(this[this.tableUser.CardTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CardTypeID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableUser.CardTypeIDColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserIDNull() {
                // DataRow.IsNull reports whether the current value is DBNull. A stored 0 counts as
                // a value, so the result is false for it.
                return this.IsNull(this.tableUser.UserIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserIDNull() {
                // Convert.DBNull is DBNull.Value. Storing it is allowed because InitClass leaves
                // AllowDBNull at true for every column. On a row in the table with state
                // Unchanged, this counts as an edit and makes the row Modified.
                this[this.tableUser.UserIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFirstNameNull() {
                // Returns false for "" and for whitespace. Only DBNull counts as null here.
                return this.IsNull(this.tableUser.FirstNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFirstNameNull() {
                // After this call, FirstName throws until a new value is assigned.
                this[this.tableUser.FirstNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSurnameNull() {
                // Returns true for a fresh row from NewUserRow until Surname is assigned.
                return this.IsNull(this.tableUser.SurnameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSurnameNull() {
                // Clears Surname by storing DBNull, leaving __userSurname unchanged.
                this[this.tableUser.SurnameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMiddleNameNull() {
                // Use this before reading MiddleName, which throws on DBNull.
                return this.IsNull(this.tableUser.MiddleNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMiddleNameNull() {
                this[this.tableUser.MiddleNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsActivateDateNull() {
                // True whenever the date has not been set, since the column has no default value.
                return this.IsNull(this.tableUser.ActivateDateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetActivateDateNull() {
                // After this call, the ActivateDate getter throws StrongTypingException.
                this[this.tableUser.ActivateDateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsExpiryDateNull() {
                // The only way to see a missing expiry without catching an exception.
                return this.IsNull(this.tableUser.ExpiryDateColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetExpiryDateNull() {
                // Stores DBNull in ExpiryDate. ActivateDate is not affected.
                this[this.tableUser.ExpiryDateColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAccessLevelIDNull() {
                // True for a fresh row, because the int column starts as DBNull, not 0.
                return this.IsNull(this.tableUser.AccessLevelIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAccessLevelIDNull() {
                // Clears only AccessLevelID; AccessLevelName keeps its value.
                this[this.tableUser.AccessLevelIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAccessLevelNameNull() {
                return this.IsNull(this.tableUser.AccessLevelNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAccessLevelNameNull() {
                this[this.tableUser.AccessLevelNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsActiveNull() {
                // Tells "not set" apart from false in the three-state Active column.
                return this.IsNull(this.tableUser.ActiveColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetActiveNull() {
                // Puts Active back into its third, unset state.
                this[this.tableUser.ActiveColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDepartmentIDNull() {
                // Checks only DepartmentID, not __departmentId.
                return this.IsNull(this.tableUser.DepartmentIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDepartmentIDNull() {
                this[this.tableUser.DepartmentIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDepartmentNameNull() {
                // Returns false for "", which is a stored value.
                return this.IsNull(this.tableUser.DepartmentNameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDepartmentNameNull() {
                this[this.tableUser.DepartmentNameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLastAreaIDNull() {
                // True until LastAreaID is assigned.
                return this.IsNull(this.tableUser.LastAreaIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLastAreaIDNull() {
                this[this.tableUser.LastAreaIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLastAreaNull() {
                return this.IsNull(this.tableUser.LastAreaColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLastAreaNull() {
                this[this.tableUser.LastAreaColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAntiPassbackUserNull() {
                // Checks AntiPassbackUser only; __antiPassbackInd has its own test.
                return this.IsNull(this.tableUser.AntiPassbackUserColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAntiPassbackUserNull() {
                this[this.tableUser.AntiPassbackUserColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAlarmUserNull() {
                // Checks AlarmUser only; __alarmUserInd has its own test.
                return this.IsNull(this.tableUser.AlarmUserColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAlarmUserNull() {
                this[this.tableUser.AlarmUserColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsPictureNull() {
                // Checks only Picture, not ImageData or __userImageFile.
                return this.IsNull(this.tableUser.PictureColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetPictureNull() {
                this[this.tableUser.PictureColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsPINNull() {
                // True until a PIN string is assigned; "" counts as set.
                return this.IsNull(this.tableUser.PINColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetPINNull() {
                this[this.tableUser.PINColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTelephoneNull() {
                // Checks only the plain Telephone column.
                return this.IsNull(this.tableUser.TelephoneColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTelephoneNull() {
                this[this.tableUser.TelephoneColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsExtensionNull() {
                return this.IsNull(this.tableUser.ExtensionColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetExtensionNull() {
                this[this.tableUser.ExtensionColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFaxNull() {
                return this.IsNull(this.tableUser.FaxColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFaxNull() {
                this[this.tableUser.FaxColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField1_100Null() {
                // Each FieldN has a pair like this one. Test before reading, because the getter
                // throws on DBNull.
                return this.IsNull(this.tableUser.Field1_100Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField1_100Null() {
                this[this.tableUser.Field1_100Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField2_100Null() {
                return this.IsNull(this.tableUser.Field2_100Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField2_100Null() {
                this[this.tableUser.Field2_100Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField3_50Null() {
                return this.IsNull(this.tableUser.Field3_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField3_50Null() {
                this[this.tableUser.Field3_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField4_50Null() {
                return this.IsNull(this.tableUser.Field4_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField4_50Null() {
                this[this.tableUser.Field4_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField5_50Null() {
                return this.IsNull(this.tableUser.Field5_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField5_50Null() {
                this[this.tableUser.Field5_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField6_50Null() {
                return this.IsNull(this.tableUser.Field6_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField6_50Null() {
                this[this.tableUser.Field6_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField7_50Null() {
                return this.IsNull(this.tableUser.Field7_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField7_50Null() {
                this[this.tableUser.Field7_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField8_50Null() {
                return this.IsNull(this.tableUser.Field8_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField8_50Null() {
                this[this.tableUser.Field8_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField9_50Null() {
                return this.IsNull(this.tableUser.Field9_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField9_50Null() {
                this[this.tableUser.Field9_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField10_50Null() {
                return this.IsNull(this.tableUser.Field10_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField10_50Null() {
                this[this.tableUser.Field10_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField11_50Null() {
                return this.IsNull(this.tableUser.Field11_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField11_50Null() {
                this[this.tableUser.Field11_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField12_50Null() {
                return this.IsNull(this.tableUser.Field12_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField12_50Null() {
                this[this.tableUser.Field12_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField13_MemoNull() {
                // Applies to the memo field exactly as to the _50 fields.
                return this.IsNull(this.tableUser.Field13_MemoColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField13_MemoNull() {
                this[this.tableUser.Field13_MemoColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsField14_50Null() {
                return this.IsNull(this.tableUser.Field14_50Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetField14_50Null() {
                this[this.tableUser.Field14_50Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsIsAccessLevelUserNull() {
                // The doubled Is comes from prefixing the column name IsAccessLevelUser.
                return this.IsNull(this.tableUser.IsAccessLevelUserColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetIsAccessLevelUserNull() {
                // Clears IsAccessLevelUser; __userIsAccess is untouched.
                this[this.tableUser.IsAccessLevelUserColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsImageDataNull() {
                return this.IsNull(this.tableUser.ImageDataColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetImageDataNull() {
                this[this.tableUser.ImageDataColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLastAccessTimeNull() {
                return this.IsNull(this.tableUser.LastAccessTimeColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLastAccessTimeNull() {
                this[this.tableUser.LastAccessTimeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsUserGUIDNull() {
                // True until a Guid is assigned, since the column has no default.
                return this.IsNull(this.tableUser.UserGUIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetUserGUIDNull() {
                this[this.tableUser.UserGUIDColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLastUpdatedNull() {
                // True until LastUpdated is assigned; nothing sets it automatically.
                return this.IsNull(this.tableUser.LastUpdatedColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLastUpdatedNull() {
                this[this.tableUser.LastUpdatedColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsGlobalNull() {
                // Tells "not set" apart from false for Global.
                return this.IsNull(this.tableUser.GlobalColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetGlobalNull() {
                this[this.tableUser.GlobalColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userIdNull() {
                // Checks __userId only; UserID has its own test.
                return this.IsNull(this.tableUser.__userIdColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userIdNull() {
                this[this.tableUser.__userIdColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__departmentIdNull() {
                return this.IsNull(this.tableUser.__departmentIdColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__departmentIdNull() {
                this[this.tableUser.__departmentIdColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__antiPassbackIndNull() {
                return this.IsNull(this.tableUser.__antiPassbackIndColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__antiPassbackIndNull() {
                this[this.tableUser.__antiPassbackIndColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__alarmUserIndNull() {
                return this.IsNull(this.tableUser.__alarmUserIndColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__alarmUserIndNull() {
                this[this.tableUser.__alarmUserIndColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__lockdownExemptNull() {
                // Tells "not set" apart from false for __lockdownExempt.
                return this.IsNull(this.tableUser.__lockdownExemptColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__lockdownExemptNull() {
                this[this.tableUser.__lockdownExemptColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userForenamesNull() {
                return this.IsNull(this.tableUser.__userForenamesColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userForenamesNull() {
                this[this.tableUser.__userForenamesColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userMiddlenamesNull() {
                return this.IsNull(this.tableUser.__userMiddlenamesColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userMiddlenamesNull() {
                this[this.tableUser.__userMiddlenamesColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userSurnameNull() {
                return this.IsNull(this.tableUser.__userSurnameColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userSurnameNull() {
                this[this.tableUser.__userSurnameColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userTelephone1Null() {
                return this.IsNull(this.tableUser.__userTelephone1Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userTelephone1Null() {
                this[this.tableUser.__userTelephone1Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userExtension1Null() {
                return this.IsNull(this.tableUser.__userExtension1Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userExtension1Null() {
                this[this.tableUser.__userExtension1Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userPinNull() {
                // True until a string is assigned to __userPin.
                return this.IsNull(this.tableUser.__userPinColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userPinNull() {
                this[this.tableUser.__userPinColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userImageFileNull() {
                return this.IsNull(this.tableUser.__userImageFileColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userImageFileNull() {
                this[this.tableUser.__userImageFileColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userDateActiveNull() {
                return this.IsNull(this.tableUser.__userDateActiveColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userDateActiveNull() {
                this[this.tableUser.__userDateActiveColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userActiveIndNull() {
                // Tells "not set" apart from false for __userActiveInd.
                return this.IsNull(this.tableUser.__userActiveIndColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userActiveIndNull() {
                this[this.tableUser.__userActiveIndColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userDateDeactiveNull() {
                return this.IsNull(this.tableUser.__userDateDeactiveColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userDateDeactiveNull() {
                this[this.tableUser.__userDateDeactiveColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userTelephone2Null() {
                return this.IsNull(this.tableUser.__userTelephone2Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userTelephone2Null() {
                this[this.tableUser.__userTelephone2Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField01Null() {
                // The leading zero is part of the method name, as it is in the column name.
                return this.IsNull(this.tableUser.__userCustomField01Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField01Null() {
                this[this.tableUser.__userCustomField01Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField02Null() {
                return this.IsNull(this.tableUser.__userCustomField02Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField02Null() {
                this[this.tableUser.__userCustomField02Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField3Null() {
                // No leading zero from field 3 on, matching the column name.
                return this.IsNull(this.tableUser.__userCustomField3Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField3Null() {
                this[this.tableUser.__userCustomField3Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField4Null() {
                return this.IsNull(this.tableUser.__userCustomField4Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField4Null() {
                this[this.tableUser.__userCustomField4Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField5Null() {
                return this.IsNull(this.tableUser.__userCustomField5Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField5Null() {
                this[this.tableUser.__userCustomField5Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField6Null() {
                return this.IsNull(this.tableUser.__userCustomField6Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField6Null() {
                this[this.tableUser.__userCustomField6Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField7Null() {
                return this.IsNull(this.tableUser.__userCustomField7Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField7Null() {
                this[this.tableUser.__userCustomField7Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField8Null() {
                return this.IsNull(this.tableUser.__userCustomField8Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField8Null() {
                this[this.tableUser.__userCustomField8Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField9Null() {
                return this.IsNull(this.tableUser.__userCustomField9Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField9Null() {
                this[this.tableUser.__userCustomField9Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField10Null() {
                return this.IsNull(this.tableUser.__userCustomField10Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField10Null() {
                this[this.tableUser.__userCustomField10Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField11Null() {
                return this.IsNull(this.tableUser.__userCustomField11Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField11Null() {
                this[this.tableUser.__userCustomField11Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField12Null() {
                return this.IsNull(this.tableUser.__userCustomField12Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField12Null() {
                this[this.tableUser.__userCustomField12Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField13Null() {
                return this.IsNull(this.tableUser.__userCustomField13Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField13Null() {
                this[this.tableUser.__userCustomField13Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField14Null() {
                return this.IsNull(this.tableUser.__userCustomField14Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField14Null() {
                this[this.tableUser.__userCustomField14Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField15Null() {
                return this.IsNull(this.tableUser.__userCustomField15Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField15Null() {
                this[this.tableUser.__userCustomField15Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField16Null() {
                return this.IsNull(this.tableUser.__userCustomField16Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField16Null() {
                this[this.tableUser.__userCustomField16Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField17Null() {
                return this.IsNull(this.tableUser.__userCustomField17Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField17Null() {
                this[this.tableUser.__userCustomField17Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField18Null() {
                return this.IsNull(this.tableUser.__userCustomField18Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField18Null() {
                this[this.tableUser.__userCustomField18Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField19Null() {
                return this.IsNull(this.tableUser.__userCustomField19Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField19Null() {
                this[this.tableUser.__userCustomField19Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField20Null() {
                return this.IsNull(this.tableUser.__userCustomField20Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField20Null() {
                this[this.tableUser.__userCustomField20Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField21Null() {
                return this.IsNull(this.tableUser.__userCustomField21Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField21Null() {
                this[this.tableUser.__userCustomField21Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField22Null() {
                return this.IsNull(this.tableUser.__userCustomField22Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField22Null() {
                this[this.tableUser.__userCustomField22Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField23Null() {
                return this.IsNull(this.tableUser.__userCustomField23Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField23Null() {
                this[this.tableUser.__userCustomField23Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField24Null() {
                return this.IsNull(this.tableUser.__userCustomField24Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField24Null() {
                this[this.tableUser.__userCustomField24Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userCustomField25Null() {
                return this.IsNull(this.tableUser.__userCustomField25Column);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userCustomField25Null() {
                this[this.tableUser.__userCustomField25Column] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Is__userIsAccessNull() {
                // Tells "not set" apart from false for __userIsAccess.
                return this.IsNull(this.tableUser.__userIsAccessColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Set__userIsAccessNull() {
                this[this.tableUser.__userIsAccessColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCardNumberNull() {
                // True until a card number is assigned; a stored 0 counts as set.
                return this.IsNull(this.tableUser.CardNumberColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCardNumberNull() {
                // Clears CardNumber; CardTypeID keeps its value.
                this[this.tableUser.CardNumberColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCardTypeIDNull() {
                // Checks CardTypeID, the last column.
                return this.IsNull(this.tableUser.CardTypeIDColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCardTypeIDNull() {
                // Stores DBNull in CardTypeID, after which its getter throws until a new int is
                // assigned.
                this[this.tableUser.CardTypeIDColumn] = global::System.Convert.DBNull;
            }
        }
    }
}
