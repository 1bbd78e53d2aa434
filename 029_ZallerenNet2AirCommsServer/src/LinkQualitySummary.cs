/*
 * Gathers link quality readings for one nano and air bridge pair and publishes summary statistics
 * as XML through the StatisticsAvailable event. Each reading is checked against a report deadline
 * first, so a report goes out only when a reading arrives after the deadline or when
 * FlushStatistics is called. After a report, the readings and the earliest and latest times are
 * cleared, which starts a new period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Zalleren.Net2.AirCommsServer
{
    public class LinkQualitySummary
    {
        private readonly double _reportingPeriodMins;
        private readonly uint _nanoSerialNo;
        private readonly List<byte> _lqi = new List<byte>();

        private DateTime _earliestReading;
        private DateTime _latestReading;
        private DateTime _reportDeadline;

        public event EventHandler<LinkQualityEventArgs> StatisticsAvailable;
        public uint AirBridgeSerialNo { get; private set; }

        public LinkQualitySummary(uint nanoSerialNo, uint bridgeSerialNo)
        {
            // A period of zero or less falls back to 60 minutes.
            _reportingPeriodMins = Convert.ToDouble(NanoDefaults.LinkQualityStatsReportPeriod);
            if (_reportingPeriodMins <= 0)
            {
                _reportingPeriodMins = 60;
            }

            AirBridgeSerialNo = bridgeSerialNo;
            _nanoSerialNo = nanoSerialNo;
            ResetDeadline();
            _earliestReading = DateTime.MaxValue;
        }

        public void AddLinkQualityReading(byte lqi, DateTime timeStamp)
        {
            // The report runs before this reading is stored, so the reading that crosses the
            // deadline is counted in the next period.
            if (DateTime.Now > _reportDeadline)
            {
                GenerateReport();
            }

            // The readings are compared with each other rather than with arrival order, so
            // out-of-order timestamps still give the true span.
            _earliestReading = (timeStamp < _earliestReading) ? timeStamp : _earliestReading;
            _latestReading = (timeStamp > _latestReading) ? timeStamp : _latestReading;
            _lqi.Add(lqi);
        }

        public bool FlushStatistics()
        {
            // This reports without checking the deadline. It returns true even when there were no
            // readings and no event was raised.
            GenerateReport();
            return true;
        }

        private void GenerateReport()
        {
            ResetDeadline();
            // With no readings, no event is raised, but the deadline and times are still reset.
            if (_lqi.Count <= 0)
            {
                ResetReadTimes();
                return;
            }

            // Integer division truncates, so readings 10 and 11 give an average of 10.
            int average = _lqi.Sum(l => l) / _lqi.Count;
            // The sum of squared deviations is divided by the count, not by the count minus one.
            double sigma = Math.Sqrt(_lqi.Sum(l => SquareDeviation(l, _lqi.Average(lq => lq))) / Convert.ToDouble(_lqi.Count));

            XElement statistics = new XElement(
                "Statistics",
                new XElement("NanoSerialNo", _nanoSerialNo),
                new XElement("AirBridgeSerialNo", AirBridgeSerialNo),
                new XElement("ReadingsPerPeriod", _lqi.Count),
                new XElement("EarliestReading", _earliestReading.ToString("HH:mm:ss")),
                new XElement("LatestReading", _latestReading.ToString("HH:mm:ss")),
                new XElement("AverageLqi", average),
                new XElement("MaxLqi", _lqi.Max()),
                new XElement("MinLqi", _lqi.Min()),
                new XElement("SampleStdDeviation", sigma));

            StatisticsAvailable?.Invoke(this, new LinkQualityEventArgs(_nanoSerialNo, statistics));

            ResetReadTimes();
            _lqi.Clear();
        }

        private void ResetReadTimes()
        {
            _earliestReading = DateTime.MaxValue;
            _latestReading = DateTime.MinValue;
        }

        private void ResetDeadline()
        {
            DateTime now = DateTime.Now;
            // At 14:37 with a 60 minute period, the deadline becomes 15:00.
            DateTime roundedHour = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
            _reportDeadline = roundedHour.AddMinutes(_reportingPeriodMins);
        }

        private static double SquareDeviation(byte lqi, double mean)
        {
            return Math.Pow(mean - Convert.ToDouble(lqi), 2);
        }
    }
}
