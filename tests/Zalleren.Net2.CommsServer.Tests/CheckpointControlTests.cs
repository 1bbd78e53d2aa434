using System.IO;
using System.Reflection;
using System.Text;
using Xunit;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServer.Tests
{
    [Collection("server")]
    public class CheckpointControlTests
    {
        /// <summary>TDS tokens of one result set of nvarchar columns (COLMETADATA, ROWs, DONE); more marks a later set.</summary>
        private static void ResultSet(BinaryWriter w, string[] columns, string[][] rows, bool more)
        {
            w.Write((byte)0x81); w.Write((ushort)columns.Length);
            foreach (string column in columns)
            {
                w.Write(0); w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)200); w.Write(new byte[] { 9, 4, 208, 0, 52 });
                w.Write((byte)column.Length); w.Write(Encoding.Unicode.GetBytes(column));
            }
            foreach (string[] row in rows)
            {
                w.Write((byte)0xD1);
                foreach (string value in row) { w.Write((ushort)(value.Length * 2)); w.Write(Encoding.Unicode.GetBytes(value)); }
            }
            w.Write((byte)0xFD); w.Write((ushort)(more ? 0x11 : 0x10)); w.Write((ushort)0xC1); w.Write((long)rows.Length);
        }

        // With advanced permissions, an access-rights update saves the user's current access as a
        // snapshot: the department's level and the user's individual rights. SQL Server answers the
        // UNION query with one result set and two separate queries with two.
        [Fact]
        public void An_access_rights_update_with_advanced_permissions_saves_the_individual_rights_snapshot()
        {
            var union = new BinaryWriter(new MemoryStream());
            ResultSet(union, new[] { "AccessLevelXML", "DepartmentalAccessLevel", "AccessType" },
                new[] { new[] { "<A/>", "5", "Department" }, new[] { "<R/>", "5", "Individual" } }, false);
            var separate = new BinaryWriter(new MemoryStream());
            ResultSet(separate, new[] { "AccessLevelXML", "DepartmentalAccessLevel", "AccessType" }, new[] { new[] { "<A/>", "5", "Department" } }, true);
            ResultSet(separate, new[] { "UserRights", "DepartmentalAccessLevel", "AccessType" }, new[] { new[] { "<R/>", "5", "Individual" } }, false);

            var checkpoint = CheckpointControlSingleton.Instance;
            FieldInfo advanced = typeof(CheckpointControlSingleton).GetField("_advancedPermissionsEnabled", BindingFlags.NonPublic | BindingFlags.Instance);
            PropertyInfo enabled = typeof(CheckpointControlSingleton).GetProperty("FeatureEnabled");
            object wasAdvanced = advanced.GetValue(checkpoint), wasEnabled = enabled.GetValue(checkpoint);
            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            {
                sql.Answer("= 7 UNION SELECT UL.UserRights", ((MemoryStream)union.BaseStream).ToArray());
                sql.Answer("= 7 SELECT UL.UserRights", ((MemoryStream)separate.BaseStream).ToArray());
                DataProvider.ConnectionString = sql.ConnectionString;
                advanced.SetValue(checkpoint, true);
                enabled.SetValue(checkpoint, true);
                try
                {
                    checkpoint.UpdateUserAccessRights(7, true);

                    Assert.True(sql.Sent("INSERT INTO [CheckpointControlCredentials]",
                        "<DepartmentalAccessLevel>5</DepartmentalAccessLevel>", "AccessType=\"Individual\" UserRights=\"&lt;R/&gt;\""));
                }
                finally
                {
                    advanced.SetValue(checkpoint, wasAdvanced);
                    enabled.SetValue(checkpoint, wasEnabled);
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }
    }
}
