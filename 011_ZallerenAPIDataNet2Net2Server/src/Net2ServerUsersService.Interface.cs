using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.Sql;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// The interface members whose only copies stood in Net2ServerUsersService.EntityContext.cs (left
    /// out: it is written against an entity context and another User model). They are built here on
    /// the SQL client like the rest of the class, from the other versions
    /// Net2ServerUsersService.DeleteAndGetAll.cs, .Queries.cs and .UpdateOverloads.cs where those
    /// hold the member.
    /// </summary>
    public partial class Net2ServerUsersService
    {
        /// <summary>A RAISERROR without a message number raises 50000 (as ModifyAsync in Net2ServerUsersService.DeleteAndModify.cs checks).</summary>
        const int NumberForStoredProcRaiseError = 50000;

        /// <inheritdoc />
        public Task<User> AddAsync(User item) => AddUser(item);

        /// <inheritdoc />
        public async Task UpdateAsync(int? id, User item)
        {
            var user = await GetByIdAsync(id);
            ValidatePinLength(item);
            if (item.DoorAccessPermissionSet != null && item.DoorAccessPermissionSet.AccessLevels.Count > 0)
            {
                await ValidateAccessLevelExists(item.DoorAccessPermissionSet.AccessLevels[0]);
            }

            var parameters = new Dictionary<string, object>
            {
                { BindingNames.Repeated.UserId, id.Value },
                { BindingNames.User.FirstName, item.FirstName ?? (object)DBNull.Value },
                { BindingNames.User.LastName, item.LastName ?? (object)DBNull.Value },
                { BindingNames.User.MiddleName, item.MiddleName ?? (object)DBNull.Value },
                { BindingNames.User.PIN, item.PIN ?? (object)DBNull.Value },
                { BindingNames.User.Telephone, item.Telephone ?? (object)DBNull.Value },
                { BindingNames.User.Extension, item.Extension ?? (object)DBNull.Value },
                { BindingNames.User.Fax, item.Fax ?? (object)DBNull.Value },
                { BindingNames.User.IsAntiPassbackUser, item.IsAntiPassbackUser ?? (object)DBNull.Value },
                { BindingNames.User.IsAlarmUser, item.IsAlarmUser },
                { BindingNames.User.IsLockdownExempt, item.IsLockdownExempt ?? (object)DBNull.Value }
            };
            parameters.AddPermissionParameters(item.DoorAccessPermissionSet);
            parameters.AddDateParameters(item);
            parameters.AddCustomFieldParameters(item.CustomFields);

            await _sqlClient.ExecuteNonQueryAsync(Users.UpdateUser, parameters, _abortToken);
            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value,
                SystemEventTypes.UserModify, SystemEventSubTypes.Modified, CreateUsername(user));

            // Controllers get new rights only when permissions were part of the update (as in ModifyAsync).
            if (item.DoorAccessPermissionSet != null)
            {
                _checkpointControl.UpdateUserAccessRights((uint)id.Value, true);
            }
        }

        /// <inheritdoc />
        public Task<UserToken> AddUserTokenAsync(int userId, UserToken token) => AddUserToken(userId, token);

        /// <inheritdoc />
        public async Task<IEnumerable<UserToken>> GetUserTokensAsync(int userId)
        {
            await GetByIdAsync(userId);
            return await _sqlClient.GetCollectionAsync<UserToken>(Users.UserTokensOfUser,
                new Dictionary<string, object> { { "@UserID", userId } }, _abortToken);
        }

        /// <inheritdoc />
        public async Task<UserToken> GetUserTokenByTokenIdAsync(int userId, int tokenId)
        {
            // As in Net2ServerUsersService.Queries.cs: a token of another user finds no row and is also not found.
            try
            {
                return await _sqlClient.GetSingleAsync<UserToken>(Users.UserTokenOfUserById,
                    new Dictionary<string, object> { { "@UserID", userId }, { "@TokenID", tokenId } }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        /// <inheritdoc />
        public async Task UpdateUserTokenAsync(int userId, UserToken token)
        {
            // As in Net2ServerUsersService.UpdateOverloads.cs: the stored token is compared with the request; the value cannot change.
            var userToken = await GetUserTokenByTokenIdAsync(userId, token.Id.Value);
            var user = await GetByIdAsync(userId);

            var errors = new Dictionary<string, string[]>();
            if (userToken.TokenType == UserTokenTypes.Unspecified || token.TokenType == UserTokenTypes.Unspecified)
                errors.Add(nameof(token.TokenType), new[] { "NOT_SET" });
            if (userToken.TokenValue != token.TokenValue)
                errors.Add(nameof(token.TokenValue), new[] { "IMMUTABLE" });
            if (errors.Count > 0)
                throw new DataServiceDataValidationException(errors);

            await _sqlClient.ExecuteNonQueryAsync(Users.UpdateUserToken, new Dictionary<string, object>
            {
                { "@UserID", userId },
                { "@TokenID", token.Id.Value },
                { "@IsLost", token.IsLost },
                { "@TokenType", (int)token.TokenType }
            }, _abortToken);

            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value,
                SystemEventTypes.UserModify, SystemEventSubTypes.Modified, CreateUsername(user));
        }

        /// <inheritdoc />
        public async Task DeleteUserTokenAsync(int userId, int tokenId)
        {
            // The token is looked up first so a token of another user is not deleted by id alone.
            await GetUserTokenByTokenIdAsync(userId, tokenId);
            var user = await GetByIdAsync(userId);
            await _sqlClient.ExecuteNonQueryAsync(Users.DeleteUserToken,
                new Dictionary<string, object> { { "@UserID", userId }, { "@TokenID", tokenId } }, _abortToken);
            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value,
                SystemEventTypes.UserModify, SystemEventSubTypes.Deleted, CreateUsername(user));
        }

        /// <inheritdoc />
        public async Task<DoorAccessPermissionSet> GetDoorAccessPermissionsByUser(int userId)
        {
            // As in Net2ServerUsersService.Queries.cs.
            await GetByIdAsync(userId);
            var parameters = new Dictionary<string, object> { { "@UserID", userId } };
            return new DoorAccessPermissionSet
            {
                AccessLevels = (await _sqlClient.GetCollectionAsync<int>(Users.UserAccessLevels, parameters, _abortToken)).ToList(),
                IndividualPermissions = (await _sqlClient.GetCollectionAsync<DoorAccessRight>(Users.UserIndividualPermissions, parameters, _abortToken)).ToList()
            };
        }

        /// <inheritdoc />
        public async Task UpdateUserDoorAccessPermissions(int userId, DoorAccessPermissionSet permissions)
        {
            // As UpdateAsync(int, DoorAccessPermissionSet) in Net2ServerUsersService.UpdateOverloads.cs.
            var user = await GetByIdAsync(userId);
            if (permissions.AccessLevels.Count > 0)
            {
                await ValidateAccessLevelExists(permissions.AccessLevels[0]);
            }

            var parameters = new Dictionary<string, object>
            {
                { "@UserID", userId },
                { "@DisableAPBChecks", user.IsAntiPassbackUser == false }
            };
            parameters.AddPermissionParameters(permissions);

            await _sqlClient.ExecuteNonQueryAsync(Users.UpdateUserDoorAccessPermissions, parameters, _abortToken);
            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value,
                SystemEventTypes.UserModify, SystemEventSubTypes.Modified, CreateUsername(user));
            _checkpointControl.UpdateUserAccessRights((uint)userId, true);
        }

        /// <inheritdoc />
        public async Task UpdateUserDepartmentsAsync(int userId, Department departments)
        {
            // As UpdateAsync(int, Department) in Net2ServerUsersService.UpdateOverloads.cs; the department check is CheckDepartment.
            var user = await GetByIdAsync(userId);
            await CheckDepartment(departments);
            await SetUserDepartment(userId, departments.Id ?? 0);
            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value,
                SystemEventTypes.UserModify, SystemEventSubTypes.Modified, CreateUsername(user));
        }

        /// <inheritdoc />
        public async Task DeleteUserDepartmentAsync(int userId)
        {
            // Department 1 means "no department" (Sql.Users.GetUsersInNoDepartment).
            var user = await GetByIdAsync(userId);
            await SetUserDepartment(userId, 1);
            await _eventWriter.AddNewSystemEvent(_currentPrincipal.GetUserId().Value,
                SystemEventTypes.UserModify, SystemEventSubTypes.Modified, CreateUsername(user));
        }

        Task SetUserDepartment(int userId, int departmentId)
        {
            return _sqlClient.ExecuteNonQueryAsync(Users.SetUserDepartment,
                new Dictionary<string, object> { { "@UserID", userId }, { "@DepartmentID", departmentId } }, _abortToken);
        }

        async Task ValidateAccessLevelExists(int accessLevelId)
        {
            // As in Net2ServerUsersService.UpdateOverloads.cs: an unknown access level is a validation error on its id.
            try
            {
                await _sqlClient.GetSingleAsync<AccessLevel>(AccessLevels.GetById,
                    new Dictionary<string, object> { { "@Id", accessLevelId } }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataValidationException(new Dictionary<string, string[]>
                {
                    { nameof(accessLevelId), new[] { string.Format("NOT_FOUND:{0}", accessLevelId) } }
                });
            }
        }

        void ValidatePinLength(User item)
        {
            // As in Net2ServerUsersService.EntityContext.cs: an empty PIN is accepted; any other must be exactly _pinLength characters.
            if (!string.IsNullOrEmpty(item.PIN) && item.PIN.Length != _pinLength)
                throw new DataServiceDataValidationException(new Dictionary<string, string[]>
                {
                    { "PIN", new[] { string.Format("The PIN should be {0} characters long.", _pinLength) } }
                });
        }
    }

    /// <summary>The user to delete does not exist or is already deleted.</summary>
    public class DataServiceEntityDoesNotExistException : DataServiceException
    {
        public DataServiceEntityDoesNotExistException(string message) : base(message)
        {
        }
    }

    /// <summary>Another operation on the entity is still in progress.</summary>
    public class DataServiceExistingOperationException : DataServiceException
    {
        public DataServiceExistingOperationException(string message) : base(message)
        {
        }
    }
}
