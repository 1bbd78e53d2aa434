/*
 * ASP.NET Web API controller behind LocalWebApiAuthorize that exposes doors and door groups over
 * HTTP. Read requests go to the injected door and door-group services, while the open-time change
 * goes to the local door service. Routes marked with a leading "~/" ignore the "api/v1/doors"
 * prefix and sit under "api/v1/doorgroups". A service's not-found exception becomes a 404, and a
 * validation exception on the open-time change becomes a 400.
 */
using Zalleren.Net2.LocalWebApi.Auth;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using System.Linq;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Services;
namespace Zalleren.Net2.LocalWebApi.Controllers
{
    [LocalWebApiAuthorize]
    [RoutePrefix("api/v1/doors")]
    public class DoorsController : ApiController
    {
        public IDoorsServiceLocal _doorServiceLocal { get; }
        private IDoorsService _doorsService { get; }

        private IDoorGroupsService _doorGroupsService { get; }

        /// <summary>
        /// Leaves all three services unset; every action reads one of them.
        /// </summary>
        public DoorsController() { }

        /// <summary>
        /// Each action reads exactly one of these three services.
        /// </summary>
        public DoorsController(IDoorsService doorsService, IDoorGroupsService doorGroupsService, IDoorsServiceLocal doorsServiceLocal)
        {
            _doorsService = doorsService;
            _doorGroupsService = doorGroupsService;
            _doorServiceLocal = doorsServiceLocal;
        }


        [HttpGet]
        [Route("")]
        [ResponseType(typeof(Door[]))]
        public async Task<IHttpActionResult> GetAllDoors()
        {
            IEnumerable<Door> doors = await _doorsService.GetAllAsync();

            return Ok(doors);
        }

        [HttpPost]
        [Route("setDoorOpenTime")]
        [ResponseType(typeof(Door[]))]
        public async Task<IHttpActionResult> SetDoorOpenTime([FromBody]SetDoorTimeDetail data)
        {
            try
            {
                // The three body fields go to the local service unchanged; exceptions other than
                // validation failures propagate to the framework.
                await _doorServiceLocal.SetDoorOpenTimeAsync(data.doorId, data.doorOpenTime, data.safeLimitOverride);
                return Ok();
            }
            catch (DataServiceDataValidationException ex)
            {
                // Returns only the first message of the first validation entry; any further errors
                // are dropped from the 400 response.
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
        }

        [HttpGet]
        [Route("{id}", Name = "GetDoorById")]
        [ResponseType(typeof(Door))]
        public async Task<IHttpActionResult> GetDoorById(int id)
        {
            try
            {
                Door door = await _doorsService.GetByIdAsync(id);

                return Ok(door);
            }
            catch (DataServiceDataNotFoundException )
            {
                // A missing door becomes 404 with no body.
                return NotFound();
            }
        }

        [HttpGet]
        [Route("~/api/v1/doorgroups/{doorGroupId}/doors")]
        [ResponseType(typeof(Door[]))]
        public async Task<IHttpActionResult> GetDoorsInDoorGroup(int doorGroupId)
        {
            try
            {
                // An unknown group id surfaces from the service as a not-found exception, mapped
                // to 404 below.
                IEnumerable<Door> doors = await _doorsService.GetDoorsInDoorGroupAsync(doorGroupId);

                return Ok(doors);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        [HttpGet]
        [Route("~/api/v1/doorgroups/root/doors")]
        [ResponseType(typeof(Door[]))]
        public async Task<IHttpActionResult> GetDoorsInNoDoorGroup()
        {
            IEnumerable<Door> doors = await _doorsService.GetDoorsInNoDoorGroupAsync();

            return Ok(doors);
        }

        [HttpGet]
        [Route("~/api/v1/doorgroups")]
        [ResponseType(typeof(DoorGroup[]))]
        public async Task<IHttpActionResult> GetAllDoorGroups()
        {
            IEnumerable<DoorGroup> doorGroups = await _doorGroupsService.GetAllAsync();

            return Ok(doorGroups);
        }

        [HttpGet]
        [Route("~/api/v1/doorgroups/{id}", Name = "GetDoorGroupById")]
        [ResponseType(typeof(DoorGroup))]
        public async Task<IHttpActionResult> GetDoorGroupById(int id)
        {
            try
            {
                DoorGroup doorGroup = await _doorGroupsService.GetByIdAsync(id);

                return Ok(doorGroup);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        [HttpGet]
        [Route("status")]
        public async Task<IHttpActionResult> GetDoorStatues()
        {
            var doors = await _doorsService.GetAllDoorsWithStatus();

            return Ok(doors);
        }
    }
}
