/*
 * Supplies muster points to MusterPointEventFilter in tests. Every other member throws
 * NotImplementedException, so a filter that calls one of them fails the test.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.Net2.Net2Server.Events.Tests
{
    /// <summary>Report 12 has one muster point: reader 1 of device 5. Nothing else is called.</summary>
    internal class FakeRollCallReportsService : IRollCallReportsService
    {
        /// <summary>
        /// The report id is ignored: every report gets the same single muster point, device 5
        /// reader 1 named "Front door". EventFilterTests expects that name in MusteredAt.
        /// </summary>
        public Task<IEnumerable<MusterPoint>> GetRollCallReportMusterPoints(int rollCallReportId) =>
            Task.FromResult<IEnumerable<MusterPoint>>(new[] { new MusterPoint { DeviceId = 5, ReaderId = 1, ReaderName = "Front door" } });
        public Task<RollCallReportSafeUser> AddSafeUserRecordAsync(int rollCallReportId, int userId, RollCallReportSafeUser safeUser) => throw new NotImplementedException();
        public Task DeleteSafeUserRecordAsync(int rollCallReportId, int userId, int markedSafeByUserId) => throw new NotImplementedException();
        public Task<IEnumerable<RollCallReportItem>> GetRollCallReportItems(int rollCallReportId) => throw new NotImplementedException();
        public Task<RollCallReportItem> GetRollCallReportItem(int rollCallReportId, int userId) => throw new NotImplementedException();
        public Task<RollCallReport> GetByIdAsync(int? id) => throw new NotImplementedException();
        public Task<IEnumerable<RollCallReport>> GetAllAsync() => throw new NotImplementedException();
        public Task<RollCallReport> AddAsync(RollCallReport item) => throw new NotImplementedException();
    }
}
