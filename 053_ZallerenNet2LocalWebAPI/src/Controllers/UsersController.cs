using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;

using Zalleren.Net2.LocalWebApi.Auth;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;

namespace Zalleren.Net2.LocalWebAPI.Controllers
{
    /// <summary>
    /// Every action below uses this prefix and this authorisation filter, unless its route starts
    /// with "~".
    /// </summary>
    [RoutePrefix("api/v1/users")]
    [LocalWebApiAuthorize]
    public partial class UsersController : ApiController
    {

        /// <summary>
        /// Service layer for fetching user data
        /// </summary>
        private Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces.IUsersServiceLocal _net2UserService { get; }

        /// <summary>
        /// Service layer for fetching department data
        /// </summary>
        private Zalleren.APIData.Net2.Services.IDepartmentsService _departmentsService { get; }

        /// <summary>
        /// Service layer for fetching custom field data
        /// </summary>
        private Zalleren.APIData.Net2.Services.ICustomFieldsService _customFieldsService { get; }


        /// <summary>
        /// Service layer for updating custom field data
        /// </summary>
        private Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces.ICustomFieldsServiceLocal _customFieldsServiceLocal { get; }

        /// <summary>
        /// Constructor for the controller
        /// </summary>
        public UsersController()
        {

        }

        /// <summary>
        /// Constructor for the controller
        /// </summary>
        public UsersController(
            Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces.IUsersServiceLocal net2UserService,
            Zalleren.APIData.Net2.Services.IDepartmentsService departmentsService,
            Zalleren.APIData.Net2.Services.ICustomFieldsService customFieldsService,
            Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces.ICustomFieldsServiceLocal customFieldsServiceLocal
        )
        {
            // Unity supplies these services through this constructor. If the parameterless
            // constructor is used instead, every field stays null and any action fails with a
            // NullReferenceException.
            _net2UserService = net2UserService;
            _departmentsService = departmentsService;
            _customFieldsService = customFieldsService;
            _customFieldsServiceLocal = customFieldsServiceLocal;
        }

        /// <summary>
        /// Gets all custom field names
        /// </summary>
        [HttpGet]
        [Route("customfieldnames")]
        [ResponseType(typeof(CustomFieldName[]))]
        public async Task<IHttpActionResult> GetCustomFieldNames()
        {
            CustomFieldName[] customFieldNames = (await _customFieldsService.GetAllAsync()).ToArray();

            return Ok(customFieldNames);
        }

        /// <summary>
        /// Gets custom field name by id
        /// </summary>
        [HttpGet]
        [Route("customfieldnames/{id}", Name = "GetCustomFieldNameById")]
        [ResponseType(typeof(CustomFieldName))]
        public async Task<IHttpActionResult> GetCustomFieldNameById(int id)
        {
            // An unknown id throws DataServiceDataNotFoundException, which the exception filter
            // answers with 404.
            CustomFieldName customFieldName = await _customFieldsService.GetByIdAsync(id);

            return Ok(customFieldName);
        }

        /// <summary>
        /// Sets a custom field name and displaying state
        /// </summary>
        /// <param name="id">The custom field id</param>
        /// <param name="data">The new name and whether it is shown on the photo</param>
        [HttpPut]
        [Route("customfieldnames/{id}")]
        [ResponseType(typeof(CustomFieldName))]
        public async Task<IHttpActionResult> SetFieldName(int id, [FromBody] CustomFieldName data)
        {
            // Only Name and ShowOnPhoto are taken from the body (the service stores the name only).
            // The field to change is chosen by the route id, not by anything in the body.
            var customFieldName = await _customFieldsServiceLocal.SetCustomFieldName(
                id,
                data.Name,
                data.ShowOnPhoto
            );

            return Ok(customFieldName);
        }

        /// <summary>
        /// Gets the users in a department
        /// </summary>
        [HttpGet]
        [Route("~/api/v1/departments/{departmentId:int}/users")]
        [ResponseType(typeof(User[]))]
        public async Task<IHttpActionResult> GetUsersInDepartment(int departmentId)
        {

            // The "~" in this route skips the "api/v1/users" prefix, so this action sits under the
            // departments path. The ":int" constraint keeps "root" from matching here, and "root"
            // is served by GetUsersInNoDepartment instead.
            User[] usersInDepartment = await _net2UserService.GetUsersInDepartment(departmentId);

            return Ok(usersInDepartment);
        }

        /// <summary>
        /// Gets the users that are in no department
        /// </summary>
        [HttpGet]
        [Route("~/api/v1/departments/root/users")]
        [ResponseType(typeof(User[]))]
        public async Task<IHttpActionResult> GetUsersInNoDepartment()
        {
            // The literal "root" segment stands for users who belong to no department. Renaming it
            // would change the public route.
            User[] usersInDepartment = await _net2UserService.GetUsersInNoDepartment();

            return Ok(usersInDepartment);
        }

        /// <summary>
        /// Updates a user
        /// </summary>
        [HttpPut]
        [Route("{id:int}")]
        [ResponseType(typeof(User))]
        public async Task<IHttpActionResult> UpdateUser(int id, [FromBody] User user)
        {
            User updatedUser = await _net2UserService.UpdateUsers(id, user);

            return Ok(updatedUser);
        }


        /// <summary>
        /// Creates a new user
        /// </summary>
        [HttpPost]
        [Route("")]
        [ResponseType(typeof(User))]
        public async Task<IHttpActionResult> CreateUser([FromBody] User user)
        {
            User newUser = await _net2UserService.PostUser(user);

            return Ok(newUser);
        }


        /// <summary>
        /// Updates a user's department
        /// </summary>
        [HttpPut]
        [Route("{userId}/departments", Name = "UpdateUserDepartments")]
        public async Task<IHttpActionResult> UpdateUserDepartments(int userId, [FromBody] Department department)
        {
            await _net2UserService.UpdateUserDepartmentsAsync(userId, department);

            return Ok();
        }


        /// <summary>
        /// Deletes a user's department
        /// </summary>
        [HttpDelete]
        [Route("{userId}/departments", Name = "DeleteUserDepartment")]
        public async Task<IHttpActionResult> DeleteUserDepartment(int userId)
        {
            // Only the user id is passed here, so this action takes no department in the body.
            await _net2UserService.DeleteUserDepartmentAsync(userId);

            return Ok();
        }
    }
}
