/*
 * Update endpoints of the users controller: each action passes the route ids and request body to
 * _net2UserService and turns the outcome into an HTTP result. Success gives 204 No Content, except
 * the user update, which returns the user with access permissions. A not-found exception from the
 * service becomes 404, and a validation exception becomes 400. Two actions first check that the
 * body's id matches the route id.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.LocalWebApi.Auth;

namespace Zalleren.Net2.LocalWebAPI.Controllers
{
    public partial class UsersController : ApiController
    {
        [Route(Zalleren.Net2.LocalWebApi.Constants.Routes.Users.GetDepartments)]
        public async Task<IHttpActionResult> UpdateDepartment(int userId, [FromBody] Department department)
        {
            try
            {
                await _net2UserService.UpdateUserDepartmentsAsync(userId, department);
                return StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
            catch (DataServiceDataValidationException ve)
            {
                // Only the first message of the first validation entry is sent to the client; any
                // further errors are dropped.
                return BadRequest(ve.ValidationErrors.ToArray()[0].Value[0]);
            }
        }

        [Route(Zalleren.Net2.LocalWebApi.Constants.Routes.Users.UserWithId)]
        public async Task<IHttpActionResult> UpdateUserAsync(int id, [FromBody] User user)
        {
            try
            {
                // The body's id must equal the route id, so a request cannot update a user other
                // than the one its URL names.
                if (user.Id.Equals(null) || user.Id != id)
                {
                    return BadRequest(ApiStrings.Validation_UserIdMismatch);
                }

                // After the check above, user.Id equals id, so either value identifies the same
                // record.
                await _net2UserService.UpdateAsync(user.Id, user);
                // The user is read back after the update so the response shows the stored state;
                // .Result waits on that read synchronously.
                return Ok(_net2UserService.GetUsersWithAccessPermissions(id).Result);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
            catch (DataServiceDataValidationException ve)
            {
                return BadRequest(ve.ValidationErrors.ToArray()[0].Value[0]);
            }
        }

        [Route(Zalleren.Net2.LocalWebApi.Constants.Routes.Users.GetDoorAccess)]
        public async Task<IHttpActionResult> UpdateDoorAccessPermissions(int userId,
            [FromBody] DoorAccessPermissionSet item
        )
        {
            try
            {
                await _net2UserService.UpdateUserDoorAccessPermissions(userId, item);
                return StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
            catch (DataServiceDataValidationException ve)
            {
                return BadRequest(ve.ValidationErrors.ToArray()[0].Value[0]);
            }
        }

        [Route(Zalleren.Net2.LocalWebApi.Constants.Routes.Users.UserWithToken)]
        public async Task<IHttpActionResult> PutUserToken(int userId, int tokenId, [FromBody] UserToken item)
        {
            try
            {
                // The token id in the body must match the tokenId from the route before any update
                // is attempted.
                if (!item.Id.Equals(tokenId))
                {
                    return BadRequest(ApiStrings.Validation_IdMismatch);
                }

                await _net2UserService.UpdateUserTokenAsync(userId, item);
                return StatusCode(HttpStatusCode.NoContent);
            }
            catch (DataServiceDataValidationException ve)
            {
                return BadRequest(ve.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }
    }
}
