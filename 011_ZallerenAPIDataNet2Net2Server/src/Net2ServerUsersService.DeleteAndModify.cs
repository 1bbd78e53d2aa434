/*
 * Deletes single users or batches of users, stores a user's profile image, and updates a user's
 * details, all through SQL commands that share _abortToken. Delete, image save and update each
 * first confirm the user exists, and map KeyNotFoundException to DataServiceDataNotFoundException
 * where they catch it. After a single-user write succeeds, a system event is logged against the
 * current principal's id. Update checks PIN length and the first access level, then builds
 * parameters that send DBNull for missing values, and refreshes checkpoint access rights when
 * permissions were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Zalleren.APIData.Net2.Helpers;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Services;
using Zalleren.Comms;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.CommsServer.Interfaces;
using Zalleren.Net2.Core;

namespace Zalleren.APIData.Net2.Net2Server
{
	public partial class Net2ServerUsersService : IUsersServiceLocal
	{
		public async Task DeleteAsync(int? userId)
		{
			User user;
			try
			{
				// The user is loaded before deletion so its name is still there for the event once
				// the row is gone.
				user = await _sqlClient
					.GetSingleAsync<User>(
						Sql.Users.GetById,
						new Dictionary<string, object> {{"user_id", userId}},
						_abortToken)
					.ConfigureAwait(false);
			}
			catch (KeyNotFoundException)
			{
				throw new DataServiceDataNotFoundException();
			}

			await _sqlClient
				.ExecuteNonQueryAsync(
					Sql.Users.DeleteUser,
					new Dictionary<string, object> {{ "user_id", userId }},
					_abortToken)
				.ConfigureAwait(false);
		
			// The event is written only if the delete did not throw. GetUserId().Value throws if
			// the principal has no id.
			await _eventWriter
				.AddNewSystemEvent(
					_currentPrincipal.GetUserId().Value,
					SystemEventTypes.User,
					SystemEventSubTypes.Deleted,
					CreateUsername(user))
				.ConfigureAwait(false);
		}

		public async Task RemoveRangeAsync(int[] userIds)
		{
			// The ids go as one comma-separated parameter, so {3, 7, 12} becomes "3,7,12". Unlike
			// DeleteAsync, there is no existence check and no system event here.
			string parameters = string.Join(",", userIds);

			await _sqlClient
				.ExecuteNonQueryAsync(
					Sql.Users.DeleteUsersArray,
					new Dictionary<string, object>
					{
						{"@userIDs", parameters},
						{"@userIDFlag", 0},
						{"@operatorID", _currentPrincipal.GetUserId()}
					},
					_abortToken)
				.ConfigureAwait(false);
		}
		
		public async Task<ETagResult<ImageData>> SaveImageAsync(int userId, ImageData imageData)
		{
			try
			{
				var user = await GetByIdAsync(userId)
						.ConfigureAwait(false);

				// Invalid Base64 throws FormatException, which the catch below does not handle.
				var bytes = Convert.FromBase64String(imageData.Base64Data);

				string eTag;
				using (var sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider())
				{
					// The ETag comes from the image bytes, so identical images get the same tag.
					// BitConverter.ToString gives hyphen-separated uppercase hex pairs, such as
					// "0A-1B-…", which is 59 characters for the 20-byte SHA-1 hash.
					eTag = BitConverter.ToString(sha1.ComputeHash(bytes));
				}

				await _sqlClient
					.ExecuteNonQueryAsync(
						Sql.Users.SetUserImage,
						new Dictionary<string, object>
						{
							{"@user_id", userId},
							{"@ImageData", bytes},
							{"@ETag", eTag}
						},
						_abortToken)
					.ConfigureAwait(false);

				await _eventWriter
					.AddNewSystemEvent(
						_currentPrincipal.GetUserId().Value,
						SystemEventTypes.User,
						SystemEventSubTypes.Changed,
						CreateUsername(user))
					.ConfigureAwait(false);
			
				// Only the ETag is returned, not the image data.
				return new ETagResult<ImageData>
				{
					ETag = eTag
				};
			}
			catch (KeyNotFoundException)
			{
				throw new DataServiceDataNotFoundException();
			}
		}

		public async Task ModifyAsync(User item, int? id)
		{
			await GetByIdAsync(id)
				.ConfigureAwait(false);

			var errorDictionary = new Dictionary<string, string[]>();
			// The id is formatted straight into the query text. A zero count becomes a validation
			// error under "id" rather than a not-found error.
			var userCount = (int)(await _sqlClient
				.ExecuteScalarAsync(string.Format(Sql.Users.GetCountById, id), _abortToken)
				.ConfigureAwait(false));

			if (userCount == 0)
			{
				errorDictionary.Add("id", new[] { "User with ID 'id' not found." });
				throw new DataServiceDataValidationException(errorDictionary);
			}
			
			ValidatePinLength(item);

			// Only the first access level is checked for existence.
			var validateAccessLevel = item.DoorAccessPermissionSet != null
				&& item.DoorAccessPermissionSet.AccessLevels.Count > 0;

			if (validateAccessLevel)
			{
				await ValidateAccessLevelExists(item.DoorAccessPermissionSet.AccessLevels[0])
					.ConfigureAwait(false);
			}

			// @override is true when an access level is given or there are no individual
			// permissions. It is false when only individual permissions exist, and DBNull when no
			// permission set is supplied at all.
			var parameters = new Dictionary<string, object>
			{
				{"@user_id", item.Id},
				{"@first_name", item.FirstName ?? (object) DBNull.Value},
				{"@last_name", item.LastName ?? (object) DBNull.Value},
				{"@middle_name", item.MiddleName ?? (object) DBNull.Value},
				{"@user_pin", item.PIN ?? (object) DBNull.Value},
				{"@telephone", item.Telephone ?? (object) DBNull.Value},
				{"@telephone_ext", item.Extension ?? (object) DBNull.Value},
				{"@anti_passback", item.IsAntiPassbackUser ?? (object) DBNull.Value},
				{"@alarm", item.IsAlarmUser ?? (object) DBNull.Value},
				{"@lockdown_exempt", item.IsLockdownExempt ?? (object) DBNull.Value},
				{"@override", item.DoorAccessPermissionSet != null
					? validateAccessLevel || item.DoorAccessPermissionSet.IndividualPermissions.Count == 0 ? true : false
					: (object) DBNull.Value},
				{"@Fax", item.Fax ?? (object) DBNull.Value},
				{"@customFields", DBNull.Value},
				{"@profileImageETag", DBNull.Value}
			}.AddDateParameters(item)
				.AddCustomFieldParameters(item.CustomFields);
			
			parameters.AddPermissionParameters(item.DoorAccessPermissionSet);

			try
			{
				await _sqlClient
					.ExecuteNonQueryAsync(Sql.Users.UpdateUser, parameters, _abortToken)
					.ConfigureAwait(false);
				
				await _eventWriter
					.AddNewSystemEvent(
						_currentPrincipal.GetUserId().Value,
						SystemEventTypes.User,
						SystemEventSubTypes.Changed,
						CreateUsername(item))
					.ConfigureAwait(false);

				if (item.DoorAccessPermissionSet != null)
				{
					// Access rights are pushed only after the update and event succeed, and only
					// when permissions were part of the request.
					_checkpointControl.UpdateUserAccessRights((uint)item.Id.Value, true);
				}
			}
			catch (System.Data.SqlClient.SqlException e)
			{
				// If we've got an error about the user profile image then
				// rethrow it as a validation error so that it gets returned correctly
				if (e.Number == 50000 && e.Message.Contains("Profile Image big enough"))
				{
					throw new DataServiceDataValidationException(
						new Dictionary<string, string[]>
						{
							{ "profileImage", new []{ "Profile Image big enough" } }
						});
				}

				// Any other SQL error is rethrown unchanged, keeping its original stack trace.
				throw;
			}
		}
	}
}
