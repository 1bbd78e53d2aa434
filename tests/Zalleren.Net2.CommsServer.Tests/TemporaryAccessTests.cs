using System;
using System.Linq;
using System.Reflection;
using Xunit;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServer.Tests
{
    [Collection("server")]
    public class TemporaryAccessTests
    {
        // With advanced permissions, a grant first saves the user's current entry, its entry times
        // and its entry groups. SQL Server answers the joined query with one result set and three
        // separate queries with three.
        [Fact]
        public void A_grant_with_advanced_permissions_saves_the_users_entry_times_and_groups()
        {
            byte[] joined = SqlRelay.ResultSet(new[] { "entry_id", "up", "execute" }, new[] { new object[] { 7, "1", "2" } });
            byte[] separate = SqlRelay.ResultSet(new[] { "entry_id" }, new[] { new object[] { 7 } }, true)
                .Concat(SqlRelay.ResultSet(new[] { "entry_id" }, new[] { new object[] { 7 } }, true))
                .Concat(SqlRelay.ResultSet(new[] { "up", "execute" }, new[] { new object[] { "1", "2" } })).ToArray();

            FieldInfo advanced = typeof(TemporaryAccessProcessor).GetField("advancePermissions", BindingFlags.NonPublic | BindingFlags.Static);
            object wasAdvanced = advanced.GetValue(null);
            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            {
                sql.Answer("E.*, G.*", joined);
                sql.Answer("select G.*", separate);
                DataProvider.ConnectionString = sql.ConnectionString;
                advanced.SetValue(null, true);
                try
                {
                    new TemporaryAccessProcessor { users = new uint[] { 7 }, accesslevelid = 3, allow = true, expiry = DateTime.Now.AddDays(1) }
                        .SetTemporaryAccessAssignments();

                    Assert.True(sql.Sent("QNAPISaveTemporaryAccessSettings", "<entry_id>7</entry_id>",
                        "<Entry_Times entry_id=\"7\" up=\"\" execute=\"\"", "<Entry_Times entry_id=\"\" up=\"1\" execute=\"2\""));
                }
                finally
                {
                    advanced.SetValue(null, wasAdvanced);
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }
    }
}
