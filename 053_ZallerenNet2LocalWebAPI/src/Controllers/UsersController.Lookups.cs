using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.LocalWebApi.Auth;

namespace Zalleren.Net2.LocalWebAPI.Controllers
{
    [LocalWebApiAuthorize]
    public partial class UsersController : ApiController
    {
        ///<summary>
        ///Finds a user by their id. 
        ///</summary>
        ///<remarks>
        ///This endpoint is used to retrieve a user based on their unique identifier (userId).
        ///When successful, it returns the user object with HTTP status code 200 OK.
        ///If the user is not found and the 'x-Net2-ErrorStatusCodes' header is not enabled, the status code will be 200 with an empty object as the response body.
        ///If the user is not found, and the 'x-Net2-ErrorStatusCodes' header is present in the request and enabled a 404 error code is returned.
        ///If any other error occurs, it returns the appropriate error code depending on the error generated.
        ///</remarks>
        /// <param name="id">Specifies the unique identifier (userId) of the user to be retrieved.</param>
        /// <response code="200">User retrieved.</response>
        /// <response code="202">The request has been successfully accepted and is currently being processed.</response>
        /// <response code="400">The request is invalid or cannot be processed by the server.</response>
        /// <response code="401">The request requires user authentication.</response>
        /// <response code="403">The server understood the request, but is refusing to fulfill it, often due to permission or access issues.</response>
        /// <response code="404">The requested resource could not be found.</response>
        /// <response code="409">There was a conflict with the current state of the resource.</response>
        /// <response code="500">An internal server error occurred while processing the request.</response>
        /// <response code="501">The server does not support the functionality required to fulfill the request.</response>
        /// <response code="503">The server is temporarily unable to fulfill the request due to external factors.</response>
        [Route("{id:int}")]
        [ResponseType(typeof(User))]
        public async Task<IHttpActionResult> Get(int id)
        {
            try
            {
                // The returned user includes their access permissions. The service signals a
                // missing id by throwing DataServiceDataNotFoundException, not by returning null.
                var user = await _net2UserService.GetUsersWithAccessPermissions(id);
                return Ok(user);
            }
            catch (DataServiceDataNotFoundException)
            {
                // NotFound produces an empty 404 body. Whether a client sees 404 or 200 depends on
                // the x-Net2-ErrorStatusCodes handling described in the remarks, which takes place
                // outside this method.
                return NotFound();
            }
            catch (Exception)
            {
                // Every other failure collapses to a bare 500 with no exception detail, so callers
                // never see internal error messages from this endpoint.
                return InternalServerError();
            }
        }

        ///<summary>
        ///Finds department by ID
        ///</summary>
        ///<remarks>
        ///This endpoint is used to retrieve department information based on its unique identifier (departmentId).
        ///When successful, it returns the department object with HTTP status code 200 OK.
        ///If the department information is not found, and the 'x-Net2-ErrorStatusCodes' header is not enabled, the status code will be 200 with an empty object as the response body.
        ///If the department information is not found, and the 'x-Net2-ErrorStatusCodes' header is present in the request and enabled a 404 error code is returned.
        ///If any other error occurs, it returns the appropriate error code depending on the error generated.
        ///</remarks>
        /// <param name="id">Specifies the unique identifier (departmentId) of the department to be retrieved.</param>
        /// <response code="200">Department retrieved.</response>
        /// <response code="202">The request has been successfully accepted and is currently being processed.</response>
        /// <response code="400">The request is invalid or cannot be processed by the server.</response>
        /// <response code="401">The request requires user authentication.</response>
        /// <response code="403">The server understood the request, but is refusing to fulfill it, often due to permission or access issues.</response>
        /// <response code="404">The requested resource could not be found.</response>
        /// <response code="409">There was a conflict with the current state of the resource.</response>
        /// <response code="500">An internal server error occurred while processing the request.</response>
        /// <response code="501">The server does not support the functionality required to fulfill the request.</response>
        /// <response code="503">The server is temporarily unable to fulfill the request due to external factors.</response>
        [Route("department/{id:int}")]
        [ResponseType(typeof(Department))]
        public async Task<IHttpActionResult> GetDepartments(int id)
        {
            try
            {
                // The service reports an unknown department id by throwing
                // DataServiceDataNotFoundException. Other exceptions are not caught and propagate
                // to the pipeline.
                var department = await _departmentsService.GetByIdAsync(id);
                return Ok(department);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        ///<summary>Finds all custom fields.</summary>
        ///<remarks>
        ///This endpoint is used to retrieve information about all custom fields available in the system.
        ///When successful, it returns a list of custom fields with HTTP status code 200 OK.
        ///Each custom field in the list contains all the relevant information like the fieldId.
        ///If no custom fields are found, it returns an empty list.
        ///If any other error occurs, it returns the appropriate error code depending on the error generated.
        ///</remarks>
        /// <response code="200">Custom fields retrieved.</response>
        /// <response code="202">The request has been successfully accepted and is currently being processed.</response>
        /// <response code="400">The request is invalid or cannot be processed by the server.</response>
        /// <response code="401">The request requires user authentication.</response>
        /// <response code="403">The server understood the request, but is refusing to fulfill it, often due to permission or access issues.</response>
        /// <response code="404">The requested resource could not be found.</response>
        /// <response code="409">There was a conflict with the current state of the resource.</response>
        /// <response code="500">An internal server error occurred while processing the request.</response>
        /// <response code="501">The server does not support the functionality required to fulfill the request.</response>
        /// <response code="503">The server is temporarily unable to fulfill the request due to external factors.</response>
        [Route("custom-fields")]
        [ResponseType(typeof(IEnumerable<CustomFieldName>))]
        public async Task<IHttpActionResult> GetCustomFields()
        {
            try
            {
                // No id is involved, so there is no not-found case. An empty set of custom fields
                // comes back as an empty list with 200.
                var customFields = await _customFieldsService.GetAllAsync();
                return Ok(customFields);
            }
            catch (Exception)
            {
                // Any failure in loading the list becomes a bare 500.
                return InternalServerError();
            }
        }

        ///<summary>Finds a custom field by field id.</summary>
        ///<remarks>
        ///This endpoint is used to retrieve information about a custom field based on its unique identifier (id).
        ///When successful, it returns the custom field with HTTP status code 200 OK.
        ///If the custom field is not found and the 'x-Net2-ErrorStatusCodes' header is not enabled, the status code will be 200 with an empty object as the response body.
        ///If the custom field is not found and the 'x-Net2-ErrorStatusCodes' header is present in the request and enabled a 404 error code is returned.
        ///If any other error occurs, it returns the appropriate error code depending on the error generated.
        ///</remarks>
        /// <param name="id">Specifies the unique identifier (fieldId) of the custom field to be retrieved.</param>
        /// <response code="200">Custom field retrieved.</response>
        /// <response code="202">The request has been successfully accepted and is currently being processed.</response>
        /// <response code="400">The request is invalid or cannot be processed by the server.</response>
        /// <response code="401">The request requires user authentication.</response>
        /// <response code="403">The server understood the request, but is refusing to fulfill it, often due to permission or access issues.</response>
        /// <response code="404">The requested resource could not be found.</response>
        /// <response code="409">There was a conflict with the current state of the resource.</response>
        /// <response code="500">An internal server error occurred while processing the request.</response>
        /// <response code="501">The server does not support the functionality required to fulfill the request.</response>
        /// <response code="503">The server is temporarily unable to fulfill the request due to external factors.</response>
        [Route("custom-fields/{id:int}")]
        [ResponseType(typeof(CustomFieldName))]
        public async Task<IHttpActionResult> GetCustomFieldById(int id)
        {
            try
            {
                // An unknown field id throws DataServiceDataNotFoundException and is answered with
                // 404 below.
                var customField = await _customFieldsService.GetByIdAsync(id);
                return Ok(customField);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        ///<summary>Finds the door access rights for a user by ID.</summary>
        ///<remarks>
        ///This endpoint is used to retrieve door access rights for a user based on their unique identifier (userId).
        ///When successful, it returns the user's door access rights with HTTP status code 200 OK.
        ///If the user information is not found and the 'x-Net2-ErrorStatusCodes' header is not enabled, the status code will be 200 with an empty object as the response body.
        ///If the user information is not found, and the 'x-Net2-ErrorStatusCodes' header is present in the request and enabled a 404 error code is returned.
        ///If any other error occurs, it returns the appropriate error code depending on the error generated.
        ///</remarks>
        /// <param name="userId">Specifies the unique identifier (userId) of the user to be retrieved.</param>
        /// <response code="200">Door access rights retrieved.</response>
        /// <response code="202">The request has been successfully accepted and is currently being processed.</response>
        /// <response code="400">The request is invalid or cannot be processed by the server.</response>
        /// <response code="401">The request requires user authentication.</response>
        /// <response code="403">The server understood the request, but is refusing to fulfill it, often due to permission or access issues.</response>
        /// <response code="404">The requested resource could not be found.</response>
        /// <response code="409">There was a conflict with the current state of the resource.</response>
        /// <response code="500">An internal server error occurred while processing the request.</response>
        /// <response code="501">The server does not support the functionality required to fulfill the request.</response>
        /// <response code="503">The server is temporarily unable to fulfill the request due to external factors.</response>
        [Route("{userId:int}/door-permissions")]
        [ResponseType(typeof(DoorAccessPermissionSet))]
        public async Task<IHttpActionResult> GetDoorAccessPermissions(int userId)
        {
            try
            {
                // The permissions are looked up by user id. A missing user throws
                // DataServiceDataNotFoundException rather than returning an empty set.
                var permissions = await _net2UserService.GetDoorAccessPermissionsByUser(userId);
                return Ok(permissions);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        ///<summary>Finds the user image by ID.</summary>
        ///<remarks>
        ///This endpoint is used to retrieve the user's image based on their unique identifier (userId).
        ///When successful, it returns the user's image as image/bmp content type with HTTP status code 200 OK.
        ///If the user's image is not found and the 'x-Net2-ErrorStatusCodes' header is not enabled, the status code will be 200 with no content.
        ///If the user's image is not found, and the 'x-Net2-ErrorStatusCodes' header is present in the request and enabled a 404 error code is returned.
        ///If the user's image hasn't changed since the ETag provided in the request a 304 Not Modified response will be returned.
        ///If any other error occurs, it returns the appropriate error code depending on the error generated.
        ///</remarks>
        /// <param name="userId">Specifies the unique identifier (userId) of the user's image to be retrieved.</param>
        /// <response code="200">User's image retrieved.</response>
        /// <response code="202">The request has been successfully accepted and is currently being processed.</response>
        /// <response code="304">The server has determined that the user's image has not changed and the ETag provided matches the stored user's image.</response>
        /// <response code="400">The request is invalid or cannot be processed by the server.</response>
        /// <response code="401">The request requires user authentication.</response>
        /// <response code="403">The server understood the request, but is refusing to fulfill it, often due to permission or access issues.</response>
        /// <response code="404">The requested resource could not be found.</response>
        /// <response code="409">There was a conflict with the current state of the resource.</response>
        /// <response code="500">An internal server error occurred while processing the request.</response>
        /// <response code="501">The server does not support the functionality required to fulfill the request.</response>
        /// <response code="503">The server is temporarily unable to fulfill the request due to external factors.</response>
        [Route("{userId:int}/image")]
        [ResponseType(typeof(byte[]))]
        public async Task<IHttpActionResult> GetUserImage(int userId)
        {
            try
            {
                // An empty string stands for "no cached copy" when the request carries no
                // If-None-Match header. The service therefore always receives a non-null tag in
                // that case.
                string currentETag = string.Empty;
                // Only the first If-None-Match value is used. A client sending several tags in
                // separate header entries is matched against the first one alone. A single header
                // entry holding a comma-separated list reaches the service as one string.
                if (Request.Headers.TryGetValues("If-None-Match", out var eTags))
                {
                    // FirstOrDefault yields null if the header is present with no values. That
                    // null, rather than the empty default, is then passed to the service.
                    currentETag = eTags.FirstOrDefault();
                }

                // The lookup and the change check happen in one call. A missing user or image
                // surfaces as DataServiceDataNotFoundException and is answered by the catch below.
                var image = await _net2UserService.GetUserImageAsync(userId, currentETag);

                // The service compares the stored image against the tag passed in and reports the
                // result through HasChanged. When nothing has changed, the method returns 304 with
                // no body and no ETag header, so the client keeps its cached copy. It must return
                // before Value is read, because the image data is not needed on this path.
                if (!image.HasChanged)
                {
                    return StatusCode(HttpStatusCode.NotModified);
                }

                // The service returns the image as Base64 text. It is decoded to raw bytes so the
                // response body is the binary image, not a JSON string. Malformed Base64 throws
                // FormatException, which the catch below does not handle.
                var bytes = Convert.FromBase64String(image.Value.Base64Data);
                // A raw HttpResponseMessage is built here instead of Ok(...), because Ok would run
                // the bytes through the JSON formatter. It would also leave no place to set the
                // ETag and content type.
                var result = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(bytes),
                };

                // The service's ETag is wrapped in double quotes here because EntityTagHeaderValue
                // accepts only a quoted tag and throws on an unquoted one. A stored tag of abc123
                // goes out as "abc123". A client that echoes that header back in If-None-Match
                // sends the quoted form, so the service receives the tag with its quotes.
                result.Headers.ETag = new EntityTagHeaderValue($"\"{image.ETag}\"");
                // The content type is worked out from the decoded bytes, not from a fixed value:
                // the media type inside ImgContentType's data URI prefix ("data:image/png;base64,").
                // It is set on the content headers, where Content-Type belongs; ETag goes on the
                // response headers.
                result.Content.Headers.ContentType = new MediaTypeHeaderValue(ImgContentType(bytes).Substring("data:".Length).Split(';')[0]);

                // ResponseMessage sends the prepared message exactly as built, so the headers set
                // above reach the client unchanged.
                return ResponseMessage(result);
            }
            catch (DataServiceDataNotFoundException)
            {
                // A missing record maps to 404 here. Any other exception is left to propagate to
                // the Web API pipeline.
                return NotFound();
            }
        }

        ///<summary>Finds the user token by ID.</summary>
        ///<remarks>
        ///This endpoint is used to retrieve user token information based on its unique identifier (tokenId).
        ///When successful, it returns the user's token information with HTTP status code 200 OK.
        ///If the user information is not found and the 'x-Net2-ErrorStatusCodes' header is not enabled, the status code will be 200 with an empty object as the response body.
        ///If the user information is not found, and the 'x-Net2-ErrorStatusCodes' header is present in the request and enabled a 404 error code is returned.
        ///If any other error occurs, it returns the appropriate error code depending on the error generated.
        ///</remarks>
        /// <param name="userId">Specifies the unique identifier (userId) of the user to be retrieved.</param>
        /// <param name="tokenId">Specifies the unique identifier (token id) of the token to be retrieved.</param>
        /// <response code="200">User's token information retrieved.</response>
        /// <response code="202">The request has been successfully accepted and is currently being processed.</response>
        /// <response code="400">The request is invalid or cannot be processed by the server.</response>
        /// <response code="401">The request requires user authentication.</response>
        /// <response code="403">The server understood the request, but is refusing to fulfill it, often due to permission or access issues.</response>
        /// <response code="404">The requested resource could not be found.</response>
        /// <response code="409">There was a conflict with the current state of the resource.</response>
        /// <response code="500">An internal server error occurred while processing the request.</response>
        /// <response code="501">The server does not support the functionality required to fulfill the request.</response>
        /// <response code="503">The server is temporarily unable to fulfill the request due to external factors.</response>
        [Route("{userId:int}/tokens/{tokenId:int}", Name = "UserGetUserToken")]
        [ResponseType(typeof(UserToken))]
        public async Task<IHttpActionResult> GetTokenByUserIdAndTokenId(int userId, int tokenId)
        {
            try
            {
                // Both ids are passed to the service, so a token id that exists but belongs to
                // another user is subject to the service's own lookup rules. Whatever it reports
                // as not found becomes 404.
                var userToken = await _net2UserService.GetUserTokenByTokenIdAsync(userId, tokenId);

                return Ok(userToken);
            }
            catch (DataServiceDataNotFoundException)
            {
                return NotFound();
            }
        }

        ///<summary>
        ///Finds the user tokens by user ID.
        ///</summary>
        ///<remarks>
        ///This endpoint is used to retrieve user token information based on their unique identifier (userId).
        ///When successful, it returns the user's token information with HTTP status code 200 OK.
        ///If the user information is not found and the 'x-Net2-ErrorStatusCodes' header is not enabled, the status code will be 200 with an empty object as the response body.
        ///If the user information is not found, and the 'x-Net2-ErrorStatusCodes' header is present in the request and enabled a 404 error code is returned.
        ///If any other error occurs, it returns the appropriate error code depending on the error generated.
        ///</remarks>
        /// <param name="userId">Specifies the unique identifier (userId) of the user to be retrieved.</param>
        /// <response code="200">User's token information retrieved.</response>
        /// <response code="202">The request has been successfully accepted and is currently being processed.</response>
        /// <response code="400">The request is invalid or cannot be processed by the server.</response>
        /// <response code="401">The request requires user authentication.</response>
        /// <response code="403">The server understood the request, but is refusing to fulfill it, often due to permission or access issues.</response>
        /// <response code="404">The requested resource could not be found.</response>
        /// <response code="409">There was a conflict with the current state of the resource.</response>
        /// <response code="500">An internal server error occurred while processing the request.</response>
        /// <response code="501">The server does not support the functionality required to fulfill the request.</response>
        /// <response code="503">The server is temporarily unable to fulfill the request due to external factors.</response>
        [Route("{userId:int}/tokens")]
        [ResponseType(typeof(IEnumerable<UserToken>))]
        public async Task<IHttpActionResult> GetTokensByUserId(int userId)
        {
            try
            {
                // A missing user throws DataServiceDataNotFoundException and becomes 404. A user
                // who exists but has no tokens is returned as whatever collection the service
                // produces, with 200.
                var tokens = await _net2UserService.GetUserTokensByUserIdAsync(userId);
                return Ok(tokens);
            }
            catch (DataServiceDataNotFoundException)
            {
                // Only the not-found exception is mapped here; other errors propagate to the Web
                // API pipeline.
                return NotFound();
            }
        }
    }
}
