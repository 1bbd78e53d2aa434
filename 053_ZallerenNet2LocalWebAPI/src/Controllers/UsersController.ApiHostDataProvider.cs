/*
 * Exposes department, door-permission, user image and user token operations as HTTP endpoints.
 * Each action passes its route and body values to the object returned by
 * ApiHostDataProvider.Instance(), awaits it and wraps the result in Json, Ok, NotFound or
 * BadRequest. Routes beginning with "~" bypass the class prefix, so department endpoints sit under
 * api/v1/departments while the rest sit under api/v1/users. The controller keeps no state of its
 * own, and every action fetches the provider again.
 */
using Zalleren.Net2.LocalWebApi.Auth;
using Zalleren.Net2.LocalWebAPI.Providers;
using System.Threading.Tasks;
using Zalleren.APIData.Net2;
using System.Web.Http;
using System.Web.Http.Description;
using System.Collections.Generic;

namespace Zalleren.Net2.LocalWebAPI.Controllers
{
    [RoutePrefix("api/v1/users"), LocalWebApiAuthorize]
    public partial class UsersController : ApiController
    {
        /// <summary>
        /// Json writes JSON whatever the client's Accept header asks for, unlike the Ok results
        /// used elsewhere, which go through content negotiation.
        /// </summary>
        [Route("~/api/v1/departments"), HttpGet]
        [ResponseType(typeof(Department[]))]
        public async Task<IHttpActionResult> GetAllDepartments()
        {
            var items = await ApiHostDataProvider.Instance().GetAllDepartments();

            return Json(items);
        }

        [Route("~/api/v1/departments/{id}", Name = "GetDepartmentById"), HttpGet]
        [ResponseType(typeof(Department))]
        public async Task<IHttpActionResult> GetDepartmentById(int id)
        {
            var item = await ApiHostDataProvider.Instance().GetDepartment(id);

            // A null from the provider is taken to mean no department has that id, so the client
            // gets 404 instead of an empty 200.
            if (item == null)
            {
                return NotFound();
            }

            return Json(item);
        }

        [Route("~/api/v1/departments"), HttpPost]
        [ResponseType(typeof(Department))]
        public async Task<IHttpActionResult> AddDepartment([FromBody] Department item)
        {
            // The 200 response body is the value AddDepartment returns, which is held as
            // departmentId, not the posted item.
            var departmentId = await ApiHostDataProvider.Instance().AddDepartment(item);

            return Ok(departmentId);
        }

        [Route("~/api/v1/departments/{id}"), HttpDelete]
        public async Task<IHttpActionResult> DeleteDepartment(int id)
        {
            // The removal's outcome is not inspected. Ok is returned once the awaited call
            // completes without throwing.
            await ApiHostDataProvider.Instance().RemoveDepartment(id);

            return Ok();
        }

        [Route("~/api/v1/departments/{id}"), HttpPut]
        public async Task<IHttpActionResult> UpdateDepartment(int id, [FromBody] Department item)
        {
            // Both the route id and the body are handed on, so the provider receives the id even
            // if the body carries its own.
            await ApiHostDataProvider.Instance().UpdateDepartment(id, item);

            return Ok();
        }

        [Route("{userId}/departments", Name = "GetUsersDepartments"), HttpGet]
        [ResponseType(typeof(Department))]
        public async Task<IHttpActionResult> GetUsersDepartments(int userId)
        {
            // No null or empty check here, so a user with no departments still gets 200, unlike
            // the single-department lookup.
            List<Department> departments = await ApiHostDataProvider.Instance().GetDepartmentsAssignedToUser(userId);

            return Ok(departments);
        }

        [Route("{userId}/doorpermissionset"), HttpPut]
        public async Task<IHttpActionResult> UpdateUserDoorAccessPermissions(int userId, [FromBody] DoorAccessPermissionSet item)
        {
            await ApiHostDataProvider.Instance().SetUserAccessPermissions(userId, item);

            return Ok();
        }

        [Route("{userId}/doorpermissionset"), HttpGet]
        [ResponseType(typeof(DoorAccessPermissionSet))]
        public async Task<IHttpActionResult> GetUserDoorAccessPermissions(int userId)
        {
            DoorAccessPermissionSet item = await ApiHostDataProvider.Instance().GetUserAccessPermissions(userId);

            return Ok(item);
        }

        [Route("isUserPermittedThroughDoor"), HttpGet]
        public async Task<IHttpActionResult> IsUserPermittedThroughDoor([FromBody] IsUserPermittedThroughDoorDetail data)
        {
            // This GET takes its search data from the request body, so a client must send a body
            // with a GET; without one, data is null and the request is answered with 400.
            if (data == null)
            {
                return BadRequest("Request body with search data is required.");
            }

            // The three body fields are passed separately, and the provider's answer is returned
            // as a 200 body whatever its value.
            var result = await ApiHostDataProvider.Instance().IsUserPermittedThroughDoor(data.TypeOfFinder, data.KeyDataToSearchFor, data.DoorIsEntry);
            return Ok(result);
        }

        /// <summary>
        /// The int constraint stops a non-numeric userId from matching this GET, while the PUT and
        /// DELETE image routes below have no constraint.
        /// </summary>
        [Route("{userId:int}/image", Name = "GetUserImage"), HttpGet]
        public async Task<IHttpActionResult> GetUserImage(int userId)
        {
            var imageData = await ApiHostDataProvider.Instance().GetUserImage(userId);

            return Ok(imageData);
        }

        [Route("{userId}/image"), HttpPut]
        public async Task<IHttpActionResult> SetUserImage(int userId, [FromBody] ImageData imageData)
        {
            await ApiHostDataProvider.Instance().SetUserImage(userId, imageData);

            return Ok();
        }

        [Route("{userId}/image"), HttpDelete]
        public async Task<IHttpActionResult> DeleteUserImage(int userId)
        {
            // Deletion stores a fresh, empty ImageData through the same setter the PUT uses,
            // instead of calling a separate remove operation.
            await ApiHostDataProvider.Instance().SetUserImage(userId, new ImageData());

            return Ok();
        }

        [Route("{userId}/tokens", Name = "GetUserTokens"), HttpGet]
        [ResponseType(typeof(UserToken[]))]
        public async Task<IHttpActionResult> GetUserTokens(int userId)
        {
            var items = await ApiHostDataProvider.Instance().GetTokensForUser(userId);

            return Json(items);
        }

        [Route("{userId}/tokens/{tokenId}", Name = "GetUserTokenByTokenId"), HttpGet]
        [ResponseType(typeof(UserToken))]
        public async Task<IHttpActionResult> GetUserTokenByTokenId(int userId, int tokenId)
        {
            var token = await ApiHostDataProvider.Instance().GetTokenDetailsForTokenId(userId, tokenId);

            // As with departments, a null result is answered with 404.
            if (token == null)
            {
                return NotFound();
            }

            return Ok(token);
        }
    }
}
