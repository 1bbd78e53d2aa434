using System;
using System.IO;
using Xunit;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServerUtils.Tests
{
    public class FolderWatchTests
    {
        // Row 7 was converted on an earlier startup; row 8 still holds the legacy hex form. The data
        // folder is not there, so the startup run does only the password conversion.
        [Fact]
        public void Startup_converts_only_the_passwords_still_in_the_legacy_form()
        {
            byte[] rows = SqlRelay.ResultSet(new[] { "U/N", "Password", "AKAY" }, new[]
            {
                new object[] { 7, Net2Encryption.RijndaelEncrypt("secret"), Net2Encryption.RijndaelEncrypt("key") },
                new object[] { 8, "41424344", "4546" }
            });

            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            {
                sql.Answer("SELECT * FROM t_AcuUsernamePassword", rows);
                DataProvider.ConnectionString = sql.ConnectionString;
                try
                {
                    FolderWatch.InitialRun(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
                    Assert.True(sql.Sent("UPDATE t_AcuUsernamePassword", "WHERE [U/N] = 8"));
                    Assert.False(sql.Sent("UPDATE t_AcuUsernamePassword", "WHERE [U/N] = 7"));
                }
                finally
                {
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }
    }
}
