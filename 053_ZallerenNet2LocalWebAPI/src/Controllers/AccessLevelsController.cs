/*
 * Exposes access levels and active areas over HTTP under api/v1/accesslevels, and every action
 * delegates to the injected IAccessLevelsServiceLocal. Service exceptions are turned into status
 * codes: DataServiceDataNotFoundException becomes 404, and DataServiceDataValidationException
 * becomes 400 carrying one validation message. The create, delete and update actions turn any
 * other exception into 500. The create action builds its Location header from the named route
 * GetAccessLevelById.
 */
using Zalleren.Net2.LocalWebApi.Models;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Zalleren.Auth.Net2;
using Zalleren.APIData.Net2;
using Zalleren.Net2.LocalWebApi.Auth;
using Zalleren.APIData;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;

namespace Zalleren.Net2.LocalWebApi.Controllers
{
	[RoutePrefix("api/v1/accesslevels")]
	[LocalWebApiAuthorize]
    public class AccessLevelsController : ApiController
    {
        /// <summary>
        /// Set only by the constructor that takes a service. Every action calls through it.
        /// </summary>
        private IAccessLevelsServiceLocal _accessLevelsService;

        public AccessLevelsController() {}
        public AccessLevelsController(IAccessLevelsServiceLocal accessLevelsService)
        {
            _accessLevelsService = accessLevelsService;
        }

		[HttpGet]
		[Route("")]
		[ResponseType(typeof(AccessLevel[]))]
		public async Task<IHttpActionResult> GetAccessLevels()
		{
			var response = await _accessLevelsService.GetAllAsync();
			return Ok(response);
		}

		[HttpGet]
		[Route("{id}", Name = "GetAccessLevelById")]
		[ResponseType(typeof(AccessLevel))]
		public async Task<IHttpActionResult> GetAccessLevelById(int id)
		{
			try
			{
				var response = await _accessLevelsService.GetByIdAsync(id);
				return Ok(response);
			}
			catch (DataServiceDataNotFoundException)
			{
				return NotFound();
			}
		}

		[HttpGet]
		[Route("areas")]
		[ResponseType(typeof(ActiveArea[]))]
		public async Task<IHttpActionResult> GetActiveAreas()
		{
			var response = await _accessLevelsService.GetActiveAreasAsync();
			return Ok(response);
		}

		[HttpGet]
		[Route("{id}/detail", Name = "GetAccessLevelDetail")]
		[ResponseType(typeof(AccessLevelDetail))]
		public async Task<IHttpActionResult> GetAccessLevelDetail(int id)
		{
			try
			{
				var response = await _accessLevelsService.GetAccessLevelDetailAsync(id);
				return Ok(response);
			}
			catch (DataServiceDataNotFoundException)
			{
				return NotFound();
			}
		}

		[HttpPost]
		[Route("")]
		[ResponseType(typeof(AccessLevelDetail))]
		public async Task<IHttpActionResult> AddNewAccessLevel([FromBody] AccessLevelDetail accessLevelDetail)
		{
			IHttpActionResult actionResult;
			try
			{
				var result = await _accessLevelsService.AddNewAccessLevelAsync(accessLevelDetail);

				// Builds an absolute URL from the named route. For example, a new Id of 7 gives a
				// link ending in api/v1/accesslevels/7. Created then returns 201 with that
				// location and the full result as the body.
				var location = Url.Link("GetAccessLevelById", new { Id = result.Id });
				var response = Request.CreateResponse(HttpStatusCode.Created, result.Id);
				response.Headers.Location = new Uri(location);
				actionResult = Created(location, result);
			}
			catch (DataServiceDataValidationException ex)
			{
				// Only the first message of the first validation error entry becomes the 400 body,
				// and any further errors are not returned.
				var value = ex.ValidationErrors.ToArray()[0].Value[0];
				actionResult = BadRequest(value);
			}
			catch (Exception) //Any other exception should give us a server error
			{
				actionResult = InternalServerError();
			}
			return actionResult;
		}

		[HttpDelete]
		[Route("{id}")]
		public async Task<IHttpActionResult> DeleteAccessLevel(int id)
		{
			IHttpActionResult actionResult;
			try
			{
				await _accessLevelsService.RemoveAsync(id);
				// Success returns 204 with no body.
				actionResult = StatusCode(HttpStatusCode.NoContent);
			}
			catch (DataServiceDataNotFoundException)
			{
				actionResult = NotFound();
			}
			catch (DataServiceDataValidationException ex)
			{
				var value = ex.ValidationErrors.ToArray()[0].Value[0];
				actionResult = BadRequest(value);
			}
			catch (Exception) //Any other exception should give us a server error
			{
				actionResult = InternalServerError();
			}
			return actionResult;
		}

		[HttpPut]
		[Route("{id}")]
		[ResponseType(typeof(AccessLevelDetail))]
		public async Task<IHttpActionResult> UpdateAccessLevel(int id, [FromBody] AccessLevelDetail accessLevelDetail)
		{
			IHttpActionResult actionResult;
			try
			{
				// The body id must equal the route id. For example, a PUT to api/v1/accesslevels/5
				// with a body Id of 6 returns 400 without calling the service.
				if (accessLevelDetail.Id.Equals(id))
				{
					await _accessLevelsService.UpdateAsync(accessLevelDetail);
					// Re-reads the detail after the update so the response shows the stored
					// values. A not-found from either service call ends in 404.
					actionResult = Ok(await _accessLevelsService.GetAccessLevelDetailAsync(id));
				}
				else
				{
					actionResult = BadRequest("The access level id does not match anything in the database");
				}
			}
			catch (DataServiceDataNotFoundException)
			{
				actionResult = NotFound();
			}
			catch (DataServiceDataValidationException ex)
			{
				var value = ex.ValidationErrors.ToArray()[0].Value[0];
				actionResult = BadRequest(value);
			}
			catch (Exception) //Any other exception should give us a server error
			{
				actionResult = InternalServerError();
			}

			return actionResult;
		}
    }
}
