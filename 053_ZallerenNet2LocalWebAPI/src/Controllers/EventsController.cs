using Zalleren.APIData.Net2.Services;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.Net2.LocalWebApi.Auth;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using System.Net.Http.Headers;

using Zalleren.Net2.LocalWebApi.Models;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;

namespace Zalleren.Net2.LocalWebApi.Controllers
{
    [RoutePrefix("api/v1/events")]
    [LocalWebApiAuthorize]
    public class EventsController : ApiController
    {

        private IEventsServiceLocal _eventsService { get; }


        public EventsController()
        {
        }

        public EventsController(IEventsServiceLocal eventsService)
        {
            _eventsService = eventsService;
        }

        /// <summary>
        /// Gets the latest unknown event tokens recorded by Net2.
        /// <para>
        ///     Requires you to be logged in.
        /// </para>
        /// </summary>
        /// <param name="max">Optional - The max amount of unknown tokens to return.</param>
        /// <returns>
        /// 200 - An event object on success.
        /// <para/>
        /// 500 - Internal server error if the resource didn't exist.
        /// </returns>
        [HttpGet]
        [Route("latestunknowntokens")]
        [ResponseType(typeof(Event[]))]
        public async Task<IHttpActionResult> GetLatestUnknownTokens(int? max = null)
        {
            var data = await _eventsService.GetLatestUnknownTokenAccessEventsAsync(max ?? 50);
            return Ok(data);
        }

        /// <summary>
        /// Records a new system event in Net2.
        /// </summary>
        /// <param name="newEvent"></param>
        /// <returns>
        /// 201 - Created.
        /// <para/>
        /// 500 - Internal server error if an unknown error occurred.
        /// </returns>
        [HttpPost]
        [Route("")]
        public async Task<IHttpActionResult> AddEventRecord([FromBody] EventDetail newEvent)
        {
            try
            {
                await _eventsService.AddNewSystemEvent(newEvent.UserId, newEvent.SystemEventID, newEvent.SystemEventSubTypeID, newEvent.EventDetails);
                return StatusCode(HttpStatusCode.Created);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Gets all event types recorded by Net2.
        /// </summary>
        /// <returns>
        /// 200 - All event types.
        /// <para/>
        /// 500 - Internal server error if an unknown error occurred.
        /// </returns>
        [HttpGet]
        [Route("eventTypes")]
        public async Task<IHttpActionResult> GetSystemEventTypes()
        {
            try
            {
                var data = await _eventsService.GetSystemEventTypesAsync();
                return Ok(data);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Gets all event sub types recorded by Net2.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("eventSubTypes")]
        public async Task<IHttpActionResult> SystemEventSubTypes()
        {
            var data = await _eventsService.GetSystemEventSubTypesAsync();
            return Ok(data);
        }

        [HttpGet]
        [Route("")]
        [ResponseType(typeof(EventLocal[]))]
        public async Task<IHttpActionResult> GetEvents(int rowCount = 1000, string where = "", string orderBy = "")
        {
            try
            {
                var result = await _eventsService.GetFullEventsWhereLocalAsync(rowCount, where, orderBy);
                return Ok(result);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Gets unacknowledged alarms.
        /// Optionally you can get a specific alarm by providing an <paramref name="eventId"/> or the alarms for a given address by providing an <paramref name="address"/>.
        /// <para>Requires authentication.</para>
        /// </summary>
        /// <param name="eventId">Optional. If provided the alarm that corresponds is returned.</param>
        /// <param name="address">Optional. If provided the alarms for this controller are returned.</param>
        /// <returns>
        /// 200 - Either all unacknowledged alarms or, if requested, the alarm or alarms asked for.
        /// <para/>
        /// 400 - Bad request if invalid arguments were supplied.
        /// <para/>
        /// 404 - Not found if the requested alarm doesn't exist.
        /// </returns>
        [HttpGet]
        [Route("alarms/acknowledge")]
        [ResponseType(typeof(EventLocal[]))]
        public async Task<IHttpActionResult> GetUnacknowledgedAlarms(int maxRows = 100, int? eventId = null, int? address = null)
        {
            if (eventId != null && address != null)
            {
                return BadRequest("You must specify either an id or an address (or both)");
            }

            if (eventId != null)
            {
                try
                {
                    var result = await _eventsService.GetUnacknowledgedAlarm((int)eventId);
                    return Ok(result);
                }
                catch (DataServiceDataNotFoundException)
                {
                    return NotFound();
                }
            }
            else if (address != null)
            {
                var result = await _eventsService.GetUnacknowledgedAlarms(maxRows, (int)address);
                return Ok(result);
            }
            else
            {
                var result = await _eventsService.GetUnacknowledgedAlarms(maxRows);
                return Ok(result);
            }
        }

        [HttpPost]
        [Route("alarms/acknowledge")]
        public async Task<IHttpActionResult> AcknowledgeAlarms(int? eventId = null, int? address = null)
        {
            if (eventId != null && address != null)
            {
                return BadRequest("You must specify either an id or an address (or both)");
            }

            try
            {
                if (eventId != null)
                {
                    await _eventsService.AcknowledgeAlarm((int)eventId);
                    return StatusCode(HttpStatusCode.OK);
                }
                else if (address != null)
                {
                    await _eventsService.AcknowledgeAlarms((int)address);
                    return StatusCode(HttpStatusCode.OK);
                }
                else
                {
                    await _eventsService.AcknowledgeAllAlarms();
                    return StatusCode(HttpStatusCode.OK);
                }
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }
    }
}
