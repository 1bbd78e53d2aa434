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

        // Validating a restricted user puts back the saved level. Level 5 is a stored level (named
        // "Level five"), so it is applied as it is, not replaced by "no access" or a new level.
        [Fact]
        public void Validating_a_user_restores_a_saved_stored_access_level()
        {
            var user = new CheckpointControlUserConfiguration { Enabled = true, DenyAccess = true,
                ValidatedUserRights = "<AccessRights><DepartmentalAccessLevel>5</DepartmentalAccessLevel></AccessRights>" };
            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            {
                sql.Answer("SELECT HW_Access_Levels.[Name]", SqlRelay.ResultSet(new[] { "Name" }, new[] { new object[] { "Level five" } }));
                sql.Answer("SELECT HW_Access_Levels.[LevelId]", SqlRelay.ResultSet(new[] { "LevelId" }, new[] { new object[] { 5 } }));
                DataProvider.ConnectionString = sql.ConnectionString;
                try
                {
                    CheckpointControlSingleton.Instance.ValidateUser(7, user, true);

                    Assert.True(sql.Sent("UPDATE [Users] SET [DepartmentalAccessLevel] = 5 WHERE [UserID] = 7"));
                    Assert.False(sql.Sent("INSERT INTO [Net2].[dbo].[AccessLevels]"));
                }
                finally
                {
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }

        // With the feature off, Init puts a restricted (not validated) user back on the rights
        // saved for them and marks them validated.
        [Fact]
        public void Init_with_the_feature_off_restores_a_restricted_user()
        {
            string[] columns = { "UserID", "Enabled", "AccessLevelID", "DenyAccess", "AutomaticValidation", "ValidationResetType", "AtTimeValue",
                "AfterTimescaleValue", "AfterTimescaleType", "DayOfWeekValue", "Validated", "ValidatedAt", "ValidatedAccessLevelID", "ValidatedUserRights" };
            object[] config = { 7, true, 0, true, false, 0, "2024-01-01 08:00", 0, 0, 0, false, "2024-01-01 08:00", 1,
                "<AccessRights><DepartmentalAccessLevel>1</DepartmentalAccessLevel></AccessRights>" };
            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            {
                sql.Answer("[CheckpointControlConfig] WHERE [Validated] = 0", SqlRelay.ResultSet(new[] { "UserID", "Validated" }, new[] { new object[] { 7, false } }));
                sql.Answer("[Net2].[dbo].[CheckpointControlConfig]", SqlRelay.ResultSet(columns, new[] { config }));
                DataProvider.ConnectionString = sql.ConnectionString;
                try
                {
                    CheckpointControlSingleton.Instance.Init();

                    Assert.True(sql.Sent("UPDATE [Users] SET [DepartmentalAccessLevel] = 1 WHERE [UserID] = 7"));
                    Assert.True(sql.Sent("UPDATE [Users] SET [CheckpointControlValidated] = 1 WHERE [UserID] = 7"));
                }
                finally
                {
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
