using System;
using SqlServerStandIn;
using Xunit;
using Zalleren.Net2.Telemetry;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Tests
{
    public class TelemetryManagerTests
    {
        [Theory]
        [InlineData(2023, 12, 15, 2024, 1)]
        [InlineData(2023, 3, 10, 2023, 4)]
        public void Next_upload_is_early_on_the_first_of_the_following_month(int year, int month, int day, int nextYear, int nextMonth)
        {
            // Only the date counts: 2023-12-15 moves to 2024-01-01 across the year end, and
            // 2023-03-10 moves to 2023-04-01.
            var next = TelemetryManager.NextUploadDate(new DateTime(year, month, day, 14, 30, 0));

            Assert.Equal(new DateTime(nextYear, nextMonth, 1), next.Date);
            Assert.InRange(next.Hour, 0, 1);
            // Minute and second are equal, whatever their value.
            Assert.Equal(next.Minute, next.Second);
        }

        [Fact]
        public void Without_a_previous_upload_the_next_one_follows_eight_days_ago()
        {
            var eightDaysAgo = DateTime.Now.AddDays(-8);

            var next = TelemetryManager.NextUploadDate(null);

            // For example, on 5 March eight days ago is 25 February; that month's start plus one
            // month is 1 March.
            Assert.Equal(new DateTime(eightDaysAgo.Year, eightDaysAgo.Month, 1).AddMonths(1), next.Date);
        }

        [Fact]
        public void Run_only_once_the_scheduled_time_has_passed()
        {
            // No schedule means no run.
            Assert.False(TelemetryManager.Run(null));
            Assert.False(TelemetryManager.Run(DateTime.Now.AddMinutes(5)));
            Assert.True(TelemetryManager.Run(DateTime.Now.AddMinutes(-5)));
        }

        [Fact]
        public void Changing_the_data_share_state_is_saved_and_told_to_listeners()
        {
            using (var server = new TdsServer(0))
            {
                server.Start();
                DataProvider.ConnectionString = "Data Source=127.0.0.1," + server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
                bool? told = null;
                TelemetryManager.StateChangeEventHandler listener = e => told = e.State;
                TelemetryManager.StateChanged += listener;
                try
                {
                    // Nothing stored: off. The state read is then cached.
                    Assert.False(TelemetryManager.TelemetryEnabled);

                    Assert.True(TelemetryManager.SetTelemetryDataShare(true, 7));
                    Assert.True(told);
                    Assert.True(TelemetryManager.TelemetryEnabled);

                    // With the database gone the save fails: false, nobody is told, the cache keeps its state.
                    told = null;
                    server.Dispose();
                    DataProvider.ConnectionString = "Data Source=127.0.0.1," + server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=2";
                    Assert.False(TelemetryManager.SetTelemetryDataShare(false, 7));
                    Assert.Null(told);
                    Assert.True(TelemetryManager.TelemetryEnabled);
                }
                finally
                {
                    // StateChanged is static, so the listener is removed to keep it from outliving
                    // this test.
                    TelemetryManager.StateChanged -= listener;
                }
            }
        }
    }
}
