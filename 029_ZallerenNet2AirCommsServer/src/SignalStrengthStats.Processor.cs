using System;
using System.Collections.Generic;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer
{
    public static partial class SignalStrengthStats
    {
        /// <summary>
        /// The worker: every write interval it takes what the queue holds, compiles the link
        /// quality statistics from it and writes the set to the database, until shutdown.
        /// </summary>
        private static void SignalStatsProcessor()
        {
            while (!App.ShuttingDown)
            {
                App.SafeSleep(_dbWriteInterval);

                List<INanoLifeSignal> statsSet;
                lock (_queueLock)
                {
                    statsSet = new List<INanoLifeSignal>(_sampleQueue);
                    _sampleQueue.Clear();
                }

                try
                {
                    CompileLqiStatistics(statsSet);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
                WriteStatsSetToDatabase(statsSet);
            }
        }
    }
}
