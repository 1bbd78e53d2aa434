using System.Linq;
using System.Threading;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;

namespace Zalleren.Net2.IOBoardInterface.Tests
{
    /// <summary>TAEngine writes the IO events a board raises through Net10Ctrl to the database.</summary>
    [Collection("IOBoard")]
    public class TAEngineTests
    {
        [Theory]
        [InlineData(EventType.InputPressed)]
        [InlineData(EventType.InputReleased)]
        [InlineData(EventType.OutputEnergised)]
        [InlineData(EventType.OutputDeenergised)]
        public void A_board_event_is_written_without_error(EventType type)
        {
            var log = new MemoryAppender();
            BasicConfigurator.Configure(log);
            var engine = new TAEngine(Net10Ctrl.Instance);
            Net10Ctrl.Instance.Source = Utils.DataProvider.ConnectionString;
            engine.start();
            try
            {
                var e = new HardwareEventArgs(0, 12) { Type = type, IOBoardID = 3 };
                if (type == EventType.InputPressed) Net10Ctrl.Instance.Net10DeviceInputPressed(null, e);
                if (type == EventType.InputReleased) Net10Ctrl.Instance.Net10DeviceInputReleased(null, e);
                if (type == EventType.OutputEnergised) Net10Ctrl.Instance.Net10DeviceOutputEnergised(null, e);
                if (type == EventType.OutputDeenergised) Net10Ctrl.Instance.Net10DeviceOutputDeenergised(null, e);

                for (int i = 0; i < 100 && !log.GetEvents().Any(l => l.RenderedMessage.StartsWith("De-Queued")); i++) Thread.Sleep(50);
                Thread.Sleep(500);

                var events = log.GetEvents().Where(l => l.LoggerName == typeof(TAEngine).FullName).ToList();
                Assert.Contains(events, l => l.RenderedMessage == "De-Queued new ID 12");
                Assert.DoesNotContain(events, l => l.Level >= Level.Warn);
            }
            finally
            {
                engine.stop();
                log4net.LogManager.GetRepository().ResetConfiguration();
            }
        }

        [Fact]
        public void A_board_event_is_written_after_the_engine_is_stopped_and_started_again()
        {
            var log = new MemoryAppender();
            BasicConfigurator.Configure(log);
            var engine = new TAEngine(Net10Ctrl.Instance);
            Net10Ctrl.Instance.Source = Utils.DataProvider.ConnectionString;
            engine.start();
            engine.stop();
            engine.start();
            try
            {
                Net10Ctrl.Instance.Net10DeviceInputPressed(null, new HardwareEventArgs(0, 13) { Type = EventType.InputPressed, IOBoardID = 3 });

                for (int i = 0; i < 100 && !log.GetEvents().Any(l => l.RenderedMessage == "De-Queued new ID 13"); i++) Thread.Sleep(50);
                Assert.Contains(log.GetEvents(), l => l.RenderedMessage == "De-Queued new ID 13");
            }
            finally
            {
                engine.stop();
                log4net.LogManager.GetRepository().ResetConfiguration();
            }
        }
    }
}
