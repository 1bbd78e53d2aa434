using System.Linq;
using System.Reflection;
using Xunit;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServer.Tests
{
    [Collection("server")]
    public class CheckpointControlTests
    {
        // With advanced permissions, an access-rights update saves the user's current access as a
        // snapshot: the department's level and the user's individual rights. SQL Server answers the
        // UNION query with one result set and two separate queries with two.
        [Fact]
        public void An_access_rights_update_with_advanced_permissions_saves_the_individual_rights_snapshot()
        {
            string[] columns = { "AccessLevelXML", "DepartmentalAccessLevel", "AccessType" };
            byte[] union = SqlRelay.ResultSet(columns, new[] { new object[] { "<A/>", "5", "Department" }, new object[] { "<R/>", "5", "Individual" } });
            byte[] separate = SqlRelay.ResultSet(columns, new[] { new object[] { "<A/>", "5", "Department" } }, true)
                .Concat(SqlRelay.ResultSet(new[] { "UserRights", "DepartmentalAccessLevel", "AccessType" }, new[] { new object[] { "<R/>", "5", "Individual" } })).ToArray();

            var checkpoint = CheckpointControlSingleton.Instance;
            FieldInfo advanced = typeof(CheckpointControlSingleton).GetField("_advancedPermissionsEnabled", BindingFlags.NonPublic | BindingFlags.Instance);
            PropertyInfo enabled = typeof(CheckpointControlSingleton).GetProperty("FeatureEnabled");
            object wasAdvanced = advanced.GetValue(checkpoint), wasEnabled = enabled.GetValue(checkpoint);
            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            {
                sql.Answer("= 7 UNION SELECT UL.UserRights", union);
                sql.Answer("= 7 SELECT UL.UserRights", separate);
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

        // A user without a checkpoint configuration row (the stand-in returns no rows) is not
        // checkpoint-controlled: toggling the validity answers false.
        [Fact]
        public void Toggling_validity_for_a_user_without_a_checkpoint_configuration_answers_false()
        {
            var checkpoint = CheckpointControlSingleton.Instance;
            PropertyInfo enabled = typeof(CheckpointControlSingleton).GetProperty("FeatureEnabled");
            object wasEnabled = enabled.GetValue(checkpoint);
            enabled.SetValue(checkpoint, true);
            try
            {
                Assert.False(checkpoint.ToggleValidity(7));
            }
            finally
            {
                enabled.SetValue(checkpoint, wasEnabled);
            }
        }
    }
}
