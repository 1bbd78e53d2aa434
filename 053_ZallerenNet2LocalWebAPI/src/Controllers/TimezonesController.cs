/*
 * Exposes timezone and day-type records over HTTP under api/v1/timezones, with each action handing
 * its work to a timezone service and only mapping the outcome to a status code. Single-item reads
 * return the service result as 200, or 404 when the service throws its data-not-found exception.
 * Create, update and delete also turn the service's validation exception into a 400 carrying one
 * message, and any other exception into a bare 500. The service comes in through the constructor
 * and is kept in one field that all actions share.
 */
using Zalleren.Net2.LocalWebApi.Auth;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Net2Server;
using Zalleren.APIData.Net2.Services;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;

namespace Zalleren.Net2.LocalWebApi.Controllers
{
    [LocalWebApiAuthorize]
    [RoutePrefix("api/v1/timezones")]
    public class TimezonesController : ApiController
    {
        /// <summary>
        /// Set only by the constructor that takes a service, and every action calls through it.
        /// </summary>
        private ITimezonesServiceLocal _timezonesService;

        [ResponseType(typeof(Timezone[]))]
        [Route("")]
        [HttpGet]
        public async Task<IHttpActionResult> GetTimezones()
        {
            IEnumerable<Timezone> timezones = await _timezonesService.GetAllAsync();

            return Ok(timezones);
        }

        [ResponseType(typeof(Timezone))]
        [Route("{id}")]
        [HttpGet]
        public async Task<IHttpActionResult> GetTimezoneByID(int id)
        {
            try
            {
                Timezone timezone = await _timezonesService.GetByIdAsync(id);
                return Ok(timezone);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        /// <summary>
        /// AddNewTimezone passes this route name to Url.Link to build the new record's address.
        /// </summary>
        [ResponseType(typeof(TimezoneDetail))]
        [Route("{id}/detail", Name = "GetTimezoneDetailByID")]
        [HttpGet]
        public async Task<IHttpActionResult> GetTimezoneDetailByID(int id)
        {
            try
            {
                TimezoneDetail timezone = await _timezonesService.GetTimezoneDetailAsync(id);
                return Ok(timezone);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        [ResponseType(typeof(CustomDayType[]))]
        [Route("days")]
        [HttpGet]
        public async Task<IHttpActionResult> GetDayTypes()
        {
            IEnumerable<CustomDayType> days = await _timezonesService.GetDayTypesAsync();
            return Ok(days);
        }

        [ResponseType(typeof(CustomDayType[]))]
        [Route("days/{id}")]
        [HttpGet]
        public async Task<IHttpActionResult> GetDayType(int id)
        {
            try
            {
                CustomDayType day = await _timezonesService.GetDayTypeAsync(id);
                return Ok(day);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        [ResponseType(typeof(TimezoneDetail))]
        [Route("")]
        [HttpPost]
        public async Task<IHttpActionResult> AddNewTimezone([FromBody]TimezoneDetail timezone)
        {
            try
            {
                TimezoneDetail created = await _timezonesService.AddAsync(timezone);
                
                // Builds an absolute URL from the named detail route, so a service-assigned Id of
                // 7 gives an address ending in api/v1/timezones/7/detail.
                string location = Url.Link("GetTimezoneDetailByID", new { id = created.Id });
                HttpResponseMessage resp = Request.CreateResponse(HttpStatusCode.Created, created.Id);
                resp.Headers.Location = new Uri(location);
                // Answers 201 with the created detail as the body and the link as the Location
                // header.
                return Created(location, created);
            }
            catch (DataServiceDataValidationException ex)
            {
                // Only the first message of the first validation error entry is returned to the
                // caller.
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                // This comes after the specific catches so they take precedence, and any other
                // failure becomes a 500 with no details.
                return InternalServerError();
            }
        }

        [ResponseType(typeof(TimezoneDetail))]
        [Route("{id}")]
        [HttpPut]
        public async Task<IHttpActionResult> UpdateTimezone(int id, [FromBody]TimezoneDetail timezone)
        {
            try
            {
                // The route id and the body id must agree. The check runs before the service is
                // called, so a mismatch changes nothing.
                if (timezone.Id != id)
                {
                    return BadRequest("These IDs do not match! Please update again with the same IDs.");
                }
                TimezoneDetail updatedTimezone = await _timezonesService.UpdateAsync(id, timezone);
                return Ok(updatedTimezone);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
            catch (DataServiceDataValidationException ex)
            {
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        [Route("{id}")]
        [HttpDelete]
        public async Task<IHttpActionResult> DeleteTimezone(int id)
        {
            try
            {
                await _timezonesService.RemoveAsync(id);
                // A successful removal answers 204 with no body.
                return StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
            catch (DataServiceDataValidationException ex)
            {
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        public TimezonesController()
        {
        }

        public TimezonesController(ITimezonesServiceLocal timezonesService)
        {
            // This is the service every action depends on.
            this._timezonesService = timezonesService;
        }

    }
}
