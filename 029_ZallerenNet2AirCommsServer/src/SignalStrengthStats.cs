using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using log4net;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Summarises NanoTag link quality statistics for storage and display
    /// </summary>
    public static partial class SignalStrengthStats
    {
        #region Fields

        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Lqi dictionary indexed by nano serial number, each containing a sub-dictionary of bridge serial number and link quality summary
        /// </summary>
        private static readonly Dictionary<uint, Dictionary<uint, LinkQualitySummary>> _lqiStats = new Dictionary<uint, Dictionary<uint, LinkQualitySummary>>();

        /// <summary>
        /// Queue of sample statistics
        /// </summary>
        private static readonly Queue<INanoLifeSignal> _sampleQueue = new Queue<INanoLifeSignal>();

        /// <summary>
        /// Lock object to protect the queue
        /// </summary>
        private static readonly object _queueLock = new object();

        /// <summary>
        /// The signal strength stats worker
        /// </summary>
        private static Thread _signalStatsWorker;

        /// <summary>
        /// Length of db write interval in ms
        /// </summary>
        private static int _dbWriteInterval;

        #endregion

        #region Startup and Shutdown

        /// <summary>
        /// Sets up and starts the signal strength processing thread
        /// </summary>
        /// <returns></returns>
        public static bool StartSignalStrengthProcessor()
        {
            // Starting is only possible once. A second call returns false without logging, because
            // the worker field is never cleared.
            if (_signalStatsWorker == null)
            {
                if (!App.ShuttingDown)
                {
                    // Read once at start, so a later change to the default write period takes
                    // effect only after a restart.
                    _dbWriteInterval = Convert.ToInt32(NanoDefaults.LinkQualityDbWritePeriod);
                    // The thread is a background thread so it cannot keep the process alive at
                    // shutdown.
                    _signalStatsWorker = new Thread(SignalStatsProcessor) { IsBackground = true, Name = "LinkQualityDbWriter" };
                    _signalStatsWorker.Start();
                    return true;
                }

                // Reached only when no worker exists yet and the application is already shutting
                // down.
                _logger.Error("Cannot start Link Quality monitoring");
            }

            return false;
        }

        #endregion
        #region Local queuing of samples

        /// <summary>
        /// Indicates that a link quality reading is available
        /// </summary>
        /// <param name="nanoSerNo"></param>
        /// <param name="lqi"></param>
        /// <param name="bridgeSerNo"></param>
        /// <param name="timeAtServer"></param>
        public static void SubmitSample(uint nanoSerNo, byte lqi, uint bridgeSerNo, DateTime timeAtServer)
        {
            // The queue is shared by the submitting threads, the summary event and the worker, so
            // every enqueue takes _queueLock.
            lock (_queueLock)
            {
                var nanoLifeSignal = new SignalStrengthSample(nanoSerNo, lqi, bridgeSerNo, timeAtServer);
                _sampleQueue.Enqueue(nanoLifeSignal);
            }
        }

        /// <summary>
        /// Indicates that a nano countdown event has been noted
        /// </summary>
        /// <param name="nanoSerNo"></param>
        /// <param name="countDown"></param>
        /// <param name="shouldDecrement"></param>
        public static void SubmitNanoCountdown(uint nanoSerNo, uint countDown, bool shouldDecrement)
        {
            lock (_queueLock)
            {
                // shouldDecrement is stored with the event as given. This method does not
                // decrement anything itself.
                var countdownEvent = new NanoCountdownSample(nanoSerNo, countDown, shouldDecrement);
                _sampleQueue.Enqueue(countdownEvent);
            }
        }

        /// <summary>
        /// Indicates that a nano bank erased event has been noted
        /// </summary>
        /// <param name="nanoSerNo"></param>
        /// <param name="eventTime"></param>
        public static void SubmitNanoBankErased(uint nanoSerNo, DateTime eventTime)
        {
            lock (_queueLock)
            {
                var bankErasedEvent = new BankErasedSample(nanoSerNo, eventTime);
                _sampleQueue.Enqueue(bankErasedEvent);
            }
        }


        /// <summary>
        /// The write stats set to database.
        /// </summary>
        /// <param name="statsSet">
        /// The stats set.
        /// </param>
        private static void WriteStatsSetToDatabase(IEnumerable<INanoLifeSignal> statsSet)
        {
            try
            {
                // ToArray forces every sample to build its XML here, inside the try. An ExtractXml
                // failure is logged and the whole batch is skipped rather than half written.
                var samples = statsSet.Select(ss => ss.ExtractXml()).ToArray();
                // An empty batch makes no database call, so a quiet interval costs nothing.
                if (samples.Length > 0)
                {
                    var xml = new XElement("Samples", samples);
                    var parameters = new[]
                                         {
                                             new SqlParameter(
                                                 "psNanoLifeSignals",
                                                 SqlDbType.Xml) { Value = xml.ToString() }
                                         };

                    // The whole batch goes to the stored procedure as one XML document in a single
                    // call. A failure is only logged, so those samples are not retried.
                    DataProvider.ExecuteNonQuery("ac_InsertNanoLifeSignals", parameters);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// The compile lqi statistics.
        /// </summary>
        /// <param name="statsSet">
        /// The stats set.
        /// </param>
        private static void CompileLqiStatistics(IEnumerable<INanoLifeSignal> statsSet)
        {
            // find all the link quality samples in the queue
            foreach (var lqSample in statsSet.OfType<SignalStrengthSample>())
            {
                // pass the sample to the stats collector
                LocateOrCreateSummary(lqSample).AddLinkQualityReading(lqSample.LinkQuality, lqSample.ArrivalTime);
            }
        }

        /// <summary>
        /// The locate or create summary.
        /// </summary>
        /// <param name="nanoLifeSignal">
        /// The next link quality sample.
        /// </param>
        /// <returns>
        /// The <see cref="LinkQualitySummary"/>.
        /// </returns>
        private static LinkQualitySummary LocateOrCreateSummary(SignalStrengthSample nanoLifeSignal)
        {
            LinkQualitySummary result;
            // _lqiStats has no lock of its own. It must only be touched from the worker thread
            // that compiles statistics, never from the Submit methods, which run on caller
            // threads.
            if (_lqiStats.ContainsKey(nanoLifeSignal.SerialNumber))
            {
                // the nano is already in the dict
                var perNanoStats = _lqiStats[nanoLifeSignal.SerialNumber];
                if (perNanoStats.ContainsKey(nanoLifeSignal.BridgeSerialNo))
                {
                    result = perNanoStats[nanoLifeSignal.BridgeSerialNo];
                }
                else
                {
                    result = new LinkQualitySummary(nanoLifeSignal.SerialNumber, nanoLifeSignal.BridgeSerialNo);
                    perNanoStats.Add(nanoLifeSignal.BridgeSerialNo, result);
                    // The handler is attached once, only when the summary is created. Attaching it
                    // again on lookup would enqueue each finished summary more than once.
                    result.StatisticsAvailable += NextSummaryStatisticsAvailable;
                }
            }
            else
            {
                // this nano is not in the dict
                result = new LinkQualitySummary(nanoLifeSignal.SerialNumber, nanoLifeSignal.BridgeSerialNo);
                // A new nano gets its inner dictionary already holding this bridge's summary, so
                // every inner dictionary has at least one entry.
                _lqiStats.Add(nanoLifeSignal.SerialNumber, new Dictionary <uint, LinkQualitySummary>{{nanoLifeSignal.BridgeSerialNo, result}});
                result.StatisticsAvailable += NextSummaryStatisticsAvailable;
            }

            return result;
        }

        /// <summary>
        /// Indicates that finished LQI statistics are available from this LinkQualitySummaryObject
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void NextSummaryStatisticsAvailable(object sender, LinkQualityEventArgs e)
        {
            // Summaries raise this event from inside CompileLqiStatistics, so finished summaries
            // rejoin the same queue that producers write to. They are therefore written out with a
            // later batch, and the enqueue needs the queue lock like any producer does.
            lock (_queueLock)
            {
                _sampleQueue.Enqueue(e);
            }
        }

        #endregion
    }
}
