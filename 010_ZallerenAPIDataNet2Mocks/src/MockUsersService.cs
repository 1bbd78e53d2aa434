/*
 * Simulates the Net2 users service against an in-memory MockDataStore, so callers can run without
 * a server. Operations typically wait the store's Latency, check that the user or linked record
 * exists, throw DataServiceDataNotFoundException when it does not, and then read or change the
 * store's shared collections directly. Users, images, tokens, door permissions and department
 * links sit in separate collections keyed by user Id, with tokens and departments joined through
 * (userId, otherId) tuples. Several methods call one another, such as GetFullUserInformation,
 * UpdateAsync and DeleteUserTokenAsync, so their delays and not-found checks add up.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Zalleren.APIData.Net2.Services;

namespace Zalleren.APIData.Net2.Mocks
{
    /// <summary>
    /// Holds no state of its own; every read and write goes to the Datastore inherited from
    /// MockService, so all services built on the same store see each other's changes.
    /// </summary>
    public class MockUsersService : MockService, IUsersService
    {
        public MockUsersService(MockDataStore datastore) : base(datastore)
        {
        }


        #region private methods
        /// <summary>
        /// Matches Item1 of each (userId, departmentId) pair against the user's nullable Id through
        /// Equals, so a user whose Id is null never matches a pair and counts as being in no
        /// department.
        /// </summary>
        private bool UserIsNotInAnyDepartment(User d)
        {
            return (this.Datastore.UsersDepartments.Count(ddg => ddg.Item1.Equals(d.Id)) == 0);
        }
        #endregion

        #region IUsersImageService
        public async Task<ETagResult<ImageData>> GetUserImageAsync(int userId, string etag)
        {
            await Task.Delay(this.Datastore.Latency);

            // Checks the user before the image, so an unknown user and a known user without an
            // image both end in the same not-found exception.
            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            if (!this.Datastore.UserImages.ContainsKey(userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            // A matching etag means the caller already holds the current image, so only the etag
            // comes back and Value stays unset; any other etag, null included, returns the stored
            // entry with its data.
            if (this.Datastore.UserImages[userId].ETag == etag)
            {
                return new ETagResult<ImageData> { ETag = etag };
            }
            else
            {
                return await Task.FromResult(this.Datastore.UserImages[userId]);
            }
        }

        public async Task<ETagResult<ImageData>> SetUserImageAsync(int userId, ImageData imageData)
        {
            await Task.Delay(this.Datastore.Latency);

            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            // Every call gets a fresh Guid etag, even when the same image is sent again, so
            // earlier etags no longer match in GetUserImageAsync.
            var etagImageData = new ETagResult<ImageData>
            {
                ETag = Guid.NewGuid().ToString(),
                Value = imageData
            };

            if (!this.Datastore.UserImages.Keys.Contains(userId))
            {
                this.Datastore.UserImages.Add(userId, etagImageData);
                // HasImage is set only when the first image is stored; replacing an image leaves
                // the flag as it was.
                this.Datastore.Users.FirstOrDefault(u => u.Id == userId).HasImage = true;
            }
            else
            {
                this.Datastore.UserImages[userId] = etagImageData;
            }

            // Only the new etag is returned, not the image data.
            return await Task.FromResult(new ETagResult<ImageData>
            {
                ETag = etagImageData.ETag
            });
        }

        public async Task DeleteUserImageAsync(int userId)
        {
            await Task.Delay(this.Datastore.Latency);

            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            // Deleting when the user has no image does nothing and raises no error.
            if (this.Datastore.UserImages.Keys.Contains(userId))
            {
                this.Datastore.UserImages.Remove(userId);
                this.Datastore.Users.FirstOrDefault(u => u.Id == userId).HasImage = false;
            }
        }
        #endregion

        #region IService implementation
        #region IUsersService
        public async Task<User> AddAsync(User item)
        {
            // look for existing user with the same pin
            if (!String.IsNullOrEmpty(item.PIN))
            {
                // Only the duplicate PIN is checked here; unlike UpdateAsync, the PIN length is
                // not compared with Net2ServerProperties.PINLength. A null or empty PIN skips the
                // check.
                if (this.Datastore.Users.Exists(u => u.PIN == item.PIN))
                {
                    var validationErrors = new Dictionary<string, string[]>();
                    validationErrors.Add("PIN", new string[] { "User with the same PIN already exists" });
                    throw new DataServiceDataValidationException(validationErrors);
                }
            }
            
            // The new Id is one more than the highest stored Id: with users 1, 4 and 7 the new
            // user gets 8. Any Id already on the item is overwritten.
            item.Id = this.Datastore.Users.Max(d => d.Id) + 1;

            this.Datastore.Users.Add(item);

            // The delay comes after the user is added, so the user is already visible to other
            // calls while this one waits.
            await Task.Delay(this.Datastore.Latency);

            if (item.DoorAccessPermissionSet != null)
            {
                this.Datastore.UserPermissions.Add(item.Id.Value, item.DoorAccessPermissionSet);
            }
            return await Task.FromResult(item);
        }

        public async Task<UserFull> GetFullUserInformation(int userId)
        {
            await Task.Delay(this.Datastore.Latency);

            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            // Each of these three calls waits Latency again and repeats the existence check, so
            // this method waits about four times the Latency in total.
            var user = await this.GetByIdAsync(userId);
            var doorAccessPermissions = await this.GetDoorAccessPermissionsByUser(userId);
            var tokens = await this.GetUserTokensAsync(userId);
            // Pairs are (userId, departmentId). FirstOrDefault below gives null when the user is
            // in no department.
            var userDepartments = this.Datastore.Departments.Where(d => this.Datastore.UsersDepartments.Where(x => x.Item1 == userId).Any(x => x.Item2 == d.Id));

            // Builds a new UserFull, but CustomFields, the permission set and the department are
            // shared references to stored objects; the token sequence is copied into an array
            // here.
            return new UserFull()
            {
                Id = user.Id,
                FirstName = user.FirstName,
                MiddleName = user.MiddleName,
                LastName = user.LastName,
                ExpiryDate = user.ExpiryDate,
                ActivateDate = user.ActivateDate,
                PIN = user.PIN,
                Telephone = user.Telephone,
                Extension = user.Extension,
                Fax = user.Fax,
                IsAntiPassbackUser = user.IsAntiPassbackUser,
                IsAlarmUser = user.IsAlarmUser,
                IsLockdownExempt = user.IsLockdownExempt,
                HasImage = user.HasImage,
                CustomFields = user.CustomFields,
                DoorAccessPermissionSet = doorAccessPermissions,
                Department = userDepartments.FirstOrDefault(),
                UserTokens = tokens.ToArray(),
            };
        }

        public async Task<User> GetByIdAsync(int? id)
        {
            await Task.Delay(this.Datastore.Latency);

            // A null id matches no user that has an Id, so it ends in the not-found exception.
            if (this.Datastore.Users.All(d => d.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }


            // Returns the stored instance, not a copy, so changes made by callers to the returned
            // user change the store.
            return await Task.FromResult(this.Datastore.Users.SingleOrDefault(d => d.Id.Equals(id)));
        }

        public async Task<IEnumerable<User>> GetAllAsync()
        {
            Console.WriteLine("user service called");

            await Task.Delay(this.Datastore.Latency);

            // Hands back the store's Users collection itself, so later adds and removes show
            // through the returned sequence.
            return await Task.FromResult(this.Datastore.Users);
        }

        public async Task<IEnumerable<User>> GetUsersInDepartmentAsync(int departmentId)
        {
            // The department is checked before the delay, so an unknown department fails at once.
            if (this.Datastore.Departments.All(d => d.Id != departmentId))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(this.Datastore.Latency);

            // The Where query is lazy: it runs against UsersDepartments each time the result is
            // enumerated, not when the method returns.
            return await Task.FromResult(this.Datastore.Users.Where(u => this.Datastore.UsersDepartments.Any(ud => ud.Item1 == u.Id.GetValueOrDefault() && ud.Item2 == departmentId)));
        }

        public async Task<IEnumerable<User>> GetUsersInNoDepartmentAsync()
        {
            await Task.Delay(this.Datastore.Latency);

            // Also lazy, like GetUsersInDepartmentAsync, so membership is read at enumeration
            // time.
            return await Task.FromResult(this.Datastore.Users.Where(this.UserIsNotInAnyDepartment));
        }

        public async Task<IEnumerable<User>> GetAllUsersSummaryInfoAsync()
        {
            await Task.Delay(this.Datastore.Latency);
            // Projects fresh User objects that carry only the Id and the three name fields; every
            // other property keeps its default.
            return (await Task.FromResult(from u in this.Datastore.Users
                                          select new User()
                                          {
                                              // Id.Value requires every stored user to have an Id
                                              // when the sequence is enumerated.
                                              Id = u.Id.Value,
                                              FirstName = u.FirstName,
                                              LastName = u.LastName,
                                              MiddleName = u.MiddleName
                                          }));
        }

        public async Task<User> GetUserAndResourcesByIdAsync(int id, IEnumerable<string> resources)
        {
            // The resources argument is not read; the result is the stored user with its
            // permission set attached.
            var user = await this.GetByIdAsync(id);

            var doorAccessPermissions = await this.GetDoorAccessPermissionsByUser(id);
            //Doesn't do anything in the mock service (yet) as there are no extra AvailableResources.
            //In the actual code, this is used to expand any AvailableResource Ids into details such as
            //Triggers with their names, keypad message types, etc.

            user.DoorAccessPermissionSet = doorAccessPermissions;
            // Since GetByIdAsync gives the stored instance, the assignment just above also writes
            // the permission set onto the user held in the store.
            return user;
        }

        public async Task RemoveAsync(int? id)
        {
            // GetByIdAsync throws for an unknown id before anything is removed, which also makes
            // id.Value on the next line non-null. Token and department links for the user stay in
            // place.
            this.Datastore.Users.Remove(await this.GetByIdAsync(id));
            if (this.Datastore.UserPermissions.ContainsKey(id.Value))
            {
                this.Datastore.UserPermissions.Remove(id.Value);
            }

        }

        /// <summary>
        /// Does the same as RemoveAsync.
        /// </summary>
        public async Task PurgeAsync(int userId)
        {
            await this.RemoveAsync(userId);
        }

        public async Task UpdateAsync(int? id, User item)
        {
            // Existence is checked against item.Id, while the replacement below looks the user up
            // by the id argument.
            if (!this.Datastore.Users.Exists(i => i.Id == item.Id))
            {
                throw new DataServiceDataNotFoundException();
            }

            // All PIN problems are collected under the "PIN" key before anything changes: with
            // PINLength 4, a PIN "12345" that another user already has yields two messages in one
            // exception, and the store is left untouched.
            var validationErrors = new Dictionary<string, string[]>();
            if (!String.IsNullOrEmpty(item.PIN))
            {
                var pinErrors = new List<string>();
                if (item.PIN.Length != this.Datastore.Net2ServerProperties.PINLength)
                {
                    pinErrors.Add($"PIN must be {this.Datastore.Net2ServerProperties.PINLength} digits long");
                }

                // The u.Id != item.Id test lets a user keep its own unchanged PIN.
                if (this.Datastore.Users.Exists(u => u.PIN == item.PIN && u.Id != item.Id))
                {
                    pinErrors.Add("User with the same PIN already exists");
                }

                if (pinErrors.Count > 0)
                {
                    validationErrors.Add("PIN", pinErrors.ToArray());
                }
            }

            if (validationErrors.Count > 0)
            {
                throw new DataServiceDataValidationException(validationErrors);
            }
            
            var user = await GetByIdAsync(id);
            // Removes the stored user and appends the given item, so the updated user moves to the
            // end of the Users list.
            this.Datastore.Users.Remove(user);
            this.Datastore.Users.Add(item);            

            if (item.DoorAccessPermissionSet != null)
            {
                // Permissions are replaced only when the item carries a set; a null set leaves the
                // stored permissions for that user as they were.
                await this.UpdateUserDoorAccessPermissions(id.Value, item.DoorAccessPermissionSet);
            }           
           
        }
        #endregion IUsersService
        #region IUserTokensService
        public async Task<IEnumerable<UserToken>> GetUserTokensAsync(int userId)
        {
            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(this.Datastore.Latency);

            // Tokens are found through UserTokenRelationships pairs (userId, tokenId); the query
            // is lazy and needs every stored token to have an Id.
            return await Task.FromResult(this.Datastore.UserTokens.Where(u => this.Datastore.UserTokenRelationships.Any(ud => ud.Item2 == u.Id.Value && ud.Item1 == userId)));
        }

        public async Task<UserToken> GetUserTokenByTokenIdAsync(int userId, int tokenId)
        {
            // The relationship pair, not the token list, decides whether the user owns the token.
            if (this.Datastore.UserTokenRelationships.Find(i => i.Item1 == userId && i.Item2 == tokenId) == null)
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(this.Datastore.Latency);
            return await Task.FromResult(this.Datastore.UserTokens.SingleOrDefault(u => u.Id.Equals(tokenId)));

        }

        public async Task UpdateUserTokenAsync(int userId, UserToken token)
        {
            if (this.Datastore.UserTokenRelationships.Find(i => i.Item1 == userId && i.Item2 == token.Id) == null)
            {
                throw new DataServiceDataNotFoundException();
            }

            // Only TokenType and IsLost are copied onto the stored token; the token value and Id
            // do not change.
            var storedToken = this.Datastore.UserTokens.Find(i => i.Id == token.Id);

            await Task.Delay(this.Datastore.Latency);

            storedToken.TokenType = token.TokenType;
            storedToken.IsLost = token.IsLost;
        }

        public async Task DeleteUserTokenAsync(int userId, int tokenId)
        {
            // Throws not-found if this user is not linked to the token; RemoveAll then drops every
            // link to that token Id, whoever holds it.
            var token = await GetUserTokenByTokenIdAsync(userId, tokenId);
            this.Datastore.UserTokens.Remove(token);
            this.Datastore.UserTokenRelationships.RemoveAll(i => i.Item2 == tokenId);
        }

        public async Task<UserToken> AddUserTokenAsync(int userId, UserToken token)
        {
            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            //A token's Id is the decimal equivalent of its token value (its low 32 bits when it does not fit an int).
            token.TokenValue = token.TokenValue.Trim();
            // Barcode Ids come from the string hash of the trimmed value, so they depend on the
            // runtime's string hashing rather than on digits.
            if(token.TokenType == UserTokenTypes.PC_Barcode)
            {
                token.Id = token.TokenValue.GetHashCode();
            }
            else
            {

                // ulong holds at most 20 digits, so longer values keep only their last 19 digits;
                // "12345678901234567890" is parsed as "2345678901234567890".
                if (token.TokenValue.Length > 19) //if it overflows, take the last 19 digits
                {
                    token.Id = (int)ulong.Parse(token.TokenValue.Substring(token.TokenValue.Length - 19));
                }
                else
                {
                    // The cast to int keeps the low 32 bits in an unchecked context: 4294967297
                    // becomes 1. A value with non-digit characters makes ulong.Parse throw
                    // FormatException.
                    token.Id = (int)ulong.Parse(token.TokenValue); //leading zeros are dropped - 0000000000123 ends up as 123.
                }
            }

            // Duplicates are found through the relationships, so an Id already linked to any user,
            // including one from a different token value with the same low 32 bits, is rejected.
            if (this.Datastore.UserTokenRelationships.Exists(i => i.Item2 == token.Id))
            {
                var validationErrors = new Dictionary<string, string[]>();
                validationErrors.Add("Token", new string[] { "Token already exists" });
                throw new DataServiceDataValidationException(validationErrors);
            }

            this.Datastore.UserTokens.Add(token);

            this.Datastore.UserTokenRelationships.Add(new Tuple<int, int>(userId, token.Id.Value));

            // Reads the token back through GetUserTokenByTokenIdAsync, which waits the Latency;
            // SingleOrDefault there throws if UserTokens holds two tokens with this Id.
            return await Task.FromResult(await GetUserTokenByTokenIdAsync(userId, token.Id.Value));
        }


        #endregion
        #region IDoorAccessRightsService
        public async Task<DoorAccessPermissionSet> GetDoorAccessPermissionsByUser(int userId)
        {
            await Task.Delay(this.Datastore.Latency);

            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            // Dictionary keys are unique, so SingleOrDefault cannot throw; for a missing user it
            // gives a default pair whose Value is null.
            var userPermissions = await Task.FromResult(this.Datastore.UserPermissions.SingleOrDefault(kv => kv.Key == userId));
            if (userPermissions.Value == null)
            {
                // Users without stored permissions all get the same NoAccess object from the
                // store.
                return this.Datastore.NoAccess;
            }
            return userPermissions.Value;

        }

        public async Task UpdateUserDoorAccessPermissions(int userId, DoorAccessPermissionSet permissions)
        {
            await Task.Delay(this.Datastore.Latency);

            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            // Only the first entry of AccessLevels is looked up in AccessLevelDetails; an empty
            // list passes without a lookup.
            if (permissions.AccessLevels.Count > 0)
            {
                if (!this.Datastore.AccessLevelDetails.Any(al => al.Id.Value == permissions.AccessLevels[0]))
                {

                    Dictionary<string, string[]> validationErrors = new Dictionary<string, string[]>();
                    validationErrors.Add("AccessLevels", new String[] { $"The access level id: {permissions.AccessLevels[0]} was not found in the backup of access levels." });

                    throw new DataServiceDataValidationException(validationErrors);
                }
            }


            var userPermissions = await Task.FromResult(this.Datastore.UserPermissions.SingleOrDefault(kv => kv.Key == userId));

            if (userPermissions.Value == null)
            {
                // The first set for a user is stored as the given object itself.
                this.Datastore.UserPermissions[userId] = permissions;
                return;
            }

            // An existing set is changed in place, so any earlier caller holding that set from
            // GetDoorAccessPermissionsByUser sees the new levels and permissions.
            userPermissions.Value.AccessLevels = permissions.AccessLevels;
            userPermissions.Value.IndividualPermissions = permissions.IndividualPermissions;
        }
        #endregion
        #region IUserDepartmentsService
        public async Task UpdateUserDepartmentsAsync(int userId, Department department)
        {
            await Task.Delay(this.Datastore.Latency);

            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            // The department is matched by Id; the Name is used only in the error message.
            if (this.Datastore.Departments.All(d => d.Id != department.Id))
            {
                Dictionary<string, string[]> validationErrors = new Dictionary<string, string[]>();
                validationErrors.Add("department", new String[] { $"The department with name: {department.Name} was not found in the department cache" });

                throw new DataServiceDataValidationException(validationErrors);
            }

            var userDepartment = this.Datastore.UsersDepartments.FirstOrDefault(x => x.Item1 == userId);
            if (userDepartment != null)
            {
                // Tuple equality compares the two items, so this newly built pair removes the
                // stored one; only the first pair found for the user is removed.
                var storedPair = new Tuple<int, int>(userId, userDepartment.Item2);
                this.Datastore.UsersDepartments.Remove(storedPair);
            }

            var id = department.Id;
            // A department with no Id passes the check above only if some stored department also
            // has no Id; then the old link is removed and none is added.
            if (id.HasValue)
            {
                this.Datastore.UsersDepartments.Add(new Tuple<int, int>(userId, id.Value));
            }
        }

        public async Task DeleteUserDepartmentAsync(int userId)
        {
            await Task.Delay(this.Datastore.Latency);

            if (this.Datastore.Users.All(d => d.Id != userId))
            {
                throw new DataServiceDataNotFoundException();
            }

            // Removes at most one pair, the first found for the user; a user with no department is
            // left as is, without an error.
            var userDepartment = this.Datastore.UsersDepartments.FirstOrDefault(x => x.Item1 == userId);
            if (userDepartment != null)
            {
                var storedPair = new Tuple<int, int>(userId, userDepartment.Item2);
                this.Datastore.UsersDepartments.Remove(storedPair);
            }
        }
        #endregion
        #endregion        
    }
}
