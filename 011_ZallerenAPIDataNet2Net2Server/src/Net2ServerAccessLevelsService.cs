/*
 * Reads and writes access levels in a SQL database through the injected ISqlClient, using named
 * commands from Sql.AccessLevels with parameter dictionaries and the cancellation token given at
 * construction. Lookups turn a KeyNotFoundException into DataServiceDataNotFoundException. Writes
 * turn rule breaks and certain database error messages into a DataServiceDataValidationException
 * keyed by field name. Add and update flatten the detail rows into one delimited string and send
 * the current principal's user id as @user. RenameAsync reloads the full detail, swaps in the new
 * name and goes through UpdateAsync, so renames pass the same checks as updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerAccessLevelsService : IAccessLevelsServiceLocal
    {
        /// <summary>
        /// Set once in the constructor and passed to every SQL call, so cancelling it aborts any
        /// query this instance has in flight.
        /// </summary>
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        private readonly ICurrentPrincipalService _currentPrincipal;

        public Net2ServerAccessLevelsService(ISqlClient sqlClient, CancellationToken abortToken, ICurrentPrincipalService currentPrincipal)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _currentPrincipal = currentPrincipal;
        }

        /// <summary>
        /// Reading id.Value throws InvalidOperationException when id is null, before any database
        /// call is made.
        /// </summary>
        public async Task<AccessLevel> GetByIdAsync(int? id)
        {
            return await GetByIdAsync(id.Value);
        }

        /// <summary>
        /// RemoveAsync, GetAccessLevelDetailAsync and UpdateAsync call this to confirm an id
        /// exists. The catch below makes an unknown id surface as DataServiceDataNotFoundException
        /// rather than KeyNotFoundException.
        /// </summary>
        public async Task<AccessLevel> GetByIdAsync(int id)
        {
            try
            {
                var command = Zalleren.APIData.Net2.Net2Server.Sql.AccessLevels.GetById;

                var parameters = new Dictionary<string, object>
                {
                    { "@AccessLevelID", id }
                };

                return await _sqlClient.GetSingleAsync<AccessLevel>(command, parameters, _abortToken);
            }

            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<IEnumerable<AccessLevel>> GetAllAsync()
        {
            var command = Zalleren.APIData.Net2.Net2Server.Sql.AccessLevels.GetAll;
            return await _sqlClient.GetCollectionAsync<AccessLevel>(command, _abortToken);
        }

        public async Task<IEnumerable<ActiveArea>> GetActiveAreasAsync()
        {
            var command = Zalleren.APIData.Net2.Net2Server.Sql.AccessLevels.GetActiveAreas;
            return await _sqlClient.GetCollectionAsync<ActiveArea>(command, _abortToken);
        }

        public async Task RemoveAsync(int id)
        {
            // Ids 1 to 3 are refused before the database is touched. For example, id 3 fails here,
            // while id 4 goes on to the lookup and the delete.
            if(id < 4)
            {
                var validationDictionary = new Dictionary<string, string[]>
                {
                    { "Remove", new[] { "Cannot have an access level with an id under 4!" } }
                };

                throw new DataServiceDataValidationException(validationDictionary);
            }

            // The returned record is not used afterwards. The call makes an unknown id fail with
            // DataServiceDataNotFoundException before the delete runs.
            var accessLevel = await GetByIdAsync(id);

            var userID = _currentPrincipal.GetUserId();

            try
            {
                var command = Sql.AccessLevels.DeleteAccessLevelByID;

                var parameters = new Dictionary<string, object>
                {
                    { "@AccessLevelID", id },
                    {"@user", userID }
                };

                await _sqlClient.ExecuteNonQueryAsync(command, parameters, _abortToken);
            }
            catch (Exception ex)
            {
                // Matching is done by substring on the exception message. Any other failure is
                // rethrown with a bare throw, which keeps its original stack trace.
                if (ex.Message.Contains("The DELETE statement conflicted with the REFERENCE constraint"))
                {
                    var validationDictionary = new Dictionary<string, string[]>
                    {
                        { "Remove", new[] { "This access level is in use or attached to a connection!" } }
                    };

                    throw new DataServiceDataValidationException(validationDictionary);
                }

                throw;
            }

        }

        /// <summary>
        /// Two queries are run. GetByIdAsync supplies the name and fails early for an unknown id,
        /// and a second query supplies the area and timezone rows.
        /// </summary>
        public async Task<AccessLevelDetail> GetAccessLevelDetailAsync(int id)
        {
            try
            {
                var accessLevel = await GetByIdAsync(id);

                var rows = await _sqlClient.GetCollectionAsync<AccessLevelDetailRow>(Sql.AccessLevels.GetAccessLevelDetail, new Dictionary<string, object> { { "@AccessLevelID", id } }, _abortToken);

                var result = new AccessLevelDetail
                {
                    Id = id,
                    Name = accessLevel.Name
                };

                // Copies the rows into an array, so the result no longer depends on the enumerable
                // returned by the SQL client.
                result.DetailRows = rows.ToArray();

                return result;
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<AccessLevelDetail> AddAsync(AccessLevelDetail accessLevelDetail)
        {
            // AddAsync is only a pass-through, so both entry points behave the same.
            return await AddNewAccessLevelAsync(accessLevelDetail);
        }

        public async Task<AccessLevelDetail> AddNewAccessLevelAsync(AccessLevelDetail accessLevelDetail)
        {
            AccessLevel accessLevel = null;
            try
            {
                accessLevel = await _sqlClient.GetSingleAsync<AccessLevel>(Sql.AccessLevels.GetAccessLevelByName, new Dictionary<string, object>() { { "@Name", accessLevelDetail.Name } }, _abortToken);
            }
            catch
            {

            }

            if (accessLevel != null)
            {
                var validationDictionary = new Dictionary<string, string[]>
                {
                    { "AccessLevel", new[] {"Access Level name must be unique"} }
                };
                throw new DataServiceDataValidationException(validationDictionary);
            }

            var userID = _currentPrincipal.GetUserId();

            var sb = new StringBuilder();

            // Each row becomes "timezone,area;". For example, rows (1,5) and (2,7) give
            // "1,5;2,7;", and no rows give an empty string. A null DetailRows throws here.
            foreach (var a in accessLevelDetail.DetailRows)
            {
                sb.AppendFormat("{0},{1};", a.TimezoneID, a.AreaID);
            }


            var new_access_level_action_values = new Dictionary<string, object>() { { "@Name", accessLevelDetail.Name }, { "@area_timezone", sb.ToString() }, { "@user", userID } };

            try
            {
                await _sqlClient.ExecuteNonQueryAsync(Sql.AccessLevels.AddNewAccessLevel, new_access_level_action_values, _abortToken);
            }
            catch(Exception ex)
            {
                // Database errors are mapped to validation errors by message substring, with the
                // message texts used as they stand. Any unmatched error is rethrown unchanged.
                if (ex.Message.Contains("Cannot insert duplicate key row"))
                {
                    var validationDictionary = new Dictionary<string, string[]>
                    {
                        { "AccessLevel", new[] {"There can only be one copy of each audit trail per message!"} }
                    };
                    throw new DataServiceDataValidationException(validationDictionary);
                }
                if (ex.Message.Contains("PK_AccessLevel"))
                {
                    var validationDictionary = new Dictionary<string, string[]>
                    {
                        { "AccessLevel", new[] {"There can only be one access level"} }
                    };
                    throw new DataServiceDataValidationException(validationDictionary);
                }

                throw;
            }

            // The insert returns no id, so the new record is read back by name to fill in Id. This
            // relies on the name being unique, which was checked above. If the read finds nothing,
            // it throws after the insert has already happened.
            accessLevel = await _sqlClient.GetSingleAsync<AccessLevel>(Sql.AccessLevels.GetAccessLevelByName, new Dictionary<string, object>() { { "@Name", accessLevelDetail.Name } }, _abortToken);
            accessLevelDetail.Id = accessLevel.Id;

            return accessLevelDetail;
        }

        public async Task UpdateAsync(AccessLevelDetail accessLevelDetail)
        {
            // Ids 0 and 1, and negative ids, can never be updated. Id 2 may be updated, but the
            // check further down stops it from being renamed.
            if (accessLevelDetail.Id < 2)
            {
                var validationDictionary = new Dictionary<string, string[]>
                {
                    { "AccessLevel", new[] {"Unable to update pre-existing Access Level"} }
                };
                throw new DataServiceDataValidationException(validationDictionary);
            }

            // The uniqueness check runs only when a name is supplied. A match that carries the
            // same id is the record itself and is allowed.
            if (accessLevelDetail.Name != null && accessLevelDetail.Name != string.Empty)
            {
                bool nameInUse = false;
                try
                {
                    var existing = await _sqlClient.GetSingleAsync<AccessLevel>(Sql.AccessLevels.GetAccessLevelByName, new Dictionary<string, object>() { { "@Name", accessLevelDetail.Name } }, _abortToken);
                    if (existing.Id != accessLevelDetail.Id)
                    {
                        nameInUse = true;
                    }
                }
                catch
                {
                }

                if (nameInUse)
                {
                    var validationDictionary = new Dictionary<string, string[]>
                    {
                        { "AccessLevel", new[] {"Access Level name must be unique"} }
                    };
                    throw new DataServiceDataValidationException(validationDictionary);
                }
            }

            // Confirms the id exists. It also provides the stored name, which fills in an omitted
            // name so that @Name is never sent empty.
            AccessLevel accessLevel = await GetByIdAsync(accessLevelDetail.Id);

            if(accessLevelDetail.Name == null || accessLevelDetail.Name == string.Empty)
            {
                accessLevelDetail.Name = accessLevel.Name;
            }

            if(accessLevelDetail.Id == 2)
            {
                // string.Equals is an ordinal, case-sensitive comparison. For id 2, changing only
                // letter case, such as "Staff" to "staff", counts as a rename and is rejected.
                if(!(accessLevelDetail.Name.Equals(accessLevel.Name)))
                {
                    var validationDictionary = new Dictionary<string, string[]>
                    {
                        { "AccessLevel", new[] {"Unable to rename pre-existing Access Level"} }
                    };
                    throw new DataServiceDataValidationException(validationDictionary);
                }
            }

            var userID = _currentPrincipal.GetUserId();

            var sb = new StringBuilder();

            // Uses the same "timezone,area;" encoding as AddNewAccessLevelAsync. A null DetailRows
            // throws here too.
            foreach (var a in accessLevelDetail.DetailRows)
            {
                sb.AppendFormat("{0},{1};", a.TimezoneID, a.AreaID);
            }

            var accessLevelStatements = new Dictionary<string, object>() {
                {"@AccessLevelID", accessLevelDetail.Id},
                { "@Name", accessLevelDetail.Name},
                { "@area_timezone", sb.ToString() },
                { "@user", userID }
            };

            try
            {
                await _sqlClient.ExecuteNonQueryAsync(Sql.AccessLevels.UpdateAccesslevel, accessLevelStatements, _abortToken);
            }
            catch (Exception ex)
            {
                // These message texts are matched by substring, in this order. Any other error is
                // rethrown as is.
                if (ex.Message.Contains("PK_AccessLevel"))
                {
                    var validationDictionary = new Dictionary<string, string[]>
                    {
                        { "AccessLevel", new[] { "There can only be one mod100 per message!" } }
                    };
                    throw new DataServiceDataValidationException(validationDictionary);
                }

                if(ex.Message.Contains("'Access level name' must be unique"))
                {
                    var validationDictionary = new Dictionary<string, string[]>
                    {
                        { "AccessLevel", new[] { "Access Level name must be unique!" } }
                    };
                    throw new DataServiceDataValidationException(validationDictionary);
                }

                throw;
            }
        }


        public async Task RenameAsync(AccessLevel accessLevel)
        {
            // Reading accessLevel.Id.Value throws when Id is null. The detail is reloaded so that
            // the update resends the stored area and timezone rows unchanged, with only the name
            // replaced.
            var accessLevelDetailResult = await GetAccessLevelDetailAsync(accessLevel.Id.Value);

            accessLevelDetailResult.Name = accessLevel.Name;

            // UpdateAsync's rules apply here as well. Ids below 2 are refused, id 2 cannot take a
            // different name, and a name already used by another id is rejected.
            await UpdateAsync(accessLevelDetailResult);
        }
    }
}
