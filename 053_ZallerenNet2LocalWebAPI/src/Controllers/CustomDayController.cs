/*
 * Exposes custom days and custom day types over HTTP under api/v1/customDays, with each action
 * passing its route id or request body to the injected ICustomDayServiceLocal and turning the
 * outcome into a status code. Reads answer 200 with the service result, creates answer 201 with a
 * Location header built from a named GET route, and renames and deletes answer 204 with no body. A
 * DataServiceDataValidationException becomes 400 carrying only the first message of its first
 * validation entry. Most actions turn other exceptions into 500, and the by-type delete also turns
 * a not-found exception into 404. The controller keeps no state besides the service, so its
 * actions need no particular call order.
 */
using Zalleren.APIData.Net2.Net2Server;
using Zalleren.Net2.LocalWebApi.Auth;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData;
using Zalleren.APIData.Net2;

namespace Zalleren.Net2.LocalWebApi.Controllers
{
    /// <summary>
    /// The authorize attribute sits on the class, so it applies to every action below, and each
    /// route template is appended to the prefix.
    /// </summary>
    [LocalWebApiAuthorize]
    [RoutePrefix("api/v1/customDays")]
    public class CustomDayController : ApiController
    {
        /// <summary>
        /// The single dependency every action delegates to; nothing else is stored between
        /// requests.
        /// </summary>
        private ICustomDayServiceLocal _customdayService { get; }

        public CustomDayController(ICustomDayServiceLocal _customDays)
        {
            _customdayService = _customDays;
        }


        /// <summary>
        /// Receives a list of all custom days on the system
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("")]
        public async Task<IHttpActionResult> GetAllCustomDays()
        {
            IHttpActionResult result;

            try
            {
                List<CustomDay> csData = await _customdayService.GetCustomDaysAsync();
                result = Ok(csData);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                // Only one message reaches the client: for errors like [("Name", ["Name is
                // required", "Name too long"])] the 400 body is "Name is required" and the rest
                // are dropped.
                result = BadRequest(valErrors[0].Value[0]);
            }
            return result;

        }


        /// <summary>
        /// Add a new custom day with properties as specified in the request
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("")]
        public async Task<IHttpActionResult> AddNewCustomDay([FromBody] CustomDay data)
        {
            IHttpActionResult result;

            try
            {
                CustomDay csData = await _customdayService.AddNewCustomDayAsync(data);

                HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, csData.Id);
                // The route name must match the Name on GetCustomDayByID's Route attribute, or the
                // link cannot be built; a new day with Id 12 yields an absolute URL ending in
                // api/v1/customDays/12.
                String newCustomDayUrl = Url.Link("GetCustomDayByID",
                    new { Id = csData.Id });

                response.Headers.Location = new Uri(newCustomDayUrl);

                // Created sets that URL as the Location header and returns the full saved custom
                // day as the 201 body, not just its Id.
                result = Created(newCustomDayUrl, csData);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                result = BadRequest(valErrors[0].Value[0]);
            }
            return result;
        }


        /// <summary>
        /// Returns a custom day with the (CustomDay.Id) passed
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("{Id}", Name = "GetCustomDayByID")]
        [ResponseType(typeof(CustomDay))]
        public async Task<IHttpActionResult> GetCustomDayByID(int Id)
        {
            IHttpActionResult result;

            try
            {
                CustomDay csDay = await _customdayService.GetCustomDayByIdAsync(Id);
                result = Ok(csDay);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                // Same translation as in the other actions: the first message of the first
                // validation entry becomes the 400 body.
                result = BadRequest(valErrors[0].Value[0]);
            }
            catch (Exception)
            {
                // Any other failure becomes a bare 500, so exception details are not sent to the
                // caller.
                result = InternalServerError();
            }
            return result;
        }


        /// <summary>
        /// Renames a custom day with the ID specified in (CustomDayId)
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPut]
        [Route("{Id}")]
        [ResponseType(typeof(CustomDay))]
        public async Task<IHttpActionResult> RenameCustomDay(int Id, [FromBody] CustomDayRename data)
        {
            IHttpActionResult result;

            try
            {
                // Only the Name from the body is forwarded; the day to rename comes solely from
                // the route Id.
                await _customdayService.RenameCustomDayAsync(Id, data.Name);
                // On success the response is 204 with no body, so callers must re-read the day to
                // see the new name.
                result = StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                result = BadRequest(valErrors[0].Value[0]);
            }
            catch
            {
                result = InternalServerError();
            }
            return result;
        }


        /// <summary>
        /// Delete a custom day with the ID specified in (CustomDayId) along with all exceptions
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [HttpDelete]
        [Route("{Id}")]
        public async Task<IHttpActionResult> DeleteCustomDay(int Id)
        {
            IHttpActionResult result;
            try
            {
                // This call is synchronous, so the 204 is chosen only after it returns without
                // throwing, and any exception it raises lands in the catches below.
                _customdayService.DeleteCustomDay(Id);
                result = StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                result = BadRequest(valErrors[0].Value[0]);
            }
            catch
            {
                result = InternalServerError();
            }

            return result;
        }


        /// <summary>
        /// Delete a custom days with the type specified in (typeId) along with all exceptions
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpDelete]
        [Route("type/{typeId}")]
        public async Task<IHttpActionResult> DeleteCustomDayByType(int typeId)
        {
            IHttpActionResult result;
            try
            {
                // Removes by type id rather than by custom day id; the route's "type/" segment
                // keeps it apart from the {Id} delete.
                _customdayService.DeleteCustomDayByTypeId(typeId);
                result = StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataNotFoundException)
            {
                // In this action a not-found exception maps to 404; there is no validation catch,
                // so a validation exception falls through to the 500 below.
                result = NotFound();
            }
            catch
            {
                result = InternalServerError();
            }

            return result;
        }


        /// <summary>
        /// Receives a list of all custom day types on the system
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("types")]
        public async Task<IHttpActionResult> GetAllCustomDayTypes()
        {
            IHttpActionResult result;

            try
            {
                // Types have their own fixed "types" segment; Web API matches the literal "types"
                // route ahead of a parameter route like {Id}.
                List<CustomDayType> cstType = await _customdayService.GetAllDayTypesAsync();
                result = Ok(cstType);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                result = BadRequest(valErrors[0].Value[0]);
            }
            catch
            {
                result = InternalServerError();
            }
            return result;

        }
        /// <summary>
        /// Returns a custom day type with the (id) passed
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("types/{id}", Name = "GetCustomDayTypeById")]
        [ResponseType(typeof(CustomDayType))]
        public async Task<IHttpActionResult> GetCustomDayTypeById(int id)
        {
            IHttpActionResult result;

            try
            {
                // Looks the type up by the route id alone; a validation exception gives 400 and
                // anything else 500.
                CustomDayType csDayType = await _customdayService.GetCustomDayTypeByIdAsync(id);
                result = Ok(csDayType);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                result = BadRequest(valErrors[0].Value[0]);
            }
            catch
            {
                result = InternalServerError();
            }
            return result;
        }


        /// <summary>
        /// Add a new custom day type with properties as specified in the request
        /// </summary>
        /// <param name="customDayType"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("types")]
        [ResponseType(typeof(CustomDayType))]
        public async Task<IHttpActionResult> AddNewCustomDayType([FromBody] CustomDayType customDayType)
        {

            IHttpActionResult result;
            try
            {
                // Only Name is taken from the posted type, so any Id in the body is ignored and
                // the service assigns the new one.
                CustomDayType csT = await _customdayService.AddNewCustomDayTypeAsync(customDayType.Name);

                HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, csT.Id);
                // The anonymous member Id fills the {id} placeholder of the "GetCustomDayTypeById"
                // route, so that route name must stay in step with the GET action above.
                String newSpecialUrl = Url.Link("GetCustomDayTypeById",
                    new { Id = csT.Id });

                response.Headers.Location = new Uri(newSpecialUrl);

                // Responds 201 with the created type as body and its lookup URL as Location.
                result = Created(newSpecialUrl, csT);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                result = BadRequest(valErrors[0].Value[0]);
            }
            catch (Exception)
            {
                result = InternalServerError();
            }
            return result;
        }


        /// <summary>
        /// Renames a custom day type with the ID specified in (Id)
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="customDayType"></param>
        /// <returns></returns>
        [HttpPut]
        [Route("types/{Id}")]
        public async Task<IHttpActionResult> RenameCustomDayType(int Id, [FromBody] CustomDayType customDayType)
        {
            IHttpActionResult result;

            try
            {
                // An Id in the body takes precedence over the route: PUT types/5 with body Id 7
                // renames type 7, while a body with a null Id renames type 5.
                await _customdayService.RenameCustomDayTypeAsync(customDayType.Id ?? Id, customDayType.Name);
                result = StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                result = BadRequest(valErrors[0].Value[0]);
            }
            catch (Exception)
            {
                result = InternalServerError();
            }
            return result;
        }


        /// <summary>
        /// Delete a custom day type with the ID specified in (id)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete]
        [Route("types/{id}")]
        public async Task<IHttpActionResult> DeleteCustomDayType(int id)
        {
            IHttpActionResult result;
            try
            {
                // Like the custom day delete, this runs synchronously and reports 204 once it
                // returns; a validation exception becomes 400 and any other exception 500.
                _customdayService.DeleteCustomDayType(id);
                result = StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataValidationException ex)
            {
                KeyValuePair<string, string[]>[] valErrors = ex.ValidationErrors.ToArray();

                result = BadRequest(valErrors[0].Value[0]);
            }
            catch (Exception)
            {
                result = InternalServerError();
            }

            return result;
        }
    }
}
