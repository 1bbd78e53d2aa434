using Zalleren.Net2.LocalWebApi.Auth;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;

namespace Zalleren.Net2.LocalWebApi.Controllers.Version1
{
    /// <summary>
    /// Every route here sits under this prefix and needs the LocalWebApiAuthorize check.
    /// </summary>
    [RoutePrefix("api/v1/temporaryAccess")]
    [LocalWebApiAuthorize]
    public class TemporaryAccessController : ApiController
    {
        /// <summary>
        /// This is set only by the injecting constructor and is read by every action.
        /// </summary>
        private ITempAccessServiceLocal _tempAccessService;

        /// <summary>
        /// Web API controller for temporary access actions
        /// </summary>
        /// <param name="tempAccessService">The temporary access service to pass</param>
        public TemporaryAccessController(ITempAccessServiceLocal tempAccessService)
        {
            _tempAccessService = tempAccessService;
        }

        /// <summary>
        /// With this parameterless constructor _tempAccessService stays null. Each action then
        /// throws NullReferenceException, which the general catch turns into a 500.
        /// </summary>
        public TemporaryAccessController()
        {
        }

        /// <summary>
        /// Web API method to revoke all temporary access
        /// </summary>
        /// <returns>An IHttpActionResult - 200 ok or 500 any errors</returns>
        [Route("")]
        [HttpDelete]
        public async Task<IHttpActionResult> RevokeAllTemporaryAccess()
        {
            // Every action uses the same catch order. The validation exception must be caught
            // before Exception, or it would be answered as 500 instead of 400.
            try
            {
                // This revokes every temporary assignment at once, and the route takes no
                // parameters. The call is synchronous even though the action is async, so the
                // request thread blocks until it returns.
                _tempAccessService.RevokeAllTemporaryAccessAssignments();
                return StatusCode(System.Net.HttpStatusCode.OK);
            }
            catch (Zalleren.APIData.DataServiceDataValidationException ex)
            {
                // ex.ValidationErrors is enumerated into an array, and only the first error's
                // first message is returned as the 400 body. With no errors, or an empty message
                // list for that entry, the indexing throws out of this catch block.
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                // The exception detail is dropped, so clients get only a bare 500.
                return InternalServerError();
            }
        }

        /// <summary>
        /// Web API method to determine if a user has temporary access
        /// </summary>
        /// <param name="userID">The ID of the user to check the temporary access for</param>
        /// <returns>An IHttpActionResult - 200 ok resulting in a boolean result or 500 any errors</returns>
        [Route("users/{userID}")]
        [HttpGet]
        public async Task<IHttpActionResult> UserHasTemporaryAccess(int userID)
        {
            try
            {
                var results = _tempAccessService.UserHasTemporaryAccess(userID);

                // The route userID is echoed back with the result so a client can match the answer
                // to the request.
                return Ok(new { UserId = userID, TemporaryAccess = results});
            }
            catch (Zalleren.APIData.DataServiceDataValidationException ex)
            {
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Web API method to revoke all temporary access from a department
        /// </summary>
        /// <param name="departmentId">The ID of the department to remove temporary access from</param>
        /// <returns>An IHttpActionResult - 200 ok or 500 any errors</returns>
        [Route("departments/{departmentId}")]
        [HttpDelete]
        public async Task<IHttpActionResult> RevokeDepartmentTemporaryAccess(int departmentId)
        {
            try
            {
                _tempAccessService.RevokeDepartmentTemporaryAccess(departmentId);
                return StatusCode(System.Net.HttpStatusCode.OK);
            }
            catch (Zalleren.APIData.DataServiceDataValidationException ex)
            {
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Web API method to revoke all temporary access from a list of users
        /// </summary>
        /// <param name="userIds">The IDs of the users to remove temporary access from</param>
        /// <returns>An IHttpActionResult - 200 ok or 500 any errors</returns>
        [Route("users")]
        [HttpDelete]
        public async Task<IHttpActionResult> RevokeUserTemporaryAccess([FromBody] List<int> userIds)
        {
            try
            {
                // userIds comes straight from the body and may be null or empty, or hold
                // duplicates. It is passed on unchanged, so the service decides what those mean.
                _tempAccessService.RevokeUserTemporaryAccess(userIds);
                return StatusCode(System.Net.HttpStatusCode.OK);
            }
            catch (Zalleren.APIData.DataServiceDataValidationException ex)
            {
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Web API method to set the temporary access for a user
        /// </summary>
        /// <param name="userId">The user ID to set the temporary access for</param>
        /// <param name="data">The details of the temporary access</param>
        /// <returns>An IHttpActionResult - 200 ok or 500 any errors</returns>
        [Route("users/{userId}")]
        [HttpPost]
        public async Task<IHttpActionResult> SetUserTemporaryAccess(int userId, [FromBody]TempAccessDetail data)
        {
            try
            {
                // If the body is missing or cannot be bound, data is null, and this line throws
                // before the service is called. The general catch then answers 500, not 400.
                var results = _tempAccessService.SetUserTemporaryAccess(userId, data.AccessLevelId, data.ExpiryDateTime);
                return Ok(new { Results = results });

            }
            catch (Zalleren.APIData.DataServiceDataValidationException ex)
            {
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }

        /// <summary>
        /// Web API method to set the temporary access for a department
        /// </summary>
        /// <param name="departmentId">The department ID to set the temporary access for</param>
        /// <param name="data">The details of the temporary access</param>
        /// <returns>An IHttpActionResult - 200 ok or 500 any errors</returns>
        [Route("departments/{departmentId}")]
        [HttpPost]
        public async Task<IHttpActionResult> SetDepartmentTemporaryAccess(int departmentId, [FromBody] TempAccessDetail data)
        {
            try
            {
                // A null data throws here, like in SetUserTemporaryAccess, so a missing body gives
                // 500.
                var results = _tempAccessService.SetDepartmentTemporaryAccess(departmentId, data.AccessLevelId, data.ExpiryDateTime);
                // DepartmentId is echoed back for the same reason, while the user grant returns
                // only Results.
                return Ok(new { DepartmentId = departmentId, Results = results });

            }
            catch (Zalleren.APIData.DataServiceDataValidationException ex)
            {
                return BadRequest(ex.ValidationErrors.ToArray()[0].Value[0]);
            }
            catch (Exception)
            {
                return InternalServerError();
            }
        }
    }
}
