/*
 * Reads report definitions and report rows from a SQL database through an ISqlClient, covering the
 * read side of IReportsService. GetReportItemsByIdAsync first loads a report's criteria and turns
 * its DateRange code into a from/to pair of "yyyy-MM-dd HH:mm:ss" strings relative to the current
 * day. It then passes the report's SQL name to one of three GetReportItems overloads. Each
 * overload picks a stored query and parameter set, runs it, and flattens every returned
 * ReportItems row into its RawData strings. All queries share the cancellation token given at
 * construction, and the add, remove and update methods throw NotImplementedException.
 */
using AutoMapper;
using Newtonsoft.Json;
using Zalleren.APIData;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// Stateless apart from the injected client and token, so one instance can serve repeated read
    /// calls.
    /// </summary>
    public class Net2ServerReportsService : IReportsService
    {
        /// <summary>
        /// Passed to every SQL call, so cancelling it stops any query this service has in flight.
        /// </summary>
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;

        public bool GetItemsByDate = false;

        /// <summary>
        /// Both dependencies are stored as given; no query runs until a method is called.
        /// </summary>
        public Net2ServerReportsService(ISqlClient sqlClient, CancellationToken abortToken)
        {
            this._abortToken = abortToken;
            this._sqlClient = sqlClient;
        }

        /// <summary>
        /// A KeyNotFoundException from the client, meaning no single report matched the id, is
        /// rethrown as DataServiceDataNotFoundException so callers see the service's own not-found
        /// type.
        /// </summary>
        public async Task<Report> GetByIdAsync(int? id)
        {
            try
            {
                return await _sqlClient.GetSingleAsync<Report>(
                    Reports.GetById,
                    new Dictionary<string, object> { { "id", id } },
                    _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        /// <summary>
        /// Runs the GetAll report query with no parameters and returns the mapped collection as the
        /// client yields it.
        /// </summary>
        public async Task<IEnumerable<Report>> GetAllAsync()
        {
            return await _sqlClient.GetCollectionAsync<Report>(
                Reports.GetAll,
                _abortToken);
        }

        public async Task<IEnumerable<Report>> GetAllAsync(int? groupId)
        {
            return await _sqlClient.GetCollectionAsync<Report>(
                Reports.GetAll,
                _abortToken);
        }

        /// <summary>
        /// Result rows depend on the criteria stored for the report and on the time of the call,
        /// because every date bound is computed from DateTime.Today or DateTime.Now.
        /// </summary>
        public async Task<IEnumerable<IEnumerable<string>>> GetReportItemsByIdAsync(
            int id,
            int offset,
            int limit)
        {
            try
            {
                // A missing criteria row surfaces here as DataServiceDataNotFoundException, which
                // is not caught again by the handler below.
                var reportCriteria = await GetReportCriteriaById(id);

                // A null DateRange, or a code that matches no case, skips the switch and uses the
                // whole-day range further down.
                if (reportCriteria.DateRange != null)
                {
                    switch (reportCriteria.DateRange)
                    {
                        // The window runs from midnight yesterday up to the current moment. The
                        // audit viewer query instead takes only the start bound and goes to the
                        // overload without an end date.
                        case (int)ReportCriteriaDateRange.NextDay:

                            var previousDay = DateTime.Today.AddDays(-1);

                            if (reportCriteria.SQL == Sql.Reports.AuditViewer)
                            {
                                return GetReportItems(
                                    reportCriteria.SQL,
                                    previousDay.ToString("yyyy-MM-dd HH:mm:ss"),
                                    offset,
                                    limit).Result;
                            }

                            return GetReportItems(
                                reportCriteria.SQL,
                                previousDay.ToString("yyyy-MM-dd HH:mm:ss"),
                                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                offset,
                                limit).Result;
                        // The receipts query takes no dates at all. Every other report with this
                        // code gets today's range, from 00:00:00 today to 00:00:00 tomorrow.
                        case (int)ReportCriteriaDateRange.None:

                            if (reportCriteria.SQL == Sql.Reports.Receipts)
                            {
                                return GetReportItems(
                                    reportCriteria.SQL,
                                    offset,
                                    limit).Result;
                            }

                            var startOfToday = DateTimeExtensions.BeginningOfDay(DateTime.Today);

                            var startOfTomorrow = DateTimeExtensions.BeginningOfDay(DateTime.Today.AddDays(1));

                            return GetReportItems(
                                reportCriteria.SQL,
                                startOfToday.ToString("yyyy-MM-dd HH:mm:ss"),
                                startOfTomorrow.ToString("yyyy-MM-dd HH:mm:ss"),
                                offset,
                                limit).Result;
                        // The range covers all of yesterday: midnight yesterday up to midnight
                        // today.
                        case (int)ReportCriteriaDateRange.Tomorrow:
                            var previousDayBeginning = DateTime.Today.AddDays(-1).BeginningOfDay();

                            var todayBeginning = DateTime.Today.BeginningOfDay();

                            return GetReportItems(
                                reportCriteria.SQL,
                                previousDayBeginning.ToString("yyyy-MM-dd HH:mm:ss"),
                                todayBeginning.ToString("yyyy-MM-dd HH:mm:ss"),
                                offset,
                                limit).Result;

                        // Both bounds come from the week helpers applied to today. Their string
                        // forms carry a time part, so an end of week that is not at midnight keeps
                        // its time.
                        case (int)ReportCriteriaDateRange.ThisWeek:
                            var thisWeekBeginning = DateTime.Today.BeginningOfWeek();

                            var thisWeekEnd = DateTime.Today.EndOfWeek();

                            return GetReportItems(
                                reportCriteria.SQL,
                                thisWeekBeginning.ToString("yyyy-MM-dd HH:mm:ss"),
                                thisWeekEnd.ToString("yyyy-MM-dd HH:mm:ss"),
                                offset,
                                limit).Result;

                        // Shifting today by seven days before taking the week bounds yields the
                        // week after the current one.
                        case (int)ReportCriteriaDateRange.NextWeek:
                            var day = DateTime.Today.AddDays(7);

                            var nextWeekBeginning = day.BeginningOfWeek();

                            var nextWeekEnd = day.EndOfWeek();

                            return GetReportItems(
                                reportCriteria.SQL,
                                nextWeekBeginning.ToString("yyyy-MM-dd HH:mm:ss"),
                                nextWeekEnd.ToString("yyyy-MM-dd HH:mm:ss"),
                                offset,
                                limit).Result;
                    }
                }

                // Fallback range for today: with the bounds below it runs from 00:00:00 to
                // 23:59:59 of the current day.
                var startDate = DateTime.Today;

                // Midnight tomorrow minus one second gives the last whole second of today, e.g.
                // 23:59:59.
                var endDate = DateTime.Today.AddDays(1).Date.AddSeconds(-1);

                return GetReportItems(
                        reportCriteria.SQL,
                        startDate.ToString("yyyy-MM-dd HH:mm:ss"),
                        endDate.ToString("yyyy-MM-dd HH:mm:ss"),
                        offset,
                        limit).Result;
            }
            catch (KeyNotFoundException)
            {
                // Catches only a not-found that escapes as KeyNotFoundException; other exceptions
                // from the queries propagate unchanged.
                throw new DataServiceDataNotFoundException();
            }
        }

        /// <summary>
        /// Paged query without dates: the report's SQL name, offset and limit are sent to
        /// GetReportItemsByName.
        /// </summary>
        public async Task<IEnumerable<IEnumerable<string>>> GetReportItems(
            string sprocName,
            int offset,
            int limit)
        {
            var items = await _sqlClient.GetCollectionAsync<ReportItems>(
                    Sql.Reports.GetReportItemsByName,
                    new Dictionary<string, object>
                    {
                        {"@sql", sprocName },
                        {"@offset",  offset},
                        {"@limit",  limit },
                    },
                    _abortToken);

            // Each ReportItems row contributes its RawData as one inner sequence, keeping the row
            // order the query returned.
            var reportItems = new List<IEnumerable<string>>();

            foreach (var item in items as List<ReportItems>)
            {
                reportItems.Add(item.RawData);
            }

            return reportItems;
        }

        /// <summary>
        /// Dated query. Offset and limit apply only on the paged path; the two date strings are
        /// passed through as text.
        /// </summary>
        public async Task<IEnumerable<IEnumerable<string>>> GetReportItems(
            string sprocName,
            string fromDate,
            string toDate,
            int offset,
            int limit)
        {
            Dictionary<string, object> kvp;
            string sql;

            // "UnpagedReport" goes to the unpaged start/end query, and the offset and limit
            // arguments are dropped.
            if (sprocName == "UnpagedReport")
            {
                kvp = new Dictionary<string, object>
                    {
                        { "@sql" , sprocName},
                        { "@fromDate", fromDate },
                        { "@toDate", toDate }
                    };

                sql = Sql.Reports.GetReportItemsWithoutPagingStartdate;
            }
            else
            {
                // The paged form sends the limit under the name @itemCount rather than @limit.
                kvp = new Dictionary<string, object>
                    {
                        { "@sql" , sprocName},
                        { "@offset",  offset},
                        { "@itemCount",  limit },
                        { "@fromDate", fromDate },
                        { "@toDate", toDate }
                    };

                sql = Sql.Reports.GetReportItemsByNameAndDate;
            }

            var items = await _sqlClient.GetCollectionAsync<ReportItems>(sql, kvp, _abortToken);

            var reportItems = new List<IEnumerable<string>>();

            foreach (var item in items as List<ReportItems>)
            {
                reportItems.Add(item.RawData);
            }

            return reportItems;
        }

        /// <summary>
        /// Query with only a start date. It normally has no paging parameters; offset and limit are
        /// accepted but not sent.
        /// </summary>
        public async Task<IEnumerable<IEnumerable<string>>> GetReportItems(
            string sprocName,
            string fromDate,
            int offset,
            int limit)
        {
            Dictionary<string, object> kvp = new Dictionary<string, object>
                {
                    { "@sql" , sprocName},
                    { "@fromDate", fromDate }
                };

            string sql = Sql.Reports.GetReportItemsWithoutPaging;

            // "EventLogReport" switches to the who's-in query and adds fixed extras: 500 items per
            // page, an empty user name filter, and authenticated visitors included.
            if (sprocName == "EventLogReport")
            {
                kvp.Add("@ItemsPerPage", "500");
                kvp.Add("@UserFullName", "");
                kvp.Add("@IncludeAuthenticatedVisitors", true);

                sql = Sql.Reports.GetReportItemsWithoutPagingWhosIn;
            }

            var items = await _sqlClient.GetCollectionAsync<ReportItems>(sql, kvp, _abortToken);

            var reportItems = new List<IEnumerable<string>>();

            foreach (var item in items as List<ReportItems>)
            {
                reportItems.Add(item.RawData);
            }

            return reportItems;
        }

        /// <summary>
        /// Loads the stored criteria, including the SQL name and optional DateRange code, that
        /// GetReportItemsByIdAsync uses to choose a query. A missing report becomes
        /// DataServiceDataNotFoundException.
        /// </summary>
        public async Task<ReportCriteria> GetReportCriteriaById(int? id)
        {
            try
            {
                return await _sqlClient.GetSingleAsync<ReportCriteria>(
                    Reports.GetReportCriteriaById,
                    new Dictionary<string, object> { { "@reportId", id } },
                    _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }



        /// <summary>
        /// The write operations of IReportsService are not provided here; each throws
        /// NotImplementedException when called.
        /// </summary>
        public Task<Report> AddAsync(Report item)
        {
            throw new NotImplementedException();
        }

        public Task RemoveAsync(int? id)
        {
            throw new NotImplementedException();
        }

        public Task UpdateAsync(int? id, Report item)
        {
            throw new NotImplementedException();
        }
    }
}
