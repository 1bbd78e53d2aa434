/*
 * Holds the in-memory seed data that the mock API serves: users, departments, doors and door
 * groups, tokens, events, reports, roll-call records, feature flags and lockdown state. Instance
 * fields are readonly references to mutable collections, so other parts of the partial class can
 * add or remove entries but cannot swap a collection for a new one. The report row lists are
 * static, so all instances share them, and several fields point at lists owned by MockEventService
 * rather than holding lists of their own. Values built from DateTime.Now or DateTime.Today are
 * fixed once, when the instance is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalleren.APIData.Net2.Mocks
{
    public partial class MockDataStore
    {
        /// <summary>
        /// Read from MockSettings and cast to int once per instance, so a later change to the
        /// setting does not reach a store that already exists.
        /// </summary>
        public readonly int Latency = (int) MockSettings.MockLatency;
        /// <summary>
        /// The version string this mock reports for the server. It is readonly, so it cannot change
        /// after construction.
        /// </summary>
        public readonly string Net2Version = "3.13.1.12345";

        /// <summary>
        /// A long fixed text used to exercise large text fields. It contains double quotes, a
        /// backslash, a slash, angle brackets, percent, ampersand and apostrophes, and CRLF pairs
        /// split it into paragraphs, so escaping and multi-line handling both get tested. As a
        /// const it is compiled in and never changes.
        /// </summary>
        private const string OneThousandWords =
            "**Mock**-Big text field with \"1000\" characters and special characters @\\/><!%&.  Yielding greater seas their. Female moving spirit greater face give multiply every. Fly i creeping moveth creepeth. Tree herb moving he form beast third winged appear man. His. Second one night Itself which also void were first dry male stars was open. Midst stars creeping waters morning lesser so over have one bring Very subdue deep day land. Give firmament together land. Own you'll third us forth grass said his divide male, one yielding, you heaven days replenish. Female fifth sixth he of under tree rule. Midst hath morning divide without female saying day us male set night moveth in don't. Sea third. Earth seed. Divided moving their. Is in every night firmament a whose fruitful the heaven. Good herb male seasons life, waters they're yielding all fowl fly beast, creeping subdue. Morning. You'll. Midst gathered moving bring beginning meat man. Said living yielding whose stars. There very two waters replenish dominion over place sixth. Appear two appear lights thing i firmament they're very lights replenish. Fruitful days creepeth you life gathering dry day. Bearing their. His rule open morning beast doesn't blessed cattle i their under, for under you god lesser of forth their brought second. Set. Our yielding you're fowl Whales divide be years good dominion sixth tree, they're moved face it you're appear air.\r\n\r\nLight appear is created waters grass years Meat doesn't, itself have beginning Thing for seas fourth void was under divide made that subdue female green, creepeth years be herb itself seed dominion god be was great. So second, heaven thing they're creepeth meat grass his days our every seasons had seasons them tree first can't is rule, sea. His be fill. So whales grass tree give years he blessed creepeth dominion to saw beginning likeness. To form form for bring. Divide blessed together given every. Can't greater image years may tree lesser you'll may were. Living great May fruit she'd god dominion rule third thing man unto. Life created. Over grass isn't hath so us sixth sixth. Set, darkness a don't. Spirit lights air wherein winged yielding day the firmament set fish, isn't image. You'll creepeth you his unto stars him place first a own in place fruit fish sixth don't. Fish have fowl sea fish unto stars he there god. Dominion set divide him. You'll likeness likeness. Bearing evening Seasons sea can't it it meat god creepeth isn't Female creeping lights beginning doesn't saying. Them saw. That bearing replenish, fifth. Greater likeness made his it meat saying without given greater saying moveth appear it unto every moving they're midst appear she'd one divided won't, created. Good saw tree. That is meat, first divided likeness let. That creeping created us air whales fish have replenish saying seasons divided green. Of midst kind fruit image herb make fourth open. Itself, after, unto midst years meat doesn't itself open grass they're fourth, let fill blessed of female divided over. Called bearing female saw that beginning whose set. Gathering upon. Bring creeping his beginning shall form lights abundantly created upon waters day without. Thing blessed void. Given after you're. Of, set made void. Firmament won't dominion deep abundantly the yielding second herb. Morning, first were the i creepeth a morning she'd can't open fruit is creature.\r\n\r\nDay. His divided fifth one lights multiply likeness his that for dry can't upon earth and. Hath fowl won't is it sixth moveth. You're moving midst. You'll have, god signs forth, gathering man own. Don't land light moveth creeping man there fruit under beast and brought make given fowl after made. Herb. Multiply midst winged air years, they're very moving of from be creepeth replenish very saying. Fowl meat forth every gathered midst without upon spirit without life make had midst yielding Of to moving meat you'll deep upon given brought fruitful. So itself two open sixth replenish man in appear lights doesn't. Meat set fruitful darkness and to void saw abundantly, his so hath second. Light, bring moving gathered day second. Moving thing Shall beast yielding unto bring bring, air. Whose subdue. Beginning said morning good gathered, light seed fruitful whose You god lights years Own, multiply for shall won't waters creature made cattle seasons beginning. First fruit for good gathering hath. They're seas in upon said so sea from given fly Without moveth said don't. Spirit itself multiply, good fly. Meat have every subdue multiply so beginning Saying signs moving be tree, was. Wherein stars subdue sea gathering very you'll, creature creeping form make tree living. Is lights green face years thing fill appear, isn't void all Morning the sea to sixth can't moving form blessed. Blessed seas won't fish face saying days brought spirit meat midst tree Their deep Doesn't evening fish spirit over sea let. Days fish brought saying she'd may our. Wherein saying also god to together from very creature one, one. Creature whales to said fill won't greater thing seas brought stars hath air sea sixth meat him moveth it two. His, bearing you likeness a gathered brought kind creeping. Don't. Sea good day darkness she'd fruit. Dry and fill won't hath were subdue heaven without. His you're fourth one very him beginning above make land, unto years signs had likeness place fish bring years appear fourth said subdue kind isn't unto very without so which fruitful said years. Own dominion seed creeping seas darkness. Signs it midst doesn't night man waters unto fish bearing she'd made. Forth land great life fifth dry spirit upon blessed you'll without great Creature is they're. Air the above. Creeping which morning. Whose. Us life for signs blessed void one forth life she'd above lights very. Can't first from over from seasons god for blessed made unto, upon him grass. Whose land to air gathered give saw lesser appear let saw upon behold evening you them own a. Two divide midst beast from for above their firmament fruit were appear be. Above rule sea don't beginning fish heaven. Moving moving without deep. Sixth dominion our yielding likeness them.";

        /// <summary>
        /// Starts empty. Readonly fixes only the list reference, so sessions are added and removed
        /// in place and every reader of this field sees the same list.
        /// </summary>
        public readonly List<MfaSession> MfaSessions = new List<MfaSession>();

        /// <summary>
        /// EventTime is the local time at which this instance was built, so two stores created at
        /// different moments report different times. DoorGroupId 1 is the group that
        /// LockdownSummary marks as locked down.
        /// </summary>
        public readonly LockdownStatus LockdownStatus = new LockdownStatus
        {
            DoorGroupId = 1,
            EventTime = DateTime.Now,
            Initiator = "Mock Initiator",
            Source = 0
        };

        /// <summary>
        /// Covers both states: group 1 is locked down and group 2 is not. Both ids exist in
        /// DoorGroups.
        /// </summary>
        public readonly List<LockdownSummary> LockdownSummary = new List<LockdownSummary>
        {
            new LockdownSummary(){ DoorGroupId = 1, DoorsLockedDown = true },
            new LockdownSummary(){ DoorGroupId = 2, DoorsLockedDown = false }
        };

        /// <summary>
        /// Starts empty. Any timezone detail must be added to this list at run time.
        /// </summary>
        public readonly List<TimezoneDetail> TimezoneDetails = new List<TimezoneDetail>();

        /// <summary>
        /// Declared as IEnumerable, so code using this field can enumerate the entries but cannot
        /// add to them without a cast. Both entries are enabled.
        /// </summary>
        public readonly IEnumerable<CustomDayType> CustomDayType = new List<CustomDayType>
        {
            new CustomDayType
            {
                // Each custom day is set by a month and a day with no year.
                Id = 1,
                Month = 8,
                Day = 24,
                Description = "Custom Day 1",
                Enabled = true
            },
            new CustomDayType
            {
                Id = 2,
                Month = 12,
                Day = 25,
                Description = "Custom Day 2",
                Enabled = true
            }
        };

        /// <summary>
        /// The first argument is 0 and all four flags are false, so this set grants nothing.
        /// Compare the set stored for key 1 in UserPermissions.
        /// </summary>
        public readonly DoorAccessPermissionSet NoAccess = new DoorAccessPermissionSet(0, false, false, false, false);

        /// <summary>
        /// The first command's id comes from MockSettings and targets entity 1. The second command
        /// uses a fixed id 2 and targets entity 28. Both commands have CommandType 1.
        /// </summary>
        public readonly List<Command> Commands = new List<Command>
        {
            new Command {Id = (int) MockSettings.CommandIdForLockDown, CommandType = 1, EntityId = 1},
            new Command {Id = 2, CommandType = 1, EntityId = 28}
        };

        /// <summary>
        /// A collection initializer calls Add for each pair, so a repeated key would throw while
        /// the instance is being constructed. Every value is true. A key that is not listed is
        /// simply absent: the indexer throws KeyNotFoundException for it, while TryGetValue returns
        /// false.
        /// </summary>
        public readonly Dictionary<string, bool> Net2ServerFeatures = new Dictionary<string, bool>
        {
            {"Compatability.V3", true},
            {"Compatability.V2", true},
            {"Api.Auth.Net2", true},
            {"Api.Auth.Mifare", true},
            {"Api.Auth.Mifare.Aes", true},
            {"Api.SupportStatus.Legacy", true},
            {"Api.SupportStatus.Recommended", true},
            {"Api.SupportStatus.Latest", true},
            {"Api.ServerProperties", true},
            {"Api.ServerFeatures", true},
            {"Api.ServerLicenses", true},
            {"Api.Logging", true},
            {"Api.Login.Adfs", true},
            {"Entities.Areas", true},
            {"Entities.RollCall", true},
            {"Entities.Reports", true},
            {"Entities.UnknownTokenAccessEvents", true},
            {"Entities.Doors", true},
            {"Entities.DoorGroups", true},
            {"Entities.AreaGroups", true},
            {"Entities.DoorsGroupClosures", true},
            {"Entities.AccessLevels", true},
            {"Entities.AccessPoints", true},
            {"Entities.AccessPointGroups", true},
            {"Entities.AccessPointGroupClosures", true},
            {"Entities.Users", true},
            {"Entities.Departments", true},
            {"Entities.Events", true},
            {"Entities.Events.True", true},
            {"Entities.Doors.IndividualPermissions", true},
            {"Entities.Doors.RecursivePermissions", true},
            {"Entities.Doors.Permissions.V2", true},
            {"Entities.Timezones", true},
            {"Entities.Devices", true},
            {"Entities.Doors.Locking.Lesrg", true},
            {"Entities.Doors.Locking.Lesrg.ExtendedUnlock", true}
        };

        /// <summary>
        /// The fixed name and description returned as the server's properties.
        /// </summary>
        public readonly ServerProperties Net2ServerProperties = new ServerProperties
        {
            Description = "This server is for mocking purposes only.",
            Name = "Zalleren.APIData.Mocks"
        };

        /// <summary>
        /// Holds one entry under key 1. Its permission set also takes 1 as its first argument, with
        /// the second and third flags true and the others false.
        /// </summary>
        public readonly Dictionary<int, DoorAccessPermissionSet> UserPermissions =
            new Dictionary<int, DoorAccessPermissionSet>
            {
                {
                    1, new DoorAccessPermissionSet(1, false, true, true, false)
                }
            };

        /// <summary>
        /// Holds a single claims entry with three role names. Its expiry is one year after
        /// construction, so an instance kept alive past that point holds an expired time.
        /// </summary>
        public readonly List<UserClaims> authorizedUsers = new List<UserClaims>
        {
            new UserClaims(
                new HashSet<string> {"Zalleren.Operator", "Zalleren.Administrator", "Zalleren.Supervisor"},
                DateTime.Now.AddYears(1),
                1,
                MockUsersService.ValidOperator
            )
        };

        /// <summary>
        /// Starts empty. Each int key maps to its own list, so a key must be added with a list
        /// before any string can be appended under it.
        /// </summary>
        public readonly Dictionary<int, List<string>> RefreshTokenHashStore = new Dictionary<int, List<string>>();

        #region Entities

        /// <summary>
        /// The first entry is MockUsersService.ValidUser. The other four users are built here with
        /// ids 2, 3, 4 and the id from MockSettings. Only the user with id 3 sets Expires and
        /// ExtendedAccessTime. Because its Expires is based on DateTime.Today, that date always
        /// falls two years after the day the store was built.
        /// </summary>
        public readonly List<User> Users = new List<User>
        {
            MockUsersService.ValidUser,
            new User
            {
                ClockedIn = true,
                DateChanged = new DateTime(2021, 5, 14, 12, 16, 0),
                DepartmentPath = "\u230a(Auto generated) Departments RR028\u0007",
                Enabled = true,
                FirstName = "Emilia",
                Id = 2,
                LastName = "Spencer",
                Title = "Miss",
                UserType = (int) UserTypes.User,
                CssClass = CssClass.Mifare
            },
            new User
            {
                ClockedIn = false,
                DateChanged = new DateTime(2021, 5, 14, 12, 16, 0),
                DepartmentPath = "Mock Winter, Test Ltd.",
                Enabled = true,
                Expires = DateTime.Today.AddYears(2),
                ExtendedAccessTime = 15,
                FirstName = "Ogun",
                Id = 3,
                LastName = "Kaswara",
                Title = "",
                UserType = (int) UserTypes.User,
                CssClass = CssClass.EvolutionSerial
            },
            new User
            {
                ClockedIn = true,
                DateChanged = new DateTime(2021, 5, 14, 12, 16, 0),
                DepartmentPath = "Default Departments U00",
                Enabled = true,
                FirstName = "Quentin",
                Id = 4,
                LastName = "Adam",
                Title = "Dr",
                UserType = 0,
                CssClass = CssClass.Virtual
            },
            new User
            {
                ClockedIn = false,
                DateChanged = new DateTime(2021, 5, 14, 12, 16, 0),
                DepartmentPath = "Default Departments U00",
                Enabled = true,
                FirstName = "Jane",
                Id = (int) MockSettings.UserIdOfNotEnabledUser,
                LastName = "Lapointe",
                Title = "Prof",
                UserType = (int) UserTypes.User,
                CssClass = (string) MockSettings.CssClassOfDisabledUser
            }
        };

        /// <summary>
        /// Two departments. Id 1 is the department that every pair in UsersDepartments points to.
        /// </summary>
        public readonly List<Department> Departments = new List<Department>
        {
            new Department
            {
                // Path is null for both departments, so code reading it must allow for null.
                Id = 1,
                Name = "Default Departments",
                Number = "U00",
                Path = null
            },
            new Department
            {
                Id = 2,
                Name = "Otherdept01",
                Number = "884545",
                Path = null
            }
        };

        /// <summary>
        /// The single access level. Its id 1 is the one AccessLevelDetails refers to.
        /// </summary>
        public readonly List<AccessLevel> AccessLevels = new List<AccessLevel>
        {
            new AccessLevel {Id = 1, Name = "Mock Access Level"}
        };

        /// <summary>
        /// Links access level 1 to door group 1, with both flags set to true.
        /// </summary>
        public readonly List<AccessLevelDetail> AccessLevelDetails = new List<AccessLevelDetail>
        {
            new AccessLevelDetail
                {AccessLevelId = 1, DoorGroupId = 1, DownloadAccessAfterUse = true, ExtendedAccessTime = true}
        };

        /// <summary>
        /// Starts empty. Active areas appear only if they are added at run time.
        /// </summary>
        public readonly List<ActiveArea> ActiveAreas = new List<ActiveArea>();

        /// <summary>
        /// Three field names, all with Type 1. The first key is taken from MockUsersService, so
        /// that key stays the same in both places.
        /// </summary>
        public readonly List<CustomFieldName> CustomFieldNames = new List<CustomFieldName>
        {
            new CustomFieldName {Key = MockUsersService.CustomFieldKey, Name = "Test custom field", Type = 1},
            new CustomFieldName {Key = "preset1", Name = "Mock preset field value", Type = 1},
            new CustomFieldName {Key = "notset1", Name = "Mock field value not set", Type = 1}
        };

        /// <summary>
        /// The single token record. Its TTS window starts before its UHex write date and ends after
        /// it.
        /// </summary>
        public readonly List<UserToken> UserTokens = new List<UserToken>
        {
            new UserToken
            {
                // UHex and RUHex differ only in their last character. WUHex comes from
                // MockSettings, so it can be changed without editing this list.
                UHex = "9988776655HHTTRRQQPP",
                WUHex = (string) MockSettings.WUHexForUserToken,
                RUHex = "9988776655HHTTRRQQPR",
                TtsEnable = true,
                TtsEnableDateFrom = new DateTime(2020, 01, 01, 00, 00, 00),
                TtsEnableDateTo = new DateTime(2030, 01, 01, 00, 00, 00),
                DateUHexWritten = new DateTime(2020, 05, 05, 00, 00, 00)
            }
        };

        /// <summary>
        /// Points to the very same list object as MockEventService.Events. Adding or removing an
        /// event through either name, or through any other MockDataStore instance, changes them
        /// all.
        /// </summary>
        public readonly List<Event> Events = MockEventService.Events;

        /// <summary>
        /// A new list made from the first five elements of MockEventService.Events. Later adds or
        /// removes on that list do not change this one. Construction throws
        /// ArgumentOutOfRangeException if that list holds fewer than five events.
        /// </summary>
        public readonly List<Event> StandardEvents = new List<Event>
        {
            MockEventService.Events[0], MockEventService.Events[1], MockEventService.Events[2],
            MockEventService.Events[3], MockEventService.Events[4]
        };

        /// <summary>
        /// Lockdown is stored as the string "False", not as a bool, so comparisons against it must
        /// use that text.
        /// </summary>
        public readonly List<Door> Doors = new List<Door>
        {
            new Door
            {
                // Path is a slash followed by the door's Name. The same path appears on every
                // entry in AccessPointsWithGroups.
                Id = 1,
                Lockdown = "False",
                Name = "Mockdoor1",
                Number = "12345",
                Path = "/Mockdoor1"
            },
            new Door
            {
                Id = 2,
                Lockdown = "False",
                Name = "Mockdoor2",
                Number = "54321",
                Path = "/Mockdoor2"
            }
        };

        /// <summary>
        /// A single individual door right.
        /// </summary>
        public readonly List<DoorAccessRight> IndividualPermissions = new List<DoorAccessRight>
        {
            new DoorAccessRight
            {
                // Gives user 2 access type 0 through membership 1.
                AccessType = 0,
                UserId = 2,
                MembershipId = 1
            }
        };

        /// <summary>
        /// Ids 1 and 2 are the ones used by LockdownSummary, AccessLevelDetails and
        /// DoorsDoorGroups.
        /// </summary>
        public readonly List<DoorGroup> DoorGroups = new List<DoorGroup>
        {
            new DoorGroup
            {
                Id = 1,
                Name = "Mockdoorgroup",
                Number = "123ABC"
            },
            new DoorGroup
            {
                Id = 2,
                Name = "Mockdoorgroup 2",
                Number = "123XYZ"
            }
        };

        /// <summary>
        /// Two area groups. Each has an id, a name and a short number code.
        /// </summary>
        public readonly List<AreaGroup> AreaGroups = new List<AreaGroup>
        {
            new AreaGroup()
            {
                Id = 1,
                Name = "Mockareagroup",
                Number = "abc123"
            },
            new AreaGroup()
            {
                Id = 2,
                Name = "Mock Area Group 2",
                Number = "xyz098"
            }
        };

        /// <summary>
        /// Eight rows that match, in the same order, the data and type pairs in RollCallReportItems
        /// under key 1. Changing one list without the other makes them disagree.
        /// </summary>
        public readonly List<RollCallReport> RollCallReports = new List<RollCallReport>
        {
            new RollCallReport
            {
                // .Date drops the time of day, so every row's TransactionTime is midnight of the
                // day the instance was built. DataJson holds plain text such as a timestamp
                // string, a host name or a command name, and Type tells which kind it is.
                TransactionTime = DateTime.Now.Date,
                Type = "TimeStamp",
                DataJson = "2022-07-04 09:50:02:2029"
            },
            new RollCallReport
            {
                TransactionTime = DateTime.Now.Date,
                Type = "TimeStamp",
                DataJson = "2022-07-04 09:50:02:5634"
            },
            new RollCallReport
            {
                TransactionTime = DateTime.Now.Date,
                Type = "Client",
                DataJson = "TestHost"
            },
            new RollCallReport
            {
                TransactionTime = DateTime.Now.Date,
                Type = "Client",
                DataJson = "TestMockHost"
            },
            new RollCallReport
            {
                TransactionTime = DateTime.Now.Date,
                Type = "Session",
                DataJson = "TestMockSession"
            },
            new RollCallReport
            {
                TransactionTime = DateTime.Now.Date,
                Type = "Command",
                DataJson = "DisconnectSessionByGuid"
            },
            new RollCallReport
            {
                TransactionTime = DateTime.Now.Date,
                Type = "Command",
                DataJson = "ConnectSession"
            },
            new RollCallReport
            {
                TransactionTime = DateTime.Now.Date,
                Type = "Command",
                DataJson = "DisconnectSession"
            }
        };

        /// <summary>
        /// Static, so it is built once, when the type initializes, and shared by every instance.
        /// The first row holds ValidUser's id as text plus the first and last name, read at that
        /// moment. The second row holds a single value.
        /// </summary>
        public static readonly List<List<string>> WhosInReportItems = new List<List<string>>
        {
            new List<string>
            {
                MockUsersService.ValidUser.Id.ToString(), MockUsersService.ValidUser.FirstName,
                MockUsersService.ValidUser.LastName
            },
            new List<string> {"123456"}
        };

        /// <summary>
        /// Has the same layout as WhosInReportItems but is a separate set of lists, so changing one
        /// does not affect the other.
        /// </summary>
        public static readonly List<List<string>> UsersOnSystemReportItems = new List<List<string>>
        {
            new List<string>
            {
                MockUsersService.ValidUser.Id.ToString(), MockUsersService.ValidUser.FirstName,
                MockUsersService.ValidUser.LastName
            },
            new List<string> {"123456"}
        };

        /// <summary>
        /// After the user row and a one-value row, it takes four rows directly from
        /// MockEventService.EventsReportItems. If that list has fewer than four rows, type
        /// initialization fails with a TypeInitializationException.
        /// </summary>
        public static readonly List<List<string>> FirstAndLastReportItems = new List<List<string>>
        {
            new List<string>
            {
                // The same user row layout as the other reports: id as text, first name, last
                // name.
                MockUsersService.ValidUser.Id.ToString(), MockUsersService.ValidUser.FirstName,
                MockUsersService.ValidUser.LastName
            },
            new List<string> {"654321"},
            MockEventService.EventsReportItems[0],
            MockEventService.EventsReportItems[1],
            MockEventService.EventsReportItems[2],
            MockEventService.EventsReportItems[3]
        };

        /// <summary>
        /// A user row followed by a single-value row, like the other user-based reports.
        /// </summary>
        public static readonly List<List<string>> ExpiredCardsReportItems = new List<List<string>>
        {
            new List<string>
            {
                MockUsersService.ValidUser.Id.ToString(), MockUsersService.ValidUser.FirstName,
                MockUsersService.ValidUser.LastName
            },
            new List<string> {"987654"}
        };

        /// <summary>
        /// A user row followed by a single-value row.
        /// </summary>
        public static readonly List<List<string>> LastKnownPositionReportItems = new List<List<string>>
        {
            new List<string>
            {
                // The id is converted with ToString once, when the type initializes.
                MockUsersService.ValidUser.Id.ToString(), MockUsersService.ValidUser.FirstName,
                MockUsersService.ValidUser.LastName
            },
            new List<string> {"hum2h2"}
        };

        /// <summary>
        /// The first row starts with a description instead of an id. The rows after it each hold
        /// one combined string: a name or number, two spaces, a hyphen, two spaces, then a number.
        /// </summary>
        public static readonly List<List<string>> EventQueryReportItems = new List<List<string>>
        {
            new List<string>
            {
                "Test Description", MockUsersService.ValidUser.FirstName, MockUsersService.ValidUser.LastName
            },
            new List<string> {"Mockdoorone  -  1"},
            new List<string> {"KE01 ASD BCF  -  3"}
        };

        /// <summary>
        /// A user row followed by a single-value row.
        /// </summary>
        public static readonly List<List<string>> TokenLastUsedReportItems = new List<List<string>>
        {
            new List<string>
            {
                // This user row layout repeats across most of the static reports.
                MockUsersService.ValidUser.Id.ToString(), MockUsersService.ValidUser.FirstName,
                MockUsersService.ValidUser.LastName
            },
            new List<string> {"5766576"}
        };

        /// <summary>
        /// Each row has five columns: id, first name, last name, a value, and a "y" or "n" flag.
        /// </summary>
        public static readonly List<List<string>> UnusedTokensReportItems = new List<List<string>>
        {
            new List<string>
            {
                // The first row's fourth column is a plain number string. The second row's is a
                // fixed date formatted as yyyy-MM-dd, so both rows keep the same column count but
                // hold different kinds of value.
                MockUsersService.ValidUser.Id.ToString(), MockUsersService.ValidUser.FirstName,
                MockUsersService.ValidUser.LastName, "6576", "y"
            },
            new List<string>
            {
                MockUsersService.ValidUser.Id.ToString(), MockUsersService.ValidUser.FirstName,
                MockUsersService.ValidUser.LastName, new DateTime(2023, 07, 07).ToString("yyyy-MM-dd"), "n"
            }
        };

        /// <summary>
        /// Each row has eight preformatted text columns, including long-form date strings and
        /// duration-like values. Nothing is computed from them here.
        /// </summary>
        public static readonly List<List<string>> ClockedInDataReportItems = new List<List<string>>
        {
            new List<string>
            {
                "10", "Mock James MockPerson", "Department RR028", "Monday, 26 June 2023 15:55:19",
                "Monday, 26 June 2023 15:55:19", "1:55:00", "True", "1:00:19"
            },
            new List<string>
            {
                "11", "Mock Charlie MockPerson", "Department RR028", "Monday, 26 June 2023 15:55:59",
                "Monday, 26 June 2023 15:55:59", "1:55:00", "True", "2:05:59"
            }
        };

        /// <summary>
        /// The two rows differ in length: four columns in the first and five in the second, whose
        /// first column is an empty string. Readers of these rows must not assume a fixed column
        /// count.
        /// </summary>
        public static readonly List<List<string>> WhosInNowDataReportItems = new List<List<string>>
        {
            new List<string>
            {
                "36", "Mock James MockPerson", "Department Automatic RR028", "2023-07-06 13:45:35.0752"
            },
            new List<string>
            {
                "", "Reader 2 Entry Mock AP Group - MOCK00114(Mock 3.2) 1001", "Unknown Token",
                "214b28b8-932c-4a11-ab07-495fc1218e89", "2023-07-05 16:50:22.4096"
            }
        };

        /// <summary>
        /// Report 1 takes DefaultPeriodTo from MockSettings. Report 2 does not set it, so it keeps
        /// the type's default.
        /// </summary>
        public readonly List<Report> Reports = new List<Report>
        {
            new Report
            {
                // Ids 1 and 2 are also keys in DefaultReportItems.
                Id = 1,
                Description = "Mock report 1",
                DefaultPeriodTo = (int) MockSettings.DurationPeriodForReport1
            },
            new Report
            {
                Id = 2,
                Description = "Mock report 2"
            }
        };


        /// <summary>
        /// Reuses the Report type for groups. Ids 20 and 21 do not overlap the report ids 1 and 2.
        /// </summary>
        public readonly List<Report> ReportGroups = new List<Report>
        {
            new Report
            {
                // Only the first group takes DefaultPeriodTo from MockSettings. The second keeps
                // the default.
                Id = 20,
                Description = "Mock report group 1",
                DefaultPeriodTo = (int) MockSettings.DurationPeriodForReportGroup1
            },
            new Report
            {
                Id = 21,
                Description = "Mock report group 2"
            }
        };

        /// <summary>
        /// Maps an int key to its report rows. Key 18 maps to a new empty list, so a lookup for 18
        /// finds zero rows instead of a missing key. Every other value is one of the static lists,
        /// so all instances share the same row data.
        /// </summary>
        public readonly Dictionary<int, List<List<string>>> DefaultReportItems =
            new Dictionary<int, List<List<string>>>
            {
                {
                    1, WhosInReportItems
                },
                {
                    2, UsersOnSystemReportItems
                },
                {
                    10, FirstAndLastReportItems
                },
                {
                    12, ExpiredCardsReportItems
                },
                {
                    14, LastKnownPositionReportItems
                },
                {
                    15, EventQueryReportItems
                },
                {
                    16, TokenLastUsedReportItems
                },
                {
                    17, UnusedTokensReportItems
                },
                {
                    18, new List<List<string>>()
                },
                {
                    22, ClockedInDataReportItems
                },
                {
                    23, WhosInNowDataReportItems
                }
            };

        /// <summary>
        /// Holds eight items under key 1. Each constructor call passes the data text first and the
        /// type second, which is the reverse of the property order in RollCallReports.
        /// </summary>
        public readonly Dictionary<int, List<RollCallReportItem>> RollCallReportItems =
            new Dictionary<int, List<RollCallReportItem>>
            {
                {
                    1, new List<RollCallReportItem>
                    {
                        new RollCallReportItem
                        (
                            "2022-07-04 09:50:02:2029",
                            "TimeStamp"
                        ),
                        new RollCallReportItem
                        (
                            "2022-07-04 09:50:02:5634",
                            "TimeStamp"
                        ),
                        new RollCallReportItem
                        (
                            "TestHost",
                            "Client"
                        ),
                        new RollCallReportItem
                        (
                            "TestMockHost",
                            "Client"
                        ),
                        new RollCallReportItem
                        (
                            "TestMockSession",
                            "Session"
                        ),
                        new RollCallReportItem
                        (
                            "DisconnectSessionByGuid",
                            "Command"
                        ),
                        new RollCallReportItem
                        (
                            "ConnectSession",
                            "Command"
                        ),
                        new RollCallReportItem
                        (
                            "DisconnectSession",
                            "Command"
                        )
                    }
                }
            };

        /// <summary>
        /// Holds a one-byte zero image. The DateTime has Kind Unspecified, so ToUniversalTime
        /// treats it as local time, and the "o" string ends in Z with an hour that depends on the
        /// machine's time zone. For example, in a zone two hours ahead of UTC the hour reads two
        /// earlier.
        /// </summary>
        private readonly ETagResult<ImageData> _mockUserImage = new ETagResult<ImageData>(new ImageData
            {
                Bytes = new byte[1]
            }, new DateTime(2022, 03, 11, 14, 00, 00).ToUniversalTime().ToString("o"), false);
        /// <summary>
        /// Points to the same list object as MockEventService.UnknownTokenAccessEvents, so changes
        /// made through either name are visible through both.
        /// </summary>
        public readonly List<Event> UnknownTokenAccessEvents = MockEventService.UnknownTokenAccessEvents;

        /// <summary>
        /// Five entities with ids 1 to 5 and numbers MOC1 to MOC5. Path is null on each.
        /// </summary>
        public readonly List<EntityBase> DoorEntities = new List<EntityBase>
        {
            new EntityBase
            {
                // Ids 1 and 2 reuse numbers that also appear in Doors, but these entries have
                // different names and numbers.
                Id = 1,
                Number = "MOC1",
                Name = "Mock Winter Entrance",
                Path = null
            },
            new EntityBase
            {
                Id = 2,
                Number = "MOC2",
                Name = "Mock Winter PMS",
                Path = null
            },
            new EntityBase
            {
                Id = 3,
                Number = "MOC3",
                Name = "Mock Winter MPR",
                Path = null
            },
            new EntityBase
            {
                Id = 4,
                Number = "MOC4",
                Name = "Mock Winter Staff Room",
                Path = null
            },
            new EntityBase
            {
                Id = 5,
                Number = "MOC5",
                Name = "Mock Winter Back Door",
                Path = null
            }
        };

        /// <summary>
        /// Has no initializer, so it stays null unless a constructor of this partial class assigns
        /// it. Readonly allows no assignment anywhere else.
        /// </summary>
        public readonly List<AccessPoint> AccessPoints;

        /// <summary>
        /// Key 1 holds its own ETagResult with the same content and time as _mockUserImage. Because
        /// it is a separate object, replacing the entry here does not change that field.
        /// </summary>
        public readonly Dictionary<int, ETagResult<ImageData>> UserImages = new Dictionary<int, ETagResult<ImageData>>
        {
            {
                1, new ETagResult<ImageData>(new ImageData
                {
                    Bytes = new byte[1]
                }, new DateTime(2022, 03, 11, 14, 00, 00).ToUniversalTime().ToString("o"), false)
            }
        };

        /// <summary>
        /// Each pair holds two ids. The first items, 1 and 2, exist in Users, and the shared second
        /// item, 1, exists in Departments.
        /// </summary>
        public readonly List<Tuple<int, int>> UsersDepartments = new List<Tuple<int, int>>
        {
            new Tuple<int, int>(1, 1),
            new Tuple<int, int>(2, 1)
        };

        /// <summary>
        /// The ids cross over: 1 pairs with 2, and 2 pairs with 1. Code that assumes matching ids
        /// on both sides would get these pairs wrong.
        /// </summary>
        public readonly List<Tuple<int, int>> DoorsDoorGroups = new List<Tuple<int, int>>
        {
            new Tuple<int, int>(1, 2),
            new Tuple<int, int>(2, 1)
        };

        /// <summary>
        /// A single pair, with 1 as both items.
        /// </summary>
        public readonly List<Tuple<int, int>> UserTokenRelationships = new List<Tuple<int, int>>
        {
            new Tuple<int, int>(1, 1)
        };

        /// <summary>
        /// All three access points share Path "/Mockdoor1", the path of door 1. Their numbers
        /// differ only in the two digits after KE.
        /// </summary>
        public readonly List<AccessPoint> AccessPointsWithGroups = new List<AccessPoint>
        {
            new AccessPoint
                {Id = 1, Number = "KE01 ASD BCF", Name = "Reader 1 Entry Mock AP Group", Path = "/Mockdoor1"},
            new AccessPoint
                {Id = 2, Number = "KE02 ASD BCF", Name = "Reader 2 Exit Mock AP Group", Path = "/Mockdoor1"},
            new AccessPoint
                {Id = 3, Number = "KE03 ASD BCF", Name = "Reader 3 Lockdown Mock AP Group", Path = "/Mockdoor1"}
        };
        #endregion

        /// <summary>
        /// Returns the first day of the month after the current one, at 08:09:09 local clock time,
        /// with Kind Unspecified.
        /// </summary>
        private static DateTime getEndOfMonth()
        {
             // DateTime.Now is passed once, as the lambda's argument, so both AddMonths calls work
             // from the same instant and the year and month cannot disagree across a month
             // boundary. For example, a date in mid-December gives January 1 of the next year,
             // because Year is also read after adding the month. AddDays(0) leaves the value
             // unchanged.
             return
             ((Func<DateTime, DateTime>)(_ => new DateTime(_.AddMonths(1).Year, _.AddMonths(1).Month,1,8, 9, 9).AddDays(0)))(
                     DateTime.Now
                )
            ;
        }
    }
}    
