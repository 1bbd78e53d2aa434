/*
 * Exposes per-user and per-department lookups, a door-permission check, custom field renaming and
 * user image upload as routed HTTP actions on the users controller. Each action passes its route
 * or body values to one of the controller's data services and turns the result into an HTTP
 * response. A DataServiceDataNotFoundException from a service becomes 404, and other failures are
 * handled differently in each action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.LocalWebApi.Auth;

namespace Zalleren.Net2.LocalWebAPI.Controllers
{
    [LocalWebApiAuthorize]
    public partial class UsersController : ApiController
    {
        

        /// <summary>
    /// Retrieve list of user login tokens
    /// </summary>
    [Route("{userId:int}/logintoken")]
    public async Task<IHttpActionResult> GetUserLoginTokensAsync(int userId)
    {
        try
        {
            // The service signals an unknown user by throwing, not by returning an empty list, so
            // the catch below is what yields 404.
            IEnumerable<Zalleren.APIData.Net2.UserToken> tokens = await _net2UserService.GetUserTokensAsync(userId);
            return Ok(tokens);
        }
        catch (DataServiceDataNotFoundException)
        {
            return NotFound();
        }
    }

            /// <summary>
        /// Retrieve list of user departments
        /// </summary>
        [Route("{userId:int}/departments")]
        public async Task<IHttpActionResult> GetUserDepartmentsAsync(int userId)
        {
            try
            {
                // A missing user raises DataServiceDataNotFoundException, which the catch turns
                // into 404 rather than an empty 200.
                IEnumerable<Zalleren.APIData.Net2.Department> departments = await _departmentsService.GetUsersDepartmentsAsync(userId);
                return Ok(departments);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
    }
        

        /// <summary>
    /// Retrieve list of users within a department
    /// </summary>
    [Route("{departmentId:int}/users")]
    public async Task<IHttpActionResult> GetUsersInDepartmentAsync(int departmentId)
    {
        try
        {
            // An unknown department id surfaces as DataServiceDataNotFoundException and becomes
            // 404.
            IEnumerable<Zalleren.APIData.Net2.User> users = await _net2UserService.GetUsersInDepartmentAsync(departmentId);
            return Ok(users);
        }
        catch (DataServiceDataNotFoundException)
        {
            return NotFound();
        }
}

    /// <summary>
    /// Retrieve list of users that do not belong to a department
    /// </summary>
    [Route("unassigned-to-department")]
    public async Task<IHttpActionResult> GetUsersInNoDepartmentAsync()
    {
        // Without a try block, any service exception propagates to the Web API pipeline instead of
        // being mapped to a status here.
        IEnumerable<Zalleren.APIData.Net2.User> users = await _net2UserService.GetUsersInNoDepartmentAsync();
        return Ok(users);
    }

            /// <summary>
        /// Check if a user is permitted to go through a door
        /// </summary>
        [Route("{data}/isUserPermittedThroughDoor")]
        public async Task<IHttpActionResult> IsUserPermittedThroughDoor(Zalleren.APIData.Net2.IsUserPermittedThroughDoorDetail data)
        {
            // The permission call is synchronous, so this async action finishes without awaiting
            // anything.
            try
            {
                // Get permissions
                var permitted = _net2UserService.IsUserPermittedThroughDoor(data.UserId, data.AcuAddress, data.AcuSubAddress, data.DateTime);

                // Return OK
                return Ok(new WrappedValue<bool>(permitted));
            }
            catch (Exception)
            {
                // Every exception type, including not-found, collapses to a bare 500 with no body
                // detail.
                return InternalServerError();
            }
        }

        /// <summary>
        /// Set User custom field header text copy
        /// </summary>
        [Route("customFields/{id:range(1, 25)}")]
        [HttpPut]
        public async Task<IHttpActionResult> UpdateCustomFieldName(int id, [FromBody] Zalleren.APIData.Net2.CustomFieldName data)
        {
            // The route constraint already limits the URL id to 1–25, so this checks only the
            // body's Id. A route id of 3 with a body Id of 7 passes and renames field 3.
            if (data.Id < 1 || data.Id > 25)
                return BadRequest("Invalid id");

            // A false return from the local service gives 400 with no message.
            if (!_customFieldsServiceLocal.SetFieldName(id, data.Name))
                return BadRequest();
            
            // Re-reading through the other custom fields service returns the stored state after
            // the rename, not just the submitted name.
            var newField = await _customFieldsService.GetByIdAsync(id);
            return Ok(newField);
        }

           

        /// <summary>
        /// Set user image
        /// </summary>
        [Route("{userId:int}/image")]
        [HttpPost]
        public async Task<IHttpActionResult> SetUserImageAsync(int userId, [FromBody]Zalleren.APIData.Net2.ImageData imageData)
        {
            try
            {
                await _net2UserService.SetUserImageAsync(userId, imageData);
                
                // Success is 204 with no body, and the Location header points back at this same
                // image URL.
                var response = Request.CreateResponse(System.Net.HttpStatusCode.NoContent);            
                response.Headers.Add("Location", Request.RequestUri.ToString());
                
                return ResponseMessage(response);            
            }
            catch (DataServiceDataNotFoundException)
            {
                // Only the not-found exception is mapped, so an unknown user gives 404 and other
                // errors propagate.
                return NotFound();
            }           
        }

        

    }
}
