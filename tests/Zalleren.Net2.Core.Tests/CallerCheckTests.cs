using System;
using System.Collections.Generic;
using System.Security.Authentication;
using Xunit;

namespace Zalleren.Net2.Core.Tests
{
    /// <summary>
    /// Every public manager method checks its calling assembly first. This test assembly is built
    /// like the rest of this build (version 7.0.0.0, not signed with the product's key), so each
    /// kind of check refuses it, and the call stops before its stored procedure: nothing reaches
    /// the SQL Server stand-in.
    /// </summary>
    public class CallerCheckTests : IClassFixture<SqlRecorder>
    {
        private readonly SqlRecorder _sql;

        public CallerCheckTests(SqlRecorder sql)
        {
            _sql = sql;
        }

        public static IEnumerable<object[]> Checks()
        {
            // One manager call per kind of check.
            var calls = new Dictionary<string, Action>
            {
                // THIS_ASSEMBLY_NAME setting: version, culture and the product's token
                ["AccessLevelManager.AdvancedPermissionsEnabled"] = () => AccessLevelManager.AdvancedPermissionsEnabled(),
                // ProductInformation marker and expected token
                ["CustomDayManager.AddCustomDayType"] = () => CustomDayManager.AddCustomDayType("Bank holiday"),
                // ZallerenPublicKeyToken after the last comma
                ["EventManager.WriteServerStartedEvent"] = () => EventManager.WriteServerStartedEvent(),
                // CallingAssemblyValidator, which looks past itself to the public method's caller
                ["CameraManager.ViewCameras"] = () => CameraManager.ViewCameras(1),
                // "7.0.0.0" against the text after "Version="
                ["UserManager.ImportEndBatch"] = () => UserManager.ImportEndBatch(),
                // IS_OEM against the text after "Version="
                ["ReportManager.AddReportGroup"] = () => ReportManager.AddReportGroup("Weekly"),
                // a fixed token after the last '='
                ["DoorManager.ControlDoorEx"] = () => DoorManager.ControlDoorEx(null, 1234, 1, 1, 5000, 0),
                // the product's public key after "Publickey="
                ["TimesheetManager.LogTimesheetClientConnection"] = () => TimesheetManager.LogTimesheetClientConnection(1),
            };
            foreach (var call in calls)
                yield return new object[] { call.Key, call.Value };
        }

        [Theory]
        [MemberData(nameof(Checks))]
        public void Manager_call_from_an_unsigned_build_stops_at_its_caller_check(string method, Action call)
        {
            Assert.Throws<AuthenticationException>(call);
            Assert.True(_sql.BytesSent == 0, method + " reached the database");
        }
    }
}
