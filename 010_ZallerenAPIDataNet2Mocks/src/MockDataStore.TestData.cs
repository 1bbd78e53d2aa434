/*
 * Seeds a MockDataStore with a fixed, linked set of records so callers get predictable answers
 * without a live data store. The constructor first builds each standalone collection: users,
 * doors, areas, access levels, timezones, tokens, events, reports and roll calls. It then links
 * them with id-pair lists, whose entries read other lists by index, so those lists must already
 * exist and keep their order. Next it copies door groups onto access points, attaches images and
 * tokens to users, and gives each roll-call report an area group. Every internal property except
 * PINLength and AuthenticationStatus is assigned here, replacing its initialiser value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalleren.APIData.Net2.Mocks
{
    /// <summary>
    /// The Data Store that is to be used as a 
    /// mock store of all test data
    /// </summary>
    public partial class MockDataStore
    {
        /// <summary>
        /// Constructor to be used to configure a data store repository 
        /// with this instance of mock data store which will return test data
        /// </summary>
        /// <param name="latency">Optional- Artifical delay to simulate the type 
        /// of response times from the real data store</param>
        public MockDataStore(int latency = 0)
        {
            // Replace removes the trailing ".1108" segment, so the stored version is "1.6.102".
            // Replace swaps every occurrence, but this literal contains that segment only once.
            Net2Version = "1.6.102.1108".Replace(".1108", "");
            // Starts as an empty list; the constructor adds no MfaSession entries.
            MfaSessions = new List<MfaSession>();            

            // One lockdown state with RuleID 2 and RuleType 0. The expected, responded and
            // reinstated door counters all start at zero.
            LockdownStatus = new LockdownStatus
            {
                RuleID = 2,
                RuleType = 0,
                DoorsExpected = 0,
                DoorsResponded = 0,
                DoorsReinstated = 0,
            };

            // Four door rows split evenly over two door-group names, with Address values 2 to 5.
            // All four rows share device type id 3 and its name. Each starts with LockdownStatus
            // false and with Active, Expected and Success true.
            LockdownSummary = new List<LockdownSummary>
            {
                new LockdownSummary
                {
                    // Group membership in these rows is carried only by the DoorGroupName string;
                    // there is no group id field to join on.
                    DoorGroupName = "Default door group",
                    Address = 2,
                    Name = "Examp1",
                    DeviceTypeID = 3,
                    DeviceType = "InTouch Lite",
                    LockdownStatus = false,
                    Active = true,
                    Expected = true,
                    Success = true,
                },
                new LockdownSummary
                {
                    DoorGroupName = "Default door group",
                    Address = 3,
                    Name = "Examp2",
                    DeviceTypeID = 3,
                    DeviceType = "InTouch Lite",
                    LockdownStatus = false,
                    Active = true,
                    Expected = true,
                    Success = true,
                },
                new LockdownSummary
                {
                    DoorGroupName = "Zalleren Building",
                    Address = 4,
                    Name = "Front Door",
                    DeviceTypeID = 3,
                    DeviceType = "InTouch Lite",
                    LockdownStatus = false,
                    Active = true,
                    Expected = true,
                    Success = true,
                },
                new LockdownSummary
                {
                    DoorGroupName = "Zalleren Building",
                    Address = 5,
                    Name = "Reception",
                    DeviceTypeID = 3,
                    DeviceType = "InTouch Lite",
                    LockdownStatus = false,
                    Active = true,
                    Expected = true,
                    Success = true,
                },
            };

            // Four timezones with ids 0 to 3. Id 1 has nine 08:00:00–18:00:00 slots, one per DayID
            // 0 to 8. Id 2 has seven 13:00:00–17:00:00 slots for DayID 1 to 7 only, none for 0 or
            // 8. Id 3 has two slots for each DayID 0 to 8, one starting 14:00:00 and one starting
            // 18:30:00, eighteen in all. Times are "HH:mm:ss" strings rather than TimeSpan values,
            // so comparing them as times needs parsing first.
            TimezoneDetails = new List<TimezoneDetail>
            {
                new TimezoneDetail
                {
                    // Id 0 gets a zero-length Timeslot array made from an empty List, so readers
                    // see an empty array rather than null. Across all four timezones, SlotID
                    // values run without gaps from 0 to 33, so a new slot needs id 34 to stay
                    // unique. Every row of access level 0 points to this timezone.
                    Id = 0,
                    Name = "No Access",
                    Timeslots = new List<Timeslot>().ToArray(),
                },
                new TimezoneDetail
                {
                    Id = 1,
                    Name = "Free Access",
                    Timeslots = new []
                    {
                        new Timeslot { SlotID = 0, StartTime = "08:00:00", EndTime = "18:00:00", DayID = 0 },
                        new Timeslot { SlotID = 1, StartTime = "08:00:00", EndTime = "18:00:00", DayID = 1 },
                        new Timeslot { SlotID = 2, StartTime = "08:00:00", EndTime = "18:00:00", DayID = 2 },
                        new Timeslot { SlotID = 3, StartTime = "08:00:00", EndTime = "18:00:00", DayID = 3 },
                        new Timeslot { SlotID = 4, StartTime = "08:00:00", EndTime = "18:00:00", DayID = 4 },
                        new Timeslot { SlotID = 5, StartTime = "08:00:00", EndTime = "18:00:00", DayID = 5 },
                        new Timeslot { SlotID = 6, StartTime = "08:00:00", EndTime = "18:00:00", DayID = 6 },
                        new Timeslot { SlotID = 7, StartTime = "08:00:00", EndTime = "18:00:00", DayID = 7 },
                        new Timeslot { SlotID = 8, StartTime = "08:00:00", EndTime = "18:00:00", DayID = 8 }
                    },
                },
                new TimezoneDetail
                {
                    Id = 2,
                    Name = "9 to 5",
                    Timeslots = new []
                    {
                        new Timeslot { SlotID = 9, StartTime = "13:00:00", EndTime = "17:00:00", DayID = 1 },
                        new Timeslot { SlotID = 10, StartTime = "13:00:00", EndTime = "17:00:00", DayID = 2 },
                        new Timeslot { SlotID = 11, StartTime = "13:00:00", EndTime = "17:00:00", DayID = 3 },
                        new Timeslot { SlotID = 12, StartTime = "13:00:00", EndTime = "17:00:00", DayID = 4 },
                        new Timeslot { SlotID = 13, StartTime = "13:00:00", EndTime = "17:00:00", DayID = 5 },
                        new Timeslot { SlotID = 14, StartTime = "13:00:00", EndTime = "17:00:00", DayID = 6 },
                        new Timeslot { SlotID = 15, StartTime = "13:00:00", EndTime = "17:00:00", DayID = 7 },
                    },
                },
                new TimezoneDetail
                {
                    Id = 3,
                    Name = "Mon - Sun",
                    Timeslots = new []
                    {
                        new Timeslot { SlotID = 16, StartTime = "14:00:00", EndTime = "14:30:00", DayID = 0 },
                        new Timeslot { SlotID = 17, StartTime = "18:30:00", EndTime = "19:00:00", DayID = 0 },
                        new Timeslot { SlotID = 18, StartTime = "14:00:00", EndTime = "14:30:00", DayID = 1 },
                        new Timeslot { SlotID = 19, StartTime = "18:30:00", EndTime = "19:00:00", DayID = 1 },
                        new Timeslot { SlotID = 20, StartTime = "14:00:00", EndTime = "14:30:00", DayID = 2 },
                        new Timeslot { SlotID = 21, StartTime = "18:30:00", EndTime = "19:00:00", DayID = 2 },
                        new Timeslot { SlotID = 22, StartTime = "14:00:00", EndTime = "14:30:00", DayID = 3 },
                        new Timeslot { SlotID = 23, StartTime = "18:30:00", EndTime = "19:00:00", DayID = 3 },
                        new Timeslot { SlotID = 24, StartTime = "14:00:00", EndTime = "14:30:00", DayID = 4 },
                        new Timeslot { SlotID = 25, StartTime = "18:30:00", EndTime = "19:00:00", DayID = 4 },
                        new Timeslot { SlotID = 26, StartTime = "14:00:00", EndTime = "14:30:00", DayID = 5 },
                        new Timeslot { SlotID = 27, StartTime = "18:30:00", EndTime = "19:00:00", DayID = 5 },
                        new Timeslot { SlotID = 28, StartTime = "14:00:00", EndTime = "14:30:00", DayID = 6 },
                        new Timeslot { SlotID = 29, StartTime = "18:30:00", EndTime = "19:00:00", DayID = 6 },
                        new Timeslot { SlotID = 30, StartTime = "14:00:00", EndTime = "14:30:00", DayID = 7 },
                        new Timeslot { SlotID = 31, StartTime = "18:30:00", EndTime = "19:00:00", DayID = 7 },
                        new Timeslot { SlotID = 32, StartTime = "14:00:00", EndTime = "14:1:8:00", DayID = 8 },
                        new Timeslot { SlotID = 33, StartTime = "18:30:00", EndTime = "19:00:00", DayID = 8 },
                    },
                },
            };

            // Nine custom day types with ids 0 to 8 and no gaps, so the next free id is 9. Names
            // are free text, and this constructor links them to no timezone or user.
            CustomDayType = new List<CustomDayType>
            {
                new CustomDayType { Id = 0, Name = "Test Custom DayType 1" },
                new CustomDayType { Id = 1, Name = "New custom day" },
                new CustomDayType { Id = 2, Name = "An amended Custom Day name" },
                new CustomDayType { Id = 3, Name = "Currently unused custom day" },
                new CustomDayType { Id = 4, Name = "Kent Christmas Day" },
                new CustomDayType { Id = 5, Name = "Northern Ireland only" },
                new CustomDayType { Id = 6, Name = "London only" },
                new CustomDayType { Id = 7, Name = "In use by Limited User 3" },
                new CustomDayType { Id = 8, Name = "In use by Limited User" },
            };

            // The no-access set uses zero-length arrays, while every set in UserPermissions uses
            // List instances. It therefore has nothing to enumerate and, being made of arrays,
            // cannot grow in place.
            NoAccess = new DoorAccessPermissionSet
            {
                AccessLevels = new int[0],
                IndividualPermissions = new DoorAccessRight[0],
            };

            // Starts as an empty list; the constructor records no commands.
            Commands = new List<Command>();
            // Four feature flags keyed by exact name, and only "UserManager" is false. A
            // Dictionary<string,bool> with the default comparer is case-sensitive, so "resetdoor"
            // would not find "ResetDoor". The indexer throws KeyNotFoundException for an absent
            // key, while TryGetValue returns false.
            Net2ServerFeatures = new Dictionary<string, bool>
            {
                { "ResetDoor", true },
                { "EnableAnonymousOccupancy", true },
                { "MXServSecureInit", true },
                { "UserManager", false },
            };

            // This object carries a PINLength of 4, separate from the class's own PINLength
            // property, which stays 7. Changing one does not change the other.
            // InactiveSessionTimeout is 42, in whatever unit ServerProperties defines.
            Net2ServerProperties = new ServerProperties
            {
                LCID = "en-GB",
                PINLength = 4,
                InactiveSessionTimeout = 42
            };

            // Permissions keyed by user id 1 to 6, one entry per seeded user. User 1 has no access
            // levels and one individual right to door 43 under timezone 2. Users 2 and 5 hold
            // level 1, user 3 level 2, user 6 level 3, and user 4 has neither levels nor rights.
            // Trace: user 3 holds level 2, which per AccessLevelDetails gives area 1 on timezone 2
            // and area 3 on timezone 3. An id outside 1 to 6 has no key, so the indexer throws for
            // it.
            UserPermissions = new Dictionary<int, DoorAccessPermissionSet>
            {
                {
                    1, 
                    new DoorAccessPermissionSet
                    {
                        AccessLevels = new List<int>(),
                        IndividualPermissions = new List<DoorAccessRight>
                        {
                            new DoorAccessRight { Id = 43, TimezoneId = 2 },
                        },
                    }
                },
                {
                    2,
                    new DoorAccessPermissionSet
                    {
                        AccessLevels = new List<int>{ 1 },
                        IndividualPermissions = new List<DoorAccessRight>(),
                    }
                },
                {
                    3,
                    new DoorAccessPermissionSet
                    {
                        AccessLevels = new List<int>{ 2 },
                        IndividualPermissions = new List<DoorAccessRight>(),
                    }
                },
                {
                    4,
                    new DoorAccessPermissionSet
                    {
                        AccessLevels = new List<int>(),
                        IndividualPermissions = new List<DoorAccessRight>(),
                    }
                },
                {
                    5,
                    new DoorAccessPermissionSet
                    {
                        AccessLevels = new List<int>{ 1 },
                        IndividualPermissions = new List<DoorAccessRight>(),
                    }
                },
                {
                    6,
                    new DoorAccessPermissionSet
                    {
                        AccessLevels = new List<int>{ 3 },
                        IndividualPermissions = new List<DoorAccessRight>(),
                    }
                }
            };
            
            // Claims exist for users 1 to 3 only, one role each: Administrator, Operator and
            // Guard. All three have CanViewEvents true and the same Tenant string. Users 4 to 6
            // have User records but no claims.
            authorizedUsers = new List<UserClaims>
            {
                new UserClaims
                {
                    // Claim ids line up with Users ids, so claim 1 and user 1 describe the same
                    // account. When adding claims for a new user, reuse that user's id.
                    Id = 1,
                    UserName = "Administrator",
                    CanViewEvents = true,
                    Role = OperatorRights.Administrator,
                    Tenant = "Net2",
                },
                new UserClaims
                {
                    Id = 2,
                    UserName = "User One",
                    CanViewEvents = true,
                    Role = OperatorRights.Operator,
                    Tenant = "Net2",
                },
                new UserClaims
                {
                    Id = 3,
                    UserName = "Web 2",
                    CanViewEvents = true,
                    Role = OperatorRights.Guard,
                    Tenant = "Net2",
                }
            };
            

            // Empty map from an int key to a list of stored hash strings. Nothing is seeded, so
            // every key starts absent.
            RefreshTokenHashStore = new Dictionary<int, List<string>>();

            // Six users with ids 1 to 6. The pairing lists and image entries below pick users by
            // position (Users[0] is id 1, Users[4] is id 5), so reordering this list changes which
            // ids they attach to. Each date is built from a DateTime of unspecified kind, which
            // the DateTimeOffset constructor treats as local time. Their offsets therefore follow
            // the machine's time zone.
            Users = new List<User>
            {
                new User
                {
                    // User 1 is the fullest record: it has anti-passback and alarm flags, a
                    // telephone number, and a value for custom field 7, whose definition is named
                    // "Custom field 1". Its PIN is seven characters, the same length as the
                    // PINLength property's 7. User 4 is the only user with an ExpiryDate, which
                    // falls after its ActivateDate. User 6 gets no dates or flags here.
                    Id = 1,
                    FirstName = "Administrator",
                    LastName = "",
                    ActivateDate = new DateTimeOffset(new DateTime(2000, 12, 20, 15, 0, 0, 0)),
                    IsAntiPassbackUser = true,
                    IsAlarmUser = true,
                    PIN = "1234567",
                    Telephone = "0123456789",
                    CustomFields = new[] { new CustomFieldValue { Id = 7, Value = "custom field value" } },
                }, 
                new User
                {
                    Id = 2,
                    FirstName = "User",
                    LastName = "One",
                    ActivateDate = new DateTimeOffset(new DateTime(1975, 1, 2, 1, 0, 0, 0)),
                    IsAntiPassbackUser = true,
                },
                new User
                {
                    Id = 3,
                    FirstName = "Web",
                    LastName = "Expired User",
                    IsAntiPassbackUser = true,
                    ActivateDate = new DateTimeOffset(new DateTime(1975, 10, 20, 15, 0, 0, 0)),
                    CustomFields = new [] { new CustomFieldValue { Id = 13, Value = "expired custom date string"} },
                },
                new User
                {
                    Id = 4,
                    FirstName = "Web",
                    LastName = "Expires 1975",
                    IsAntiPassbackUser = true,
                    ActivateDate = new DateTimeOffset(new DateTime(1875, 8, 29, 15, 0, 0, 0)),
                    ExpiryDate = new DateTimeOffset(new DateTime(1975, 8, 20, 15, 0, 0, 0)),
                },
                new User
                {
                    Id = 5,
                    FirstName = "Exampl 11",
                    LastName = "General Desk",
                    ActivateDate = new DateTimeOffset(new DateTime(1975, 5, 20, 15, 0, 0, 0)),
                    IsAntiPassbackUser = true,
                    CustomFields = new [] { new CustomFieldValue { Id = 7, Value = "3567"} }
                },
                new User
                {
                    Id = 6,
                    FirstName = "Home",
                    LastName = "Alone",
                },
            };

            // Four departments with ids 1 to 4. Membership is stored only in UsersDepartments,
            // which is filled further down by list position.
            Departments = new List<Department>
            {
                new Department { Id = 1, Name = "Test Department" },
                new Department { Id = 2, Name = "Department 1"},
                new Department { Id = 3, Name = "Department 2"},
                new Department { Id = 4, Name = "Department 3"},
            };

            // Summary list of four access levels, ids 0 to 3, whose ids and names mirror
            // AccessLevelDetails one for one. Renaming or adding a level means changing both
            // lists.
            AccessLevels = new List<AccessLevel>
            {
                new AccessLevel { Id = 0, Name = "No Access" },
                new AccessLevel { Id = 1, Name = "Full Access" },
                new AccessLevel { Id = 2, Name = "1"},
                new AccessLevel { Id = 3, Name = "AL 3"},
            };

            // Full definition of each access level. Each DetailRow pairs an AreaID with a
            // TimezoneID; every AreaID used is in ActiveAreas, and every TimezoneID used (0, 2 or
            // 3) is in TimezoneDetails. Rows are built as a List and converted with ToArray, so
            // DetailRows holds a fixed-size array.
            AccessLevelDetails = new List<AccessLevelDetail>
            {
                new AccessLevelDetail
                {
                    // Level 0 lists all seven active areas (1, 2, 3, 4, 47, 48, 49), each on
                    // timezone 0, whose slot array is empty.
                    Id = 0,
                    Name = "No Access",
                    DetailRows = new List<AccessLevelDetailRow>
                    {
                        new AccessLevelDetailRow
                        {
                            // Rows follow the ActiveAreas ids in ascending order, one row per area
                            // with none repeated, unlike levels 1 and 2.
                            AreaID = 1,
                            TimezoneID = 0,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 2,
                            TimezoneID = 0,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 3,
                            TimezoneID = 0,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 4,
                            TimezoneID = 0,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 47,
                            TimezoneID = 0,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 48,
                            TimezoneID = 0,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 49,
                            TimezoneID = 0,
                        },
                    }.ToArray(),
                },
                new AccessLevelDetail
                {
                    Id = 1,
                    Name = "Full Access",
                    DetailRows = new List<AccessLevelDetailRow>
                    {
                        new AccessLevelDetailRow
                        {
                            // Level 1 covers areas 1, 2 and 3 on timezone 2, and area 48 twice,
                            // once on timezone 2 and once on timezone 3. The same area can
                            // therefore appear in more than one row of a level, and code that
                            // groups rows by area must allow for that.
                            AreaID = 1,
                            TimezoneID = 2,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 2,
                            TimezoneID = 2,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 3,
                            TimezoneID = 2,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 48,
                            TimezoneID = 2,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 48,
                            TimezoneID = 3,
                        },
                    }.ToArray(),
                },
                    new AccessLevelDetail
                    {
                        Id = 2,
                        Name = "1",
                        DetailRows = new List<AccessLevelDetailRow>
                        {
                            new AccessLevelDetailRow
                            {
                                // Level 2, held by user 3, drops area 2, puts area 3 on timezone 3
                                // and keeps area 48 on both timezones 2 and 3.
                                AreaID = 1,
                                TimezoneID = 2,
                            },
                            new AccessLevelDetailRow
                            {
                                AreaID = 3,
                                TimezoneID = 3,
                            },
                            new AccessLevelDetailRow
                            {
                                AreaID = 48,
                                TimezoneID = 2,
                            },
                            new AccessLevelDetailRow
                            {
                                AreaID = 48,
                                TimezoneID = 3,
                            },
                        }.ToArray(),
                    },
                new AccessLevelDetail
                {
                    Id = 3,
                    Name = "AL 3",
                    DetailRows = new List<AccessLevelDetailRow>
                    {
                        new AccessLevelDetailRow
                        {
                            // Level 3, held only by user 6, is the smallest: areas 3 and 48, both
                            // on timezone 3.
                            AreaID = 3,
                            TimezoneID = 3,
                        },
                        new AccessLevelDetailRow
                        {
                            AreaID = 48,
                            TimezoneID = 3,
                        },
                    }.ToArray(),
                },
            };

            // Seven areas whose ids are not contiguous: 1 to 4, then 47 to 49. AccessLevelDetails
            // rows refer to these ids, and roll-call items use "test area", the Name of area 1, as
            // a position string.
            ActiveAreas = new List<ActiveArea>
            {
                new ActiveArea
                {
                    // Areas set their id through AreaId rather than Id, unlike most records in
                    // this store.
                    AreaId = 1,
                    Name = "test area",
                },
                new ActiveArea
                {
                    AreaId = 2,
                    Name = "Test Area 1",
                },
                new ActiveArea
                {
                    AreaId = 3,
                    Name = "New Area1",
                },
                new ActiveArea
                {
                    AreaId = 4,
                    Name = "Another area",
                },
                new ActiveArea
                {
                    AreaId = 47,
                    Name = "OccTest",
                },
                new ActiveArea
                {
                    AreaId = 48,
                    Name = "external area",
                },
                new ActiveArea
                {
                    AreaId = 49,
                    Name = "internal area",
                },
            };

            // Fourteen custom field definitions with ids 1 to 14, all of Text type. Only ids 7 and
            // 13 have names; the rest have empty names. MaxLength is 50 for ids 1 and 2, 52 for id
            // 13 and 51 for all others.
            CustomFieldNames = new List<CustomFieldName>
            {
                new CustomFieldName
                {
                    // The user records use custom field ids 7 and 13, and both have named
                    // definitions in this list.
                    Id = 1,
                    Name = "",
                    MaxLength = 50,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 2,
                    Name = "",
                    MaxLength = 50,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 3,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 4,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 5,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 6,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 7,
                    Name = "Custom field 1",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 8,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 9,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 10,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 11,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 12,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 13,
                    Name = "Test Custom Date",
                    MaxLength = 52,
                    Type = CustomFieldType.Text,
                },
                new CustomFieldName
                {
                    Id = 14,
                    Name = "",
                    MaxLength = 51,
                    Type = CustomFieldType.Text,
                },
            };

            // Six tokens. Ids 53 to 57 have one each of the Pin, OMNIKEY, Card, Phone and
            // Biometric types. The sixth, id 12, is a second Pin token and the only one marked
            // IsLost. Owners come from UserTokenRelationships by list position: 53 and 54 belong
            // to user 1, 55 to user 2, 56 to user 3, and 57 and 12 to user 4.
            UserTokens = new List<UserToken>
            {
                new UserToken { Id = 53, TokenValue = "0006.91498", IsLost = false, TokenType = UserTokenTypes.Pin },
                new UserToken { Id = 54, TokenValue = "FEITIAN 0002916072", IsLost = false, TokenType = UserTokenTypes.OMNIKEY },
                new UserToken { Id = 55, TokenValue = "26:0019062368", IsLost = false, TokenType = UserTokenTypes.Card },
                new UserToken { Id = 56, TokenValue = "34001601", IsLost = false, TokenType = UserTokenTypes.Phone },
                new UserToken { Id = 57, TokenValue = "Omigod it works!", IsLost = false, TokenType = UserTokenTypes.Biometric },
                new UserToken { Id = 12, TokenValue = "0006.77622", IsLost = true, TokenType = UserTokenTypes.Pin },
            };

            // Five events that set only their ids, 1 to 5. Every other property keeps its default,
            // unlike the fully populated StandardEvents list.
            Events = new List<Event>
            {
                new Event { Id = 1 },
                new Event { Id = 2 },
                new Event { Id = 3 },
                new Event { Id = 4 },
                new Event { Id = 5 }
            };

            // Ten populated events, ids 10 down to 1, ordered newest first by EventDate, so the
            // head of the list is the latest event. C# integer literals have no octal form, so
            // 0011402488 is the decimal 11402488. Event 5 links to event 6 through LinkedEventId.
            // Events naming a user carry UserId 0 (events 6 to 8) or 3 (events 3 and 4).
            StandardEvents = new List<Event>
            {
                new Event { Id = 10, EventDate = new DateTimeOffset(new DateTime(2020, 02, 08, 02, 00, 24)), Priority = 5, EventTypeId = 59, EventSubTypeId = 0, EventTypeDescription="Door Unlocked with PC", EventSubTypeDescription="Reset: Pass Time" },
                new Event { Id = 9, EventDate = new DateTimeOffset(new DateTime(2020, 02, 07, 16, 19, 01)), Priority = 15, EventTypeId = 28, EventSubTypeId=60, EventTypeDescription="Door Opened", EventSubTypeDescription="Request to Exit", Where="Front Door" },
                new Event { Id = 8, EventDate = new DateTimeOffset(new DateTime(2020, 02, 07, 16, 18, 25)), Priority = 15, EventTypeId = 62, EventSubTypeId=63, EventTypeDescription="Invalid Token", EventSubTypeDescription="Office - Token is nowhere in System", LastName="Administrator", UserId=0 },
                new Event { Id = 7, EventDate = new DateTimeOffset(new DateTime(2020, 02, 07, 16, 15, 15)), Priority = 15, EventTypeId = 63, EventSubTypeId=0, EventTypeDescription="Invalid Token", EventSubTypeDescription="", LastName="Administrator", UserId=0 },
                new Event { Id = 6, EventDate = new DateTimeOffset(new DateTime(2020, 02, 07, 16, 14, 29)), Priority = 15, EventTypeId = 62, EventSubTypeId=62, EventTypeDescription="Invalid Token", EventSubTypeDescription="Too Soon after Token Last Use", LastName="Administrator", UserId=0 },
                new Event { Id = 5, EventDate = new DateTimeOffset(new DateTime(2020, 02, 07, 16, 14, 15)), Priority = 1, EventTypeId = 64, EventSubTypeId=65, EventTypeDescription="Door Forced", EventSubTypeDescription="Trigger for AlarmZone 8", Where="Test", LinkedEventId=6 },
                new Event { Id = 4, EventDate = new DateTimeOffset(new DateTime(2020, 02, 07, 15, 31, 40)), Priority = 15, EventTypeId = 20, EventSubTypeId=0, EventTypeDescription="Card Not Selected For Use", EventSubTypeDescription="", FirstName="Exampl 1", LastName="Expired User", Where="Office - Token is nowhere in System", TokenNumber=0011402488, UserId=3 },
                new Event { Id = 3, EventDate = new DateTimeOffset(new DateTime(2020, 02, 07, 15, 23, 18)), Priority = 15, EventTypeId = 20, EventSubTypeId=61, EventTypeDescription="Card Not Selected For Use", EventSubTypeDescription="Card is Lost", FirstName="Exampl 1", LastName="Expired User", Where="Front Door", TokenNumber=0011402488, UserId=3 },
                new Event { Id = 2, EventDate = new DateTimeOffset(new DateTime(2020, 02, 06, 15, 21, 32)), Priority = 15, EventTypeId = 23, EventSubTypeId=22, EventTypeDescription="Sequence Violation", EventSubTypeDescription="", TokenNumber=0005481390 },
                new Event { Id = 1, EventDate = new DateTimeOffset(new DateTime(2020, 02, 06, 12, 19, 58)), Priority = 1, EventTypeId = 70, EventSubTypeId=0, EventTypeDescription="WSLockDown set LockDown rule", EventSubTypeDescription="", Where="Front Door" }
            };

            // Ten doors with ids 43 and 71 to 79. Names repeat, so a door must be found by Id, not
            // Name. The pairings below read this list by index from Doors[0] to Doors[8], skipping
            // Doors[5]; doors 75 and 79 therefore get no group.
            Doors = new List<Door>
            {
                new Door { Id = 43, Name = "Front Door" },
                new Door { Id = 71, Name = "Front Door" },
                new Door { Id = 72, Name = "Front Door" },
                new Door { Id = 73, Name = "Office" },
                new Door { Id = 74, Name = "Office" },
                new Door { Id = 75, Name = "Stairs" },
                new Door { Id = 76, Name = "Reception" },
                new Door { Id = 77, Name = "Stairs" },
                new Door { Id = 78, Name = "Reception" },
                new Door { Id = 79, Name = "Stairs" },
            };

            // Door entities reuse the Door ids and names and start with a preset GroupId. It is 1
            // for doors 43, 71, 72, 76 and 78, 2 for 73, 74 and 77, and unset for 75 and 79.
            // SetGroupIdAndName is applied to each entity further down.
            DoorEntities = new List<EntityBase>
            {
                new EntityBase { Id = 43, Name = "Front Door", GroupId = 1 },
                new EntityBase { Id = 71, Name = "Front Door", GroupId = 1 },
                new EntityBase { Id = 72, Name = "Front Door", GroupId = 1 },
                new EntityBase { Id = 73, Name = "Office", GroupId = 2 },
                new EntityBase { Id = 74, Name = "Office", GroupId = 2 },
                new EntityBase { Id = 75, Name = "Stairs" },
                new EntityBase { Id = 76, Name = "Reception", GroupId = 1 },
                new EntityBase { Id = 77, Name = "Stairs", GroupId = 2 },
                new EntityBase { Id = 78, Name = "Reception", GroupId = 1 },
                new EntityBase { Id = 79, Name = "Stairs" },
            };

            // Fourteen access points, each with the Id of the door it belongs to. Doors 71, 73, 75
            // and 78 each have two points, so Id is not unique here, while PeripheralId is.
            // GroupId and GroupName are not set in these initialisers; the ForEach below fills
            // them.
            AccessPoints = new List<AccessPoint>
            {
                new AccessPoint { Id = 43, Name = "Big Old Turnstile", PeripheralId = 11 },
                new AccessPoint { Id = 71, Name = "Front Door - In", PeripheralId = 21 },
                new AccessPoint { Id = 71, Name = "Front Door - Out", PeripheralId = 22 },
                new AccessPoint { Id = 72, Name = "Office - In", PeripheralId = 31 },
                new AccessPoint { Id = 73, Name = "Stairs - Up", PeripheralId = 92 },
                new AccessPoint { Id = 73, Name = "Stairs - Down", PeripheralId = 93 },
                new AccessPoint { Id = 74, Name = "Reception - Out", PeripheralId = 94 },
                new AccessPoint { Id = 75, Name = "Reception - In", PeripheralId = 95 },
                new AccessPoint { Id = 75, Name = "Reception - External", PeripheralId = 60 },
                new AccessPoint { Id = 76, Name = "Stairs - Up", PeripheralId = 96 },
                new AccessPoint { Id = 77, Name = "Stairs - Down", PeripheralId = 97 },
                new AccessPoint { Id = 78, Name = "Reception - Internal", PeripheralId = 64 },
                new AccessPoint { Id = 78, Name = "Reception - External", PeripheralId = 98 },
                new AccessPoint { Id = 79, Name = "DT8-V3", PeripheralId = 10 },
            };

            // Starts empty and gains three entries further down. It replaces the dictionary made
            // by the property initialiser, because initialisers run before the constructor body.
            UserImages = new Dictionary<int, ETagResult<ImageData>>();
            // Filled further down with (user id, department id) pairs taken by list position:
            // (1,1), (2,1), (3,2), (4,3) and (5,4). User 6 has no department, and department 1 has
            // two users.
            UsersDepartments = new List<Tuple<int, int>>();
            // Holds (door id, door group id) pairs. It must exist and be filled before the
            // access-point loop reads it.
            DoorsDoorGroups = new List<Tuple<int, int>>();
            // Holds (user id, token id) pairs, filled further down by position in Users and
            // UserTokens. A user may have several tokens; users 1 and 4 each have two.
            UserTokenRelationships = new List<Tuple<int, int>>();
            // Starts empty, and the constructor adds nothing to it. It is a separate list from
            // AccessPoints, whose own entries get their group details in the loop below.
            AccessPointsWithGroups = new List<AccessPoint>();
            // Stores the latency argument, 0 when omitted. Nothing in the constructor waits on it.
            Latency = latency;

            // Three door groups with ids 1 to 3. In DoorsDoorGroups, group 1 ends up with five
            // doors (43, 71, 74, 76, 77), group 2 with three (72, 73, 78) and group 3 with none.
            DoorGroups = new List<DoorGroup>
            {
                new DoorGroup { Id = 1, Name = "Test Door Group" },
                new DoorGroup { Id = 2, Name = "Another One"},
                new DoorGroup { Id = 3, Name = "Home"},
            };

            // Five area groups whose ids are not in order (1, 48, 49, 2, 3). The roll-call
            // assignments below pick them by index, so AreaGroups[1] is id 48, not id 2.
            AreaGroups = new List<AreaGroup>
            {
                new AreaGroup { Id = 1, Name = "Test Area Group" },
                new AreaGroup { Id = 48, Name = "External Area Group" },
                new AreaGroup { Id = 49, Name = "Internal Area Group" },
                new AreaGroup { Id = 2, Name = "Area Group 2" },
                new AreaGroup { Id = 3, Name = "Area Group 3" },
            };

            // Store-wide list holding one right to door 43 on timezone 2. It has the same content
            // as user 1's individual right, but it is a separate object, so editing one leaves the
            // other unchanged.
            IndividualPermissions = new List<DoorAccessRight>
            {
                new DoorAccessRight { Id = 43, TimezoneId = 2 },
            };

            // Door groups

            DoorsDoorGroups.AddRange(new[] {
                new Tuple<int, int>(Doors[0].Id.Value, DoorGroups[0].Id.Value),
                new Tuple<int, int>(Doors[1].Id.Value, DoorGroups[0].Id.Value),
                new Tuple<int, int>(Doors[2].Id.Value, DoorGroups[1].Id.Value),
                new Tuple<int, int>(Doors[3].Id.Value, DoorGroups[1].Id.Value),
                new Tuple<int, int>(Doors[4].Id.Value, DoorGroups[0].Id.Value),
                new Tuple<int, int>(Doors[6].Id.Value, DoorGroups[0].Id.Value),
                new Tuple<int, int>(Doors[7].Id.Value, DoorGroups[0].Id.Value),
                new Tuple<int, int>(Doors[8].Id.Value, DoorGroups[1].Id.Value),
            });

            // Resolves each access point's door group from DoorsDoorGroups, which must already be
            // filled or every point would get group 0. Both points of a door look up the same door
            // id, so they always share a group. Trace: door 71 finds the pair (71, 1), giving
            // GroupId 1 and GroupName "Test Door Group"; door 75 has no pair, giving GroupId 0 and
            // an empty GroupName.
            AccessPoints.ForEach(e =>
            {
                // Find returns the first matching pair, or null when none matches, which happens
                // for door ids 75 and 79.
                var doorGroup = this.DoorsDoorGroups.Find(dg => dg.Item1 == e.Id);
                // A missing pair becomes 0 rather than null, so unmatched points carry GroupId 0.
                var groupId = doorGroup == null ? 0 : (int?)doorGroup.Item2;
                e.GroupId = groupId;
                // The name is looked up only for a positive id. If a pair's group id were absent
                // from DoorGroups, Find would return null and the Name access would throw
                // NullReferenceException. Every group id placed in DoorsDoorGroups must therefore
                // exist in DoorGroups.
                e.GroupName = groupId > 0 ?
                    this.DoorGroups.Find(g => g.Id == groupId).Name :
                    String.Empty;
            });

            // Passes each door entity, in list order, to SetGroupIdAndName. This runs after
            // DoorsDoorGroups and DoorGroups are complete and after the access-point loop.
            DoorEntities.ForEach(SetGroupIdAndName);

            // User departments

            UsersDepartments.AddRange(new[] {
                new Tuple<int, int>(Users[0].Id.Value, Departments[0].Id.Value),
                new Tuple<int, int>(Users[1].Id.Value, Departments[0].Id.Value),
                new Tuple<int, int>(Users[2].Id.Value, Departments[1].Id.Value),
                new Tuple<int, int>(Users[3].Id.Value, Departments[2].Id.Value),
                new Tuple<int, int>(Users[4].Id.Value, Departments[3].Id.Value),
            });

            // One image result with a fixed quoted ETag and empty Base64 data. The same instance
            // is stored for every user with an image, so a change made to its fields through one
            // user shows for all three.
            _mockUserImage = new ETagResult<ImageData>
            {
                ETag = "\"mock-image-etag\"",
                Value = new ImageData { Base64Data = "" },
            };

            // Images
            Users[2].HasImage = true;
            // HasImage is set by list position on Users[2], Users[0] and Users[4], which are users
            // 3, 1 and 5. This flag must agree with the keys added to UserImages below.
            Users[0].HasImage = true;
            // Users[4] is user 5, the last to get an image. Users 2, 4 and 6 are not flagged here.
            Users[4].HasImage = true;

            // Dictionary.Add throws ArgumentException on a duplicate key, so each user id can be
            // added only once. The keys added here are 3, 1 and 5.
            UserImages.Add(Users[2].Id.Value, _mockUserImage);
            UserImages.Add(Users[0].Id.Value, _mockUserImage);
            // Keys come from the same Users positions flagged above, which keeps HasImage and
            // UserImages in step.
            UserImages.Add(Users[4].Id.Value, _mockUserImage);

            // User tokens

            UserTokenRelationships.AddRange(new[] {
                new Tuple<int, int>(Users[0].Id.Value, UserTokens[0].Id.Value),
                new Tuple<int, int>(Users[0].Id.Value, UserTokens[1].Id.Value),
                new Tuple<int, int>(Users[1].Id.Value, UserTokens[2].Id.Value),
                new Tuple<int, int>(Users[2].Id.Value, UserTokens[3].Id.Value),
                new Tuple<int, int>(Users[3].Id.Value, UserTokens[4].Id.Value),
                new Tuple<int, int>(Users[3].Id.Value, UserTokens[5].Id.Value),
            });

            // Report catalogue: ids 1 to 13 are read-only, non-group built-ins; 48 and 49 are
            // group entries; 14 and 15 are editable reports with ParentId 48 and full definitions.
            // List order is not id order, because 48 and 49 come before 14 and 15.
            Reports = new List<Report>
            {
                new Report 
                {
                    // Built-in report ids 1 to 13 match the keys of DefaultReportItems, which
                    // supplies their rows. Reports 14, 15, 48 and 49 have no default items.
                    Id = 1,
                    Name = "Who's In?",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 2,
                    Name = "Users on System",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 3,
                    Name = "First and Last",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 4,
                    Name = "Expired Cards",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 5,
                    Name = "Event Query",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 6,
                    Name = "Event Query 1",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 7,
                    Name = "Event Query 2",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 8,
                    Name = "Event Query 3",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 9,
                    Name = "Last Known Position",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 10,
                    Name = "Token Last Used",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 11,
                    Name = "Unused Tokens",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 12,
                    Name = "Clocked In Data",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 13,
                    Name = "Whos In Now Data",
                    ReadOnly = true,
                    IsGroup = false,
                    Type = EntityType.Individual,
                },
                new Report
                {
                    Id = 48,
                    Name = "external area_group",
                    Type = EntityType.Individual,
                    IsGroup = true
                },
                new Report
                {
                    Id = 49,
                    Name = "internal area_group",
                    Type = EntityType.Individual,
                    IsGroup = true
                },
                new Report
                {
                    Id = 14,
                    Name = "whosin",
                    ParentId = 48,
                    ReadOnly = false,
                    IsGroup = false,
                    Type = EntityType.Individual,
                    ReportDefinition = new ReportDefinition
                    {
                       ReportType = new ReportType
                       {
                           Name = ReportTypes.Report
                       },
                       DateRange = new ReportDateRange
                       {
                           Name = DateRanges.ThisMonth,
                           FromDate = new DateTime(DateTime.Now.Year, 1, 1),
                           ToDate = this.getEndOfMonth(),
                           FromTime = new DateTime(2020, 12, 30, 17, 00, 00),
                           ToTime = new DateTime(2020, 12, 30, 11, 09, 09),
                       },
                       Criteria = new List<ReportCriteria>
                       {
                           new ReportCriteria
                           {
                               // Report 14's criteria carry event types 1, 4, 7 and 10, users 1 to
                               // 3, six door ids and access level 1. Values is an object array, so
                               // each int is boxed and readers must cast or convert it back. The
                               // date range takes FromDate as 1 January of the year current at
                               // construction and ToDate from getEndOfMonth, so the range shifts
                               // with the clock.
                               Criteria = new ReportCriteriaType
                               {
                                   Name = ReportCriteriaTypes.EventTypes,
                               },
                               Values = new object[] { 1, 4, 7, 10 }
                           },
                           new ReportCriteria
                           {
                               Criteria = new ReportCriteriaType
                               {
                                   Name = ReportCriteriaTypes.Users,
                               },
                               Values = new object[] { 1, 2, 3 }
                           },
                           new ReportCriteria
                           {
                               Criteria = new ReportCriteriaType
                               {
                                   Name = ReportCriteriaTypes.Doors,
                               },
                               Values = new object[] { 7022, 2, 13, 1003, 1004, 1005 }
                           },
                           new ReportCriteria
                           {
                               Criteria = new ReportCriteriaType
                               {
                                   Name = ReportCriteriaTypes.AccessLevel,
                               },
                               Values = new object[] { 1 }
                           },
                       },
                    },
                },
                new Report
                {
                    Id = 15,
                    Name = "Users on System A",
                    ParentId = 48,
                    ReadOnly = false,
                    IsGroup = false,
                    Type = EntityType.Individual,
                    ReportDefinition = new ReportDefinition
                    {
                       ReportType = new ReportType
                       {
                           Name = ReportTypes.Alarm
                       },
                       DateRange = new ReportDateRange
                       {
                           Name = DateRanges.Today,
                       },
                       Criteria = new List<ReportCriteria>
                       {
                           new ReportCriteria
                           {
                               // Report 15 is of type Alarm, with a Today range that sets no
                               // explicit dates. Its criteria use both
                               // ReportCriteriaTypes.AccessLevels (value 1006) and
                               // ReportCriteriaTypes.AccessLevel (value 1), which are distinct
                               // criteria types.
                               Criteria = new ReportCriteriaType
                               {
                                   Name = ReportCriteriaTypes.EventTypes,
                               },
                               Values = new object[] { 1, 9, 3 }
                           },
                           new ReportCriteria
                           {
                               Criteria = new ReportCriteriaType
                               {
                                   Name = ReportCriteriaTypes.AccessLevels,
                               },
                               Values = new object[] { 1006 }
                           },
                           new ReportCriteria
                           {
                               Criteria = new ReportCriteriaType
                               {
                                   Name = ReportCriteriaTypes.AccessLevel,
                               },
                               Values = new object[] { 1 }
                           },
                       },
                    },
                },
            };

            // These are separate instances with the same ids and names as the two group entries in
            // Reports, so changing one list does not update the other.
            ReportGroups = new List<Report>
            {
                new Report
                {
                    // Group 48 is the ParentId of reports 14 and 15; no report has group 49 as its
                    // parent.
                    Id = 48,
                    Name = "external area_group",
                    Type = EntityType.Individual,
                    IsGroup = true
                },
                new Report
                {
                    Id = 49,
                    Name = "internal area_group",
                    Type = EntityType.Individual,
                    IsGroup = true
                },
            };

            // Default rows per built-in report id, keys 1 to 13 only. Ids 5 to 8 each take the
            // value EventQueryReportItems has when this line runs. Looking up report 14 or 15 with
            // the indexer throws KeyNotFoundException.
            DefaultReportItems = new Dictionary<int, List<List<string>>>()
            {
                { 1, WhosInReportItems},
                { 2, UsersOnSystemReportItems},
                { 3, FirstAndLastReportItems},
                { 4, ExpiredCardsReportItems},
                { 5, EventQueryReportItems},
                { 6, EventQueryReportItems},
                { 7, EventQueryReportItems},
                { 8, EventQueryReportItems},
                { 9, LastKnownPositionReportItems},
                { 10, TokenLastUsedReportItems},
                { 11, UnusedTokensReportItems},
                { 12, ClockedInDataReportItems},
                { 13, WhosInNowDataReportItems},
            };

            // Seven roll-call reports, ids 1 to 7, timed relative to DateTime.Now when the store
            // is built. Ids 1 to 6 are 1, 30, 60, 80, 120 and 385 minutes old. Id 7 uses new
            // TimeSpan(30, 15, 25), which is 30 hours 15 minutes 25 seconds. Checks on report age
            // therefore depend on how long the store has existed.
            RollCallReports = new List<RollCallReport>
            {
                new RollCallReport { Id = 1, DateTimeCreated = DateTime.Now.Subtract(TimeSpan.FromMinutes(1)) },
                new RollCallReport { Id = 2, DateTimeCreated = DateTime.Now.Subtract(TimeSpan.FromMinutes(30)) },
                new RollCallReport { Id = 3, DateTimeCreated = DateTime.Now.Subtract(TimeSpan.FromMinutes(60)) },
                new RollCallReport { Id = 4, DateTimeCreated = DateTime.Now.Subtract(TimeSpan.FromMinutes(80)) },
                new RollCallReport { Id = 5, DateTimeCreated = DateTime.Now.Subtract(TimeSpan.FromMinutes(120)) },
                new RollCallReport { Id = 6, DateTimeCreated = DateTime.Now.Subtract(TimeSpan.FromMinutes(385)) },
                new RollCallReport { Id = 7, DateTimeCreated = DateTime.Now.Subtract(new TimeSpan(30, 15, 25)) },
            };

            // Links each roll call to an area group by index, not id. Reports 1, 4 and 7 get group
            // 1, reports 2 and 5 get group 48, and reports 3 and 6 get group 49. The reports share
            // the AreaGroups instances, so renaming a group shows on every report that refers to
            // it.
            RollCallReports[1].AreaGroup = this.AreaGroups[1];
            RollCallReports[3].AreaGroup = this.AreaGroups[0];
            // RollCallReports[5] is report 6, and AreaGroups[2] is the group with id 49.
            RollCallReports[5].AreaGroup = this.AreaGroups[2];
            RollCallReports[6].AreaGroup = this.AreaGroups[0];
            RollCallReports[0].AreaGroup = this.AreaGroups[0];
            RollCallReports[4].AreaGroup = this.AreaGroups[1];
            // All seven reports get a group; groups 2 and 3 are used by none.
            RollCallReports[2].AreaGroup = this.AreaGroups[2];

            // Items keyed by roll-call report id 1 to 7, matching RollCallReports. Report 7 has an
            // empty list, so the lookup succeeds but yields no rows. Reports 1 and 3 have six
            // items, 2 and 5 have four, and 4 and 6 have two. LastAccessTime uses
            // DateTimeOffset.Now at construction, and items are not sorted by it: user 6 (85
            // minutes) follows user 5 (120 minutes).
            RollCallReportItems = new Dictionary<int, List<RollCallReportItem>>()
            {
                {
                    1,
                    new List<RollCallReportItem> {
                        new RollCallReportItem
                        {
                            // Each item stores the names and a phone number itself instead of
                            // referring to a User record, so edits to Users do not reach these
                            // items.
                            UserId = 1,
                            LastKnownPosition = "test area",
                            FirstName = "User",
                            LastName = "One",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(1)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser>
                            {
                                new RollCallReportSafeUser
                                {
                                    // User 1 is the only user marked safe, by one entry with Id 1
                                    // named "System", in every report where it appears (reports 1,
                                    // 3, 4 and 5). Every other item has an empty MarkedSafeBy
                                    // list.
                                    Id = 1,
                                    Name = "System",
                                }
                            },
                        },
                        new RollCallReportItem
                        {
                            UserId = 2,
                            LastKnownPosition = "test area",
                            FirstName = "User",
                            LastName = "One",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(30)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 3,
                            LastKnownPosition = "test area",
                            FirstName = "Web",
                            LastName = "Expired User",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(60)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 4,
                            LastKnownPosition = "test area",
                            FirstName = "Exampl 11",
                            LastName = "General Desk",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(80)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 5,
                            LastKnownPosition = "front",
                            FirstName = "Web",
                            LastName = "Expires 1975",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(120)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 6,
                            LastKnownPosition = "front",
                            FirstName = "Home",
                            LastName = "Alone",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(85)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                    }
                },
                {
                    2,
                    new List<RollCallReportItem>
                    {
                        new RollCallReportItem
                        {
                            // Report 2 leaves out users 1 and 2, so none of its items has anyone
                            // in MarkedSafeBy.
                            UserId = 3,
                            LastKnownPosition = "test area",
                            FirstName = "Web",
                            LastName = "Expired User",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(60)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 4,
                            LastKnownPosition = "test area",
                            FirstName = "Exampl 11",
                            LastName = "General Desk",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(80)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 5,
                            LastKnownPosition = "front",
                            FirstName = "Web",
                            LastName = "Expires 1975",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(120)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 6,
                            LastKnownPosition = "front",
                            FirstName = "Home",
                            LastName = "Alone",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(85)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                    }
                },
                {
                    3,
                    new List<RollCallReportItem>
                    {
                        new RollCallReportItem
                        {
                            // Report 3 repeats report 1's six items as new objects, so changing an
                            // item in one report does not affect the other.
                            UserId = 1,
                            LastKnownPosition = "test area",
                            FirstName = "User",
                            LastName = "One",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(1)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser>
                            {
                                new RollCallReportSafeUser
                                {
                                    // Each MarkedSafeBy list is its own instance, so marking
                                    // someone safe in one item leaves every other item unchanged.
                                    Id = 1,
                                    Name = "System",
                                }
                            },
                        },
                        new RollCallReportItem
                        {
                            UserId = 2,
                            LastKnownPosition = "test area",
                            FirstName = "User",
                            LastName = "One",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(30)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 3,
                            LastKnownPosition = "test area",
                            FirstName = "Web",
                            LastName = "Expired User",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(60)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 4,
                            LastKnownPosition = "test area",
                            FirstName = "Exampl 11",
                            LastName = "General Desk",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(80)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 5,
                            LastKnownPosition = "front",
                            FirstName = "Web",
                            LastName = "Expires 1975",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(120)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 6,
                            LastKnownPosition = "front",
                            FirstName = "Home",
                            LastName = "Alone",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(85)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                    }
                },
                {
                    4,
                    new List<RollCallReportItem>
                    {
                        new RollCallReportItem
                        {
                            // Report 4 holds only users 1 and 6, one marked safe and one not.
                            UserId = 1,
                            LastKnownPosition = "test area",
                            FirstName = "User",
                            LastName = "One",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(1)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser>
                            {
                                new RollCallReportSafeUser
                                {
                                    Id = 1,
                                    Name = "System",
                                }
                            },
                        },
                        new RollCallReportItem
                        {
                            UserId = 6,
                            LastKnownPosition = "front",
                            FirstName = "Home",
                            LastName = "Alone",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(85)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                    }
                },
                {
                    5,
                    new List<RollCallReportItem>
                    {
                        new RollCallReportItem
                        {
                            // Report 5 holds users 1, 2, 5 and 6, in that order, with only user 1
                            // marked safe.
                            UserId = 1,
                            LastKnownPosition = "test area",
                            FirstName = "User",
                            LastName = "One",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(1)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser>
                            {
                                new RollCallReportSafeUser
                                {
                                    Id = 1,
                                    Name = "System",
                                }
                            },
                        },
                        new RollCallReportItem
                        {
                            UserId = 2,
                            LastKnownPosition = "test area",
                            FirstName = "User",
                            LastName = "One",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(30)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 5,
                            LastKnownPosition = "front",
                            FirstName = "Web",
                            LastName = "Expires 1975",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(120)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 6,
                            LastKnownPosition = "front",
                            FirstName = "Home",
                            LastName = "Alone",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(85)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                    }
                },
                {
                    6,
                    new List<RollCallReportItem>
                    {
                        new RollCallReportItem
                        {
                            // Report 6 holds only users 5 and 6, neither marked safe; the report 7
                            // entry below has no items.
                            UserId = 5,
                            LastKnownPosition = "front",
                            FirstName = "Web",
                            LastName = "Expires 1975",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(120)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                        new RollCallReportItem
                        {
                            UserId = 6,
                            LastKnownPosition = "front",
                            FirstName = "Home",
                            LastName = "Alone",
                            PhoneNumber = "12345",
                            LastAccessTime = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(85)),
                            MusteredAt = "",
                            MarkedSafeBy = new List<RollCallReportSafeUser> { },
                        },
                    }
                },
                { 7, new List<RollCallReportItem>() },
            };

            // Six events for tokens the store does not hold, dated 1 to 6 minutes before
            // construction and ordered newest first. Their token numbers run 11402488 to 11402493,
            // read as decimals. No Id is set on them. The first token number also appears on
            // standard events 3 and 4.
            UnknownTokenAccessEvents = new List<Event>
            {
                new Event { Where = "Office - Token is nowhere in System", EventDate = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(1)), TokenNumber = 0011402488 },
                new Event { Where = "Front Door - Token is nowhere in System", EventDate = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(2)), TokenNumber = 0011402489 },
                new Event { Where = "Fire Door - Token is nowhere in System", EventDate = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(3)), TokenNumber = 0011402490 },
                new Event { Where = "Plant room - Token is nowhere in System", EventDate = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(4)), TokenNumber = 0011402491 },
                new Event { Where = "Murphy's Law Door - Token is nowhere in System", EventDate = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(5)), TokenNumber = 0011402492 },
                new Event { Where = "Bob's door - Token is nowhere in System", EventDate = DateTimeOffset.Now.Subtract(TimeSpan.FromMinutes(6)), TokenNumber = 0011402493 },
            };
        }

        // Mock data as internal properties
        internal string Net2Version { get; set; }
        /// <summary>
        /// Stays 7 because the constructor never assigns it. It is independent of
        /// Net2ServerProperties.PINLength, which is 4.
        /// </summary>
        internal int PINLength { get; set; } = 7;
        /// <summary>
        /// Order matters: UsersDepartments, UserTokenRelationships and the image entries were built
        /// from positions in this list.
        /// </summary>
        internal List<User> Users { get; set; }
        /// <summary>
        /// Keyed by user id 1 to 6. The getter hands out the stored sets themselves, so a caller's
        /// edits change the store.
        /// </summary>
        internal Dictionary<int, DoorAccessPermissionSet> UserPermissions { get; set; }
        /// <summary>
        /// The constructor replaces this initialiser's empty set with one built from zero-length
        /// arrays.
        /// </summary>
        internal DoorAccessPermissionSet NoAccess { get; set; } = new DoorAccessPermissionSet();
        /// <summary>
        /// Department membership is kept in UsersDepartments, not on these records.
        /// </summary>
        internal List<Department> Departments { get; set; }
        /// <summary>
        /// Kept in step with AccessLevelDetails by id and name.
        /// </summary>
        internal List<AccessLevel> AccessLevels { get; set; }
        /// <summary>
        /// Each detail's DetailRows is an array of area/timezone pairs; one area may appear in
        /// several rows.
        /// </summary>
        internal List<AccessLevelDetail> AccessLevelDetails { get; set; }
        /// <summary>
        /// Ids repeat for doors with two points, and the constructor fills GroupId and GroupName.
        /// </summary>
        internal List<AccessPoint> AccessPoints { get; set; }
        /// <summary>
        /// Group ids here must cover every group id used in DoorsDoorGroups, or the name lookup in
        /// the constructor throws.
        /// </summary>
        internal List<DoorGroup> DoorGroups { get; set; }
        /// <summary>
        /// Names repeat, so doors are found by Id.
        /// </summary>
        internal List<Door> Doors { get; set; }
        /// <summary>
        /// GroupId values start from their initialisers and are then passed through
        /// SetGroupIdAndName.
        /// </summary>
        internal List<EntityBase> DoorEntities { get; set; }
        /// <summary>
        /// Ids are set through AreaId and are not contiguous.
        /// </summary>
        internal List<ActiveArea> ActiveAreas { get; set; }
        /// <summary>
        /// Keys are compared case-sensitively, and only "UserManager" is false.
        /// </summary>
        internal Dictionary<string, bool> Net2ServerFeatures { get; set; }
        /// <summary>
        /// Holds its own PINLength of 4, separate from the PINLength property.
        /// </summary>
        internal ServerProperties Net2ServerProperties { get; set; }
        /// <summary>
        /// Fourteen Text definitions, of which only ids 7 and 13 are named.
        /// </summary>
        internal List<CustomFieldName> CustomFieldNames { get; set; }
        /// <summary>
        /// A single status object, unlike the per-door LockdownSummary list.
        /// </summary>
        internal LockdownStatus LockdownStatus { get; set; }
        /// <summary>
        /// Rows carry a group name string, not a group id.
        /// </summary>
        internal List<LockdownSummary> LockdownSummary { get; set; }
        /// <summary>
        /// Timeslot times are strings, and timezone 0 has no slots.
        /// </summary>
        internal List<TimezoneDetail> TimezoneDetails { get; set; }
        /// <summary>
        /// Ids start at 0.
        /// </summary>
        internal List<CustomDayType> CustomDayType { get; set; }
        /// <summary>
        /// Only id 12 is marked lost; owners are recorded in UserTokenRelationships.
        /// </summary>
        internal List<UserToken> UserTokens { get; set; }
        /// <summary>
        /// Ordered newest first, with ids falling from 10 to 1.
        /// </summary>
        internal List<Event> StandardEvents { get; set; }
        /// <summary>
        /// Empty after construction.
        /// </summary>
        internal List<Command> Commands { get; set; }
        /// <summary>
        /// Not assigned in the constructor, so each new store starts at Succeeded until something
        /// sets it.
        /// </summary>
        internal AuthorisationStatusEnum AuthenticationStatus { get; set; } = AuthorisationStatusEnum.Succeeded;
        /// <summary>
        /// The constructor replaces this initialiser's dictionary and adds keys 3, 1 and 5, all
        /// sharing one image result.
        /// </summary>
        internal Dictionary<int, ETagResult<ImageData>> UserImages { get; set; } = new Dictionary<int, ETagResult<ImageData>>();
        /// <summary>
        /// Item1 is a user id and Item2 a department id; the initialiser's list is replaced in the
        /// constructor.
        /// </summary>
        internal List<Tuple<int, int>> UsersDepartments { get; set; } = new List<Tuple<int, int>>();
        /// <summary>
        /// Item1 is a door id and Item2 a door group id; it must be filled before access points
        /// read their groups.
        /// </summary>
        internal List<Tuple<int, int>> DoorsDoorGroups { get; set; } = new List<Tuple<int, int>>();
        /// <summary>
        /// Item1 is a user id and Item2 a token id; one user can appear in several pairs.
        /// </summary>
        internal List<Tuple<int, int>> UserTokenRelationships { get; set; } = new List<Tuple<int, int>>();
        /// <summary>
        /// Holds one right to door 43, separate from user 1's own right in UserPermissions.
        /// </summary>
        internal List<DoorAccessRight> IndividualPermissions { get; set; }
        /// <summary>
        /// The initialiser's list is replaced by another empty list in the constructor.
        /// </summary>
        internal List<AccessPoint> AccessPointsWithGroups { get; set; } = new List<AccessPoint>();
        /// <summary>
        /// Holds claims for users 1 to 3 only.
        /// </summary>
        internal List<UserClaims> authorizedUsers { get; set; }
        /// <summary>
        /// Starts empty; each key maps to a list of hash strings.
        /// </summary>
        internal Dictionary<int, List<string>> RefreshTokenHashStore { get; set; }
        /// <summary>
        /// The initialiser's 0 is overwritten by the constructor argument.
        /// </summary>
        internal int Latency { get; set; } = 0;
        /// <summary>
        /// Mixes built-ins, group entries and child reports; list order is not id order.
        /// </summary>
        internal List<Report> Reports { get; set; }
        /// <summary>
        /// Separate instances from the group entries in Reports.
        /// </summary>
        internal List<Report> ReportGroups { get; set; }
        /// <summary>
        /// Timestamps are relative to construction time, and each report holds a shared AreaGroup
        /// instance.
        /// </summary>
        internal List<RollCallReport> RollCallReports { get; set; }
        /// <summary>
        /// Has keys 1 to 13 only; ids 5 to 8 take the same source value.
        /// </summary>
        internal Dictionary<int, List<List<string>>> DefaultReportItems { get; set; }
        /// <summary>
        /// Has keys 1 to 7, and key 7 maps to an empty list.
        /// </summary>
        internal Dictionary<int, List<RollCallReportItem>> RollCallReportItems { get; set; }
        /// <summary>
        /// Five events with only their ids set.
        /// </summary>
        internal List<Event> Events { get; set; }
        /// <summary>
        /// These events have no ids and are dated relative to construction.
        /// </summary>
        internal List<Event> UnknownTokenAccessEvents { get; set; }
        /// <summary>
        /// Starts empty after construction.
        /// </summary>
        internal List<MfaSession> MfaSessions { get; set; }
    }
}
