/*
 * Serves the users HTTP endpoints for listing users and departments and for deleting users,
 * department links, images and tokens. Each delete action awaits a call on _net2UserService and
 * answers 204 No Content on success. A DataServiceDataNotFoundException becomes 404 Not Found, and
 * any other exception propagates.
 */
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.LocalWebApi.Auth;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace Zalleren.Net2.LocalWebAPI.Controllers
{
	[LocalWebApiAuthorize]
	public partial class UsersController : ApiController
	{
		[Route("")]
		public async Task<IHttpActionResult> GetUsersAsync()
		{
			return Ok(await _net2UserService.GetAllAsync());
		}

		[Route("{id}")]
		[HttpDelete]
		public async Task<IHttpActionResult> DeleteUserAsync(int id, bool purge = false)
		{
			try
			{
#pragma warning disable CA1508 // Avoid dead conditional code
				// purge is optional and defaults to false, so a plain DELETE calls RemoveAsync,
				// while purge=true in the query string calls PurgeAsync.
				if (purge)
				{
					await _net2UserService.PurgeAsync(id);
				}
				else
				{
					await _net2UserService.RemoveAsync(id);
				}
#pragma warning restore CA1508 // Avoid dead conditional code
				return StatusCode(HttpStatusCode.NoContent);
			}
			catch (DataServiceDataNotFoundException)
			{
				// Only the not-found exception is mapped here.
				return NotFound();
			}
		}

		[Route("{userId}/department")]
		[HttpDelete]
		public async Task<IHttpActionResult> DeleteUserDepartmentAsync(int userId)
		{
			try
			{
				await _net2UserService.DeleteUserDepartmentAsync(userId);
				return StatusCode(HttpStatusCode.NoContent);
			}
			catch (DataServiceDataNotFoundException)
			{
				return NotFound();
			}
		}

		[Route("{userId}/image")]
		[HttpDelete]
		public async Task<IHttpActionResult> DeleteUserImageAsync(int userId)
		{
			try
			{
				await _net2UserService.DeleteUserImageAsync(userId);
				return StatusCode(HttpStatusCode.NoContent);
			}
			catch (DataServiceDataNotFoundException)
			{
				return NotFound();
			}
		}

		[Route("{userId}/token/{tokenId}")]
		[HttpDelete]
		public async Task<IHttpActionResult> DeleteUserTokenAsync(int userId, int tokenId)
		{
			try
			{
				await _net2UserService.DeleteUserTokenAsync(userId, tokenId);
				return StatusCode(HttpStatusCode.NoContent);
			}
			catch (DataServiceDataNotFoundException)
			{
				return NotFound();
			}
		}

		/// <summary>
		/// This shares the route with GetUsersAsync, and the HTTP verb picks the action. By Web API
		/// defaults the int[] userIds binds from the request body and purge from the query string.
		/// </summary>
		[Route("")]
		[HttpDelete]
		public async Task<IHttpActionResult> DeleteMultipleUsersAsync(int[] userIds, bool purge = false)
		{
			try
			{
#pragma warning disable CA1508 // Avoid dead conditional code
				if (purge)
				{
					await _net2UserService.PurgeMultipleAsync(userIds);
				}
				else
				{
					await _net2UserService.RemoveMultipleAsync(userIds);
				}
#pragma warning restore CA1508 // Avoid dead conditional code
				return StatusCode(HttpStatusCode.NoContent);
			}
			catch (DataServiceDataNotFoundException)
			{
				// A single not-found exception turns the whole batch into 404, and this action
				// does not undo work done before the throw.
				return NotFound();
			}
		}

		[Route("departments")]
		public async Task<IHttpActionResult> GetDepartmentsAsync()
		{
			// Departments come from _departmentsService rather than the user service.
			return Ok(await _departmentsService.GetAllAsync());
		}
	}
}
