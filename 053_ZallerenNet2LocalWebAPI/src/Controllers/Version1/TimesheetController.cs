/*
 * Exposes POST endpoints under api/v1/timesheet that record clock-in and clock-out times. Each
 * endpoint passes the posted user ID and record time to the injected timesheet service and turns
 * its boolean result into 202 Accepted or an error status. Both actions sit behind the authorize
 * attribute on the class. A validation exception from the service becomes a 400 carrying one
 * message. Other exceptions become 400 for clock-in and 500 for clock-out.
 */
namespace Zalleren.Net2.LocalWebApi.Controllers.Version1
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Web.Http;

    using Zalleren.APIData;
    using Zalleren.APIData.Net2;
    using Zalleren.Net2.LocalWebApi.Auth;
    using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
    [LocalWebApiAuthorize]
    [RoutePrefix("api/v1/timesheet")]
    public class TimesheetController : ApiController
    {
        private readonly ITimesheetServiceLocal _timesheetServiceLocal;
        public TimesheetController()
        {
        }

        public TimesheetController(ITimesheetServiceLocal timesheetServiceLocal)
        {
            _timesheetServiceLocal = timesheetServiceLocal;
        }

        [HttpPost, Route("clockin")]
        public async Task<IHttpActionResult> AddClockInRecord([FromBody] TimesheetDetail timesheetEntry)
        {
            try
            {
                return _timesheetServiceLocal.AddClockInRecord(timesheetEntry.UserId, timesheetEntry.RecordTime) ? StatusCode(HttpStatusCode.Accepted) : (IHttpActionResult) BadRequest();
            }
            catch (DataServiceDataValidationException ve)
            {
                // Only the first message of the first validation entry reaches the client; the
                // rest are dropped.
                return BadRequest(ve.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                return await Task.FromResult(BadRequest());
            }
        }

        [HttpPost, Route("clockout")]
        public async Task<IHttpActionResult> AddClockOutRecord([FromBody] TimesheetDetail timesheetEntry)
        {
            try
            {
                // A false result here yields 500, whereas a false clock-in result yields 400.
                return _timesheetServiceLocal.AddClockOutRecord(timesheetEntry.UserId, timesheetEntry.RecordTime) ? StatusCode(HttpStatusCode.Accepted) : (IHttpActionResult) InternalServerError();
            }
            catch (DataServiceDataValidationException ve)
            {
                return BadRequest(ve.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                return await Task.FromResult(InternalServerError());
            }
        }
    }
}
