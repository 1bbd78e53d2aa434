using System.Reflection;
using Xunit;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServer.Tests
{
    [Collection("server")]
    public class OccupancyAccessCheckTests
    {
        // With occupancy management on but no controller with gateways on both subaddresses, no
        // boundary is loaded; an access check at a controller is then not held back by occupancy.
        [Fact]
        public void An_access_check_at_a_controller_without_boundaries_is_granted()
        {
            var occupancy = OccupancyManagementSingleton.Instance;
            FieldInfo enabled = typeof(OccupancyManagementSingleton).GetField("_featureEnabled", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo boundaries = typeof(OccupancyManagementSingleton).GetField("_areaBoundries", BindingFlags.NonPublic | BindingFlags.Instance);
            object wasEnabled = enabled.GetValue(occupancy), wasBoundaries = boundaries.GetValue(occupancy);
            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            {
                sql.Answer("from Peripherals p", SqlRelay.ResultSet(new[] { "Address", "In", "Out" }, new object[0][]));
                DataProvider.ConnectionString = sql.ConnectionString;
                enabled.SetValue(occupancy, true);
                try
                {
                    occupancy.RefreshAll();

                    Assert.True(occupancy.ShouldAccessBeGranted(new Net2Event(1234u) { SubAddrs = 1 }));
                }
                finally
                {
                    enabled.SetValue(occupancy, wasEnabled);
                    boundaries.SetValue(occupancy, wasBoundaries);
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }
    }
}
