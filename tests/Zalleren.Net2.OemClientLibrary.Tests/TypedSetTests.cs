using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Threading;
using Xunit;
using Zalleren.Remoting.RemotingLayerInterfaces;

namespace Zalleren.Net2.OemClientLibrary.Tests
{
    /// <summary>
    /// A server remoting layer that answers each call by method name with the XML the server
    /// would send (a DataSet's GetXml of the query result).
    /// </summary>
    internal class ServerReplies : RealProxy
    {
        private readonly Dictionary<string, object> _replies;

        public ServerReplies(Dictionary<string, object> replies) : base(typeof(IRemotingLayer))
        {
            _replies = replies;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            _replies.TryGetValue(call.MethodName, out var reply);
            // A reply given as a function is computed from the call's arguments.
            if (reply is Func<object[], object> answer)
            {
                reply = answer(call.Args);
            }
            return new ReturnMessage(reply, null, 0, call.LogicalCallContext, call);
        }

        /// <summary>
        /// A client logged on to a layer giving these replies (the channel is not involved).
        /// </summary>
        public static OemClient Client(Dictionary<string, object> replies)
        {
            var client = (OemClient)FormatterServices.GetUninitializedObject(typeof(OemClient));
            // Never set up, so never finalised: its finaliser would unregister the shared OEM channel.
            GC.SuppressFinalize(client);
            typeof(OemClient).GetField("_remotingLayer", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(client, new ServerReplies(replies).GetTransparentProxy());
            return client;
        }
    }

    public class TypedSetTests
    {
        [Fact]
        public void ViewDoors_FillsDoorsSetFromServerXml()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["ViewDoors"] = "<NewDataSet><Table><ID>4</ID><Name>Front door</Name><DoorOpenTime>7</DoorOpenTime><Address>1234567</Address><Type>3</Type><StatusFlag>8</StatusFlag><DoorGroupId>2</DoorGroupId></Table>" +
                                "<Table><ID>5</ID><Name>Back door</Name><DoorOpenTime>5</DoorOpenTime><Address>7654321</Address><StatusFlag>0</StatusFlag><DoorGroupId>1</DoorGroupId></Table></NewDataSet>"
            });

            var doors = client.ViewDoors().DoorsList();

            Assert.Equal(2, doors.Count);
            Assert.Equal("Front door", doors[0].Name);
            Assert.Equal(1234567, doors[0].Address);
            Assert.Equal(3, doors[0].DoorType);
            Assert.Equal(8, doors[0].StatusFlag);
            // A door without a Type reads as type 0.
            Assert.Equal(0, doors[1].DoorType);
        }

        [Fact]
        public void ViewTimezones_FillsTimezonesAndTheirSlots()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["ViewTimezones"] = "<NewDataSet><Table><TimezoneID>3</TimezoneID><Name>Office hours</Name></Table>" +
                                    "<Table1><SlotID>11</SlotID><TimezoneID>3</TimezoneID><Day>2</Day><StartTime>2000-01-01T08:00:00</StartTime><EndTime>2000-01-01T17:30:00</EndTime></Table1></NewDataSet>"
            });

            var timezones = client.ViewTimezones();

            Assert.Equal("Office hours", timezones.TimezonesDictionary()[3]);
            var slot = timezones.TimeslotsDictionary()[11];
            Assert.Equal(3, slot.TimezoneId);
            Assert.Equal(2, slot.DayNo);
            Assert.Equal(new TimeSpan(17, 30, 0), slot.EndTime.TimeOfDay);
        }

        [Fact]
        public void ViewEvents_KeysEventsByIdWithTheirTypes()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["ViewEvents"] = "<NewDataSet><Table><EventID>900</EventID><EventDateTime>2024-03-01T09:15:00</EventDateTime><EventType>20</EventType><EventSubType>1</EventSubType><Address>1234567</Address><SubAddr>1</SubAddr><UserID>42</UserID><CardNo>1001</CardNo></Table></NewDataSet>"
            });

            var ev = client.ViewEvents(10, "desc").EventsList()[900];

            Assert.Equal(20, ev.EventType);
            Assert.Equal(42, ev.UserId);
            Assert.Equal(1001, ev.CardNumber);
            Assert.Equal(new DateTime(2024, 3, 1, 9, 15, 0), ev.EventDateTime);
        }

        [Fact]
        public void ViewEvents_RejectsAnUnknownSortDirectionBeforeAskingTheServer()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>());

            Assert.Null(client.ViewEvents(10, "sideways"));
            Assert.Equal("Invalid sort direction", client.LastErrorMessage);
        }

        [Fact]
        public void ViewDepartments_WithNoReplyFromTheServer_GivesNullAndSaysWhy()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>());

            Assert.Null(client.ViewDepartments());
            Assert.Contains("could not be retrieved", client.LastErrorMessage);
        }

        [Fact]
        public void ViewCardsSet_ReadsCardsWithMissingValuesAsDefaults()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["ViewCards"] = "<NewDataSet><Table><UserID>42</UserID><CardNo>1001</CardNo><LostCard>false</LostCard><CardType>2</CardType></Table></NewDataSet>"
            });

            var card = client.ViewCardsSet(42).CardsList()[0];

            Assert.Equal(1001, card.CardNo);
            Assert.Equal(2, card.CardType);
            Assert.Equal(DateTime.MinValue, card.LastUsedDate);
            Assert.Null(card.WiegandVehicleIndex);
        }

        [Fact]
        public void ViewUserAccessLevelsAdvancedPermissions_FillsTheAccessLevelList()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["ViewUserAccessLevelsAdvancedPermissions"] = "<NewDataSet><Table><AccessLevelID>6</AccessLevelID><Name>Staff</Name></Table></NewDataSet>"
            });

            Assert.Equal("Staff", client.ViewUserAccessLevelsAdvancedPermissions(42).AccessLevelsDictionary()[6]);
        }

        [Fact]
        public void TimesheetAndStaffCategoryListsFillFromServerXml()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["ViewTimesheetCategories"] = "<NewDataSet><Table><CategoryID>2</CategoryID><Name>Overtime</Name></Table></NewDataSet>",
                ["ViewStaffCategories"] = "<NewDataSet><Table><StaffCategoryID>3</StaffCategoryID><StaffCategoryName>Part time</StaffCategoryName></Table></NewDataSet>"
            });

            Assert.Equal("Overtime", client.ViewTimesheetCategories().TimesheetCategoriesDictionary()[2]);
            Assert.Equal("Part time", client.ViewStaffCategories().StaffCategoriesDictionary()[3]);
        }

        [Fact]
        public void AddNewUser_WithOneAccessLevel_ReturnsTheServersNewUserId()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["AdvancedPermissionsEnabled"] = false,
                ["AddUserRecord"] = new Zalleren.Net2.Utils.NewOemEntityResult { EntityCreationResult = true, NewOemEntityKey = 42 }
            });

            Assert.Equal(42, client.AddNewUser(6, 1, false, false, "Ann", "", "Lee", "", "", "", null, DateTime.Today, 0, 0, true, "", DateTime.Today.AddYears(1), new[] { "", "", "", "" }));
        }

        [Fact]
        public void ViewUserIndividualAccessAdvancedPermissions_WithOnlyTheAreasTable_GivesTheAreas()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["ViewUserIndividualAccessAdvancedPermissions"] = "<NewDataSet><TIME_ZONES><AreaID>3</AreaID><AreaName>Lobby</AreaName><SelectedTimezoneID>1</SelectedTimezoneID></TIME_ZONES></NewDataSet>"
            });

            var area = client.ViewUserIndividualAccessAdvancedPermissions(42).IndividualReaderAreasDictionary()[3];

            Assert.Equal("Lobby", area.ReaderAreaName);
            Assert.Equal(1, area.TimezoneId);
        }

        [Fact]
        public void UpdateUserRecord_WithAdvancedPermissions_SendsReaderAreasAloneButRefusesExpiryBeforeActivation()
        {
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["AdvancedPermissionsEnabled"] = true,
                ["UpdateUserRecord"] = true
            });
            var areas = new IndividualReaderAreasSet().IndividualReaderAreas;
            areas.Rows.Add(3, "Lobby", 1);
            var fields = new[] { "", "", "", "" };

            Assert.True(client.UpdateUserRecord(42, null, areas, 1, false, false, "Ann", "", "Lee", "", "", null, "", DateTime.Today, true, "", DateTime.Today.AddYears(1), fields, false));
            Assert.False(client.UpdateUserRecord(42, null, areas, 1, false, false, "Ann", "", "Lee", "", "", null, "", DateTime.Today, true, "", DateTime.Today.AddDays(-1), fields, false));
            Assert.Equal("Warning: Expiry date must fall after the Activation date", client.LastErrorMessage);
        }

        [Fact]
        public void ActivateIoBoardRelays_SendsTheDurationWithAPointUnderACommaDecimalCulture()
        {
            string sent = null;
            var client = ServerReplies.Client(new Dictionary<string, object>
            {
                ["ActivateIoBoardRelays"] = (Func<object[], object>)(args => { sent = (string)args[1]; return true; })
            });
            var relay = new IoBoardRelaySetting { RelayIndex = 1, RelaySetting = IoBoardRelaySettingOptions.TimeBased, RelayOpenDuration = 5 };
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(client.ActivateIoBoardRelays(3, new[] { relay }));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal("<Relay index=\"1\" action=\"2\" duration=\"5.0\"/>", sent);
        }
    }
}
