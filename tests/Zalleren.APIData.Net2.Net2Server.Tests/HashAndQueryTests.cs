using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using AutoMapper;
using Xunit;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using Zalleren.APIData.Net2.Net2Server.Sql;

namespace Zalleren.APIData.Net2.Net2Server.Tests
{
    public class HashAndQueryTests
    {
        [Fact]
        public void Salted_hash_verifies_its_own_password_only()
        {
            var stored = "secret".ToHashWithSalt();
            Assert.True(HashFunctions.VerifyHashedValueWithSalt(stored, "secret"));
            Assert.False(HashFunctions.VerifyHashedValueWithSalt(stored, "Secret"));
        }

        [Fact]
        public void Odd_trunc_point_takes_that_many_hex_digits()
        {
            string hex;
            using (var sha1 = SHA1.Create())
                hex = BitConverter.ToString(sha1.ComputeHash(Encoding.ASCII.GetBytes("A1B2C3"))).Replace("-", "");
            Assert.Equal((int)Convert.ToInt64(hex.Substring(hex.Length - 5), 16), HashFunctions.DeriveHashId("A1B2C3", 16, 5));
        }

        [Fact]
        public void Search_terms_go_before_the_order_by_and_exact_match_quotes_the_phrase()
        {
            var fields = new[] { EventFilterSearchFields.EventDetail };
            var loose = new EventFilter { SearchPhrase = "door", SearchFields = fields }.ToSqlQuery();
            Assert.True(loose.Sql.IndexOf("CONTAINS", StringComparison.Ordinal) < loose.Sql.IndexOf("ORDER BY", StringComparison.Ordinal));
            Assert.Equal("door", loose.Parameters["@EventDetailSearchTerm"]);

            var exact = new EventFilter { SearchPhrase = "door open", SearchFields = fields, SearchExactMatch = true }.ToSqlQuery();
            Assert.Equal("\"door open\"", exact.Parameters["@EventDetailSearchTerm"]);
        }

        [Fact]
        public void Search_on_every_field_names_only_base_query_tables_and_plain_columns()
        {
            var sql = new EventFilter { SearchPhrase = "door" }.ToSqlQuery().Sql;
            var conditions = sql.Substring(Events.GetFilteredEvents.LastIndexOf(" ORDER BY", StringComparison.Ordinal), sql.Length - Events.GetFilteredEvents.Length);
            foreach (Match column in Regex.Matches(conditions, @"(\w+)\.\w"))
                Assert.Contains(" AS " + column.Groups[1].Value + " ", Events.GetStandardEvents);
            foreach (Match target in Regex.Matches(conditions, @"CONTAINS\(([^@]*), @"))
                Assert.Matches(@"^(\w+\.\w+|\(\w+\.\w+(, \w+\.\w+)*\))$", target.Groups[1].Value);
        }

        [Fact]
        public void Start_date_report_filters_on_arrival_time_unless_departure_only()
        {
            Assert.Contains("(CASE WHEN @DepartureOnly=0 THEN arrival.EventDateTime ELSE departure.EventDateTime END) BETWEEN", Reports.GetReportItemsWithoutPagingStartdate);
        }

        [Fact]
        public void Null_columns_map_without_throwing()
        {
            var mapper = new MapperConfiguration(c => { c.AddProfile<EventLocalMappingProfile>(); c.AddProfile<ReportsMappingProfile>(); }).CreateMapper();

            var events = new DataTable();
            events.Columns.Add("puEvtLocalID", typeof(int));
            events.Columns.Add("puUTCEvtTime", typeof(DateTime));
            foreach (var name in new[] { "puDeviceName", "puEventDescription", "puEventDetails", "puFirstname", "puMiddlename", "puSurname" })
                events.Columns.Add(name, typeof(string));
            foreach (var name in new[] { "puCardNo", "puUserID", "puEventType", "puEventSubtype", "puEvtPriority", "puEventLinkID",
                         "puAddress", "puPeripheralID", "puIOBoardID", "puDoorGroupID", "puDeviceDeleted" })
                events.Columns.Add(name, typeof(int));
            var row = events.NewRow();
            row["puEvtLocalID"] = 7;
            row["puUTCEvtTime"] = new DateTime(2024, 6, 9, 15, 0, 0);
            events.Rows.Add(row);
            using (var reader = events.CreateDataReader())
            {
                reader.Read();
                var evt = mapper.Map<IDataRecord, EventLocal>(reader);
                Assert.False(evt.DeviceDeleted);
                Assert.Equal(new DateTimeOffset(2024, 6, 9, 15, 0, 0, TimeSpan.Zero), evt.EventTime);
            }

            var criteria = new DataTable();
            criteria.Columns.Add("ReportCriteriaID", typeof(int));
            criteria.Columns.Add("SQL", typeof(string));
            criteria.Columns.Add("RAC_DateSpan", typeof(int));
            criteria.Rows.Add(3, "x", DBNull.Value);
            using (var reader = criteria.CreateDataReader())
            {
                reader.Read();
                Assert.Null(mapper.Map<IDataRecord, ReportCriteria>(reader).DateRange);
            }
        }
    }
}
