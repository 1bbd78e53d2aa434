/*
 * Exposes roll call reports over HTTP under api/v1/rollcallreports, and every action here requires
 * LocalWebApiAuthorize. Each action passes its route values to the roll call reports service and
 * turns the outcome into an HTTP result. The single report GET and the single item GET map
 * DataServiceDataNotFoundException to 404. The safe-update POST and DELETE first look up the
 * report item by id and userId, then change the safe record, then call the private notifier, which
 * wraps the change in a RollCallNotificationEvent for the notification service. Both services
 * arrive through the two-argument constructor and are shared by all actions.
 */
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Notifications;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.LocalWebApi.Auth;
using Zalleren.Net2.Net2Server.Events;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;

namespace Zalleren.Net2.LocalWebApi.Controllers
{
    // Being on the class, this attribute applies to every action, and each action's Route is
    // appended to this prefix, so id 5 and userId 7 give api/v1/rollcallreports/5/reportitems/7.
    [LocalWebApiAuthorize]
    [RoutePrefix("api/v1/rollcallreports")] 
    #region

    public class RollCallReportsController : ApiController
    #endregion
    {
        /// <summary>
        /// Only the two-argument constructor sets this; the parameterless one leaves it null, so
        /// the actions need the services injected.
        /// </summary>
        private IRollCallReportsService _rollCallReportsService;
        private INotificationService _notificationService;

        /// <summary>
        /// Default ctor
        /// </summary>
        public RollCallReportsController()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="rollCallReportsService"></param>
        /// <param name="notificationService"></param>
        public RollCallReportsController(IRollCallReportsService rollCallReportsService, INotificationService notificationService)
        {
            _rollCallReportsService = rollCallReportsService;
            _notificationService = notificationService;
        }

        /// <summary>
        /// Get RollCallReport
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>RollCallReport</returns>
        [HttpGet, Route("{id}", Name = nameof(GetRollCallReport))]
        #region
        [ResponseType(typeof(RollCallReport))]
        #endregion
        public async Task<IHttpActionResult> GetRollCallReport(int id)
        {
            try
            {
                // A DataServiceDataNotFoundException from this lookup becomes a 404 below; any
                // other exception is not caught here.
                var result = await this._rollCallReportsService.GetByIdAsync(id);
                return Ok(result);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }


        /// <summary>
        /// Create Report.
        /// </summary>
        /// <param name="item">RollCallReport</param>
        /// <returns>RollCallReport Created</returns>
        [HttpPost, Route("")]
        #region
        [ResponseType(typeof(RollCallReport))]
        #endregion
        public async Task<IHttpActionResult> AddRollCallReport([FromBody] RollCallReport item)
        {
            var result = await this._rollCallReportsService.AddAsync(item);

            var response = Request.CreateResponse(HttpStatusCode.Created, result.Id);
            // Builds the absolute URL from the route named GetRollCallReport, so a saved report
            // with Id 42 gives a link ending in api/v1/rollcallreports/42.
            var uri = Url.Link(nameof(GetRollCallReport), new { id = result.Id });

            response.Headers.Location = new System.Uri(uri);
            // Created answers 201 with this uri as the Location header and the stored report as
            // the body.
            return Created(uri, result);
        }


        /// <summary>
        /// Get list of reports.
        /// </summary>
        /// <returns>List of reports</returns>
        [HttpGet, Route("")]
        #region
        [ResponseType(typeof(RollCallReport[]))]
        #endregion
        public async Task<IHttpActionResult> GetAllRollCallReports()
        {
            var result = await this._rollCallReportsService.GetAllAsync();
            return Ok(result);
        }

        /// <summary>
        /// Get roll call report items
        /// </summary>
        /// <param name="id">RollCallReportId</param>
        /// <returns>List of RollCallReportItems</returns>
        [HttpGet, Route("{id}/reportitems")]
        #region
        [ResponseType(typeof(RollCallReportItem[]))]
        #endregion
        public async Task<IHttpActionResult> GetRollCallReportItems(int id)
        {
            // The items come back with 200 exactly as the service returns them, with no not-found
            // mapping here.
            var result = await _rollCallReportsService.GetRollCallReportItems(rollCallReportId: id);
            return Ok(result);
        }

        /// <summary>
        /// Get roll call report item
        /// </summary>
        /// <param name="id">RollCallReportId</param>
        /// <param name="userId">UserId</param>
        /// <returns>RollCallReportItem</returns>
        [HttpGet, Route("{id}/reportitems/{userId}")]
        #region
        [ResponseType(typeof(RollCallReportItem))]
        #endregion
        public async Task<IHttpActionResult> GetRollCallReportItem(int id, int userId)
        {
            try
            {
                // Both the report id and the user id pick the item; the route gives them in that
                // order.
                var result = await _rollCallReportsService.GetRollCallReportItem(rollCallReportId: id, userId: userId);
                return Ok(result);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        #region Notifications

        /// <summary>
        /// Notify of roll call event.
        /// </summary>
        /// <param name="type">RollCallEventType</param>
        /// <param name="rollCallReportId">rollCallReportId</param>
        /// <param name="userId">userId</param>
        /// <param name="safeUser">safeUser</param>
        /// <returns>Task</returns>
        private async Task NotifyRollCallEvent(RollCallEventType type, int rollCallReportId, int userId, RollCallReportSafeUser safeUser)
        {
            // Any exception while building or sending the event is swallowed, so a failed
            // notification does not change the response of an action whose change is already
            // stored.
            try
            {
                // The report id and event type sit at the top level; the user and the marker go in
                // MarkedSafeRecordEventData.
                var rollCallEventData = new RollCallNotificationEvent()
                {
                    RollCallReportId = rollCallReportId,
                    RollCallEventType = type,
                    MarkedSafeRecordEventData = new MarkedSafeRecordEventData() { UserId = userId, MarkedSafeBy = safeUser }
                };
                await _notificationService.NotifyEventAsync(rollCallEventData);
            }
            catch (System.Exception) { }
        }
        #endregion

        /// <summary>
        /// Add/Update safe user record
        /// </summary>
        /// <param name="id">RollCallReportId</param>
        /// <param name="userId">UserId</param>
        /// <param name="safeUser">RollCallReportSafeUser</param>
        /// <returns>Action result</returns>
        [HttpPost, Route("{id}/reportitems/{userId}/safeupdates")]
        public async Task<IHttpActionResult> CreateSafeUserRecord(int id, int userId, [FromBody] RollCallReportSafeUser safeUser)
        {
            // A null item stops the request with 404 before any safe record is written.
            var rollCallReportItem = await _rollCallReportsService.GetRollCallReportItem(rollCallReportId: id, userId: userId);
            if (rollCallReportItem == null)
            {
                return NotFound();
            }
            // Stores the safe record for this report and user; the body supplies who marked the
            // user safe.
            await _rollCallReportsService.AddSafeUserRecordAsync(id, userId, safeUser);

            // The notification is sent only after AddSafeUserRecordAsync has finished, so listeners hear
            // about a change that is already stored. If the save throws, no event goes out.
            await NotifyRollCallEvent(RollCallEventType.MarkedSafeRecordAdded, id, userId, safeUser);

            // Returns 200 with no body, since the stored record is not read back.
            return Ok();
        }

        /// <summary>
        /// Delete safe user record
        /// </summary>
        /// <param name="id">RollCallReportId</param>
        /// <param name="userId">UserId</param>
        /// <param name="safeById">SafeById</param>
        /// <returns>Action result</returns>
        [HttpDelete, Route("{id}/reportitems/{userId}/safeupdates/{safeById}")]
        public async Task<IHttpActionResult> DeleteSafeUserRecord(int id, int userId, int safeById)
        {
            // Same guard as in CreateSafeUserRecord: a null item gives 404 and nothing is deleted
            // or notified.
            var rollCallReportItem = await _rollCallReportsService.GetRollCallReportItem(rollCallReportId: id, userId: userId);
            if (rollCallReportItem == null)
            {
                return NotFound();
            }
            // safeById picks which marker's record is removed.
            await _rollCallReportsService.DeleteSafeUserRecordAsync(id, userId, safeById);

            // A removal passes null as the safe user, so the event's MarkedSafeBy is null and
            // listeners get only the report id and userId, not safeById.
            await NotifyRollCallEvent(RollCallEventType.MarkedSafeRecordRemoved, id, userId, null);

            // Returns 200 with no body once the delete and the notification attempt have run.
            return Ok();
        }
    }
}
