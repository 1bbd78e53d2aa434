/*
 * Adds users, reads user details, attaches access tokens to users and deletes users by running
 * named SQL commands through `_sqlClient`, always passing `_abortToken`. A successful create,
 * token add or delete is followed by a system event, attributed to the id from
 * `_currentPrincipal`, whose text is a name built by `CreateUsername`. Token adds and deletes load
 * the user before changing anything, so the event can still name a user who has just been deleted.
 * `SqlException`s raised by the stored procedures are turned into data-service validation,
 * not-found or in-progress exceptions; which one depends on the error number, state or message.
 */
using AutoMapper;
using Newtonsoft.Json;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Core;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.Sql;

namespace Zalleren.APIData.Net2.Net2Server
{
    public partial class Net2ServerUsersService : IUsersServiceLocal, IUsersService, IUserImageService, IUsersQueryService, IQueryDataService<User, int?>, IUserTokensService, IUserDoorAccessRightsService, IUserDepartmentsService, ICreateDataService<User, int?>, IDeleteUserService, IRemoveDataService<User, int?>, IUpdateDataService<User, int?>
    {
        /// <summary>
        /// A single shared value for 1 January 9999, available to all parts of this partial class.
        /// </summary>
        private static readonly DateTime DoesNotExpireUpdateDate = new DateTime(9999, 1, 1);

        /// <summary>
        /// Builds the name recorded in event logs. With both names present, the last name comes
        /// first and the first name follows directly, so LastName "Smith" and FirstName "Ann" give
        /// "SmithAnn". Otherwise it uses whichever name is non-empty, or returns an empty string.
        /// </summary>
        private static string CreateUsername(User user)
        {
            if (!string.IsNullOrEmpty(user.FirstName) && !string.IsNullOrEmpty(user.LastName))
            {
                return user.LastName + "" + user.FirstName;
            }

            if (!string.IsNullOrEmpty(user.FirstName))
            {
                return user.FirstName;
            }

            if (!string.IsNullOrEmpty(user.LastName))
            {
                return user.LastName;
            }

            return "";
        }

        #region User create functions
        public async Task<User> AddUser(User item)
        {
            // A missing activation date defaults to the server's local current time.
            if (item.ActivateDate == null)
            {
                item.ActivateDate = DateTime.Now;
            }

            // Validation runs before any parameters are built, so bad input fails without touching
            // the database. Only the access level at index 0 is checked for existence.
            ValidatePinLength(item);

            //Validate Access Permission Set IDs
            if (item.DoorAccessPermissionSet != null
                && item.DoorAccessPermissionSet.AccessLevels.Count > 0)
            {
                await ValidateAccessLevelExists(item.DoorAccessPermissionSet.AccessLevels[0]);
            }

            // SQL NULL must be sent as DBNull.Value, so each nullable field is mapped to it when
            // absent. Site prefix and site number are always NULL on create.
            var addDictionary = new Dictionary<string, object> {
                { BindingNames.User.FirstName, item.FirstName != null ? (object) item.FirstName : DBNull.Value },
                { BindingNames.User.LastName, item.LastName != null ? (object) item.LastName : DBNull.Value},
                { BindingNames.User.MiddleName, item.MiddleName != null ? (object) item.MiddleName : DBNull.Value},
                { BindingNames.User.PIN, item.PIN != null ? (object) item.PIN : DBNull.Value},
                { BindingNames.User.Telephone, item.Telephone != null ? (object) item.Telephone : DBNull.Value},
                { BindingNames.User.Extension, item.Extension != null ? (object) item.Extension : DBNull.Value},
                { BindingNames.User.IsAntiPassbackUser, item.IsAntiPassbackUser ?? (object) DBNull.Value},
                { BindingNames.User.IsAlarmUser, item.IsAlarmUser},
                { BindingNames.User.IsLockdownExempt, item.IsLockdownExempt ?? (object) DBNull.Value},
                { BindingNames.User.IsIndividualPermissionsSet, item.DoorAccessPermissionSet != null ? true : (object) DBNull.Value },//Always true here, if false an access level is wanted to be set
                { BindingNames.User.Fax, item.Fax != null ? (object) item.Fax : DBNull.Value},
                { BindingNames.User.SitePrefix, DBNull.Value},
                { BindingNames.User.SiteNumber, DBNull.Value}
            };
            // These extension methods add permission, date and custom-field parameters to the same
            // dictionary before it is sent.
            addDictionary.AddPermissionParameters(item.DoorAccessPermissionSet);
            addDictionary.AddDateParameters(item);
            addDictionary.AddCustomFieldParameters(item.CustomFields);

            // The `object _` pattern does not match null, so this case runs only for a non-null
            // set with access levels. That gives three outcomes: no set sends NULL, a set with no
            // levels sends true, and a set with one or more levels sends false.
            switch (item.DoorAccessPermissionSet)
            {
                //Clear the IsIndividualPermissionsSet when access levels are used
                case object _ when item.DoorAccessPermissionSet.AccessLevels.Count > 0:
                    addDictionary[BindingNames.User.IsIndividualPermissionsSet] = false;
                    break;
            }

            try
            {
                // The stored procedure returns the created row. That row, not the input item, is
                // returned to the caller and used for the event name.
                var user = await _sqlClient.GetSingleAsync<User>(Sql.Users.AddUser, addDictionary, _abortToken);
                await _eventWriter.AddNewSystemEvent((int)_currentPrincipal.GetUserId(),
                                                    SystemEventTypes.UserCreate,
                                                    SystemEventSubTypes.UserCreate,
                                                    CreateUsername(user));
                return user;
            }
            catch (SqlException e)
            {
                // Only a procedure-raised error whose message contains the non-unique PIN text
                // becomes a validation error under DataValidationKey. Every other SQL error is
                // rethrown unchanged, with its stack intact.
                if (e.Number == NumberForStoredProcRaiseError &&
                    e.Message.Contains(ExceptionConstants.NonUniqueUserPin))
                {
                    var errorList = new Dictionary<string, string[]>
                    {
                        {
                            ServiceConstants.DataValidationKey, new[]
                            {
                                ExceptionConstants.NonUniqueUserPin
                            }
                        }
                    };
                    throw new DataServiceDataValidationException(errorList);
                }

                throw;
            }
        }
        #endregion

        #region User retrieve functions

        public async Task<UserFull> GetFullUserInformation(int userId)
        {
            return await _sqlClient.GetSingleAsync<UserFull>(Sql.Users.GetUsersByUserId, new Dictionary<string, object>()
            {
                { BindingNames.Repeated.UserId, userId }
            }, _abortToken);
        }

        public bool IsUserPermittedThroughDoor(int userId, int acuAddress, int acuSubAddress, DateTime datetime)
        {
            // The int arguments are cast to uint. In an unchecked context a negative id wraps
            // around, so -1 becomes 4294967295.
            return DoorManager.IsUserPermittedThroughDoor((uint)userId, (uint)acuAddress, (uint)acuSubAddress, datetime);
        }

        public async Task<User> GetUsersWithAccessPermissions(int userId)
        {
            return await _sqlClient.GetSingleAsync<User>(Sql.Users.GetUsersWithAccessPermissions, new Dictionary<string, object> { { BindingNames.Repeated.UserId, userId } }, _abortToken);
        }

        #endregion

        #region User token functions

        /// <summary>
        /// Loads the user first so the event can name them, then stores the token through one of
        /// two procedures depending on its type. A validation error raised in the first catch is
        /// not caught again by the later general catch, because sibling catch clauses do not handle
        /// each other's throws.
        /// </summary>
        public async Task<UserToken> AddUserToken(int userId, UserToken token)
        {
            try
            {
                //get a copy of the current user details for the event logger
                User userCopy = await GetByIdAsync(userId);
                UserToken newToken;

                //validate access credential
                if (token.TokenType == UserTokenTypes.BiometricPinCard)
                {
                    //Biometric card numbers should be 14 alphanumeric characters, but we can just strip any hyphens
                    string tokenId = token.TokenValue.ToUpperInvariant().Replace("-", string.Empty);

                    // Both numbers are derived from the same normalised id and differ only in the
                    // second argument passed to `DeriveHashId`.
                    int wiegandFacilityCode = HashFunctions.DeriveHashId(tokenId, 16, 2);
                    int wiegandCardNumber = HashFunctions.DeriveHashId(tokenId, 16, 16);

                    newToken = await _sqlClient.GetSingleAsync<UserToken>(Sql.Users.AddUserBiometricPinCard, new Dictionary<string, object>()
                    {
                       //Note this has to be stored (and have DB restrictions) as an Integer, but should only be holding 4 byte values (<2,147,483,647)
                       {BindingNames.Repeated.UserId, userId },
                       {BindingNames.UserTokens.TokenValue, token.TokenValue },
                       {BindingNames.UserTokens.TokenId, tokenId },
                       {BindingNames.UserTokens.UserTokenWiegandFacility, wiegandFacilityCode },
                       {BindingNames.UserTokens.UserTokenWiegandCardNumber, wiegandCardNumber}
                    }, _abortToken);
                }
                else
                {
                    // `int.Parse` throws on non-numeric text or on values beyond the int range.
                    // The general catch below turns that into a `DataServiceException` that keeps
                    // only the message.
                    newToken = await _sqlClient.GetSingleAsync<UserToken>(Sql.Users.AddUserToken, new Dictionary<string, object>()
                    {
                        //This has to be stored (and have DB restrictions)as an Integer, but should only be holding 4 byte values (<2,147,483,647)
                        { BindingNames.UserTokens.TokenValue, int.Parse(token.TokenValue) },
                        { BindingNames.UserTokens.UTokenType, (int)token.TokenType },
                        { BindingNames.Repeated.UserId, userId }
                    }, _abortToken);
                }

                //Add an event to the Event log, if successful
                await _eventWriter.AddNewSystemEvent((int)_currentPrincipal.GetUserId(),
                                                     SystemEventTypes.UserModify,
                                                     SystemEventSubTypes.UserModifyTokenAdded,
                                                     CreateUsername(userCopy));
                return newToken;
            }
            catch (SqlException e)
            {
                //Handle SP Errors
                if (e.State > 0)
                {
                    // Takes the text after the first "]". If there is no "]", IndexOf gives -1,
                    // which plus one is 0, so the whole message is kept.
                    var errorList = new Dictionary<string, string[]>
                    {
                        {
                            ServiceConstants.DataValidationKey, new[]
                            {
                                //Get the message after the Raise Error code 
                                e.Message.Substring(e.Message.IndexOf("]", StringComparison.Ordinal) +1)
                            }
                        }
                    };
                    throw new DataServiceDataValidationException(errorList);
                }

                throw new DataServiceException(e.Message);
            }
            catch (Exception e)
            {
                // Also wraps failures from `GetByIdAsync` and the event writer, carrying only the
                // message text.
                throw new DataServiceException(e.Message);
            }
        }
        #endregion 

        #region User Query functions
        /// <remarks>Note that a user can only be deleted if not enrolled on any system function (e.g. time and attendance) those checks are done in the SPs
        /// Note that in Production the Transaction references to the user, will be retained and not deleted.</remarks>
        public async Task DeleteUserById(int userId)
        {
            try
            {
                //get a copy of the current user details for the event logger BEFORE deleting them
                User userCopy = await GetByIdAsync(userId);
                var userStatus = userCopy.UserStatus;

                //Do the check in code to throw an error if already deleted.
                if ((userStatus & UserStatus.Deleted) == UserStatus.Deleted)
                {
                    throw new DataServiceEntityDoesNotExistException(ServiceConstants.EntityNotFound);
                }

                //Now delete the user
                await _sqlClient.ExecuteAsync(Sql.Users.DeleteUser, new Dictionary<string, object>
                {
                    { BindingNames.Repeated.UserId, userId}
                }, _abortToken);

                //Add an event to the Event log
                await _eventWriter.AddNewSystemEvent((int)_currentPrincipal.GetUserId(),
                    SystemEventTypes.UserDelete,
                    SystemEventSubTypes.UserDeleteIndividual,
                    CreateUsername(userCopy));
            }
            catch (SqlException e)
            {
                //Handle SP Errors
                if (e.Number == DataConstants.EntityWithIdentifierDoesNotExistCode)
                {
                    throw new DataServiceEntityDoesNotExistException(ServiceConstants.EntityNotFound);
                }

                if (e.Number == DataConstants.OtherOperationInProgressCode)
                {
                    throw new DataServiceExistingOperationException(ServiceConstants.ExistingUpdatePendingMessage);
                }

                if (e.Message.Contains(ExceptionConstants.InUse))
                {
                    var errorList = new Dictionary<string, string[]>
                    {
                        {
                            ServiceConstants.DataValidationKey,
                            new[]
                            {
                                ExceptionConstants.InUse
                            }
                        }
                    };
                    throw new DataServiceDataValidationException(errorList);
                }

                // Any other SQL error is reported with generic database-access text, and the
                // original exception is kept as the inner exception.
                throw new DataServiceException(DataConstants.AccessToDatabaseErrorText, e);
            }
        }

        #endregion
    }
}
